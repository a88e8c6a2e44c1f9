/*
 * One column of a track's tablature: four note slots inside a beat subdivision, which may be split
 * into two columns. Bar, beat, track and tablature are all reached through the BeatSubdivision
 * link, so it must be set before any position or flag is read; the parameterless constructor
 * leaves it and Notes unset for JSON. The tempo track's PrepareSubdivision fills PositionSeconds
 * and DurationSeconds, and GetPlaybackNotes then turns each filled slot into timed, weighted
 * samples.
 */
using System.Text.Json.Serialization;
using Renroza.Core;
using Renroza.Services.Audio;
using Renroza.Services.Playback;
using Renroza.ViewModels;

namespace Renroza;
public class SplitSubdivision
{
    public int Index;
    public BeatSubdivision BeatSubdivision;

    [JsonInclude]
    public List<TablatureNote> Notes;

    [JsonInclude]
    public int SplitSubdivisionIndex;

    [JsonInclude]
    public string Annotation;

    public TempoDrawing TempoAnnotation_Type;
    public int TempoAnnotation_Value;

    private List<PlaybackNote> PlaybackNotes;

    /// <summary>
    /// Grace notes and finger rolls are timed from these two values, so they must be prepared
    /// before playback notes are built.
    /// </summary>
    public double DurationSeconds;
    public double PositionSeconds;

    /// <summary>
    /// Any index is clamped to the four slots, so -1 reads slot 0 and 7 reads slot 3.
    /// </summary>
    public TablatureNote this[int index] => Notes[Math.Clamp(index, 0, 3)];
    public TablatureViewModel Tablature => Track.Tablature;
    public TrackViewModel Track => Bar.Track;
    public Bar Bar => Beat.Bar;
    public Beat Beat => BeatSubdivision.Beat;

    public int BarIndex => Bar.BarIndex;
    public int BeatIndex => Beat.BeatIndex;
    public int BeatSubdivisionIndex => BeatSubdivision.BeatSubdivisionIndex;
    public int BeatSubdivisionsCount => Beat.Count;

    public bool IsFirstSplitColumn => IsSplit && SplitSubdivisionIndex == 0;
    public bool IsSecondSplitColumn => IsSplit && SplitSubdivisionIndex == 1;
    public bool IsSplit => BeatSubdivision.IsSplit;
    public bool IsBeatFirstSubdivision => SplitSubdivisionIndex == 0 && BeatSubdivisionIndex == 0;
    /// <summary>
    /// Holds only for the last split column of the beat's last subdivision; an unsplit
    /// subdivision's only child is also its last.
    /// </summary>
    public bool IsBeatLastSubdivision => BeatSubdivision.Children.Last() == this && BeatSubdivisionIndex == BeatSubdivisionsCount - 1;
    public bool IsBarFirstSubdivision => IsBeatFirstSubdivision && BeatIndex == 0;
    public bool IsBarLastSubdivision => IsBeatLastSubdivision && BeatIndex == Bar.Count - 1;
    public string BarNumberString => (BarIndex + 1).ToString();

    public SplitSubdivision(BeatSubdivision beatSubdivision, int indexInBeatSubdivision)
    {
        this.BeatSubdivision = beatSubdivision;
        this.SplitSubdivisionIndex = indexInBeatSubdivision;
        this.Notes =
        [
            new TablatureNote(this, 0),
            new TablatureNote(this, 1),
            new TablatureNote(this, 2),
            new TablatureNote(this, 3)
        ];
    }

    [JsonConstructor]
    public SplitSubdivision() { }

    public bool HasSection()
    {
        // Sections are stored on the tempo track's bars, so only a bar's first column reports one.
        return IsBarFirstSubdivision && Tablature.TempoTrack.Bars[BarIndex].HasSection();
    }

    public bool HasTempoAnnotation()
    {
        return TempoAnnotation_Type != TempoDrawing.None;
    }

    public bool IsRallentendo()
    {
        return Tablature.TempoTrack.GetBeat(BarIndex, BeatIndex).Variation?.IsRallentendo() ?? false;
    }

    public double StartsAt()
    {
        // A single grace note in the column moves its start earlier, to the time grace notes
        // sound.
        return Notes.Any(n => n.IsGraceNote) ? GetGraceNotePosition() : PositionSeconds;
    }

    public List<PlaybackNote> GetPlaybackNotes()
    {
        List<PlaybackNote> list = new List<PlaybackNote>();
        foreach (TablatureNote note in Notes)
        {
            AddPlaybackNote(note, list);
        }

        return list;
    }

    private void AddPlaybackNote(TablatureNote note, List<PlaybackNote> list)
    {
        // Empty slots produce nothing, so the four slots built by the constructor give between
        // zero and eight entries.
        if (!note.HasNote())
        {
            return;
        }

        string audioFileName = GetAudioFileName(note);
        float volume = GetVolume(note);
        int animationId = Track.GetNoteAnimationId(note.GetHandpanPart());

        PlaybackNote playbackNote = new PlaybackNote()
        {
            NoteIndex = note.NoteIndex,
            PositionSeconds = note.IsGraceNote ? GetGraceNotePosition() : PositionSeconds,
            Volume = volume,
            SampleName = audioFileName,
            AnimationId = animationId,
        };
        list.Add(playbackNote);

        // A finger roll sounds twice, on the column's start and again halfway through it, with the
        // same sample, volume and animation.
        if (note.IsFingerRoll)
        {
            PlaybackNote fingerRollPlaybackNote = new PlaybackNote()
            {
                NoteIndex = note.NoteIndex,
                PositionSeconds = GetFingerRollPosition(),
                Volume = volume,
                SampleName = audioFileName,
                AnimationId = animationId,
            };
            list.Add(fingerRollPlaybackNote);
        }
    }

    private double GetFingerRollPosition()
    {
        return PositionSeconds + (DurationSeconds / 2);
    }

    private double GetGraceNotePosition()
    {
        // Grace notes lead the column by DurationSeconds × BeatSubdivisionsCount / 16; for an
        // unsplit 0.125 s column among four in the beat that is 0.5 / 16 = 0.03125 s, a sixteenth
        // of the beat.
        return PositionSeconds - (DurationSeconds * BeatSubdivisionsCount / 16);
    }

    private string GetAudioFileName(TablatureNote note)
    {
        // The track maps the notation to its sample name, then the effect picks the variant of
        // that sample.
        return SoundSamples.GetSampleNameWithEffect(Track.NotationToSampleName[note.Note], note.Effect);
    }

    /// <summary>
    /// Indexed by Velocity, so a velocity must be 0 to 4; the default 2 gives 0.6.
    /// </summary>
    private static List<float> noteNuancesSoundLevel = [0.15f, 0.3f, 0.6f, 0.9f, 1.2f];

    private float GetVolume(TablatureNote note)
    {
        if (note.IsFingerRoll)
        {
            // Finger rolls play at 60 percent except on Dd3 and ding tonefields, e.g. velocity 2
            // on a tonefield gives 0.6 × 0.6 = 0.36.
            float fingerRollLevel = 0.6f;
            if (note.Note == ENotation.Handpan_Dd3 || note.Note.IsDingTonefieldNotation())
            {
                fingerRollLevel = 1.0f;
            }
            return noteNuancesSoundLevel[note.Velocity] * fingerRollLevel;
        }

        return noteNuancesSoundLevel[note.Velocity];
    }

}

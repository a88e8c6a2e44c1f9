/*
 * Holds the per-playback cursor and volume state the engine keeps for each track and for the
 * metronome, plus the note data it schedules and reports back.
 */
using Renroza.ViewModels;

namespace Renroza.Services.Playback;

public class PlaybackNote {
    public int AnimationId;
    public double PositionSeconds;
    public string SampleName = "";
    public float Volume;
    public int NoteIndex;
    /// <summary>
    /// NoteIndex 0 or 1, or any lower value, counts as right-hand.
    /// </summary>
    public bool PlayedByRightHand => NoteIndex <= 1;
}

public class NotePlayedArgs {
    public int NoteAnimationId;
    public bool PlayedByRightHand;
}

public class PlaybackTrack(TrackViewModel track) {
    public TrackViewModel Track = track;
    public int Mixer;
    /// <summary>
    /// int.MaxValue and -1 are sentinels: nothing is buffered until the engine sets an index, and
    /// the first volume comparison always differs, so the mixer volume gets applied.
    /// </summary>
    public int CurrentIndex = int.MaxValue;
    public float CurrentVolume = -1;

    public float Volume => Track.Volume / 100.0F;
    public bool Solo => Track.IsSolo;
    public bool Mute => Track.IsMuted;
}

public class PlaybackMetronomeTrack(TablatureViewModel tablature, int desiredVolume) {
    public TempoTrack TempoTrack = tablature.TempoTrack;
    public int Mixer;
    public float DesiredVolume = desiredVolume / 100F;
    public int CurrentBarIndex = int.MaxValue;
    public int CurrentBeatIndex = int.MaxValue;
    public float CurrentVolume = -1;

    public void SetDesiredVolume(int volume) {
        DesiredVolume = volume / 100F;
    }

    /// <summary>
    /// Returns the next beat at or before lookahead and advances past it, moving on to the next bar
    /// once a bar's beats are used up; returns null past the last bar or when the next beat lies
    /// beyond lookahead.
    /// </summary>
    public TempoBeat? GetCurrentBeat(double lookahead) {
        if (CurrentBarIndex >= TempoTrack.Bars.Count)
            return null;
        TempoBar bar = TempoTrack.Bars[CurrentBarIndex];
        if (CurrentBeatIndex >= bar.Beats.Count) {
            CurrentBarIndex++;
            CurrentBeatIndex = 0;
            return GetCurrentBeat(lookahead);
        }

        TempoBeat beat = bar.Beats[CurrentBeatIndex];
        if (beat.PositionSeconds <= lookahead) {
            CurrentBeatIndex++;
            return beat;
        }

        return null;
    }
}

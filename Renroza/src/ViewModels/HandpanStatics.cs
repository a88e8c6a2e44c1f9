using Renroza.Core;
using Renroza.Core.Handpans;
using System;
using System.Collections.Generic;
using System.Linq;
using HandpanGeo = Renroza.Core.Handpans.HandpanGeometry;


namespace Renroza.ViewModels;

public static class HandpanStatics
{

    /// <summary>
    /// Static initializers run in textual order, so these notes must stay above the numeric fields
    /// that are computed from them. Dings may go down to LowestDing, while regular notes start at
    /// LowestNote.
    /// </summary>
    public static MusicNote LowestDing = new MusicNote(ENote.E, 2);
    public static MusicNote HighestDing = new MusicNote(ENote.A, 3);
    public static MusicNote LowestNote = new MusicNote(ENote.C, 3);
    public static MusicNote HighestNote = new MusicNote(ENote.D, 6);

    /// <summary>
    /// These cached numbers are what every range check in this class compares against. They are
    /// filled once, when the type is initialized.
    /// </summary>
    public static int LowestDingValue = MusicStatics.GetNumericValue(LowestDing);
    public static int HighestDingValue = MusicStatics.GetNumericValue(HighestDing);
    public static int LowestNoteValue = MusicStatics.GetNumericValue(LowestNote);
    public static int HighestNoteValue = MusicStatics.GetNumericValue(HighestNote);

    /// <summary>
    /// Clamps to the full playable span, from the lowest ding to the highest note, so a value that
    /// is valid only as a ding still passes.
    /// </summary>
    public static int ClampNoteNumber(int noteNumber) => Math.Clamp(noteNumber, LowestDingValue, HighestNoteValue);
    public static bool IsAvailableNote(int noteNumber)
         => noteNumber >= LowestDingValue && noteNumber <= HighestNoteValue;

    public static double DistanceTo(this InteractiveHandpanNoteViewModel note1, InteractiveHandpanNoteViewModel note2)
    {
        return HandpanGeo.Distance(note1.X, note1.Y, note2.X, note2.Y);
    }

    /// <summary>
    /// Mirrors the note across the panel. The new left edge is worked out from the note's center
    /// and half its width, while type, size and Y are kept. The last constructor argument is given
    /// as zero.
    /// </summary>
    public static EditableHandpanNoteViewModel GetSymmetricNote(this EditableHandpanNoteViewModel note)
    {
        var x = HandpanGeo.PanelWidth - note.CenterX - note.Width / 2;
        return new EditableHandpanNoteViewModel(note.NoteType, note.Width, note.Height, x, note.Y, 0d);
    }

    public static bool IsRightSideNote(this EditableHandpanNoteViewModel note) => !IsLeftSideNote(note);
    /// <summary>
    /// Strict comparison: a note centered exactly on PanelCenterX counts as a right-side note.
    /// </summary>
    public static bool IsLeftSideNote(this EditableHandpanNoteViewModel note) => note.CenterX < HandpanGeo.PanelCenterX;

    /// <summary>
    /// Non-bottom notes are left untouched. The geometry helper moves the wrapped bounds in place,
    /// and only the position is copied back, so width and height stay as they were.
    /// </summary>
    public static void UpdateBottomNotePolarCoordinates(this EditableHandpanNoteViewModel note, double polarAngle)
    {
        if (note.NoteType != EHandpanNoteType.BottomNote)
            return;

        var bounds = new Bounds(note.X, note.Y, note.Width, note.Height);
        HandpanGeo.UpdateBottomNotePolarCoordinates(bounds, polarAngle);
        note.X = bounds.X;
        note.Y = bounds.Y;
        return;
    }

    /// <summary>
    /// Derives a diameter from the note's pitch, then lets the geometry scale the size by the
    /// note's Y position. The result is written back through ApplyTo.
    /// </summary>
    public static void BottomNote_SizeAccordingToMusicNote(this HandpanNoteViewModel note)
    {
        if (!note.IsBottomNote() || note.NoteSample == null)
            return;

        var preScaleDiameter = HandpanGeo.GetBottomNotePreScaleDiameter(note.NoteSample.GetNoteSample());
        var transformedBounds = note.ToTransformedBounds(preScaleDiameter);
        HandpanGeo.SizeAccordingToYPosition(transformedBounds);
        transformedBounds.ApplyTo(note);
        return;
    }

    private static TransformedBounds ToTransformedBounds(this HandpanNoteViewModel note, double preScaleDiameter)
        => new TransformedBounds(note.X, note.Y, note.Width, note.Height, preScaleDiameter);

    private static void ApplyTo(this TransformedBounds bounds, HandpanNoteViewModel note)
    {
        note.X = bounds.X;
        note.Y = bounds.Y;
        note.Width = bounds.Width;
        note.Height = bounds.Height;

        if (note is EditableHandpanNoteViewModel editable)
        {
            // Only editable notes keep the pre-scale diameter; other note view models get just the
            // new position and size.
            editable.SetBottomNotePreScaleDiameter(bounds.PreScaleDiameter);
        }
    }

    /// <summary>
    /// Names the same limits that CanTuneUpOrDown checks: HighestNote when tuning up, LowestDing
    /// when tuning down.
    /// </summary>
    public static string GetTuneUpOrDownErrorMessage(bool tuneUp)
    {
        return tuneUp
            ? string.Format(Localization.Handpan.TuneUp_Error, MusicStatics.GetNoteDisplayName(HighestNote, NoteNameConvention.Alphabetical))
            : string.Format(Localization.Handpan.TuneDown_Error, MusicStatics.GetNoteDisplayName(LowestDing, NoteNameConvention.Alphabetical));
    }

    /// <summary>
    /// Returns false as soon as any sampled note already sits exactly on the limit in the requested
    /// direction. Notes without a sample are skipped, and an empty sequence returns true.
    /// </summary>
    public static bool CanTuneUpOrDown(IEnumerable<HandpanNoteViewModel> notes, bool tuneUp)
    {
        var scale = tuneUp ? HighestNoteValue : LowestDingValue;
        foreach (var note in notes)
        {
            if (note.NoteSample != null && note.NoteSample.GetNumericValue() == scale)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Builds a new handpan rather than changing the given one. The method runs synchronously and
    /// returns the new instrument together with the sharp-or-flat choice it made.
    /// </summary>
    public static (HandpanViewModel, bool) TuneUpOrDownAsync(HandpanViewModel handpan, bool tuneUp)
    {
        var newHandpan = new HandpanViewModel
        {
            IsFirstNoteCentered = handpan.IsFirstNoteCentered,
            UseCustomNumbering = handpan.UseCustomNumbering,
            MutantNotesLayoutId = handpan.MutantNotesLayoutId
        };
        var noteSamples = new List<NoteSampleViewModel>();
        var isHighDings = false;

        foreach (var note in handpan.Notes)
        {
            // Each note is copied first and then given a retuned sample, so the source handpan's
            // notes keep their original samples.
            var newNote = note.Copy(false);
            newHandpan.Notes.Add(newNote);

            if (note.NoteSample != null)
            {
                newNote.NoteSample = note.TuneUpOrDown(tuneUp);
                noteSamples.Add(newNote.NoteSample);
                if (newNote.IsBottomNote())
                {
                    // Bottom notes are resized because their size depends on their pitch.
                    newNote.BottomNote_SizeAccordingToMusicNote();
                }
                else
                {
                    // If several notes are ding domes, the last one decides whether the name gets
                    // the octave-2 suffix.
                    if (newNote.HandpanPart == EHandpanPart.DingDome)
                        isHighDings = newNote.NoteSample.Octave == 2;
                }
            }
        }
        // The sharp-or-flat choice needs the full set of retuned pitches, so it can only be made
        // after the loop has finished.
        var notes = noteSamples.Select(n => n.Note).ToHashSet();
        var dingNote = newHandpan.Notes.FirstOrDefault(n => n.HandpanPart == EHandpanPart.DingDome);
        var useSharp = MusicStatics.UseSharp(notes, dingNote?.NoteSample?.Note, handpan.Name, tuneUp);

        // The list holds the same sample objects that were assigned to the new notes, so
        // respelling them here also updates the notes.
        foreach (var note in noteSamples)
        {
            note.Note = MusicStatics.UpdateAlteration(note.Note, useSharp);
        }

        newHandpan.Name = TuneNameUpOrDown(handpan.Name, tuneUp, useSharp, isHighDings);

        return (newHandpan, useSharp);
    }
    /// <summary>
    /// Tuning up passes whether the note is a tonefield, and tuning down passes whether it is a
    /// ding dome. Each flag steers the IsDingPitch update in its own direction.
    /// </summary>
    public static NoteSampleViewModel TuneUpOrDown(this HandpanNoteViewModel note, bool tuneUp)
    {
        return tuneUp
            ? note.NoteSample.TuneUp(note.IsNoteTonefield())
            : note.NoteSample.TuneDown(note.IsDingDome());
    }

    /// <summary>
    /// Only B rolls over into the next octave. For example, a B in octave 3 is tuned up to a note
    /// in octave 4.
    /// </summary>
    public static NoteSampleViewModel TuneUp(this NoteSampleViewModel sample, bool isRegularNote)
    {
        var octave = sample.Octave + (sample.Note == ENote.B ? 1 : 0);
        var note = MusicStatics.TuneUp(sample.Note);
        var isDingPitch = sample.IsDingPitch;
        var numericValue = MusicStatics.GetNumericValue(note, octave);
        // The ding-pitch flag is cleared once the result leaves the ding range. For tonefield
        // notes it is also cleared at three steps or more above LowestNote.
        if (numericValue > HighestDingValue || (numericValue >= LowestNoteValue + 3 && isRegularNote))
            isDingPitch = false;
        // Past HighestNoteValue the step is refused, and an unchanged copy of the sample, with its
        // original flag, is returned.
        if (numericValue > HighestNoteValue)
        {
            return new NoteSampleViewModel
            {
                Note = sample.Note,
                Octave = sample.Octave,
                IsDingPitch = sample.IsDingPitch
            };
        }

        return new NoteSampleViewModel
        {
            Octave = octave,
            Note = note,
            IsDingPitch = isDingPitch
        };
    }

    /// <summary>
    /// This mirrors TuneUp: only C drops to the previous octave.
    /// </summary>
    public static NoteSampleViewModel TuneDown(this NoteSampleViewModel sample, bool isDingNote)
    {
        var octave = sample.Octave - (sample.Note == ENote.C ? 1 : 0);
        var note = MusicStatics.TuneDown(sample.Note);
        var isDingPitch = sample.IsDingPitch;
        var numericValue = MusicStatics.GetNumericValue(note, octave);
        // The flag is set near the bottom of the note range, or for ding notes that still fall
        // inside the ding range.
        if (numericValue < LowestNoteValue + 3 || (numericValue <= HighestDingValue && isDingNote))
            isDingPitch = true;
        // Below LowestDingValue the step is refused, and an unchanged copy is returned.
        if (numericValue < LowestDingValue)
        {
            return new NoteSampleViewModel
            {
                Note = sample.Note,
                Octave = sample.Octave,
                IsDingPitch = sample.IsDingPitch
            };
        }

        return new NoteSampleViewModel
        {
            Octave = octave,
            Note = note,
            IsDingPitch = isDingPitch
        };
    }

    /// <summary>
    /// Retunes the note names found among the space-separated tokens of the name. Tokens that match
    /// no note, such as scale words, are kept as they are. A null or empty name comes back
    /// unchanged.
    /// </summary>
    public static string TuneNameUpOrDown(string name, bool tuneUp, bool useSharp, bool isDingInSecondOctave)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        CreateParsingMap();
        var splitName = name.Split(' ');
        var result = new List<string>();

        foreach (var item in splitName)
        {
            // The syllabic map is checked first, so a token found in both maps is respelled in
            // syllabic form.
            if (_parsingMap_Syllabic.ContainsKey(item))
            {
                var note = _parsingMap_Syllabic[item];
                var tunedNote = tuneUp ? MusicStatics.TuneUp(note) : MusicStatics.TuneDown(note);
                var adaptedAlterationNote = MusicStatics.UpdateAlteration(tunedNote, useSharp);
                var tunedName = MusicStatics.GetNoteDisplayName(adaptedAlterationNote, NoteNameConvention.Syllabic);
                // The suffix is added to every matched token whenever the ding ends up in octave
                // 2, whether or not the token had one before.
                if (isDingInSecondOctave)
                    tunedName += "2";
                result.Add(tunedName);
            }
            else if (_parsingMap_Alphabetical.ContainsKey(item))
            {
                var note = _parsingMap_Alphabetical[item];
                var tunedNote = tuneUp ? MusicStatics.TuneUp(note) : MusicStatics.TuneDown(note);
                var adaptedAlterationNote = MusicStatics.UpdateAlteration(tunedNote, useSharp);
                var tunedName = MusicStatics.GetNoteDisplayName(adaptedAlterationNote, NoteNameConvention.Alphabetical);
                if (isDingInSecondOctave)
                    tunedName += "2";
                result.Add(tunedName);
            }
            else
            {
                result.Add(item);
            }
        }
        // Joining with a single space normalizes any repeated spaces, because empty tokens from
        // the split are added back as empty strings.
        return string.Join(' ', result);
    }

    private static Dictionary<string, ENote> _parsingMap_Syllabic;
    private static Dictionary<string, ENote> _parsingMap_Alphabetical;

    /// <summary>
    /// Lazily builds reverse maps from display name to note. ToDictionary throws if two notes share
    /// a display name, and Add throws if one of the extra keys already exists.
    /// </summary>
    private static void CreateParsingMap()
    {
        if (_parsingMap_Alphabetical == null)
        {
            _parsingMap_Alphabetical = MusicStatics.AlphabeticalNotation.ToDictionary(pair => pair.Value, pair => pair.Key);
            // Octave-2 spellings from E to B, in both sharp and flat forms, let names whose ding
            // already sits in octave 2 be parsed. Each flat spelling maps to the sharp enum value.
            _parsingMap_Alphabetical.Add("E2", ENote.E);
            _parsingMap_Alphabetical.Add("F2", ENote.F);
            _parsingMap_Alphabetical.Add("F#2", ENote.Fsharp);
            _parsingMap_Alphabetical.Add("Gb2", ENote.Fsharp);
            _parsingMap_Alphabetical.Add("G2", ENote.G);
            _parsingMap_Alphabetical.Add("G#2", ENote.Gsharp);
            _parsingMap_Alphabetical.Add("Ab2", ENote.Gsharp);
            _parsingMap_Alphabetical.Add("A2", ENote.A);
            _parsingMap_Alphabetical.Add("A#2", ENote.Asharp);
            _parsingMap_Alphabetical.Add("Bb2", ENote.Asharp);
            _parsingMap_Alphabetical.Add("B2", ENote.B);
        }
        if (_parsingMap_Syllabic == null)
        {
            _parsingMap_Syllabic = MusicStatics.SyllabicNotation.ToDictionary(pair => pair.Value, pair => pair.Key);
            // These are the same octave-2 entries as above, in syllabic spelling.
            _parsingMap_Syllabic.Add("Mi2", ENote.E);
            _parsingMap_Syllabic.Add("Fa2", ENote.F);
            _parsingMap_Syllabic.Add("Fa#2", ENote.Fsharp);
            _parsingMap_Syllabic.Add("Solb2", ENote.Fsharp);
            _parsingMap_Syllabic.Add("Sol2", ENote.G);
            _parsingMap_Syllabic.Add("Sol#2", ENote.Gsharp);
            _parsingMap_Syllabic.Add("Lab2", ENote.Gsharp);
            _parsingMap_Syllabic.Add("La2", ENote.A);
            _parsingMap_Syllabic.Add("La#2", ENote.Asharp);
            _parsingMap_Syllabic.Add("Sib2", ENote.Asharp);
            _parsingMap_Syllabic.Add("Si2", ENote.B);
        }
    }
}

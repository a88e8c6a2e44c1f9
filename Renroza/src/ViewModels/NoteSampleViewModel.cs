/*
 * Represents one playable note as its note, its octave and whether it is a ding pitch. Its display
 * name is built from the note-naming convention in the editor settings, which are fetched from the
 * IoC container. It converts to and from NoteSample, looks up a sound sample name, and orders
 * notes by numeric pitch.
 */
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Services.Audio;
using System;
using System.Text.Json.Serialization;

namespace Renroza.ViewModels;

public class NoteSampleViewModel : BaseViewModel {
    [JsonInclude]
    public ENote Note;
    [JsonInclude]
    public int Octave;

    public bool IsDingPitch {
        get => field;
        set => SetProp(ref field, value);
    }

    public string DisplayName {
        get => field;
        set => SetProp(ref field, value, comparer: StringComparer.Ordinal);
    }

    public NoteSampleViewModel() { }
    public NoteSampleViewModel(NoteSample noteSample) : this(noteSample.Note, noteSample.Octave, noteSample.IsDingPitch) { }

    public NoteSampleViewModel(ENote note, int octave, bool isDingPitch) {
        IsDingPitch = isDingPitch;
        Note = note;
        Octave = octave;
        // This runs last because the display name reads Note and Octave.
        SetDisplayName();
    }

    public void SetDisplayName() {
        // The convention is read at call time, so an existing name keeps its old form until this
        // runs again. The octave number is appended to the note name.
        DisplayName = MusicStatics.GetNoteDisplayName(Note, Services.IoC.Get<EditorSettingsViewModel>().NoteNameConvention) + Octave;
    }

    public string GetSampleName() {
        // Ding notes look up the plain Ding sample variant; all other notes pass null.
        EDingSampleType? ding = IsDingPitch ? EDingSampleType.Ding : null;
        return SoundSamples.GetSampleName(Note, Octave, ding);
    }
    public int GetNumericValue() { return MusicStatics.GetNumericValue(Note, Octave); }
    public int GetIntervalTo(NoteSampleViewModel other) { return MusicStatics.GetInterval_Normalized(GetNumericValue(), other.GetNumericValue()); }
    public NoteSample GetNoteSample() { return new(Note, Octave, IsDingPitch); }
    /// <summary>
    /// Ordering uses numeric pitch only, so a ding and a non-ding pitch at the same note and octave
    /// compare as 0. A null argument returns -1.
    /// </summary>
    public int Compare(NoteSampleViewModel? y) {
        if (y is null) { return -1; }
        int x = GetNumericValue();
        int yy = y.GetNumericValue();
        if (x > yy) { return 1; }
        if (x < yy) { return -1; }
        return 0;
    }

    public bool Equals(NoteSampleViewModel? other) {
        if (other is null) {
            return false;
        }
        // Unlike Compare, equality also requires matching IsDingPitch.
        return Note == other.Note && IsDingPitch == other.IsDingPitch && Octave == other.Octave;
    }
}

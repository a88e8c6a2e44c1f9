/*
 * Builds a seven-note scale from a root note and a step pattern in MusicStatics.ScaleStructures.
 * Spellings and pitch values are kept in parallel lists, and FindScales uses the values to match
 * note sets.
 */
namespace Renroza.Core;

public class Scale
{
    public List<ENote> Notes { get; }
    public List<int> NotesValues { get; }
    public ENote RootNote { get; }
    public EScale ScaleType { get; }
    public bool UseSharp { get; }

    public string GetDisplayName(NoteNameConvention noteNameConvention)
    {
        return RootNote.GetScaleName(ScaleType, noteNameConvention);
    }

    public Scale(EScale scale, ENote rootNote, bool useSharp)
    {
        var structure = MusicStatics.ScaleStructures[scale];

        var rootValue = rootNote.GetNumericValue();
        var currentIntervalFromRoot = 0;

        UseSharp = useSharp;
        RootNote = rootNote;
        ScaleType = scale;
        Notes = new List<ENote> { rootNote };
        NotesValues = new List<int> { rootValue };
        // Walks the first six steps, adding each to a running distance from the root. Major on D
        // (2) with sharps gives values 4, 6, 7, 9, 11, 1, spelled E F# G A B C#.
        for (int i = 0; i < structure.Count - 1; i++)
        {
            currentIntervalFromRoot += structure[i];

            //Normalized in 0-11 range
            var noteValue = rootValue.AddInterval_Normalized(currentIntervalFromRoot);
            var note = noteValue.ToNoteName(useSharp);

            NotesValues.Add(noteValue);
            Notes.Add(note);
        }
    }

    public bool Equals(Scale? other)
    {
        // Compares root spellings, not pitch values, so Csharp and Dflat roots count as different
        // scales.
        return other != null && other.ScaleType == ScaleType && other.RootNote == RootNote;
    }
}

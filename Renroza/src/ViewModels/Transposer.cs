using System.Collections.Generic;
using System.Linq;
using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// Moves a track's notes onto a new handpan, as chosen in the transposition dialog (or the identity
/// for a tuning): each played notation goes to its new notation, or becomes a desired note when the
/// new handpan lacks it. Desired notes already in the track are shifted by the same number of
/// semitones and placed on the new handpan when one of its notes has that pitch.
/// </summary>
public class Transposer
{
    private readonly Dictionary<ENotation, NoteTranspositionResult> _noteTranspositionResults;
    private readonly int _semitoneMod;
    private readonly bool _useSharp;
    /// <summary>
    /// Pitch value -> notation of the new handpan's notes; empty for the identity transposer.
    /// </summary>
    private readonly Dictionary<int, ENotation> _newNotesByValue = new();

    public Transposer(Dictionary<ENotation, NoteTranspositionResult> noteTranspositionResults, int semitoneMod,
        bool useSharp, List<NoteTranspositionData>? customNotes)
    {
        _noteTranspositionResults = noteTranspositionResults;
        _semitoneMod = semitoneMod;
        _useSharp = useSharp;

        // The delete entry (None) is no note of the handpan.
        foreach (NoteTranspositionData note in customNotes?.Where(n => n.Notation != ENotation.None) ?? [])
        {
            _newNotesByValue.TryAdd(note.NoteValue, note.Notation);
        }
    }

    public void Transpose(TrackViewModel track)
    {
        foreach (SplitSubdivision subdivision in track.Subdivisions)
        {
            foreach (TablatureNote note in subdivision.Notes)
            {
                Transpose(note);
            }
        }
    }

    /// <summary>
    /// A played notation absent from the results is kept as it is.
    /// </summary>
    public void Transpose(TablatureNote note)
    {
        if (note.HasNote())
        {
            if (_noteTranspositionResults.TryGetValue(note.Note, out NoteTranspositionResult? result))
            {
                // None with no desired note is the "delete" choice: the note is cleared.
                note.SetNote(result.NewNotation, desiredNote: result.NewNotation == ENotation.None ? result.DesiredNote : null);
            }

            return;
        }

        if (note.HasDesiredNote())
        {
            int value = note.DesiredNote!.GetNumericValue() + _semitoneMod;
            if (_newNotesByValue.TryGetValue(value, out ENotation notation))
            {
                note.SetNote(notation);
            }
            else
            {
                note.SetNote(ENotation.None, desiredNote: new MusicNote(value, _useSharp));
            }
        }
    }
}

/*
 * Replaces note values using the NotesToReplace map, over the selection or, when
 * SearchInWholeTablature is set, over the whole track. TryExecute is overridden only to widen the
 * range before snapshotting.
 */
using System.Collections.Generic;
using Renroza.Core;

namespace Renroza.UndoRedo;

public class FindAndReplaceCommand: MultiNoteCommand
{
    public bool SearchInWholeTablature;
    public Dictionary<ENotation, ENotation> NotesToReplace;

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return note.HasNote() && NotesToReplace.ContainsKey(note.Note);
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.SetNote(NotesToReplace[note.Note]);
    }

    public override TryExecuteResult TryExecute()
    {
        var fromSubdivisionIndex = FromSubdivisionIndex;
        var toSubdivisionIndex = ToSubdivisionIndex;
        var fromNoteIndex = FromNoteIndex;
        var toNoteIndex = ToNoteIndex;

        if (SearchInWholeTablature)
        {
            fromSubdivisionIndex = 0;
            toSubdivisionIndex = Track.Subdivisions.Count - 1;
            fromNoteIndex = 0;
            // The whole-track search covers note indices 0 through 3 in each subdivision.
            toNoteIndex = 3;
        }

        foreach (var subdivision in Track.IterateSplitSubdivisions(fromSubdivisionIndex, toSubdivisionIndex))
        {
            for (var i = fromNoteIndex; i <= toNoteIndex; i++)
            {
                var note = subdivision[i];
                // Only notes whose value is a key get a snapshot, so the lookup in ExecuteCore
                // always finds one.
                if (ShouldSnapshot(note))
                {
                    StoreSnapshot(note);
                }
            }
        }

        // All matches are snapshotted before any change, so with A→B and B→C a note holding A ends
        // as B, not C.
        if (_snapshots.Count == 0)
        {
            return Fail();
        }
        return new TryExecuteResult(true, Execute());
    }
}

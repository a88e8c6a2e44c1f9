/*
 * Base for commands that change bar structure. Execute stores the tempo-track structure snapshot
 * and queues one snapshot per changed track; TryExecute counts a null structure snapshot as
 * failure. Unexecute restores the tempo track, adjusts sections, restores the tracks, then
 * recomputes subdivisions and layout from the snapshot's bar index.
 */
using System.Collections.Generic;
using Renroza.Core;

namespace Renroza.UndoRedo;

public abstract class BarCommand<T>: UndoableCommand where T: GenericSnapshot<T>
{
    protected Queue<T> _snapshots = new();
    protected TabStructureSnapshot _structureSnapshot;

    public override TryExecuteResult TryExecute()
    {
        var selection = Execute();
        return new TryExecuteResult(_structureSnapshot != null, selection);
    }

    public override Selection Unexecute()
    {
        TempoTrack.Restore(_structureSnapshot);
        UnexecuteUpdateSections();

        // The index only counts; Dequeue restores snapshots in the order they were queued and
        // leaves the queue empty for a later Execute to refill.
        for (var i = _snapshots.Count - 1; i >= 0; i--)
        {
            _snapshots.Dequeue().Restore();
        }

        Update();
        return SelectAfterUnexecute();
    }

    protected virtual void Update()
    {
        Tablature.UpdateSubdivisions(_structureSnapshot.UpdateFromBarIndex());
        UpdateVisualLayout();

        if (_structureSnapshot.ShouldRedrawTempo())
        {
            RedrawTempo();
        }
    }

    protected virtual Selection SelectAfterUnexecute()
    {
        return Selection;
    }

    protected virtual void UnexecuteUpdateSections()
    {
    }
}

/*
 * Toggles the selected subdivision between one and two split columns and applies that count to
 * every subdivision in range. A list snapshot is queued for each subdivision whose column count
 * changed. Undo restores the snapshots, and both directions recompute subdivisions from
 * FromBarIndex and refresh the layout.
 */
using System.Collections.Generic;

namespace Renroza.UndoRedo
{
    public class SplitSubdivisionCommand : UndoableCommand
    {
        private int _splitCount;

        private Queue<ListSnapshot<SplitSubdivision>> _snapshots = new Queue<ListSnapshot<SplitSubdivision>>();

        public override TryExecuteResult TryExecute()
        {
            // The target comes from the selected subdivision alone: unsplit means 2 columns and
            // split means 1, for the whole range.
            bool e = !SelectedSubdivision.IsSplit;
            _splitCount = e ? 2 : 1;
            return new TryExecuteResult(success: true, Execute());
        }

        public override Selection Execute()
        {
            ForEachBeatSubdivision(subdivision =>
            {
                ListSnapshot<SplitSubdivision> snapshot = subdivision.Update(_splitCount);
                if (snapshot != null)
                {
                    _snapshots.Enqueue(snapshot);
                }
            });
            Track.UpdateSubdivisions(FromBarIndex);
            UpdateVisualLayout();
            return UpdateSelection();
        }

        public override Selection Unexecute()
        {
            // Each queued snapshot is dequeued and restored, emptying the queue for a later redo.
            for (int i = _snapshots.Count - 1; i >= 0; i--)
            {
                ListSnapshot<SplitSubdivision> snapshot = _snapshots.Dequeue();
                snapshot.Restore();
            }
            Track.UpdateSubdivisions(FromBarIndex);
            UpdateVisualLayout();
            return Selection;
        }
    }
}

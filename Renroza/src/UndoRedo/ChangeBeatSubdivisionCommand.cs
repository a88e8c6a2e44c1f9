/*
 * Raises or lowers the subdivision count of each beat in the command's range and queues a list
 * snapshot for every beat that actually changed. Undo replays those snapshots. Both directions
 * then recompute track subdivisions from FromBarIndex and refresh the layout.
 */
using System.Collections;
using System.Collections.Generic;
using Renroza.ViewModels;


namespace Renroza.UndoRedo
{
    public class ChangeBeatSubdivisionCommand : UndoableCommand
    {
        public bool Increase;
        private Queue<ListSnapshot<BeatSubdivision>> _snapshots = new Queue<ListSnapshot<BeatSubdivision>>();

        public override TryExecuteResult TryExecute()
        {
            Selection selection = Execute();
            // Success means at least one beat changed; when every beat returned null, nothing was
            // queued.
            return new TryExecuteResult(_snapshots.Count > 0, selection);
        }

        public override Selection Execute()
        {
            ForEachBeat(beat =>
            {
                var snapshot = Increase ? beat.IncreaseBeatSubdivisions() : beat.DecreaseBeatSubdivisions();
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
            // Each queued snapshot is dequeued and restored, which leaves the queue empty so a
            // redo can refill it.
            for (int i = _snapshots.Count - 1; i >= 0; i--)
            {
                ListSnapshot<BeatSubdivision> snapshot = _snapshots.Dequeue();
                snapshot.Restore();
            }
            Track.UpdateSubdivisions(FromBarIndex);
            UpdateVisualLayout();
            return Selection;
        }

    }
}

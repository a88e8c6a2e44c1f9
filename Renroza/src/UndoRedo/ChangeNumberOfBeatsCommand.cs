/*
 * Sets a new beat count on bars FromBarIndex through ToBarIndex of the tempo track, then updates
 * those bars in every track, queuing only the snapshots that bars return.
 */
using Renroza.Core;

namespace Renroza.UndoRedo;

public class ChangeNumberOfBeatsCommand: BarCommand<ListSnapshot<Beat>>
{
    public int NewNumberOfBeats;

    public override Selection Execute()
    {
        _structureSnapshot = TempoTrack.UpdateNumberOfBeats(FromBarIndex, ToBarIndex, NewNumberOfBeats);
        // A null snapshot means the tempo track made no change; returning null makes TryExecute
        // report failure.
        if (_structureSnapshot == null)
        {
            return null;
        }

        foreach (var trackVm in Tablature.Tracks)
        {
            for (var i = FromBarIndex; i <= ToBarIndex; i++)
            {
                var snapshot = trackVm.Bars[i].Update(NewNumberOfBeats);
                if (snapshot != null)
                {
                    _snapshots.Enqueue(snapshot);
                }
            }
        }

        Update();
        return UpdateSelection();
    }
}

/*
 * Deletes bars FromBarIndex through ToBarIndex from the tempo track, then removes the same range
 * from sections and from every track. Undo reinserts that many bars into sections at the same
 * start.
 */
using Renroza.Core;

namespace Renroza.UndoRedo;

public class DeleteBarCommand: BarCommand<TrackSnapshot>
{
    public override Selection Execute()
    {
        _structureSnapshot = TempoTrack.DeleteBars(FromBarIndex, ToBarIndex);
        if (_structureSnapshot == null)
        {
            return null;
        }

        var fromBar = _structureSnapshot.FirstModifiedBarIndex();
        // Range comes from the snapshot, not the request: first modified bar 3 with two removed
        // bars gives bars 3 to 4.
        var toBar = fromBar + _structureSnapshot.RemovedBars.Count - 1;

        Tablature.Editor.Sections.OnBarsRemoved(fromBar, toBar);

        foreach (var trackVm in Tablature.Tracks)
        {
            var snapshot = trackVm.DeleteBars(fromBar, toBar);
            _snapshots.Enqueue(snapshot);
        }

        Update();
        // When the last bars were deleted, Min moves the selection to the bar that is now last.
        var selectedSubdivisionIndex = Track.Bars[System.Math.Min(FromBarIndex, Track.Bars.Count - 1)].FirstSubdivisionIndex;
        return new Selection(Track, selectedSubdivisionIndex, SelectedNoteIndex);
    }

    protected override void UnexecuteUpdateSections()
    {
        var fromBar = _structureSnapshot.FirstModifiedBarIndex();
        var barsCount = _structureSnapshot.RemovedBars.Count;
        Tablature.Editor.Sections.OnBarsInserted(fromBar, barsCount);
    }
}

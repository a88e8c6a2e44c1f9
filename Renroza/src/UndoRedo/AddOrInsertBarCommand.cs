/*
 * Adds one bar at the end of the tempo track, or inserts one at the selected bar when Insert is
 * set, then adds the matching bars to every track and, for inserts only, shifts sections. Undo
 * goes through the base class and removes that single bar from the sections again.
 */
using System.Linq;
using Renroza.Core;

namespace Renroza.UndoRedo;

public class AddOrInsertBarCommand : BarCommand<TrackSnapshot>
{
    public bool Insert;
    private int _insertAt;

    public override Selection Execute()
    {
        _structureSnapshot = Insert ? TempoTrack.InsertBar(SelectedBarIndex) : TempoTrack.AddBar();

        _insertAt = _structureSnapshot.AddedBars.First().Key;

        if (Insert)
        {
            Tablature.Editor.Sections.OnBarsInserted(_insertAt, 1);
        }

        foreach (var trackVm in Tablature.Tracks)
        {
            var snapshot = trackVm.AddBars(_structureSnapshot.AddedBars);
            _snapshots.Enqueue(snapshot);
        }

        Update();

        // Selects the first subdivision of the bar after _insertAt; Min keeps the index in range
        // when _insertAt is already the last bar.
        var selectedSubdivisionIndex = Track.Bars[System.Math.Min(_insertAt + 1, Track.Bars.Count - 1)].GetFirstSubdivision().Index;
        return new Selection(Track, selectedSubdivisionIndex, SelectedNoteIndex);
    }

    protected override Selection SelectAfterUnexecute()
    {
        if (Insert)
        {
            var subdivisionIndex = Track.Bars[_insertAt].FirstSubdivisionIndex;
            return new Selection(Track, subdivisionIndex, SelectedNoteIndex);
        }
        else
        {
            var subdivisionIndex = Track.Subdivisions.Last().Index;
            return new Selection(Track, subdivisionIndex, SelectedNoteIndex);
        }
    }

    protected override void UnexecuteUpdateSections()
    {
        // The range starts and ends at _insertAt, so sections lose exactly the one added bar.
        Tablature.Editor.Sections.OnBarsRemoved(_insertAt, _insertAt);
    }
}

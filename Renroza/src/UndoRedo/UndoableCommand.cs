using System;
using System.Collections.Generic;
using System.Linq;
using Renroza.ViewModels;

namespace Renroza.UndoRedo;

/// <summary>
/// Outcome of a first execution: whether something changed (only then is the command kept for
/// undo) and the selection to show afterwards.
/// </summary>
public class TryExecuteResult
{
    public bool Success;
    public Selection Selection;

    /// <summary>
    /// Nothing was done: no success and no selection.
    /// </summary>
    public TryExecuteResult()
    {
    }

    public TryExecuteResult(bool success, Selection selection)
    {
        Success = success;
        Selection = selection;
    }
}

/// <summary>
/// Base of every undoable edit. TryExecute runs it the first time and tells whether it changed
/// anything; Execute runs it again on redo and Unexecute takes it back, each returning the
/// selection to show. The context is the selection the command was made with: the bar and beat
/// indexes under it are read when the selection is given, so undo and redo, which find the same
/// structure again, work from the same positions.
/// </summary>
public abstract class UndoableCommand
{
    private Selection _selection;
    private CellAddress _selectedCell;
    private CellAddress _fromCell;
    private CellAddress _toCell;

    public Selection Selection
    {
        get => _selection;
        set
        {
            _selection = value;
            _selectedCell = new CellAddress(value.SelectedSubdivision!);
            _fromCell = new CellAddress(value.FromSubdivision!);
            _toCell = new CellAddress(value.ToSubdivision!);
        }
    }

    public TrackViewModel Track => Selection.Track;
    public TablatureViewModel Tablature => Track.Tablature!;
    public TempoTrack TempoTrack => Tablature.TempoTrack;

    public int SelectedBarIndex => _selectedCell.BarIndex;
    public int SelectedBeatIndex => _selectedCell.BeatIndex;
    public int SelectedSubdivisionIndex => Selection.SelectedSubdivisionIndex;
    public int SelectedNoteIndex => Selection.SelectedNoteIndex;
    public int FromBarIndex => _fromCell.BarIndex;
    public int ToBarIndex => _toCell.BarIndex;
    public int FromSubdivisionIndex => Selection.FromSubdivisionIndex;
    public int ToSubdivisionIndex => Selection.ToSubdivisionIndex;
    public int FromNoteIndex => Selection.FromNoteIndex;
    public int ToNoteIndex => Selection.ToNoteIndex;

    /// <summary>
    /// Found again by position on each read, so a subdivision replaced by a paste and its undo is
    /// still the one at the selected place.
    /// </summary>
    public SplitSubdivision SelectedSubdivision => Track.Subdivisions[SelectedSubdivisionIndex];
    public Beat SelectedBeat => Track.Bars[SelectedBarIndex][SelectedBeatIndex];

    public abstract TryExecuteResult TryExecute();
    public abstract Selection Execute();
    public abstract Selection Unexecute();

    /// <summary>
    /// The command changed nothing, so it is not kept.
    /// </summary>
    protected TryExecuteResult Fail()
    {
        return new TryExecuteResult();
    }

    /// <summary>
    /// Every note of the selected cells: the subdivisions from From to To, the lanes from
    /// FromNoteIndex to ToNoteIndex.
    /// </summary>
    protected IEnumerable<TablatureNote> IterateNotes()
    {
        foreach (var subdivision in Track.IterateSplitSubdivisions(FromSubdivisionIndex, ToSubdivisionIndex))
        {
            for (var noteIndex = FromNoteIndex; noteIndex <= ToNoteIndex; noteIndex++)
            {
                yield return subdivision[noteIndex];
            }
        }
    }

    /// <summary>
    /// The beats under the selection, listed before the action runs, so the action may change
    /// their subdivisions.
    /// </summary>
    protected void ForEachBeat(Action<Beat> action)
    {
        foreach (var beat in Track.IterateBeats(FromSubdivisionIndex, ToSubdivisionIndex).ToList())
        {
            action(beat);
        }
    }

    protected void ForEachBeatSubdivision(Action<BeatSubdivision> action)
    {
        foreach (var beatSubdivision in Track.IterateBeatSubdivisions(FromSubdivisionIndex, ToSubdivisionIndex).ToList())
        {
            action(beatSubdivision);
        }
    }

    protected void ForEachSplitSubdivision(Action<SplitSubdivision> action)
    {
        foreach (var subdivision in Track.IterateSplitSubdivisions(FromSubdivisionIndex, ToSubdivisionIndex).ToList())
        {
            action(subdivision);
        }
    }

    /// <summary>
    /// The selection again after the subdivisions under it changed: the same bar, beat, beat
    /// subdivision and split column for the cursor and both ends, each clamped to what is left.
    /// </summary>
    protected Selection UpdateSelection()
    {
        return new Selection(Track,
            _selectedCell.GetSubdivisionIndex(Track), SelectedNoteIndex,
            _fromCell.GetSubdivisionIndex(Track), _toCell.GetSubdivisionIndex(Track),
            FromNoteIndex, ToNoteIndex);
    }

    /// <summary>
    /// The view lays every bar out again.
    /// </summary>
    protected void UpdateVisualLayout()
    {
        Tablature.UpdateLayout = !Tablature.UpdateLayout;
    }

    protected void RedrawTempo()
    {
        Tablature.RedrawTempo = !Tablature.RedrawTempo;
    }

    /// <summary>
    /// After a paste: the pasted subdivisions replace the ones the drawn rows hold, so the bars are
    /// laid out again; a changed bar structure (a snapshot) redraws the tempo too.
    /// </summary>
    protected void RedrawTempo(TabStructureSnapshot snapshot)
    {
        UpdateVisualLayout();
        if (snapshot == null)
        {
            return;
        }
        RedrawTempo();
    }

    protected void RedrawBars(int fromBarIndex, int toBarIndex)
    {
        Tablature.RedrawBars = new BarSpan(fromBarIndex, toBarIndex);
    }

    /// <summary>
    /// Where a cell sits in the bar structure.
    /// </summary>
    private readonly struct CellAddress
    {
        public readonly int BarIndex;
        public readonly int BeatIndex;
        private readonly int _beatSubdivisionIndex;
        private readonly int _splitSubdivisionIndex;

        public CellAddress(SplitSubdivision subdivision)
        {
            BarIndex = subdivision.BarIndex;
            BeatIndex = subdivision.BeatIndex;
            _beatSubdivisionIndex = subdivision.BeatSubdivisionIndex;
            _splitSubdivisionIndex = subdivision.SplitSubdivisionIndex;
        }

        public int GetSubdivisionIndex(TrackViewModel track)
        {
            var bar = track.Bars[Math.Min(BarIndex, track.Bars.Count - 1)];
            var beat = bar[Math.Min(BeatIndex, bar.Count - 1)];
            var beatSubdivision = beat[Math.Min(_beatSubdivisionIndex, beat.Count - 1)];
            return beatSubdivision[Math.Min(_splitSubdivisionIndex, beatSubdivision.Count - 1)].Index;
        }
    }
}

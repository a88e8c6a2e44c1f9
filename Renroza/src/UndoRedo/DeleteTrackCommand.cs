using System;
using Renroza.UndoRedo;

namespace Renroza.ViewModels;

/// <summary>
/// Removes a track; undo puts it back at its place. When the removed track was the selected one,
/// the track that takes its place is selected at the same bar.
/// </summary>
public class DeleteTrackCommand : UndoableCommand
{
    public TrackViewModel TrackToDelete;

    private int _trackIndex;

    /// <summary>
    /// The last track of a tablature cannot be removed.
    /// </summary>
    public override TryExecuteResult TryExecute()
    {
        if (Tablature.Tracks.Count <= 1)
        {
            return Fail();
        }
        return new TryExecuteResult(success: true, Execute());
    }

    public override Selection Execute()
    {
        _trackIndex = Tablature.Tracks.IndexOf(TrackToDelete);
        Tablature.Tracks.RemoveAt(_trackIndex);
        Tablature.SetTrackNumber();

        if (Track != TrackToDelete)
        {
            return Selection;
        }

        var track = Tablature.Tracks[Math.Min(_trackIndex, Tablature.Tracks.Count - 1)];
        return new Selection(track, track.Bars[SelectedBarIndex].FirstSubdivisionIndex, SelectedNoteIndex);
    }

    public override Selection Unexecute()
    {
        Tablature.Tracks.Insert(_trackIndex, TrackToDelete);
        Tablature.SetTrackNumber();
        return Selection;
    }
}

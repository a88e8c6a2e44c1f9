using Renroza.UndoRedo;

namespace Renroza.ViewModels;

/// <summary>
/// Adds a track, already built with one bar per bar of the tempo track, at the end of the
/// tablature and selects it at the selected bar.
/// </summary>
public class AddTrackCommand : UndoableCommand
{
    public TablatureViewModel ThisTablature;
    public TrackViewModel TrackToAdd;

    public override TryExecuteResult TryExecute()
    {
        return new TryExecuteResult(success: true, Execute());
    }

    public override Selection Execute()
    {
        ThisTablature.Tracks.Add(TrackToAdd);
        ThisTablature.SetTrackNumber();
        TrackToAdd.UpdateSubdivisions(0);
        var subdivisionIndex = TrackToAdd.Bars[SelectedBarIndex].FirstSubdivisionIndex;
        return new Selection(TrackToAdd, subdivisionIndex, SelectedNoteIndex);
    }

    public override Selection Unexecute()
    {
        ThisTablature.Tracks.Remove(TrackToAdd);
        ThisTablature.SetTrackNumber();
        return Selection;
    }
}

namespace Renroza.UndoRedo;

/// <summary>
/// Makes the selected bar start a new line, or joins it back to the line before. Toggling is its
/// own inverse, so execute and undo run the same code.
/// </summary>
public class LineBreakCommand : UndoableCommand
{
    public override TryExecuteResult TryExecute()
    {
        return new TryExecuteResult(success: true, Execute());
    }

    public override Selection Execute()
    {
        return Toggle();
    }

    public override Selection Unexecute()
    {
        return Toggle();
    }

    private Selection Toggle()
    {
        var bar = TempoTrack.Bars[SelectedBarIndex];
        bar.LineBreak = !bar.LineBreak;
        UpdateVisualLayout();
        return Selection;
    }
}

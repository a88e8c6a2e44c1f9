namespace Renroza.UndoRedo;

public class GraceNoteCommand: ToggleNotePropertyCommand
{
    /// <summary>
    /// Starts as setting the grace note; the toggle logic flips it to clearing when every note
    /// already is one.
    /// </summary>
    private bool _executeValue = true;

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return note.HasNote();
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.IsGraceNote = _executeValue;
    }

    protected override bool CanApplyDesiredValue(TablatureNote note)
    {
        return !note.IsGraceNote;
    }

    protected override void RevertPropertyValueImpl()
    {
        _executeValue = false;
    }
}

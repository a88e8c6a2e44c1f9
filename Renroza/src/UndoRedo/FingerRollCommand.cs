/*
 * Sets finger roll on every selected note that has a note; if all of them already have it, the
 * base class reverts, and finger roll is cleared instead.
 */
namespace Renroza.UndoRedo;

public class FingerRollCommand: ToggleNotePropertyCommand
{
    private bool _executeValue = true;

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return note.HasNote();
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.IsFingerRoll = _executeValue;
    }

    protected override bool CanApplyDesiredValue(TablatureNote note)
    {
        return !note.IsFingerRoll;
    }

    protected override void RevertPropertyValueImpl()
    {
        _executeValue = false;
    }
}

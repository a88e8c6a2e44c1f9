/*
 * Note commands that toggle a property. A single pass snapshots the qualifying notes and checks
 * whether any of them can still take the desired value; if none can, the value is reverted before
 * Execute applies it.
 */
namespace Renroza.UndoRedo;

public abstract class ToggleNotePropertyCommand: MultiNoteCommand
{
    protected abstract bool CanApplyDesiredValue(TablatureNote note);
    protected abstract void RevertPropertyValueImpl();

    public override TryExecuteResult TryExecute()
    {
        // If every affected note already has the desired value, the value is reverted instead.
        var shouldSetPropertyValue = true;
        foreach (var note in IterateNotes())
        {
            if (ShouldSnapshot(note))
            {
                StoreSnapshot(note);
                if (CanApplyDesiredValue(note))
                {
                    // One note that can still take the value is enough to keep the set path.
                    shouldSetPropertyValue = false;
                }
            }
        }

        if (_snapshots.Count == 0)
        {
            // Failing here comes before any revert, so an empty selection leaves the command's
            // value unchanged.
            return Fail();
        }

        if (shouldSetPropertyValue)
        {
            RevertPropertyValueImpl();
        }

        return new TryExecuteResult(true, Execute());
    }
}

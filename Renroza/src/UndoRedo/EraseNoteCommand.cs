/*
 * Resets every selected note that holds a note or desired note; undo restores the snapshots.
 */
namespace Renroza.UndoRedo;

public class EraseNoteCommand: MultiNoteCommand
{
    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return note.HasNoteOrDesiredNote();
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.Reset(true);
    }
}

/*
 * Erases one selected note, keeping a NoteSnapshot of it so undo can put every stored field back.
 */
namespace Renroza.UndoRedo
{
    public class EraseNoteCommand_Single : SingleNoteCommand
    {
        private NoteSnapshot _snapshot;

        public override TryExecuteResult TryExecute()
        {
            // Cells with neither a note nor a desired note fail, so erasing an empty cell adds no
            // undo step.
            if (SelectedNote.HasNoteOrDesiredNote())
            {
                _snapshot = SelectedNote.Snapshot();
                return new TryExecuteResult(success: true, Execute());
            }
            return Fail();
        }

        protected override void ExecuteCore()
        {
            SelectedNote.Reset(true);
        }

        protected override void UnexecuteCore()
        {
            SelectedNote.Restore(_snapshot);
        }
    }
}

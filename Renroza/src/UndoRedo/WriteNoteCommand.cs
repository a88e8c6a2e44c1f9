using Renroza.Core;

namespace Renroza.UndoRedo;

/// <summary>
/// Writes a notation into the cell under the cursor (typed, a percussive sound or a handpan note
/// played on the instrument view).
/// </summary>
public class WriteNoteCommand : SingleNoteCommand
{
    public ENotation NewNotation;

    private NoteSnapshot _snapshot;

    /// <summary>
    /// Writing the notation the cell already holds changes nothing and fails.
    /// </summary>
    public override TryExecuteResult TryExecute()
    {
        if (SelectedNote.Note == NewNotation && !SelectedNote.HasDesiredNote())
        {
            return Fail();
        }
        _snapshot = SelectedNote.Snapshot();
        return new TryExecuteResult(success: true, Execute());
    }

    protected override void ExecuteCore()
    {
        SelectedNote.SetNote(NewNotation);
    }

    protected override void UnexecuteCore()
    {
        SelectedNote.Restore(_snapshot);
    }
}

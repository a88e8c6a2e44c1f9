namespace Renroza.UndoRedo;

/// <summary>
/// Base for commands that change the one note under the cursor; the note is redrawn after each
/// change and undo, and the selection stays as it was.
/// </summary>
public abstract class SingleNoteCommand : UndoableCommand
{
    public TablatureNote SelectedNote => SelectedSubdivision[SelectedNoteIndex];

    protected abstract void ExecuteCore();
    protected abstract void UnexecuteCore();

    public override Selection Execute()
    {
        ExecuteCore();
        Tablature.Redraw(SelectedNote);
        return Selection;
    }

    public override Selection Unexecute()
    {
        UnexecuteCore();
        Tablature.Redraw(SelectedNote);
        return Selection;
    }
}

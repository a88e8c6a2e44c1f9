/*
 * Template for note-editing commands. TryExecute snapshots every note from IterateNotes that
 * passes ShouldSnapshot and fails if none do; Execute applies ExecuteCore to exactly those notes,
 * Unexecute restores them, and both then redraw them.
 */
using System.Collections.Generic;

namespace Renroza.UndoRedo;

public abstract class MultiNoteCommand: UndoableCommand
{
    protected List<NoteSnapshot> _snapshots = new();

    protected void StoreSnapshot(TablatureNote note)
    {
        _snapshots.Add(note.Snapshot());
    }

    /// <summary>
    /// Notes are found again by their subdivision and note index, so these indexes must still be
    /// valid when the command runs.
    /// </summary>
    protected TablatureNote GetTablatureNote(NoteSnapshot note)
    {
        return Track.Subdivisions[note.SubdivisionIndex][note.NoteIndex];
    }

    protected abstract bool ShouldSnapshot(TablatureNote note);
    protected abstract void ExecuteCore(TablatureNote note);

    public override TryExecuteResult TryExecute()
    {
        foreach (var note in IterateNotes())
        {
            if (ShouldSnapshot(note))
            {
                StoreSnapshot(note);
            }
        }

        if (_snapshots.Count == 0)
        {
            return Fail();
        }
        return new TryExecuteResult(true, Execute());
    }

    public override Selection Execute()
    {
        // Only snapshotted notes change, so ShouldSnapshot decides both what is edited and what
        // undo restores.
        foreach (var snapshot in _snapshots)
        {
            ExecuteCore(GetTablatureNote(snapshot));
        }

        return Update();
    }

    public override Selection Unexecute()
    {
        foreach (var snapshot in _snapshots)
        {
            GetTablatureNote(snapshot).Restore(snapshot);
        }

        return Update();
    }

    protected virtual void Redraw(TablatureNote note)
    {
        Tablature.Redraw(note);
    }

    protected Selection Update()
    {
        foreach (var snapshot in _snapshots)
        {
            Redraw(GetTablatureNote(snapshot));
        }
        return Selection;
    }
}

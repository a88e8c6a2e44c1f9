/*
 * Sets the background colour of the selected notes, snapshotting only notes whose colour differs,
 * and redraws each changed note with the extra flag set.
 */
using Renroza.Core;

namespace Renroza.UndoRedo;

public class ChangeFillColorCommand : MultiNoteCommand
{
    public RenrozaColor NewBackground;

    protected override void ExecuteCore(TablatureNote note)
    {
        note.Background = NewBackground;
    }

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return note.Background != NewBackground;
    }

    protected override void Redraw(TablatureNote note)
    {
        Tablature.Redraw(note, true);
    }
}

/*
 * Raises or lowers each selected note's velocity by one, kept within 0 to 4.
 */
using System;

namespace Renroza.UndoRedo;

public class IncreaseOrDecreaseVelocityCommand: MultiNoteCommand
{
    public bool Increase;

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return GetNewVelocity(note) != note.Velocity;
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.Velocity = GetNewVelocity(note);
    }

    private int GetNewVelocity(TablatureNote note)
    {
        // A note at 4 with Increase stays at 4, so ShouldSnapshot skips it.
        return Math.Clamp(note.Velocity + (Increase ? 1 : -1), 0, 4);
    }
}

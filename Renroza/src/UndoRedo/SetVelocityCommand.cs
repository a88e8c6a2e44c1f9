/*
 * Sets every selected note's velocity to one value, clamped to 0 to 4.
 */
using System;

namespace Renroza.UndoRedo;

public class SetVelocityCommand: MultiNoteCommand
{
    public int NewVelocity;

    public override TryExecuteResult TryExecute()
    {
        // Clamping first makes ShouldSnapshot compare the stored value: 7 becomes 4, so notes
        // already at 4 are skipped.
        NewVelocity = Math.Clamp(NewVelocity, 0, 4);
        return base.TryExecute();
    }

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return NewVelocity != note.Velocity;
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.Velocity = NewVelocity;
    }
}

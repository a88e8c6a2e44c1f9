/*
 * Applies NewEffect to every selected note that can take it; if all of them already have it, the
 * base class reverts, and the effect is set to None.
 */
using Renroza.Core;

namespace Renroza.UndoRedo;

public class NoteEffectCommand: ToggleNotePropertyCommand
{
    public NoteEffect NewEffect;

    protected override bool ShouldSnapshot(TablatureNote note)
    {
        return note.CanApplyEffect(NewEffect);
    }

    protected override void ExecuteCore(TablatureNote note)
    {
        note.Effect = NewEffect;
    }

    protected override bool CanApplyDesiredValue(TablatureNote note)
    {
        return note.Effect != NewEffect;
    }

    protected override void RevertPropertyValueImpl()
    {
        NewEffect = NoteEffect.None;
    }
}

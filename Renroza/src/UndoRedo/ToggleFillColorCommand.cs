/*
 * Sets a chosen background color on the notes handled by the toggle base. The base asks these
 * overrides whether each note differs, how to apply and redraw it, and what value to revert to.
 */
using System.Text.Json.Serialization;
using Renroza.Core;


namespace Renroza.UndoRedo
{
    public class ToggleFillColorCommand : ToggleNotePropertyCommand
    {
        public RenrozaColor NewBackground;

        protected override bool CanApplyDesiredValue(TablatureNote note)
        {
            return note.Background != NewBackground;
        }

        protected override void ExecuteCore(TablatureNote note)
        {
            note.Background = NewBackground;
        }

        protected override void RevertPropertyValueImpl()
        {
            // Reverting clears the color to None.
            NewBackground = RenrozaColor.None;
        }

        protected override bool ShouldSnapshot(TablatureNote note)
        {
            // Every note is snapshotted, whatever its current background.
            return true;
        }

        protected override void Redraw(TablatureNote note)
        {
            Tablature.Redraw(note, true);
        }
    }

}

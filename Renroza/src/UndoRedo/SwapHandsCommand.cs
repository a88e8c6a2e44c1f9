/*
 * Mirrors the notes of each split subdivision in range by exchanging slot 0 with slot 3 and slot 1
 * with slot 2. Because the exchange is its own inverse, execute and undo both run the same
 * SwapCore.
 */
namespace Renroza.UndoRedo
{
    public class SwapHandsCommand : UndoableCommand
    {
        private bool _hasChanged;

        public override TryExecuteResult TryExecute()
        {
            Selection selection = SwapCore();
            return new TryExecuteResult(_hasChanged, selection);
        }

        public override Selection Execute()
        {
            return SwapCore();
        }

        public override Selection Unexecute()
        {
            return SwapCore();
        }

        private Selection SwapCore()
        {
            var subdivisions = Track.Subdivisions;
            // One NoteSnapshot is reused as the temporary holder for every exchange.
            NoteSnapshot tempNote = new NoteSnapshot();
            ForEachSplitSubdivision(subdivision =>
            {
                // Pairs where both slots are empty are skipped, so _hasChanged reports whether any
                // note moved; once true it stays true.
                if (subdivision[0].HasNote() || subdivision[3].HasNote())
                {
                    tempNote.Snapshot(subdivision[0]);
                    subdivision[0].CopyValuesFrom(subdivision[3]);
                    Tablature.Redraw(subdivision[0], false);
                    subdivision[3].Restore(tempNote);
                    Tablature.Redraw(subdivision[3], false);
                    _hasChanged = true;
                }
                if (subdivision[1].HasNote() || subdivision[2].HasNote())
                {
                    tempNote.Snapshot(subdivision[1]);
                    subdivision[1].CopyValuesFrom(subdivision[2]);
                    Tablature.Redraw(subdivision[1], false);
                    subdivision[2].Restore(tempNote);
                    Tablature.Redraw(subdivision[2], false);
                    _hasChanged = true;
                }
            });
            return Selection;
        }
    }
}

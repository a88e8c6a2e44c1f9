/*
 * Fills an editing module with fixed values so a bound view has a complete set of state and
 * commands without any editing behaviour. The constructor sets every availability flag to a
 * constant, picks the level-2 note nuance from the editor and gives every command a DummyCommand
 * instance.
 */
using Renroza.Localization;

namespace Renroza.ViewModels;

public class DesignEditorModule_Edition : EditorModule_Edition
{
    public DesignEditorModule_Edition(TablatureEditorViewModel editor)
    {
        // Editor has to be assigned first, because the nuance lookup below reads
        // Editor.NoteNuances.
        Editor = editor;

        CanUndo = true;
        CanRedo = true;
        CanPaste = true;
        // First throws if the editor has no nuance whose Level is 2, so the constructor needs such
        // an entry to exist.
        NoteNuance = Editor.NoteNuances.First(n => n.Level == 2);
        CanRemoveTempoChange = true;
        IsComposingInput = false;
        // Tempo is held as text, so the fixed value is the string "120" and not a number.
        Tempo = "120";

        UndoCommand = new DummyCommand();
        RedoCommand = new DummyCommand();
        CopyBarsCommand = new DummyCommand();
        CopyNotesCommand = new DummyCommand();
        CutBarsCommand = new DummyCommand();
        CutNotesCommand = new DummyCommand();
        PasteCommand = new DummyCommand();
        EditTempoCommand = new DummyCommand();
        RemoveTempoChangeCommand = new DummyCommand();
        AddBarCommand = new DummyCommand();
        InsertBarCommand = new DummyCommand();
        DeleteBarCommand = new DummyCommand();
        ChangeNumberOfBeatsPerBarCommand = new DummyCommand();
        IncreaseBeatSubdivisionCommand = new DummyCommand();
        DecreaseBeatSubdivisionCommand = new DummyCommand();
        SplitCommand = new DummyCommand();
        TextInputCommand = new DummyCommand();
        ResetCellCommand = new DummyCommand();
        PercussiveSoundCommand = new DummyCommand();
        AddNoteEffectCommand = new DummyCommand();
        GraceNoteCommand = new DummyCommand();
        FingerRollCommand = new DummyCommand();
        LineBreakCommand = new DummyCommand();
        EditAnnotationCommand = new DummyCommand();
        NoteFillColorCommand = new DummyCommand();
        ToggleNoteFillColorCommand = new DummyCommand();
        FindAndReplaceCommand = new DummyCommand();
        SwapHandsCommand = new DummyCommand();
    }
}

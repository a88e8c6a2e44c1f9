/*
 * Builds a file module for a given tablature editor, giving each export, save and info command it
 * sets its own new DummyCommand instance.
 */
namespace Renroza.ViewModels;

public class DesignEditorModule_File : EditorModule_File
{
    public DesignEditorModule_File(TablatureEditorViewModel editor)
    {
        Editor = editor;

        ExportPdfCommand = new DummyCommand();
        ExportMp3Command = new DummyCommand();
        ExportWavCommand = new DummyCommand();
        ExportPanFileCommand = new DummyCommand();
        SaveCommand = new DummyCommand();
        SaveAsCommand = new DummyCommand();
        TablatureInfoCommand = new DummyCommand();
    }
}

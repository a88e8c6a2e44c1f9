/*
 * Fills a handpan note view model with fixed size, notation, type, host and editor so a designer
 * preview has something to draw.
 */
namespace Renroza.ViewModels;

public class DesignEditableHandpanNoteViewModel : EditableHandpanNoteViewModel
{
    public DesignEditableHandpanNoteViewModel()
    {
        Host = new DummyHandpanHost();

        Width = 42;
        Height = 42;
        Notation = "B1";
        NoteType = Core.EHandpanNoteType.BottomNote;

        Editor = new DesignHandpanEditorViewModel();
    }
}

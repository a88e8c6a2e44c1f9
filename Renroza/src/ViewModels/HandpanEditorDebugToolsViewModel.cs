/*
 * Dialog content that only carries a reference to a handpan editor, raising a change notification
 * when a different editor is assigned.
 */
namespace Renroza.ViewModels;

public class HandpanEditorDebugToolsViewModel : BaseViewModel, IDialogContent
{
    private HandpanEditorViewModel _Editor;

    public HandpanEditorViewModel Editor
    {
        get => _Editor;
        set
        {
            if (Equals(_Editor, value)) return;
            _Editor = value;
            OnPropertyChanged(nameof(Editor));
        }
    }

    public HandpanEditorDebugToolsViewModel(HandpanEditorViewModel editor)
    {
        Editor = editor;
    }
}

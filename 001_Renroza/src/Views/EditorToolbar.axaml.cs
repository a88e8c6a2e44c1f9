using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The editor's toolbar: file menu, save, undo and redo, playback, tempo, fill colour and the
/// edition tools of a TablatureEditorViewModel.
/// </summary>
public partial class EditorToolbar : UserControl
{
    public EditorToolbar()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

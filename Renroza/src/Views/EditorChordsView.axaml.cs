using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The editor's chords side panel: the chord chart of the selected track's handpan.
/// </summary>
public partial class EditorChordsView : UserControl
{
    public EditorChordsView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Picks one of the user's files (a bundle's tablatures, links).
/// </summary>
public partial class FilePickerView : UserControl
{
    public FilePickerView()
    {
        AvaloniaXamlLoader.Load(this);
        ItemRows.Attach(this);
    }
}

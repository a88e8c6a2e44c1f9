using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The files of My Tabs (all, or one folder's): search, sort, selection, the file actions and the
/// conflict card.
/// </summary>
public partial class FileExplorerView : UserControl
{
    public FileExplorerView()
    {
        AvaloniaXamlLoader.Load(this);
        ItemRows.Attach(this);
    }
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The editing tools of the editor toolbar gathered in one dropdown, for narrow windows.
/// </summary>
public partial class EditionToolsCompact : UserControl
{
    public EditionToolsCompact()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

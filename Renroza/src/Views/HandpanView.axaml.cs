using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Draws a HandpanViewModel: the shell and its notes where the layout puts them.
/// </summary>
public partial class HandpanView : UserControl
{
    public HandpanView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

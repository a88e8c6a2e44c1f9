using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// One conflict of the conflict dialog: keep local, keep remote, or (for contents) keep both.
/// </summary>
public partial class ConflictItemView : UserControl
{
    public ConflictItemView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The trash of My Tabs: restore or delete definitively one file, the selection or everything.
/// </summary>
public partial class TrashView : UserControl
{
    public TrashView()
    {
        AvaloniaXamlLoader.Load(this);
        ItemRows.Attach(this);
    }
}

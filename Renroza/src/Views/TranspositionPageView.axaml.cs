using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The transposition dialog: the candidate shifts side by side, one note row each.
/// </summary>
public partial class TranspositionPageView : UserControl
{
    public TranspositionPageView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

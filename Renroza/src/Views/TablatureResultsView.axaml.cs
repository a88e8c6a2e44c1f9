using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class TablatureResultsView : UserControl
{
    public TablatureResultsView()
    {
        // Fills the control from its .axaml markup; skipping this leaves the results view blank.
        AvaloniaXamlLoader.Load(this);
    }
}

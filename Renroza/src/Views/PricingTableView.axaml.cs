using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class PricingTableView : UserControl
{
    public PricingTableView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

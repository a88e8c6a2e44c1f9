/*
 * Code-behind whose constructor loads the XAML markup that defines this view.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class BundleInfoView : UserControl
{
    public BundleInfoView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

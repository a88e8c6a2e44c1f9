/*
 * Code-behind whose constructor loads the XAML markup that defines this view.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class AccountInformationView : UserControl
{
    public AccountInformationView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

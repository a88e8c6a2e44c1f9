using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The authentication screen: the current page (login, sign-up, forgot password) and the back button.
/// </summary>
public partial class AuthenticationView : UserControl
{
    public AuthenticationView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

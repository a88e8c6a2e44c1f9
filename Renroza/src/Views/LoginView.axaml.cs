using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Login page: email, password, and the links to sign-up and forgot password.
/// </summary>
public partial class LoginView : UserControl
{
    public LoginView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

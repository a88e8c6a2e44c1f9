using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Sign-up page: email, username, password and its confirmation, with the server's errors.
/// </summary>
public partial class SignUpView : UserControl
{
    public SignUpView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

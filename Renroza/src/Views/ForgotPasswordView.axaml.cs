using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Forgot password page: the email that receives the reset instructions.
/// </summary>
public partial class ForgotPasswordView : UserControl
{
    public ForgotPasswordView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

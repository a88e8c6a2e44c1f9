using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Email confirmation: the code sent by email, and a new code on request.
/// </summary>
public partial class ConfirmEmailView : UserControl
{
    public ConfirmEmailView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

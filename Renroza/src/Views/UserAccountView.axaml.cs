using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class UserAccountView : UserControl
{
    public UserAccountView()
    {
        // Loads the .axaml markup into this control; without it nothing is shown.
        AvaloniaXamlLoader.Load(this);
    }
}

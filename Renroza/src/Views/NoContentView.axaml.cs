using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class NoContentView : UserControl
{
    public NoContentView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

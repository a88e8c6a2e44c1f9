using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class MessageView : UserControl
{
    public MessageView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class SaveFileView : UserControl
{
    public SaveFileView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class SaveNewFileView : UserControl
{
    public SaveNewFileView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class ReviewFileView : UserControl
{
    public ReviewFileView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

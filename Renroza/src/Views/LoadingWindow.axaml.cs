using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The window shown while the app starts (LoadingWindowViewModel).
/// </summary>
public partial class LoadingWindow : Window
{
    public LoadingWindow()
    {
        AvaloniaXamlLoader.Load(this);
    }
}

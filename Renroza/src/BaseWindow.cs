using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Renroza;

/// <summary>
/// Base of the app's own windows: a window that has work to do once it is shown overrides
/// BaseWindow_LoadedAsync, which runs when the window is loaded.
/// </summary>
public class BaseWindow : Window
{
    public BaseWindow()
    {
        Loaded += async (sender, e) => await BaseWindow_LoadedAsync(sender, e);
    }

    private protected virtual Task BaseWindow_LoadedAsync(object? sender, RoutedEventArgs e)
    {
        return Task.CompletedTask;
    }
}

/*
 * Opens and closes dialog windows for a classic desktop Avalonia lifetime, and moves each request
 * onto the UI thread so callers may be on any thread. ShowAsync opens a modal dialog owned by the
 * newest DialogWindow or the main window, and wraps it between ShowOverlay and HideOverlay calls
 * on the main window. Show opens a modeless window centred on screen. Close finds a window by its
 * DataContext. The message and delete-confirmation helpers build a DialogViewModel and pass it to
 * ShowAsync.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;
using Renroza.Views;
using System.Linq;
using System.Threading.Tasks;

namespace Renroza;

public class DesktopDialogManager : IDialogManager
{
    private readonly IClassicDesktopStyleApplicationLifetime _app;

    public DesktopDialogManager(IClassicDesktopStyleApplicationLifetime applicationLifetime)
    {
        _app = applicationLifetime;
    }

    /// <summary>Blocking window, does not showup in task manager.</summary>
    public async Task<bool> ShowAsync(DialogViewModel viewModel)
    {
        // The async lambda's awaited bool comes back through InvokeAsync, so the caller gets the
        // dialog's result after the window closes.
        return await Dispatcher.UIThread.InvokeAsync(async () => {

            GetWindow<MainWindow>()?.ShowOverlay();
            var dialog = new DialogWindow(viewModel);

            // Get dialog windows
            var dialogWindow = _app.Windows.LastOrDefault(x => x is DialogWindow) ?? _app.MainWindow;
            // The owner is the most recently opened DialogWindow, so a nested dialog sits over the
            // newest dialog rather than the main window; MainWindow is used when no dialog is
            // open.
            var result = await dialog.ShowDialog<bool>(dialogWindow!);
            GetWindow<MainWindow>()?.HideOverlay();
            return result;
        });
    }

    /// <summary>Closes any window tied to the provided view model</summary>
    public void Close(DialogViewModel viewModel)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // DataContext is typed as object, so == compares references, and only the first window
            // bound to this exact view model instance is closed.
            var window = _app.Windows.FirstOrDefault(w => w.DataContext == viewModel);
            window?.Close();

            // The overlay is hidden even when no matching window was found.
            var owner = GetWindow<MainWindow>();
            owner?.HideOverlay();
        });
    }

    public async Task ShowMessageAsync(string title, string message, double width = 500)
    {
        await ShowAsync(new DialogViewModel
        {
            Content = new MessageViewModel(message, title, width),
            HasCancelButton = false
        });
    }

    /// <summary>
    /// A null okButtonText falls back to the localized Common.Delete label.
    /// </summary>
    public async Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null)
    {
        return await ShowAsync(new DialogViewModel
        {
            Content = new MessageViewModel(message, title, width),
            OkButtonText = okButtonText ?? Common.Delete,
            UseRedStyle = true
        });
    }

    /// <summary>Non-blocking window, shows up in task manager.</summary>
    public void Show(DialogViewModel viewModel, bool showOverlay = false)
    {
        Dispatcher.UIThread.Post(() =>
        {
            var dialog = new DialogWindow(viewModel);
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            if (showOverlay)
            {
                GetWindow<MainWindow>()?.ShowOverlay();
                // The handler exists only when showOverlay is true, so a dialog opened without the
                // overlay never hides it.
                dialog.Closed += (_, e) =>
                {
                    GetWindow<MainWindow>()?.HideOverlay();
                };
            }
            dialog.Show();
        });
    }

    /// <summary>
    /// Returns the first open window of type T; casting the null result of FirstOrDefault yields
    /// null, which the callers handle with ?.
    /// </summary>
    private T GetWindow<T>() where T: Window
        => (T)_app.Windows.FirstOrDefault(x => x is T);
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// The main window (MainViewModel): the contents, the open files, the toasts, and the overlay
/// that dims it while a dialog is open. Closing it asks about unsaved files, then shuts the app
/// down in order before it really closes.
/// </summary>
public partial class MainWindow : Window
{
    private readonly MainViewModel? _viewModel;
    private readonly Border _overlay;
    private bool _closing;
    private bool _canClose;

    public MainWindow()
    {
        AvaloniaXamlLoader.Load(this);
        _overlay = this.FindControl<Border>("Overlay")!;
    }

    public MainWindow(MainViewModel viewModel) : this()
    {
        _viewModel = viewModel;
        DataContext = viewModel;
    }

    public void ShowOverlay() => _overlay.IsVisible = true;

    public void HideOverlay() => _overlay.IsVisible = false;

    protected override async void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        if (_canClose || _viewModel == null)
            return;

        // The window stays open until the shutdown is done; a second close meanwhile is ignored.
        e.Cancel = true;
        if (_closing)
            return;

        _closing = true;
        try
        {
            if (!await _viewModel.CloseAppAsync())
                return;
        }
        finally
        {
            _closing = false;
        }

        _canClose = true;
        Close();
    }
}

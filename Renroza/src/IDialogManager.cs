using System.Threading.Tasks;
using Renroza.ViewModels;

namespace Renroza;

/// <summary>
/// Shows dialogs (DesktopDialogManager on the desktop).
/// </summary>
public interface IDialogManager
{
    /// <summary>Shows a modal dialog; true when it was closed with OK (or Yes).</summary>
    Task<bool> ShowAsync(DialogViewModel viewModel);

    /// <summary>Shows a non-modal dialog and returns at once.</summary>
    void Show(DialogViewModel viewModel, bool showOverlay = false);

    void Close(DialogViewModel viewModel);

    Task ShowMessageAsync(string title, string message, double width = 500);

    Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null);
}

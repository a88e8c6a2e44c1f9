using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// Shown in a dialog without buttons: continuing closes it with true and the selected plan, the
/// trial button closes it with true and UseTrial set; the window's close button gives false.
/// </summary>
public partial class PremiumDialogView : UserControl
{
    public PremiumDialogView()
    {
        AvaloniaXamlLoader.Load(this);
        this.FindControl<Button>("ContinueButton")!.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(true);
        this.FindControl<Button>("TrialButton")!.Click += (_, _) =>
        {
            if (DataContext is PremiumDialogViewModel viewModel)
                viewModel.UseTrial = true;
            (TopLevel.GetTopLevel(this) as Window)?.Close(true);
        };
    }
}

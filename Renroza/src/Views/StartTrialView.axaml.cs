using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Shown in a dialog without buttons: starting the trial closes it with true, later with false.
/// </summary>
public partial class StartTrialView : UserControl
{
    public StartTrialView()
    {
        AvaloniaXamlLoader.Load(this);
        this.FindControl<Button>("StartButton")!.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(true);
        this.FindControl<Button>("LaterButton")!.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(false);
    }
}

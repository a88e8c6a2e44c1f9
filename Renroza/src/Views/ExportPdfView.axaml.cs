using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// Shown in a maximized dialog without buttons: Export closes it with true once a track is ticked,
/// Cancel with false.
/// </summary>
public partial class ExportPdfView : UserControl
{
    public ExportPdfView()
    {
        AvaloniaXamlLoader.Load(this);
        this.FindControl<Button>("OkButton")!.Click += (_, _) =>
        {
            if (DataContext is ExportPdfViewModel viewModel && !viewModel.HasError())
                (TopLevel.GetTopLevel(this) as Window)?.Close(true);
        };
        this.FindControl<Button>("CancelButton")!.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(false);
    }
}

using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// The artists and community pages. Clicking an artist or an author lists their tablatures.
/// </summary>
public partial class FiltersResultsView : UserControl
{
    public FiltersResultsView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private async void Filter_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not FiltersResultsViewModel page || (sender as Control)?.DataContext is not Filter filter)
        {
            return;
        }

        try
        {
            await page.Library.AddFilterAsync(filter, TablatureSearchOrigin.FiltersPage);
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }
}

using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// The discover page. Clicking a filter of a section (a difficulty, a scale family, a tag, an
/// artist, an author) searches the library with it.
/// </summary>
public partial class DiscoverLibraryView : UserControl
{
    public DiscoverLibraryView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private async void Filter_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not DiscoverLibraryViewModel page || (sender as Control)?.DataContext is not Filter filter)
        {
            return;
        }

        try
        {
            await page.Library.AddFilterAsync(filter, TablatureSearchOrigin.Discover);
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }
}

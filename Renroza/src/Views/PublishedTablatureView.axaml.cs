using System;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// One published tablature in a list. Clicking a transposition preview opens the tablature
/// transposed onto that handpan.
/// </summary>
public partial class PublishedTablatureView : UserControl
{
    /// <summary>
    /// The transposition result starts at -1 until a handpan is chosen.
    /// </summary>
    public static readonly IValueConverter IsPercentage = new FuncValueConverter<int, bool>(p => p >= 0);

    public PublishedTablatureView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private async void TranspositionPreview_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not PublishedTablatureViewModel tablature
            || (sender as Control)?.DataContext is not TranspositionPreviewItem handpan
            || tablature.Host == null)
        {
            return;
        }

        try
        {
            await tablature.Host.OpenAndTransposeAsync(tablature, handpan);
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }
}

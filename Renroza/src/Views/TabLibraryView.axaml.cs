using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// The tab library page. Clicking a filter adds it to the search (or removes it when it is
/// selected); clicking an active filter removes it. The page's scroll offset is given to the view
/// model when it saves a page on its back stack, and set back when it asks.
/// </summary>
public partial class TabLibraryView : UserControl
{
    private TabLibraryViewModel? _viewModel;

    public TabLibraryView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private ScrollViewer? ContentScroll => this.FindControl<ScrollViewer>("ContentScroll");

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (_viewModel != null)
        {
            _viewModel.OnRequestScrollOffset = null;
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        _viewModel = DataContext as TabLibraryViewModel;
        if (_viewModel != null)
        {
            _viewModel.OnRequestScrollOffset = () => _viewModel.SavedScrollOffset = ContentScroll?.Offset.Y ?? 0;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }
    }

    private void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(TabLibraryViewModel.VerticalScrollOffsetRequest) || _viewModel == null || ContentScroll == null)
        {
            return;
        }

        if (_viewModel.VerticalScrollOffsetRequest >= 0)
        {
            ContentScroll.Offset = new Vector(ContentScroll.Offset.X, _viewModel.VerticalScrollOffsetRequest);
            // Reset, so asking for the same offset again is seen as a change.
            _viewModel.VerticalScrollOffsetRequest = -1;
        }
    }

    private async void Filter_Click(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null || (sender as Control)?.DataContext is not SelectableFilter filter)
        {
            return;
        }

        try
        {
            if (filter.IsSelected)
            {
                await _viewModel.RemoveFilterAsync(filter.Filter);
            }
            else
            {
                await _viewModel.AddFilterAsync(filter.Filter, TablatureSearchOrigin.Facet);
            }
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }

    private async void ActiveFilter_Click(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null || (sender as Control)?.DataContext is not ActiveFilter filter)
        {
            return;
        }

        try
        {
            await _viewModel.RemoveActiveFilterAsync(filter);
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }
}

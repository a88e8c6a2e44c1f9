/*
 * Turns library filter categories into selectable lists and describes the active filters that are
 * displayed. ActiveFilter wraps a category filter, a free search text or the reset-all button, and
 * formats its display text by kind. FilterCategoryViewModel copies a category's filters into a
 * private list, sorted by name if the model asks for it. It publishes them through Filters, either
 * all of them or a collapsed first few. A static dictionary keyed by filter type remembers the
 * expanded state across instances. SetActiveFilters syncs the selection flags and the active count
 * with the search parameters, and Unselect and UnselectAll then adjust them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Renroza.Core;

namespace Renroza.ViewModels;

public class ActiveFilter
{
    public bool IsSearchText { get; set; }
    public bool IsResetButton { get; set; }
    public Filter Filter { get; set; }
    public string Display { get; set; }

    /// <summary>
    /// Returns a new instance on every read, marked as the reset button and with no Filter set.
    /// </summary>
    public static ActiveFilter ResetFilter => new()
    {
        IsResetButton = true,
        Display = Core.Localization.Library.Filter_ResetAll
    };

    public ActiveFilter() {}

    public ActiveFilter(Filter filter)
    {
        IsSearchText = false;
        Filter = filter;
        // Artist and Author filters get their name wrapped in a localized format; any other type
        // shows its display text unchanged.
        Display = filter.Type switch
        {
            FilterType.Artist => string.Format(Core.Localization.Library.FilterFormat_Artist, filter.Display),
            FilterType.Author => string.Format(Core.Localization.Library.FilterFormat_Transcriber, filter.Display),
            _ => filter.Display
        };
    }

    /// <summary>
    /// Search-text entries carry no Filter; only the display text holds the searched words.
    /// </summary>
    public ActiveFilter(string searchText)
    {
        IsSearchText = true;
        Display = string.Format(Core.Localization.Library.FilterFormat_SearchText, searchText);
    }
}

public class FilterCategoryViewModel : BaseViewModel
{
    private const int _collapsedMaxItemCount = 6;
    private const int _collapsedDefaultItemCount = 4;

    private const bool _enableShowMore = false;

    /// <summary>
    /// Static, so it is shared by every category instance; it remembers, per filter type, whether
    /// the list was expanded, for categories built later.
    /// </summary>
    private static Dictionary<FilterType, bool> _expanded = new();

    /// <summary>
    /// Full list built from the model; Filters holds what is actually shown, which may be only its
    /// first few items.
    /// </summary>
    private List<SelectableFilter> _filters;

    private string _name;
    private ObservableCollection<SelectableFilter> _items;
    private int _activeFiltersCount = 0;
    private bool _canShowMore;
    private bool _isExpanded;
    private ICommand _showMoreCommand;

    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value))
                return;
            _name = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<SelectableFilter> Filters
    {
        get => _items;
        set
        {
            if (Equals(_items, value))
                return;
            _items = value;
            // FilterType is read from the first item of Filters, so it is announced as changed
            // whenever the collection is replaced.
            OnPropertyChanged(nameof(FilterType));
            OnPropertyChanged();
        }
    }

    public int ActiveFiltersCount
    {
        get => _activeFiltersCount;
        set
        {
            if (_activeFiltersCount == value)
                return;
            _activeFiltersCount = value;
            OnPropertyChanged();
        }
    }

    public FilterType FilterType => Filters.First().Filter.Type;

    public bool CanShowMore
    {
        get => _canShowMore;
        set
        {
            if (_canShowMore == value)
                return;
            _canShowMore = value;
            OnPropertyChanged();
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded == value)
                return;
            _isExpanded = value;
            OnPropertyChanged();
        }
    }

    public ICommand ShowMoreCommand
    {
        get => _showMoreCommand;
        set
        {
            if (Equals(_showMoreCommand, value))
                return;
            _showMoreCommand = value;
            OnPropertyChanged();
        }
    }

    public FilterCategoryViewModel()
    {
        ShowMoreCommand = new RelayCommand(ShowMore);
    }

    public FilterCategoryViewModel(FilterCategory model)
    {
        ShowMoreCommand = new RelayCommand(ShowMore);

        InitFromModel(model);
    }

    private void ShowMore(object parameter)
    {
        if (!CanShowMore)
            return;
        
        // Toggles the state and rebuilds the visible list, then records the new state under the
        // first filter's type. Example: with 10 filters, collapsing leaves the first 4 visible and
        // stores false for that type.
        IsExpanded = !IsExpanded;
        SetItems();

        var t = _filters.First().Filter.Type;
        if (!_expanded.ContainsKey(t))
            _expanded.Add(t, false);
        _expanded[t] = IsExpanded;
    }

    protected void InitFromModel(FilterCategory model)
    {
        Name = model.Name;
        // Wraps each model filter in a new SelectableFilter, ordered by display text when the
        // model asks for sorting, otherwise kept in model order.
        _filters = model.SortByName
            ? model.Filters.Select(f => new SelectableFilter(f)).OrderBy(f => f.Filter.Display).ToList()
            : model.Filters.Select(f => new SelectableFilter(f)).ToList();

        CanShowMore = false;
        IsExpanded = false;

        if (CanShowMore)
        {
            var t = _filters.First().Filter.Type;
            if (_expanded.ContainsKey(t))
                IsExpanded = _expanded[t];
        }

        SetItems();
    }

    private void SetItems()
    {
        // Shows everything unless showing more is possible and the list is collapsed; in that case
        // only the first _collapsedDefaultItemCount items (4) are copied, which needs at least 4
        // filters.
        if (!CanShowMore || IsExpanded)
        {
            Filters = new ObservableCollection<SelectableFilter>(_filters);
        }
        else
        {
            Filters = new ObservableCollection<SelectableFilter>();
            for (var i = 0; i < _collapsedDefaultItemCount; i++)
            {
                Filters.Add(_filters[i]);
            }
        }
    }

    public void SetActiveFilters(TablatureSearchParams searchParams)
    {
        // Recounts from zero over the full list rather than the visible one, so hidden filters are
        // synced too. Example: if 3 of 10 filters match the search parameters by IsSame, those 3
        // become selected, the other 7 are cleared and the count ends at 3.
        ActiveFiltersCount = 0;
        foreach (var filter in _filters)
        {
            if (searchParams.Filters.Any(f => f.IsSame(filter.Filter)))
            {
                filter.IsSelected = true;
                ActiveFiltersCount++;
            }
            else
            {
                filter.IsSelected = false;
            }
        }
    }

    public bool Unselect(Filter filter)
    {
        // Searches only the visible items and stops at the first match, decrementing the count
        // once; it returns false and changes nothing when no visible item matches.
        foreach (var f in Filters)
        {
            if (f.IsSame(filter))
            {
                ActiveFiltersCount--;
                f.IsSelected = false;
                return true;
            }
        }

        return false;
    }

    public void UnselectAll()
    {
        // Clears the flags on the visible items only, then resets the count to zero.
        foreach (var f in Filters)
            f.IsSelected = false;
        ActiveFiltersCount = 0;
    }
}


public class DesignFilterCategoryViewModel : FilterCategoryViewModel
{
    public DesignFilterCategoryViewModel()
    {
        var service = new Services.TabLibrary.DummyLibrarySearchService();
        var result = service.GetLibraryData();
        // Builds the category from the third entry of the dummy service's sample filter
        // categories.
        InitFromModel(result.Content.Filters[2]);
    }
}

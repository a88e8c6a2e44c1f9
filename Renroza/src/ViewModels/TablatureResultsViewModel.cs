/*
 * Runs tablature searches for the library and shows one page of results at a time. The constructor
 * takes the search parameters and sort option, creates a PaginationManager with this instance as
 * host, and registers SelectedSortOptionChanged for the sort property. InitializeAsync,
 * RefreshAsync, SelectPageAsync and a sort change all go through SearchAsync. SearchAsync cancels
 * the library's previous search, normalizes SearchParams, calls the service through
 * WrapApiRequestAsync, then prunes facets, updates the library's filters and numbers the result
 * rows. LastSortOption is static and follows the latest sort set on any instance.
 */
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.TabLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Renroza.ViewModels;

public class TablatureResultsViewModel : TabLibraryPageViewModel, IPaginationHost
{
    /// <summary>
    /// SearchAsync and SelectPageAsync change this object in place (page index, text, origin,
    /// filters, sort) before each request.
    /// </summary>
    public TablatureSearchParams SearchParams;
    /// <summary>
    /// Shared by every instance; the constructor and SelectedSortOptionChanged both overwrite it.
    /// </summary>
    public static TablatureSortOption LastSortOption = TablatureSortOption.MostPopular;

    /// <summary>
    /// Latest successful response; RemoveUselessFacets edits its Facets in place before UpdateUI
    /// reads them.
    /// </summary>
    TablatureSearchResults _searchResults;
    TablatureResultsContext _context;
    string _pageHeader;
    string _headerText;
    bool _showSortOptionDropdown;
    PaginationManager _paginationManager;

    System.Collections.ObjectModel.ObservableCollection<PublishedTablatureViewModel> _tablatures;
    TablatureSortOptionItem _selectedTablatureSortOption;
    List<TablatureSortOptionItem> _tablatureSortOptions = TablatureSortOptionItem.GetItems();

    readonly ILibraryService _searchService;

    public TablatureResultsContext Context { get => _context; set { if (_context != value) { _context = value; OnPropertyChanged(); } } }
    public string PageHeader { get => _pageHeader; set { if (_pageHeader != value) { _pageHeader = value; OnPropertyChanged(); } } }
    public string HeaderText { get => _headerText; set { if (_headerText != value) { _headerText = value; OnPropertyChanged(); } } }
    public bool ShowSortOptionDropdown { get => _showSortOptionDropdown; set { if (_showSortOptionDropdown != value) { _showSortOptionDropdown = value; OnPropertyChanged(); } } }
    public PaginationManager PaginationManager { get => _paginationManager; set { if (_paginationManager != value) { _paginationManager = value; OnPropertyChanged(); } } }

    public System.Collections.ObjectModel.ObservableCollection<PublishedTablatureViewModel> Tablatures { get => _tablatures; set { if (!Equals(_tablatures, value)) { _tablatures = value; OnPropertyChanged(); } } }
    public TablatureSortOptionItem SelectedTablatureSortOption { get => _selectedTablatureSortOption; set { if (!Equals(_selectedTablatureSortOption, value)) { _selectedTablatureSortOption = value; OnPropertyChanged(); } } }
    public List<TablatureSortOptionItem> TablatureSortOptions { get => _tablatureSortOptions; set { if (!Equals(_tablatureSortOptions, value)) { _tablatureSortOptions = value; OnPropertyChanged(); } } }

    /// <summary>
    /// Leaves _searchService, Library and SearchParams unset; DesignTablatureResultsViewModel
    /// relies on this constructor and fills in its own data.
    /// </summary>
    public TablatureResultsViewModel() { }
    public TablatureResultsViewModel(TabLibraryViewModel library, ILibraryService searchService, TablatureSearchParams searchParams, TablatureResultsContext context, string? header = null)
    {
        _searchService = searchService;
        PageHeader = header ?? Core.Localization.Library.SearchResults;
        Library = library;
        Context = context;
        SearchParams = searchParams;
        PaginationManager = new PaginationManager(this);
        LastSortOption = searchParams.SortOption;
        // The sort dropdown is hidden only for the Search context.
        ShowSortOptionDropdown = Context != TablatureResultsContext.Search;
        // Falls back to the first option when none matches the requested sort.
        SelectedTablatureSortOption = TablatureSortOptions.FirstOrDefault(x => x.Option == SearchParams.SortOption, TablatureSortOptions[0]);

        // From here on, each change of SelectedTablatureSortOption runs SelectedSortOptionChanged,
        // which starts a new search.
        AddValueChangedHandler(nameof(SelectedTablatureSortOption), SelectedSortOptionChanged);
    }

    public override async Task InitializeAsync()
    {
        // A new search resets the page index to 0 and rebuilds the pagination pages.
        await SearchAsync(true, TablatureSearchOrigin.TablaturesPage);
    }

    public async Task SelectPageAsync(int pageIndex)
    {
        // The index is set before the search; passing false to SearchAsync keeps it and leaves the
        // page list as it is.
        SearchParams.PageIndex = pageIndex;
        await SearchAsync(false, TablatureSearchOrigin.PageNavigation);
        Library.ScrollToTop();
    }

    protected override async Task InternalRefreshAsync()
    {
        // A refresh reloads the current page without resetting it to the first one.
        await SearchAsync(false, TablatureSearchOrigin.TablaturesPage);
    }

    void SelectedSortOptionChanged()
    {
        if (SelectedTablatureSortOption == null) return;
        LastSortOption = SelectedTablatureSortOption.Option;
        // Creates parameters holding only the sort option when none exist yet.
        if (SearchParams == null)
        {
            SearchParams = new TablatureSearchParams()
            {
                SortOption = SelectedTablatureSortOption.Option,
            };
        }
        else
        {
            SearchParams.SortOption = SelectedTablatureSortOption.Option;
        }
        // The task is not awaited; SearchAsync catches and reports its own exceptions.
        _ = SearchAsync(true, TablatureSearchOrigin.SortOptionChanged);
    }

    /// <summary>
    /// Returns true only when the request was cancelled; a success, any other failure or an
    /// exception all return false.
    /// </summary>
    public async Task<bool> SearchAsync(bool isNewSearch, TablatureSearchOrigin origin)
    {
        try
        {
            // The token source lives on Library, so starting any search on a page sharing that
            // library cancels the one still running.
            Library.SearchCts?.Cancel();
            Library.SearchCts?.Dispose();
            Library.SearchCts = new CancellationTokenSource();
            var token = Library.SearchCts.Token;
            if (isNewSearch)
            {
                SearchParams.PageIndex = 0;
            }
            // Text shorter than two characters is not sent: a null text or "a" becomes an empty
            // string.
            if (string.IsNullOrEmpty(SearchParams.SearchText) || SearchParams.SearchText.Length < 2)
            {
                SearchParams.SearchText = string.Empty;
            }
            SearchParams.Origin = origin;
            EnsureFiltersUniqueness();

            var result = await WrapApiRequestAsync(() => _searchService.SearchTablaturesAsync(SearchParams, token));
            if (!result.IsSuccess)
            {
                // A cancelled request means a newer search took over, so the page state is left
                // untouched.
                return result.Result == ApiRequestResult.Cancelled;
            }
            var searchResults = result.Content!;
            _searchResults = searchResults;
            // Facets are pruned before UpdateUI passes them to Library.UpdateFacets.
            RemoveUselessFacets();
            UpdateUI();
            // Runs after WrapApiRequestAsync has already set NoContent from the request result,
            // replacing that state with the no-results message.
            if (searchResults.TotalCount == 0)
                NoContent.NoSearchResults_Library();
            var tablViewModels = Library.MakeTablatureViewModel(searchResults.Results);
            // Rows are numbered across pages: with PageIndex 2 and PageSize 20 the first row gets
            // 41.
            var number = SearchParams.PageIndex * searchResults.PageSize + 1;

            foreach (var tablViewModel in tablViewModels)
            {
                tablViewModel.Number = number++;
            }
            Tablatures = new System.Collections.ObjectModel.ObservableCollection<PublishedTablatureViewModel>(tablViewModels);
            if (isNewSearch)
            {
                // Only a new search rebuilds the pages; page navigation and refresh keep the
                // existing page layout.
                PaginationManager.InitPages(searchResults.PageSize, searchResults.TotalCount);
            }
            // A count of 0 or 1 uses the singular format.
            HeaderText = searchResults.TotalCount <= 1
                                       ? string.Format(Core.Localization.Library.TablatureCount_Singular, searchResults.TotalCount)
                                       : string.Format(Core.Localization.Library.TablatureCount_Plural, searchResults.TotalCount);

            Library.TransposeSearchResults(this);
        }
        catch (Exception exc)
        {
            // The error is reported and the method falls through to return false.
            exc.Report();
        }
        return false;
    }

    /// <summary>
    /// Keeps the first of each group of filters that IsSame treats as equal, in their original
    /// order, and replaces the list.
    /// </summary>
    protected void EnsureFiltersUniqueness()
    {
        if (SearchParams == null) return;
        var filters = new List<Filter>();
        foreach (var filter in SearchParams.Filters)
        {
            if (!filters.Any(f => f.IsSame(filter)))
                filters.Add(filter);
        }
        SearchParams.Filters = filters;
    }

    /// <summary>
    /// Drops facet filters whose TablatureCount equals TotalCount (for example 12 of 12 results),
    /// unless that filter is already applied, then drops categories left empty. Both loops run
    /// backwards so RemoveAt does not shift entries still to be visited.
    /// </summary>
    void RemoveUselessFacets()
    {
        if (_searchResults.Facets == null) return;
        for (int i = _searchResults.Facets.Count - 1; i >= 0; i--)
        {
            var category = _searchResults.Facets[i];
            for (int j = category.Filters.Count - 1; j >= 0; j--)
            {
                var filter = category.Filters[j];
                if (filter.TablatureCount == _searchResults.TotalCount && !SearchParams.Filters.Any(f => f.IsSame(filter)))
                    category.Filters.RemoveAt(j);
            }
            if (category.Filters.Count == 0)
                _searchResults.Facets.RemoveAt(i);
        }
    }

    public void UpdateUI()
    {
        // With no parameters, the library's active filters and facets are cleared and every filter
        // is unselected.
        if (SearchParams == null)
        {
            Library.ActiveFilters = new List<ActiveFilter>();
            Library.UpdateFacets(null);
            foreach (var filter in Library.Filters)
                filter.UnselectAll();
            return;
        }
        Library.UpdateFacets(_searchResults.Facets);
        if (Library.Filters != null)
            foreach (var filter in Library.Filters)
                filter.SetActiveFilters(SearchParams);
        // Filters of type Other get no chip; the rest are ordered by type, then by display text.
        var activeFilters = SearchParams?.Filters?
                                         .Where(f => f.Type != FilterType.Other)
                                         .Select(f => new ActiveFilter(f))
                                         .OrderBy(f => f.Filter.Type)
                                         .ThenBy(f => f.Filter.Display)
                                         .ToList() ?? [];
        // The search text chip goes first, ahead of the filter chips.
        if (!string.IsNullOrEmpty(SearchParams.SearchText))
            activeFilters.Insert(0, new ActiveFilter(SearchParams.SearchText));

        if (activeFilters.Count > 0)
        {
            // The reset chip is added last, and only when at least one other chip exists.
            activeFilters.Add(ActiveFilter.ResetFilter);
            Library.ActiveFilters = activeFilters;
        }
        else
        {
            Library.ActiveFilters = new List<ActiveFilter>();
        }
    }
}

/// <summary>
/// Design-time variant that fills the page with fixed sample tablatures, a sort selection and
/// active filter chips instead of running a search.
/// </summary>
public class DesignTablatureResultsViewModel : TablatureResultsViewModel
{
    /// <summary>
    /// The parameterless form uses a DesignTabLibraryViewModel as the library.
    /// </summary>
    public DesignTablatureResultsViewModel() : this(new DesignTabLibraryViewModel()) { }
    public DesignTablatureResultsViewModel(TabLibraryViewModel library)
    {
        Library = library;
        PaginationManager = new DesignPaginationManager();
        HeaderText = "432 Tablatures";
        Tablatures =
        [
            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Easy
            },
            new DesignPublishedTablatureViewModel(),
            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Easy
            },
            new DesignPublishedTablatureViewModel(),

            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Easy
            },
            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Intermediate
            },
            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Intermediate
            },
            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Intermediate
            },
            new DesignPublishedTablatureViewModel(),

            new DesignPublishedTablatureViewModel
            {
                Difficulty = Difficulty.Easy
            },
            new DesignPublishedTablatureViewModel(),
            new DesignPublishedTablatureViewModel(),


            ];

        SelectedTablatureSortOption = TablatureSortOptions[0];

        // Sets the library's chips directly, in the same layout UpdateUI builds: search text
        // first, then filters, then the reset chip.
        Library.ActiveFilters =
        [
            new ActiveFilter("Search text"),
            new ActiveFilter(new Filter(FilterType.Author, "", "Lena Holt")),
            new ActiveFilter(new Filter(FilterType.AuthorType, "", "Notepan")),
            new ActiveFilter(new Filter(FilterType.Category, "", "Rock")),
            new ActiveFilter(new Filter(FilterType.Category, "", "Zen")),
            new ActiveFilter(new Filter(FilterType.Difficulty, "", "Easy")),
            new ActiveFilter(new Filter(FilterType.Scale, "", "D Kurd 10")),
            ActiveFilter.ResetFilter
        ];
    }
}

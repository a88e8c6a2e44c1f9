/*
 * Shows a paged, sortable list of artists or authors fetched from the library service. The
 * constructor accepts only those two filter types. It takes the sort option from its argument, or
 * else from a static per-type value that carries over between instances, and then subscribes to
 * later sort changes. Every load goes through SearchAsync. New searches start at page 0 and reset
 * pagination; these come from initialize, filter refresh and sort changes. Refresh and page
 * selection reuse the selected page. Results replace Items and a localized count text, and
 * failures are reported and shown as a toast.
 */
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.TabLibrary;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Renroza.ViewModels
{
    public class FiltersResultsViewModel : TabLibraryPageViewModel, IPaginationHost
    {
        private readonly ILibraryService _libraryService;
        /// <summary>
        /// Starts empty so bindings have a list before the first search completes.
        /// </summary>
        private List<Filter> _items = [];
        /// <summary>
        /// The constructor's First call needs the chosen sort option to be one of these four
        /// entries, or it throws InvalidOperationException.
        /// </summary>
        private List<FilterSortOptionItem> _filterSortOptions = [
            new FilterSortOptionItem() { Name = Core.Localization.Common.SortOption_MostPopular, Option = FilterSortOption.MostPopular },
            new FilterSortOptionItem() { Name = Core.Localization.Common.SortOption_MostTablature, Option = FilterSortOption.MostTablature },
            new FilterSortOptionItem() { Name = Core.Localization.Common.SortOption_Name_AZ, Option = FilterSortOption.Alphabetical },
            new FilterSortOptionItem() { Name = Core.Localization.Common.SortOption_Name_ZA, Option = FilterSortOption.ReverseAlphabetical }
        ];

        /// <summary>
        /// Set once by the constructor to Author or Artist; SearchAsync sends it with every request
        /// and uses it to pick the count template.
        /// </summary>
        public FilterType FilterType;
        /// <summary>Set while a navigation loads the page itself, so a host window does not load it a second time.</summary>
        public bool Navigating;
        public List<Filter> Items
        {
            get => _items;
            set { if (Equals(_items, value)) return; _items = value; OnPropertyChanged(nameof(Items)); }
        }

        private FilterSortOptionItem _selectedFilterSortOption;
        /// <summary>
        /// Static, so a sort choice made on one page becomes the default for the next instance of
        /// the same filter type; before any choice each one holds the enum's default value.
        /// </summary>
        private static FilterSortOption _contributorSortOption;
        private static FilterSortOption _artistSortOption;
        private PaginationManager _paginationManager;
        private string _countText;

        public PaginationManager PaginationManager
        {
            get => _paginationManager;
            set { if (Equals(_paginationManager, value)) return; _paginationManager = value; OnPropertyChanged(nameof(PaginationManager)); }
        }

        public string CountText
        {
            get => _countText;
            set { if (string.Equals(_countText, value)) return; _countText = value; OnPropertyChanged(nameof(CountText)); }
        }

        public FilterSortOptionItem SelectedFilterSortOption
        {
            get => _selectedFilterSortOption;
            // Null is ignored, so a binding that pushes null cannot leave SearchAsync without a
            // sort option to read.
            set { if (Equals(_selectedFilterSortOption, value)) return; if (value == null) return; _selectedFilterSortOption = value; OnPropertyChanged(nameof(SelectedFilterSortOption)); }
        }

        public List<FilterSortOptionItem> FilterSortOptions
        {
            get => _filterSortOptions;
            set { if (Equals(_filterSortOptions, value)) return; _filterSortOptions = value; OnPropertyChanged(nameof(FilterSortOptions)); }
        }

        public FiltersResultsViewModel()
        {
        }

        /// <summary>
        /// Any type other than Author or Artist throws at once. A null sortOption means reuse the
        /// last option stored for this type.
        /// </summary>
        public FiltersResultsViewModel(TabLibraryViewModel library, ILibraryService libraryService, FilterType type, FilterSortOption? sortOption = null) 
        {
            if (type != FilterType.Author && type != FilterType.Artist) 
                throw new NotImplementedException($"Page for filter of type {type} is not supported.");

            _libraryService = libraryService;
            FilterType = type;
            Library = library;

            PaginationManager = new PaginationManager(this);

            if (type == FilterType.Author)
            {
                // The ??= writes the fallback into the local as well, so both sides agree; for
                // example null with a stored Alphabetical gives Alphabetical, while a passed
                // MostPopular overwrites the stored value.
                _contributorSortOption = sortOption ??= _contributorSortOption;
            }
            else
            {
                _artistSortOption = sortOption ??= _artistSortOption;
            }
            SelectedFilterSortOption = FilterSortOptions.First(s => s.Option == sortOption);

            // Skip(1) drops the current value that WhenAnyValue emits on subscribing, so the
            // constructor's own selection does not start a search alongside InitializeAsync; the
            // subscription is kept in _disposables.
            _disposables.Add(this.WhenAnyValue(x => x.SelectedFilterSortOption).Skip(1).Subscribe(async (value) => await SelectedSortOptionChangedAsync(value)));
        }

        public override async Task InitializeAsync()
        {
            await SearchAsync(true);
        }

        protected override async Task InternalRefreshAsync()
        {
            await SearchAsync(false);
        }

        public async Task RefreshFiltersAsync()
        {
            await SearchAsync(true);
        }

        /// <summary>
        /// The search reads the page from PaginationManager.SelectedPageIndex rather than from the
        /// argument, and the library scrolls to the top only after the results are in.
        /// </summary>
        public async Task SelectPageAsync(int pageIndex)
        {
            await SearchAsync(false);
            Library.ScrollToTop();
        }

        /// <summary>
        /// Stores the new option in the static for this type, so later instances start with it,
        /// then runs a fresh search from page 0.
        /// </summary>
        private async Task SelectedSortOptionChangedAsync(FilterSortOptionItem value)
        {
            if (value != null)
            {
                if (FilterType == FilterType.Author)
                {
                    _contributorSortOption = value.Option;
                }
                else
                {
                    _artistSortOption = value.Option;
                }
                await SearchAsync(true);
            }
        }

        private async Task SearchAsync(bool newSearch)
        {
            try
            {
                // New searches ask for page 0 whatever page is selected; otherwise the current
                // page is requested with the current sort option.
                var searchParams = new FilterSearchParams()
                {
                    PageIndex = newSearch ? 0 : PaginationManager.SelectedPageIndex,
                    FilterType = FilterType,
                    SortOption = SelectedFilterSortOption.Option
                };
                var apiResult = await WrapApiRequestAsync(async () =>
                {
                    return await _libraryService.SearchFiltersAsync(searchParams);
                }, false);

                // On failure Items, pagination and the count text keep their previous values.
                if (!apiResult.IsSuccess)
                    return;

                FilterSearchResults searchResults = apiResult.Content;
                Items = new List<Filter>(searchResults.Results);
                if (newSearch)
                {
                    // Pagination is rebuilt only for new searches, from this page's result count
                    // and the total; moving between pages keeps the existing page setup.
                    PaginationManager.InitPages(searchResults.Results.Count, searchResults.TotalCount);
                }

                // For an unsupported type the switch throws after Items has already been replaced;
                // the catch below reports it and shows the toast.
                string translationTemplate = FilterType switch
                {
                    FilterType.Artist => Core.Localization.Library.ArtistCount,
                    FilterType.Author => Core.Localization.Library.CreatorCount,
                    _ => throw new NotImplementedException($"{FilterType.ToString()} filter type is not supported for search queries.")
                };
                // The total is placed into the localized template; for example a TotalCount of 67
                // fills the template's placeholder with 67.
                CountText = string.Format(translationTemplate, searchResults.TotalCount);
            }
            catch (Exception ex)
            {
                // Exceptions are reported and shown as a toast but not rethrown, so callers
                // awaiting this method see it complete normally.
                ExceptionExtensions.Report(ex);
                IoC.ToastManager.AutomaticReport();
            }
        }
    }

    /// <summary>
    /// Design-time page with fixed sample items, bypassing the service and the type check.
    /// </summary>
    public class DesignFiltersResultsViewModel : FiltersResultsViewModel
    {
        public DesignFiltersResultsViewModel() : this(new DesignTabLibraryViewModel()) { }

        public DesignFiltersResultsViewModel(TabLibraryViewModel library)
        {
            Library = library;
            Items = [
                new Filter("Malte Marten", 9, 5047),
                new Filter("Taylor Sample", 8, 410),
                new Filter("Sam Maher", 7, 200),
                new Filter("Morgan Demo", 6, 103),
                new Filter("Casey Example", 5, 900),
                new Filter("Robin Demo", 4, 118),
                new Filter("Hang Massive", 3, 47)
            ];
            // A fixed string, not built from the localized template as SearchAsync does.
            CountText = "67 Artistes";
            SelectedFilterSortOption = FilterSortOptions[0];
        }
    }
}

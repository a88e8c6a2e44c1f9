/*
 * Carries the requests and answers of the tablature library: the search parameters a caller builds
 * and pages through, the result pages and facet lists that come back, the discover sections with
 * the preset searches their "show more" opens, and the payloads of publishing and rejecting a
 * tablature. TablatureSearchParams keeps its filter list free of duplicates by Filter.IsSame when
 * filled through AddFilter. DiscoverTablaturesSearchParams builds all its presets through one
 * factory that marks them to use the section name. A DiscoverSectionDto holds either tablatures or
 * filters, depending on the constructor used.
 */
namespace Renroza.Core
{
    public class TablatureSearchParams
    {
        public string SearchText { get; set; } = "";
        /// <summary>
        /// AddFilter keeps this list free of entries that IsSame matches; assigning the list or
        /// calling Add on it directly skips that check.
        /// </summary>
        public List<Filter> Filters { get; set; } = new();
        public TablatureSortOption SortOption { get; set; }
        /// <summary>
        /// Zero based.
        /// </summary>
        public int PageIndex { get; set; }
        public TablatureSearchOrigin Origin { get; set; }
        /// <summary>
        /// Asks the server for the filter categories that refine the results.
        /// </summary>
        public bool IncludeFacets { get; set; }

        /// <summary>
        /// The filter list is a new list, so adding or removing filters on the copy leaves the
        /// original's list as it was; the entries themselves are not cloned.
        /// </summary>
        public TablatureSearchParams Copy()
        {
            return new TablatureSearchParams
            {
                SearchText = SearchText,
                Filters = Filters.ToList(),
                SortOption = SortOption,
                PageIndex = PageIndex,
                Origin = Origin,
                IncludeFacets = IncludeFacets
            };
        }

        /// <summary>
        /// No text and no filter: the search would list the whole library.
        /// </summary>
        public bool IsEmpty()
        {
            // Whitespace counts as no text: SearchText "   " with no filters is empty, while ""
            // with one filter is not.
            return string.IsNullOrWhiteSpace(SearchText) && Filters.Count == 0;
        }

        public void AddFilter(Filter filter)
        {
            // A filter that IsSame matches against an entry already present is dropped, so adding
            // the same filter twice leaves one entry.
            if (!Filters.Any(f => f.IsSame(filter)))
                Filters.Add(filter);
        }

        public void RemoveFilter(Filter filter)
        {
            // Removes every entry IsSame matches, not just the first; a filter that is not present
            // changes nothing.
            Filters.RemoveAll(f => f.IsSame(filter));
        }
    }

    public class TablatureSearchResults
    {
        public List<MinimizedTablatureDto> Results { get; set; } = new();
        public int TotalCount { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// Filter categories of the matching tablatures; null unless asked for.
        /// </summary>
        public List<FilterCategory>? Facets { get; set; }
    }

    /// <summary>
    /// Pages through the filters of one FilterType, zero-based like tablature search.
    /// </summary>
    public class FilterSearchParams
    {
        public FilterType FilterType { get; set; }
        public FilterSortOption SortOption { get; set; }
        /// <summary>
        /// Zero based.
        /// </summary>
        public int PageIndex { get; set; }
    }

    public class FilterSearchResults
    {
        public List<Filter> Results { get; set; } = new();
        public int TotalCount { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>
    /// The search a discover section's "show more" opens.
    /// </summary>
    public class DiscoverTablaturesSearchParams
    {
        public TablatureSearchParams TablatureSearchParams { get; set; } = new();
        /// <summary>
        /// The results page is titled with the section's name.
        /// </summary>
        public bool UseSectionName { get; set; }

        /// <summary>
        /// FreeTabs and LastUploads both sort by newest; FreeTabs narrows the search with one
        /// filter.
        /// </summary>
        public static DiscoverTablaturesSearchParams FreeTabs() => Make(TablatureSortOption.Newest, Filter.FreeTabs(0));
        public static DiscoverTablaturesSearchParams LastUploads() => Make(TablatureSortOption.Newest);
        /// <summary>
        /// MostPopular, CommunityTabs and HiddenGems share the popularity sort and differ only in
        /// their filter.
        /// </summary>
        public static DiscoverTablaturesSearchParams MostPopular() => Make(TablatureSortOption.MostPopular);
        public static DiscoverTablaturesSearchParams CommunityTabs() => Make(TablatureSortOption.MostPopular, Filter.CommunityTabs(0));
        public static DiscoverTablaturesSearchParams HiddenGems() => Make(TablatureSortOption.MostPopular, Filter.HiddenGems(0));

        /// <summary>
        /// With no filters passed, params yields an empty array, so LastUploads and MostPopular get
        /// an empty list and their IsEmpty is true: they list the whole library in their sort
        /// order. SearchText, PageIndex and Origin keep their defaults.
        /// </summary>
        private static DiscoverTablaturesSearchParams Make(TablatureSortOption sortOption, params Filter[] filters)
        {
            return new DiscoverTablaturesSearchParams
            {
                UseSectionName = true,
                TablatureSearchParams = new TablatureSearchParams { SortOption = sortOption, Filters = filters.ToList() }
            };
        }
    }

    public class DiscoverSectionDto
    {
        public string SectionName { get; set; } = "";
        public DiscoverSectionType Type { get; set; }
        public List<MinimizedTablatureDto>? Tablatures { get; set; }
        public List<Filter>? Filters { get; set; }
        public DiscoverTablaturesSearchParams? TablatureSearchParams { get; set; }
        /// <summary>
        /// Sort of the artists or authors page the section's "show more" opens.
        /// </summary>
        public FilterSortOption? FilterSortOption { get; set; }

        /// <summary>
        /// Leaves both lists and both search settings null and Type at its default.
        /// </summary>
        public DiscoverSectionDto()
        {
        }

        /// <summary>
        /// A tablature section: Type is fixed to Tablatures, and Filters and FilterSortOption stay
        /// null.
        /// </summary>
        public DiscoverSectionDto(string sectionName, List<MinimizedTablatureDto> tablatures, DiscoverTablaturesSearchParams? searchParams)
        {
            SectionName = sectionName;
            Type = DiscoverSectionType.Tablatures;
            Tablatures = tablatures;
            TablatureSearchParams = searchParams;
        }

        /// <summary>
        /// A filter section: the caller picks Type, and Tablatures and TablatureSearchParams stay
        /// null.
        /// </summary>
        public DiscoverSectionDto(string sectionName, DiscoverSectionType type, List<Filter> filters, FilterSortOption? filterSortOption = null)
        {
            SectionName = sectionName;
            Type = type;
            Filters = filters;
            FilterSortOption = filterSortOption;
        }
    }

    public class TabLibraryDTO
    {
        public List<FilterCategory> Filters { get; set; } = new();
        public List<DiscoverSectionDto> DiscoverSections { get; set; } = new();
    }

    public class UserPublishedTabsResponse
    {
        /// <summary>
        /// Filled by the client from a second request.
        /// </summary>
        public TablatureSearchResults PublishedTabs { get; set; } = new();
        public List<PublishedTablatureDto> PendingSubmissions { get; set; } = new();
        /// <summary>
        /// Only a count of past submissions is sent, not the list itself.
        /// </summary>
        public int SubmissionHistoryCount { get; set; }
    }

    public class TablatureUploadResponse
    {
        public PublishedTablatureDto Tablature { get; set; } = new();
        public NotificationToastDto Notification { get; set; } = new();
    }

    public class RejectTablatureSubmissionDto
    {
        public string TablatureId { get; set; } = "";
        public string Message { get; set; } = "";
    }
}

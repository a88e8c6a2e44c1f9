/*
 * Builds an in-memory library of 500 randomly generated published tablatures and serves library
 * queries from it through ILibraryService, so callers get realistic-looking data without any
 * remote calls. The constructor fills _tabs once, and every later call only reads that list, apart
 * from the IsFree flags set during construction. GetLibraryData derives the filter categories and
 * discover sections by grouping and ranking _tabs, and SearchFiltersAsync pages grouped artist or
 * author filters. The remaining interface members return fixed or empty results and leave the list
 * untouched.
 */
using Renroza.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Renroza.Services.TabLibrary
{
    class DummyLibrarySearchService : ILibraryService
    {
        /// <summary>
        /// Declared but never read or assigned in this class; filters are rebuilt from _tabs on
        /// every call.
        /// </summary>
        List<Filter> _artists;
        /// <summary>
        /// Sole data store, populated once in the constructor; every query below groups, orders or
        /// filters this list, so its contents decide all counts shown in the library.
        /// </summary>
        List<PublishedTablatureDto> _tabs = new();
        public event EventHandler<TablatureLikedChangedEventArgs>? TablatureLikedChanged;

        public DummyLibrarySearchService()
        {
            // Drives both the generation loop and the free-tab share below (16% of 500 gives 80
            // picks).
            int tabsCount = 500;
            string[] words = new string[]
            {
                "Zen", "Tribal", "Mystic", "Echo", "Dream", "Sunset", "Forest", "Ocean", "Fire", "Shadow"
            };
            string[] wordsEnd = new string[]
            {
                "Flow", "Beat", "Song", "Tune", "Rhythm", "Melody", "Journey", "Path", "Dance", "Vibe"
            };
            string[] wordsBefore = new string[]
            {
                "Silent", "Golden", "Ancient", "Bright", "Hidden", "Lonely", "Sacred", "Celestial", "Fading", "Endless"
            };
            string[] artists = new string[]
            {
                "Lena Farrow", "Oscar Bellamy", "Tobias Renner", "Nina Castell", "Ari Delvaux",
                "Felix Arnholt", "Hana Moriyasu", "Hans Zimmer", "Clara Whitfield",
                "Blink 182", "Sum41", "Green Day", "Red Hot Chili Pepper", "Nirvana", "Metallica",
                "Ludovico Einaudi", "Enzo Ravelli", "Viktor Halden", "Pieter Oosterbeek", "Renroza",
                "Cascada", "Lumisound", "Skyloopz", "Ritmorio", "Linkin Park", "Elliot Marsh",
                "Tamtonez", "Fenwick & Dale", "Mathis Corbel", "Hang Massive", "Sophie Delaunay",
                "The Beatles", "Julian Vesco", "Rowan Keller", "Ed Sherran", "Steelvale"
            };

            // Repeated entries weight the random pick: one name fills most slots, so most
            // generated tabs share that author and the contributor queries that exclude it see a
            // minority of the list.
            string[] authors = new string[]
            {
                "Captain Drumwise", "Renroza", "Enzo Ravelli", "Gaspard Lemoine", "Children", "Felix Arnholt",
                "Hana Moriyasu", "Hans Zimmer", "Clara Whitfield",
                "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza",
                "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza", "Renroza",
                "Renroza", "Renroza", "Renroza", "Renroza", "Renroza"
            };

            string[] scaleCategories = new string[]
            {
            "Aegean", "Nordlys", "Kurd / Annaziska", "Amara / Celtic minor", "Pygmy / Low Pygmy", "Hijaz",
            "Harmonic minor", "Ashakiran / Sabye", "Integral", "Magic Voyage", "Ursa Minor", "Low Mystic",
            "Ysha Savita", "Romanian"
            };

            string[] notes = new string[]
            {
                "Piano", "Rock", "80-90s", "Années 2000", "Movie", "Arrangement", "Lena Farrow",
                "Felix Arnholt", "Calm", "Relaxation", "Zen", "Groovy", "Electro", "Pocket groove",
                "Classical", "Exercice", "Warmup"
            };

            string[] scales = new string[]
            {
                "D Kurd 10", "D Kurd 9", "F# Low Pygmy 21", "F Low Pygmy 19", "C# Annaziska 15+1", "C# Annaziska 16+1",
                "E Sabye 9+1", "D Ysha Savita 9", "D Amara 9", "B Amara 9", "B Amara 9, D Kurd 10, E Sabye 12", "E Amara 20",
                "F#2 Nordlys 14", "F# Infinite minor 32"
            };

            // Unseeded, so titles, views, dates and free flags differ on every run and between
            // instances.
            Random rnd = new Random();

            for (int i = 0; i < tabsCount; i++)
            {
                // Picked once and used for both Author and AuthorId, which keeps author grouping
                // by id and by name equivalent in this data.
                var author = authors[rnd.Next(authors.Length)];
                // Title combines three independent picks, for example one word from each array
                // joined by spaces, so duplicates are possible. Difficulty takes values 0 to 3
                // only, and CreatedAt lands 90 to 179 days before now, which fixes the ordering
                // used by LastUploads.
                var newTablature = new PublishedTablatureDto()
                {
                    Title = $"{wordsBefore[rnd.Next(wordsBefore.Length)]} {words[rnd.Next(words.Length)]} {wordsEnd[rnd.Next(wordsEnd.Length)]}",
                    Artist = artists[rnd.Next(artists.Length)],
                    Scale = scales[rnd.Next(scaleCategories.Length)],
                    Difficulty = (Difficulty)rnd.Next(0, 4),
                    Author = author,
                    AuthorId = author,
                    Views = rnd.Next(2000),
                    ScaleFilter = scaleCategories[rnd.Next(scaleCategories.Length)],
                    Id = Guid.NewGuid().ToString(),
                    CreatedAt = DateTime.Now.AddDays(-rnd.Next(90, 180)),
                    Tags = new()
                };
                // Each tab gets one to three tags; the same tag may be picked twice for one tab,
                // and then it counts twice in the tag filters.
                int tagsCount = rnd.Next(1, 4);
                for (int j = 0; j < tagsCount; j++)
                {
                    newTablature.Tags.Add(notes[rnd.Next(notes.Length)]);
                }
                _tabs.Add(newTablature);
            }

            // Runs 80 times for 500 tabs, but indexes may repeat, so at most 80 tabs end up free
            // and often fewer.
            for (int i = 0; i < tabsCount * 16 / 100; i++)
            {
                int index = rnd.Next(tabsCount);
                _tabs[index].IsFree = true;
            }
        }

        /// <summary>
        /// Assembles the whole discover page from _tabs: four filter categories plus twelve
        /// discover sections. The order of the usedIds steps matters, because each later tablature
        /// section excludes ids taken by the earlier ones.
        /// </summary>
        public ApiResult<TabLibraryDTO> GetLibraryData()
        {
            var library = new TabLibraryDTO();

            // A fresh generator per call, so the community contributions section changes between
            // calls even though _tabs does not.
            var rnd = new Random();


            // Fixed at 6 regardless of the data, unlike the free count, which is computed from the
            // flags.
            var hiddenTabs = 6;
            var freeTabs = _tabs.Count(t => t.IsFree);

            var free = new List<Filter>()
            {
                Filter.FreeTabs(freeTabs),
                Filter.HiddenGems(hiddenTabs)
            };

            // Groups by difficulty and orders by enum value before mapping, so the filters appear
            // in difficulty order and only difficulties that occur at least once get a filter.
            var difficulty = _tabs
                .GroupBy(t => t.Difficulty)
                .Select(g => new { Difficulty = g.Key, Count = g.Count() })
                .OrderBy(x => x.Difficulty)
                .ToList()
                .Select(x => TabLibraryHelpers.GetFilter(x.Difficulty, x.Count))
                .ToList();

            // Alphabetical by display text; the same grouping is reused further down with a
            // different order for the discover section.
            var scales = _tabs
                .GroupBy(t => t.ScaleFilter)
                .Select(g => new Filter(FilterType.Scale, g.Key, g.Key, g.Count()))
                .OrderBy(filter => filter.Display)
                .ToList();

            var tags = _tabs
                .SelectMany(t => t.Tags)
                .GroupBy(tag => tag)
                .Select(g => new Filter(FilterType.Category, g.Key, g.Key, g.Count()))
                .OrderBy(filter => filter.Display)
                .ToList();

            // Built before the other tablature sections so their ids seed usedIds; both lists keep
            // all their items even when a tab is in both.
            var discoverMostPopular = MostPopular();
            var discoverLastUploads = LastUploads();
            var usedIds = new List<string>();

            usedIds.AddRange(discoverMostPopular.Select(t => t.Id).ToList());
            usedIds.AddRange(discoverLastUploads.Select(t => t.Id).ToList());

            // Takes the first 10 tabs in list order that are not already used; since generation
            // order is random, this is an arbitrary but stable pick for the lifetime of the
            // instance.
            var discoverNewAndTrend = _tabs.Where(t => !usedIds.Contains(t.Id)).Take(10).Select(t => new MinimizedTablatureDto(t)).ToList();

            usedIds.AddRange(discoverNewAndTrend.Select(t => t.Id).ToList());

            // Only starts after usedIds has absorbed the previous section, so it never repeats
            // tabs from most popular, last uploads or new and trend.
            var discoverCommunity = _tabs.Where(t => !usedIds.Contains(t.Id)).Take(10).Select(t => new MinimizedTablatureDto(t)).ToList();

            usedIds.AddRange(discoverCommunity.Select(t => t.Id).ToList());

            var discoverForgotterOnes = _tabs.Where(t => !usedIds.Contains(t.Id)).Take(10).Select(t => new MinimizedTablatureDto(t)).ToList();

            usedIds.AddRange(discoverForgotterOnes.Select(t => t.Id).ToList());

            // Ignores usedIds, so free tabs can also appear in the other sections. With at most 80
            // free tabs there are always enough to fill 10.
            var discoverFreeTabs = _tabs.Where(t => t.IsFree).OrderByDescending(t => t.CreatedAt).Take(10).Select(t => new MinimizedTablatureDto(t)).ToList();

            // Counts candidates with the same predicate used at the Skip below, so every random
            // index falls inside the candidate sequence. If the count is zero, Next(0, 0) returns
            // 0 and the lookup yields null.
            int contributionsCount = _tabs.Where(t => t.Author != "Renroza" && !usedIds.Contains(t.Id)).Count();
            // Five independent picks, so the same contribution can be chosen twice and the section
            // may show duplicates.
            var discoverContributorsRandomIndexes = Enumerable.Range(0, 5).Select(_ => rnd.Next(0, contributionsCount)).ToList();

            var discoverContributions = new List<MinimizedTablatureDto>();

            foreach (var index in discoverContributorsRandomIndexes)
            {
                // Re-evaluates the filtered query for each index; Skip(index).Take(1) fetches the
                // index-th candidate, and FirstOrDefault gives null only when no candidates exist.
                var contribution = _tabs.Where(t => t.Author != "Renroza" && !usedIds.Contains(t.Id)).Skip(index).Take(1).FirstOrDefault();
                if (contribution != null)
                {
                    discoverContributions.Add(new MinimizedTablatureDto(contribution));
                }
            }


            // Ranks artists by the sum of their tabs' views and keeps the top 12, for example an
            // artist with three tabs of 500, 800 and 100 views ranks with 1400.
            var artistsList = _tabs
                .GroupBy(t => t.Artist)
                .Select(g => new Filter(FilterType.Artist, g.Key, g.Key, g.Count(), g.Sum(t => t.Views)))
                .OrderByDescending(x => x.Views)
                .Take(12)
                .ToList();

            // Leaves out the dominant author name so only other contributors are ranked; grouping
            // here is by display name, not AuthorId.
            var contributorsList = _tabs
                .Where(t => t.Author != "Renroza")
                .GroupBy(t => (t.Author))
                .Select(g => new Filter(FilterType.Author, g.Key, g.Key, g.Count(), g.Sum(t => t.Views)))
                .OrderByDescending(x => x.Views)
                .Take(12)
                .ToList();

            // Ordered by the Views value of filters built without a views argument, then capped at
            // 24.
            var category = _tabs
                .SelectMany(t => t.Tags)
                .GroupBy(tag => tag)
                .Select(g => new Filter(FilterType.Category, g.Key, g.Key, g.Count()))
                .OrderBy(filter => filter.Views)
                .Take(24)
                .ToList();

            // Ascending by tab count, so the least-used scale categories come first; with 14
            // categories the cap of 24 keeps all of them.
            var scalesList = _tabs
                .GroupBy(t => t.ScaleFilter)
                .Select(g => new Filter(FilterType.Scale, g.Key, g.Key, g.Count()))
                .OrderBy(filter => filter.TablatureCount)
                .Take(24)
                .ToList();

            library.Filters = new List<FilterCategory>()
            {
                new FilterCategory{Name = Core.Localization.Library.FilterCategory_Free, Filters = free},
                new FilterCategory{Name = Core.Localization.Library.FilterCategory_Difficulty, Filters = difficulty},
                new FilterCategory{Name = Core.Localization.Library.FilterCategory_Scales, Filters = scales},
                new FilterCategory{Name = Core.Localization.Library.FilterCategory_Tags, Filters = tags}
            };

            // Sections with a null search parameter get no follow-up query; the hidden gems
            // section shows the discoverCommunity list, while best community tabs shows the random
            // contributions.
            library.DiscoverSections = new List<DiscoverSectionDto>()
            {
                new DiscoverSectionDto(Core.Localization.Library.Discover_Free, discoverFreeTabs, DiscoverTablaturesSearchParams.FreeTabs()),

                new DiscoverSectionDto(Core.Localization.Library.Discover_LastUploads, discoverLastUploads, DiscoverTablaturesSearchParams.LastUploads()),
                new DiscoverSectionDto(Core.Localization.Library.Discover_NewTrend, discoverNewAndTrend, null),

                new DiscoverSectionDto(Core.Localization.Library.Discover_MostPopular, discoverMostPopular, DiscoverTablaturesSearchParams.MostPopular()),
                new DiscoverSectionDto(Core.Localization.Library.Discover_BestCommunityTabs, discoverContributions, DiscoverTablaturesSearchParams.CommunityTabs()),
                new DiscoverSectionDto(Core.Localization.Library.Discover_HiddenGems, discoverCommunity, DiscoverTablaturesSearchParams.HiddenGems()),
                new DiscoverSectionDto(Core.Localization.Library.Discover_ForgottenOnes, discoverForgotterOnes, null),

                new DiscoverSectionDto(Core.Localization.Library.Discover_Difficulty, DiscoverSectionType.Difficulty, difficulty),
                new DiscoverSectionDto(Core.Localization.Library.Discover_Scales, DiscoverSectionType.Scales, scalesList),
                new DiscoverSectionDto(Core.Localization.Library.Discover_Categories, DiscoverSectionType.Categories, category),
                new DiscoverSectionDto(Core.Localization.Library.Discover_Artists, DiscoverSectionType.Artists, artistsList, FilterSortOption.MostPopular),
                new DiscoverSectionDto(Core.Localization.Library.Discover_Contributors, DiscoverSectionType.Authors, contributorsList, FilterSortOption.MostPopular)
            };

            return new ApiResult<TabLibraryDTO>(library);
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task.
        /// </summary>
        public Task<ApiResult<TabLibraryDTO>> GetLibraryDiscoverPageAsync()
        {
            return Task.FromResult(GetLibraryData());
        }

        /// <summary>
        /// Ten newest tabs by CreatedAt, with the first two overwritten to show a long multi-scale
        /// label and a long title; this needs at least two tabs, which the 500 generated ones
        /// ensure.
        /// </summary>
        List<MinimizedTablatureDto> LastUploads()
        {
            var lastUploads = _tabs
                .OrderByDescending(t => t.CreatedAt)
                .Take(10)
                .Select(t => new MinimizedTablatureDto(t))
                .ToList();

            // Changes only the MinimizedTablatureDto built for this list, not necessarily the
            // source tab, and the next call builds fresh objects again.
            lastUploads[0].Scale = "B Amara 10, D Kurd 10, F# Low Pygmy 21, E Ashakiran";
            lastUploads[1].Title = "Lena Farrow Method - Playalongs - D Kurd 10";
            return lastUploads;
        }

        /// <summary>
        /// Top 10 by views; ties keep list order because OrderByDescending is a stable sort.
        /// </summary>
        List<MinimizedTablatureDto> MostPopular()
        {
            var lastUploads = _tabs
                .OrderByDescending(t => t.Views)
                .Take(10)
                .Select(t => new MinimizedTablatureDto(t))
                .ToList();
            return lastUploads;
        }

        /// <summary>
        /// Groups _tabs by artist or author into filters, sorts them by the requested option and
        /// returns one page of 40. Any other filter type throws NotImplementedException before
        /// sorting.
        /// </summary>
        public Task<ApiResult<FilterSearchResults>> SearchFiltersAsync(FilterSearchParams searchParams)
        {
            IEnumerable<Filter> query = null;

            switch (searchParams.FilterType)
            {
                case FilterType.Artist:
                    query = _tabs
                        .GroupBy(t => t.Artist)
                        .Select(g => new Filter() {Type = searchParams.FilterType, Value = g.Key, Display = g.Key, TablatureCount = g.Count(), Views = g.Sum(t => t.Views)});
                    break;
                case FilterType.Author:
                    // Groups by id and takes the display name from the first tab in the group, so
                    // the name could come from any tab sharing that id.
                    query = _tabs
                        .GroupBy(t => (t.AuthorId))
                        .Select(g => new Filter() {Type = searchParams.FilterType, Value = g.Key, Display = g.First().Author, TablatureCount = g.Count(), Views = g.Sum(t => t.Views)});
                    break;
                default:
                    throw new NotImplementedException("FilterType not supported");
            }

            // Unknown sort options fall back to alphabetical, the same order as Alphabetical.
            query = searchParams.SortOption switch
            {
                FilterSortOption.MostPopular => query.OrderByDescending(x => x.Views),
                FilterSortOption.LeastPopular => query.OrderBy(x => x.Views),
                FilterSortOption.MostTablature => query.OrderByDescending(x => x.TablatureCount),
                FilterSortOption.LeastTablature => query.OrderBy(x => x.TablatureCount),
                FilterSortOption.Alphabetical => query.OrderBy(x => x.Display),
                FilterSortOption.ReverseAlphabetical => query.OrderByDescending(x => x.Display),
                _ => query.OrderBy(x => x.Display),
            };

            int pageSize = 40;
            // PageIndex 2 skips 80 and takes 40. The query is deferred, so the ToList below and
            // Count each re-run the grouping and sorting.
            var paginatedResults = query.Skip(searchParams.PageIndex * pageSize).Take(pageSize);
            // Total counts all groups, not just the page, so callers can compute page counts from
            // TotalCount and PageSize.
            var total = query.Count();

            return Task.FromResult(new ApiResult<FilterSearchResults>(new FilterSearchResults()
            {
                Results = paginatedResults.ToList(),
                TotalCount = total,
                PageSize = pageSize
            }));
        }

        /// <summary>
        /// Ignores the search parameters and token and returns no results with a TotalCount of 13,
        /// so TotalCount does not match the empty Results list.
        /// </summary>
        public Task<ApiResult<TablatureSearchResults>> SearchTablaturesAsync(TablatureSearchParams searchParams, CancellationToken? token = null)
        {
            return Task.FromResult(new ApiResult<TablatureSearchResults>(new TablatureSearchResults()
            {
                Results = new List<MinimizedTablatureDto>(),
                TotalCount = 13,
                PageSize = 40
            }));
        }

        public Task<ApiResult<PublishedTablatureDto>> GetTablatureAsync(string tablatureId)
        {
            // Returns an ApiResult built with no value for any id.
            return Task.FromResult(new ApiResult<PublishedTablatureDto>());
        }
        public Task AddToLibraryAsync(string tablatureId)
        {
            return Task.CompletedTask;
        }

        public Task<byte[]> DownloadBytesAsync(string tablatureId, bool notify)
        {
            // Yields a null array for every id.
            return Task.FromResult<byte[]>(null);
        }

        public Task<bool> LikeTablatureAsync(string tablatureId, bool likedByMe, int likes)
        {
            // Reports success without changing any tab or raising TablatureLikedChanged.
            return Task.FromResult(true);
        }

    }
}

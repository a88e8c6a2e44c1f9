/*
 * Loads the discover page from the library service and turns its sections into view models held on
 * the shared library object. InitializeAsync fetches only when the library has no sections yet;
 * otherwise it just hides the placeholder, while a refresh always fetches again. A fetch goes
 * through WrapApiRequestAsync and stops on failure. On success it stores the returned filters as
 * the default facets and keeps only sections that carry filters or tablatures. It then adds those
 * sections one frame apart, and only after that does the library transpose them. A one-step
 * builder, a sample-payload builder and a design-time subclass sit alongside.
 */
using Avalonia.Media;
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.TabLibrary;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Renroza.ViewModels
{
    public class DiscoverLibraryViewModel : TabLibraryPageViewModel
    {
        /// <summary>
        /// Only the two-argument constructor sets this, and LoadDiscoverPageAsync calls through it,
        /// so that constructor is the one to use wherever the page is fetched.
        /// </summary>
        private readonly ILibraryService _librarySearchService;

        /// <summary>
        /// Leaves Library and the service unset; the design-time subclass relies on this and
        /// assigns Library itself.
        /// </summary>
        public DiscoverLibraryViewModel() { }

        public DiscoverLibraryViewModel(TabLibraryViewModel tabLibrary)
        {
            Library = tabLibrary;
        }

        public DiscoverLibraryViewModel(TabLibraryViewModel tabLibrary, ILibraryService librarySearchService)
        {
            Library = tabLibrary;
            _librarySearchService = librarySearchService;
        }

        /// <summary>
        /// Unlike InitializeAsync, a refresh fetches regardless of what sections the library
        /// already holds.
        /// </summary>
        protected override async Task InternalRefreshAsync()
        {
            await LoadDiscoverPageAsync();
        }

        public override async Task InitializeAsync()
        {
            // A null collection and an empty one both count as nothing loaded, so either one
            // triggers a fetch; any sections already on the shared library are reused as they are.
            if (Library.DiscoverSections == null || Library.DiscoverSections.Count == 0)
            {
                // The placeholder shows its loading state until the wrapped request settles it.
                NoContent.Loading(38);
                await LoadDiscoverPageAsync();
            }
            else
            {
                // Sections already exist, so no request is made and the placeholder is hidden at
                // once.
                NoContent.IsVisible = false;
            }
        }

        public async Task LoadDiscoverPageAsync()
        {
            // On failure the method returns here, so the facets and sections from any earlier load
            // stay untouched.
            var result = await WrapApiRequestAsync(() => _librarySearchService.GetLibraryDiscoverPageAsync(), true);
            if (!result.IsSuccess) return;

            var dto = result.Content;
            // These are the default facets, shown again whenever a search is reset.
            Library.UpdateFacets(dto.Filters, isDefaultFacets: true);
            // The build awaits a delay per section, so the transpose step below runs only once
            // every section has been added.
            await BuildDiscoverSectionsAsync(dto.DiscoverSections);
            Library.TransposeDiscoverSections();
        }

        private async Task BuildDiscoverSectionsAsync(List<DiscoverSectionDto> sections)
        {
            // A section whose Filters and Tablatures are both null gets no view model; for example
            // four DTO sections, one of them with both null, yield three section view models.
            var builtSections = sections.Where(s => s.Filters != null || s.Tablatures != null).Select(s => new DiscoverSectionViewModel(Library, s)).ToList();
            await ProgressiveBuildAsync(builtSections);
        }

        private async Task ProgressiveBuildAsync(List<DiscoverSectionViewModel> sections)
        {
            // The collection is created only on first use and then cleared, so later loads refill
            // the same instance that views may already be bound to instead of swapping it.
            Library.DiscoverSections ??= new ObservableCollection<DiscoverSectionViewModel>();
            Library.DiscoverSections.Clear();

            foreach (DiscoverSectionViewModel section in sections)
            {
                Library.DiscoverSections.Add(section);
                // Each section appears on its own frame, so the page fills progressively; for
                // example six sections take at least about 96 ms to finish adding.
                await Task.Delay(16); // 16ms = 1 frame at 60fps
            }
        }

        /// <summary>
        /// Same filtering as the async path, but all sections are set at once, and a new collection
        /// instance replaces the old one rather than the existing instance being cleared and
        /// refilled.
        /// </summary>
        public void BuildDiscoverSections(List<DiscoverSectionDto> sections)
        {
            var builtSections = sections.Where(s => s.Filters != null || s.Tablatures != null)
                .Select(s => new DiscoverSectionViewModel(Library, s)).ToList();

            Library.DiscoverSections = new ObservableCollection<DiscoverSectionViewModel>(builtSections);
        }

        /// <summary>
        /// Builds a fixed TabLibraryDTO in memory without any service call: three tablature
        /// sections and four filter categories with preset counts.
        /// </summary>
        public TabLibraryDTO GetDummyDTO()
        {
            var topLast = new List<MinimizedTablatureDto>()
            {
                new() {
                 Title = "Interstellar",
                 Artist = "Hans Zimmer",
                 Scale = "D Kurd 9",
                 Difficulty = Difficulty.Intermediate,
                 Author = "Sample Player",
                 Views = 138,
                 Likes = 7,
                 LikedByMe = true,
                 IsFree = false,
                 IsVisible = true
                },
                new() {
                 Title = "Una Mattina",
                 Artist = "Ludovico Einaudi",
                 Scale = "F Low Pygmy 19",
                 Difficulty = Difficulty.Intermediate,
                 Author = "Renroza",
                 Views = 233,
                 Likes = 11,
                 LikedByMe = false,
                 IsFree = false,
                 IsVisible = true
                },
                new() {
                 Title = "Game of Thrones Theme",
                 Artist = "Ramin Djawadi",
                 Scale = "D Kurd 9",
                 Difficulty = Difficulty.Easy,
                 Author = "Alex Sample",
                 Views = 667,
                 Likes = 32,
                 LikedByMe = true,
                 IsFree = false,
                 IsVisible = true
                }
            };
            var topPopular = new List<MinimizedTablatureDto>()
            {
                new()
                {
                    Title = "When The Wind Talks",
                    Artist = "Malte Marten",
                    Scale = "C# Annaziska 13",
                    Difficulty = Difficulty.Hard,
                    Author = "Renroza",
                    Views = 5699,
                    Likes = 132,
                    LikedByMe = false,
                    IsFree = false,
                    IsVisible = true
                },
                new()
                {
                    Title = "New York",
                    Artist = "Sam Maher",
                    Scale = "C# Annaziska 9",
                    Difficulty = Difficulty.Hard,
                    Author = "Renroza",
                    Views = 4051,
                    Likes = 61,
                    LikedByMe = true,
                    IsFree = false,
                    IsVisible = true
                },
                new() {
                    Title = "Novapan D Kurd",
                    Artist = "Chris Example",
                    Scale = "D Kurd 9",
                    Difficulty = Difficulty.Hard,
                    Author = "Renroza",
                    Views = 3626,
                    Likes = 87,
                    LikedByMe = false,
                    IsFree = false,
                    IsVisible = true
                }
            };
            // Entries in this list have empty titles, artists and scales, with zero views and
            // likes.
            var trending = new List<MinimizedTablatureDto>()
            {
                new()
                {
                    Title = "",
                    Artist = "",
                    Scale = "",
                    Difficulty = Difficulty.Intermediate,
                    Author = "Renroza",
                    Views = 0,
                    Likes = 0,
                    LikedByMe = false,
                    IsFree = false,
                    IsVisible = true
                },
                new() {
                    Title = "",
                    Artist = "",
                    Scale = "",
                    Difficulty = Difficulty.Intermediate,
                    Author = "Renroza",
                    Views = 0,
                    Likes = 0,
                    LikedByMe = true,
                    IsFree = false,
                    IsVisible = true
                },
                new() {
                    Title = "",
                    Artist = "",
                    Scale = "",
                    Difficulty = Difficulty.Intermediate,
                    Author = "Renroza",
                    Views = 0,
                    Likes = 0,
                    LikedByMe = false,
                    IsFree = false,
                    IsVisible = true
                }
            };

            // Each section is built from a localized name and a tablature list, with null as the
            // third argument.
            return new TabLibraryDTO()
            {
                DiscoverSections =
                [
                    new(Core.Localization.Library.Discover_LastUploads, topLast, null),
                    new(Core.Localization.Library.Discover_MostPopular, topPopular, null),
                    new(Core.Localization.Library.Discover_Trending, trending, null)
                ],
                Filters =
                [
                    new FilterCategory()
                    {
                        Name = Core.Localization.Library.FilterCategory_Free,
                        Filters = [Filter.FreeTabs(43)]
                    },
                    new FilterCategory()
                    {
                        Name = Core.Localization.Library.FilterCategory_Difficulty,
                        Filters =
                        [
                            new Filter(Difficulty.Easy, 57),
                            new Filter(Difficulty.Intermediate, 279),
                            new Filter(Difficulty.Hard, 82)
                        ]
                    },
                    new FilterCategory()
                    {
                        Name = Core.Localization.Library.FilterCategory_AuthorType,
                        Filters =
                        [
                            Filter.OfficialTabs(295),
                            Filter.CommunityTabs(123),
                        ]
                    },
                    new FilterCategory()
                    {
                        Name = Core.Localization.Library.FilterCategory_Scales,
                        Filters =
                        [
                            new Filter(FilterType.Scale, "", "Kurd / Annaziska", 237),
                            new Filter(FilterType.Scale, "", "Pygmy / Low Pygmy", 51),
                            new Filter(FilterType.Scale, "", "Amara / Celtic minor", 35),
                            new Filter(FilterType.Scale, "", "Aegean", 20),
                            new Filter(FilterType.Scale, "", "Ashakiran / Sabye", 15),
                            new Filter(FilterType.Scale, "", "Ysha Savita", 10),
                            new Filter(FilterType.Scale, "", "Hijaz", 8),
                            new Filter(FilterType.Scale, "", "Equinox", 1)
                        ]
                    },
                ]
            };
        }
    }

    /// <summary>
    /// Design-time variant: it uses the parameterless base constructor, so it has no service, and
    /// it supplies a design library object instead.
    /// </summary>
    public class DesignDiscoverLibraryViewModel : DiscoverLibraryViewModel
    {
        public DesignDiscoverLibraryViewModel()
        {
            Library = new DesignTabLibraryViewModel();
        }
    }
}

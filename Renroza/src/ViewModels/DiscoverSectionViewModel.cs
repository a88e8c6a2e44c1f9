/*
 * Represents one section of the discover page. It is built from a DiscoverSectionDto and holds
 * either tablature view models or a filter list, together with a name and a type. It also keeps
 * the shared library and the DTO's search parameters or sort option for later use. A
 * ShowMoreCommand exists only when the section's type has the data it needs. For tablatures it
 * runs a new library search; for artists or authors it switches the library to the matching page
 * with the stored sort option. Setters raise change notification only when the value differs, and
 * design-time subclasses fill in fixed sample data.
 */
using Renroza.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class DiscoverSectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by the DTO constructor; ShowMoreAsync calls into it, so design-time instances
        /// have none.
        /// </summary>
        private TabLibraryViewModel _library;

        /// <summary>
        /// Copied from the DTO at construction; ShowMoreAsync reads them later when the section is
        /// expanded.
        /// </summary>
        private DiscoverTablaturesSearchParams? _tablatureSearchParams;
        private FilterSortOption? _filterSortOption;

        private DiscoverSectionType _type;
        private string _name;
        private ObservableCollection<PublishedTablatureViewModel> _tablatures;
        private List<Filter> _filters;
        private ICommand _showMoreCommand;

        public DiscoverSectionType Type
        {
            get => _type;
            set { if (_type == value) return; _type = value; OnPropertyChanged(nameof(Type)); }
        }

        public string Name
        {
            get => _name;
            // string.Equals compares ordinally and treats two nulls as equal, so setting null
            // again raises no notification.
            set { if (string.Equals(_name, value)) return; _name = value; OnPropertyChanged(nameof(Name)); }
        }

        public ObservableCollection<PublishedTablatureViewModel> Tablatures
        {
            get => _tablatures;
            // ObservableCollection compares by reference, so assigning a new collection always
            // notifies even if it holds the same items.
            set { if (Equals(_tablatures, value)) return; _tablatures = value; OnPropertyChanged(nameof(Tablatures)); }
        }

        public List<Filter> Filters
        {
            get => _filters;
            set { if (Equals(_filters, value)) return; _filters = value; OnPropertyChanged(nameof(Filters)); }
        }

        public ICommand ShowMoreCommand
        {
            get => _showMoreCommand;
            protected set { if (Equals(_showMoreCommand, value)) return; _showMoreCommand = value; OnPropertyChanged(nameof(ShowMoreCommand)); }
        }

        public DiscoverSectionViewModel()
        {
        }

        public DiscoverSectionViewModel(TabLibraryViewModel library, DiscoverSectionDto model)
        {
            _library = library;
            _tablatureSearchParams = model.TablatureSearchParams;
            _filterSortOption = model.FilterSortOption;
            Name = model.SectionName;
            Type = model.Type;
            
            // Tablatures win when the DTO carries both lists; in that case Filters stays null.
            if (model.Tablatures != null) 
            {
                Tablatures = new ObservableCollection<PublishedTablatureViewModel>(library.MakeTablatureViewModel(model.Tablatures));
            }
            else if(model.Filters != null) 
            {
                Filters = model.Filters;
            }

            // The command is created only where ShowMoreAsync will find its data. An Artists
            // section without a sort option gets no command, and types outside these three, such
            // as Difficulty, never do; ShowMoreCommand then stays null.
            if ((Type == DiscoverSectionType.Artists && _filterSortOption.HasValue) ||
                (Type == DiscoverSectionType.Authors && _filterSortOption.HasValue) ||
                (Type == DiscoverSectionType.Tablatures && _tablatureSearchParams != null))
            {
                ShowMoreCommand = new AsyncCommand(ShowMoreAsync, false);
            }
        }

        public async Task ShowMoreAsync(object parameter)
        {
            switch (Type) 
            {
                case DiscoverSectionType.Tablatures:
                    {
                        if (_tablatureSearchParams != null)
                        {
                            // With UseSectionName set, the section's display name is passed to the
                            // search as its section label; otherwise null is passed.
                            string searchSection = _tablatureSearchParams.UseSectionName ? Name : null;
                            await _library.NewSearchAsync(_tablatureSearchParams.TablatureSearchParams, TablatureSearchOrigin.Discover, searchSection);
                        }
                    }
                    break;
                case DiscoverSectionType.Artists:
                    // When the constructor built the command, _filterSortOption has a value here,
                    // because the same check gated the command's creation.
                    _library.SelectPage(TabLibraryPage.Artists, _filterSortOption.Value);
                    break;
                case DiscoverSectionType.Authors:
                    _library.SelectPage(TabLibraryPage.Contributors, _filterSortOption.Value);
                    break;
            }
        }
    }

    /// <summary>
    /// Design-time section with a placeholder command and ten sample tablatures.
    /// </summary>
    public class DesignDiscoverSectionViewModel : DiscoverSectionViewModel
    {
        public DesignDiscoverSectionViewModel()
        {
            ShowMoreCommand = new DummyCommand();
            Name = "Last Uploads";
            Type = DiscoverSectionType.Tablatures;
            Tablatures =
            [
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel(),
                new DesignPublishedTablatureViewModel()
            ];
        }
    }

    /// <summary>
    /// Design-time artists section showing filters instead of tablatures.
    /// </summary>
    public class DesignDiscoverSectionViewModel_Filters : DiscoverSectionViewModel
    {
        public DesignDiscoverSectionViewModel_Filters()
        {
            ShowMoreCommand = new DummyCommand();
            Name = "Top Artists";
            Type = DiscoverSectionType.Artists;
            Filters =
                [
                new Filter("Robin Demo", 10555, FilterMode.None),
                new Filter("Malte Marten", 1033, FilterMode.None),
                new Filter("Sam Maher", 900, FilterMode.None),
                new Filter("Alex Sample", 802, FilterMode.None),
                new Filter("Jordan Test", 600, FilterMode.None),
                new Filter("Hans Zimmer", 500, FilterMode.None),
                new Filter("Taylor Sample", 400, FilterMode.None),
                new Filter("Renroza", 300, FilterMode.None),
                new Filter("Morgan Demo", 92, FilterMode.None),
                new Filter("Demoartist", 9, FilterMode.None)
                ];
        }
    }

    /// <summary>
    /// Design-time difficulty section; it sets no command, so ShowMoreCommand stays null.
    /// </summary>
    public class DesignDiscoverDifficultySection : DiscoverSectionViewModel
    {
        public DesignDiscoverDifficultySection()
        {
            Type = DiscoverSectionType.Difficulty;
            Name = Core.Localization.Library.Discover_Difficulty;
            Filters = [
                TabLibraryHelpers.GetFilter(Difficulty.Easy, 28),
                TabLibraryHelpers.GetFilter(Difficulty.Intermediate, 50),
                TabLibraryHelpers.GetFilter(Difficulty.Hard, 17),
                TabLibraryHelpers.GetFilter(Difficulty.Expert, 8),
            ];
        }
    }
}

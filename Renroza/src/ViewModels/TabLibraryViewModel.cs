/*
 * Drives the tablature library screen. Choosing a tab builds a discover, filter-list or
 * all-tablatures page into Content. A search or a filter click either refines the results page
 * already shown or pushes the current page onto NavigationStack and shows a new results page; Back
 * pops that stack. It also builds the PublishedTablatureViewModel items the pages display, with
 * edit rights and "new" flags, and copies like, update, unpublish and handpan-transposition
 * changes onto the items in the discover sections, the current results and results pages kept on
 * the stack. The state shared across these steps is Content, NavigationStack, the
 * SearchText/_lastSearchText pair and the static _selectedHandpanId. LoadPageAsync must run first,
 * because selecting the first tab is what builds the first page.
 */
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.Handpan;
using Renroza.Services.TabLibrary;
using Avalonia.Threading;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class TabLibraryViewModel : HomePageViewModel, IPublishedTablatureHost, IClickableItemHost, INavigation<TabLibraryPageViewModel>
{
    /// <summary>
    /// Sets no services and no commands, so only the plain properties can be used;
    /// DesignTabLibraryViewModel builds on this constructor.
    /// </summary>
    public TabLibraryViewModel()
    {
    }

    /// <summary>
    /// Stores the services, creates one command per user action and registers the change handlers
    /// that drive selection and search; the like subscription made here is removed again in
    /// Dispose.
    /// </summary>
    public TabLibraryViewModel(
        ILibraryService libraryService,
        ILibraryUploadService libraryUploadService,
        IAuthorizationService authorizationService,
        INewTablaturesStore newTabStore,
        HandpanStore handpanStore,
        LibraryTransposer tabLibraryTransposer,
        IOpenFileService openFileService)
    {
        _libraryService = libraryService;
        _libraryUploadService = libraryUploadService;
        _authorizationService = authorizationService;
        _newTablatureStore = newTabStore;
        _handpanStore = handpanStore;
        _transposer = tabLibraryTransposer;
        _openFileService = openFileService;

        RefreshCommand = new AsyncCommand(RefreshAsync);
        BackCommand = new RelayCommand(() => PreviousPage());
        OpenTablatureCommand = new AsyncCommand(OpenTablatureAsync);
        ResetSearchCommand = new RelayCommand(ResetSearchText);
        DownloadTablatureCommand = new AsyncCommand(DownloadTablatureAsync);
        UpdateTablatureCommand = new AsyncCommand(UpdateTablatureAsync);
        UnpublishTablatureCommand = new AsyncCommand(UnpublishTablatureAsync);
        LikeTablatureCommand = new AsyncCommand(LikeTablatureAsync);
        AuthorClickedCommand = new AsyncCommand(AuthorClickedAsync);
        ArtistClickedCommand = new AsyncCommand(ArtistClickedAsync);
        ManageHandpansCommand = new RelayCommand(ManageHandpans);

        // Whenever SelectedPersonalHandpan changes, SelectedPersonalHandpanChanged re-applies the
        // transposition results to the visible tablatures.
        AddValueChangedHandler(nameof(SelectedPersonalHandpan), SelectedPersonalHandpanChanged);
        // SearchText's handler takes an extra 500 argument that the handpan handler does not;
        // SetSearchTextSilently relies on SkipNextValueChanged to suppress this handler.
        AddValueChangedHandler(nameof(SearchText), SearchTextChanged, 500);

        // The service holds this handler until Dispose detaches it, so likes made anywhere are
        // mirrored into this view's items.
        _libraryService.TablatureLikedChanged += _libraryService_TablatureLikedChanged;
    }

    /// <summary>
    /// Releases the current page and every page left on the back stack, as well as the service
    /// subscription.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        _libraryService.TablatureLikedChanged -= _libraryService_TablatureLikedChanged;
        Content?.Dispose();
        foreach (NavigationItem<TabLibraryPageViewModel> item in NavigationStack)
        {
            item.Page.Dispose();
        }
    }

    /// <summary>
    /// Static, so the chosen handpan outlives this instance; LoadPageAsync looks it up again in the
    /// freshly loaded handpan list.
    /// </summary>
    private static Guid? _selectedHandpanId;

    public override async Task LoadPageAsync()
    {
        // TabItems[0] is the Discover entry; its setter calls OnSelectedTabItemChanged, which
        // builds the page. If that tab is already selected, the setter returns early and no page
        // is rebuilt.
        SelectedTabItem = TabItems[0];
        List<UserHandpanItem> handpanItems = await _handpanStore.GetHandpanItemsAsync();
        PersonalHandpans = handpanItems;
        // If no handpan has the remembered id, or no id is remembered, the selection is null and
        // SelectedPersonalHandpanChanged clears the static id.
        SelectedPersonalHandpan = PersonalHandpans.FirstOrDefault(h => h.Id == _selectedHandpanId) ?? null;
    }

    protected ILibraryService _libraryService;

    protected ILibraryUploadService _libraryUploadService;

    protected IAuthorizationService _authorizationService;

    protected INewTablaturesStore _newTablatureStore;

    protected IOpenFileService _openFileService;

    protected HandpanStore _handpanStore;

    protected LibraryTransposer _transposer;

    /// <summary>
    /// Holds the trimmed text of the last search that SearchTextChanged ran or that
    /// SetSearchTextSilently recorded. Typing "ab" and then "ab " therefore searches only once,
    /// because both trim to "ab".
    /// </summary>
    private string _lastSearchText = "";
    private string _searchText = string.Empty;

    public string SearchText
    {
        get => _searchText;
        set
        {
            // Ordinal comparison, so a change that only differs in case still notifies and reaches
            // SearchTextChanged.
            if (string.Equals(_searchText, value, StringComparison.Ordinal))
            {
                return;
            }

            _searchText = value;
            OnPropertyChanged();
        }
    }

    private string? _currentPageName;

    public string? CurrentPageName
    {
        get => _currentPageName;
        set
        {
            if (string.Equals(_currentPageName, value, StringComparison.Ordinal))
            {
                return;
            }

            _currentPageName = value;
            OnPropertyChanged();
        }
    }

    private bool _showBackButton;

    public bool ShowBackButton
    {
        get => _showBackButton;
        set
        {
            if (_showBackButton == value)
            {
                return;
            }

            _showBackButton = value;
            OnPropertyChanged();
        }
    }

    private List<UserHandpanItem> _personalHandpans;

    public List<UserHandpanItem> PersonalHandpans
    {
        get => _personalHandpans;
        set
        {
            if (Equals(_personalHandpans, value))
            {
                return;
            }

            _personalHandpans = value;
            OnPropertyChanged();
        }
    }

    private UserHandpanItem? _selectedPersonalHandpan;

    public UserHandpanItem? SelectedPersonalHandpan
    {
        get => _selectedPersonalHandpan;
        set
        {
            if (Equals(_selectedPersonalHandpan, value))
            {
                return;
            }

            _selectedPersonalHandpan = value;
            OnPropertyChanged();
        }
    }

    private LibraryTabItem? _selectedTabItem;

    public LibraryTabItem? SelectedTabItem
    {
        get => _selectedTabItem;
        set
        {
            if (Equals(_selectedTabItem, value))
            {
                return;
            }

            _selectedTabItem = value;
            // The page rebuild starts before listeners hear of the new tab. Because the handler is
            // async void, it runs synchronously only until its first await.
            OnSelectedTabItemChanged();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The order here is the order of the tabs, and LoadPageAsync depends on Discover being first.
    /// </summary>
    private List<LibraryTabItem> _tabItems = new()
    {
        new LibraryTabItem() { Header = Core.Localization.Library.Section_Discover, Tab = TabLibraryPage.Discover },
        new LibraryTabItem() { Header = Core.Localization.Library.Section_Tablatures, Tab = TabLibraryPage.AllTabs },
        new LibraryTabItem() { Header = Core.Localization.Library.Section_Artists, Tab = TabLibraryPage.Artists },
        new LibraryTabItem() { Header = Core.Localization.Library.Section_Community, Tab = TabLibraryPage.Contributors }
    };

    public List<LibraryTabItem> TabItems
    {
        get => _tabItems;
        set
        {
            if (Equals(_tabItems, value))
            {
                return;
            }

            _tabItems = value;
            OnPropertyChanged();
        }
    }

    private List<FilterCategoryViewModel>? _filters;

    public List<FilterCategoryViewModel>? Filters
    {
        get => _filters;
        set
        {
            if (Equals(_filters, value))
            {
                return;
            }

            _filters = value;
            OnPropertyChanged();
        }
    }

    private List<ActiveFilter>? _activeFilters;

    public List<ActiveFilter>? ActiveFilters
    {
        get => _activeFilters;
        set
        {
            if (Equals(_activeFilters, value))
            {
                return;
            }

            _activeFilters = value;
            OnPropertyChanged();
        }
    }

    private System.Collections.ObjectModel.ObservableCollection<DiscoverSectionViewModel>? _discoverSections;

    public System.Collections.ObjectModel.ObservableCollection<DiscoverSectionViewModel>? DiscoverSections
    {
        get => _discoverSections;
        set
        {
            if (Equals(_discoverSections, value))
            {
                return;
            }

            _discoverSections = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Holds the pages that were left for a results page; the top entry is the page Back returns
    /// to. The entries are disposed on a tab switch or in Dispose, and a popped entry becomes
    /// Content.
    /// </summary>
    public Stack<NavigationItem<TabLibraryPageViewModel>> NavigationStack { get; } = new Stack<NavigationItem<TabLibraryPageViewModel>>();

    private TabLibraryPageViewModel? _content;
    /// <summary>
    /// The sort option handed to SelectPage. Only FiltersPageAsync reads it, and
    /// OnSelectedTabItemChanged clears it after each rebuild.
    /// </summary>
    private FilterSortOption? _scopedFilterSortOption;
    /// <summary>
    /// The first facet list that UpdateFacets received with isDefaultFacets set; UpdateFacets(null)
    /// restores it.
    /// </summary>
    private List<FilterCategoryViewModel>? _defaultFacets;

    public TabLibraryPageViewModel? Content
    {
        get => _content;
        set
        {
            if (Equals(_content, value))
            {
                return;
            }

            _content = value;
            OnPropertyChanged();
        }
    }

    private bool _loading;

    public bool Loading
    {
        get => _loading;
        set
        {
            if (_loading == value)
            {
                return;
            }

            _loading = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The setter notifies only on a real change. Starting at -1 makes the first request for 0
    /// notify, but a second ScrollToTop with the offset still 0 sends nothing.
    /// </summary>
    private double _verticalScrollOffsetRequest = -1;

    public double VerticalScrollOffsetRequest
    {
        get => _verticalScrollOffsetRequest;
        set
        {
            if (_verticalScrollOffsetRequest == value)
            {
                return;
            }
            _verticalScrollOffsetRequest = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// GetCurrentNavigationItem invokes this on the UI thread and reads SavedScrollOffset straight
    /// afterwards, so the offset stored for a page is whatever the callback leaves in
    /// SavedScrollOffset.
    /// </summary>
    private Action? _onRequestScrollOffset;

    public Action? OnRequestScrollOffset
    {
        get => _onRequestScrollOffset;
        set
        {
            if (Equals(_onRequestScrollOffset, value))
            {
                return;
            }

            _onRequestScrollOffset = value;
            OnPropertyChanged();
        }
    }

    private double _savedScrollOffset;

    public double SavedScrollOffset
    {
        get => _savedScrollOffset;
        set
        {
            if (_savedScrollOffset == value)
            {
                return;
            }

            _savedScrollOffset = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// ResetSearch cancels it, disposes it and sets it to null; a null value is tolerated there.
    /// </summary>
    public System.Threading.CancellationTokenSource? SearchCts;

    private ICommand? _backCommand;

    public ICommand? BackCommand
    {
        get => _backCommand;
        set
        {
            if (Equals(_backCommand, value))
            {
                return;
            }

            _backCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _openTablatureCommand;

    public ICommand? OpenTablatureCommand
    {
        get => _openTablatureCommand;
        set
        {
            if (Equals(_openTablatureCommand, value))
            {
                return;
            }

            _openTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _downloadTablatureCommand;

    public ICommand? DownloadTablatureCommand
    {
        get => _downloadTablatureCommand;
        set
        {
            if (Equals(_downloadTablatureCommand, value))
            {
                return;
            }

            _downloadTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _updateTablatureCommand;

    public ICommand? UpdateTablatureCommand
    {
        get => _updateTablatureCommand;
        set
        {
            if (Equals(_updateTablatureCommand, value))
            {
                return;
            }

            _updateTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _unpublishTablatureCommand;

    public ICommand? UnpublishTablatureCommand
    {
        get => _unpublishTablatureCommand;
        set
        {
            if (Equals(_unpublishTablatureCommand, value))
            {
                return;
            }

            _unpublishTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _likeTablatureCommand;

    public ICommand? LikeTablatureCommand
    {
        get => _likeTablatureCommand;
        set
        {
            if (Equals(_likeTablatureCommand, value))
            {
                return;
            }

            _likeTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _refreshCommand;

    public ICommand? RefreshCommand
    {
        get => _refreshCommand;
        set
        {
            if (Equals(_refreshCommand, value))
            {
                return;
            }

            _refreshCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _resetSearchCommand;

    public ICommand? ResetSearchCommand
    {
        get => _resetSearchCommand;
        set
        {
            if (Equals(_resetSearchCommand, value))
            {
                return;
            }

            _resetSearchCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _authorClickedCommand;

    public ICommand? AuthorClickedCommand
    {
        get => _authorClickedCommand;
        set
        {
            if (Equals(_authorClickedCommand, value))
            {
                return;
            }

            _authorClickedCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _artistClickedCommand;

    public ICommand? ArtistClickedCommand
    {
        get => _artistClickedCommand;
        set
        {
            if (Equals(_artistClickedCommand, value))
            {
                return;
            }

            _artistClickedCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand? _manageHandpansCommand;

    public ICommand? ManageHandpansCommand
    {
        get => _manageHandpansCommand;
        set
        {
            if (Equals(_manageHandpansCommand, value))
            {
                return;
            }

            _manageHandpansCommand = value;
            OnPropertyChanged();
        }
    }

    public PublishedTablatureViewModel MakeTablatureViewModel(MinimizedTablatureDto tablature)
    {
        // The list overload returns one view model per input, so First always finds the single
        // item.
        return MakeTablatureViewModel([tablature]).First();
    }

    /// <summary>
    /// Every item gets this view model as both of its host arguments. The user id and admin flag
    /// are read once per batch rather than once per item.
    /// </summary>
    public List<PublishedTablatureViewModel> MakeTablatureViewModel(List<MinimizedTablatureDto> tablatures)
    {
        if (tablatures.Count == 0)
        {
            return [];
        }

        // shared properties needed to construct the view models
        string? userId = _authorizationService.GetUserId();
        bool isAdmin = _authorizationService.IsAdmin();

        // The second argument is true for admins and for the tablature's own author; for example,
        // a user with id "u1" gets true on items whose AuthorId is "u1".
        List<PublishedTablatureViewModel> tabs = tablatures.Select(
            t => new PublishedTablatureViewModel(
                t,
                isAdmin || userId == t.AuthorId,
                this,
                this)).ToList();

        foreach (PublishedTablatureViewModel tab in tabs)
        {
            // The "new" flag comes from the store by id once the item exists, so items built again
            // later pick up the store's current answer.
            tab.IsNew = _newTablatureStore.IsNew(tab.Id);
        }

        return tabs;
    }

    public PublishedTablatureViewModel MakeTablatureViewModel(PublishedTablatureDto tablature)
    {
        return MakeTablatureViewModel([tablature]).First();
    }

    /// <summary>
    /// Same construction as the minimized overload, but for full tablature records.
    /// </summary>
    public List<PublishedTablatureViewModel> MakeTablatureViewModel(List<PublishedTablatureDto> tablatures)
    {
        if (tablatures.Count == 0)
        {
            return [];
        }

        // shared properties needed to construct the view models
        string? userId = _authorizationService.GetUserId();
        bool isAdmin = _authorizationService.IsAdmin();

        List<PublishedTablatureViewModel> tabs = tablatures.Select(
            t => new PublishedTablatureViewModel(
                t,
                isAdmin || userId == t.AuthorId,
                this,
                this)).ToList();

        foreach (PublishedTablatureViewModel tab in tabs)
        {
            tab.IsNew = _newTablatureStore.IsNew(tab.Id);
        }

        return tabs;
    }

    /// <summary>
    /// With facets, it rebuilds Filters without empty categories and keeps the first list marked as
    /// default; later default lists do not replace it. With null, it puts that default list back,
    /// but only when another list is showing, so listeners are not notified for nothing.
    /// </summary>
    public void UpdateFacets(List<FilterCategory>? facets, bool isDefaultFacets = false)
    {
        if (facets != null)
        {
            Filters = facets.Where(f => f.Filters.Count > 0).Select(c => new FilterCategoryViewModel(c)).ToList();

            // Both operands are bool, so the non-short-circuit & gives the same result as &&.
            if (_defaultFacets == null & isDefaultFacets)
            {
                _defaultFacets = Filters;
            }
        }
        else
        {
            if (_defaultFacets != null && !ReferenceEquals(Filters, _defaultFacets))
            {
                Filters = _defaultFacets;
            }
        }
    }

    /// <summary>
    /// Only tablature items are handled, and the modifier keys are ignored. Because the method is
    /// async void, the caller cannot await the open.
    /// </summary>
    public async void OnItemClicked(IClickableItem item, bool shiftPressed, bool metaPressed)
    {
        if (item is PublishedTablatureViewModel tab)
        {
            await OpenTablatureAsync(tab);
        }
    }

    //--------------- COMMANDS ---------------

    private async Task DifficultyClickedAsync(object? parameter)
    {
        // Builds a filter from the clicked tablature's difficulty and searches with it, unless the
        // current results already hold an equal filter.
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        var filter = new Filter(tablature.Difficulty, 0);

        if (IsFilterAlreadyApplied(filter))
        {
            return;
        }

        await AddFilterAsync(filter, TablatureSearchOrigin.TablatureClick);
    }

    private async Task AuthorClickedAsync(object? parameter)
    {
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        // Author filters use the author id as their value and the display name as their label.
        var filter = new Filter(FilterType.Author, tablature.AuthorId, tablature.Author);

        if (IsFilterAlreadyApplied(filter))
        {
            return;
        }

        await AddFilterAsync(filter, TablatureSearchOrigin.TablatureClick);
    }

    private async Task ArtistClickedAsync(object? parameter)
    {
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        // Artist filters use the artist name for both value and label.
        var filter = new Filter(FilterType.Artist, tablature.Artist, tablature.Artist);

        if (IsFilterAlreadyApplied(filter))
        {
            return;
        }

        await AddFilterAsync(filter, TablatureSearchOrigin.TablatureClick);
    }

    private async Task ScaleClickedAsync(object? parameter)
    {
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        var filter = new Filter(FilterType.Scale, tablature.ScaleFilter, tablature.ScaleFilter);

        if (IsFilterAlreadyApplied(filter))
        {
            return;
        }

        await AddFilterAsync(filter, TablatureSearchOrigin.TablatureClick);
    }

    /// <summary>
    /// Records the new choice in the static id and sets the transposition result for the new
    /// handpan on each discover item and each current result; results pages on the stack are left
    /// as they are.
    /// </summary>
    private void SelectedPersonalHandpanChanged()
    {
        //if there is no handpan selected, forget the last selection
        if (SelectedPersonalHandpan == null)
        {
            _selectedHandpanId = null;
            return;
        }
        //remember the selected handpan accross the app
        _selectedHandpanId = SelectedPersonalHandpan.Id;

        if (DiscoverSections != null)
        {
            foreach (DiscoverSectionViewModel section in DiscoverSections)
            {
                if (section.Tablatures == null)
                {
                    continue;
                }

                foreach (PublishedTablatureViewModel tab in section.Tablatures)
                {
                    _transposer.SetTranspositionResult(tab, SelectedPersonalHandpan);
                }
            }
        }

        if (Content is TablatureResultsViewModel results && results.Tablatures != null)
        {
            foreach (PublishedTablatureViewModel tab in results.Tablatures)
            {
                _transposer.SetTranspositionResult(tab, SelectedPersonalHandpan);
            }
        }
    }

    /// <summary>
    /// Runs on the thread pool, and the caller does not wait for it or see its exceptions. Previews
    /// are computed one tablature at a time; DiscoverSections has to be set before this is called,
    /// because it is not checked for null.
    /// </summary>
    public void TransposeDiscoverSections()
    {
        Task.Run(async () =>
        {
            foreach (DiscoverSectionViewModel section in DiscoverSections)
            {
                if (section.Tablatures == null) continue;
                foreach (PublishedTablatureViewModel tab in section.Tablatures)
                {
                    await _transposer.SetTranspositionPreviews(tab);
                }
            }
        });
    }

    /// <summary>
    /// SelectedPersonalHandpan is read on each pass of the loop, so a handpan chosen part-way
    /// through is used for the remaining tablatures.
    /// </summary>
    public void TransposeSearchResults(TablatureResultsViewModel results)
    {
        Task.Run(async () =>
        {
            var content = results;
            foreach (PublishedTablatureViewModel tablature in content.Tablatures)
            {
                await _transposer.SetTranspositionPreviews(tablature);
                if (SelectedPersonalHandpan != null)
                {
                    _transposer.SetTranspositionResult(tablature, SelectedPersonalHandpan);
                }
            }
        });
    }

    /// <summary>
    /// Refreshes whatever page is in Content; nothing happens when no page is shown.
    /// </summary>
    private async Task RefreshAsync()
    {
        if (Content != null)
        {
            await Content.RefreshAsync();
        }
    }

    /// <summary>
    /// Returns false whenever the shown page is not a results page, so a click on the discover page
    /// always runs a search.
    /// </summary>
    private bool IsFilterAlreadyApplied(Filter filter)
    {
        //if the filter is already in the search filters, dont add it
        return Content is TablatureResultsViewModel content && content.SearchParams.Filters.Any(f => f.IsSame(filter));
    }

    /// <summary>
    /// Applies the action to every tablature item in the discover sections, the current results and
    /// the results pages on the back stack. A tablature listed in several places receives it once
    /// per copy.
    /// </summary>
    private void UpdateView(Action<PublishedTablatureViewModel> action)
    {
        if (DiscoverSections != null)
        {
            foreach (DiscoverSectionViewModel section in DiscoverSections)
            {
                if (section.Tablatures == null)
                {
                    continue;
                }

                foreach (PublishedTablatureViewModel t in section.Tablatures)
                {
                    action.Invoke(t);
                }
            }
        }

        if (Content is TablatureResultsViewModel results && results.Tablatures != null)
        {
            foreach (PublishedTablatureViewModel tab in results.Tablatures)
            {
                action.Invoke(tab);
            }
        }

        foreach (NavigationItem<TabLibraryPageViewModel> item in NavigationStack)
        {
            if (item.Page is TablatureResultsViewModel r && r.Tablatures != null)
            {
                foreach (PublishedTablatureViewModel tab in r.Tablatures)
                {
                    action.Invoke(tab);
                }
            }
        }
    }
    /// <summary>
    /// Copies the new like count and liked state from the service event onto every displayed copy
    /// of that tablature.
    /// </summary>
    private void _libraryService_TablatureLikedChanged(object? sender, TablatureLikedChangedEventArgs e)
    {
        UpdateView(tab =>
        {
            if (tab.Id == e.TablatureId)
            {
                tab.Likes = e.Likes;
                tab.LikedByMe = e.LikedByMe;
            }
        });
    }

    private void ManageHandpans()
    {
        // The returned task is discarded, so navigation errors are not observed here.
        _ = NavigationService.NavigateAsync(AppPage.HandpanCollection);
    }

    private async Task OpenTablatureAsync(object? parameter)
    {
        if (parameter is PublishedTablatureViewModel model)
        {
            // Passes the item's id, default file name and free flag to the open service; anything
            // other than a tablature item is ignored.
            await _openFileService.OpenTabLibraryFileAsync(model.Id, model.GetDefaultFileName(), model.IsFree);
        }
    }

    /// <summary>
    /// Opens the tablature and then runs the track's quick-transpose command with the chosen
    /// handpan id; if the open returns null, no transposition is attempted.
    /// </summary>
    public async Task OpenAndTransposeAsync(PublishedTablatureViewModel tablature, TranspositionPreviewItem handpan)
    {
        TablatureEditorViewModel? result = await _openFileService.OpenTabLibraryFileAsync(tablature.Id, tablature.GetDefaultFileName(), tablature.IsFree);
        if (result != null)
        {
            result.Track.QuickTransposeCommand.Execute(handpan.HandpanId);
        }
    }

    private async Task DownloadTablatureAsync(object? parameter)
    {
        if (parameter is PublishedTablatureViewModel model)
        {
            // Same arguments as opening, plus null for the last parameter of the download call.
            await _openFileService.DownloadTabLibraryFileAsync(model.Id, model.GetDefaultFileName(), model.IsFree, null);
        }
    }

    /// <summary>
    /// Toggles the like in the UI first and sends the toggled LikedByMe and Likes values to the
    /// service. On failure, a second toggle returns the item to its earlier state.
    /// </summary>
    private async Task LikeTablatureAsync(object? parameter)
    {
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        // optimistically toggle like in UI
        tablature.ToggleLike();

        bool success = await _libraryService.LikeTablatureAsync(tablature.Id, tablature.LikedByMe, tablature.Likes);

        // toggle back if not successful
        if (!success)
        {
            tablature.ToggleLike();
        }
    }

    //--------------- UPDATE ---------------

    private async Task UpdateTablatureAsync(object? parameter)
    {
        PublishedTablatureDto? publishedTablature = null;

        if (parameter is PublishedTablatureViewModel model)
        {
            ApiResult<PublishedTablatureDto> apiResult = await _libraryService.GetTablatureAsync(model.Id);

            if (!apiResult.IsSuccess)
            {
                // A failed fetch is reported through the result itself, and the update is not
                // attempted.
                apiResult.Notify();
                return;
            }
            //fetch full data
            publishedTablature = apiResult.Content;
        }
        else if (parameter is PublishedTablatureDto dto)
        {
            publishedTablature = dto;
        }

        if (publishedTablature == null)
        {
            return;
        }

        PublishedTablatureDto? updatedTablature = await _libraryUploadService.UpdateAsync(publishedTablature);

        // A null result from the upload service ends the method with nothing patched.
        if (updatedTablature == null)
        {
            return;
        }

        // update info in visible tablatures
        if (DiscoverSections != null)
        {
            foreach (DiscoverSectionViewModel section in DiscoverSections)
            {
                if (section.Tablatures == null)
                {
                    continue;
                }

                foreach (PublishedTablatureViewModel tab in section.Tablatures)
                {
                    if (tab.Id == updatedTablature.Id)
                    {
                        tab.SetValues(updatedTablature);
                        break;
                    }
                }
            }
        }

        if (Content is TablatureResultsViewModel results)
        {
            if (results.Tablatures == null)
            {
                return;
            }

            foreach (PublishedTablatureViewModel tab in results.Tablatures)
            {
                if (tab.Id == updatedTablature.Id)
                {
                    tab.SetValues(updatedTablature);
                    break;
                }
            }
        }
    }

    //--------------- DELETE ---------------

    private async Task UnpublishTablatureAsync(object? parameter)
    {
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        bool success = await _libraryUploadService.UnpublishAsync(tablature.Id, tablature.GetDefaultFileName());

        if (!success)
        {
            return;
        }

        // Remove from discovery sections
        if (DiscoverSections != null)
        {
            foreach (DiscoverSectionViewModel section in DiscoverSections)
            {
                if (section.Tablatures == null)
                {
                    continue;
                }

                // The loop counts down from the end, so RemoveAt does not shift items that have
                // not been checked yet; break stops after one removal per list.
                for (int i = section.Tablatures.Count - 1; i >= 0; i--)
                {
                    if (section.Tablatures[i].Id == tablature.Id)
                    {
                        section.Tablatures.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        // Remove from search results
        if (Content is TablatureResultsViewModel results)
        {
            for (int i = results.Tablatures.Count - 1; i >= 0; i--)
                if (results.Tablatures[i].Id == tablature.Id)
                {
                    results.Tablatures.RemoveAt(i);
                    break;
                }
        }
    }

    /// <summary>
    /// Selects the tab for the given page and remembers the sort option for the rebuild. If the tab
    /// is already selected, the setter would return early, so the handler is called directly to
    /// rebuild it anyway. A page with no tab does nothing and leaves the sort option null.
    /// </summary>
    public void SelectPage(TabLibraryPage page, FilterSortOption? sortOption = null)
    {
        _scopedFilterSortOption = null;
        LibraryTabItem? tabItem = TabItems.FirstOrDefault(item => item.Tab == page);

        if (tabItem != null)
        {
            _scopedFilterSortOption = sortOption;
            if (tabItem == SelectedTabItem)
            {
                OnSelectedTabItemChanged();
            }
            else
            {
                SelectedTabItem = tabItem;
            }
        }
    }

    /// <summary>
    /// Pops the top page and shows it. A results page gets its search text back, and UpdateUI
    /// restores its filters and items. Any other page gets a reset search, and the search text is
    /// emptied only when resetSearchText is true.
    /// </summary>
    private void PreviousPage(bool resetSearchText = true)
    {
        if (NavigationStack.Count == 0)
        {
            return;
        }

        NavigationItem<TabLibraryPageViewModel> item = NavigationStack.Pop();

        if (item.Page is TablatureResultsViewModel p)
        {
            // special case for results page: we need to restore the searchtext, filters and visible tablatures
            string? newSearchText = p.SearchParams?.SearchText ?? string.Empty;
            // The text is set silently, so SearchTextChanged does not start a new search while the
            // old results are being restored.
            SetSearchTextSilently(newSearchText);
            p.UpdateUI();
        }
        else
        {
            // update ui, but silently; do not trigger a new search
            if (resetSearchText)
            {
                SetSearchTextSilently(string.Empty);
            }

            ResetSearch();

            // special case for previous page = discover page: it doesnt make sense to go back to this from a search or tead page
            if (item.Page is DiscoverLibraryViewModel)
            {
                // Returning to Discover empties the stack, so ShowBackButton becomes false below.
                NavigationStack.Clear();
            }
        }

        // The page being left is disposed before the popped page replaces it. Pages that are still
        // on the stack are disposed on a tab switch or in Dispose.
        Content?.Dispose();
        Content = item.Page;
        CurrentPageName = item.PageName;
        // Restores the scroll offset that was saved when this page was pushed.
        VerticalScrollOffsetRequest = item.ScrollOffset;
        ShowBackButton = NavigationStack.Count > 0;
    }

    private async Task<NavigationItem<TabLibraryPageViewModel>> GetCurrentNavigationItem()
    {
        // Runs the view's offset callback at the highest dispatcher priority and waits for it, so
        // SavedScrollOffset holds the current position when the item is created.
        await Dispatcher.UIThread.InvokeAsync(() => OnRequestScrollOffset?.Invoke(), DispatcherPriority.MaxValue);
        return new NavigationItem<TabLibraryPageViewModel>(Content, CurrentPageName, SavedScrollOffset);
    }

    private void AddToNavigationStack(NavigationItem<TabLibraryPageViewModel> navigationItem)
    {
        NavigationStack.Push(navigationItem);
        // Resets the saved offset for the page about to be shown, so a new page starts at offset
        // 0.
        SavedScrollOffset = 0;
    }

    public void ScrollToTop()
    {
        VerticalScrollOffsetRequest = 0;
    }

    /// <summary>
    /// Rebuilds Content for the selected tab from scratch. It disposes the old page and stack,
    /// resets the search, builds the page, then hides Back, drops the scoped sort option and
    /// scrolls to the top. Errors are reported rather than thrown, because no caller awaits this
    /// async void method.
    /// </summary>
    protected virtual async void OnSelectedTabItemChanged()
    {
        if (SelectedTabItem == null)
        {
            return;
        }

        try
        {
            // The old page and the back history are disposed before the new one is built: a tab
            // starts with no page to go back to.
            Content?.Dispose();
            foreach (NavigationItem<TabLibraryPageViewModel> item in NavigationStack)
            {
                item.Page.Dispose();
            }
            NavigationStack.Clear();
            // Cancels any running search and clears the active filters and facet selections, so
            // the new tab starts without them.
            ResetSearch();
            switch (SelectedTabItem.Tab)
            {
                case TabLibraryPage.Discover:
                    await DiscoverPageAsync();
                    break;

                case TabLibraryPage.Artists:
                case TabLibraryPage.Contributors:
                    await FiltersPageAsync(SelectedTabItem.Tab);
                    break;

                case TabLibraryPage.AllTabs:
                    await TablaturePageAsync();
                    break;
            }

            ShowBackButton = false;
            _scopedFilterSortOption = null;
            ScrollToTop();
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

    private async Task DiscoverPageAsync()
    {
        // Content is set before initialization is awaited, so the discover page appears while it
        // loads. The other tabs replace Content only after their page has loaded.
        var newPage = new DiscoverLibraryViewModel(this, _libraryService);
        Task t = newPage.InitializeAsync();
        Content = newPage;
        await t;
    }

    private async Task FiltersPageAsync(TabLibraryPage page)
    {
        // Any page other than Artists, meaning Contributors here, lists authors.
        FilterType type = page == TabLibraryPage.Artists ? FilterType.Artist : FilterType.Author;

        var newPage = new FiltersResultsViewModel(this, _libraryService, type, _scopedFilterSortOption);
        await newPage.InitializeAsync();
        Content = newPage;
    }

    private async Task TablaturePageAsync()
    {
        // The all-tablatures page opens with the last sort option used on results pages.
        var searchParams = new TablatureSearchParams { SortOption = TablatureResultsViewModel.LastSortOption };
        var newPage = new TablatureResultsViewModel(this, _libraryService, searchParams, TablatureResultsContext.AllTabsPage);
        await newPage.InitializeAsync();
        Content = newPage;
    }

    /// <summary>
    /// Clearing the text here also triggers the registered handler. Calling it directly makes the
    /// search run at once, and the later call then sees _lastSearchText equal to "" and does
    /// nothing.
    /// </summary>
    private void ResetSearchText()
    {
        SearchText = string.Empty;
        SearchTextChanged();
    }

    /// <summary>
    /// SkipNextValueChanged is called only when the text actually changes, so it only swallows a
    /// change that really happens. _lastSearchText is updated either way, so later typing is
    /// compared with this text.
    /// </summary>
    public void SetSearchTextSilently(string searchText)
    {
        if (SearchText != searchText)
        {
            SkipNextValueChanged(nameof(SearchText));
            SearchText = searchText;
        }
        _lastSearchText = searchText;
    }

    /// <summary>
    /// Works on the trimmed text. Text shorter than two characters is ignored unless a results page
    /// is shown, where it counts as empty. For example, "a" on Discover does nothing, while "a" on
    /// results after "ab" searches with "", and that can lead back to the previous page.
    /// </summary>
    private async void SearchTextChanged()
    {
        string searchText = SearchText?.Trim() ?? string.Empty;

        if (string.IsNullOrEmpty(searchText) || searchText.Length < 2)
        {
            if (Content is not TablatureResultsViewModel results)
            {
                return;
            }

            searchText = "";
        }

        if (searchText != _lastSearchText)
        {
            _lastSearchText = searchText;
            // Only the search text in the search parameters is changed, so any filters already
            // applied stay in place.
            await SearchAsync(p => p.SearchText = searchText, TablatureSearchOrigin.SearchBar);
        }
    }

    /// <summary>
    /// Cancels the running search and clears the active filters and the facet selections, with
    /// Filters falling back to the default facets.
    /// </summary>
    private void ResetSearch()
    {
        SearchCts?.Cancel();
        SearchCts?.Dispose();
        SearchCts = null;

        // A new list, since the view is not told of a list cleared in place.
        ActiveFilters = new List<ActiveFilter>();
        UpdateFacets(null);

        if (Filters == null)
        {
            return;
        }

        foreach (FilterCategoryViewModel filter in Filters)
        {
            filter.UnselectAll();
        }
    }

    /// <summary>
    /// Runs a search with the caller's parameters; see InternalSearchAsync for when a new results
    /// page is pushed.
    /// </summary>
    public async Task NewSearchAsync(TablatureSearchParams searchParams, TablatureSearchOrigin origin, string? header = null)
    {
        await SearchAsync(searchParams, origin, header);
    }

    public async Task AddFilterAsync(Filter filter, TablatureSearchOrigin origin)
    {
        // Adds the filter to the parameters of the current or new results page and searches again.
        await SearchAsync(p => p.AddFilter(filter), origin);
    }

    public async Task RemoveFilterAsync(Filter filter)
    {
        // Filter removals are always reported with the Facet origin.
        await SearchAsync(p => p.RemoveFilter(filter), TablatureSearchOrigin.Facet);
    }

    /// <summary>
    /// The reset button removes every filter except tuning filters and clears the text. The
    /// search-text chip clears only the text. Any other chip removes its own filter. The search box
    /// is emptied silently first, so it does not start a second search.
    /// </summary>
    public async Task RemoveActiveFilterAsync(ActiveFilter filter)
    {
        if (filter.IsSearchText || filter.IsResetButton)
        {
            SetSearchTextSilently("");
        }

        await SearchAsync(p =>
        {
            if (filter.IsResetButton)
            {
                // Counts down so RemoveAt does not skip the element that moves into the freed
                // index.
                for (int i = p.Filters.Count - 1; i >= 0; i--)
                {
                    if (p.Filters[i].Type != FilterType.Tuning)
                    {
                        p.Filters.RemoveAt(i);
                    }
                }

                p.SearchText = "";
            }
            else if (filter.IsSearchText)
            {
                p.SearchText = "";
            }
            else if (filter.Filter != null)
            {
                p.RemoveFilter(filter.Filter);
            }
        }, TablatureSearchOrigin.Facet);
    }

    private async Task SearchAsync(Action<TablatureSearchParams> action, TablatureSearchOrigin origin, string? header = null)
    {
        await InternalSearchAsync(null, action, origin, header);
    }

    private async Task SearchAsync(TablatureSearchParams searchParams, TablatureSearchOrigin origin, string? header = null)
    {
        // Works on searchParams.Copy(), not on the caller's object.
        await InternalSearchAsync(searchParams.Copy(), null, origin, header);
    }

    /// <summary>
    /// When no results page is shown, it saves the current page, builds the parameters (Search
    /// context without a header, Unspecified with one, Playlist if any filter is a hidden gem),
    /// searches and pushes the old page. On a results page, empty parameters in the Search context
    /// go back to the previous page, an Unspecified page gets a new Search page pushed on top of
    /// it, and any other page is searched in place.
    /// </summary>
    private async Task InternalSearchAsync(TablatureSearchParams? searchParams, Action<TablatureSearchParams>? action, TablatureSearchOrigin origin, string? header)
    {
        if (Content is not TablatureResultsViewModel results)
        {
            // save current page to the stack
            NavigationItem<TabLibraryPageViewModel> currentPage = await GetCurrentNavigationItem();
            // A null searchParams comes from the action overloads. They start from empty
            // parameters with the last sort option, and the action then edits them.
            searchParams ??= new TablatureSearchParams
                { SortOption = TablatureResultsViewModel.LastSortOption };
            action?.Invoke(searchParams);
            TablatureResultsContext context =
                header == null
                    ? TablatureResultsContext.Search
                    : TablatureResultsContext.Unspecified;

            if (searchParams.Filters.Any(f => f.IsHiddenGem()))
            {
                context = TablatureResultsContext.Playlist;
            }

            results = new TablatureResultsViewModel(this, _libraryService, searchParams, context, header);
            // A true result returns before anything is pushed or shown, leaving Content, the
            // stack, the header and the scroll position unchanged.
            if (await results.SearchAsync(true, origin))
            {
                return;
            }

            // The old page is pushed only after the search has returned, so the saved item holds
            // the offset captured before it. For example, typing "ab" on Discover pushes Discover,
            // and Back then becomes visible.
            AddToNavigationStack(currentPage);
            Content = results;
        }
        else
        {
            // Copying keeps the shown page's parameters unchanged until the new ones are assigned
            // or a new page is built.
            searchParams ??= results.SearchParams.Copy();
            action?.Invoke(searchParams);

            if (searchParams.IsEmpty() && results.Context == TablatureResultsContext.Search)
            {
                // Passes false so the silently restored search text is not emptied again. If the
                // popped page is Discover, the whole stack is cleared.
                PreviousPage(false);
                return;
            }
            else if (results.Context == TablatureResultsContext.Unspecified)
            {
                // A page opened with a header stays on the stack, and the refined search opens as
                // a separate Search page above it.
                NavigationItem<TabLibraryPageViewModel> currentPage = await GetCurrentNavigationItem();
                results = new TablatureResultsViewModel(this, _libraryService, searchParams, TablatureResultsContext.Search, header);

                if (await results.SearchAsync(true, origin))
                {
                    return;
                }

                AddToNavigationStack(currentPage);
                Content = results;
            }
            else
            {
                // continue with the "results" object from earlier
                results.SearchParams = searchParams;
                await results.SearchAsync(true, origin);
            }
        }

        // Reached after every path except the early returns; it shows the results' header, shows
        // Back when the stack has entries and scrolls to the top.
        CurrentPageName = results.PageHeader;
        ShowBackButton = NavigationStack.Count > 0;
        ScrollToTop();
    }
}

/// <summary>
/// Sample library for the designer: the dummy service's filters and a few discover rows, with no
/// service behind it.
/// </summary>
public class DesignTabLibraryViewModel : TabLibraryViewModel
{
    /// <summary>
    /// Builds on the parameterless base constructor, so it has no services or commands, and only
    /// these property values are shown.
    /// </summary>
    public DesignTabLibraryViewModel()
    {
        var library = new DummyLibrarySearchService().GetLibraryData().Content!;
        // Drops empty categories the same way UpdateFacets does, but does not record them as the
        // default facets.
        Filters = library.Filters.Where(f => f.Filters.Count > 0).Select(c => new FilterCategoryViewModel(c)).ToList();
        DiscoverSections = [new DesignDiscoverSectionViewModel(), new DesignDiscoverSectionViewModel_Filters(), new DesignDiscoverDifficultySection()];
        CurrentPageName = Core.Localization.Library.Section_Discover;
    }
}

/*
 * Backs a page that lists the user's published tablatures, their pending submissions, recent
 * submission history and unseen tablature update notifications. The service-taking constructor
 * creates the commands, restores the saved sort option, and subscribes to the notification bus,
 * the recent history store and the library's like-changed event; Dispose runs the base dispose and
 * then detaches those handlers. InitializeAsync loads the whole page in one request, which covers
 * published tabs, pending submissions and the history count. Paging, searching and sort changes
 * reload only the published tabs through LoadPublishedTabsAsync. Every load replaces the
 * collection and numbers its items from the page offset. SetContentVisibility then decides which
 * sections and which empty-state message show, while like, update, publish and unpublish change
 * the shown items in place instead of reloading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using ReactiveUI;

namespace Renroza.ViewModels;

/// <summary>
/// Acts as host for its own items and paging: each PublishedTablatureViewModel is built with host
/// and clickableHost set to this, the PaginationManager gets this, and clicks arrive through
/// OnItemClicked.
/// </summary>
public class PublishedTabsViewModel : MyTabsPageViewModel, IPublishedTablatureHost, IPaginationHost, IClickableItemHost
{
    
    
    /// <summary>
    /// Set only by LoadPageAsync, true when the server reports at least one past submission.
    /// </summary>
    public bool HasHistory
    {
        get => _hasHistory;
        set
        {
            if (_hasHistory == value)
            {
                return;
            }

            _hasHistory = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True only while LoadPublishedTabsAsync waits for its request; the full page load shows
    /// NoContent.Loading instead.
    /// </summary>
    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            if (_isLoading == value)
            {
                return;
            }

            _isLoading = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This flag and the two after it are written only by SetContentVisibility, so change the
    /// underlying data and call that method rather than setting them directly.
    /// </summary>
    public bool ShowRecentHistory
    {
        get => _showRecentHistory;
        set
        {
            if (_showRecentHistory == value)
            {
                return;
            }

            _showRecentHistory = value;
            OnPropertyChanged();
        }
    }

    public bool ShowPendingSubmissions
    {
        get => _showPendingSubmissions;
        set
        {
            if (_showPendingSubmissions == value)
            {
                return;
            }

            _showPendingSubmissions = value;
            OnPropertyChanged();
        }
    }

    public bool ShowTabUpdates
    {
        get => _showTabUpdates;
        set
        {
            if (_showTabUpdates == value)
            {
                return;
            }

            _showTabUpdates = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Its value carries no meaning: SelectPageAsync flips it on every page change, so each flip
    /// raises a property change the view can react to.
    /// </summary>
    public bool ScrollToHome
    {
        get => _scrollToHome;
        set
        {
            if (_scrollToHome == value)
            {
                return;
            }

            _scrollToHome = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Each load assigns a new collection, which raises PropertyChanged, while publish and
    /// unpublish insert into or remove from the current one.
    /// </summary>
    public ObservableCollection<PublishedTablatureViewModel> PublishedTabs
    {
        get => _publishedTabs;
        set
        {
            if (Equals(_publishedTabs, value))
            {
                return;
            }

            _publishedTabs = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<PublishedTablatureViewModel> PendingSubmissions
    {
        get => _pendingSubmissions;
        set
        {
            if (Equals(_pendingSubmissions, value))
            {
                return;
            }

            _pendingSubmissions = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Null until the first unseen submission notification arrives, and AddSubmissionsEntries
    /// replaces it on every batch.
    /// </summary>
    public ObservableCollection<SubmissionEntryViewModel>? TabUpdates
    {
        get => _tabUpdates;
        set
        {
            if (Equals(_tabUpdates, value))
            {
                return;
            }

            _tabUpdates = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Null until the recent history store delivers a non-empty list; SetContentVisibility treats
    /// null and empty alike.
    /// </summary>
    public SubmissionDetailsViewModel RecentHistory
    {
        get => _recentHistory;
        set
        {
            if (Equals(_recentHistory, value))
            {
                return;
            }

            _recentHistory = value;
            OnPropertyChanged();
        }
    }

    public PaginationManager PaginationManager
    {
        get => _paginationManager;
        set
        {
            if (Equals(_paginationManager, value))
            {
                return;
            }

            _paginationManager = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Every change after construction is saved to settings and may reload the list; see the
    /// subscription in the constructor.
    /// </summary>
    public TablatureSortOptionItem SelectedSortOption
    {
        get => _selectedSortOption;
        set
        {
            if (Equals(_selectedSortOption, value))
            {
                return;
            }

            _selectedSortOption = value;
            OnPropertyChanged();
        }
    }

    public List<TablatureSortOptionItem> SortOptions
    {
        get => _sortOptions;
        set
        {
            if (Equals(_sortOptions, value))
            {
                return;
            }

            _sortOptions = value;
            OnPropertyChanged();
        }
    }

    public ICommand PublishTablatureCommand
    {
        get => _publishTablatureCommand;
        set
        {
            if (Equals(_publishTablatureCommand, value))
            {
                return;
            }

            _publishTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand RefreshCommand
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

    public ICommand OpenHistoryCommand
    {
        get => _openHistoryCommand;
        set
        {
            if (Equals(_openHistoryCommand, value))
            {
                return;
            }

            _openHistoryCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand OpenTablatureCommand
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

    public ICommand UpdateTablatureCommand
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

    public ICommand UnpublishTablatureCommand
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

    public ICommand DownloadTablatureCommand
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

    public ICommand LikeTablatureCommand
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

    public ICommand AuthorClickedCommand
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

    public ICommand ArtistClickedCommand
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

    
    bool _hasHistory;
bool _isLoading;
bool _showRecentHistory;
bool _showPendingSubmissions;
bool _showTabUpdates;
bool _scrollToHome;
ObservableCollection<PublishedTablatureViewModel> _publishedTabs = new ObservableCollection<PublishedTablatureViewModel>();
ObservableCollection<PublishedTablatureViewModel> _pendingSubmissions = new ObservableCollection<PublishedTablatureViewModel>();
ObservableCollection<SubmissionEntryViewModel>? _tabUpdates;
SubmissionDetailsViewModel _recentHistory;
PaginationManager _paginationManager;
TablatureSortOptionItem _selectedSortOption;
/// <summary>
/// The constructor falls back to SortOptions[0], so this list must not be empty.
/// </summary>
List<TablatureSortOptionItem> _sortOptions = TablatureSortOptionItem.GetItems();
ICommand _publishTablatureCommand;
ICommand _refreshCommand;
ICommand _openHistoryCommand;
ICommand _openTablatureCommand;
ICommand _updateTablatureCommand;
ICommand _unpublishTablatureCommand;
ICommand _downloadTablatureCommand;
ICommand _likeTablatureCommand;
ICommand _authorClickedCommand;
ICommand _artistClickedCommand;

    readonly Renroza.Services.TabLibrary.ILibraryUploadService _libraryUploadService;
    readonly Renroza.Services.TabLibrary.ILibraryService _libraryService;
    readonly Renroza.Services.IAuthorizationService _authorizationService;
    readonly Renroza.Services.Notification.NotificationBus _notificationBus;
    readonly Renroza.Services.SubmissionRecentHistoryStore _submissionRecentHistoryStore;
    readonly IDialogManager _dialogManager;
    readonly IOpenFileService _openFileService;
    readonly ApplicationSettings _appSettings;
    readonly Renroza.Services.TabLibrary.LibraryTransposer _transposer;

    /// <summary>
    /// Sets only the field initialisers: no service is assigned and no command is created.
    /// </summary>
    public PublishedTabsViewModel()
    {
    }

    public PublishedTabsViewModel(Renroza.Services.TabLibrary.ILibraryUploadService libraryUploadService,
        Renroza.Services.TabLibrary.ILibraryService libraryService,
        Renroza.Services.IAuthorizationService authorizationService,
        IDialogManager dialogManager,
        Renroza.Services.Notification.NotificationBus notificationBus,
        Renroza.Services.SubmissionRecentHistoryStore submissionRecentHistoryStore,
        IOpenFileService openFileService,
        ApplicationSettings appSettings,
        Renroza.Services.TabLibrary.LibraryTransposer transposer)
    {
        _transposer = transposer;
        _libraryUploadService = libraryUploadService;
        _notificationBus = notificationBus;
        _submissionRecentHistoryStore = submissionRecentHistoryStore;
        _authorizationService = authorizationService;
        _libraryService = libraryService;
        _dialogManager = dialogManager;
        _openFileService = openFileService;
        _appSettings = appSettings;

        // Created before anything can load, because GetSearchParams and UpdatePublishedTabs read
        // PaginationManager.SelectedPageIndex.
        PaginationManager = new PaginationManager(this);
        OpenHistoryCommand = new AsyncCommand(OpenHistoryAsync);
        PublishTablatureCommand = new AsyncCommand(PublishTablatureAsync);
        RefreshCommand = new AsyncCommand(LoadPageAsync);

        OpenTablatureCommand = new AsyncCommand(OpenTablatureAsync);
        DownloadTablatureCommand = new AsyncCommand(DownloadTablatureAsync);
        UpdateTablatureCommand = new AsyncCommand(UpdateTablatureAsync);
        UnpublishTablatureCommand = new AsyncCommand(UnpublishTablatureAsync);
        LikeTablatureCommand = new AsyncCommand(LikeTablatureAsync);

        AuthorClickedCommand = new DummyCommand();
        ArtistClickedCommand = new DummyCommand();

        // Restores the last sort choice; if no option matches the stored value, the first option
        // in SortOptions is used.
        var sortOption = _appSettings.Get((Settings s) => s.MyPublishedTabsSortOption);
        SelectedSortOption = SortOptions.FirstOrDefault(o => o.Option == sortOption, SortOptions[0]);
        // WhenAnyValue emits the current value on subscribe, and Skip(1) drops it, so restoring
        // the saved option neither writes it back nor reloads.
        _disposables.Add(this.WhenAnyValue(x => x.SelectedSortOption)
            .Skip(1).Subscribe(async value => await SelectedSortOptionChangedAsync()));

        // Handles both unseen notifications (added to TabUpdates) and seen ones (removed or
        // marked) in OnNotificationsEvent.
        _notificationBus.Subscribe(OnNotificationsEvent, broadcastImmediately: true);
        _submissionRecentHistoryStore.Subscribe(SubmissionRecentHistoryChanged);

        _libraryService.TablatureLikedChanged += _libraryService_TablatureLikedChanged;
    }

    public override void Dispose()
    {
        base.Dispose();
        _notificationBus.Unsubscribe(OnNotificationsEvent);
        _submissionRecentHistoryStore.NewHistoryAvailable -= SubmissionRecentHistoryChanged;
        _libraryService.TablatureLikedChanged -= _libraryService_TablatureLikedChanged;
    }

    /// <summary>
    /// The first load always goes through LoadPageAsync, which also fills pending submissions and
    /// HasHistory.
    /// </summary>
    public override async Task InitializeAsync()
    {
        await LoadPageAsync();
    }

    /// <summary>
    /// The page to fetch comes from PaginationManager.SelectedPageIndex inside GetSearchParams, and
    /// isNewSearch false keeps the existing page layout instead of calling InitPages.
    /// </summary>
    public async Task SelectPageAsync(int pageIndex)
    {
        await LoadPublishedTabsAsync(isNewSearch: false);

        // Squeeze out the main page scrollbar:
        ScrollToHome = !ScrollToHome;
    }

    /// <summary>
    /// isNewSearch true requests page 0 and rebuilds the pages; SetContentVisibility then uses
    /// IsSearchContext to hide pending submissions.
    /// </summary>
    protected override async Task InternalSearchAsync()
    {
        await LoadPublishedTabsAsync(isNewSearch: true);
    }

    /// <summary>
    /// The choice is saved even when no reload happens, and a reload only follows when the current
    /// page holds two or more tabs. With one tab on the page, only the setting changes.
    /// </summary>
    async Task SelectedSortOptionChangedAsync()
    {
        if (SelectedSortOption == null)
        {
            return;
        }

        _appSettings.Set(s => s.MyPublishedTabsSortOption, SelectedSortOption.Option);

        if (PublishedTabs.Count > 1)
        {
            await LoadPublishedTabsAsync(isNewSearch: true);
        }
    }

    /// <summary>
    /// Serves both InitializeAsync and RefreshCommand. A failed request leaves the previous lists
    /// untouched, and NoContent shows the result with RefreshCommand as the retry action.
    /// </summary>
    async Task LoadPageAsync()
    {
        NoContent.Loading();

        // The delay starts before the request and is awaited after it, so the loading state lasts
        // at least about 500 ms: a 120 ms reply still waits until 500 ms, while a 900 ms reply
        // adds no wait.
        var delayTask = Task.Delay(500);

        var apiResult = await _libraryUploadService.GetUserPublishedDataAsync(GetSearchParams(isNewSearch: true));

        await delayTask;

        NoContent.Set(apiResult.Result, RefreshCommand);

        if (!apiResult.IsSuccess)
        {
            return;
        }

        UpdatePublishedTabs(apiResult.Content.PublishedTabs, isNewSearch: true);

        // Pending submissions are numbered from 1 with no page offset, and their previews are
        // awaited one at a time before HasHistory and visibility are set.
        var pendingSubmissions = apiResult.Content.PendingSubmissions
            .Select(t => new PublishedTablatureViewModel(t, canUpdate: true, host: this, clickableHost: this));
        PendingSubmissions = new ObservableCollection<PublishedTablatureViewModel>(pendingSubmissions);
        int i = 1;
        foreach (var submission in PendingSubmissions)
        {
            submission.Number = i++;
            await _transposer.SetTranspositionPreviews(submission);
        }

        HasHistory = apiResult.Content.SubmissionHistoryCount > 0;

        SetContentVisibility();
    }

    /// <summary>
    /// On failure the error is reported through Notify and the current list and paging stay as they
    /// were.
    /// </summary>
    async Task LoadPublishedTabsAsync(bool isNewSearch)
    {
        IsLoading = true;

        var apiResult = await _libraryUploadService.GetUserPublishedTabsAsync(GetSearchParams(isNewSearch));

        IsLoading = false;

        if (!apiResult.IsSuccess)
        {
            apiResult.Notify();
            return;
        }

        UpdatePublishedTabs(apiResult.Content, isNewSearch);
        SetContentVisibility();
    }

    /// <summary>
    /// Builds view models for one page of results and renumbers them; when isNewSearch is true,
    /// InitPages runs before numbering, so the offset uses the page index as it stands afterwards.
    /// </summary>
    void UpdatePublishedTabs(TablatureSearchResults searchResults, bool isNewSearch)
    {
        var publishedTabs = searchResults.Results
            .Select(t => new PublishedTablatureViewModel(t, canUpdate: true, host: this, clickableHost: this))
            .ToList();
        PublishedTabs = new ObservableCollection<PublishedTablatureViewModel>(publishedTabs);

        if (isNewSearch)
        {
            PaginationManager.InitPages(searchResults.PageSize, searchResults.TotalCount);
        }

        // Update pagination numbers
        int counter = PaginationManager.SelectedPageIndex * searchResults.PageSize + 1;
        foreach (var tabItem in PublishedTabs)
        {
            tabItem.Number = counter++;
        }

        // Previews are filled in the background, one item after another, so the list shows before
        // they are ready; the loop reads PublishedTabs when it starts.
        _ = Task.Run(async () =>
        {
            foreach (var tablature in PublishedTabs)
            {
                await _transposer.SetTranspositionPreviews(tablature);
            }
        });
    }

    /// <summary>
    /// Must run after any change to the lists, RecentHistory or TabUpdates, since the Show flags
    /// and NoContent are not updated anywhere else.
    /// </summary>
    protected void SetContentVisibility()
    {
        ShowRecentHistory = RecentHistory != null && RecentHistory.Items.Count > 0;
        ShowTabUpdates = TabUpdates != null && TabUpdates.Count > 0;

        // During a search, an empty result shows the search message even when pending submissions
        // exist.
        if (IsSearchContext)
        {
            // Don't show any pending submissions during search
            ShowPendingSubmissions = false;

            if (PublishedTabs.Count == 0)
            {
                NoContent.IsVisible = true;
                NoContent.NoSearchResults_MyTabs();
            }
            else
            {
                NoContent.IsVisible = false;
            }

            return;
        }

        ShowPendingSubmissions = PendingSubmissions.Count > 0;

        // Outside a search, the empty state appears only when both lists are empty, and it offers
        // PublishTablatureCommand as its action.
        if (PublishedTabs.Count == 0 && PendingSubmissions.Count == 0)
        {
            NoContent.IsVisible = true;
            NoContent.MyPublishedTabs(PublishTablatureCommand);
        }
        else
        {
            NoContent.IsVisible = false;
        }
    }

    /// <summary>
    /// Applies the new like count and state to every matching item in both lists; there is no early
    /// exit, so duplicates by Id are all updated.
    /// </summary>
    private void _libraryService_TablatureLikedChanged(object? sender, Renroza.Services.TabLibrary.TablatureLikedChangedEventArgs e)
    {
        foreach (var tablature in PublishedTabs)
        {
            if (tablature.Id == e.TablatureId)
            {
                tablature.Likes = e.Likes;
                tablature.LikedByMe = e.LikedByMe;
            }
        }

        foreach (var submission in PendingSubmissions)
        {
            if (submission.Id == e.TablatureId)
            {
                submission.Likes = e.Likes;
                submission.LikedByMe = e.LikedByMe;
            }
        }

    }

    /// <summary>A new search or sort asks for the first page, as the pages are rebuilt for it.</summary>
    TablatureSearchParams GetSearchParams(bool isNewSearch)
    {
        // SelectedSortOption is always set by the service-taking constructor, so the
        // null-forgiving access holds for instances created that way.
        return new TablatureSearchParams()
        {
            SearchText = SearchText,
            PageIndex = isNewSearch ? 0 : PaginationManager.SelectedPageIndex,
            SortOption = SelectedSortOption!.Option
        };
    }

    /// <summary>
    /// The dialog is started before the history loads, so it opens immediately and fills in, and
    /// the method then waits until the dialog closes.
    /// </summary>
    async Task OpenHistoryAsync()
    {
        var historyViewModel = new SubmissionHistoryViewModel(_notificationBus);
        var dialogModel = new DialogViewModel()
        {
            Content = historyViewModel,
            HasCancelButton = false,
            OkButtonText = Common.Close
        };

        var result = _dialogManager.ShowAsync(dialogModel);
        await historyViewModel.InitializeAsync();

        await result;
    }

    /// <summary>
    /// A null upload result ends the method with no change. Otherwise the tab goes to the top of
    /// the pending or published list depending on IsPendingValidation, and existing numbers are not
    /// shifted.
    /// </summary>
    async Task PublishTablatureAsync()
    {
        var publishedTablature = await _libraryUploadService.UploadAsync();

        if (publishedTablature is null)
        {
            return;
        }

        var viewModel = new PublishedTablatureViewModel(publishedTablature, canUpdate: true, host: this, clickableHost: this);
        if (publishedTablature.IsPendingValidation)
        {
            PendingSubmissions.Insert(0, viewModel);
        }
        else
        {
            PublishedTabs.Insert(0, viewModel);
        }

        SetContentVisibility();
    }

    /// <summary>
    /// Async void because this is an interface callback with no Task to return; the modifier keys
    /// are not used.
    /// </summary>
    public async void OnItemClicked(IClickableItem item, bool shiftPressed, bool metaPressed)
    {
        await OpenTablatureAsync(item);
    }

    /// <summary>
    /// Any parameter that is not a PublishedTablatureViewModel is ignored.
    /// </summary>
    async Task OpenTablatureAsync(object? parameter)
    {
        if (parameter is PublishedTablatureViewModel tablature)
        {
            await _openFileService.OpenTabLibraryFileAsync(tablature.Id, tablature.GetDefaultFileName(), tablature.IsFree);
        }
    }

    /// <summary>
    /// Opens the tab, then runs the editor's quick transpose with the chosen handpan's id; nothing
    /// happens if no editor is returned.
    /// </summary>
    public async Task OpenAndTransposeAsync(PublishedTablatureViewModel tablature, TranspositionPreviewItem handpan)
    {
        var editor = await _openFileService.OpenTabLibraryFileAsync(tablature.Id, tablature.GetDefaultFileName(), tablature.IsFree);
        if (editor != null)
        {
            editor.Track.QuickTransposeCommand.Execute(handpan.HandpanId);
        }
    }

    /// <summary>
    /// After a successful download, the Personal tablatures tab count on the parent page goes up by
    /// one. First throws if that tab is missing.
    /// </summary>
    async Task DownloadTablatureAsync(object? parameter)
    {
        if (parameter is PublishedTablatureViewModel tablature)
        {
            var downloaded = await _openFileService.DownloadTabLibraryFileAsync(tablature.Id, tablature.GetDefaultFileName(), tablature.IsFree, null);
            if (downloaded)
            {
                var personalTablatures = Parent!.TabItems.First(t => t.Tab == MyTabsPage.PersonalTablatures);
                personalTablatures.Count++;
            }
        }
    }

    /// <summary>
    /// Optimistic update: the like is toggled before the request, and the new state and count are
    /// sent. If the call reports failure, a second toggle restores the earlier state.
    /// </summary>
    async Task LikeTablatureAsync(object? parameter)
    {
        if (parameter is PublishedTablatureViewModel tablature)
        {
            tablature.ToggleLike();
            var success = await _libraryService.LikeTablatureAsync(tablature.Id, tablature.LikedByMe, tablature.Likes);

            if (!success)
            {
                // Revert like change
                tablature.ToggleLike();
            }
        }
    }

    /// <summary>
    /// Accepts either a list item, for which a fresh DTO is fetched from the library before
    /// editing, or a DTO used as is; any other parameter ends the method.
    /// </summary>
    async Task UpdateTablatureAsync(object? parameter)
    {
        PublishedTablatureDto? publishedTablature = null;
        if (parameter is PublishedTablatureViewModel tablature)
        {
            var result = await _libraryService.GetTablatureAsync(tablature.Id);
            if (!result.IsSuccess)
            {
                result.Notify();
                return;
            }

            publishedTablature = result.Content;
        }
        else if (parameter is PublishedTablatureDto dto)
        {
            publishedTablature = dto;
        }

        if (publishedTablature is null)
        {
            return;
        }

        var updated = await _libraryUploadService.UpdateAsync(publishedTablature);

        if (updated is null)
        {
            return;
        }

        // Only the first item with the updated Id is refreshed, searching pending submissions
        // before published tabs.
        foreach (var tab in PendingSubmissions)
        {
            if (tab.Id == updated.Id)
            {
                tab.SetValues(updated);
                return;
            }
        }

        foreach (var tab in PublishedTabs)
        {
            if (tab.Id == updated.Id)
            {
                tab.SetValues(updated);
                return;
            }
        }
    }

    /// <summary>
    /// Removes the tab from the shown lists only after the server confirms, then recomputes
    /// visibility so an emptied page shows its empty state.
    /// </summary>
    async Task UnpublishTablatureAsync(object? parameter)
    {
        if (parameter is not PublishedTablatureViewModel tablature)
        {
            return;
        }

        var success = await _libraryUploadService.UnpublishAsync(tablature.Id, tablature.GetDefaultFileName());

        if (!success)
        {
            return;
        }

        // Each list is scanned from the end and stops at its first match, so at most one item per
        // list is removed.
        for (int i = PendingSubmissions.Count - 1; i >= 0; i--)
        {
            if (PendingSubmissions[i].Id == tablature.Id)
            {
                PendingSubmissions.RemoveAt(i);
                break;
            }
        }

        for (int i = PublishedTabs.Count - 1; i >= 0; i--)
        {
            if (PublishedTabs[i].Id == tablature.Id)
            {
                PublishedTabs.RemoveAt(i);
                break;
            }
        }

        SetContentVisibility();
    }

    /// <summary>
    /// The first non-empty batch creates RecentHistory; later batches, even empty ones, are
    /// appended to it. Every batch is marked seen, and exceptions are reported rather than rethrown
    /// to the store.
    /// </summary>
    void SubmissionRecentHistoryChanged(List<NotificationDto> notifications)
    {
        try
        {
            if (RecentHistory is null)
            {
                if (notifications.Count > 0)
                {
                    RecentHistory = new SubmissionDetailsViewModel(notifications, false);
                }
            }
            else
            {
                RecentHistory.Add(notifications);
            }

            _notificationBus.MarkUserNotificationSeenAsync(notifications);
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }

    void OnNotificationsEvent(object? sender, NotificationsEventArgs args)
    {
        // Only the three submission notification types are handled; any other type is ignored in
        // both branches.
        if (args.Unseen)
        {
            switch (args.Type)
            {
                case ENotificationType.User_TablatureSubmitted:
                case ENotificationType.User_TablatureUpdated:
                case ENotificationType.User_TablatureDeleted:
                    AddSubmissionsEntries(args.Notifications);
                    break;
            }
        }
        else
        {
            switch (args.Type)
            {
                case ENotificationType.User_TablatureSubmitted:
                case ENotificationType.User_TablatureUpdated:
                case ENotificationType.User_TablatureDeleted:
                    // Returning here leaves the whole handler, which is fine only because nothing
                    // follows the switch.
                    if (TabUpdates is null)
                    {
                        return;
                    }

                    var entryIds = args.Notifications.Select(n => n.Id).ToList();
                    for (int i = TabUpdates.Count - 1; i >= 0; i--)
                    {
                        var entry = TabUpdates[i];
                        if (entryIds.Contains(entry.NotificationId))
                        {
                            // Seen submitted entries leave the list, while updated and deleted
                            // entries stay and are flagged as seen.
                            if (entry.NotificationType == ENotificationType.User_TablatureSubmitted)
                            {
                                TabUpdates.RemoveAt(i);
                            }
                            else
                            {
                                entry.Seen = true;
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// New entries are placed ahead of the existing ones, and OrderBy then groups them by
    /// NotificationType value. Because the sort is stable, the newest entries come first within
    /// each type.
    /// </summary>
    void AddSubmissionsEntries(List<NotificationDto> notifications)
    {
        var entries = notifications
            .Select(n => new SubmissionEntryViewModel(n, HandleSubmissionEntryAsync))
            .Concat(TabUpdates is null ? [] : TabUpdates.AsEnumerable());

        var composed = entries.OrderBy(e => e.NotificationType).ToList();
        TabUpdates = new ObservableCollection<SubmissionEntryViewModel>(composed);
    }

    async Task HandleSubmissionEntryAsync(object? parameter)
    {
        if (parameter is not SubmissionEntryViewModel entry)
        {
            return;
        }

        // Submitted entries open the review page only while unseen, updated entries are marked
        // seen and then opened, and deleted entries are only marked seen.
        switch (entry.NotificationType)
        {
            case ENotificationType.User_TablatureSubmitted:
                if (!entry.Seen)
                {
                    // Only open review page if this is the first time
                    await _openFileService.ReviewTabLibraryFileAsync(entry.GetSubmittedNotification(), entry.NotificationId);
                }
                break;

            case ENotificationType.User_TablatureUpdated:
                _notificationBus.MarkUserNotificationSeenAsync(entry.NotificationId);
                // The display name is built as title followed by artist, and null is passed for
                // the third argument.
                await _openFileService.OpenTabLibraryFileAsync(entry.TablatureId, $"{entry.Title} - {entry.Artist}", null);
                break;

            case ENotificationType.User_TablatureDeleted:
                await _notificationBus.MarkUserNotificationSeenAsync(entry.NotificationId);
                break;
        }
    }

}

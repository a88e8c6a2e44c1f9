/*
 * Backs a list of the user's personal tablatures. It loads non-deleted files from the SyncEngine,
 * filtered by the search text and the open folder, wraps them as LocalFileViewModel items in the
 * chosen sort order, and keeps them current from sync events for saves, activity times and
 * conflicts. User commands call the SyncEngine first and, on success, patch Items, SelectedItems
 * and the parent's tab and folder counts in place instead of reloading. Selection lives in three
 * places that must agree: each item's IsSelected, SelectedItems and the three-state
 * SelectAllItems. Calling SetGlobalSelection after every change keeps them in step. The full
 * constructor and InitializeAsync must run before use, and Dispose detaches the sync handlers.
 */
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using Renroza.Services.TabLibrary;
using ReactiveUI;

namespace Renroza.ViewModels;

public class FileExplorerViewModel : MyTabsPageViewModel, IFileActions, IClickableItemHost, ISelectableItemHost
{
    #region Properties

    /// <summary>
    /// True while a single folder is open (CurrentFolder is set). It changes the query, hides
    /// per-item folder labels, removes moved files from the list and picks the empty-folder
    /// message.
    /// </summary>
    public bool IsSingleFolderView
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public bool ShowOnlyOrphanTabs
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public ObservableCollection<LocalFileViewModel> Items
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    } = new();

    public ObservableCollection<LocalFileViewModel> SelectedItems
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    } = new();

    public MyTabsSortOptionItem SelectedSortOption
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public List<MyTabsSortOptionItem> SortOptions
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    } =
    [
        new() { Name = Common.SortOption_LastActivity, SortOption = MyTabsSortOption.LastActivity },
        new() { Name = Common.SortOption_Name, SortOption = MyTabsSortOption.Name_AZ },
        new() { Name = Common.SortOption_Scale, SortOption = MyTabsSortOption.Scale_AZ },
        new() { Name = Common.SortOption_Folder_AZ, SortOption = MyTabsSortOption.Folder_AZ },
        new() { Name = Common.SortOption_Folder_ZA, SortOption = MyTabsSortOption.Folder_ZA }
    ];

    public NotificationToast ConflictNotification
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// Three states: false when nothing is selected, true when every item is selected, null when
    /// only some are. The setter calls OnSelectAllItemsChanged before raising the notification, so
    /// the items are already updated when the view reacts.
    /// </summary>
    public bool? SelectAllItems
    {
        get;
        set
        {
            if (value == field)
                return;
            field = value;
            OnSelectAllItemsChanged();
            OnPropertyChanged();
        }
    } = false;

    /// <summary>
    /// Counter that stays above zero while SetGlobalSelection writes SelectAllItems. The write only
    /// mirrors the current selection, so OnSelectAllItemsChanged must not apply it back to the
    /// items.
    /// </summary>
    private int _selectionLock = 0;

    public string CurrentFolderName
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }
    /// <summary>
    /// Null means the all-files view; otherwise the folder whose files are listed. Set only through
    /// SetFolderAsync so the name, view mode and list follow it.
    /// </summary>
    public FolderViewModel CurrentFolder;

    /// <summary>
    /// Toggled instead of set to true, so every request is a real change and RaiseAndSetIfChanged
    /// raises a notification each time.
    /// </summary>
    public bool ScrollToTop
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// Flipped in the same way as ScrollToTop: only the change notification matters, not whether
    /// the value is true or false.
    /// </summary>
    public bool Refocus
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public bool IsSyncing
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand DeleteSelectedFilesCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand DuplicateSelectedFilesCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand MoveSelectedFilesCommand
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand CopyFilesCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand PasteFilesCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand PublishFileCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand MoveFileCommand
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand ExportFileCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand DeleteFileCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand DuplicateFileCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }
    public ICommand OpenFileCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand NewTablatureCommand
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand ExploreLibraryCommand
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand ImportFilesCommand
    {
        get;
        protected set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand ResetSelectionCommand
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }

    public ICommand SelectAllCommand
    {
        get;
        set => RaiseAndSetIfChanged(ref field, value);
    }
    private void ShowOnlyOrphanTabsChanges(bool value)
    {
        RefreshFilesAsync();
    }

    protected readonly SyncEngine _fileSync;
    protected readonly IAuthorizationService _authorizationService;
    protected readonly ILibraryUploadService _libraryUploadService;
    protected readonly ToastManager _toastManager;
    protected readonly IOpenFileService _openFileService;
    protected readonly ApplicationSettings _appSettings;
    protected readonly IDialogManager _dialogManager;
    protected readonly ISyncConflictResolver _conflictResolver;

    #endregion

    #region Constructor

    /// <summary>
    /// Creates only the selection commands. The full constructor chains to this one, so these exist
    /// in both cases.
    /// </summary>
    public FileExplorerViewModel()
    {
        SelectAllCommand = new RelayCommand(SelectAll);
        ResetSelectionCommand = new RelayCommand(ResetSelection);
    }

    public FileExplorerViewModel(SyncEngine fileSync, ILibraryUploadService libraryUploadService,
        IAuthorizationService authorizationService, ToastManager notificationPresenter, IOpenFileService openFileService,
        ApplicationSettings appSettings, IDialogManager dialogManager, ISyncConflictResolver conflictResolver) : this()
    {
        _authorizationService = authorizationService;
        _libraryUploadService = libraryUploadService;
        _toastManager = notificationPresenter;
        _openFileService = openFileService;
        _dialogManager = dialogManager;
        _fileSync = fileSync;
        _appSettings = appSettings;
        _conflictResolver = conflictResolver;

        DeleteSelectedFilesCommand = new AsyncCommand(DeleteSelectedFilesAsync);
        DuplicateSelectedFilesCommand = new AsyncCommand(DuplicateSelectedFilesAsync);
        MoveSelectedFilesCommand = new AsyncCommand(MoveSelectedFilesAsync);
        CopyFilesCommand = new RelayCommand(CopyFiles);
        PasteFilesCommand = new AsyncCommand(PasteFilesAsync);
        ExportFileCommand = new AsyncCommand(ExportFileAsync);
        PublishFileCommand = new AsyncCommand(PublishFileAsync);
        DeleteFileCommand = new AsyncCommand(DeleteFileAsync);
        DuplicateFileCommand = new AsyncCommand(DuplicateFileAsync);
        MoveFileCommand = new AsyncCommand(MoveFileAsync);
        // With a folder id of null, a drop or move below sends files out of any folder. The
        // library command here only navigates.
        ExploreLibraryCommand = new AsyncCommand(async () => await NavigationService.NavigateAsync(AppPage.TabLibrary));
        ImportFilesCommand = new AsyncCommand(ImportFilesAsync);
        NewTablatureCommand = new AsyncCommand(_openFileService.CreateNewFileAsync);
        OpenFileCommand = new AsyncCommand(OpenFileAsync);

        // Restores the saved sort choice. A stored option missing from SortOptions falls back to
        // the first entry, LastActivity.
        var sortOption = _appSettings.Get(s => s.PersonalFileSortOption);
        SelectedSortOption = SortOptions.FirstOrDefault(item => item.SortOption == sortOption, SortOptions[0]);
        ShowOnlyOrphanTabs = false;

        // Registered after the initial assignment, so restoring the saved option above does not
        // write it back or re-sort.
        AddValueChangedHandler(nameof(SelectedSortOption), SelectedSortOptionChanged);
        fileSync.ConflictsCountChanged += OnConflictsChanged;
        fileSync.FileSaved += OnFileSaved;
        fileSync.LastActivityChanged += OnLastActivityChanged;
    }

    /// <summary>
    /// Unsubscribes FirstSyncEnded as well, because InitializeAsync may have attached it while the
    /// first sync was still running.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        _fileSync.ConflictsCountChanged -= OnConflictsChanged;
        _fileSync.FileSaved -= OnFileSaved;
        _fileSync.LastActivityChanged -= OnLastActivityChanged;
        _fileSync.FirstSyncEnded -= OnSyncEnded;
    }

    /// <summary>
    /// Loads the all-files view first. If the first sync is still running, the conflict check waits
    /// for OnSyncEnded; otherwise it is done now, and a conflict toast is shown if any are pending.
    /// </summary>
    public override async Task InitializeAsync()
    {
        await SetFolderAsync(null);

        if (_fileSync.IsFirstSyncRunning)
        {
            IsSyncing = true;
            _fileSync.FirstSyncEnded += OnSyncEnded;
        }
        else if (await _fileSync.HasConflictsAsync())
        {
            ConflictNotification = NotificationToast.FileConflict(_conflictResolver.ResolveConflictsAsync);
        }
    }

    /// <summary>
    /// A null folder selects the all-files view, titled with the personal tablatures section name.
    /// Refocus is flipped only after the list has been rebuilt.
    /// </summary>
    public async Task SetFolderAsync(FolderViewModel folder)
    {
        CurrentFolder = folder;
        CurrentFolderName = folder?.Name ?? MyTabs.SectionName_PersonalTablatures;
        IsSingleFolderView = CurrentFolder != null;

        await RefreshFilesAsync();

        Refocus = !Refocus;
    }
    #endregion

    #region Internal

    protected override async Task InternalSearchAsync()
    {
        await RefreshFilesAsync();
    }

    public override async Task ReactivateAsync()
    {
        await RefreshFilesAsync();
    }

    /// <summary>
    /// Asks the SyncEngine for non-deleted files that match SearchText. The boolean flag is true
    /// when a folder is open or when ShowOnlyOrphanTabs is set, and the folder id is null in the
    /// all-files view. The list is then rebuilt through SetFiles, which clears any selection.
    /// </summary>
    private async Task RefreshFilesAsync()
    {
        var selectedFolderID = CurrentFolder?.Id;
        var shouldBeOrphanFiles = IsSingleFolderView || ShowOnlyOrphanTabs;
        var files = (await _fileSync.GetNonDeletedFilesAsync(SearchText, shouldBeOrphanFiles, selectedFolderID))
            .Select(f => MakeFileViewModel(f, f.FolderName))
            .ToList();

        SetFiles(files);
    }

    private LocalFileViewModel MakeFileViewModel(ClientUserFile fileMetadata, string folderName)
    {
        // When a folder is open, every item belongs to it, so each item's folder label is hidden.
        var shouldDisplayFolder = !IsSingleFolderView; // Hide folder info when navigating a specific folder
        // This view model is passed for each of its host parameters, so item actions, clicks and
        // selection changes come back to the methods below.
        var fileViewModel = new LocalFileViewModel(fileMetadata, folderName, this, this,
            this, shouldDisplayFolder);
        return fileViewModel;
    }

    /// <summary>
    /// Re-sorts the items already loaded without querying the SyncEngine again, and saves the
    /// choice in the application settings. It returns early when SelectedSortOption is null.
    /// </summary>
    protected void SelectedSortOptionChanged()
    {
        if (SelectedSortOption == null) return;

        _appSettings?.Set(s => s.PersonalFileSortOption, SelectedSortOption.SortOption);

        SetFiles(Items);
    }

    /// <summary>
    /// Replaces the Items collection with a new sorted one instead of sorting in place, then clears
    /// the selection and updates the empty-state panel. Any selection the caller held is lost.
    /// </summary>
    protected void SetFiles(IEnumerable<LocalFileViewModel> files)
    {
        var sorted = SortOptionHelpers.Sort(SelectedSortOption.SortOption, files);

        Items = new ObservableCollection<LocalFileViewModel>(sorted);

        ResetSelection();
        SetNoContent();
    }

    /// <summary>
    /// Sorts raw ClientUserFile records with the same options used for view models.
    /// CopyFilesInternalAsync uses it to order new copies before they are wrapped. An unlisted
    /// option throws.
    /// </summary>
    private IEnumerable<ClientUserFile> SortFiles(IEnumerable<ClientUserFile> files)
    {
        var sorted = SelectedSortOption.SortOption switch
        {
            MyTabsSortOption.Name_AZ => files.OrderBy(f => f.Name),
            MyTabsSortOption.Name_ZA => files.OrderByDescending(f => f.Name),
            MyTabsSortOption.Scale_AZ => files.OrderBy(f => f.Scale),
            MyTabsSortOption.Scale_ZA => files.OrderByDescending(f => f.Scale),
            MyTabsSortOption.Folder_AZ => files.OrderBy(f => f.FolderName),
            MyTabsSortOption.Folder_ZA => files.OrderByDescending(f => f.FolderName),
            MyTabsSortOption.LastActivity => files.OrderByDescending(f => f.LastActivityUtc),
            _ => throw new Exception($"{SelectedSortOption.SortOption} not implemented")
        };

        return sorted;
    }

    /// <summary>
    /// Chooses the empty-state message in order of priority: no search results, then an empty
    /// folder, then the personal-tabs prompt with its explore and new-tablature actions.
    /// </summary>
    private void SetNoContent()
    {
        NoContent.IsVisible = Items.Count == 0;
        if (!NoContent.IsVisible) return;

        if (IsSearchContext)
            NoContent.NoSearchResults_MyTabs();
        else if (IsSingleFolderView)
            NoContent.EmptyFolder();
        else
            NoContent.PersonalTabs(ExploreLibraryCommand, NewTablatureCommand);
    }

    /// <summary>
    /// Applies signed per-folder deltas to the parent's folder counts and clamps at zero. Ids with
    /// no matching folder are skipped. For example, {"a": -2} turns a count of 1 into 0, not -1.
    /// </summary>
    private void UpdateFoldersCount(Dictionary<string, int> map)
    {
        foreach (var pair in map)
        {
            var folder = Parent.Folders.FirstOrDefault(f => f.Id == pair.Key);
            if (folder != null)
                folder.TablaturesCount = Math.Max(0, folder.TablaturesCount + pair.Value);
        }
    }

    private void OnConflictsChanged(int count)
    {
        // Sync raises this on a background thread; the card is set on the UI thread.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            // Posts the same call back onto the UI thread with the same count, then returns, so
            // the code below only runs on the UI thread.
            Dispatcher.UIThread.Post(() => OnConflictsChanged(count));
            return;
        }

        if (count > 0)
        {
            // ??= keeps a toast that is already shown instead of replacing it each time the count
            // changes while it stays above zero.
            ConflictNotification ??= NotificationToast.FileConflict(_conflictResolver.ResolveConflictsAsync);
        }
        else
        {
            ConflictNotification = null;
        }
    }

    /// <summary>
    /// Also called from a background thread. It re-posts itself to the UI thread before it changes
    /// IsSyncing or unsubscribes, and it removes itself so the handler runs once per subscription.
    /// </summary>
    private async void OnSyncEnded()
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(OnSyncEnded);
            return;
        }

        IsSyncing = false;
        _fileSync.FirstSyncEnded -= OnSyncEnded;

        if (await _fileSync.HasConflictsAsync())
        {
            ConflictNotification = NotificationToast.FileConflict(_conflictResolver.ResolveConflictsAsync);
        }
    }

    /// <summary>
    /// An item already listed is updated in place and keeps its position. A new file is added only
    /// if it belongs to the open folder (or any folder in the all-files view) and its name contains
    /// the search text, ignoring case.
    /// </summary>
    private void OnFileSaved(ClientUserFile file)
    {
        var f = Items.FirstOrDefault(f => f.Id == file.Id);

        if (f != null)
        {
            // File updated?
            f.UpdateValues(file);
            return;
        }

        if (CurrentFolder != null && CurrentFolder.Id != file.FolderId)
            return;
        if (!string.IsNullOrEmpty(SearchText) && !file.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase))
            return;

        var fileViewModel = MakeFileViewModel(file, file.FolderName);
        // New files go to the top whatever the sort option is, and any selection is cleared
        // afterwards.
        Items.Insert(0, fileViewModel);
        ResetSelection();
        SetNoContent();
    }

    /// <summary>
    /// Only updates the listed item's LastActivity value. The list is not re-sorted, even when
    /// sorted by last activity.
    /// </summary>
    private void OnLastActivityChanged(string fileId, DateTime lastActivity)
    {
        var f = Items.FirstOrDefault(f => f.Id == fileId);
        if (f != null)
            f.LastActivity = lastActivity;
    }

    #endregion

    #region User interaction

    private async Task OpenFileAsync(object parameter)
    {
        if (parameter is LocalFileViewModel file)
            await _openFileService.OpenLocalFileAsync(file);
    }

    /// <summary>
    /// The action depends on the current selection and modifiers. With nothing selected and no
    /// modifier, the file opens. Clicking a selected file deselects it. Shift or Meta with a
    /// selection selects a range. Otherwise the file is added to the selection, so a plain click
    /// while other files are selected adds to them instead of replacing them.
    /// </summary>
    public async void OnItemClicked(IClickableItem item, bool shiftPressed, bool metaPressed)
    {
        if (item is not LocalFileViewModel file)
            return;

        var isMultiSelect = shiftPressed | metaPressed;
        if (SelectedItems.Count == 0 && !isMultiSelect)
        {
            await _openFileService.OpenLocalFileAsync(file);
        }
        else if (file.IsSelected)
        {
            UnselectFile(file);
        }
        else if (isMultiSelect && SelectedItems.Count > 0)
        {
            SelectRange(file);
        }
        else
        {
            SelectFile(file);
        }
    }

    /// <summary>
    /// Called after the item's own checkbox has changed, so file.IsSelected already holds the new
    /// state. The method then brings SelectedItems and the range into line with it.
    /// </summary>
    public void OnItemSelectedChanged(ISelectableItem item, bool shiftPressed, bool metaPressed)
    {
        if (item is not LocalFileViewModel file)
            return;

        var isMultiSelect = shiftPressed | metaPressed;
        if (!file.IsSelected)
        {
            UnselectFile(file);
        }
        else if (isMultiSelect && SelectedItems.Count > 0)
        {
            SelectRange(file);
        }
        else
        {
            SelectFile(file);
        }
    }

    public void SelectFile(LocalFileViewModel file)
    {
        file.IsSelected = true;
        // AddUnique avoids a second entry when an already selected file is selected again.
        SelectedItems.AddUnique(file);
        SetGlobalSelection();
    }

    public void UnselectFile(LocalFileViewModel file)
    {
        file.IsSelected = false;
        SelectedItems.Remove(file);
        SetGlobalSelection();
    }

    /// <summary>
    /// Uses the first entry of SelectedItems as the anchor. For example, with the anchor at index 2
    /// and a click on index 5, items 2 to 5 are selected and all others are cleared. SelectedItems
    /// becomes [item2, item3, item4, item5], with the anchor kept first so the next range starts
    /// from it again.
    /// </summary>
    private void SelectRange(ISelectableItem toItem)
    {
        var firstItem = SelectedItems[0];

        var firstIndex = Items.IndexOf(firstItem);
        var secondIndex = Items.IndexOf(toItem);

        var lower = Math.Min(firstIndex, secondIndex);
        var upper = Math.Max(firstIndex, secondIndex);

        SelectedItems.Clear();
        SelectedItems.Add(firstItem);

        // Walks every item, not only the range, so files selected outside the new range are
        // deselected.
        for (int i = 0; i < Items.Count; i++)
        {
            var file = Items[i];

            var mustSelect = i >= lower && i <= upper;
            file.IsSelected = mustSelect;

            // Skips the anchor because it was already added first above.
            if (mustSelect && i != firstIndex)
                SelectedItems.Add(file);
        }

        SetGlobalSelection();
    }

    /// <summary>
    /// Adds only items that are not yet selected, so SelectedItems gets no duplicates of earlier
    /// selections.
    /// </summary>
    private void SelectAll()
    {
        if (Items == null) return;

        foreach (var item in Items)
        {
            if (!item.IsSelected)
            {
                item.IsSelected = true;
                SelectedItems.Add(item);
            }
        }

        SetGlobalSelection();
    }

    /// <summary>
    /// The null checks let this run safely from SetFiles, which runs while a collection is being
    /// replaced.
    /// </summary>
    public void ResetSelection()
    {
        SelectedItems?.Clear();

        if (Items == null) return;

        foreach (var item in Items)
            item.IsSelected = false;

        SetGlobalSelection();
    }

    /// <summary>
    /// Maps the selection count onto the header checkbox. For example, 0 of 10 selected gives
    /// false, 10 of 10 gives true and 3 of 10 gives null. The lock stops the write from being
    /// applied back to the items.
    /// </summary>
    private void SetGlobalSelection()
    {
        _selectionLock++;

        if (SelectedItems.Count == 0)
            SelectAllItems = false;
        else if (SelectedItems.Count == Items.Count)
            SelectAllItems = true;
        else
            SelectAllItems = null;

        // Math.Max keeps the counter from going below zero.
        _selectionLock = Math.Max(0, _selectionLock - 1);
    }

    /// <summary>
    /// Runs when the user changes the header checkbox. A cycle into the null state is turned into
    /// false, which passes through the setter again and clears every item. True selects all items
    /// and false deselects all of them.
    /// </summary>
    private void OnSelectAllItemsChanged()
    {
        if (_selectionLock > 0) return;

        if (SelectAllItems is null)
        {
            SelectAllItems = false;
            return;
        }

        SelectedItems.Clear();
        var checkAll = SelectAllItems is true;
        foreach (var file in Items)
            file.IsSelected = checkAll;

        if (checkAll)
            SelectedItems.AddRange(Items);
    }

    #region Files management

    /// <summary>
    /// Returns whether the SyncEngine accepted the new name. A refusal shows an error toast. An
    /// exception is reported and also gives false, so the caller can go back to the old name.
    /// </summary>
    public async Task<bool> CanRenameFileAsync(string id, string newName)
    {
        try
        {
            bool ok = await _fileSync.RenameFileAsync(id, newName);
            if (!ok)
                _toastManager.Error(Renroza.Localization.MyTabs.FileExplorer_Error_Rename, 6, 450);

            Refocus = !Refocus;

            return ok;
        }
        catch (Exception ex) { ex.NotifyAndReport(); }

        return false;
    }

    /// <summary>
    /// The row stays highlighted only while the confirmation dialog is open, and the highlight is
    /// cleared whether or not the user confirms.
    /// </summary>
    private async Task DeleteFileAsync(object parameter)
    {
        if (parameter is not LocalFileViewModel file)
            return;

        file.Highlight = true;

        var confirmed = await CanDeleteSingleAsync(file.Name);

        file.Highlight = false;
        if (!confirmed)
            return;

        var ids = new List<string> { file.Id };
        await DeleteFilesInternalAsync(ids);
    }

    /// <summary>
    /// One selected file gets the named confirmation dialog; several get the plural dialog with the
    /// count.
    /// </summary>
    private async Task DeleteSelectedFilesAsync()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
            return;

        bool canDelete;

        if (SelectedItems.Count == 1)
            canDelete = await CanDeleteSingleAsync(SelectedItems[0].Name);
        else
            canDelete = await CanDeleteAsync(SelectedItems.Count);

        if (!canDelete)
            return;

        var ids = SelectedItems.Select(f => f.Id).ToList();
        await DeleteFilesInternalAsync(ids);
    }

    private async Task<bool> CanDeleteSingleAsync(string fileName)
    {
        var title = string.Format(MyTabs.Dialog_DeleteTablature_Title, fileName);
        return await _dialogManager.ConfirmDeleteAsync(title, MyTabs.Dialog_DeleteTablature);
    }

    private async Task<bool> CanDeleteAsync(int count)
    {
        var title = string.Format(MyTabs.Dialog_DeleteTablature_Title_Plural, count);
        return await _dialogManager.ConfirmDeleteAsync(title, MyTabs.Dialog_DeleteTablature_Plural);
    }

    /// <summary>
    /// Moves the files to the trash first. The view is only changed if that succeeds; otherwise an
    /// automatic error report is shown and nothing else changes.
    /// </summary>
    private async Task DeleteFilesInternalAsync(List<string> ids)
    {
        if (!await _fileSync.MoveFilesToTrashAsync(ids))
        {
            _toastManager.AutomaticReport();
            return;
        }

        var message = ids.Count > 1
            ? string.Format(MyTabs.Notifications_Success_FileDeleted_Plural, ids.Count)
            : MyTabs.Notifications_Success_FileDeleted;

        _toastManager.Success(message);

        // Moves the count from the personal tab to the trash tab. Single throws unless exactly one
        // tab of each kind exists.
        Parent.TabItems.Single(t => t.Tab == MyTabsPage.PersonalTablatures).Count -= ids.Count;
        Parent.TabItems.Single(t => t.Tab == MyTabsPage.Trash).Count += ids.Count;

        var foldersCountMap = new Dictionary<string, int>();

        // Walks backwards so that RemoveAt does not shift the indexes still to be visited.
        // Deleting two files from folder "a" builds {"a": -2}, which is applied to the folder
        // counts.
        for (int i = Items.Count - 1; i >= 0; i--)
        {
            var file = Items[i];
            if (ids.Contains(file.Id))
            {
                if (!string.IsNullOrEmpty(file.FolderId))
                {
                    if (!foldersCountMap.ContainsKey(file.FolderId))
                        foldersCountMap.Add(file.FolderId, 0);
                    foldersCountMap[file.FolderId]--;
                }

                Items.RemoveAt(i);
            }
        }

        UpdateFoldersCount(foldersCountMap);

        ResetSelection();
        SetNoContent();
    }

    private async Task DuplicateFileAsync(object parameter)
    {
        if (parameter is LocalFileViewModel file)
        {
            var ids = new List<string> { file.Id };
            await CopyFilesInternalAsync(ids, true);
        }
    }

    private async Task DuplicateSelectedFilesAsync()
    {
        if (SelectedItems != null && SelectedItems.Count > 0)
        {
            var ids = SelectedItems.Select(x => x.Id).ToList();
            await CopyFilesInternalAsync(ids, true);
        }
    }

    /// <summary>
    /// Stores only the file ids on the parent, so another tab or folder view can paste them later.
    /// </summary>
    private void CopyFiles()
    {
        if (SelectedItems != null && SelectedItems.Count > 0)
            Parent.CopiedFiles = SelectedItems.Select(x => x.Id).ToList();
    }

    /// <summary>
    /// Pastes into the open folder, or outside any folder in the all-files view. keepSameFolder is
    /// false so that the destination is used.
    /// </summary>
    private async Task PasteFilesAsync()
    {
        if (Parent.CopiedFiles != null && Parent.CopiedFiles.Count > 0)
        {
            await CopyFilesInternalAsync(Parent.CopiedFiles, false, CurrentFolder?.Id);
        }
    }

    /// <summary>
    /// A null result from the SyncEngine means failure and shows an error report; an empty list
    /// means nothing was copied.
    /// </summary>
    private async Task CopyFilesInternalAsync(List<string> ids, bool keepSameFolder,
        string? destinationFolderId = null)
    {
        if (ids.Count == 0)
            return;

        var copiedFiles = await _fileSync.DuplicateFilesAsync(ids, keepSameFolder, destinationFolderId);
        if (copiedFiles == null)
        {
            _toastManager.AutomaticReport();
            return;
        }

        if (copiedFiles.Count == 0)
            return;

        // The copies are ordered by the current sort option so they appear in sort order within
        // the inserted block.
        copiedFiles = SortFiles(copiedFiles).ToList();

        // A single duplicated file has its copy placed directly after the original. For example,
        // an original at index 3 puts the copy at index 4. Several copies, or an original that is
        // not listed, go to the top.
        int insertIndex = 0;

        if (ids.Count == 1)
        {
            var duplicatedFileID = ids[0];

            // Original is always before its copy
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Id == duplicatedFileID)
                {
                    insertIndex = i + 1;
                    break;
                }
            }
        }

        ResetSelection();

        // The personal tab count grows by every copy, including copies that are not shown because
        // they landed in another folder.
        Parent.TabItems.Single(t => t.Tab == MyTabsPage.PersonalTablatures).Count += copiedFiles.Count;

        // Update items count in each different folder
        var map = new Dictionary<string, int>();

        foreach (var file in copiedFiles)
        {
            var fileFolderId = file.FolderId;

            if (!string.IsNullOrEmpty(fileFolderId))
            {
                if (!map.ContainsKey(fileFolderId))
                    map.Add(fileFolderId, 0);
                map[fileFolderId]++;
            }

            // Copies are shown and selected only if they belong to the open folder, or to any
            // folder in the all-files view.
            if (CurrentFolder == null || fileFolderId == CurrentFolder.Id)
            {
                var fileViewModel = MakeFileViewModel(file, file.FolderName);
                fileViewModel.IsSelected = true;
                SelectedItems.Add(fileViewModel);

                Items.Insert(insertIndex, fileViewModel); // Actual paste

                insertIndex++;
            }
        }

        // A multi-file block starts at the top of the list, so the view scrolls there to show it.
        if (ids.Count > 1)
            ScrollToTop = !ScrollToTop;

        UpdateFoldersCount(map);

        SetGlobalSelection();
        SetNoContent();
    }

    /// <summary>
    /// Imports into the open folder, or outside any folder. A null or empty result is reported as a
    /// failure. Fewer imported files than chosen paths shows a partial-import error, and the files
    /// that did import are still added.
    /// </summary>
    private async Task ImportFilesAsync()
    {
        var paths = await StorageProvider.ShowOpenFileDialogAsync(true, Renroza.Localization.Dialog.Title_SelectFilesToImport);
        if (paths == null || paths.Count() == 0)
            return;

        var folderID = CurrentFolder?.Id;

        var importedFiles = await _fileSync.ImportFilesAsync(paths.ToList(), folderID);

        if (importedFiles == null || importedFiles.Count == 0)
        {
            _toastManager.AutomaticReport();
            return;
        }

        if (importedFiles.Count < paths.Count())
        {
            _toastManager.Error(MyTabs.FileExplorer_Error_PartialImport, 8, 450);
        }

        ResetSelection();

        Parent.TabItems.Single(t => t.Tab == MyTabsPage.PersonalTablatures).Count += importedFiles.Count;

        if (CurrentFolder != null)
        {
            // Only the open folder's count changes, because imports always go into CurrentFolder.
            CurrentFolder.TablaturesCount += importedFiles.Count;
        }

        // Imported items are labelled with the open folder's name, sorted by name and inserted at
        // the top in that order, all selected.
        var fileViewModels = importedFiles.Select(f => MakeFileViewModel(f, CurrentFolder?.Name))
            .OrderBy(f => f.Name)
            .ToList();

        for (int i = 0; i < fileViewModels.Count; i++)
        {
            var f = fileViewModels[i];
            f.IsSelected = true;
            SelectedItems.Add(f);

            Items.Insert(i, fileViewModels[i]);
        }

        SetGlobalSelection();
        SetNoContent();
    }

    /// <summary>
    /// Cancelling the save dialog does nothing. After a successful export, the containing folder
    /// opens only if the file is actually on disk; a failed result shows its own notification.
    /// </summary>
    private async Task ExportFileAsync(object parameter)
    {
        if (parameter is not LocalFileViewModel file)
            return;

        var outputPath = await StorageProvider.ShowSaveFileDialogAsync(file.Name, Renroza.Localization.Dialog.Title_ExportFile, FileType.Pan);

        if (string.IsNullOrEmpty(outputPath))
            return;

        var result = _fileSync.ExportFile(file.Id, outputPath);

        if (!result.IsSuccess)
        {
            result.Notify(6);
        }
        else if (File.Exists(outputPath))
        {
            NotepanStatics.OpenFolder(Path.GetDirectoryName(outputPath));
        }
    }

    /// <summary>
    /// Upload needs a premium account; without one a premium-needed toast is shown and nothing is
    /// uploaded.
    /// </summary>
    private async Task PublishFileAsync(object parameter)
    {
        if (parameter is not LocalFileViewModel file)
            return;

        if (!_authorizationService.HasPremium())
        {
            _toastManager.NeedPremium_Feature();
            return;
        }

        await _libraryUploadService.UploadAsync(file);
    }
    #endregion

    #region Drag & Drop

    /// <summary>
    /// Only drops onto a folder or a tab item are handled. A tab item has no folder id, so it moves
    /// files outside any folder. A non-empty selection is moved as a whole, whether or not it
    /// contains the dragged file; otherwise only the dragged file moves.
    /// </summary>
    public async Task DropAsync(IDragDropSource source, IDragDropTarget target)
    {
        if (source is not LocalFileViewModel sourceFile)
            return;

        if (target is not FolderViewModel && target is not MyTabsTabItem)
            return;

        var movedFiles = SelectedItems.Count == 0
            ? [sourceFile]
            : SelectedItems.ToList();

        await MoveFilesAsync(movedFiles, (target as FolderViewModel)?.Id);
    }

    private async Task MoveFileAsync(object parameter)
    {
        if (parameter is not LocalFileViewModel file)
            return;

        var fileFolder = await PickFolderAsync();
        if (fileFolder == null)
            return;

        List<LocalFileViewModel> movedFiles = [file];
        await MoveFilesAsync(movedFiles, fileFolder.Id);
    }

    private async Task MoveSelectedFilesAsync()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
            return;

        var folder = await PickFolderAsync();
        if (folder == null)
            return;

        var movedFiles = SelectedItems.ToList();
        await MoveFilesAsync(movedFiles, folder.Id);
    }

    /// <summary>
    /// Returns null when the dialog is dismissed; otherwise it returns the picker's SelectedFolder,
    /// which may itself be null.
    /// </summary>
    private async Task<FolderViewModel?> PickFolderAsync()
    {
        var picker = new FolderPickerViewModel(_fileSync, _appSettings);
        await picker.InitializeAsync();

        var dialog = new DialogViewModel()
        {
            Content = picker,
            HideButtons = true
        };

        if (!await _dialogManager.ShowAsync(dialog))
            return null;

        var folder = picker.SelectedFolder;

        return folder;
    }

    /// <summary>
    /// Does nothing if every file is already in the target folder. The view is only patched after
    /// the SyncEngine reports success.
    /// </summary>
    private async Task MoveFilesAsync(List<LocalFileViewModel> files, string? folderId)
    {
        if (files.Count == 0)
            return;

        if (files.All(f => f.FolderId == folderId))
            return;

        var ids = files.Select(f => f.Id).ToList();

        if (!await _fileSync.MoveFilesAsync(ids, folderId))
        {
            _toastManager.AutomaticReport();
            return;
        }

        // Update view
        var folderName = string.Empty;
        var foldersCountMap = new Dictionary<string, int>();

        // The target gains the full count, and the loop below subtracts one from each file's
        // source folder. Moving 3 files, 2 from folder A and 1 already in B, into B gives {"B": 2,
        // "A": -2}.
        if (!string.IsNullOrEmpty(folderId))
        {
            foldersCountMap[folderId] = files.Count;
            folderName = await _fileSync.GetFolderNameAsync(folderId);
        }

        for (int i = Items.Count - 1; i >= 0; i--)
        {
            var file = Items[i];

            if (files.Contains(file))
            {
                if (!string.IsNullOrEmpty(file.FolderId))
                {
                    if (!foldersCountMap.ContainsKey(file.FolderId))
                        foldersCountMap.Add(file.FolderId, 0);
                    foldersCountMap[file.FolderId]--;
                }

                // In a folder view the moved files have left that folder, so they are removed from
                // the list. In the all-files view they stay and only their folder label changes.
                if (IsSingleFolderView)
                {
                    Items.RemoveAt(i);
                    SelectedItems.Remove(file);
                }
                else
                {
                    file.FolderId = folderId;
                    file.FolderName = folderName;
                }
            }
        }

        UpdateFoldersCount(foldersCountMap);

        SetGlobalSelection();
        SetNoContent();

        // Moving out of every folder leaves folderName empty, so the message names the personal
        // tablatures section instead.
        var folderNameSafe = string.IsNullOrEmpty(folderName) ? MyTabs.SectionName_PersonalTablatures : folderName;
        var message = files.Count > 1
            ? string.Format(MyTabs.Notifications_Success_FileMoved_Plural, folderNameSafe)
            : string.Format(MyTabs.Notifications_Success_FileMoved, folderNameSafe);
        _toastManager.Success(message);
    }
    #endregion

    #endregion
}

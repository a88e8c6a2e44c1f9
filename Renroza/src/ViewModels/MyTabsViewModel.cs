/*
 * Backs the My Tabs page, which has a sidebar of user folders and three fixed sections (personal
 * tablatures, published tabs, trash), and shows one content page view model at a time in Content.
 * A folder and a section are never selected together: each selection handler clears the other and
 * then swaps or reuses Content, carrying the current search text across. Sync engine events, the
 * notification bus and the upload service feed counts and folder lists back in. Folder commands
 * call the sync engine first and then patch the sidebar and the visible page in place rather than
 * reloading them. Drag and drop from the file explorer is routed here to move files into folders
 * or send them to the trash.
 */
using Avalonia.Threading;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using Renroza.Services.TabLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class MyTabsViewModel : HomePageViewModel, IFolderActions, IDragDropHost, IDialogContent
{
    private MyTabsPageViewModel _content;
    public MyTabsPageViewModel Content
    {
        get => _content;
        set
        {
            if (Equals(_content, value)) return;
            _content = value;
            OnPropertyChanged(nameof(Content));
        }
    }

    /// <summary>
    /// The order matters: LoadPageAsync selects TabItems[0], which is the personal tablatures
    /// entry. Other members look entries up by their Tab value with First or Single, so each
    /// MyTabsPage value must appear exactly once.
    /// </summary>
    public List<MyTabsTabItem> TabItems { get; } =
    [
        new MyTabsTabItem()
        {
            Header = Renroza.Localization.MyTabs.SectionName_PersonalTablatures,
            Tab = MyTabsPage.PersonalTablatures,
            Icon = "files",
        },
        new MyTabsTabItem()
        {
            Header = Renroza.Localization.MyTabs.SectionName_PublishedTabs,
            Tab = MyTabsPage.PublishedTabs,
            Icon = "arrow-up-from-bracket",
        },
        new MyTabsTabItem()
        {
            Header = Renroza.Localization.MyTabs.SectionName_Trash,
            Tab = MyTabsPage.Trash,
            Icon = "trash",
        },
    ];

    private ObservableCollection<FolderViewModel> _folders;
    public ObservableCollection<FolderViewModel> Folders
    {
        get => _folders;
        set
        {
            if (Equals(_folders, value)) return;
            _folders = value;
            OnPropertyChanged(nameof(Folders));
        }
    }

    /// <summary>
    /// Folder view models are rebuilt on every refresh, so this can point at a stale instance.
    /// OnStateChanged therefore looks the folder up again by Id.
    /// </summary>
    private FolderViewModel _selectedFolder;
    public FolderViewModel SelectedFolder
    {
        get => _selectedFolder;
        set
        {
            if (Equals(_selectedFolder, value)) return;
            _selectedFolder = value;
            // The handler runs before the property change is raised, so it has already cleared
            // SelectedTabItem and started loading the folder.
            OnSelectedFolderChanged();
            OnPropertyChanged(nameof(SelectedFolder));
        }
    }

    private GhostItem _ghostItem = new GhostItem();
    public GhostItem GhostItem
    {
        get => _ghostItem;
        set
        {
            if (Equals(_ghostItem, value)) return;
            _ghostItem = value;
            OnPropertyChanged(nameof(GhostItem));
        }
    }

    private MyTabsTabItem _selectedTabItem;
    public MyTabsTabItem SelectedTabItem
    {
        get => _selectedTabItem;
        set
        {
            if (Equals(_selectedTabItem, value))
                return;

            _selectedTabItem = value;
            // Setting this to null is used elsewhere to deselect. OnSelectedTabItemChanged returns
            // at once on null, so that assignment only clears the field.
            OnSelectedTabItemChanged();
            OnPropertyChanged(nameof(SelectedTabItem));
        }
    }

    private FolderSortOptionItem _selectedFolderSortOption;
    public FolderSortOptionItem SelectedFolderSortOption
    {
        get => _selectedFolderSortOption;
        set
        {
            if (Equals(_selectedFolderSortOption, value))
                return;

            _selectedFolderSortOption = value;
            OnPropertyChanged(nameof(SelectedFolderSortOption));
        }
    }

    /// <summary>
    /// The first entry also serves as the fallback when the persisted sort option matches none of
    /// these items.
    /// </summary>
    private List<FolderSortOptionItem> _folderSortOptions = [
        new FolderSortOptionItem()
        {
            Name = Renroza.Core.Localization.Common.SortOption_Name_AZ,
            SortOption = FolderSortOption.Name_AZ
        },
        new FolderSortOptionItem()
        {
            Name = Renroza.Core.Localization.Common.SortOption_Newest,
            SortOption = FolderSortOption.CreatedAt_Newest
        },
        new FolderSortOptionItem()
        {
            Name = Renroza.Core.Localization.Common.SortOption_Oldest,
            SortOption = FolderSortOption.CreatedAt_Oldest
        },
    ];

    public List<FolderSortOptionItem> FolderSortOptions
    {
        get => _folderSortOptions;
        set
        {
            if (Equals(_folderSortOptions, value))
                return;

            _folderSortOptions = value;
            OnPropertyChanged(nameof(FolderSortOptions));
        }
    }

    private bool _showFolderActions = true;
    public bool ShowFolderActions
    {
        get => _showFolderActions;
        set
        {
            if (_showFolderActions == value) return;
            _showFolderActions = value;
            OnPropertyChanged(nameof(ShowFolderActions));
        }
    }

    /// <summary>
    /// Static, so the list is shared by every instance for the life of the process. Once a section
    /// is added here, OnNotificationsEvent ignores further unseen notifications for it, and nothing
    /// in this class removes entries.
    /// </summary>
    private static List<MyTabsPage> _notificationsSeen = [];
    public List<string> CopiedFiles;


    private ICommand _newTablatureCommand;
    /// <summary>
    /// Hides the base member of the same name with a property that raises change notification. The
    /// constructor binds it to the open-file service's create method.
    /// </summary>
    public new ICommand NewTablatureCommand
    {
        get => _newTablatureCommand;
        protected set
        {
            if (Equals(_newTablatureCommand, value)) return;
            _newTablatureCommand = value;
            OnPropertyChanged(nameof(NewTablatureCommand));
        }
    }

    private ICommand _addFolderCommand;
    public ICommand AddFolderCommand
    {
        get => _addFolderCommand;
        protected set
        {
            if (Equals(_addFolderCommand, value)) return;
            _addFolderCommand = value;
            OnPropertyChanged(nameof(AddFolderCommand));
        }
    }

    private ICommand _deleteFolderCommand;
    public ICommand DeleteFolderCommand
    {
        get => _deleteFolderCommand;
        set
        {
            if (Equals(_deleteFolderCommand, value)) return;
            _deleteFolderCommand = value;
            OnPropertyChanged(nameof(DeleteFolderCommand));
        }
    }

    private ICommand _duplicateFolderCommand;
    public ICommand DuplicateFolderCommand
    {
        get => _duplicateFolderCommand;
        set
        {
            if (Equals(_duplicateFolderCommand, value)) return;
            _duplicateFolderCommand = value;
            OnPropertyChanged(nameof(DuplicateFolderCommand));
        }
    }

    private ICommand _pinFolderCommand;
    public ICommand PinFolderCommand
    {
        get => _pinFolderCommand;
        set
        {
            if (Equals(_pinFolderCommand, value)) return;
            _pinFolderCommand = value;
            OnPropertyChanged(nameof(PinFolderCommand));
        }
    }

    public MyTabsViewModel()
    {
        
    }

    private readonly IOpenFileService _openFileService;
    private readonly SyncEngine _fileSync;
    private readonly NotificationBus _notificationBus;
    private readonly MyTabsPageFactory _pageFactory;
    private readonly ToastManager _toastManager;
    private readonly ApplicationSettings _appSettings;
    private readonly ILibraryUploadService _libraryUploadService;
    private readonly IDialogManager _dialogManager;
    public MyTabsViewModel(
        SyncEngine fileSync,
        IOpenFileService openFileService,
        NotificationBus notificationBus,
        IDialogManager dialogManager,
        MyTabsPageFactory pageFactory,
        ToastManager toastManager,
        ApplicationSettings appSettings,
        ILibraryUploadService libraryUploadService)
    {
        this._openFileService = openFileService;
        this._fileSync = fileSync;
        this._notificationBus = notificationBus;
        this._pageFactory = pageFactory;
        this._toastManager = toastManager;
        this._appSettings = appSettings;
        this._libraryUploadService = libraryUploadService;
        this._dialogManager = dialogManager;

        // The delete, duplicate and pin commands receive the FolderViewModel as their command
        // parameter. The called methods ignore any other parameter type.
        AddFolderCommand = new AsyncCommand(AddFolderAsync);
        NewTablatureCommand = new AsyncCommand(openFileService.CreateNewFileAsync);
        DeleteFolderCommand = new AsyncCommand(async (o) => await DeleteFolderAsync(o));
        DuplicateFolderCommand = new AsyncCommand(async (o) => await DuplicateFolderAsync(o));
        PinFolderCommand = new AsyncCommand(async (o) => await PinFolderAsync(o));

        // Dispose removes each of these four subscriptions. Without that, the services would keep
        // calling into a disposed view model.
        fileSync.FolderCreated += OnFolderCreated;
        fileSync.StateChanged += OnStateChanged;
        _notificationBus.Subscribe(OnNotificationsEvent, broadcastImmediately: true);
        libraryUploadService.UserPublishedTabsCountChanged += OnUserPublishedTabsCountChanged;

        // The saved option is restored first and the change handler is attached afterwards. For
        // example, a stored CreatedAt_Oldest selects the third item, while a value not in the list
        // selects the Name_AZ item.
        var persistedSortOption =
            appSettings.Get<FolderSortOption>(s => s.FolderSortOption);

        SelectedFolderSortOption =
            FolderSortOptions.FirstOrDefault(
                item => item.SortOption == persistedSortOption, FolderSortOptions[0]);

        AddValueChangedHandler(nameof(SelectedFolderSortOption), SelectedFolderSortOptionChanged);
    }

    public override void Dispose()
    {
        base.Dispose();
        // Content is owned by this view model. It is disposed here and whenever the selection
        // replaces it.
        Content?.Dispose();

        _fileSync.FolderCreated -= OnFolderCreated;
        _fileSync.StateChanged -= OnStateChanged;
        _notificationBus.Unsubscribe(OnNotificationsEvent);
        _libraryUploadService.UserPublishedTabsCountChanged -= OnUserPublishedTabsCountChanged;
    }

    public override async Task LoadPageAsync()
    {
        // Selecting the first section loads its page through OnSelectedTabItemChanged before the
        // folders and counts are fetched.
        SelectedTabItem = TabItems[0];
        await RefreshFoldersAndCountAsync();

        MyTabsTabItem pubTabsItem = TabItems.Single(t => t.Tab == MyTabsPage.PublishedTabs);
        // The published count comes from the upload service, not the sync engine, so
        // RefreshTabsCountAsync does not update it.
        pubTabsItem.Count = await _libraryUploadService.GetUserPublishedTabsCountAsync();
    }

    public override async Task ReactivateAsync()
    {
        await RefreshFoldersAndCountAsync();
    }

    /// <summary>
    /// Async void handler for sync state changes. Any exception is swallowed by the catch below, so
    /// a failed refresh leaves the previous lists showing.
    /// </summary>
    private async void OnStateChanged()
    {
        // Sync raises this on a background thread; the lists are rebuilt on the UI thread.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(OnStateChanged);
            return;
        }

        try
        {
            // The Id is captured before the refresh because the refresh replaces every
            // FolderViewModel instance.
            string? selectedFolderId = SelectedFolder?.Id;
            await RefreshFoldersAndCountAsync();

            // Re-runs the selection when a section is selected, or when the selected folder no
            // longer exists. A vanished folder falls back to personal tablatures because
            // SelectedTabItem is null in that case.
            if (SelectedTabItem != null ||
                !Folders.Any(f => f.Id == selectedFolderId))
            {
                // Renew the content if something other than a folder is selected
                MyTabsPage tab = SelectedTabItem?.Tab ?? MyTabsPage.PersonalTablatures;
                // Clearing first gets past the setter's equality check. For example, with Trash
                // already selected, assigning the same item again would return early and not
                // reload the page.
                SelectedTabItem = null;
                SelectedTabItem = TabItems.First(t => t.Tab == tab);
            }
            else
            {
                // Rebinding to the new instance with the same Id makes OnSelectedFolderChanged
                // reload that folder in the existing file explorer.
                SelectedFolder = Folders.FirstOrDefault(f => f.Id == selectedFolderId);
            }
        }
        catch { }
    }

    /// <summary>
    /// Counts are refreshed before the folder list, and the folder list is then replaced wholesale
    /// and sorted by the current option.
    /// </summary>
    public async Task RefreshFoldersAndCountAsync()
    {
        await RefreshTabsCountAsync();

        IEnumerable<FolderViewModel> folders = (await _fileSync.GetNonDeletedFoldersAsync()
            ).Select(f => new FolderViewModel(f, this));
        SetFolders(folders);
    }

    /// <summary>
    /// Persists the new choice and re-sorts the current folders. A null selection is ignored, so
    /// neither the setting nor the list changes.
    /// </summary>
    private void SelectedFolderSortOptionChanged()
    {
        if (SelectedFolderSortOption != null)
        {
            _appSettings?.Set(s => s.FolderSortOption, SelectedFolderSortOption.SortOption);
            SetFolders(Folders);
        }
    }

    /// <summary>
    /// Builds a new collection rather than reordering in place, so bindings see a Folders property
    /// change. SelectedFolderSortOption must be non-null when this runs.
    /// </summary>
    private void SetFolders(IEnumerable<FolderViewModel> folders)
    {
        IEnumerable<FolderViewModel> sortedFolders = SortOptionHelpers.Sort(SelectedFolderSortOption.SortOption, folders);
        Folders = new ObservableCollection<FolderViewModel>(sortedFolders);
    }

    private void OnUserPublishedTabsCountChanged(int count)
    {
        TabItems.Single(t => t.Tab == MyTabsPage.PublishedTabs).Count = count;
    }

    public async Task RefreshTabsCountAsync()
    {
        // Personal tablatures shows the non-deleted file count and Trash shows the deleted count,
        // both from one sync engine query.
        MyTabsTabItem tabItem = TabItems.First(t => t.Tab == MyTabsPage.PersonalTablatures);
        MyTabsTabItem trashItem = TabItems.First(t => t.Tab == MyTabsPage.Trash);
        TabsCount count = await _fileSync.GetTabsCountAsync();
        tabItem.Count = count.NonDeleted;
        trashItem.Count = count.Deleted;
    }

    /// <summary>
    /// Shows the selected folder in a file explorer. An explorer already in Content is reused;
    /// otherwise one is taken from the page factory, given this as parent and the old search text,
    /// and the old page is disposed. Async void, so failures are only reported.
    /// </summary>
    protected async virtual void OnSelectedFolderChanged()
    {
        if (SelectedFolder == null) return;
        // Clears the section so that no section and a folder are highlighted at the same time.
        SelectedTabItem = null;

        try
        {
            FileExplorerViewModel? fileExplorer;
            fileExplorer = Content as FileExplorerViewModel;
            if (fileExplorer == null)
            {
                string searchText = Content?.SearchText ?? "";
                fileExplorer = (FileExplorerViewModel)_pageFactory.GetPage(MyTabsPage.PersonalTablatures);
                fileExplorer.Parent = this;
                Content?.Dispose();
                Content = fileExplorer;
                Content?.InitializeSearchText(searchText);
            }

            await fileExplorer.SetFolderAsync(SelectedFolder);
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

    protected async virtual void OnSelectedTabItemChanged()
    {
        if (SelectedTabItem == null) return;
        // Setting the folder to null returns early in OnSelectedFolderChanged, so this only clears
        // the sidebar selection.
        SelectedFolder = null;

        try
        {
            // Visiting a section clears its badge and marks it seen for the whole process, which
            // stops later unseen notifications from re-adding to it.
            SelectedTabItem.ClearNotifications();
            Renroza.Core.GenericHelpers.AddUnique(_notificationsSeen, SelectedTabItem.Tab);

            // Switching from a folder to personal tablatures keeps the existing explorer. Any
            // other section, or a non-explorer page, gets a fresh page from the factory.
            // InitializeAsync then runs in both cases.
            if (SelectedTabItem.Tab != MyTabsPage.PersonalTablatures ||
                Content is not FileExplorerViewModel)
            {
                string searchText = Content?.SearchText ?? "";
                Content?.Dispose();
                Content = _pageFactory.GetPage(SelectedTabItem.Tab);
                Content?.InitializeSearchText(searchText);
            }

            // The factory can return null for a section. In that case the content area stays
            // empty.
            if (Content == null) return;

            Content.Parent = this;
            await Content.InitializeAsync();
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

    private void OnNotificationsEvent(object? sender, NotificationsEventArgs args)
    {
        // Only the five tablature submission events affect this page, and all of them go to the
        // published tabs badge. Every other notification type falls through the switch unhandled.
        switch (args.Type)
        {
            case Renroza.Core.ENotificationType.User_TablatureSubmitted:
            case Renroza.Core.ENotificationType.User_TablatureUpdated:
            case Renroza.Core.ENotificationType.User_TablatureSubmissionAccepted:
            case Renroza.Core.ENotificationType.User_TablatureSubmissionRejected:
            case Renroza.Core.ENotificationType.User_TablatureDeleted:

                MyTabsTabItem? item = TabItems.First(i => i.Tab == MyTabsPage.PublishedTabs);
                // Unseen notifications increment the badge unless the section was already visited;
                // seen ones are removed from it regardless.
                if (args.Unseen)
                {
                    if (_notificationsSeen.Contains(MyTabsPage.PublishedTabs)) return;
                    item?.AddNotifications(args.Notifications);
                }
                else
                {
                    item?.RemoveNotifications(args.Notifications);
                }
                break;
        }
    }

    private async Task AddFolderAsync()
    {
        // The new folder is added and selected for renaming here,
        // so remove the handler and re-add it
        _fileSync.FolderCreated -= OnFolderCreated;
        // Without the unsubscribe, OnFolderCreated would add this same folder a second time, on
        // top of the AddToView call below.
        var folder = await _fileSync.CreateFolderAsync(null);
        _fileSync.FolderCreated += OnFolderCreated;

        // A null result is a failed creation; it raises an automatic error toast and selects
        // nothing.
        if (folder == null)
        {
            _toastManager.AutomaticReport();
            return;
        }

        FolderViewModel folderViewModel = new FolderViewModel(folder, this);
        AddToView(folderViewModel);

        // Selecting the new folder opens it in the explorer, and then it is put straight into
        // rename mode.
        SelectedFolder = folderViewModel;
        SelectedFolder.RenameCommand.Execute(null);
    }

    private void OnFolderCreated(ClientUserFolder folder)
    {
        FolderViewModel folderViewModel = new FolderViewModel(folder, this);
        AddToView(folderViewModel);
    }

    /// <summary>
    /// Inserts before the first unpinned folder, which keeps new folders just after the pinned
    /// block. For example, with [pinned, pinned, unpinned] the index is 2. An empty list, or one
    /// where every folder is pinned, appends to the end.
    /// </summary>
    private void AddToView(FolderViewModel folder)
    {
        int index = -1;
        for (int i = 0; i < Folders.Count; i++)
        {
            if (!Folders[i].IsPinned)
            {
                index = i;
                break;
            }
        }
        
        if (index == -1) Folders.Add(folder);
        else Folders.Insert(index, folder);
    }

    /// <summary>
    /// Performs the rename through the sync engine and returns whether it succeeded. On success it
    /// updates the folder name shown by the current page's items, and by the explorer header when
    /// that folder is open. Exceptions are reported to the user and return false.
    /// </summary>
    public async Task<bool> CanRenameFolderAsync(string folderId, string newName)
    {
        try
        {
            bool isRenamed = await _fileSync.RenameFolderAsync(folderId, newName);

            if (!isRenamed)
            {
                _toastManager.Error(
                    Renroza.Localization.MyTabs.FileExplorer_Error_Rename, 6, 450);

                // Flipping Refocus only raises a change on it. The explorer uses that toggle as a
                // signal rather than reading its value.
                if (Content is FileExplorerViewModel fileExplorer)
                    fileExplorer.Refocus =! fileExplorer.Refocus;
                return false;
            }

            if (Content is FileExplorerViewModel explorer)
            {
                if (explorer.CurrentFolder != null &&
                    explorer.CurrentFolder.Id == folderId)
                {
                    explorer.CurrentFolderName = newName;
                }

                foreach (LocalFileViewModel file in explorer.Items)
                {
                    if (file.FolderId == folderId) file.FolderName = newName;
                }

                explorer.Refocus = !explorer.Refocus;
            }
            else if (Content is TrashViewModel trash)
            {
                foreach (DeletedItemViewModel file in trash.Items)
                {
                    if (file.FolderId == folderId) file.FolderName = newName;
                }
            }

            return true;
        }
        catch (Exception e)
        {
            e.NotifyAndReport();
            return false;
        }
    }

    public async Task DeleteFolderAsync(object? parameter)
    {
        FolderViewModel? folder = parameter as FolderViewModel;
        if (folder == null) return;

        // An empty folder is deleted without asking and with deleteFiles left false. A folder
        // holding tablatures asks for confirmation, and the checkbox in that dialog decides
        // whether its files are deleted too.
        bool deleteFiles = false;
        if (folder.TablaturesCount > 0)
        {
            string title = string.Format(Renroza.Localization.MyTabs.Dialog_DeleteFolder_Title, folder.Name);
            MessageViewModel content = new MessageViewModel(
                Renroza.Localization.MyTabs.Dialog_DeleteFolder, title, 550)
            {
                HasOption = true,
                OptionText = Renroza.Localization.MyTabs.Dialog_DeleteFolder_DeleteFilesAlso,
            };
            
            DialogViewModel dialog = new DialogViewModel()
            {
                Content = content,
                UseRedStyle = true,
                OkButtonText = Renroza.Core.Localization.Common.Delete,
            };

            // Cancelling the dialog leaves everything unchanged.
            if (!await _dialogManager.ShowAsync(dialog)) return;
            deleteFiles = content.IsChecked;
        }

        List<string> ids =
        [
            folder.Id
        ];

        await DeleteFoldersAsync(ids, deleteFiles);
    }

    /// <summary>
    /// Deletes through the sync engine and then patches the UI without a full reload. If the
    /// selected folder is among those deleted, the view moves to personal tablatures. Otherwise the
    /// page on screen is updated when no folder is selected.
    /// </summary>
    private async Task DeleteFoldersAsync(List<string> folderIds, bool deleteFiles)
    {
        if (folderIds.Count == 0)
            return;

        bool result = await _fileSync.DeleteFoldersAsync(folderIds, deleteFiles);

        if (!result)
        {
            _toastManager.AutomaticReport();
            return;
        }

        _toastManager.Success(Renroza.Localization.MyTabs.Notifications_Success_FolderDeleted, 3);

        // Only deleting files changes the personal and trash counts.
        if (deleteFiles)  await RefreshTabsCountAsync();

        if (SelectedFolder != null)
        {
            if (folderIds.Contains(SelectedFolder.Id))
            {
                SelectedTabItem = TabItems.First(i => i.Tab == MyTabsPage.PersonalTablatures);
            }
        }
        else if (Content is FileExplorerViewModel fileExplorer)
        {
            // Walks backwards so RemoveAt does not shift items that have not been visited yet.
            // Kept files get an empty folder name, which shows them as having no folder.
            for (int i = fileExplorer.Items.Count - 1; i >= 0; i--)
            {
                LocalFileViewModel file = fileExplorer.Items[i];

                if (string.IsNullOrEmpty(file.FolderId))
                    continue;

                if (!folderIds.Contains(file.FolderId))
                    continue;

                if (deleteFiles) fileExplorer.Items.RemoveAt(i);
                else file.FolderName = ""; // Move to "files"
            }

            if (deleteFiles) 
                fileExplorer.ResetSelection();
        }
        else if (Content is TrashViewModel trash)
        {
            // Deleted files appear in the trash as new entries, so the trash page is reloaded
            // rather than patched.
            if (deleteFiles) await trash.InitializeAsync();
            else
            {
                foreach (DeletedItemViewModel file in trash.Items)
                {
                    if (string.IsNullOrEmpty(file.FolderId))
                        continue;

                    if (!folderIds.Contains(file.FolderId))
                        continue;

                    file.FolderName = "";
                }
            }
        }

        // Sidebar
        for (int i = Folders.Count - 1; i >= 0; i--)
        {
            if (folderIds.Contains(Folders[i].Id))
                Folders.RemoveAt(i);
        }
    }

    public async Task DuplicateFolderAsync(object? parameter)
    {
        FolderViewModel? folder = parameter as FolderViewModel;
        if (folder != null)
        {
            var ids = new List<string> { folder.Id };
            await DuplicateFoldersAsync(ids);
        }
    }

    /// <summary>
    /// Duplicates through the sync engine, where a null result means failure and an empty one means
    /// nothing to add. Each copy's file count is added to the personal tablatures badge.
    /// </summary>
    private async Task DuplicateFoldersAsync(List<string> ids)
    {
        if (ids.Count == 0)
            return;

        List<ClientUserFolder>? duplicatedFolders = await _fileSync.DuplicateFoldersAsync(ids);
        if (duplicatedFolders == null)
        {
            _toastManager.AutomaticReport();
            return;
        }

        if (duplicatedFolders.Count == 0)
            return;

        MyTabsTabItem item = TabItems.First(t => t.Tab == MyTabsPage.PersonalTablatures);
        int index = 0;

        // A single source folder gets its copies placed right after it. For example, a source at
        // index 2 gives copies at 3, 4 and so on. Several sources, or a source not found, insert
        // the copies at the top.
        if (ids.Count == 1) // Only one folder
        {
            string id = ids[0];
            for (int i = 0; i < Folders.Count; i++)
            {
                if (Folders[i].Id == id)
                {
                    index = i + 1;
                    break; 
                }
            }
        }

        foreach (ClientUserFolder folder in duplicatedFolders)
        {
            item.Count += folder.FileCount;
            FolderViewModel folderVm = new FolderViewModel(folder, this);
            Folders.Insert(index, folderVm);
            index++;
        }

        // The list of every tablature shows the copied files at once.
        if (SelectedFolder == null && Content is FileExplorerViewModel fileExplorer)
            await fileExplorer.ReactivateAsync();
    }

    /// <summary>
    /// Asks the sync engine for the opposite of the current pin state. The local flag is toggled
    /// and the list re-sorted only on success, and a failure returns silently.
    /// </summary>
    private async Task PinFolderAsync(object? parameter)
    {
        FolderViewModel? folder = parameter as FolderViewModel;
        if (folder == null)
            return;

        bool result = await _fileSync.PinFolderAsync(folder.Id, !folder.IsPinned);
        if (!result)
            return;

        folder.ToggleIsPinned();
        SetFolders(Folders);
    }


    /// <summary>
    /// Only explorer files that are not being renamed can be dragged.
    /// </summary>
    public bool CanStartDragDropOperation(IDragDropSource source)
    {
        LocalFileViewModel? file = source as LocalFileViewModel;
        return file != null && !file.IsRenaming;
    }

    /// <summary>
    /// Decides how many items the drag ghost shows. With no selection, or when dragging a file
    /// outside the selection, the selection is reset and the dragged file is highlighted and
    /// counted as 1. Dragging a selected file carries the whole selection, so three selected files
    /// show 3.
    /// </summary>
    public void OnDragDropOperationStarted(IDragDropSource source)
    {
        if (Content is FileExplorerViewModel fileExplorer)
        {
            int count = fileExplorer.SelectedItems.Count;

            // Dragging from outside selection
            if (count == 0)
            {
                count = 1;
                if (source is LocalFileViewModel file)
                    file.Highlight = true;
            }
            // Dragging from inside selection
            else
            {
                if (source is LocalFileViewModel file && 
                    !fileExplorer.SelectedItems.Contains(file))
                {
                    fileExplorer.ResetSelection();
                    count = 1;
                    file.Highlight = true;
                }
            }

            GhostItem.Show(count);
        }
    }

    /// <summary>
    /// Clears the highlight that OnDragDropOperationStarted may have set.
    /// </summary>
    public void OnDragDropOperationEnded(IDragDropSource source)
    {
        if (source is LocalFileViewModel file)
            file.Highlight = false;
    }

    /// <summary>
    /// Drops are handled only when the file explorer is the content. Dropping on the trash section
    /// deletes either the dragged file or the whole selection; any other target is passed to the
    /// explorer.
    /// </summary>
    public void TryDrop(IDragDropSource source, IDragDropTarget target)
    {
        if (Content is FileExplorerViewModel fileExplorer)
        {
            // On Trash tab
            if (target is MyTabsTabItem item && item.Tab == MyTabsPage.Trash)
            {
                if (fileExplorer.SelectedItems.Count == 0)
                     fileExplorer.DeleteFileCommand.Execute(source);
                else fileExplorer.DeleteSelectedFilesCommand.Execute(null);
                return;
            }

            // On Folder
            fileExplorer.DropAsync(source, target);
        }
    }
}

/*
 * Dialog content for choosing one tablature file. The SyncEngine constructor restores the sort
 * option and registers change handlers. InitializeAsync loads folders and reselects the folder
 * used last. Each folder change, debounced search edit or search reset reloads files from
 * SyncEngine. SetFiles then sorts them and chooses the empty-state message. Clicking or selecting
 * a file stores it in SelectedFile and raises RequestClose. The last folder id and the sort option
 * are static, so they carry over to the next picker instance.
 */
using Renroza.Core.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class FilePickerViewModel : BaseViewModel, IDialogContent, IClickableItemHost, ISelectableItemHost
{
    /// <summary>
    /// This is static so a newly opened picker returns to the folder used last. An empty id matches
    /// the default folder, whose Id is empty.
    /// </summary>
    private static string _selectedFolderId = "";
    /// <summary>
    /// This is static and null until the first SyncEngine-constructed instance copies the saved
    /// setting into it. After that, SelectedSortOptionChanged keeps it current.
    /// </summary>
    private static MyTabsSortOption? _fileSortOption = null;
    private FolderSortOption _folderSortOption;
    private readonly SyncEngine _fileSync;
    /// <summary>
    /// Every file row shares this DummyFileActions host, since the picker only selects files.
    /// </summary>
    private readonly IFileActions _dummyFileHost = new DummyFileActions();

    public bool IsSingleFolderView
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Together with IsSingleFolderView, this decides the selectOrphan flag passed to
    /// GetNonDeletedFilesAsync.
    /// </summary>
    public bool ShowOnlyOrphanTabs
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public List<FolderViewModel>? Folders
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public List<LocalFileViewModel>? Files
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public LocalFileViewModel? SelectedFile
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// OnSelectedFolderChanged runs before PropertyChanged is raised, so the refresh starts as soon
    /// as the value is stored.
    /// </summary>
    public FolderViewModel? SelectedFolder
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnSelectedFolderChanged();
            OnPropertyChanged();
        }
    }

    public NoContentViewModel NoContent
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = new();

    public MyTabsSortOptionItem? SelectedSortOption
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public List<MyTabsSortOptionItem> SortOptions
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = new List<MyTabsSortOptionItem>
    {
        new() { Name = Common.SortOption_LastActivity, SortOption = MyTabsSortOption.LastActivity },
        new() { Name = Common.SortOption_Name, SortOption = MyTabsSortOption.Name_AZ },
        new() { Name = Common.SortOption_Scale, SortOption = MyTabsSortOption.Scale_AZ },
        new() { Name = Common.SortOption_Folder_AZ, SortOption = MyTabsSortOption.Folder_AZ },
        new() { Name = Common.SortOption_Folder_ZA, SortOption = MyTabsSortOption.Folder_ZA },
    };

    public string SearchText
    {
        get => field;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = string.Empty;

    public bool IsSearchContext
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool RequestClose
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ResetSearchCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public FilePickerViewModel()
    {

    }

    /// <summary>
    /// The handlers are registered last, so the SelectedSortOption assignment above does not
    /// trigger a re-sort of files that do not exist yet.
    /// </summary>
    public FilePickerViewModel(SyncEngine fileSync, ApplicationSettings appSettings)
    {
        _fileSync = fileSync;
        ResetSearchCommand = new AsyncCommand(ResetSearchAsync);

        _folderSortOption = appSettings.Get(s => s.FolderSortOption);
        // ??= reads the setting only while the static field is still null. Later instances reuse
        // the option chosen in an earlier picker.
        _fileSortOption ??= appSettings.Get(s => s.PersonalFileSortOption);
        // Falls back to the first entry, last activity, when the stored option is not among
        // SortOptions.
        SelectedSortOption = SortOptions.FirstOrDefault(s => s.SortOption == _fileSortOption.Value, SortOptions[0]);

        ShowOnlyOrphanTabs = false;

        // Bindings
        AddValueChangedHandler(nameof(SelectedSortOption), SelectedSortOptionChanged);
        AddValueChangedHandler(nameof(SearchText), SearchTextChanged);
    }

    public async Task InitializeAsync()
    {
        // Load folders
        Folders = await _fileSync.GetFolderViewModels(_folderSortOption, true);
        // Folders[0] is evaluated before the search, so the loaded list must hold at least one
        // folder. Setting SelectedFolder starts the file refresh.
        SelectedFolder = Folders.FirstOrDefault(f => f.Id == _selectedFolderId, Folders[0]);
    }

    /// <summary>
    /// This is async void, so callers cannot await it. The remembered folder id is updated only
    /// after the refresh for that folder finishes.
    /// </summary>
    protected virtual async void OnSelectedFolderChanged()
    {
        if (SelectedFolder != null)
        {
            // A folder with an empty Id is the default folder, which lists files across folders.
            // Any other folder switches to single-folder view.
            IsSingleFolderView = !SelectedFolder.IsDefaultFolder();
            await RefreshFilesAsync();
            _selectedFolderId = SelectedFolder.Id;
        }
    }

    // Delayed search with cancellation
    private void SearchTextChanged()
    {
        // Debounce: typing "a" then "b" cancels the first token. Only the query started by "b"
        // runs, 500 ms after that keystroke.
        _searchCts?.Cancel();
        _searchCts = new CancellationTokenSource();
        // The task is not awaited, so SearchTextChanged returns at once.
        QueueSearchAsync(_searchCts.Token);
    }

    private async Task QueueSearchAsync(CancellationToken token)
    {
        // The token is not passed to Task.Delay, so a cancelled wait still takes the full 500 ms
        // and is checked only afterward.
        await Task.Delay(500);
        if (token.IsCancellationRequested)
            return;

        await RefreshFilesAsync();
    }

    // Refresh
    private async Task ResetSearchAsync()
    {
        if (!string.IsNullOrEmpty(SearchText))
        {
            // This stops the empty-text change from queueing a delayed search, because the refresh
            // below runs immediately instead.
            SkipNextValueChanged(nameof(SearchText));
            SearchText = string.Empty;
        }

        await RefreshFilesAsync();
    }
    private CancellationTokenSource? _searchCts;

    private async Task RefreshFilesAsync()
    {
        try
        {
            // This is set before the query so that SetNoContent can later choose the
            // no-search-results message.
            IsSearchContext = !string.IsNullOrEmpty(SearchText);
            var folder = SelectedFolder.Id;
            // For example, in the default folder with ShowOnlyOrphanTabs false this is false. In
            // any other folder it is true.
            bool selectOrphan = IsSingleFolderView || ShowOnlyOrphanTabs;

            var filesResults = await _fileSync.GetNonDeletedFilesAsync(SearchText, selectOrphan, folder);
            // Each result's own FolderName is passed, so mixed-folder listings can label every
            // row.
            var files = filesResults.Select(f => MakeFileViewModel(f, f.FolderName)).ToList();

            // Files
            SetFiles(files);
        }
        catch (Exception ex)
        {
            // On failure the exception is reported and Files and NoContent keep their previous
            // values.
            ex.Report();
        }
    }

    private LocalFileViewModel MakeFileViewModel(ClientUserFile fileMetadata, string? folderName)
    {
        // Folder names are hidden inside a single folder, where every row belongs to the same
        // folder.
        bool showFolderName = !IsSingleFolderView;
        return new LocalFileViewModel(fileMetadata, folderName, _dummyFileHost, this, this, showFolderName);
    }

    protected void SelectedSortOptionChanged()
    {
        if (SelectedSortOption != null)
        {
            // Stores the choice in the static field for the next picker. It then re-sorts the
            // current Files without querying again.
            _fileSortOption = SelectedSortOption.SortOption;
            SetFiles(Files);
        }
    }

    protected void SetFiles(IEnumerable<LocalFileViewModel>? files)
    {
        // Requires a selected sort option. The result is a new list, so Files raises
        // PropertyChanged each time.
        Files = SortOptionHelpers.Sort(SelectedSortOption.SortOption, files).ToList();
        SetNoContent();
    }

    private void SetNoContent()
    {
        // Message priority: search results first, then empty folder, then the personal-tabs
        // message for the default folder.
        bool empty = Files.Count == 0;
        NoContent.IsVisible = empty;
        if (empty)
        {
            if (IsSearchContext)
            {
                NoContent.NoSearchResults_MyTabs();
                return;
            }

            if (IsSingleFolderView)
            {
                NoContent.EmptyFolder();
                return;
            }

            NoContent.PersonalTabs();
        }
    }

    /// <summary>
    /// A click picks the file and asks the dialog to close in one step. OnItemSelectedChanged below
    /// does the same.
    /// </summary>
    public void OnItemClicked(IClickableItem item, bool shiftPressed, bool metaPressed)
    {
        if (item is LocalFileViewModel lfvm)
        {
            // Same behavior when clicking or selecting
            SelectedFile = lfvm;
            RequestClose = true;
        }
    }

    public void OnItemSelectedChanged(ISelectableItem item, bool shiftPressed, bool metaPressed)
    {
        if (item is LocalFileViewModel lfvm)
        {
            SelectedFile = lfvm;
            RequestClose = true;
        }
    }
}

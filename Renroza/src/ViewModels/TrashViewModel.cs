/*
 * Shows the deleted files the sync engine returns for the current search text, and lets the user
 * sort, select, restore or permanently delete them while keeping the empty state and trash tab
 * counter in step. Loading goes through SetFiles, which sorts by SelectedSortOption into a new
 * Items collection and resets selection, so a sort option must already be chosen. Selection lives
 * in each item's IsSelected flag and in SelectedItems; SetGlobalSelection derives the tri-state
 * SelectAllItems from them, with _selectionLock preventing a feedback bulk select. Restore and
 * delete change the local list only after the sync engine succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using ReactiveUI;

namespace Renroza.ViewModels;

public class TrashViewModel : MyTabsPageViewModel, IDeletedItemHost, IClickableItemHost, ISelectableItemHost
{
    /// <summary>
    /// While above zero, changes to SelectAllItems come from SetGlobalSelection and must not be
    /// treated as a user toggle of the header checkbox.
    /// </summary>
    private int _selectionLock;
    private readonly SyncEngine _fileSync;
    private readonly ApplicationSettings _appSettings;
    
    // Toast & Dialog
    private readonly ToastManager _toastManager;
    private readonly IDialogManager _dialogManager;
    
    #region Binding Properties
    
    /// <summary>
    /// Replaced as a whole by SetFiles, but restore and delete remove entries from it in place.
    /// </summary>
    private ObservableCollection<DeletedItemViewModel> _items = new ObservableCollection<DeletedItemViewModel>();
    public ObservableCollection<DeletedItemViewModel> Items
    {
        get => _items;
        set
        {
            if (Equals(_items, value)) return;
            _items = value;
            OnPropertyChanged(nameof(Items));
        }
    }
    
    /// <summary>
    /// Mirrors the items whose IsSelected flag is true; its first element is the anchor for shift
    /// or meta range selection.
    /// </summary>
    private ObservableCollection<DeletedItemViewModel> _selectedItems = new ObservableCollection<DeletedItemViewModel>();
    public ObservableCollection<DeletedItemViewModel> SelectedItems
    {
        get => _selectedItems;
        set
        {
            if (Equals(_selectedItems, value)) return;
            _selectedItems = value;
            OnPropertyChanged(nameof(SelectedItems));
        }
    }
    
    private MyTabsSortOptionItem? _selectedSortOption;
    public MyTabsSortOptionItem? SelectedSortOption
    {
        get => _selectedSortOption;
        set
        {
            if (Equals(_selectedSortOption, value)) return;
            _selectedSortOption = value;
            OnPropertyChanged(nameof(SelectedSortOption));
        }
    }
    
    /// <summary>
    /// The first entry, DeletedAt, is the fallback when the saved option matches none of these.
    /// </summary>
    private List<MyTabsSortOptionItem> _sortOptions = new List<MyTabsSortOptionItem>()
    {
        new() {
            Name = Common.SortOption_DeletedAt, 
            SortOption = MyTabsSortOption.DeletedAt
        },
        new() {
            Name = Common.SortOption_Folder_AZ, 
            SortOption = MyTabsSortOption.Folder_AZ
        },
        new() {
            Name = Common.SortOption_Folder_ZA, 
            SortOption = MyTabsSortOption.Folder_ZA
        },
        new() {
            Name = Common.SortOption_Name_AZ, 
            SortOption = MyTabsSortOption.Name_AZ
        },
        new() {
            Name = Common.SortOption_Name_ZA, 
            SortOption = MyTabsSortOption.Name_ZA
        },
    };
    public List<MyTabsSortOptionItem> SortOptions
    {
        get => _sortOptions;
        set
        {
            if (Equals(_sortOptions, value)) return;
            _sortOptions = value;
            OnPropertyChanged(nameof(SortOptions));
        }
    }
    
    /// <summary>
    /// Tri-state: false when nothing is selected, true when every item is, null when only some are.
    /// </summary>
    private bool? _selectAllItems = false;
    public bool? SelectAllItems
    {
        get => _selectAllItems;
        set
        {
            if (Equals(_selectAllItems, value)) return;
            _selectAllItems = value;
            // Runs before the change notification, so a bulk select or clear is already applied
            // when the view learns the new value.
            OnSelectAllItemsChanged();
            OnPropertyChanged(nameof(SelectAllItems));
        }
    }
    
    #endregion
    
    #region Commands

    private ICommand _restoreItemCommand;
    public ICommand RestoreItemCommand
    {
        get => _restoreItemCommand;
        set
        {
            if (Equals(_restoreItemCommand, value)) return;
            _restoreItemCommand = value;
            OnPropertyChanged(nameof(RestoreItemCommand));
        }
    }
    
    private ICommand _restoreSelectedItemsCommand;
    public ICommand RestoreSelectedItemsCommand
    {
        get => _restoreSelectedItemsCommand;
        set
        {
            if (Equals(_restoreSelectedItemsCommand, value)) return;
            _restoreSelectedItemsCommand = value;
            OnPropertyChanged(nameof(RestoreSelectedItemsCommand));
        }
    }
    
    private ICommand _restoreAllCommand;
    public ICommand RestoreAllCommand
    {
        get => _restoreAllCommand;
        protected set
        {
            if (Equals(_restoreAllCommand, value)) return;
            _restoreAllCommand = value;
            OnPropertyChanged(nameof(RestoreAllCommand));
        }
    }
    
    private ICommand _deleteItemCommand;
    public ICommand DeleteItemCommand
    {
        get => _deleteItemCommand;
        set
        {
            if (Equals(_deleteItemCommand, value)) return;
            _deleteItemCommand = value;
            OnPropertyChanged(nameof(DeleteItemCommand));
        }
    }
    
    private ICommand _deleteSelectedItemsCommand;
    public ICommand DeleteSelectedItemsCommand
    {
        get => _deleteSelectedItemsCommand;
        set
        {
            if (Equals(_deleteSelectedItemsCommand, value)) return;
            _deleteSelectedItemsCommand = value;
            OnPropertyChanged(nameof(DeleteSelectedItemsCommand));
        }
    }
    
    private ICommand _deleteAllCommand;
    public ICommand DeleteAllCommand
    {
        get => _deleteAllCommand;
        protected set
        {
            if (Equals(_deleteAllCommand, value)) return;
            _deleteAllCommand = value;
            OnPropertyChanged(nameof(DeleteAllCommand));
        }
    }

    private ICommand _selectAllCommand;
    public ICommand SelectAllCommand
    {
        get => _selectAllCommand;
        set
        {
            if (Equals(_selectAllCommand, value)) return;
            _selectAllCommand = value;
            OnPropertyChanged(nameof(SelectAllCommand));
        }
    }
    
    private ICommand _resetSelectionCommand;
    public ICommand ResetSelectionCommand
    {
        get => _resetSelectionCommand;
        set
        {
            if (Equals(_resetSelectionCommand, value)) return;
            _resetSelectionCommand = value;
            OnPropertyChanged(nameof(ResetSelectionCommand));
        }
    }

    #endregion

    #region Constructors
    
    /// <summary>
    /// Wires only the selection commands; services stay null, so the other commands exist only
    /// after the full constructor runs.
    /// </summary>
    public TrashViewModel()
    {
        SelectAllCommand = new RelayCommand(SelectAll);
        ResetSelectionCommand = new RelayCommand(ResetSelection);
    }
    
    public TrashViewModel(SyncEngine fileSync, ApplicationSettings appSettings, ToastManager toastManager, IDialogManager dialogManager) : this()
    {
        _fileSync = fileSync;
        _appSettings = appSettings;
        _toastManager = toastManager;
        _dialogManager = dialogManager;
        
        DeleteItemCommand = new AsyncCommand(DeleteItemAsync);
        RestoreItemCommand = new AsyncCommand(RestoreItemAsync);
        RestoreAllCommand = new AsyncCommand(RestoreAllAsync);
        DeleteAllCommand = new AsyncCommand(DeleteAllAsync);
        RestoreSelectedItemsCommand = new AsyncCommand(RestoreSelectedItemsAsync);
        DeleteSelectedItemsCommand = new AsyncCommand(DeleteSelectedItemsAsync);
        
        var sortOption = _appSettings.Get(s => s.TrashSortOption);

        // Falls back to the first option when no entry matches the stored value.
        SelectedSortOption = SortOptions.FirstOrDefault(item => item.SortOption == sortOption, SortOptions[0]);
        
        // WhenAnyValue emits the current value on subscription; Skip(1) drops it so construction
        // neither rewrites the setting nor re-sorts an empty list. The subscription is kept in
        // _disposables for later disposal.
        var subscription = this.WhenAnyValue(x => x.SelectedSortOption).Skip(1).Subscribe(SelectedSortOptionChanged);
        _disposables.Add(subscription);
    }
    
    #endregion
    
    #region Search Service
    
    /// <summary>
    /// Reloads from the sync engine and replaces the whole list, which also clears the selection;
    /// searching reuses this path with the current SearchText.
    /// </summary>
    public override async Task InitializeAsync()
    {
        // Get deleted files matching the search text
        var result = await _fileSync.GetDeletedFilesAsync(SearchText);
        var viewModels = result.Select(f => new DeletedItemViewModel(f, this)).ToList<DeletedItemViewModel>();
        SetFiles(viewModels);
    }
    
    protected override async Task InternalSearchAsync()
    {
        await InitializeAsync();
    }
    
    #endregion
    
    #region Sort
    
    /// <summary>
    /// The emitted value is not used; the current property is read instead and a null option is
    /// ignored. Saving is skipped when settings are absent, but the current list is always
    /// re-sorted.
    /// </summary>
    protected void SelectedSortOptionChanged(MyTabsSortOptionItem value)
    {
        if (SelectedSortOption == null)
        {
            return;
        }
        
        _appSettings?.Set(s => s.TrashSortOption, SelectedSortOption.SortOption);
        SetFiles(Items);
    }
    
    /// <summary>
    /// Sorts into a fresh collection, so bindings receive a new Items instance; SelectedSortOption
    /// must be non-null and one of the five handled options, otherwise this throws. DeletedAt sorts
    /// newest first. Passing Items itself works because the old collection is fully read before it
    /// is replaced.
    /// </summary>
    protected void SetFiles(IEnumerable<DeletedItemViewModel> items)
    {
        IOrderedEnumerable<DeletedItemViewModel> sortedList = SelectedSortOption.SortOption switch
        {
            MyTabsSortOption.Name_AZ => items.OrderBy(f => f.Name),
            MyTabsSortOption.Name_ZA => items.OrderByDescending(f => f.Name),
            MyTabsSortOption.Folder_AZ => items.OrderBy(f => f.FolderName),
            MyTabsSortOption.Folder_ZA => items.OrderByDescending(f => f.FolderName),
            MyTabsSortOption.DeletedAt => items.OrderByDescending(f => f.DeletedAt),
            _ => throw new Exception($"{SelectedSortOption.SortOption} not implemented"),
        };

        Items = new ObservableCollection<DeletedItemViewModel>(sortedList);
        // The new items lose any selection flags and the header checkbox is recomputed before the
        // empty state is decided.
        ResetSelection();
        SetNoContent();
    }
    
    #endregion

    #region No Content State
    
    private void SetNoContent()
    {
        // Hidden whenever at least one item exists; otherwise the message depends on whether a
        // search is active.
        NoContent.IsVisible = Items.Count == 0;
        
        if (!NoContent.IsVisible)
        {
            return;
        }
        
        if (IsSearchContext)
        {
            NoContent.NoSearchResults_MyTabs();
        }
        else
        {
            NoContent.EmptyTrash();
        }
    }

    #endregion

    #region Selection
    
    /// <summary>
    /// Clicking a selected item deselects it. With shift or meta held and something already
    /// selected, the click selects the range from the first selected item; otherwise the item is
    /// added without clearing the others.
    /// </summary>
    public void OnItemClicked(IClickableItem clickable, bool shiftPressed, bool metaPressed)
    {
        if (clickable is not DeletedItemViewModel item)
        {
            return;
        }
        
        var ctrlOrMetaPressed = shiftPressed || metaPressed;
        if (item.IsSelected)
        {
            // Unselect
            UnselectItem(item);
        }
        else if (ctrlOrMetaPressed && SelectedItems.Count > 0)
        {
            // Select range
            SelectRange(item);
        }
        else
        {
            // Select item
            SelectItem(item);
        }
    }
    
    /// <summary>
    /// Called after the item's own IsSelected has changed, so the branches test the new value:
    /// false removes it, true with a modifier and an existing selection becomes a range, and true
    /// alone adds it.
    /// </summary>
    public void OnItemSelectedChanged(ISelectableItem selectable, bool shiftPressed, bool metaPressed)
    {
        if (selectable is not DeletedItemViewModel item)
        {
            return;
        }
        
        var ctrlOrMetaPressed = shiftPressed || metaPressed;
        if (!item.IsSelected)
        {
            // Unselect
            UnselectItem(item);
        }
        else if (ctrlOrMetaPressed && SelectedItems.Count > 0)
        {
            // Select range
            SelectRange(item);
        }
        else if (item.IsSelected)
        {
            // Select item
            SelectItem(item);
        }
    }
    
    /// <summary>
    /// Example: anchor at index 5 and a click at index 2 give start 2 and end 5; items 2 to 5 are
    /// flagged, all others cleared, and SelectedItems becomes the anchor followed by items 2, 3 and
    /// 4.
    /// </summary>
    private void SelectRange(ISelectableItem toItem)
    {
        var firstItem = SelectedItems[0];
        
        // Get indexes
        int first = Items.IndexOf(firstItem);
        int second = Items.IndexOf(toItem);
        
        // Find range
        int start = Math.Min(first, second);
        int end = Math.Max(first, second);
        
        SelectedItems.Clear();
        // The anchor is re-added first so it stays at position 0 and a later range starts from the
        // same item.
        SelectedItems.Add(firstItem);
        
        for (int i = 0; i < Items.Count; i++)
        {
            var item = Items[i];
            
            var selected = i >= start && i <= end;
            item.IsSelected = selected;
            
            // Skips the anchor's own index, which was already added.
            if (selected && i != first)
            {
                SelectedItems.Add(item);
            }
        }
        
        SetGlobalSelection();
    }
    
    /// <summary>
    /// Other selected items stay selected; the header checkbox is recomputed afterwards.
    /// </summary>
    public void SelectItem(DeletedItemViewModel item)
    {
        item.IsSelected = true;
        SelectedItems.AddUnique(item);
        SetGlobalSelection();
    }
    
    public void UnselectItem(DeletedItemViewModel item)
    {
        item.IsSelected = false;
        SelectedItems.Remove(item);
        SetGlobalSelection();
    }

    /// <summary>
    /// Only items not yet flagged are added, so earlier selections are not added twice as long as
    /// flags and list agree.
    /// </summary>
    private void SelectAll()
    {
        if (Items == null)
        {
            return;
        }
        
        foreach (var item in Items)
        {
            if (item.IsSelected == false)
            {
                item.IsSelected = true;
                SelectedItems.Add(item);
            }
        }
        
        SetGlobalSelection();
    }
    
    /// <summary>
    /// The list is cleared even when Items is null, but the header state is recomputed only when
    /// there are items to unflag.
    /// </summary>
    public void ResetSelection()
    {
        SelectedItems?.Clear();
        if (Items == null)
        {
            return;
        }
        
        foreach (var doc in Items)
        {
            doc.IsSelected = false;
        }
        
        SetGlobalSelection();
    }
    
    /// <summary>
    /// Examples with 8 items: 0 selected gives false, 3 gives null, 8 gives true. An empty page
    /// with no selection takes the first branch and gives false.
    /// </summary>
    private void SetGlobalSelection()
    {
        // Raised so the SelectAllItems setter below does not re-run OnSelectAllItemsChanged as if
        // the user had toggled it.
        _selectionLock++;
        
        if (SelectedItems.Count == 0)
        {
            // Everything is unselected
            SelectAllItems = false;
        }
        else if (SelectedItems.Count == Items.Count)
        {
            // Everything is selected
            SelectAllItems = true;
        }
        else
        {
            // Some items are selected
            SelectAllItems = null;
        }
        
        // Math.Max keeps the counter from going negative.
        _selectionLock = Math.Max(0, _selectionLock - 1);
    }
    
    /// <summary>
    /// Handles a user toggle of the header checkbox. A null from the user becomes false; that
    /// assignment re-enters the setter and this method, which then clears every selection.
    /// </summary>
    private void OnSelectAllItemsChanged()
    {
        if (_selectionLock > 0)
        {
            return;
        }
        
        if (SelectAllItems == null)
        {
            // Unselect all
            SelectAllItems = false;
            return;
        }
        
        // Rebuilt from scratch so the list matches the flags exactly: empty when clearing, every
        // item when selecting.
        SelectedItems.Clear();
        
        var select = SelectAllItems is true;
        foreach (var item in Items)
        {
            item.IsSelected = select;
        }
        
        if (select)
        {
            SelectedItems.AddRange(Items);
        }
    }

    #endregion

    #region Restore

    /// <summary>
    /// The parameter is not used. On failure an automatic report is raised and the list is left as
    /// it was. Items.Count is read before the list is cleared, so the toast counts what was
    /// restored.
    /// </summary>
    private async Task RestoreAllAsync(object parameter)
    {
        if (Items == null || Items.Count == 0)
        {
            return;
        }

        if (!await _fileSync.RestoreAllAsync())
        {
            _toastManager.AutomaticReport();
            return;
        }

        // Example: 3 items format the plural text with 3; a single item uses the singular text.
        var toastText = Items.Count > 1 ? string.Format(MyTabs.Notifications_Success_FileRestored_Plural, Items.Count) : MyTabs.Notifications_Success_FileRestored;
        _toastManager.Success(toastText);

        // The parent's folders and counts are refreshed first; SetFiles with an empty list then
        // resets selection and shows the empty-trash state.
        await Parent.RefreshFoldersAndCountAsync();
        
        // Clear local list
        SetFiles(new List<DeletedItemViewModel>());
    }
    
    /// <summary>
    /// Parameters that are not deleted-item view models are ignored.
    /// </summary>
    private async Task RestoreItemAsync(object parameter)
    {
        // Get item
        if (parameter is DeletedItemViewModel doc)
        {
            var ids = new List<string>(){ doc.Id };
            await RestoreAsync(ids);
        }
    }
    
    private async Task RestoreSelectedItemsAsync()
    {
        if (SelectedItems == null)
        {
            return;
        }
        
        var ids = SelectedItems.Select(item => item.Id).ToList();
        await RestoreAsync(ids);
    }
    
    /// <summary>
    /// Both the single-item and selected-items paths end here. Nothing local changes unless the
    /// sync engine reports success, and the remaining list keeps its order, so no re-sort is
    /// needed.
    /// </summary>
    private async Task RestoreAsync(List<string> fileIds)
    {
        if (fileIds == null || fileIds.Count == 0)
        {
            return;
        }

        if (!await _fileSync.RestoreAsync(fileIds))
        {
            _toastManager.AutomaticReport();
            return;
        }
        
        var toastText = fileIds.Count > 1 ? string.Format(MyTabs.Notifications_Success_FileRestored_Plural, fileIds.Count) : MyTabs.Notifications_Success_FileRestored;
        _toastManager.Success(toastText);
        
        await Parent.RefreshFoldersAndCountAsync();
        
        // Remove from local list
        for (int i = Items.Count - 1; i >= 0; i--)
        {
            // Walking backwards means RemoveAt only shifts entries already visited; removing index
            // 4 of 6 leaves indices 0 to 3 in place for the next steps.
            if (fileIds.Contains(Items[i].Id))
            {
                Items.RemoveAt(i);
            }
        }
        
        // Restored items may have been selected, so selection is cleared and the header and empty
        // state recomputed.
        ResetSelection();
        SetNoContent();
    }

    #endregion

    #region Delete

    /// <summary>
    /// Asks for confirmation, empties the trash through the sync engine, sets the Trash tab counter
    /// to zero and clears the list; no success toast is shown. Parent.TabItems must hold a Trash
    /// tab, since First throws when none matches.
    /// </summary>
    private async Task DeleteAllAsync()
    {
        if (Items == null || Items.Count == 0)
        {
            return;
        }

        var confirm = await _dialogManager.ConfirmDeleteAsync(
            MyTabs.Dialog_RecycleBin_DeleteAll_Title, 
            MyTabs.Dialog_RecycleBin_DeleteAll_Message
        );
        
        if (!confirm)
        {
            return;
        }
        
        // Delete definitively
        if (!await _fileSync.EmptyTrashAsync())
        {
            _toastManager.AutomaticReport();
            return;
        }
        
        // Update tab counter
        var tab = Parent.TabItems.First<MyTabsTabItem>(t => t.Tab == MyTabsPage.Trash);
        tab.Count = 0;
        
        // Clear local list
        SetFiles(new List<DeletedItemViewModel>());
    }
    
    /// <summary>
    /// The item stays highlighted through the confirm-and-delete step and is unhighlighted
    /// afterwards, whether the user confirmed, cancelled or the delete failed.
    /// </summary>
    private async Task DeleteItemAsync(object parameter)
    {
        if (parameter is DeletedItemViewModel item)
        {
            item.Highlight = true;
            await InternalDeleteAsync([item.Id]);
            item.Highlight = false;
        }
    }
    
    private async Task DeleteSelectedItemsAsync()
    {
        if (SelectedItems == null)
        {
            return;
        }
        
        var ids = SelectedItems.Select(i => i.Id).ToList();
        await InternalDeleteAsync(ids);
    }
    
    /// <summary>
    /// The dialog title includes the count when more than one id is passed; the message only
    /// switches to its plural text. Cancelling or a failed delete leaves the list, counter and
    /// selection unchanged.
    /// </summary>
    private async Task InternalDeleteAsync(List<string> ids)
    {
        if (ids == null || ids.Count == 0)
        {
            return;
        }
        
        // Confirm dialog
        var title = ids.Count > 1 ? string.Format(MyTabs.Dialog_RecycleBin_Delete_Title_Plural, ids.Count) : MyTabs.Dialog_RecycleBin_Delete_Title;
        var message = ids.Count > 1 ? MyTabs.Dialog_RecycleBin_Delete_Message_Plural : MyTabs.Dialog_RecycleBin_Delete_Message;
        
        var confirm = await _dialogManager.ConfirmDeleteAsync(title, message);
        if (!confirm)
        {
            return;
        }
        
        // Delete definitively
        if (!await _fileSync.DeleteDefinitivelyAsync(ids))
        {
            _toastManager.AutomaticReport();
            return;
        }
         
        var toastText = ids.Count > 1 ? MyTabs.Notifications_Success_DeleteDefinitively_Plural : MyTabs.Notifications_Success_DeleteDefinitively;
        _toastManager.Success(toastText);
        
        // Update tab counter
        var tab = Parent.TabItems.First<MyTabsTabItem>(t => t.Tab == MyTabsPage.Trash);
        // The counter drops by the number of ids requested, e.g. 10 with 3 deleted becomes 7;
        // every id counts as deleted once the sync engine reports success.
        tab.Count -= ids.Count;
        
        // Remove from local list
        for (int i = Items.Count - 1; i >= 0; i--)
        {
            // Same backward removal as in RestoreAsync, so indices not yet visited stay valid.
            if (ids.Contains(Items[i].Id))
            {
                Items.RemoveAt(i);
            }
        }
        
        // Selection is cleared and the empty state updated, as after a restore.
        ResetSelection();
        SetNoContent();
    }
    
    #endregion
}

/*
 * Keeps a tree of bundle items (the bundle root, sections, subsections and tablatures) in step
 * with the tablature editor, and changes that tree through commands, menus and drag and drop. Init
 * creates the commands, and InitializeBundle then builds the context menus from those commands,
 * attaches every item to this manager and selects the first tablature. When SelectedItem changes
 * to a tablature, the handler registered in InitializeBundle pushes it to the editor, so setting
 * SelectedItem is also how other methods switch the shown tablature. Each change to the tree ends
 * in MarkDirty. Courses cannot be edited here and can only be reset from a download.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Localization;
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.Audio;
using Renroza.Services.FileSync;
using DynamicData;
using Renroza.Views;
using Avalonia.Threading;

namespace Renroza.ViewModels;

/// <summary>
/// Works on the inherited Editor, FileInfo, Tablature and IsReadOnly state. It also uses the base
/// class's value-changed hooks to react to selection changes.
/// </summary>
public class EditorModule_BundleManager : TablatureEditorModule
{
    // == Fields ==
    private readonly IDialogManager _dialogManager;
    /// <summary>
    /// Opens existing files for the add-existing action and saves single tablatures for Save As.
    /// </summary>
    private readonly SyncEngine _fileSync;
    private readonly ApiClient _apiClient;
    /// <summary>
    /// Downloads the raw course bytes once the API has returned the download address.
    /// </summary>
    private readonly SasClient _sasClient;

    private ObservableCollection<MenuItemViewModel> _sectionMenu = [];
    private ObservableCollection<MenuItemViewModel> _subsectionMenu = [];
    /// <summary>
    /// Root of the displayed tree. It is null until CreateBundle or InitializeBundle runs, and most
    /// actions return early while it is null.
    /// </summary>
    private BundleViewModel? _bundle;
    private BundleItemViewModel? _selectedItem;
    /// <summary>
    /// The tablature currently loaded in the editor. It can differ from SelectedItem when a section
    /// row is selected, because only tablature selections replace it.
    /// </summary>
    private BundleTablatureViewModel? _selectedTablature;
    /// <summary>
    /// Cached result of SetCanEdit. The menus and each tablature's menu are built from this value,
    /// so it must be current before they are built.
    /// </summary>
    private bool _canEffectivelyEdit;
    /// <summary>
    /// The item that currently shows a drop indicator. SetDragTarget clears the previous item's
    /// effect before replacing it, so at most one row shows an indicator at a time.
    /// </summary>
    private BundleItemViewModel? _dropTarget;

    /// <summary>
    /// The command fields stay null until Init assigns them.
    /// </summary>
    private ICommand _createBundleCommand = null!;
    private ICommand _editBundleInfoCommand = null!;
    private ICommand _addSectionCommand = null!;
    private ICommand _addTablatureCommand = null!;
    private ICommand _addExistingTablatureCommand = null!;
    private ICommand _editLinkCommand = null!;
    private ICommand _resetCommand = null!;
    private ICommand _deleteItemCommand = null!;
    private ICommand _saveAsCommand = null!;
    private ICommand _renameCommand = null!;
    private ICommand _duplicateCommand = null!;

    // For binding
    public BundleViewModel? Bundle
    {
        get => _bundle;
        set
        {
            if (Equals(_bundle, value)) return;
            _bundle = value;
            OnPropertyChanged();
        }
    }

    public BundleItemViewModel? SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (Equals(_selectedItem, value)) return;
            _selectedItem = value;
            OnPropertyChanged();
        }
    }

    public BundleTablatureViewModel? SelectedTablature
    {
        get => _selectedTablature;
        private set
        {
            if (Equals(_selectedTablature, value)) return;
            _selectedTablature = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<MenuItemViewModel> SectionMenu
    {
        get => _sectionMenu;
        set
        {
            if (Equals(_sectionMenu, value)) return;
            _sectionMenu = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<MenuItemViewModel> SubsectionMenu
    {
        get => _subsectionMenu;
        set
        {
            if (Equals(_subsectionMenu, value)) return;
            _subsectionMenu = value;
            OnPropertyChanged();
        }
    }

    public bool CanEffectivelyEdit
    {
        get => _canEffectivelyEdit;
        set
        {
            if (_canEffectivelyEdit == value) return;
            _canEffectivelyEdit = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Courses count as not editable through this manager, whatever the file's own edit rights are.
    /// </summary>
    private bool _isCourse => FileInfo.IsCourse;

    // Commands
    public ICommand CreateBundleCommand
    {
        get => _createBundleCommand;
        set
        {
            if (Equals(_createBundleCommand, value)) return;
            _createBundleCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand EditBundleInfoCommand
    {
        get => _editBundleInfoCommand;
        set
        {
            if (Equals(_editBundleInfoCommand, value)) return;
            _editBundleInfoCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand AddSectionCommand
    {
        get => _addSectionCommand;
        set
        {
            if (Equals(_addSectionCommand, value)) return;
            _addSectionCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand AddTablatureCommand
    {
        get => _addTablatureCommand;
        set
        {
            if (Equals(_addTablatureCommand, value)) return;
            _addTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand AddExistingTablatureCommand
    {
        get => _addExistingTablatureCommand;
        set
        {
            if (Equals(_addExistingTablatureCommand, value)) return;
            _addExistingTablatureCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand EditLinkCommand
    {
        get => _editLinkCommand;
        set
        {
            if (Equals(_editLinkCommand, value)) return;
            _editLinkCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand ResetCommand
    {
        get => _resetCommand;
        set
        {
            if (Equals(_resetCommand, value)) return;
            _resetCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand DeleteItemCommand
    {
        get => _deleteItemCommand;
        set
        {
            if (Equals(_deleteItemCommand, value)) return;
            _deleteItemCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand SaveAsCommand
    {
        get => _saveAsCommand;
        set
        {
            if (Equals(_saveAsCommand, value)) return;
            _saveAsCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand RenameCommand
    {
        get => _renameCommand;
        set
        {
            if (Equals(_renameCommand, value)) return;
            _renameCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand DuplicateCommand
    {
        get => _duplicateCommand;
        set
        {
            if (Equals(_duplicateCommand, value)) return;
            _duplicateCommand = value;
            OnPropertyChanged();
        }
    }

    // Initialization
    #region Initialization

    /// <summary>
    /// Parameterless for XAML preview
    /// </summary>
    public EditorModule_BundleManager() { }

    /// <summary>
    /// Only stores the services. Commands and state are set up later by Init and InitializeBundle.
    /// </summary>
    public EditorModule_BundleManager(IDialogManager dialogManager, SyncEngine fileSync, ApiClient apiClient, SasClient sasClient)
    {
        _dialogManager = dialogManager;
        _fileSync = fileSync;
        _apiClient = apiClient;
        _sasClient = sasClient;
    }

    /// <summary>
    /// Must run before InitializeBundle, because BuildMenus binds menu items to the commands
    /// created here.
    /// </summary>
    public override void Init(TablatureEditorViewModel editor)
    {
        Editor = editor;

        CreateBundleCommand = new RelayCommand(CreateBundle);
        EditBundleInfoCommand = new AsyncCommand(EditBundleInformationAsync);
        AddSectionCommand = new RelayCommand(AddSection);
        AddTablatureCommand = new AsyncCommand(AddTablatureAsync);
        AddExistingTablatureCommand = new AsyncCommand(AddExistingTablatureAsync);
        EditLinkCommand = new AsyncCommand(EditLinkAsync);
        ResetCommand = new AsyncCommand(ResetAsync);
        DeleteItemCommand = new AsyncCommand(DeleteItemAsync);
        SaveAsCommand = new AsyncCommand(SaveAsAsync);
        RenameCommand = new RelayCommand(Rename);
        DuplicateCommand = new RelayCommand(Duplicate);
    }

    /// <summary>
    /// Editing needs both write access to the file and a non-course file.
    /// </summary>
    public void SetCanEdit()
    {
        CanEffectivelyEdit = FileInfo.CanEdit && !_isCourse;
    }

    /// <summary>
    /// SetCanEdit runs first because BuildMenus and each tablature's BuildMenu read
    /// CanEffectivelyEdit.
    /// </summary>
    public void InitializeBundle(BundleViewModel bundle)
    {
        SetCanEdit();
        BuildMenus();

        // includeSelf also gives the root bundle its Manager reference, not only the nested items.
        bundle.ForEachItem(item =>
        {
            item.Manager = this;

            if (item is BundleTablatureViewModel tablatureItem)
                tablatureItem.BuildMenu(CanEffectivelyEdit);

        }, includeSelf: true);

        Bundle = bundle;

        var firstTablatureItem = Bundle.FirstTablature();
        SelectedItem = firstTablatureItem;
        // The editor is assumed to already show this tablature, so it is only marked as current
        // and not pushed again.
        SetSelectedTablature(firstTablatureItem, false);

        // From now on, every SelectedItem change runs SelectedItemChanged.
        AddValueChangedHandler(nameof(SelectedItem), SelectedItemChanged);
    }

    private void BuildMenus()
    {
        // The collections are cleared and refilled in place, so bindings to the existing
        // collection instances stay valid.
        SectionMenu.Clear();
        SubsectionMenu.Clear();

        // A non-editable bundle keeps both menus empty. The subsection menu has no add-subsection
        // entry, so nesting stops at two section levels.
        if (CanEffectivelyEdit)
        {
            SectionMenu.Add(new MenuItemViewModel(Renroza.Localization.Editor.Bundle_Option_AddSubsection, AddSectionCommand));
            SectionMenu.Add(new MenuItemViewModel(Renroza.Localization.Editor.Bundle_Option_AddNewTablature, AddTablatureCommand));
            SectionMenu.Add(new MenuItemViewModel(Renroza.Localization.Editor.Bundle_Option_AddExistingTablature, AddExistingTablatureCommand));
            SectionMenu.Add(MenuItemViewModel.Separator);
            SectionMenu.Add(new MenuItemViewModel(Renroza.Core.Localization.Common.Rename, RenameCommand));
            SectionMenu.Add(new MenuItemViewModel(Renroza.Core.Localization.Common.Delete, DeleteItemCommand));

            SubsectionMenu.Add(new MenuItemViewModel(Renroza.Localization.Editor.Bundle_Option_AddNewTablature, AddTablatureCommand));
            SubsectionMenu.Add(new MenuItemViewModel(Renroza.Localization.Editor.Bundle_Option_AddExistingTablature, AddExistingTablatureCommand));
            SubsectionMenu.Add(MenuItemViewModel.Separator);
            SubsectionMenu.Add(new MenuItemViewModel(Renroza.Core.Localization.Common.Rename, RenameCommand));
            SubsectionMenu.Add(new MenuItemViewModel(Renroza.Core.Localization.Common.Delete, DeleteItemCommand));
        }
    }
    #endregion

    // UI Interaction
    public void BringSelectedTablatureIntoView()
    {
        if (SelectedTablature != null)
            BringIntoView(SelectedTablature);
    }

    /// <summary>
    /// Assumes the item is already in the tree, since ExpandPath opens its ancestors so the row
    /// becomes visible.
    /// </summary>
    private void BringIntoView(BundleItemViewModel item)
    {
        // Doing it this way beacuse the TreeView will not select an item that is out of view
        SelectedItem = null;

        // The re-selection below is only visual. Skipping the handler keeps it from reloading the
        // tablature in the editor. The null assignment above is harmless because
        // SelectedItemChanged ignores non-tablature values.
        SkipNextValueChanged(nameof(SelectedItem));
        SelectedItem = item;
        SelectedItem.ExpandPath();
    }

    /// <summary>
    /// Selecting a section or subsection leaves the editor and SelectedTablature unchanged.
    /// </summary>
    protected virtual void SelectedItemChanged()
    {
        if (SelectedItem is BundleTablatureViewModel tablatureItem)
            SetSelectedTablature(tablatureItem, true);
    }

    /// <summary>
    /// Clears the flag on the previous current tablature so only one item is marked current.
    /// setOnEditor is false when the caller has already loaded the tablature into the editor.
    /// </summary>
    protected void SetSelectedTablature(BundleTablatureViewModel tablatureItem, bool setOnEditor)
    {
        if (SelectedTablature != null)
            SelectedTablature.IsCurrentTablature = false;

        SelectedTablature = tablatureItem;
        SelectedTablature.IsCurrentTablature = true;
        SelectedTablature.ExpandPath();

        if (setOnEditor)
            Editor.SetTablatureAsync(SelectedTablature.Tablature);
    }

    // Create new bundle
    protected void CreateBundle()
    {
        // A read-only user is sent to the premium prompt instead of getting a bundle.
        if (Tablature == null || _isCourse) return;
        if (IsReadOnly) { Editor.GetPremiumCommand.Execute(null); return; }

        var author = Renroza.Localization.Editor.Bundle_DefaultAuthor;
        var name = Renroza.Localization.Editor.Bundle_DefaultName;
        var bundle = new BundleViewModel(author, name);

        // Wraps the open tablature as the first item. An unnamed tablature gets the default name
        // numbered 1.
        var tabName = string.IsNullOrEmpty(Tablature.Name.Name) ? string.Format(Renroza.Localization.Editor.Bundle_DefaultTablatureName, 1) : Tablature.Name.Name;
        // The new bundle is passed as the parent, so the tablature sits directly under the root.
        var tablatureItem = new BundleTablatureViewModel(tabName, Tablature, bundle, this);
        bundle.Items.Add(tablatureItem);

        // Setup component state
        InitializeBundle(bundle);

        // Set corresponding FileInfo state
        FileInfo.FileName = Bundle!.GetFileName();
        FileInfo.FileSource = OpenFileSource.New;
        // Clearing the stored file's id with the New source makes the next save create a new file
        // instead of overwriting the one that was open.
        FileInfo.RelevantId = "";

        MarkDirty();
    }

    /// <summary>
    /// Changes only the bundle's author and name, after the user confirms the dialog.
    /// </summary>
    private async Task EditBundleInformationAsync()
    {
        if (Bundle == null || _isCourse || IsReadOnly)
            return;

        // The placeholder default author is shown as an empty field, so the user does not edit
        // placeholder text.
        var info = new BundleInfoViewModel
        {
            Author = Bundle.Author == Renroza.Localization.Editor.Bundle_DefaultAuthor ? "" : Bundle.Author,
            Name = Bundle.Name
        };

        var dialog = new DialogViewModel
        {
            Content = info,
            Title = Renroza.Localization.Editor.Bundle_BundleInfo
        };

        var confirmed = await _dialogManager.ShowAsync(dialog);
        if (!confirmed)
            return;

        // A blank or whitespace author becomes the default author again. Otherwise the trimmed
        // text is used.
        var author = !string.IsNullOrEmpty(info.Author?.Trim()) ? info.Author?.Trim() ?? "" : Renroza.Localization.Editor.Bundle_DefaultAuthor;
        var name = info.Name?.Trim() ?? "";

        // Computed before any assignment, because the comparisons below would be equal once the
        // fields are updated.
        var isDirty = author != Bundle.Author || name != Bundle.Name;

        // Changing author will change all tablatures artists as well if they are still the same of current author
        if (author != Bundle.Author)
        {
            // Artists are never changed to the placeholder author. For example, with the old
            // author "A" and the new author "B", a tablature whose artist is "A" or the shared
            // default artist becomes "B", and any other artist is kept.
            if (author != Renroza.Localization.Editor.Bundle_DefaultAuthor)
            {
                Bundle.ForEachTablature(item =>
                {
                    var artist = item.Tablature.Artist.Name;
                    if (artist == Bundle.Author || artist == Shared.Artist)
                        item.Tablature.Artist.ChangeName(author);
                });
            }

            Bundle.Author = author;
        }

        if (name != Bundle.Name)
            Bundle.Name = name;

        if (isDirty)
            MarkDirty();
    }

    // Add stuff
    private void AddSection(object? parameter)
    {
        // Sections can only be added under the bundle or under a top-level section. The new item
        // becomes a section under the bundle and a subsection under a section.
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleItemViewModel parent ||
            parent.ItemType != BundleItemType.Bundle && parent.ItemType != BundleItemType.Section)
        {
            return;
        }

        // Iterate in reverse so the new section goes after the last existing one
        var parentItems = parent.Items;
        // sectionCount counts every section and subsection child, not only those before the insert
        // point. For example, with children [Tab, Sec, Sec, Tab], both sections are counted,
        // insertIndex becomes 3, and the new one is numbered 3 and placed before the trailing
        // tablature. With no sections, insertIndex stays 0 and the new one goes first.
        var sectionCount = 0;
        var insertIndex = 0;
        for (var i = parentItems.Count - 1; i >= 0; i--)
        {
            if (parentItems[i].ItemType is BundleItemType.Section or BundleItemType.Subsection)
            {
                ++sectionCount;
                if (insertIndex == 0)
                    insertIndex = i + 1;
            }
        }

        var name = parent.ItemType == BundleItemType.Section ?
                    string.Format(Renroza.Localization.Editor.Bundle_SubsectionDefaultName, sectionCount + 1) : string.Format(Renroza.Localization.Editor.Bundle_SectionDefaultName, sectionCount + 1);
        var isSubsection = parent.ItemType == BundleItemType.Section;
        var newSection = new BundleSectionViewModel(name, isSubsection, parent, this);

        // The parent is expanded and the new row is brought into view in rename mode, so the user
        // can name it right away.
        parentItems.Insert(insertIndex, newSection);
        parent.IsExpanded = true;

        newSection.IsRenaming = true;
        BringIntoView(newSection);

        MarkDirty();
    }

    /// <summary>
    /// Creates an empty tablature under a bundle, section or subsection, loads it in the editor and
    /// starts renaming it.
    /// </summary>
    private async Task AddTablatureAsync(object? parameter)
    {
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleItemViewModel parent ||
            parent.ItemType != BundleItemType.Bundle && parent.ItemType != BundleItemType.Section && parent.ItemType != BundleItemType.Subsection)
        {
            return;
        }

        // Only direct tablature children are counted. With two tablatures already in the parent,
        // the new one gets the default name numbered 3.
        var itemCount = parent.Items.Where(x => x.ItemType == BundleItemType.Tablature).Count();
        var name = string.Format(Renroza.Localization.Editor.Bundle_DefaultTablatureName, itemCount + 1);
        // Tablatures in a bundle with no real author get the shared default artist.
        var artist = string.IsNullOrEmpty(Bundle.Author) || Bundle.Author == Renroza.Localization.Editor.Bundle_DefaultAuthor ? Shared.Artist : Bundle.Author;
        var tablature = new TablatureViewModel(name, artist);

        // The first track reuses the instrument of a nearby tablature. When none is found, the
        // tablature is created with no track added here.
        var handpan = TryGetHandpanForNewTablature(parent);
        if (handpan != null)
            await Editor.Track.AddFirstTrackAsync(tablature, handpan);

        if (await InternalAddTablatureAsync(tablature, parent))
            SelectedTablature!.IsRenaming = true;
    }

    /// <summary>
    /// Searches in this order: the parent's last tablature, then the previous tablature, then the
    /// next one, then the bundle's first. Reads the instrument of the found tablature's first
    /// track, so that tablature needs at least one track.
    /// </summary>
    private HandpanViewModel? TryGetHandpanForNewTablature(BundleItemViewModel parent)
    {
        var tab = parent.LastTablature() ?? parent.TryFindPreviousTablature() ?? parent.TryFindNextTablature() ?? Bundle!.FirstTablature();
        if (tab == null)
            return null;

        return tab.Tablature.Tracks[0].Instrument;
    }

    private async Task AddExistingTablatureAsync(object? parameter)
    {
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleItemViewModel parent ||
            parent.ItemType != BundleItemType.Bundle && parent.ItemType != BundleItemType.Section && parent.ItemType != BundleItemType.Subsection)
        {
            return;
        }

        var (dialog, filePicker) = DialogFactory.FilePicker();
        var confirmed = await _dialogManager.ShowAsync(dialog);
        if (!confirmed)
            return;

        var selected = filePicker.SelectedFile!;
        // Opens the picked file through the sync engine. A failed open is reported to the user and
        // nothing is added.
        var result = _fileSync.OpenFile(selected.Id);
        if (!result.IsSuccess)
        {
            result.NotifyAndReport(NotificationDuration.ABitLonger);
            return;
        }

        // A file whose access token differs from this fixed value is refused with an authorization
        // error, and nothing is added.
        if (result.Value.AccessToken != "DefaultAccessToken")
        {
            IoC.ToastManager.Error(Renroza.Core.Localization.Notifications.Authorization_NoAccessToFile, NotificationDuration.ABitLonger, width: 450);
            return;
        }

        var panFile = result.Value;

        // Add tablature to parent
        if (panFile.Content is TablatureModel tab)
        {
            var tablature = tab.ToViewModel();
            await InternalAddTablatureAsync(tablature, parent);
        }
        else if (panFile.Content is BundleModel bundle)
        {
            // For a bundle file, the user picks which of its tablatures to import, and only the
            // checked ones are added.
            var bundlePicker = new BundlePickerViewModel(bundle.ToViewModel(), selected.Name);
            var dialog2 = new DialogViewModel
            {
                Content = bundlePicker,
                OkButtonText = Renroza.Localization.Editor.Bundle_FilePicker_AddFiles_CTA
            };

            var confirm = await _dialogManager.ShowAsync(dialog2);
            if (!confirm)
                return;

            // Add all child tablatures
            var bundleTabs = new List<BundleTablatureViewModel>();
            bundlePicker.Bundle.ForEachTablature(tab =>
            {
                if (tab.IsSelected)
                {
                    var item = MakeBundleTablature(tab.Tablature.Name.Name, tab.Tablature, parent);
                    bundleTabs.Add(item);
                }
            });

            if (bundleTabs.Count == 0)
                return;

            // Chosen tablatures are appended at the end of the parent. Selecting the last one
            // makes the selection handler load it in the editor. Confirming with nothing checked
            // changes nothing.
            parent.Items.AddRange(bundleTabs);
            SelectedItem = bundleTabs.Last();

            MarkDirty();
        }
    }

    /// <summary>
    /// Adds a new tablature to the bundle
    /// </summary>
    /// <param name="tablature">Tablature to be added</param>
    /// <param name="parent">Parent item for the new tablature</param>
    private async Task<bool> InternalAddTablatureAsync(TablatureViewModel tablature, BundleItemViewModel parent)
    {
        var tablatureItem = MakeBundleTablature(tablature.Name.Name, tablature, parent);
        var wasSet = await Editor.SetTablatureAsync(tablature);

        // Exit if set tab was cancelled
        if (!wasSet)
            return false;

        // Parent passed isn't set as parent in BundleItemViewModel yet, so it's always empty
        parent.AddChild(tablatureItem);
        // The editor already shows the tablature, so it is only marked as current here.
        SetSelectedTablature(tablatureItem, false);
        BringIntoView(tablatureItem);
        MarkDirty();
        return true;
    }

    /// <summary>
    /// Every new tablature row is created with a menu built for the current edit rights.
    /// </summary>
    private BundleTablatureViewModel MakeBundleTablature(string name, TablatureViewModel tablature, BundleItemViewModel parent)
    {
        var tablatureItem = new BundleTablatureViewModel(name, tablature, parent, this);
        tablatureItem.BuildMenu(CanEffectivelyEdit);
        return tablatureItem;
    }

    // Delete stuff
    private async Task DeleteItemAsync(object? parameter)
    {
        if (parameter is BundleItemViewModel item)
            await InternalDeleteAsync(new List<BundleItemViewModel> { item });
    }

    /// <summary>
    /// Also called with several items. Deletion stops early if there is no bundle or if editing is
    /// not allowed.
    /// </summary>
    private async Task InternalDeleteAsync(IEnumerable<BundleItemViewModel> itemsToDelete)
    {
        if (Bundle == null || !CanEffectivelyEdit)
            return;

        // Children are collected with includeSelf, so deleting a section gathers every nested
        // tablature and subsection. The Contains checks drop duplicates when both a parent and its
        // child are passed.
        var tabsToDelete = new List<BundleTablatureViewModel>();
        var sectionsToDelete = new List<BundleItemViewModel>();
        foreach (var item in itemsToDelete)
        {
            item.ForEachItem(subItem =>
            {
                if (subItem is BundleTablatureViewModel tabItem)
                {
                    if (!tabsToDelete.Contains(tabItem))
                        tabsToDelete.Add(tabItem);
                }
                else if (!sectionsToDelete.Contains(subItem))
                {
                    sectionsToDelete.Add(subItem);
                }
            }, includeSelf: true);
        }

        // Make sure we always have one tablature to display
        BundleTablatureViewModel? sparedItem = null;
        // The bundle must keep at least one tablature. If the deletion would remove all of them,
        // the current tablature is kept. If it is the only one, deletion is refused with a
        // message.
        var tabCount = Bundle.TablaturesCount();
        if (tabsToDelete.Count == tabCount)
        {
            Editor.Playback.StopPlayback();
            if (tabCount == 1)
            {
                await _dialogManager.ShowMessageAsync(Renroza.Localization.Editor.Bundle_Error_CantDeleteUniqueTab, Renroza.Localization.Editor.Bundle_Error_CantDeleteUniqueTab_Message, width: 500);
                return;
            }

            sparedItem = SelectedTablature;
            // Example: a section holds the bundle's only tablatures, t1 (current) and t2. Deleting
            // the section keeps t1, so only t2 is confirmed and removed.
            tabsToDelete.Remove(sparedItem!);
        }

        // Confirmation is asked only when tablatures will be lost. An empty section is removed
        // without a prompt.
        if (tabsToDelete.Count > 0)
        {
            Editor.Playback.StopPlayback();
            var title = tabsToDelete.Count == 1 ?
                string.Format(Renroza.Localization.Editor.Bundle_Delete_Singular_Title, tabsToDelete[0].Name) :
                string.Format(Renroza.Localization.Editor.Bundle_Delete_Plural_Title, tabsToDelete.Count);

            // Confirm deletion
            if (!await _dialogManager.ConfirmDeleteAsync(title, Renroza.Localization.Editor.Bundle_Delete_Message, 600))
                return;
        }

        if (sparedItem != null)
        {
            // The kept tablature moves to its nearest ancestor that survives, or to the root. In
            // the example above, t1 moves from the deleted section to the bundle.
            var dest = sparedItem.FirstParent(parent => !sectionsToDelete.Contains(parent)) ?? Bundle;

            // Move the tablature out of the deleted item and put it in the first available parent
            if (sparedItem.Parent != dest)
            {
                sparedItem.RemoveFromParent();
                dest.AddChild(sparedItem);
            }
        }

        // The editor moves off the current tablature before it is removed. The previous surviving
        // tablature is preferred over the next one.
        if (tabsToDelete.Contains(SelectedTablature!))
        {
            // Select previous tablature that won't get deleted
            // Note: there should always exist at least one of either
            var tabToSelect = SelectedTablature!.TryFindPreviousTablature(item => !tabsToDelete.Contains(item)) ??
                SelectedTablature.TryFindNextTablature(item => !tabsToDelete.Contains(item));

            if (tabToSelect == null)
                return;

            SelectedItem = tabToSelect;
        }

        // Only the top-level items passed in are detached. Their nested children leave the tree
        // together with them.
        foreach (var item in itemsToDelete)
        {
            if (item != sparedItem)
                item.RemoveFromParent();
        }

        MarkDirty();
    }

    // Drag and drop
    public bool CanStartDragDropOperation(BundleItemViewModel source)
    {
        if (Bundle == null || _isCourse || IsReadOnly)
            return false;

        return source.ItemType != BundleItemType.Bundle && !source.IsRenaming;
    }

    public void StartDragOperation(BundleItemViewModel source)
    {
        source.IsSelected = true;
    }

    /// <summary>
    /// Clears the drop indicator so no row keeps an arrow after the drag ends.
    /// </summary>
    public void EndDragOperation(BundleItemViewModel source)
    {
        source.IsSelected = false;
        SetDragTarget(null);
    }

    /// <summary>
    /// Recomputes the drop target and effect, not trusting the last drag-over state, before
    /// changing the tree.
    /// </summary>
    public void Drop(BundleItemViewModel sourceItem, BundleItemViewModel targetItem)
    {
        if (Bundle == null || _isCourse || IsReadOnly)
            return;

        if (sourceItem == targetItem)
            return;

        var allowDrop = SetDragOverState(sourceItem, targetItem);
        if (!allowDrop)
            return;

        // 1. Remove dragged item from parent
        sourceItem.RemoveFromParent();

        var indexAtDestination = -1;
        BundleItemViewModel? newParent = null;

        // 2. Move dragged item to target's parent at target index if applicable
        if (targetItem.ItemType == BundleItemType.Bundle)
        {
            // Move to bundle above/inside
            newParent = targetItem;
        }
        else if (_dropTarget!.DragDropEffect == DragDropEffect.DropInside)
        {
            // Move inside target for matching types
            newParent = _dropTarget;
        }
        else
        {
            // Move next to target
            newParent = _dropTarget!.Parent ?? Bundle;
            var targetIndex = newParent.Items.IndexOf(targetItem);
            indexAtDestination = _dropTarget!.DragDropEffect == DragDropEffect.DropAbove ?
                targetIndex :
                targetIndex + 1; // Drop below
            // Keeps the insert position between 0 and Count. A target index of -1 with DropAbove
            // becomes 0.
            indexAtDestination = Math.Clamp(indexAtDestination, 0, newParent.Items.Count);
        }

        //3. Add dragged item to new parent
        sourceItem.Parent = newParent;

        // Adjust section <---> subsection
        if (sourceItem.ItemType == BundleItemType.Subsection && newParent!.ItemType == BundleItemType.Bundle)
            sourceItem.ItemType = BundleItemType.Section;
        else if (sourceItem.ItemType == BundleItemType.Section && newParent!.ItemType == BundleItemType.Section)
            sourceItem.ItemType = BundleItemType.Subsection;

        if (indexAtDestination >= 0)
            newParent.Items.Insert(indexAtDestination, sourceItem);
        else
            newParent.Items.Add(sourceItem);

        newParent.IsExpanded = true;

        // Keep focus/selection on current tablature
        if (sourceItem is BundleTablatureViewModel tabItem && tabItem != SelectedTablature)
            SelectedItem = sourceItem;

        MarkDirty();
    }

    /// <summary>
    /// Sets the drop effect on the hovered item and returns whether a drop there is allowed. Drop
    /// also calls it to validate the move.
    /// </summary>
    public bool SetDragOverState(BundleItemViewModel sourceItem, BundleItemViewModel targetItem)
    {
        SetDragTarget(targetItem);

        // Hovering the root shows the drop indicator below the last visible row, which matches
        // Drop appending at the end of the bundle.
        if (targetItem == Bundle)
        {
            _dropTarget = Bundle.GetLastVisibleItem();
            _dropTarget.DragDropEffect = DragDropEffect.DropBelow;
            return true;
        }

        // Hovering the dragged item itself shows no indicator but still returns true. Drop returns
        // earlier in this case.
        if (targetItem == sourceItem)
        {
            _dropTarget!.DragDropEffect = DragDropEffect.None;
            return true;
        }

        // Impossible to nest sections/subsections into their children
        if (targetItem.IsChildOf(sourceItem))
        {
            _dropTarget!.DragDropEffect = DragDropEffect.None;
            return false;
        }

        // General logic, mostly for sections
        switch (sourceItem.ItemType)
        {
            case BundleItemType.Section:
                if (sourceItem.Items.Any(item => item.ItemType == BundleItemType.Subsection))
                    Section_SetDropTargetStyle();
                else
                    Subsection_SetDropTargetStyle();
                break;

            case BundleItemType.Subsection:
                Subsection_SetDropTargetStyle();
                break;

            case BundleItemType.Tablature:
                Tablature_SetDropTargetStyle();
                break;
        }

        return _dropTarget!.DragDropEffect != DragDropEffect.None;
    }

    /// <summary>
    /// Passing null only clears the current indicator.
    /// </summary>
    private void SetDragTarget(BundleItemViewModel? targetItem)
    {
        if (_dropTarget != null)
            _dropTarget.DragDropEffect = DragDropEffect.None;

        _dropTarget = targetItem;
    }


    // Sections can only drop directly into the bundle
    private void Section_SetDropTargetStyle()
    {
        if (_dropTarget!.Parent!.ItemType == BundleItemType.Bundle)
            _dropTarget.DragDropEffect = DragDropEffect.DropAbove;
        else
            _dropTarget.DragDropEffect = DragDropEffect.None;
    }

    // Subsections can be dropped in the bundle or within a section
    private void Subsection_SetDropTargetStyle()
    {
        switch (_dropTarget!.ItemType)
        {
            case BundleItemType.Section:
                _dropTarget.DragDropEffect = DragDropEffect.DropInside;
                break;

            case BundleItemType.Subsection:
                _dropTarget.DragDropEffect = DragDropEffect.DropAbove;
                break;

            case BundleItemType.Tablature:
                if (_dropTarget.Parent!.ItemType == BundleItemType.Section ||
                    _dropTarget.Parent.ItemType == BundleItemType.Bundle)
                    _dropTarget.DragDropEffect = DragDropEffect.DropAbove;
                else
                    _dropTarget.DragDropEffect = DragDropEffect.None;

                break;
        }
    }

    /// <summary>
    /// A tablature goes inside any section or subsection, or above another tablature.
    /// </summary>
    private void Tablature_SetDropTargetStyle()
    {
        switch (_dropTarget!.ItemType)
        {
            case BundleItemType.Section:
            case BundleItemType.Subsection:
                _dropTarget.DragDropEffect = DragDropEffect.DropInside;
                break;

            case BundleItemType.Tablature:
                _dropTarget.DragDropEffect = DragDropEffect.DropAbove;
                break;
        }
    }

    // Even more tablature actions
    private async Task ResetAsync(object? parameter)
    {
        if (!_isCourse || parameter is not BundleItemViewModel item || !await CanResetAsync(item))
            return;

        Editor.Playback.StopPlayback();
        var original = await DownloadOriginalCourseAsync();
        if (original == null)
            return;

        if (item.ItemType == BundleItemType.Bundle)
        {
            // Resetting the bundle rebuilds the whole tree and its selection from the downloaded
            // course.
            InitializeBundle(original);
        }
        else if (item is BundleTablatureViewModel tablatureItem)
        {
            // Copy original tablature into preserved tablature item
            var originalTablature = original.FirstTablature(tab => tab.Id == tablatureItem.Id);
            if (originalTablature != null)
                tablatureItem.Tablature = originalTablature.Tablature;

            // Ocasionally bind to SelectedItem doesn't pick up the change, so we set it again
            SelectedItem = null;
            SelectedItem = tablatureItem;
        }

        MarkDirty();
    }

    /// <summary>
    /// Only the bundle and tablature items can be reset. Sections return false without showing a
    /// dialog.
    /// </summary>
    private async Task<bool> CanResetAsync(BundleItemViewModel item)
    {
        if (item.ItemType is not BundleItemType.Bundle and not BundleItemType.Tablature)
            return false;

        var title = item.ItemType == BundleItemType.Bundle ? Renroza.Localization.Editor.Bundle_Reset_FullCourse_Title : string.Format(Renroza.Localization.Editor.Bundle_Reset_Tablature_Title, item.Name);
        var message = new MessageViewModel(item.ItemType == BundleItemType.Bundle ? Renroza.Localization.Editor.Bundle_Reset_FullCourse_Message : Renroza.Localization.Editor.Bundle_Reset_Tablature_Message, title, width: 600);
        var dialog = new DialogViewModel { Content = message };
        return await _dialogManager.ShowAsync(dialog);
    }

    /// <summary>
    /// Downloads in two steps: the API returns an address as a string, then the bytes at that
    /// address are read and parsed. Any failure is reported and gives null.
    /// </summary>
    private async Task<BundleViewModel?> DownloadOriginalCourseAsync()
    {
        if (!_isCourse) return null;

        // The loading indicator covers only the API request, not the byte download.
        using var scope = IoC.LoadingService.Load();

        var getUrl = ApiRoutes.DownloadCourseUrl(FileInfo.RelevantId);
        var result = await _apiClient.GetAsync<string>(getUrl, JsonContext.Default.String);
        scope.Dispose();

        if (!result.IsSuccess)
        {
            result.Notify();
            return null;
        }

        try
        {
            var pollUrl = result.Content!;
            var bytes = await _sasClient.DownloadBytesAsync(pollUrl);
            var fileResult = PanFileReader.ReadFromBytes(bytes);
            if (!fileResult.IsSuccess)
            {
                fileResult.Notify();
                return null;
            }

            // A course file whose content is not a bundle gives null without a notification.
            if (fileResult.Value.Content is not BundleModel bundle)
                return null;

            return bundle.ToViewModel();
        }
        catch (Exception ex)
        {
            ex.Report();
            return null;
        }
    }

    /// <summary>
    /// Only turns on rename mode. The row itself handles editing the name.
    /// </summary>
    private void Rename(object? parameter)
    {
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleItemViewModel item)
            return;

        item.IsRenaming = true;
    }

    private async Task EditLinkAsync(object? parameter)
    {
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleTablatureViewModel tablature)
            return;

        // The dialog title says add when there is no link yet and edit otherwise.
        var linkInfo = new BundleLinkDialogViewModel
        {
            Link = tablature.Link,
            Title = string.IsNullOrEmpty(tablature.Link) ? Renroza.Localization.Editor.Bundle_Option_AddLink : Renroza.Localization.Editor.Bundle_Option_EditLink
        };

        var dialog = new DialogViewModel
        {
            Content = linkInfo,
        };

        var confirmed = await _dialogManager.ShowAsync(dialog);
        if (!confirmed)
            return;

        // The link state is refreshed and the file marked dirty only when the text changed.
        if (linkInfo.Link != tablature.Link)
        {
            tablature.Link = linkInfo.Link;
            tablature.UpdateLinkState();
            MarkDirty();
        }
    }

    /// <summary>
    /// Saves one tablature as a new standalone file. The bundle itself is not changed or marked
    /// dirty.
    /// </summary>
    private async Task SaveAsAsync(object? parameter)
    {
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleTablatureViewModel tablature)
            return;

        var bundleInfo = Bundle.GetFileName();
        // For example, a bundle file named "Songs" and a tablature named "Intro" give "Songs -
        // Intro".
        var fileName = bundleInfo + " - " + tablature.Name;

        var folderSortOption = IoC.AppSettings.Get<FolderSortOption>(s => s.FolderSortOption);
        var folderVms = await _fileSync.GetFolderViewModels(folderSortOption, true);
        // Folders are sorted by the user's setting, and the dialog starts in the current file's
        // folder.
        var saveDialog = new SaveNewFileViewModel(folderVms, fileName, FileInfo.FolderId);
        var dialog = new DialogViewModel
        {
            Content = saveDialog,
            Title = Renroza.Localization.Editor.Save_DialogTitle_SaveAs
        };

        var confirmed = await _dialogManager.ShowAsync(dialog);
        if (!confirmed)
            return;

        var tabModel = tablature.Tablature.ToModel();
        var file = new PanFile { Content = tabModel };

        // A null result is treated as a failed save and shown as an error toast.
        var portalFile = await _fileSync.SaveNewFileAsync(file, saveDialog.FileName, saveDialog.FolderId);
        if (portalFile == null)
        {
            IoC.ToastManager.Error(Renroza.Core.Localization.Notifications.SaveFile_Fail);
            return;
        }

        IoC.ToastManager.Success(Renroza.Core.Localization.Notifications.SaveFile_Success);
    }

    /// <summary>
    /// Places a copy directly after the original in the same parent. Selecting it loads it in the
    /// editor. Expects the tablature to have a parent.
    /// </summary>
    private void Duplicate(object? parameter)
    {
        if (Bundle == null || _isCourse || IsReadOnly || parameter is not BundleTablatureViewModel tablature)
            return;

        var name = string.Format(Renroza.Core.Localization.Common.NameCopy, tablature.Name);
        // The copy is taken from the tablature's content, so it is wrapped in a new bundle row
        // with a fresh menu.
        var copy = tablature.Tablature.Copy();
        var tablatureItem = MakeBundleTablature(name, copy, tablature.Parent!);

        var index = tablature.Parent!.Items.IndexOf(tablature);
        tablature.Parent!.Items.Insert(index + 1, tablatureItem);

        SelectedItem = tablatureItem;

        MarkDirty();
    }
}

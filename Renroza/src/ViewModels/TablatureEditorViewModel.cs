/*
 * Acts as the view model for a handpan tablature editor. It owns the displayed tablature, the
 * current selection, zoom, side menu, handpan menu and fill colours, and hands file, editing,
 * playback, navigation, track, section, bundle and online-tab work to module objects. Each module
 * gets this editor through Init in the constructor. InitializeAsync loads content into a
 * TablatureViewModel, which SetTablatureAsync installs. Every selection change goes through
 * Select, which updates the cached bar, subdivision and note and refreshes the chord chart,
 * handpan highlight, tempo, nuance and fill colours. Activate and Deactivate add and remove the
 * handlers for application-setting events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using DynamicData;
using Renroza.Core;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Handpan;
using Editor = Renroza.Localization.Editor;

namespace Renroza.ViewModels;

public class TablatureEditorViewModel : MainContentViewModel
{
    #region Public Fields

    /// <summary>
    /// Bounds used by ZoomLevel's clamp; CanZoomIn and CanZoomOut turn false when the level reaches
    /// one of these.
    /// </summary>
    public const double MinZoomLevel = 0.5;
    public const double MaxZoomLevel = 3;

    /// <summary>
    /// Set by InitHandpanMenuAsync and enabled again by HandpanChanged, so both are null until the
    /// handpan menu has been built.
    /// </summary>
    public MenuItemViewModel? TuneDownMenuItem;
    public MenuItemViewModel? TuneUpMenuItem;

    #endregion
    #region Public Properties

    /// <summary>
    /// A single-slot semaphore, so only one holder at a time; GetPanFileAsync takes it while the
    /// tablature or bundle is turned into a model.
    /// </summary>
    public readonly SemaphoreSlim Lock = new(1, 1);

    public OpenFileInfo FileInfo
    {
        get => _fileInfo;
        set => Set(ref _fileInfo, value);
    }

    public TablatureViewModel Tablature
    {
        get => _tablature;
        // Raises Selection and SelectedTrack as well as Tablature, because both of those read
        // straight through the current tablature.
        set
        {
            if (Equals(_tablature, value)) return;
            _tablature = value;
            OnPropertyChanged(nameof(Selection));
            OnPropertyChanged(nameof(SelectedTrack));
            OnPropertyChanged(nameof(Tablature));
        }
    }

    public SimpleNotificationViewModel Notification
    {
        get => _notification;
        set => Set(ref _notification, value);
    }

    public EditorSettingsViewModel Settings
    {
        get => _settings;
        set => Set(ref _settings, value);
    }

    public EditorModule_File File
    {
        get => _fileModule;
        set => Set(ref _fileModule, value);
    }

    public EditorModule_Edition Edition
    {
        get => _editingModule;
        set => Set(ref _editingModule, value);
    }

    public EditorModule_Playback Playback
    {
        get => _playbackModule;
        set => Set(ref _playbackModule, value);
    }

    public EditorModule_Navigation Navigation
    {
        get => _navigationModule;
        set => Set(ref _navigationModule, value);
    }

    public EditorModule_Track Track
    {
        get => _trackModule;
        set => Set(ref _trackModule, value);
    }

    public EditorModule_SectionManager Sections
    {
        get => _sectionsModule;
        set => Set(ref _sectionsModule, value);
    }

    public EditorModule_BundleManager BundleManager
    {
        get => _bundleManager;
        set => Set(ref _bundleManager, value);
    }
    
    public EditorModule_OnlineTab OnlineTab
    {
        get => _onlineTab;
        set => Set(ref _onlineTab, value);
    }

    public Selection Selection => Tablature.Selection;
    public TrackViewModel? SelectedTrack => Tablature.SelectedTrack;

    /// <summary>
    /// The beat subdivision counts a user can pick from.
    /// </summary>
    public List<int> SubdivisionsPerBeatChoices { get; } = new() { 1, 2, 3, 4, 6, 8 };

    public bool ShowSelection
    {
        get => _showSelection;
        set => Set(ref _showSelection, value);
    }

    public bool IsDragging
    {
        get => _isDragging;
        set => Set(ref _isDragging, value);
    }

    /// <summary>
    /// Five nuance entries built from levels 0 to 4.
    /// </summary>
    public List<NoteNuance> NoteNuances { get; } = new()
    {
        new NoteNuance(0),
        new NoteNuance(1),
        new NoteNuance(2),
        new NoteNuance(3),
        new NoteNuance(4)
    };

    public Bar? SelectedBar
    {
        get => _selectedBar;
        // Raises SelectedBarIndex too, since that value is read from the bar.
        set
        {
            if (Equals(_selectedBar, value)) return;
            _selectedBar = value;
            OnPropertyChanged(nameof(SelectedBarIndex));
            OnPropertyChanged(nameof(SelectedBar));
        }
    }

    public SplitSubdivision? SelectedSubdivision
    {
        get => _selectedSubdivision;
        // Raises SelectedSubdivisionIndex too, since that value is read from the subdivision.
        set
        {
            if (Equals(_selectedSubdivision, value)) return;
            _selectedSubdivision = value;
            OnPropertyChanged(nameof(SelectedSubdivisionIndex));
            OnPropertyChanged(nameof(SelectedSubdivision));
        }
    }

    public TablatureNote? SelectedNote
    {
        get => _selectedNote;
        // Raises SelectedNoteIndex too, since that value is read from the note.
        set
        {
            if (Equals(_selectedNote, value)) return;
            _selectedNote = value;
            OnPropertyChanged(nameof(SelectedNoteIndex));
            OnPropertyChanged(nameof(SelectedNote));
        }
    }

    public string CurrentHandpanName
    {
        get => _currentHandpanName;
        set
        {
            if (string.Equals(_currentHandpanName, value, StringComparison.Ordinal)) return;
            _currentHandpanName = value;
            OnPropertyChanged(nameof(CurrentHandpanName));
        }
    }

    /// <summary>
    /// The three index properties read through the cached selection objects, so they need Select to
    /// have run first.
    /// </summary>
    public int SelectedSubdivisionIndex => SelectedSubdivision.Index;

    public int SelectedBarIndex => SelectedBar.BarIndex;

    public int SelectedNoteIndex => SelectedNote.NoteIndex;

    public TablatureDisplayMode DisplayMode
    {
        get => _displayMode;
        set
        {
            if (_displayMode == value) return;
            _displayMode = value;
            OnPropertyChanged(nameof(DisplayMode));
        }
    }

    /// <summary>
    /// Starts at 1 and moves in steps of 0.1 through Zoom.
    /// </summary>
    private double _zoomLevel = 1;

    public bool CanZoomIn
    {
        get => _canZoomIn;
        set
        {
            if (_canZoomIn == value) return;
            _canZoomIn = value;
            OnPropertyChanged(nameof(CanZoomIn));
        }
    }

    public bool CanZoomOut
    {
        get => _canZoomOut;
        set
        {
            if (_canZoomOut == value) return;
            _canZoomOut = value;
            OnPropertyChanged(nameof(CanZoomOut));
        }
    }

    public double ZoomLevel
    {
        get => _zoomLevel;
        // The equality check uses the raw value, then the value is rounded to one decimal and
        // clamped. For example, 0.7 + 0.1 gives 0.7999999999999999, which is stored as 0.8. 3 +
        // 0.1 gives 3.1, which is clamped back to 3 and turns CanZoomIn false.
        set
        {
            if (_zoomLevel == value) return;
            var rounded = Math.Round(value, 1, MidpointRounding.AwayFromZero);
            _zoomLevel = Math.Clamp(rounded, MinZoomLevel, MaxZoomLevel);
            OnPropertyChanged(nameof(ZoomLevel));
            CanZoomIn = _zoomLevel < MaxZoomLevel;
            CanZoomOut = _zoomLevel > MinZoomLevel;
        }
    }

    public bool IsPlaying
    {
        get => _isPlaying;
        set
        {
            if (_isPlaying == value) return;
            _isPlaying = value;
            OnPropertyChanged(nameof(IsPlaying));
        }
    }

    /// <summary>
    /// Only changed through SetCanEdit, which combines file permission with playback state.
    /// </summary>
    public bool CanEffectivelyEdit
    {
        get => _canEffectivelyEdit;
        set
        {
            if (_canEffectivelyEdit == value) return;
            _canEffectivelyEdit = value;
            OnPropertyChanged(nameof(CanEffectivelyEdit));
        }
    }

    public ObservableCollection<MenuItemViewModel> HandpanMenu
    {
        get => _handpanMenu;
        set => Set(ref _handpanMenu, value);
    }

    public List<FillColorViewModel> AvailableFillColors
    {
        get => _availableFillColors;
        set => Set(ref _availableFillColors, value);
    }

    public FillColorViewModel LastUsedFillColor
    {
        get => _lastUsedFillColor;
        set => Set(ref _lastUsedFillColor, value);
    }

    public ObservableCollection<SideMenuItem> SideMenuItems
    {
        get => _sideMenuItems;
        set => Set(ref _sideMenuItems, value);
    }

    public SideMenuItem? SelectedSideMenuItem
    {
        get => _selectedSideMenuItem;
        set => Set(ref _selectedSideMenuItem, value);
    }

    public double SideMenuWidth
    {
        get => _sideMenuWidth;
        set
        {
            if (_sideMenuWidth == value) return;
            _sideMenuWidth = value;
            OnPropertyChanged(nameof(SideMenuWidth));
        }
    }

    public EditorChordsViewModel ChordChart
    {
        get => _chordChart;
        set => Set(ref _chordChart, value);
    }

    public double ScrollOffset_Y
    {
        get => _scrollOffset_Y;
        set
        {
            if (_scrollOffset_Y == value) return;
            _scrollOffset_Y = value;
            OnPropertyChanged(nameof(ScrollOffset_Y));
        }
    }

    /// <summary>
    /// Deactivate invokes this callback once and then clears it.
    /// </summary>
    public Action? RequestScrollOffset
    {
        get => _requestNewScrollOffset;
        set => Set(ref _requestNewScrollOffset, value);
    }

    /// <summary>
    /// Toggled by Focus. Every call flips the flag, so a change is raised whatever the current
    /// value is.
    /// </summary>
    public bool Refocus
    {
        get => _refocus;
        set
        {
            if (_refocus == value) return;
            _refocus = value;
            OnPropertyChanged(nameof(Refocus));
        }
    }

    /// <summary>
    /// Both tags are set by UpdatePercussiveSoundsTags from the notation convention setting.
    /// </summary>
    public string DingShoulderTag
    {
        get => _dingShoulderTag;
        set
        {
            if (string.Equals(_dingShoulderTag, value, StringComparison.Ordinal)) return;
            _dingShoulderTag = value;
            OnPropertyChanged(nameof(DingShoulderTag));
        }
    }

    public string TakTag
    {
        get => _takTag;
        set
        {
            if (string.Equals(_takTag, value, StringComparison.Ordinal)) return;
            _takTag = value;
            OnPropertyChanged(nameof(TakTag));
        }
    }

    public GridLength TablaturePresenterHeight
    {
        get => _tablaturePresenterHeight;
        set
        {
            if (_tablaturePresenterHeight == value) return;
            _tablaturePresenterHeight = value;
            OnPropertyChanged(nameof(TablaturePresenterHeight));
        }
    }

    public GridLength HandpanPresenterHeight
    {
        get => _handpanPresenterHeight;
        set
        {
            if (_handpanPresenterHeight == value) return;
            _handpanPresenterHeight = value;
            OnPropertyChanged(nameof(HandpanPresenterHeight));
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Bound to the minus and plus keys; the handlers expect a bool parameter and ignore anything
    /// else.
    /// </summary>
    public ICommand PlusKeyCommand
    {
        get => _plusKeyCommand;
        protected set => Set(ref _plusKeyCommand, value);
    }

    public ICommand MinusKeyCommand
    {
        get => _minusKeyCommand;
        protected set => Set(ref _minusKeyCommand, value);
    }

    public ICommand ZoomInCommand
    {
        get => _zoomInCommand;
        protected set => Set(ref _zoomInCommand, value);
    }

    public ICommand ZoomOutCommand
    {
        get => _zoomOutCommand;
        protected set => Set(ref _zoomOutCommand, value);
    }

    public ICommand GetPremiumCommand
    {
        get => _getPremiumCommand;
        set => Set(ref _getPremiumCommand, value);
    }

    public ICommand CloseSideMenuCommand
    {
        get => _closeSideMenuCommand;
        set => Set(ref _closeSideMenuCommand, value);
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Builds the object without services, modules or commands; only field initialisers apply.
    /// </summary>
    public TablatureEditorViewModel()
    {
    }

    public TablatureEditorViewModel(
        ApplicationSettings appSettings,
        EditorSettingsViewModel editorSettings,
        IPremiumService premiumService,
        UserManager userManager,
        HandpanStore handpanStore,
        ChordChartViewModel chordChart,
        EditorModule_File fileModule,
        EditorModule_Navigation navigationModule,
        EditorModule_Edition editionModule,
        EditorModule_Track trackModule,
        EditorModule_Playback playbackModule,
        EditorModule_SectionManager sectionsModule,
        EditorModule_BundleManager bundleManager,
        EditorModule_OnlineTab onlineTab)
    {
        _appSettings = appSettings;
        _userManager = userManager;
        _handpanStore = handpanStore;
        // Wraps the injected chord chart together with this editor; Dispose later disposes the
        // inner ChordChart.
        ChordChart = new(this, chordChart);

        // All modules are assigned before any Init runs, so an Init that reaches another module
        // through this editor finds it set.
        Settings = editorSettings;
        File = fileModule;
        Navigation = navigationModule;
        Edition = editionModule;
        Track = trackModule;
        Playback = playbackModule;
        Sections = sectionsModule;
        BundleManager = bundleManager;
        OnlineTab = onlineTab;
        
        File.Init(this);
        Navigation.Init(this);
        Edition.Init(this);
        Track.Init(this);
        Playback.Init(this);
        Sections.Init(this);
        BundleManager.Init(this);
        OnlineTab.Init(this);

        // The fallback AvailableFillColors[1] needs the list to hold at least two entries. If no
        // colour matches the saved default, the second colour is used and marked current.
        AvailableFillColors = FillColorViewModel.GetList(this);
        var fillColor = _appSettings.Get(s => s.DefaultFillColor);
        LastUsedFillColor = AvailableFillColors.FirstOrDefault(c => c.FillColor == fillColor, AvailableFillColors[1]);
        LastUsedFillColor.IsCurrent = true;

        // Zoom commands step by 0.1 through Zoom; the close command clears the side menu
        // selection, which SelectedSideMenuItemChanged then reflects in the items.
        MinusKeyCommand = new AsyncCommand(MinusKeyPressedAsync);
        PlusKeyCommand = new AsyncCommand(PlusKeyPressedAsync);
        ZoomInCommand = new RelayCommand(() => Zoom(true));
        ZoomOutCommand = new RelayCommand(() => Zoom(false));
        GetPremiumCommand = new AsyncCommand(premiumService.SeePremiumPlansAsync);
        CloseSideMenuCommand = new RelayCommand(() => SelectedSideMenuItem = null);

        // These subscriptions live as long as the editor and are removed in Dispose.
        _handpanStore.HandpanUpdated += OnHandpanUpdated;
        _handpanStore.HandpanDeleted += OnHandpanDeleted;
        _userManager.UserUpdated += OnUserUpdated;
    }

    /// <summary>
    /// Deactivate stops playback and removes the settings handlers before the store and user
    /// handlers are removed and each module is disposed.
    /// </summary>
    public override void Dispose()
    {
        ChordChart.ChordChart.Dispose();
        
        Deactivate();
        _handpanStore.HandpanUpdated -= OnHandpanUpdated;
        _handpanStore.HandpanDeleted -= OnHandpanDeleted;
        _userManager.UserUpdated -= OnUserUpdated;

        File.Dispose();
        Navigation.Dispose();
        Edition.Dispose();
        Track.Dispose();
        Playback.Dispose();
        Sections.Dispose();
        BundleManager.Dispose();
        OnlineTab.Dispose();
    }

    public void Focus() => Refocus = !Refocus;

    public void MarkDirty() => FileInfo.MarkDirty();

    /// <summary>
    /// Editing needs file permission and is blocked while playback runs, so this is re-evaluated
    /// when either one changes.
    /// </summary>
    public void SetCanEdit() => CanEffectivelyEdit = FileInfo.CanEdit && !IsPlaying;

    #endregion

    #region Public Methods

    /// <summary>
    /// Builds the handpan menu before permissions are applied, because SetPermissions marks its
    /// first and last items. Null content gives an empty tablature. A bundle is loaded into
    /// BundleManager and its selected tablature is shown. Any other content type returns false
    /// before the side menu is built. InitSideMenu runs after the bundle is loaded because it reads
    /// BundleManager.Bundle.
    /// </summary>
    public async Task<bool> InitializeAsync(IPanFileContent? content, bool waitForTrackCreation = true)
    {
        await InitHandpanMenuAsync();
        SetPermissions();
        TablatureViewModel? tablature = null;
        
        if (content == null)
            tablature = TablatureViewModel.EmptyTablature;
        else if (content is TablatureModel tabContent)
            tablature = tabContent.ToViewModel();
        else if (content is BundleModel bundleContent)
        {
            BundleManager.InitializeBundle(bundleContent.ToViewModel());
            tablature = BundleManager.SelectedTablature.Tablature;
        }
        else
            return false;

        if (FileInfo.PublishedTablature != null)
            OnlineTab.SetTablature(FileInfo.PublishedTablature);
        
        InitSideMenu();
        return await SetTablatureAsync(tablature, waitForTrackCreation);
    }

    /// <summary>
    /// Playback stops first. Each track is prepared by the track module and the tablature is bound
    /// to this editor before it replaces the current one, so the Tablature change notifications see
    /// a ready object. Undo/redo flags and the sections tree are rebuilt for the new content. Any
    /// exception is reported and turned into false.
    /// </summary>
    public async Task<bool> SetTablatureAsync(TablatureViewModel tablature, bool waitForTrackCreation = true)
    {
        try
        {
            Playback.StopPlayback();
            foreach (var track in tablature.Tracks)
                Track.InitializeTrack(track);
            tablature.ResetVisualBindings();
            tablature.Editor = this;
            Tablature = tablature;
            Edition.SetUndoRedoFlags();
            Sections.BuildSectionsTree();

            // A tablature that already has a selection is restored at the top of the viewport
            // through Select.
            if (Tablature.Selection != null)
            {
                Tablature.Selection.VerticalScrollBehavior = ScrollBehavior.ViewportStart;
                Select(Tablature.Selection);
            }
            else
            {
                // With no selection and no tracks, success depends on creating a first track. If
                // waitForTrackCreation is false, or AddFirstTrackAsync returns false, the method
                // returns false and the tablature stays installed without a selected track.
                if (Tablature.Tracks.Count == 0 && (!waitForTrackCreation || !await Track.AddFirstTrackAsync(Tablature)))
                    return false;
                Tablature.SelectedTrack = Tablature.Tracks[0];
            }

            Focus();
            return true;
        }
        catch (Exception e)
        {
            e.NotifyAndReport();
            return false;
        }
    }

    /// <summary>
    /// Holds Lock while building, so two callers never serialise at once. When a bundle is loaded
    /// it is saved instead of the single tablature, together with the file's access token.
    /// </summary>
    public async Task<PanFile> GetPanFileAsync()
    {
        await Lock.WaitAsync();
        try
        {
            var panFile = new PanFile();
            panFile.AccessToken = FileInfo.AccessToken;

            if (BundleManager.Bundle != null)
                panFile.Content = BundleManager.Bundle.ToModel();
            else
                panFile.Content = Tablature.ToModel();

            return panFile;
        }
        finally
        {
            Lock.Release();
        }
    }

    /// <summary>
    /// Uses the first tablature of a bundle when one exists, otherwise the current one. Track
    /// instrument names are joined in track order; for example, tracks with instruments "A" and "B"
    /// give "A | B".
    /// </summary>
    public string GetScalesString()
    {
        var tablature = Tablature;
        if (BundleManager.Bundle != null)
        {
            var tabInBundle = BundleManager.Bundle.FirstTablature();
            if (tabInBundle != null)
                tablature = tabInBundle.Tablature;
        }
        
        var scales = tablature.Tracks.Select(t => t.Instrument!.Name).ToList();
        return string.Join(" | ", scales);
    }

    public void HighlightHandpanNotes()
    {
        // Skipped during playback. The selected subdivision's four note slots, indexes 0 to 3, are
        // read, and each slot holding a note becomes a played note with its handpan part and hand.
        if (SelectedTrack?.Instrument == null || IsPlaying) return;
        var playedNotes = new List<PlayedNote>();

        for (var i = 0; i < 4; i++)
        {
            var note = SelectedSubdivision![i];
            if (note.HasNote())
            {
                var part = note.GetHandpanPart();
                var playedNote = new PlayedNote(part, note.IsRightHand());
                playedNotes.Add(playedNote);
            }
        }

        SelectedTrack.Instrument.HighlightPlayedNotes(playedNotes);
    }

    /// <summary>
    /// Re-enables both tune items and points the chord chart at the selected track's instrument.
    /// Both tune items must already exist, so the handpan menu has to be built first.
    /// </summary>
    public void HandpanChanged()
    {
        TuneDownMenuItem!.IsEnabled = true;
        TuneUpMenuItem!.IsEnabled = true;

        if (SelectedTrack != null)
            ChordChart.SetHandpan(SelectedTrack.Instrument);
    }
    
    /// <summary>
    /// Clears the online tab module and the file's published and review data, then removes one
    /// online-details item, searching from the end.
    /// </summary>
    public void RemoveOnlineTabInfo()
    {
        OnlineTab.SetTablature(null);
        FileInfo.PublishedTablature = null;
        FileInfo.ReviewData = null;

        for (var i = SideMenuItems.Count - 1; i >= 0; i--)
        {
            if (SideMenuItems[i].Item == ESideMenuItem.OnlineTabDetails)
            {
                SideMenuItems.RemoveAt(i);
                break;
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds the fixed menu: header, browse, separator, tune up and down, separator, save and
    /// edit. Saved handpans then go in sorted by name from index 1, directly under the header. For
    /// example, handpans named "B" and "A" land at indexes 1 and 2 as "A" then "B", which pushes
    /// Browse to index 3. The items added here carry the handpan Id as command parameter.
    /// </summary>
    protected async Task InitHandpanMenuAsync()
    {
        TuneDownMenuItem = new MenuItemViewModel(Editor.Handpan_TuneDown, Track.TuneDownCommand, null, true);
        TuneUpMenuItem = new MenuItemViewModel(Editor.Handpan_TuneUp, Track.TuneUpCommand, null, true);
        
        HandpanMenu = new ObservableCollection<MenuItemViewModel>
        {
            MenuItemViewModel.SectionHeader(Editor.Handpan_TransposeTo),
            new(Editor.Handpan_BrowseCollection, Track.BrowseHandpansCommand),
            MenuItemViewModel.Separator,
            TuneUpMenuItem,
            TuneDownMenuItem,
            MenuItemViewModel.Separator,
            new(Editor.Handpan_Save, Track.SaveHandpanCommand),
            new(Editor.Handpan_Edit, Track.EditHandpanCommand)
        };

        var userHandpans = await _handpanStore.GetHandpanItemsAsync();
        // With no saved handpans the menu keeps only the fixed entries.
        if (userHandpans.Count == 0)
            return;
        
        int i = 1;
        var orderedHandpans = userHandpans.OrderBy(h => h.Name);
        foreach (var userHandpan in orderedHandpans)
        {
            HandpanMenu.Insert(i, new MenuItemViewModel(userHandpan.Name, Track.QuickTransposeCommand, userHandpan.Id));
            i++;
        }
    }

    /// <summary>
    /// Finds a menu entry whose parameter is either the updated item or its Guid, since entries
    /// from InitHandpanMenuAsync hold the Id and entries from this handler hold the item. An
    /// unknown handpan is inserted at index 1, not in name order. A known one gets the new name and
    /// its parameter becomes the item.
    /// </summary>
    private void OnHandpanUpdated(HandpanUpdatedArgs e)
    {
        var item = e.Item;
        var id = item.Id;
        var existing = HandpanMenu.FirstOrDefault(item => item.CommandParameter is UserHandpanItem user &&
                                                          user.Id == id ||
                                                          item.CommandParameter is Guid handpanId &&
                                                          handpanId == id);
        if (existing == null)
        {
            HandpanMenu.Insert(1, new MenuItemViewModel(item.Name, Track.QuickTransposeCommand, item));
            return;
        }

        existing.Header = item.Name;
        existing.CommandParameter = item;
    }

    /// <summary>
    /// Matches on both parameter shapes, as OnHandpanUpdated does, and removes at most one entry.
    /// </summary>
    private void OnHandpanDeleted(Guid id)
    {
        for (int i = HandpanMenu.Count - 1; i >= 0; i--)
        {
            if (HandpanMenu[i].CommandParameter is UserHandpanItem user &&
                user.Id == id ||
                HandpanMenu[i].CommandParameter is Guid handpanId &&
                handpanId == id)
            {
                HandpanMenu.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Builds four items: sections, bundle or course manager depending on FileInfo.IsCourse, chords
    /// and display. A published tablature adds the online-details item at the top and selects it,
    /// and shows the bundle's tablature count as a badge on the bundle item. Otherwise a loaded
    /// bundle selects the bundle item.
    /// </summary>
    protected void InitSideMenu()
    {
        AddValueChangedHandler(nameof(SelectedSideMenuItem), SelectedSideMenuItemChanged);

        var bundleMenuItem = FileInfo.IsCourse
            ? new SideMenuItem(ESideMenuItem.CourseManager, Editor.SideMenu_Course, "list-music", this)
            : new SideMenuItem(ESideMenuItem.BundleManager, Editor.SideMenu_Bundle, "list-music", this);
        
        SideMenuItems = new ObservableCollection<SideMenuItem>
        {
            new(ESideMenuItem.Sections, Editor.SideMenu_Sections, "bookmark", this),
            bundleMenuItem,
            new(ESideMenuItem.Chords, Editor.SideMenu_Chords, "music", this),
            new(ESideMenuItem.Design, Editor.SideMenu_Display, "sliders", this),
        };

        if (FileInfo.PublishedTablature != null)
        {
            var onlineDetailsItem = new SideMenuItem(ESideMenuItem.OnlineTabDetails,
                Editor.SideMenu_OnlineTabDetails,
                "circle-info", this);
            
            SideMenuItems.Insert(0, onlineDetailsItem);
            SelectedSideMenuItem = onlineDetailsItem;
            if (BundleManager.Bundle != null)
                bundleMenuItem.Count = BundleManager.Bundle.TablaturesCount();
        }
        else if (BundleManager.Bundle != null)
        {
            SelectedSideMenuItem = bundleMenuItem;
        }
    }

    /// <summary>
    /// Marks only the selected item, then resets its count to 0 so the badge clears once the panel
    /// is opened.
    /// </summary>
    private void SelectedSideMenuItemChanged()
    {
        foreach (var item in SideMenuItems)
            item.IsSelected = item == SelectedSideMenuItem;

        if (SelectedSideMenuItem != null)
            SelectedSideMenuItem.Count = 0;
    }
    
    /// <summary>
    /// Undoes Activate's subscriptions and gives the view a last chance to report its scroll offset
    /// before the callback is dropped.
    /// </summary>
    public void Deactivate()
    {
        Playback.StopPlayback();
        _appSettings.NotationConventionChanged -= NotationConventionChanged;
        _appSettings.NumberingConventionChanged -= NumberingConventionChanged;
        _appSettings.NoteNameConventionChanged -= NoteNameConventionChanged;
        _appSettings.TablatureDesignPropertyChanged -= OnDesignPropertyChanged;
        _appSettings.TablatureFontScaleChanged -= OnTablatureFontScaleChanged;
        RequestScrollOffset?.Invoke();
        RequestScrollOffset = null;
    }

    /// <summary>
    /// Stops playback and reloads the percussive tags from the current setting before subscribing,
    /// so the tags match the setting even if it changed while inactive. Each Activate adds the five
    /// settings handlers and Deactivate removes them, so the two calls pair up. With a tablature
    /// loaded, visual bindings are reset, the selection scrolls to the viewport start, and each
    /// track's settings are reapplied.
    /// </summary>
    public void Activate()
    {
        Playback.StopPlayback();
        Edition.Activate();

        var useRenrozaNotation = _appSettings.Get(s => s.UseNotepanNotationConvention);
        UpdatePercussiveSoundsTags(useRenrozaNotation);
        
        _appSettings.NotationConventionChanged += NotationConventionChanged;
        _appSettings.NumberingConventionChanged += NumberingConventionChanged;
        _appSettings.NoteNameConventionChanged += NoteNameConventionChanged;
        _appSettings.TablatureDesignPropertyChanged += OnDesignPropertyChanged;
        _appSettings.TablatureFontScaleChanged += OnTablatureFontScaleChanged;

        if (Tablature != null)
        {
            Tablature.ResetVisualBindings();
            if (Tablature.Selection != null)
                Tablature.Selection.VerticalScrollBehavior = ScrollBehavior.ViewportStart;
            foreach (var track in Tablature.Tracks)
                Track.UpdateTrackSettings(track);
        }
    }

    /// <summary>
    /// The flag is flipped rather than set, so every font scale change raises a change whatever the
    /// current value is; OnDesignPropertyChanged works the same way.
    /// </summary>
    private void OnTablatureFontScaleChanged()
    {
        if (Tablature != null)
            Tablature.UpdateFontScale = !Tablature.UpdateFontScale;
    }

    private void OnDesignPropertyChanged()
    {
        if (Tablature != null)
            Tablature.UpdateDesignProperty = !Tablature.UpdateDesignProperty;
    }

    /// <summary>
    /// true picks the plain tag texts, false picks the inverse ones.
    /// </summary>
    private void UpdatePercussiveSoundsTags(bool useRenrozaConvention)
    {
        if (useRenrozaConvention)
        {
            DingShoulderTag = Editor.PercussiveSounds_DingShoulder_Tag;
            TakTag = Editor.PercussiveSounds_Tak_Tag;
        }
        else
        {
            DingShoulderTag = Editor.PercussiveSounds_DingShoulder_Tag_Inverse;
            TakTag = Editor.PercussiveSounds_Tak_Tag_Inverse;
        }
    }

    private void NoteNameConventionChanged(NoteNameConvention noteNameConvention) => OnConventionChanged();

    private void NumberingConventionChanged(HandpanNumberingConvention numberingConvention) => OnConventionChanged();

    private void NotationConventionChanged(bool useRenrozaNotation)
    {
        UpdatePercussiveSoundsTags(useRenrozaNotation);
        OnConventionChanged();
    }

    /// <summary>
    /// Any convention change reapplies each track's settings and flips the design flag so the
    /// tablature redraws its labels.
    /// </summary>
    private void OnConventionChanged()
    {
        if (Tablature != null)
        {
            foreach (var track in Tablature.Tracks)
                Track.UpdateTrackSettings(track);
            Tablature.UpdateDesignProperty = !Tablature.UpdateDesignProperty;
        }
    }

    /// <summary>
    /// Reapplies access from the account state; the task completes synchronously.
    /// </summary>
    private Task OnUserUpdated(UserUpdatedArgs args)
    {
        UpdateAccess(_userManager.IsAccountActive);
        return Task.CompletedTask;
    }

    private void UpdateAccess(bool hasPremium)
    {
        FileInfo.SetAccess(hasPremium);
        SetPermissions();
    }

    /// <summary>
    /// HandpanMenu is null before InitHandpanMenuAsync runs, so the icons are only updated once the
    /// menu exists. The lock icon appears on the first and last entries when the file cannot be
    /// edited now but could be with premium.
    /// </summary>
    private void SetPermissions()
    {
        SetCanEdit();
        BundleManager.SetCanEdit();
        if (HandpanMenu != null)
        {
            var showLockIcon = !FileInfo.CanEdit && FileInfo.CanEditIfPremium;
            HandpanMenu.First().ShowPremiumIcon = showLockIcon;
            HandpanMenu.Last().ShowPremiumIcon = showLockIcon;
        }
    }

    /// <summary>
    /// During playback the key lowers the speed ratio and passes the flag along. Otherwise true
    /// lowers the note nuance and false reduces beat subdivisions. PlusKeyPressedAsync does the
    /// reverse of each.
    /// </summary>
    private async Task MinusKeyPressedAsync(object parameter)
    {
        if (SelectedTrack == null || parameter is not bool change)
            return;
        if (IsPlaying)
            Playback.DecreaseSpeedRatio(change);
        else if (change)
            await Edition.IncreaseOrDecreaseNuanceAsync(false);
        else
            await Edition.ChangeBeatSubdivisionsAsync(false);
    }

    private async Task PlusKeyPressedAsync(object parameter)
    {
        if (SelectedTrack == null || parameter is not bool change)
            return;
        if (IsPlaying)
            Playback.IncreaseSpeedRatio(change);
        else if (change)
            await Edition.IncreaseOrDecreaseNuanceAsync(true);
        else
            await Edition.ChangeBeatSubdivisionsAsync(true);
    }

    /// <summary>
    /// Steps by 0.1; ZoomLevel's setter does the rounding and clamping.
    /// </summary>
    protected void Zoom(bool zoomIn)
    {
        if (zoomIn)
            ZoomLevel += 0.1;
        else
            ZoomLevel -= 0.1;
    }

    #endregion

    #region Select
    
    /// <summary>
    /// Returns early while Select is assigning the track. Keeps the bar position, moves to the
    /// first subdivision of that bar in the new track and keeps the note index, with defaults of
    /// bar 0 and note 1 when there is no selection. The new track needs at least that many bars.
    /// </summary>
    public void SelectedTrackChanged()
    {
        if (SelectedTrack == null || _ignoreSelectedTrackChangedCallback)
            return;

        int currentBarIndex = Selection?.SelectedBarIndex ?? 0;
        int newSubdivisionIndex = SelectedTrack.Bars[currentBarIndex].GetFirstSubdivision().Index;
        int currentNoteIndex = Selection?.SelectedNoteIndex ?? 1;

        HandpanChanged();

        Select(new Selection(SelectedTrack, newSubdivisionIndex, currentNoteIndex,
            ScrollBehavior.Immediate, ScrollBehavior.ViewportNone));
    }

    public void SelectInCurrentTrack(int subdivisionIndex, int noteIndex,
        ScrollBehavior verticalScrollBehavior = ScrollBehavior.Default,
        ScrollBehavior horizontalScrollBehavior = ScrollBehavior.Default)
    {
        Select(new Selection(SelectedTrack, subdivisionIndex, noteIndex, verticalScrollBehavior,
            horizontalScrollBehavior));
    }

    public void CellClicked(Vector3 hit, bool shiftPressed)
    {
        int subdivisionIndex = hit.SubdivisionIndex;
        int noteIndex = hit.NoteIndex;

        // Shift-click extends from the anchor, which is the corner opposite the current cursor.
        // For example, with subdivisions 4 to 10 selected and the cursor at 10, the anchor is 4; a
        // shift-click at subdivision 2 gives a range of 2 to 10 with the cursor at 2. Note indexes
        // use the same rule.
        if (shiftPressed)
        {
            int fromSubdivisionIndex, toSubdivisionIndex, fromNoteIndex, toNoteIndex;
            if (Selection.IsMultiSelection)
            {
                var otherSubdivisionIndex = Selection.SelectedSubdivisionIndex == Selection.FromSubdivisionIndex
                    ? Selection.ToSubdivisionIndex
                    : Selection.FromSubdivisionIndex;
                var otherNoteIndex = Selection.SelectedNoteIndex == Selection.FromNoteIndex
                    ? Selection.ToNoteIndex
                    : Selection.FromNoteIndex;
                fromSubdivisionIndex = Math.Min(subdivisionIndex, otherSubdivisionIndex);
                toSubdivisionIndex = Math.Max(subdivisionIndex, otherSubdivisionIndex);
                fromNoteIndex = Math.Min(noteIndex, otherNoteIndex);
                toNoteIndex = Math.Max(noteIndex, otherNoteIndex);
            }
            else
            {
                fromSubdivisionIndex = Math.Min(subdivisionIndex, SelectedSubdivisionIndex);
                toSubdivisionIndex = Math.Max(subdivisionIndex, SelectedSubdivisionIndex);
                fromNoteIndex = Math.Min(noteIndex, SelectedNoteIndex);
                toNoteIndex = Math.Max(noteIndex, SelectedNoteIndex);
            }


            Select(new Selection(SelectedTrack, subdivisionIndex, noteIndex, fromSubdivisionIndex, toSubdivisionIndex,
                fromNoteIndex, toNoteIndex, ScrollBehavior.EnsureVisible, ScrollBehavior.EnsureVisible));
        }
        else
            Select(new Selection(SelectedTrack, subdivisionIndex, noteIndex, ScrollBehavior.EnsureVisible,
                ScrollBehavior.EnsureVisible));
    }

    /// <summary>
    /// Normalises the dragged rectangle and places the cursor at the end point. For example,
    /// dragging from subdivision 8, note 3 to subdivision 5, note 1 selects subdivisions 5 to 8 and
    /// notes 1 to 3, with the cursor at 5, note 1.
    /// </summary>
    public void EndClickAndDrag(Vector3 from, Vector3 to)
    {
        int fromSubdivisionIndex = Math.Min(from.SubdivisionIndex, to.SubdivisionIndex);
        int toSubdivisionIndex = Math.Max(from.SubdivisionIndex, to.SubdivisionIndex);
        int fromNoteIndex = Math.Min(from.NoteIndex, to.NoteIndex);
        int toNoteIndex = Math.Max(from.NoteIndex, to.NoteIndex);

        var selection = new Selection(SelectedTrack, to.SubdivisionIndex, to.NoteIndex,
            fromSubdivisionIndex, toSubdivisionIndex, fromNoteIndex, toNoteIndex,
            ScrollBehavior.EnsureVisible, ScrollBehavior.EnsureVisible);

        Select(selection);
    }

    public virtual void Select(Selection selection)
    {
        if (selection == null)
            return;
        
        // Closes any open input composition before the selection moves.
        Edition.EndInputCompositionWindow();

        if (selection == Selection) // if not a new selection, apply copy to force redraw
            Tablature.Selection = selection.Copy();
        else // set new selection
            Tablature.Selection = selection;

        var trackChanged = selection.Track != Tablature.SelectedTrack;
        // Raised around the track assignment so that SelectedTrackChanged returns early instead of
        // building a second selection. The cached subdivision, note and bar are then read from the
        // new Selection, which now comes through Tablature.
        _ignoreSelectedTrackChangedCallback = true;
        Tablature.SelectedTrack = selection.Track;
        SelectedSubdivision = Selection.SelectedSubdivision;
        SelectedNote = SelectedSubdivision[Selection.SelectedNoteIndex];
        SelectedBar = SelectedSubdivision.BeatSubdivision.Beat.Bar;
        _ignoreSelectedTrackChangedCallback = false;
        
        // Needs the selected track to have an instrument.
        CurrentHandpanName = SelectedTrack.Instrument!.Name;

        // Refreshes everything tied to the selected cell. HandpanChanged runs only when the track
        // changed, to reset the tune items and the chord chart handpan.
        ChordChart.ClearChord();
        HighlightHandpanNotes();
        Edition.SetTempoAtSelectedBeat();
        Edition.SetNuanceLevelSilently(SelectedNote.Velocity);
        Sections.UpdateSelection();
        
        if (trackChanged)
            HandpanChanged();
        
        // Marks as current only the fill colours equal to the selected note's background.
        foreach (var fill in AvailableFillColors)
            fill.IsCurrent = SelectedNote.Background == fill.FillColor;
    }

    #endregion

    #region Fields

    private double _scrollOffset_Y;
    private double _sideMenuWidth = 320;
    private FillColorViewModel _lastUsedFillColor = default!;

    private ObservableCollection<SideMenuItem> _sideMenuItems = default!;
    private SideMenuItem? _selectedSideMenuItem;
    private string _dingShoulderTag = default!;
    private string _takTag = default!;
    /// <summary>
    /// True only while Select assigns the track.
    /// </summary>
    private bool _ignoreSelectedTrackChangedCallback;
    private bool _refocus;
    private SimpleNotificationViewModel _notification = new();
    private OpenFileInfo _fileInfo = default!;
    private TablatureViewModel _tablature = default!;
    private TablatureDisplayMode _displayMode;
    private bool _showSelection = true;
    private TablatureNote? _selectedNote;
    private SplitSubdivision? _selectedSubdivision;
    private Bar? _selectedBar;
    private EditorModule_File _fileModule = default!;
    private EditorModule_Navigation _navigationModule= default!;
    private EditorModule_Playback _playbackModule= default!;
    private EditorModule_SectionManager _sectionsModule= default!;
    private EditorModule_BundleManager _bundleManager= default!;
    private EditorModule_OnlineTab _onlineTab= default!;
    private EditorModule_Edition _editingModule = default!;
    private EditorModule_Track _trackModule= default!;
    private EditorChordsViewModel _chordChart= default!;
    private bool _isPlaying;
    private bool _canZoomIn = true;
    private bool _canZoomOut = true;
    private ObservableCollection<MenuItemViewModel> _handpanMenu = default!;
    private List<FillColorViewModel> _availableFillColors = default!;

    /// <summary>
    /// Star sizes 24 and 16 give the tablature and handpan rows a 3 to 2 share of the star-sized
    /// space.
    /// </summary>
    private GridLength _tablaturePresenterHeight = new(24, GridUnitType.Star);
    private GridLength _handpanPresenterHeight = new(16, GridUnitType.Star);
    
    private EditorSettingsViewModel _settings = default!;
    private Action? _requestNewScrollOffset;
    private bool _isDragging;
    private bool _canEffectivelyEdit;
    private string _currentHandpanName = default!;
    private ICommand _plusKeyCommand = default!;
    private ICommand _minusKeyCommand = default!;
    private ICommand _zoomInCommand = default!;
    private ICommand _zoomOutCommand = default!;
    private ICommand _getPremiumCommand = default!;
    private ICommand _closeSideMenuCommand = default!;
    /// <summary>
    /// Set only by the service constructor; the parameterless constructor leaves these null.
    /// </summary>
    private readonly ApplicationSettings _appSettings = default!;
    private readonly UserManager _userManager = default!;
    private readonly HandpanStore _handpanStore = default!;

    #endregion
}

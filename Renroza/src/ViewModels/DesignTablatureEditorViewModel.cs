/*
 * Builds an editor view model filled with fixed sample data, so the editor views can render
 * without a loaded file or live services. The constructor creates design versions of the editor's
 * modules and seeds one bundle and a tablature with its first track selected. It also opens the
 * first side menu item and fills a sample handpan menu. The file-access flags come from the
 * virtual DesignFileInfo, which this constructor calls first. The Course and Free variants
 * override only that method to show read-only states, and Free also turns off editing on its
 * bundle manager.
 */
using System.Collections.ObjectModel;
using Renroza.Core;

namespace Renroza.ViewModels;

public class DesignTablatureEditorViewModel : TablatureEditorViewModel
{
    /// <summary>
    /// Selection changes are ignored on the design surface, so the base selection handling is never
    /// reached through this override.
    /// </summary>
    public override void Select(Selection selection) { }
    
    public DesignTablatureEditorViewModel()
    {
        // Called before anything else in the constructor; because it is virtual, a subclass
        // override runs here, ahead of that subclass's own constructor body.
        DesignFileInfo();

        CloseSideMenuCommand = new RelayCommand(() =>
        {
            SelectedSideMenuItem = null;
        });

        DingShoulderTag = Localization.Editor.PercussiveSounds_DingShoulder_Tag;
        TakTag = Localization.Editor.PercussiveSounds_Tak_Tag;

        Settings = new DesignEditorSettingsViewModel();
        CanEffectivelyEdit = true;
        // The first color starts both as the last used fill and as the one flagged current, so the
        // palette shows a chosen color from the start.
        AvailableFillColors = FillColorViewModel.GetList(this);
        LastUsedFillColor = AvailableFillColors[0];
        AvailableFillColors[0].IsCurrent = true;

        File = new DesignEditorModule_File(this);
        Playback = new DesignEditorModule_Playback(this);
        Edition = new DesignEditorModule_Edition(this);
        Navigation = new DesignEditorModule_Navigation(this);
        Track = new DesignEditorModule_Track(this);
        Sections = new DesignEditorModule_SectionManager(this);
        BundleManager = new DesignEditorModule_BundleManager(this);
        OnlineTab = new DesignEditorModule_OnlineTab(this);
        ChordChart = new EditorChordsViewModel(this, new DesignChordChartViewModel());

        ZoomInCommand = new RelayCommand(() => Zoom(true));
        ZoomOutCommand = new RelayCommand(() => Zoom(false));

        PlusKeyCommand = new DummyCommand();
        MinusKeyCommand = new DummyCommand();
        GetPremiumCommand = new DummyCommand();


        var bundle = new DesignBundleViewModel(BundleManager);
        BundleManager.InitializeBundle(bundle);
        Tablature = new DesignTablatureViewModel(this);
        // Picks the first sample track, so the views open with a track and a selection already
        // set.
        Tablature.SelectedTrack = Tablature.Tracks[0];
        Tablature.Selection = new Selection(SelectedTrack, 0, 1);


        // Runs before the side menu items are indexed below; the second item then gets a count of
        // 2, and the first is both flagged selected and set as the open item.
        InitSideMenu();
        SideMenuWidth = 300;
        SideMenuItems[1].Count = 2;
        SideMenuItems[0].IsSelected = true;
        SelectedSideMenuItem = SideMenuItems[0];

        var previous = MenuItemViewModel.SectionHeader(Localization.Editor.Handpan_TransposeTo);
        previous.ShowPremiumIcon = true;

        // The three scale names share one quick-transpose command; the tune up and tune down
        // entries pass null and true as extra arguments, and the edit entry carries the premium
        // icon like the header.
        HandpanMenu = new ObservableCollection<MenuItemViewModel>
        {
            previous,
            new MenuItemViewModel("D Aegean 18", Track.QuickTransposeCommand),
            new MenuItemViewModel("F Low Pygmy 19", Track.QuickTransposeCommand),
            new MenuItemViewModel("D Kurd 9", Track.QuickTransposeCommand),
            new MenuItemViewModel(Localization.Editor.Handpan_BrowseCollection, Track.BrowseHandpansCommand),
            MenuItemViewModel.Separator,
            new MenuItemViewModel(Localization.Editor.Handpan_TuneUp, Track.TuneUpCommand, null, true),
            new MenuItemViewModel(Localization.Editor.Handpan_TuneDown, Track.TuneDownCommand, null, true),
            MenuItemViewModel.Separator,
            new MenuItemViewModel(Localization.Editor.Handpan_Save, Track.SaveHandpanCommand),
            new MenuItemViewModel(Localization.Editor.Handpan_Edit, Track.EditHandpanCommand){ShowPremiumIcon = true},
        };

        CurrentHandpanName = "F# Kurd 20";
    }

    protected virtual void DesignFileInfo()
    {
        FileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.New,
            AccessToken = "DefaultAccessToken",
            FileName = Core.Localization.Common.Untitled,
            HasChangesToSave = true,
            CanEdit = true,
            CanEditStructure = true
        };
    }
}

public class DesignTablatureEditorViewModel_Course : DesignTablatureEditorViewModel
{
    public DesignTablatureEditorViewModel_Course() { }

    /// <summary>
    /// Course files open with every edit flag off, including the premium one, and report nothing to
    /// save.
    /// </summary>
    protected override void DesignFileInfo()
    {
        FileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.Course,
            AccessToken = "DefaultAccessToken",
            FileName = Core.Localization.Common.Untitled,
            HasChangesToSave = false,
            CanEdit = false,
            CanEditStructure = false,
            CanEditIfPremium = false
        };
    }
}

public class DesignTablatureEditorViewModel_Free : DesignTablatureEditorViewModel
{
    public DesignTablatureEditorViewModel_Free()
    {
        // Runs after the base constructor has created the design bundle manager, so the property
        // can be set on it here.
        BundleManager.CanEffectivelyEdit = false;
    }

    /// <summary>
    /// Library files cannot be edited directly but can be edited with premium, and they still
    /// report changes to save.
    /// </summary>
    protected override void DesignFileInfo()
    {
        FileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.TabLibrary,
            AccessToken = "DefaultAccessToken",
            FileName = Core.Localization.Common.Untitled,
            HasChangesToSave = true,
            CanEdit = false,
            CanEditStructure = false,
            CanEditIfPremium = true
        };
    }
}

/*
 * Backs a page and dialog content that lists the user's stored handpans beside a catalog of
 * handpans, shows one selected instrument with its chord chart, and runs the create, edit,
 * duplicate, tune, save and delete actions plus the admin catalog actions. Loading reads the
 * personal list from HandpanStore while the catalog request runs at the same time. Full sorted
 * lists stay in private fields, and the bound ObservableCollections hold the filtered view that
 * DoSearch rebuilds. Selecting an item in either list clears the other, fetches the full handpan
 * asynchronously, and passes it through SetSelectedHandpan and then SetFlags, which keep the
 * option toggles, chord chart and button flags in step. Store events and the change handlers
 * registered in the constructor keep the lists and settings current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Handpan;
using Handpan = Renroza.Localization.Handpan;

namespace Renroza.ViewModels;

/// <summary>
/// View model for the collection of handpans.
/// </summary>
public class HandpanCollectionViewModel : HomePageViewModel, IDialogContent, IHandpanHost
{
    /// <summary>
    /// Read once from the authorization service in the constructor. SetFlags uses it to decide
    /// which catalog actions are offered, while the bound IsAdmin property carries the same value
    /// for the view.
    /// </summary>
    protected bool _isAdmin;
    /// <summary>
    /// Full catalog sorted by name. It is the source every search filters into CatalogHandpans, and
    /// it stays empty when the catalog load returns no items.
    /// </summary>
    private List<CatalogHandpanItemViewModel> _catalog = new();
    /// <summary>
    /// Full personal list sorted by name at load time. Items added later by store events are
    /// appended at the end. Searches filter this list into PersonalHandpans.
    /// </summary>
    private List<UserHandpanItemViewModel> _personalHandpans = new();
    /// <summary>
    /// Id of the catalog entry behind the shown handpan. The selection handlers keep at most one of
    /// this and _selectedPersonalId set. It outlives the list item being filtered out, so clearing
    /// a search can reselect the entry.
    /// </summary>
    private Guid? _selectedCatalogId;
    /// <summary>
    /// Id of the stored handpan behind the shown one. When it is set, edits are written back to the
    /// store and the save button acts as delete. When it is null, edits stay on screen only.
    /// </summary>
    private Guid? _selectedPersonalId;
    /// <summary>
    /// Last text DoSearch actually applied. Empty means no search is active, so the next non-empty
    /// search first records the side menu state.
    /// </summary>
    private string _previousSearchText = string.Empty;
    /// <summary>
    /// Cancelled on every keystroke so that only the latest debounced search runs.
    /// </summary>
    private CancellationTokenSource? _searchCts;
    /// <summary>
    /// Side menu state captured when a search starts, restored when the search text becomes empty
    /// again.
    /// </summary>
    private SideMenuState _sideMenuStatePreSearch = SideMenuState.PersonalThenCatalog;

    /// <summary>
    /// The filtered view that the lists bind to. DoSearch clears and refills it in place rather
    /// than replacing it.
    /// </summary>
    private ObservableCollection<UserHandpanItemViewModel> _shownPersonalHandpans = new();
    private ObservableCollection<CatalogHandpanItemViewModel> _shownCatalogHandpans = new();
    private UserHandpanItemViewModel? _selectedPersonalHandpan;
    private CatalogHandpanItemViewModel? _selectedCatalogHandpan;
    private HandpanViewModel? _selectedHandpan;
    private NoContentViewModel _noContent = new();
    private ChordChartViewModel? _chordChart;
    private NumberingConventionItem? _selectedNumberingConvention;
    private bool _isFirstNoteCentered;
    private bool _useCustomNumbering;
    private string _searchText = string.Empty;
    private SideMenuState _sideMenuState = SideMenuState.PersonalThenCatalog;
    private string? _okButtonText;
    private string? _title;
    private bool _isLoading;
    private bool _showNoPersonalHandpanMessage;
    private bool _showCatalogErrorMessage;
    private bool _isHandpanSaved;
    private bool _canUploadToCatalog;
    private bool _canUpdateOrDeleteCatalog;
    private bool _canTuneUp;
    private bool _canTuneDown;
    /// <summary>
    /// Backing field for the bindable IsAdmin property, kept apart from _isAdmin. Both receive the
    /// same value in the constructor.
    /// </summary>
    private bool _isAdminFlag;
    private ICommand? _createHandpanCommand;
    private ICommand? _editHandpanCommand;
    private ICommand? _duplicateHandpanCommand;
    private ICommand? _saveOrDeleteHandpanCommand;
    private ICommand? _uploadNewCatalogHandpanCommand;
    private ICommand? _uploadCurrentCatalogHandpanCommand;
    private ICommand? _updateCatalogHandpanCommand;
    private ICommand? _deleteCatalogHandpanCommand;
    private ICommand? _tuneUpCommand;
    private ICommand? _tuneDownCommand;
    private ICommand? _resetSearchCommand;

    /// <summary>
    /// Only the full constructor assigns these services. The parameterless constructor leaves them
    /// null and fills only NumberingConventions.
    /// </summary>
    private readonly ApplicationSettings _appSettings = null!;
    private readonly HandpanStore _handpanStore = null!;
    private readonly HandpanCatalogService _catalogService = null!;
    private readonly IDialogManager _dialogManager = null!;
    private readonly Renroza.Services.Notification.ToastManager _toastManager = null!;
    private readonly Renroza.Services.Audio.IAudioEngine _audioEngine = null!;

    /// <summary>
    /// Replaced as a whole only on load. Search, delete and update handlers change its contents in
    /// place.
    /// </summary>
    public ObservableCollection<UserHandpanItemViewModel> PersonalHandpans
    {
        get => _shownPersonalHandpans;
        set
        {
            if (Equals(_shownPersonalHandpans, value))
            {
                return;
            }

            _shownPersonalHandpans = value;
            OnPropertyChanged(nameof(PersonalHandpans));
        }
    }

    public ObservableCollection<CatalogHandpanItemViewModel> CatalogHandpans
    {
        get => _shownCatalogHandpans;
        set
        {
            if (Equals(_shownCatalogHandpans, value))
            {
                return;
            }

            _shownCatalogHandpans = value;
            OnPropertyChanged(nameof(CatalogHandpans));
        }
    }

    /// <summary>
    /// Runs the selection handler before raising the change. That handler sets
    /// SelectedCatalogHandpan to null, which re-enters the other setter, but the null check there
    /// returns at once. Assigning the same item does nothing, so forcing a refetch needs a null
    /// assignment first.
    /// </summary>
    public UserHandpanItemViewModel? SelectedPersonalHandpan
    {
        get => _selectedPersonalHandpan;
        set
        {
            if (Equals(_selectedPersonalHandpan, value))
            {
                return;
            }

            _selectedPersonalHandpan = value;
            OnSelectedPersonalHandpanChanged();
            OnPropertyChanged(nameof(SelectedPersonalHandpan));
        }
    }

    /// <summary>
    /// Same pattern as SelectedPersonalHandpan. Its handler clears the personal selection and loads
    /// the catalog entry's full data.
    /// </summary>
    public CatalogHandpanItemViewModel? SelectedCatalogHandpan
    {
        get => _selectedCatalogHandpan;
        set
        {
            if (Equals(_selectedCatalogHandpan, value))
            {
                return;
            }

            _selectedCatalogHandpan = value;
            OnSelectedCatalogHandpanChanged();
            OnPropertyChanged(nameof(SelectedCatalogHandpan));
        }
    }

    /// <summary>
    /// The instrument on display. It is normally assigned through SetSelectedHandpan, which also
    /// syncs the option toggles, the tune flags and the chord chart. A direct assignment skips
    /// those steps.
    /// </summary>
    public HandpanViewModel? SelectedHandpan
    {
        get => _selectedHandpan;
        set
        {
            if (Equals(_selectedHandpan, value))
            {
                return;
            }

            _selectedHandpan = value;
            OnPropertyChanged(nameof(SelectedHandpan));
        }
    }

    public NoContentViewModel NoContent
    {
        get => _noContent;
        set
        {
            if (Equals(_noContent, value))
            {
                return;
            }

            _noContent = value;
            OnPropertyChanged(nameof(NoContent));
        }
    }

    public ChordChartViewModel? ChordChart
    {
        get => _chordChart;
        set
        {
            if (Equals(_chordChart, value))
            {
                return;
            }

            _chordChart = value;
            OnPropertyChanged(nameof(ChordChart));
        }
    }

    /// <summary>
    /// Filled by both constructors from NumberingConventionItem.GetItems(). The full constructor
    /// indexes it at 0 as its fallback, so it must not be empty.
    /// </summary>
    public List<NumberingConventionItem> NumberingConventions { get; }

    /// <summary>
    /// A user change runs NumberingConventionChanged, which saves the choice and renumbers the
    /// shown handpan.
    /// </summary>
    public NumberingConventionItem? SelectedNumberingConvention
    {
        get => _selectedNumberingConvention;
        set
        {
            if (Equals(_selectedNumberingConvention, value))
            {
                return;
            }

            _selectedNumberingConvention = value;
            OnPropertyChanged(nameof(SelectedNumberingConvention));
        }
    }

    /// <summary>
    /// A user change rebuilds the circle notes of the shown handpan. SetSelectedHandpan syncs this
    /// value from a newly selected handpan without running that rebuild.
    /// </summary>
    public bool IsFirstNoteCentered
    {
        get => _isFirstNoteCentered;
        set
        {
            if (_isFirstNoteCentered == value)
            {
                return;
            }

            _isFirstNoteCentered = value;
            OnPropertyChanged(nameof(IsFirstNoteCentered));
        }
    }

    /// <summary>
    /// A user change writes the value into the shown handpan and re-applies it. SetSelectedHandpan
    /// syncs it without triggering that.
    /// </summary>
    public bool UseCustomNumbering
    {
        get => _useCustomNumbering;
        set
        {
            if (_useCustomNumbering == value)
            {
                return;
            }

            _useCustomNumbering = value;
            OnPropertyChanged(nameof(UseCustomNumbering));
        }
    }

    /// <summary>
    /// Compared ordinally here, but SearchTextChanged compares case-insensitively against the last
    /// applied text. Changing "Abc" to "abc" therefore raises a change but queues no new search.
    /// </summary>
    public string SearchText
    {
        get => _searchText;
        set
        {
            if (string.Equals(_searchText, value, StringComparison.Ordinal))
            {
                return;
            }

            _searchText = value;
            OnPropertyChanged(nameof(SearchText));
        }
    }

    /// <summary>
    /// Assigning the current value raises nothing. Several handlers set NotInitialized and then the
    /// real value to force the view to re-apply it.
    /// </summary>
    public SideMenuState SideMenuState
    {
        get => _sideMenuState;
        set
        {
            if (_sideMenuState == value)
            {
                return;
            }

            _sideMenuState = value;
            OnPropertyChanged(nameof(SideMenuState));
        }
    }

    public string? OkButtonText
    {
        get => _okButtonText;
        set
        {
            if (string.Equals(_okButtonText, value, StringComparison.Ordinal))
            {
                return;
            }

            _okButtonText = value;
            OnPropertyChanged(nameof(OkButtonText));
        }
    }

    public string? Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
            {
                return;
            }

            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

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
            OnPropertyChanged(nameof(IsLoading));
        }
    }

    public bool ShowNoPersonalHandpanMessage
    {
        get => _showNoPersonalHandpanMessage;
        set
        {
            if (_showNoPersonalHandpanMessage == value)
            {
                return;
            }

            _showNoPersonalHandpanMessage = value;
            OnPropertyChanged(nameof(ShowNoPersonalHandpanMessage));
        }
    }

    public bool ShowCatalogErrorMessage
    {
        get => _showCatalogErrorMessage;
        set
        {
            if (_showCatalogErrorMessage == value)
            {
                return;
            }

            _showCatalogErrorMessage = value;
            OnPropertyChanged(nameof(ShowCatalogErrorMessage));
        }
    }

    /// <summary>
    /// Set by SetFlags to true only when the shown handpan came from the personal list, that is,
    /// when _selectedPersonalId has a value.
    /// </summary>
    public bool IsHandpanSaved
    {
        get => _isHandpanSaved;
        set
        {
            if (_isHandpanSaved == value)
            {
                return;
            }

            _isHandpanSaved = value;
            OnPropertyChanged(nameof(IsHandpanSaved));
        }
    }

    public bool CanUploadToCatalog
    {
        get => _canUploadToCatalog;
        set
        {
            if (_canUploadToCatalog == value)
            {
                return;
            }

            _canUploadToCatalog = value;
            OnPropertyChanged(nameof(CanUploadToCatalog));
        }
    }

    public bool CanUpdateOrDeleteCatalog
    {
        get => _canUpdateOrDeleteCatalog;
        set
        {
            if (_canUpdateOrDeleteCatalog == value)
            {
                return;
            }

            _canUpdateOrDeleteCatalog = value;
            OnPropertyChanged(nameof(CanUpdateOrDeleteCatalog));
        }
    }

    /// <summary>
    /// Reset to true for every newly shown handpan and set to false after a failed tune-up attempt.
    /// The button is therefore disabled only until the next selection or edit.
    /// </summary>
    public bool CanTuneUp
    {
        get => _canTuneUp;
        set
        {
            if (_canTuneUp == value)
            {
                return;
            }

            _canTuneUp = value;
            OnPropertyChanged(nameof(CanTuneUp));
        }
    }

    public bool CanTuneDown
    {
        get => _canTuneDown;
        set
        {
            if (_canTuneDown == value)
            {
                return;
            }

            _canTuneDown = value;
            OnPropertyChanged(nameof(CanTuneDown));
        }
    }

    /// <summary>
    /// Bindable copy of the admin check, set once in the constructor.
    /// </summary>
    public bool IsAdmin
    {
        get => _isAdminFlag;
        set
        {
            if (_isAdminFlag == value)
            {
                return;
            }

            _isAdminFlag = value;
            OnPropertyChanged(nameof(IsAdmin));
        }
    }

    /// <summary>
    /// The command properties are assigned once in the constructor. Their setters still raise
    /// changes so bindings update.
    /// </summary>
    public ICommand? CreateHandpanCommand
    {
        get => _createHandpanCommand;
        set
        {
            if (Equals(_createHandpanCommand, value))
            {
                return;
            }

            _createHandpanCommand = value;
            OnPropertyChanged(nameof(CreateHandpanCommand));
        }
    }

    public ICommand? EditHandpanCommand
    {
        get => _editHandpanCommand;
        set
        {
            if (Equals(_editHandpanCommand, value))
            {
                return;
            }

            _editHandpanCommand = value;
            OnPropertyChanged(nameof(EditHandpanCommand));
        }
    }

    public ICommand? DuplicateHandpanCommand
    {
        get => _duplicateHandpanCommand;
        set
        {
            if (Equals(_duplicateHandpanCommand, value))
            {
                return;
            }

            _duplicateHandpanCommand = value;
            OnPropertyChanged(nameof(DuplicateHandpanCommand));
        }
    }

    public ICommand? SaveOrDeleteHandpanCommand
    {
        get => _saveOrDeleteHandpanCommand;
        set
        {
            if (Equals(_saveOrDeleteHandpanCommand, value))
            {
                return;
            }

            _saveOrDeleteHandpanCommand = value;
            OnPropertyChanged(nameof(SaveOrDeleteHandpanCommand));
        }
    }

    public ICommand? UploadNewCatalogHandpanCommand
    {
        get => _uploadNewCatalogHandpanCommand;
        set
        {
            if (Equals(_uploadNewCatalogHandpanCommand, value))
            {
                return;
            }

            _uploadNewCatalogHandpanCommand = value;
            OnPropertyChanged(nameof(UploadNewCatalogHandpanCommand));
        }
    }

    public ICommand? UploadCurrentCatalogHandpanCommand
    {
        get => _uploadCurrentCatalogHandpanCommand;
        set
        {
            if (Equals(_uploadCurrentCatalogHandpanCommand, value))
            {
                return;
            }

            _uploadCurrentCatalogHandpanCommand = value;
            OnPropertyChanged(nameof(UploadCurrentCatalogHandpanCommand));
        }
    }

    public ICommand? UpdateCatalogHandpanCommand
    {
        get => _updateCatalogHandpanCommand;
        set
        {
            if (Equals(_updateCatalogHandpanCommand, value))
            {
                return;
            }

            _updateCatalogHandpanCommand = value;
            OnPropertyChanged(nameof(UpdateCatalogHandpanCommand));
        }
    }

    public ICommand? DeleteCatalogHandpanCommand
    {
        get => _deleteCatalogHandpanCommand;
        set
        {
            if (Equals(_deleteCatalogHandpanCommand, value))
            {
                return;
            }

            _deleteCatalogHandpanCommand = value;
            OnPropertyChanged(nameof(DeleteCatalogHandpanCommand));
        }
    }

    public ICommand? TuneUpCommand
    {
        get => _tuneUpCommand;
        set
        {
            if (Equals(_tuneUpCommand, value))
            {
                return;
            }

            _tuneUpCommand = value;
            OnPropertyChanged(nameof(TuneUpCommand));
        }
    }

    public ICommand? TuneDownCommand
    {
        get => _tuneDownCommand;
        set
        {
            if (Equals(_tuneDownCommand, value))
            {
                return;
            }

            _tuneDownCommand = value;
            OnPropertyChanged(nameof(TuneDownCommand));
        }
    }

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
            OnPropertyChanged(nameof(ResetSearchCommand));
        }
    }

    /// <summary>
    /// Fills only the numbering list. No services, commands or store subscriptions are set up.
    /// </summary>
    public HandpanCollectionViewModel()
    {
        NumberingConventions = NumberingConventionItem.GetItems();
    }

    public HandpanCollectionViewModel(ApplicationSettings appSettings, HandpanStore handpanStore,
        HandpanCatalogService catalog,
        IAuthorizationService authorizationService, IDialogManager dialogManager,
        Renroza.Services.Notification.ToastManager toastManager, Renroza.Services.Audio.IAudioEngine audioEngine,
        ChordChartViewModel chordChart)
    {
        _appSettings = appSettings;
        _handpanStore = handpanStore;
        _catalogService = catalog;
        _dialogManager = dialogManager;
        _toastManager = toastManager;
        _audioEngine = audioEngine;
        // Evaluated once, so a change in rights during the lifetime of this view model is not
        // picked up.
        _isAdmin = authorizationService.IsAdmin();
        IsAdmin = _isAdmin;
        ChordChart = chordChart;

        CreateHandpanCommand = new AsyncCommand(CreateHandpanAsync, false);
        EditHandpanCommand = new AsyncCommand(EditHandpanAsync, false);
        DuplicateHandpanCommand = new AsyncCommand(DuplicateHandpanAsync, false);
        SaveOrDeleteHandpanCommand = new AsyncCommand(SaveOrDeleteHandpanAsync, false);
        UploadNewCatalogHandpanCommand = new AsyncCommand(UploadNewCatalogHandpanAsync, false);
        UploadCurrentCatalogHandpanCommand = new AsyncCommand(UploadCurrentCatalogHandpanAsync, false);
        UpdateCatalogHandpanCommand = new AsyncCommand(UpdateCatalogHandpanAsync, false);
        DeleteCatalogHandpanCommand = new AsyncCommand(DeleteCatalogHandpanAsync, false);
        // Both tune commands share TuneUpOrDownAsync, and only the direction flag differs.
        TuneUpCommand = new AsyncCommand(async () => { await TuneUpOrDownAsync(true); }, false);
        TuneDownCommand = new AsyncCommand(async () => { await TuneUpOrDownAsync(false); }, false);
        ResetSearchCommand = new RelayCommand(ResetSearch);

        // Keeps the personal list current when the store saves or deletes a handpan from anywhere.
        // Dispose removes these handlers.
        _handpanStore.HandpanUpdated += OnPersonalHandpanUpdated;
        _handpanStore.HandpanDeleted += OnPersonalHandpanDeleted;

        // Restores the saved numbering convention. When no item matches it, the first item in the
        // list is used.
        HandpanNumberingConvention numberingConvention =
            appSettings.Get<HandpanNumberingConvention>(s => s.NumberingConvention);

        NumberingConventions = NumberingConventionItem.GetItems();
        // Assigned before its change handler is registered below.
        SelectedNumberingConvention =
            NumberingConventions.FirstOrDefault(c => c.Convention == numberingConvention) ??
            NumberingConventions[0];

        // These handlers run when the named properties change. SetSelectedHandpan uses
        // SkipNextValueChanged to suppress them for its own syncing writes.
        AddValueChangedHandler(nameof(SearchText), SearchTextChanged);
        AddValueChangedHandler(nameof(IsFirstNoteCentered), IsFirstNoteCenteredChanged);
        AddValueChangedHandler(nameof(UseCustomNumbering), UseCustomNumberingChanged);
        AddValueChangedHandler(nameof(SelectedNumberingConvention), NumberingConventionChanged);
    }

    /// <summary>
    /// Unsubscribes from the store so its events no longer reach this instance, and disposes the
    /// chord chart that was injected in the constructor.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        _handpanStore.HandpanUpdated -= OnPersonalHandpanUpdated;
        _handpanStore.HandpanDeleted -= OnPersonalHandpanDeleted;
        ChordChart!.Dispose();
    }

    /// <summary>
    /// Blocks confirmation while nothing is shown: it raises an error toast and returns true in
    /// that case.
    /// </summary>
    public bool HasError()
    {
        if (SelectedHandpan == null)
        {
            _toastManager.Error(Editor.Overlay_Error_SelectInstrument);
        }

        return SelectedHandpan == null;
    }

    /// <summary>
    /// A note with its own sample plays that sample at 0.7 volume. Other notes are mapped by type:
    /// a tak slap uses the shared slap sample, and fist and ding-tonefield notes use the shown
    /// handpan's sound names. Any other type, or a missing handpan, gives an empty name, which is
    /// still passed to Play at full volume.
    /// </summary>
    public void PlayNote(HandpanNoteViewModel note)
    {
        if (note.NoteSample != null)
        {
            _audioEngine.Play(note.NoteSample!, volume: 0.7f);
            return;
        }

        string sampleName = note.NoteType switch
        {
            EHandpanNoteType.TakSlap => Renroza.Services.Audio.SoundSamples.GetSampleName(Renroza.Services.Audio.PercussiveSound.Slap),
            EHandpanNoteType.Fist => SelectedHandpan?.GetFistSoundName() ?? string.Empty,
            EHandpanNoteType.DingTonefield => SelectedHandpan?.GetDingTonefieldSoundName() ?? string.Empty,
            _ => string.Empty
        };
        _audioEngine.Play(sampleName, volume: 1);
    }

    public override async Task LoadPageAsync()
    {
        await LoadWithHandpanAsync();
    }

    /// <summary>
    /// With a handpan argument, an already stored match is selected from the personal list by its
    /// id. An unknown handpan is shown as an unsaved copy instead. The catalog request starts
    /// before the personal items are awaited, so both loads run together.
    /// </summary>
    public async Task LoadWithHandpanAsync(HandpanViewModel? handpan = null)
    {
        Guid? id = null;
        if (handpan != null)
        {
            id = await _handpanStore.GetIdIfExistsAsync(handpan);
            if (!id.HasValue)
            {
                SetSelectedHandpan(handpan.Copy());
            }
        }

        IsLoading = true;
        Task<List<CatalogHandpanItem>> loadTask = _catalogService.GetAllItemsAsync();
        List<UserHandpanItem> items = await _handpanStore.GetHandpanItemsAsync();
        _personalHandpans = items.Select(h => new UserHandpanItemViewModel(h)).OrderBy(h => h.Name).ToList();
        PersonalHandpans = new ObservableCollection<UserHandpanItemViewModel>(_personalHandpans);
        // Runs only when nothing is shown yet, as when an unsaved copy was set above. The fallback
        // picks the first stored handpan in name order.
        if (SelectedHandpan == null)
        {
            if (id.HasValue)
            {
                SelectedPersonalHandpan = PersonalHandpans.FirstOrDefault(h => h.Id == id.Value);
            }
            else
            {
                SelectedPersonalHandpan = PersonalHandpans.FirstOrDefault();
            }
        }

        // Covers the cases where no selection handler runs, such as an empty personal list or an
        // unsaved copy. For an unsaved copy, SetFlags reports IsHandpanSaved as false.
        if (SelectedPersonalHandpan == null)
        {
            SetFlags();
        }

        // Awaited only after the personal list is in place, so stored handpans appear without
        // waiting for the catalog. An empty result is treated as a failed load and shows the
        // catalog error message.
        IEnumerable<CatalogHandpanItem> catalogHandpans = await loadTask;
        IsLoading = false;
        if (catalogHandpans.Any())
        {
            _catalog = catalogHandpans.Select(item => new CatalogHandpanItemViewModel(item)).OrderBy(item => item.Name).ToList();
            CatalogHandpans = new ObservableCollection<CatalogHandpanItemViewModel>(_catalog);
        }
        else
        {
            ShowCatalogErrorMessage = true;
        }
    }

    /// <summary>
    /// Async void because it runs from a property setter. The ids are switched before the await so
    /// that SetFlags and later handlers already see the new selection. A null fetch result leaves
    /// the previous handpan on screen but still recomputes the flags.
    /// </summary>
    protected virtual async void OnSelectedCatalogHandpanChanged()
    {
        if (SelectedCatalogHandpan == null)
        {
            return;
        }

        _selectedCatalogId = SelectedCatalogHandpan.Id;
        _selectedPersonalId = null;
        SelectedPersonalHandpan = null;
        Guid requestedId = SelectedCatalogHandpan.Id;
        CatalogHandpan? catalogHandpan = await _catalogService.GetAsync(requestedId);
        // A later catalog or personal selection changes _selectedCatalogId, so a stale result is
        // dropped here.
        if (_selectedCatalogId != requestedId)
        {
            return;
        }

        if (catalogHandpan != null)
        {
            HandpanViewModel handpan = MVVMConverter.ToViewModel(catalogHandpan);
            SetSelectedHandpan(handpan);
        }

        SetFlags();
    }

    protected virtual async void OnSelectedPersonalHandpanChanged()
    {
        if (SelectedPersonalHandpan == null)
        {
            return;
        }

        _selectedPersonalId = SelectedPersonalHandpan.Id;
        _selectedCatalogId = null;
        SelectedCatalogHandpan = null;
        // A rapid second selection can finish before this await returns, so the result is only
        // applied while its id is still the selected one.
        Guid requestedId = SelectedPersonalHandpan.Id;
        ClientUserHandpan? item = await _handpanStore.GetAsync(requestedId);
        if (_selectedPersonalId != requestedId)
        {
            return;
        }

        if (item != null)
        {
            HandpanViewModel handpan = MVVMConverter.ToViewModel(item);
            SetSelectedHandpan(handpan);
        }

        SetFlags();
    }

    /// <summary>
    /// Every handpan that becomes visible goes through here. It binds the handpan to this host,
    /// re-enables both tune buttons, and mirrors the handpan's option values into the toggles.
    /// SkipNextValueChanged stops that mirroring from rebuilding or re-saving the handpan.
    /// </summary>
    private void SetSelectedHandpan(HandpanViewModel viewModel)
    {
        viewModel.InitializeView(this, false);
        SelectedHandpan = viewModel;
        CanTuneUp = true;
        CanTuneDown = true;
        if (SelectedHandpan.IsFirstNoteCentered != IsFirstNoteCentered)
        {
            SkipNextValueChanged(nameof(IsFirstNoteCentered));
            IsFirstNoteCentered = SelectedHandpan.IsFirstNoteCentered;
        }

        if (SelectedHandpan.UseCustomNumbering != UseCustomNumbering)
        {
            SkipNextValueChanged(nameof(UseCustomNumbering));
            UseCustomNumbering = SelectedHandpan.UseCustomNumbering;
        }

        // ChordChart is non-null whenever the full constructor ran.
        ChordChart!.SetHandpan(SelectedHandpan);
    }

    /// <summary>
    /// Derives the view flags from the shown handpan and the selection ids. For example, an admin
    /// viewing a catalog entry gets IsHandpanSaved false, CanUpdateOrDeleteCatalog true and
    /// CanUploadToCatalog true. With nothing shown, every action flag is false and the
    /// empty-collection placeholder appears.
    /// </summary>
    private void SetFlags()
    {
        // The hint appears only when no handpans are stored at all and no search is active, not
        // when a search merely hides them all.
        ShowNoPersonalHandpanMessage =
            _personalHandpans.Count == 0 && string.IsNullOrEmpty(SearchText);

        if (SelectedHandpan == null)
        {
            NoContent.EmptyHandpanCollection(CreateHandpanCommand);
            IsHandpanSaved = false;
            CanUpdateOrDeleteCatalog = false;
            CanUploadToCatalog = false;
            return;
        }

        NoContent.Hide();
        IsHandpanSaved = _selectedPersonalId.HasValue;
        CanUpdateOrDeleteCatalog = _isAdmin && _selectedCatalogId.HasValue;
        // Uploading depends only on admin rights, so stored handpans and unsaved copies can be
        // uploaded as well.
        CanUploadToCatalog = _isAdmin;
    }

    /// <summary>
    /// The list is not changed here. The new item reaches it only through the store's
    /// HandpanUpdated event, which OnPersonalHandpanUpdated handles.
    /// </summary>
    private async Task CreateHandpanAsync()
    {
#pragma warning disable MA0026
        var editor = IoC.Get<HandpanEditorViewModel>();
#pragma warning restore MA0026
        editor.Initialize(null, false);
        editor.SaveButtonText = Editor.Handpan_Save;
        var dialog = new DialogViewModel { Content = editor, HideButtons = true, HideCloseButton = true };

        // A cancelled dialog returns false, and nothing is saved.
        if (!await _dialogManager.ShowAsync(dialog))
        {
            return;
        }

        HandpanViewModel handpan = editor.GetHandpan();
        // Results other than these three show no toast.
        switch (await _handpanStore.SaveNewAsync(handpan, false))
        {
            case HandpanSaveResult.Saved:
                _toastManager.Success(Handpan.Collection_Message_AddedToMyHandpans);
                break;
            case HandpanSaveResult.AlreadyExists:
                _toastManager.Info(Handpan.Collection_Message_AlreadyExists);
                break;
            case HandpanSaveResult.Error:
                _toastManager.AutomaticReport();
                break;
        }
    }

    /// <summary>
    /// Acts as a toggle. A handpan selected from the personal list is deleted, and any other shown
    /// handpan, catalog or unsaved, is stored as new. The lists then change through the store
    /// events.
    /// </summary>
    private async Task SaveOrDeleteHandpanAsync()
    {
        if (SelectedHandpan == null)
        {
            return;
        }

        if (_selectedPersonalId != null)
        {
            if (await _handpanStore.DeleteAsync(_selectedPersonalId.Value))
            {
                _toastManager.Success(Handpan.Collection_Message_RemovedFromMyHandpans);
            }
            else
            {
                _toastManager.AutomaticReport();
            }
        }
        else
        {
            switch (await _handpanStore.SaveNewAsync(SelectedHandpan, false))
            {
                case HandpanSaveResult.Saved:
                    _toastManager.Success(Handpan.Collection_Message_AddedToMyHandpans);
                    break;
                case HandpanSaveResult.AlreadyExists:
                    _toastManager.Info(Handpan.Collection_Message_AlreadyExists);
                    break;
                case HandpanSaveResult.Error:
                    _toastManager.AutomaticReport();
                    break;
            }
        }
    }

    /// <summary>
    /// The copy's name comes from the NameCopy format applied to the current name. A stored
    /// handpan's copy is saved as a new stored item. A catalog or unsaved handpan's copy is only
    /// shown as an unsaved selection, with no store write, so success stays true there.
    /// </summary>
    private async Task DuplicateHandpanAsync()
    {
        if (SelectedHandpan == null)
        {
            return;
        }

        HandpanViewModel handpan = SelectedHandpan.Copy();
        handpan.Name = string.Format(Renroza.Core.Localization.Common.NameCopy, SelectedHandpan.Name);
        bool success = true;
        if (_selectedPersonalId != null)
        {
            success = await _handpanStore.SaveNewAsync(handpan, false) == HandpanSaveResult.Saved;
        }
        else
        {
            SelectedCatalogHandpan = null;
            _selectedCatalogId = null;
            SetSelectedHandpan(handpan);
            SetFlags();
        }

        if (success)
        {
            _toastManager.Success(Handpan.Collection_Message_Duplicated, duration: 2);
        }
        else
        {
            _toastManager.AutomaticReport();
        }
    }

    /// <summary>
    /// Opens the editor on the shown handpan, then shows and persists the result through
    /// InternalEditHandpanAsync. The success toast appears only when a stored handpan was updated.
    /// Edits to catalog or unsaved handpans change the display only and drop the catalog selection.
    /// </summary>
    private async Task EditHandpanAsync()
    {
        if (SelectedHandpan == null)
        {
            return;
        }

#pragma warning disable MA0026
        var editor = IoC.Get<HandpanEditorViewModel>();
#pragma warning restore MA0026
        editor.Initialize(SelectedHandpan, false);
        var dialog = new DialogViewModel { Content = editor, HideButtons = true, HideCloseButton = true };

        if (!await _dialogManager.ShowAsync(dialog))
        {
            return;
        }

        HandpanViewModel handpan = editor.GetHandpan();
        if (await InternalEditHandpanAsync(handpan))
        {
            _toastManager.Success(Handpan.Collection_Message_ChangesSaved, duration: 2);
        }
    }

    /// <summary>
    /// A direction that cannot be applied shows an error and disables that button until another
    /// handpan is shown. Otherwise the tuned result goes through InternalEditHandpanAsync, so a
    /// stored handpan is also saved.
    /// </summary>
    private async Task TuneUpOrDownAsync(bool tuneUp)
    {
        if (SelectedHandpan == null)
        {
            return;
        }

        if (!HandpanStatics.CanTuneUpOrDown(SelectedHandpan.Notes, tuneUp))
        {
            string message = HandpanStatics.GetTuneUpOrDownErrorMessage(tuneUp);
            _toastManager.Error(message, duration: 5, width: 450);
            if (tuneUp)
            {
                CanTuneUp = false;
            }
            else
            {
                CanTuneDown = false;
            }

            return;
        }

        var (tunedHandpan, structureInvalid) = HandpanStatics.TuneUpOrDownAsync(SelectedHandpan, tuneUp);
        await InternalEditHandpanAsync(tunedHandpan);
    }

    /// <summary>
    /// Writes the new value into the shown handpan itself, then re-applies it. That refreshes the
    /// view, and for a stored handpan it also updates the store.
    /// </summary>
    private void UseCustomNumberingChanged()
    {
        if (SelectedHandpan == null)
        {
            return;
        }

        SelectedHandpan.UseCustomNumbering = UseCustomNumbering;
        InternalEditHandpanAsync(SelectedHandpan);
    }

    /// <summary>
    /// Rebuilds the handpan with its circle notes laid out for the new centering choice. Tak and
    /// fist notes are dropped, circle notes are only counted, and all other notes are kept as they
    /// are. For example, 9 circle notes, one tak and 3 other notes give a new handpan that starts
    /// with the 3 other notes, with notesCount at 9, followed by 9 regenerated circle notes.
    /// </summary>
    private void IsFirstNoteCenteredChanged()
    {
        if (SelectedHandpan == null)
        {
            return;
        }

        var handpan = new HandpanViewModel
        {
            Name = SelectedHandpan.Name,
            IsFirstNoteCentered = IsFirstNoteCentered,
            UseCustomNumbering = SelectedHandpan.UseCustomNumbering,
            MutantNotesLayoutId = SelectedHandpan.MutantNotesLayoutId
        };

        int notesCount = 0;
        foreach (InteractiveHandpanNoteViewModel note in SelectedHandpan.Notes)
        {
            if (note.IsTakOrFist())
            {
                continue;
            }

            if (note.IsCircleNote())
            {
                notesCount++;
                continue;
            }

            handpan.Notes.Add(note);
        }

        // Create circle part based on new settings
        foreach (HandpanNote newNote in HandpanNotesGenerator.GetCircleNotes(notesCount, IsFirstNoteCentered))
        {
            // Take sound and custom name and octave from old note
            InteractiveHandpanNoteViewModel oldNote =
                SelectedHandpan.Notes.First(n => n.HandpanPart == newNote.HandpanPart);
            // Each generated note must find an old note with the same HandpanPart, and that old
            // note must have a sample. First throws when no such note exists.
            newNote.NoteName = oldNote.NoteSample!.Note;
            newNote.Octave = oldNote.NoteSample.Octave;
            newNote.IsDingPitch = oldNote.NoteSample.IsDingPitch;
            newNote.CustomNotation = oldNote.CustomNotation;
            handpan.Notes.Add(new InteractiveHandpanNoteViewModel(newNote));
        }

        InternalEditHandpanAsync(handpan);
    }

    /// <summary>
    /// Shows the given handpan first, so the display changes even when saving fails. A stored
    /// handpan is updated under its existing id, and the result is true only when that update
    /// returns an item. Otherwise the edit lives on screen only and the result is false.
    /// </summary>
    private async Task<bool> InternalEditHandpanAsync(HandpanViewModel handpan)
    {
        SetSelectedHandpan(handpan);
        if (_selectedPersonalId != null)
        {
            UserHandpanItem? item = await _handpanStore.UpdateAsync(_selectedPersonalId.Value, handpan);

            if (item == null)
            {
                _toastManager.AutomaticReport();
                // Something weird happened, unselect handpan
                SelectedPersonalHandpan = null;
                _selectedPersonalId = null;
                SetFlags();
            }

            return item != null;
        }

        // An edited catalog or unsaved handpan no longer matches any catalog entry. Clearing the
        // catalog id lets SetFlags turn off catalog update and delete and treat the handpan as
        // unsaved.
        SelectedCatalogHandpan = null;
        _selectedCatalogId = null;
        SetFlags();
        return false;
    }

    /// <summary>
    /// Nothing is searched while both lists are empty, as before loading finishes. Each change
    /// cancels the pending search, and a new one is queued only when the text differs, ignoring
    /// case, from the last applied text.
    /// </summary>
    private void SearchTextChanged()
    {
        if (_catalog.Count == 0 && _personalHandpans.Count == 0)
        {
            return;
        }

        _searchCts?.Cancel();
        _searchCts = new CancellationTokenSource();

        if (!string.Equals(_previousSearchText, SearchText, StringComparison.InvariantCultureIgnoreCase))
        {
            // Text Search
            _searchCts = new CancellationTokenSource();
            QueueSearchAsync(_searchCts.Token);
        }
    }

    /// <summary>
    /// A 300 ms debounce. Typing "a", "b", "c" quickly queues three searches, the first two are
    /// cancelled, and only the last runs. It reads SearchText when it runs, not the text that was
    /// typed when it was queued.
    /// </summary>
    private async Task QueueSearchAsync(CancellationToken token)
    {
        await Task.Delay(300);
        if (!token.IsCancellationRequested)
        {
            DoSearch(SearchText);
        }
    }

    /// <summary>
    /// Refills both shown lists with the items from the full lists that match the lowercased text,
    /// then switches the side menu between its search state and the state saved before the search.
    /// For example, in PersonalThenCatalog, typing "d" saves that state and shows Search, and
    /// clearing the text restores PersonalThenCatalog.
    /// </summary>
    private void DoSearch(string text)
    {
        bool isNewSearch = string.IsNullOrEmpty(_previousSearchText);
        bool isEmptySearch = string.IsNullOrEmpty(text);
        if (isNewSearch)
        {
            _sideMenuStatePreSearch = SideMenuState;
        }

        // Same rule as in SetFlags, but based on the text being applied rather than on SearchText.
        ShowNoPersonalHandpanMessage = _personalHandpans.Count == 0 && isEmptySearch;

        _previousSearchText = text;
        // Lowercased with the current culture. MatchesSearch receives the lowercased text.
        string search = text.ToLower();

        // Cleared and refilled in place, so the bound collection instances stay the same.
        CatalogHandpans.Clear();
        PersonalHandpans.Clear();

        // Not setting IsLoading to true as it would be confusing.
        foreach (CatalogHandpanItemViewModel item in _catalog.Where(item => item.MatchesSearch(search)))
        {
            CatalogHandpans.Add(item);
        }

        foreach (UserHandpanItemViewModel item in _personalHandpans.Where(item => item.MatchesSearch(search)))
        {
            PersonalHandpans.Add(item);
        }

        SideMenuState newState = isEmptySearch ? _sideMenuStatePreSearch : SideMenuState.Search;
        if (newState == SideMenuState)
        {
            // Forcing reapply to update UI
            SideMenuState = SideMenuState.NotInitialized;
        }

        SideMenuState = newState;

        // Reselect handpans when search is removed as they might have changed in the meantime
        if (isEmptySearch)
        {
            // The setters ignore an item that is already selected. Only a selection lost during
            // the search is restored, and restoring it triggers a fresh fetch. A selected id whose
            // item no longer exists results in a null selection.
            if (_selectedPersonalId.HasValue)
            {
                SelectedPersonalHandpan =
                    PersonalHandpans.FirstOrDefault(item => item.Id == _selectedPersonalId);
            }
            else if (_selectedCatalogId.HasValue)
            {
                SelectedCatalogHandpan =
                    CatalogHandpans.FirstOrDefault(item => item.Id == _selectedCatalogId);
            }
        }
    }

    /// <summary>
    /// Applies the empty search right away. The following text change then finds
    /// _previousSearchText already empty, so SearchTextChanged queues no second search.
    /// </summary>
    private void ResetSearch()
    {
        DoSearch(string.Empty);
        SearchText = string.Empty;
    }

    /// <summary>
    /// A null item from the service means nothing was uploaded. The new entry is appended at the
    /// end rather than placed in name order, and selecting it loads its full data.
    /// </summary>
    private async Task UploadNewCatalogHandpanAsync()
    {
        CatalogHandpanItem? item = await _catalogService.UploadAsync();
        if (item == null)
        {
            return;
        }

        var viewModel = new CatalogHandpanItemViewModel(item);
        // Added to _catalog too, which every search rebuilds the shown list from.
        _catalog.Add(viewModel);
        CatalogHandpans.Add(viewModel);
        SelectedCatalogHandpan = viewModel;
    }

    private async Task UploadCurrentCatalogHandpanAsync()
    {
        if (SelectedHandpan == null)
        {
            return;
        }

        // Uploads the handpan as it is shown, including unsaved edits. A null result ends the
        // action silently.
        CatalogHandpanItem? item = await _catalogService.UploadAsync(SelectedHandpan);
        if (item == null)
        {
            return;
        }

        _toastManager.Success("Handpan uploaded to catalog", duration: 2);
        var viewModel = new CatalogHandpanItemViewModel(item);
        _catalog.Add(viewModel);
        CatalogHandpans.Add(viewModel);
        SelectedCatalogHandpan = viewModel;
    }

    /// <summary>
    /// Needs both a shown handpan and a catalog selection. It writes the shown handpan over that
    /// catalog entry and refreshes the list item from the returned data.
    /// </summary>
    private async Task UpdateCatalogHandpanAsync()
    {
        if (SelectedHandpan == null || SelectedCatalogHandpan == null)
        {
            return;
        }

        CatalogHandpanItem? item = await _catalogService.UpdateAsync(SelectedCatalogHandpan, SelectedHandpan);
        if (item == null)
        {
            return;
        }

        _toastManager.Success("Catalog updated", duration: 2);
        SelectedCatalogHandpan.UpdateValues(item);

        // Set again to trigger view update when name or admin name changed
        CatalogHandpanItemViewModel selected = SelectedCatalogHandpan;
        // Because the setter ignores the same item, the null assignment comes first. The
        // reselection also reruns OnSelectedCatalogHandpanChanged, which fetches the entry again
        // from the service.
        SelectedCatalogHandpan = null;
        SelectedCatalogHandpan = selected;
    }

    /// <summary>
    /// A false result from the service ends the action without a toast or any list change.
    /// </summary>
    private async Task DeleteCatalogHandpanAsync()
    {
        if (SelectedCatalogHandpan == null)
        {
            return;
        }

        if (!await _catalogService.DeleteAsync(SelectedCatalogHandpan.Id))
        {
            return;
        }

        _toastManager.Success("Removed from catalog", duration: 2);
        // Removed from _catalog too, so no later search brings it back.
        _catalog.Remove(SelectedCatalogHandpan);
        CatalogHandpans.Remove(SelectedCatalogHandpan);
        SelectedCatalogHandpan = null;
        // The removed entry's handpan remains the shown SelectedHandpan, and SetFlags recomputes
        // the buttons from the current ids.
        SetFlags();
    }

    /// <summary>
    /// Saves the choice without flushing the settings, then renumbers the shown handpan. A null
    /// selection is ignored.
    /// </summary>
    private void NumberingConventionChanged()
    {
        if (SelectedNumberingConvention == null)
        {
            return;
        }

        _appSettings.Set(s => s.NumberingConvention, SelectedNumberingConvention.Convention, flush: false);
        SelectedHandpan?.UpdateNumbering();
    }

    /// <summary>
    /// Removes the deleted item from the full list and from the shown list. Each loop stops after
    /// its first match. SelectedHandpan is left in place, so a deleted handpan stays on screen as
    /// unsaved and its save button offers to store it again.
    /// </summary>
    private void OnPersonalHandpanDeleted(Guid handpanId)
    {
        // Only update collection, WorkspaceService will update handpan if project is opened

        // Remove item
        for (int i = _personalHandpans.Count - 1; i >= 0; i--)
        {
            if (_personalHandpans[i].Id == handpanId)
            {
                _personalHandpans.RemoveAt(i);
                break;
            }
        }

        // The id is cleared and the flags recomputed before the selection is nulled. The null
        // assignment then runs a handler that returns at once, so the shown handpan is not
        // reloaded.
        if (_selectedPersonalId != null && _selectedPersonalId == handpanId)
        {
            _selectedPersonalId = null;
            SetFlags();
        }

        if (SelectedPersonalHandpan != null && SelectedPersonalHandpan.Id == handpanId)
        {
            SelectedPersonalHandpan = null;
        }

        for (int i = PersonalHandpans.Count - 1; i >= 0; i--)
        {
            if (PersonalHandpans[i].Id == handpanId)
            {
                PersonalHandpans.RemoveAt(i);
                break;
            }
        }

        // Refresh ui
        SideMenuState newState = SideMenuState;
        SideMenuState = SideMenuState.NotInitialized;
        SideMenuState = newState;
    }

    /// <summary>
    /// A new id is appended to both lists, even when an active search would not match it. It is
    /// selected only when the save came from a user action. A known id has its list item refreshed
    /// in place, and the shown handpan is not reloaded.
    /// </summary>
    private void OnPersonalHandpanUpdated(HandpanUpdatedArgs args)
    {
        // Looks in the full list, so an item that is filtered out by an active search is still
        // found and updated.
        UserHandpanItemViewModel? existingItem = _personalHandpans.FirstOrDefault(h => h.Id == args.Item.Id);

        // Handpan was saved for the first time
        if (existingItem == null)
        {
            var viewModel = new UserHandpanItemViewModel(args.Item);
            _personalHandpans.Add(viewModel);
            PersonalHandpans.Add(viewModel);

            if (args.IsUserAction)
            {
                SelectedPersonalHandpan = viewModel;
            }

            SideMenuState newState = SideMenuState;
            SideMenuState = SideMenuState.NotInitialized;
            SideMenuState = newState;
            return;
        }

        existingItem.UpdateValues(args.Item);
    }
}

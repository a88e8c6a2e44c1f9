using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// The chords a handpan's notes make, grouped by category; selecting a chord highlights its notes
/// on the handpan. Categories can be hidden with the filters, whose choice is kept in the settings.
/// </summary>
public class ChordChartViewModel : BaseViewModel, IDisposable
{
    private readonly ApplicationSettings? _appSettings;
    private HandpanViewModel? _handpan;

    private List<ChordCategoryFilter> _categoryFilters = new();
    public List<ChordCategoryFilter> CategoryFilters
    {
        get => _categoryFilters;
        set
        {
            if (Equals(_categoryFilters, value))
                return;
            _categoryFilters = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The categories of the current handpan that the filters let through.
    /// </summary>
    private List<ChordCategoryViewModel> _chordCategories = new();
    public List<ChordCategoryViewModel> ChordCategories
    {
        get => _chordCategories;
        set
        {
            if (Equals(_chordCategories, value))
                return;
            _chordCategories = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasChords));
        }
    }

    public bool HasChords => ChordCategories.Count > 0;

    private ChordViewModel? _currentChord;
    public ChordViewModel? CurrentChord
    {
        get => _currentChord;
        set
        {
            if (Equals(_currentChord, value))
                return;
            _currentChord = value;
            OnPropertyChanged();
        }
    }

    private bool _showIntervalNames;
    public bool ShowIntervalNames
    {
        get => _showIntervalNames;
        set
        {
            if (_showIntervalNames == value)
                return;
            _showIntervalNames = value;
            OnPropertyChanged();
            HighlightCurrentChord();
        }
    }

    /// <summary>
    /// Clicking a chord selects it; clicking the selected chord again deselects it.
    /// </summary>
    public ICommand SelectChordCommand { get; }

    public ChordChartViewModel() : this(null)
    {
    }

    public ChordChartViewModel(ApplicationSettings? appSettings)
    {
        _appSettings = appSettings;
        SelectChordCommand = new RelayCommand(p => SelectChord(Equals(p, CurrentChord) ? null : p as ChordViewModel));
        // Categories are shown unless the settings say otherwise.
        CategoryFilters = Enum.GetValues<EChordCategory>()
            .Select(category => new ChordCategoryFilter(category, _appSettings?.GetChordChartFilter(category) ?? true, this))
            .ToList();
    }

    public void SetHandpan(HandpanViewModel handpan)
    {
        _handpan?.TurnOffChordNotes();
        _handpan = handpan;
        SelectChord(null);
        UpdateChordCategories();
    }

    /// <summary>
    /// Rebuilds the shown categories from the filters; a selected chord whose category is hidden is
    /// deselected.
    /// </summary>
    public void UpdateChordCategories()
    {
        if (_handpan == null)
        {
            ChordCategories = new List<ChordCategoryViewModel>();
            return;
        }

        HashSet<EChordCategory> visible = CategoryFilters.Where(f => f.IsVisible).Select(f => f.ChordCategory).ToHashSet();
        ChordCategories = _handpan.GetChords().Where(c => visible.Contains(c.ChordCategory)).ToList();

        if (CurrentChord != null && !ChordCategories.Any(c => c.Chords.Contains(CurrentChord)))
        {
            SelectChord(null);
        }
    }

    public void SelectChord(ChordViewModel? chord)
    {
        if (CurrentChord != null)
        {
            CurrentChord.IsSelected = false;
        }

        if (chord != null)
        {
            chord.IsSelected = true;
        }

        CurrentChord = chord;
        HighlightCurrentChord();
    }

    private void HighlightCurrentChord()
    {
        if (_handpan == null)
        {
            return;
        }

        if (CurrentChord == null)
        {
            _handpan.TurnOffChordNotes();
            return;
        }

        // HighlightChordNotes is lazy: enumerating it is what marks the notes.
        _handpan.HighlightChordNotes(CurrentChord.RootNote, CurrentChord.Notes, ShowIntervalNames).ToList();
    }

    public void Dispose()
    {
        _handpan?.TurnOffChordNotes();
        _handpan = null;
    }
}

/// <summary>
/// Design-time chord chart showing the chords of the sample handpan.
/// </summary>
public class DesignChordChartViewModel : ChordChartViewModel
{
    public DesignChordChartViewModel()
    {
        SetHandpan(new DesignHandpanViewModel());
    }
}

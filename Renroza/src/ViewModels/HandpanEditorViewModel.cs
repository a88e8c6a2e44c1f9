using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Services.Audio;
using Renroza.Services.Handpan;

namespace Renroza.ViewModels;

/// <summary>
/// Dialog that creates or edits a handpan: its name, ding, ring notes, mutant layout and bottom
/// notes, the sample of each note and, with custom numbering, the label of each note. In catalogue
/// mode it also asks for the scale. GetHandpan returns the result as a new handpan.
/// </summary>
public class HandpanEditorViewModel : ErrorBaseViewModel, IDialogContent, IHandpanHost, ICatalogHandpanForm
{
    public static readonly List<int> NotesCountOptions = [7, 8, 9, 10];
    private static readonly List<int> _mutantLayoutsWithDing = [0, 1, 2, 3, 4, 5, 6];
    private static readonly List<int> _mutantLayoutsWithoutDing = [0, 4, 5];
    private const int MaxBottomNotes = 20;

    private readonly IAudioEngine? _audioEngine;
    private readonly IDialogManager? _dialogManager;
    /// <summary>
    /// Set while Initialize fills the fields, so their change handlers don't rebuild the layout.
    /// </summary>
    private bool _isInitializing;

    #region Properties

    private string _name = string.Empty;
    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value, StringComparison.Ordinal))
                return;
            _name = value;
            ClearError(nameof(Name));
            OnPropertyChanged();
        }
    }

    private string _scale = string.Empty;
    public string Scale
    {
        get => _scale;
        set
        {
            if (string.Equals(_scale, value, StringComparison.Ordinal))
                return;
            _scale = value;
            ClearError(nameof(Scale));
            OnPropertyChanged();
        }
    }

    private List<string> _scales = new();
    public List<string> Scales
    {
        get => _scales;
        set
        {
            if (Equals(_scales, value))
                return;
            _scales = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// What the confirm button says: a plain save (a track's handpan), unless the caller saves
    /// to My handpans or to the catalogue.
    /// </summary>
    public string SaveButtonText { get; set; } = Renroza.Localization.Editor.Toolbar_Save;

    /// <summary>
    /// Editing a catalogue entry: the scale is asked for and the debug tools are offered.
    /// </summary>
    private bool _isCatalogMode;
    public bool IsCatalogMode
    {
        get => _isCatalogMode;
        set
        {
            if (_isCatalogMode == value)
                return;
            _isCatalogMode = value;
            OnPropertyChanged();
        }
    }

    private bool _hasDing = true;
    public bool HasDing
    {
        get => _hasDing;
        set
        {
            if (_hasDing == value)
                return;
            _hasDing = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(MutantLayoutOptions));
        }
    }

    private int _notesCount = 8;
    public int NotesCount
    {
        get => _notesCount;
        set
        {
            if (_notesCount == value)
                return;
            _notesCount = value;
            OnPropertyChanged();
        }
    }

    private int _mutantNotesLayoutId;
    public int MutantNotesLayoutId
    {
        get => _mutantNotesLayoutId;
        set
        {
            if (_mutantNotesLayoutId == value)
                return;
            _mutantNotesLayoutId = value;
            OnPropertyChanged();
        }
    }

    public List<int> MutantLayoutOptions => HasDing ? _mutantLayoutsWithDing : _mutantLayoutsWithoutDing;

    private bool _isFirstNoteCentered = true;
    public bool IsFirstNoteCentered
    {
        get => _isFirstNoteCentered;
        set
        {
            if (_isFirstNoteCentered == value)
                return;
            _isFirstNoteCentered = value;
            OnPropertyChanged();
        }
    }

    private bool _useCustomNumbering;
    public bool UseCustomNumbering
    {
        get => _useCustomNumbering;
        set
        {
            if (_useCustomNumbering == value)
                return;
            _useCustomNumbering = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// When on, a click on a note offers labels instead of samples.
    /// </summary>
    private bool _isEditNumberingMode;
    public bool IsEditNumberingMode
    {
        get => _isEditNumberingMode;
        set
        {
            if (_isEditNumberingMode == value)
                return;
            _isEditNumberingMode = value;
            OnPropertyChanged();
        }
    }

    public List<NumberingConventionItem> NumberingConventions { get; set; } = new();

    private NumberingConventionItem? _selectedNumberingConvention;
    public NumberingConventionItem? SelectedNumberingConvention
    {
        get => _selectedNumberingConvention;
        set
        {
            if (Equals(_selectedNumberingConvention, value))
                return;
            _selectedNumberingConvention = value;
            OnPropertyChanged();
        }
    }

    private ObservableCollection<EditableHandpanNoteViewModel> _notes = new();
    public ObservableCollection<EditableHandpanNoteViewModel> Notes
    {
        get => _notes;
        set
        {
            if (Equals(_notes, value))
                return;
            _notes = value;
            OnPropertyChanged();
        }
    }

    public List<NoteSampleViewModel> DingSamples { get; } = GetSamples(HandpanStatics.LowestDingValue, HandpanStatics.HighestDingValue, true);
    public List<NoteSampleViewModel> NoteSamples { get; } = GetSamples(HandpanStatics.LowestNoteValue, HandpanStatics.HighestNoteValue, false);

    public List<BoolString> DingNumbering { get; private set; } = new();
    public List<BoolString> TopLayoutNumbering { get; private set; } = new();
    public List<BoolString> BottomLayoutNumbering { get; private set; } = new();

    private string _errorMessage = string.Empty;
    public string ErrorMessage
    {
        get => _errorMessage;
        set
        {
            if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                return;
            _errorMessage = value;
            OnPropertyChanged();
        }
    }

    public ICommand AddBottomNoteCommand { get; }
    public ICommand RemoveBottomNoteCommand { get; }
    public ICommand ShowDebugToolsCommand { get; }

    #endregion

    /// <summary>
    /// Used by the design twin, which sets the numbering conventions and their handler itself.
    /// </summary>
    public HandpanEditorViewModel()
    {
        AddBottomNoteCommand = new RelayCommand(AddBottomNote);
        RemoveBottomNoteCommand = new RelayCommand(RemoveBottomNote);
        ShowDebugToolsCommand = new RelayCommand(ShowDebugTools);
    }

    public HandpanEditorViewModel(IAudioEngine audioEngine, IDialogManager dialogManager) : this()
    {
        _audioEngine = audioEngine;
        _dialogManager = dialogManager;

        NumberingConventions = NumberingConventionItem.GetItems();
        SelectedNumberingConvention =
            NumberingConventions.FirstOrDefault(c => c.Convention == Services.IoC.Get<EditorSettingsViewModel>().NumberingConvention) ??
            NumberingConventions[0];

        AddValueChangedHandler(nameof(SelectedNumberingConvention), UpdateNumbering);
        AddValueChangedHandler(nameof(HasDing), OnHasDingChanged);
        AddValueChangedHandler(nameof(NotesCount), BuildLayout);
        AddValueChangedHandler(nameof(MutantNotesLayoutId), BuildLayout);
        AddValueChangedHandler(nameof(IsFirstNoteCentered), BuildLayout);
        AddValueChangedHandler(nameof(UseCustomNumbering), OnUseCustomNumberingChanged);
    }

    /// <summary>
    /// A null handpan starts a new one: a ding and eight ring notes without samples. A given
    /// handpan is copied, so the caller's instance is not changed.
    /// </summary>
    public void Initialize(HandpanViewModel? handpan, bool isCatalog)
    {
        _isInitializing = true;
        IsCatalogMode = isCatalog;
        IsEditNumberingMode = false;
        ClearAllErrors();
        ErrorMessage = string.Empty;

        if (handpan == null)
        {
            Name = string.Empty;
            HasDing = true;
            NotesCount = 8;
            MutantNotesLayoutId = 0;
            IsFirstNoteCentered = true;
            UseCustomNumbering = false;
            Notes = new ObservableCollection<EditableHandpanNoteViewModel>();
            _isInitializing = false;
            BuildLayout();
            return;
        }

        Name = handpan.Name ?? string.Empty;
        HasDing = handpan.Notes.Any(n => n.IsDingDome());
        NotesCount = handpan.Notes.Count(n => n.IsCircleNote());
        MutantNotesLayoutId = handpan.MutantNotesLayoutId;
        IsFirstNoteCentered = handpan.IsFirstNoteCentered;
        UseCustomNumbering = handpan.UseCustomNumbering;

        var notes = new ObservableCollection<EditableHandpanNoteViewModel>();
        foreach (InteractiveHandpanNoteViewModel note in handpan.Notes.Where(n => !n.IsTakOrFist()))
        {
            var editable = new EditableHandpanNoteViewModel(note);
            if (editable.IsBottomNote())
            {
                editable.SetBottomNotePreScaleDiameter(editable.NoteSample != null
                    ? HandpanGeometry.GetBottomNotePreScaleDiameter(editable.NoteSample.GetNoteSample())
                    : editable.Width);
            }

            editable.Initialize(this);
            notes.Add(editable);
        }

        Notes = notes;
        _isInitializing = false;
        UpdateNumbering();
    }

    /// <summary>
    /// The edited handpan, laid out as stored handpans are (ding, ring, mutant and percussive
    /// parts from the generator, bottom notes where they were placed).
    /// </summary>
    public HandpanViewModel GetHandpan()
    {
        List<HandpanNote> models = Notes.Where(n => !n.IsDingTonefield()).Select(ToModel).ToList();
        List<HandpanNote> normalized = HandpanNotesGenerator.GetNormalizedNotes(models, IsFirstNoteCentered, MutantNotesLayoutId);

        return new HandpanViewModel
        {
            Name = Name.Trim(),
            IsFirstNoteCentered = IsFirstNoteCentered,
            UseCustomNumbering = UseCustomNumbering,
            MutantNotesLayoutId = MutantNotesLayoutId,
            Notes = normalized.Select(n => new InteractiveHandpanNoteViewModel(n)).ToList()
        };
    }

    /// <summary>
    /// Name, a sample for every note, a complete set of distinct labels with custom numbering, and
    /// the scale of a catalogue entry are required.
    /// </summary>
    public bool HasError()
    {
        ClearAllErrors();
        ErrorMessage = string.Empty;

        if (string.IsNullOrWhiteSpace(Name))
        {
            AddError(nameof(Name), Renroza.Core.Localization.Common.Field_FieldRequired);
        }

        if (IsCatalogMode && string.IsNullOrWhiteSpace(Scale))
        {
            AddError(nameof(Scale), Renroza.Core.Localization.Common.Field_FieldRequired);
        }

        bool missingSample = false;
        foreach (EditableHandpanNoteViewModel note in Notes.Where(n => !n.IsPercussiveSound()))
        {
            note.HasMissingSample = note.NoteSample == null;
            missingSample |= note.HasMissingSample;
        }

        bool badNumbering = ValidateNumbering();

        if (missingSample)
        {
            ErrorMessage = Renroza.Localization.Handpan.Editor_Error_MissingSample;
        }
        else if (badNumbering)
        {
            ErrorMessage = Renroza.Localization.Handpan.Editor_Error_Numbering;
        }

        return HasErrors || missingSample || badNumbering;
    }

    public void PlayNote(HandpanNoteViewModel note)
    {
        if (note.NoteSample != null)
        {
            _audioEngine?.Play(note.NoteSample, volume: 0.7f);
        }
    }

    public void SetNoteSample(EditableHandpanNoteViewModel note, NoteSampleViewModel sample)
    {
        note.NoteSample = new NoteSampleViewModel(sample.Note, sample.Octave, sample.IsDingPitch);
        note.HasMissingSample = false;
        note.SetUseDingSamplesQuietly(sample.IsDingPitch);

        if (note.IsBottomNote())
        {
            // Bottom notes are sized by their pitch, then moved off their neighbours.
            note.BottomNote_SizeAccordingToMusicNote();
            note.SetZIndex();
            MoveOffNeighbours(note);
        }

        ErrorMessage = string.Empty;
        UpdateNumbering();
    }

    /// <summary>
    /// Giving a label switches the handpan to custom numbering; notes without a label keep the one
    /// they show.
    /// </summary>
    public void SetNoteNumbering(EditableHandpanNoteViewModel note, string notation)
    {
        foreach (EditableHandpanNoteViewModel other in Notes.Where(n => !n.IsPercussiveSound()))
        {
            if (string.IsNullOrEmpty(other.CustomNotation))
            {
                other.CustomNotation = other.Notation;
            }
        }

        note.CustomNotation = notation;

        if (!UseCustomNumbering)
        {
            SkipNextValueChanged(nameof(UseCustomNumbering));
            UseCustomNumbering = true;
        }

        UpdateNumbering();
    }

    public void UpdateNumbering()
    {
        List<EditableHandpanNoteViewModel> notes = Notes.Where(n => !n.IsPercussiveSound()).ToList();
        if (UseCustomNumbering)
        {
            foreach (EditableHandpanNoteViewModel note in notes)
            {
                note.Notation = note.CustomNotation ?? string.Empty;
            }

            ValidateNumbering();
        }
        else
        {
            HandpanNumbering.SetNumbering(notes,
                SelectedNumberingConvention?.Convention ?? Services.IoC.Get<EditorSettingsViewModel>().NumberingConvention);
            foreach (EditableHandpanNoteViewModel note in notes)
            {
                note.HasMissingNotation = false;
                note.HasDuplicateNotation = false;
            }
        }

        BuildNumberingLists();
    }

    #region Layout

    private void OnHasDingChanged()
    {
        if (_isInitializing)
            return;

        if (!MutantLayoutOptions.Contains(MutantNotesLayoutId))
        {
            // The layout handler rebuilds the notes.
            MutantNotesLayoutId = 0;
            return;
        }

        BuildLayout();
    }

    private void OnUseCustomNumberingChanged()
    {
        if (_isInitializing)
            return;

        if (UseCustomNumbering)
        {
            // Start from the labels the convention gave.
            foreach (EditableHandpanNoteViewModel note in Notes.Where(n => !n.IsPercussiveSound()))
            {
                if (string.IsNullOrEmpty(note.CustomNotation))
                {
                    note.CustomNotation = note.Notation;
                }
            }
        }

        UpdateNumbering();
    }

    /// <summary>
    /// Rebuilds the ding, ring and mutant notes from the counts; each new note keeps the sample and
    /// label of the old note of the same part. Bottom notes stay as they are.
    /// </summary>
    private void BuildLayout()
    {
        if (_isInitializing)
            return;

        int dingsCount = HasDing ? 1 : 0;
        List<EditableHandpanNoteViewModel> oldNotes = Notes.ToList();
        IEnumerable<HandpanNote> generated = HandpanNotesGenerator.GetDings(dingsCount, MutantNotesLayoutId)
            .Concat(HandpanNotesGenerator.GetCircleNotes(NotesCount, IsFirstNoteCentered))
            .Concat(HandpanNotesGenerator.GetMutantNotes(MutantNotesLayoutId, dingsCount));

        var notes = new ObservableCollection<EditableHandpanNoteViewModel>();
        foreach (HandpanNote model in generated)
        {
            var note = new EditableHandpanNoteViewModel(model);
            EditableHandpanNoteViewModel? old = oldNotes.FirstOrDefault(n => n.HandpanPart == note.HandpanPart && !n.IsBottomNote());
            if (old != null)
            {
                note.NoteSample = old.NoteSample;
                note.CustomNotation = old.CustomNotation;
                note.SetUseDingSamplesQuietly(old.IsDingSamplesList);
            }

            note.Initialize(this);
            notes.Add(note);
        }

        foreach (EditableHandpanNoteViewModel bottom in oldNotes.Where(n => n.IsBottomNote()))
        {
            notes.Add(bottom);
        }

        Notes = notes;
        UpdateNumbering();
    }

    /// <summary>
    /// A new bottom note of the default size goes under the handpan, at the first angle (from the
    /// bottom outwards) where it overlaps no other bottom note.
    /// </summary>
    private void AddBottomNote()
    {
        HashSet<EHandpanPart> used = Notes.Select(n => n.HandpanPart).ToHashSet();
        EHandpanPart part = Enumerable.Range((int)EHandpanPart.BottomTonefield1, MaxBottomNotes)
            .Select(p => (EHandpanPart)p)
            .FirstOrDefault(p => !used.Contains(p));
        if (part == EHandpanPart.None)
            return;

        double diameter = HandpanGeometry.DefaultBottomNoteDiameter;
        var note = new EditableHandpanNoteViewModel(EHandpanNoteType.BottomNote, diameter, diameter, 0, 0)
        {
            HandpanPart = part
        };
        note.SetBottomNotePreScaleDiameter(diameter);
        note.Initialize(this);

        // 3pi/2 points down (handpan-centre coordinates have y up); try 5 degrees either side in
        // turn.
        const double step = Math.PI / 36;
        for (int i = 0; i < 72; i++)
        {
            int side = i % 2 == 0 ? 1 : -1;
            double angle = HandpanGeometry.NormalizeAngle(3 * Math.PI / 2 + side * ((i + 1) / 2) * step);
            note.UpdateBottomNotePolarCoordinates(angle);
            if (!Overlaps(note))
                break;
        }

        note.SetZIndex();
        Notes.Add(note);
        UpdateNumbering();
    }

    /// <summary>
    /// Removes the bottom note added last.
    /// </summary>
    private void RemoveBottomNote()
    {
        EditableHandpanNoteViewModel? last = Notes.Where(n => n.IsBottomNote()).MaxBy(n => n.HandpanPart);
        if (last == null)
            return;

        Notes.Remove(last);
        UpdateNumbering();
    }

    private bool Overlaps(EditableHandpanNoteViewModel note)
    {
        return Notes.Any(other => other != note && other.IsBottomNote() && note.DoesOverlap(other).Overlap);
    }

    /// <summary>
    /// After a bottom note grew, it is turned away from the neighbour it overlaps, by the angle that
    /// separates them.
    /// </summary>
    private void MoveOffNeighbours(EditableHandpanNoteViewModel note)
    {
        foreach (EditableHandpanNoteViewModel other in Notes.Where(n => n != note && n.IsBottomNote()))
        {
            CheckOverlapResult overlap = note.DoesOverlap(other);
            if (!overlap.Overlap)
                continue;

            double angle = note.GetPolarAngle();
            double direction = Math.Sin(angle - overlap.OtherCenterAngle) >= 0 ? 1 : -1;
            note.UpdateBottomNotePolarCoordinates(
                HandpanGeometry.NormalizeAngle(overlap.OtherCenterAngle + direction * overlap.MinRequiredAngleSpanForNoOverlap));
        }
    }

    #endregion

    #region Numbering

    /// <summary>
    /// With custom numbering every note needs a label and no two notes may share one.
    /// </summary>
    private bool ValidateNumbering()
    {
        if (!UseCustomNumbering)
            return false;

        List<EditableHandpanNoteViewModel> notes = Notes.Where(n => !n.IsPercussiveSound()).ToList();
        bool hasError = false;
        foreach (EditableHandpanNoteViewModel note in notes)
        {
            note.HasMissingNotation = string.IsNullOrEmpty(note.Notation);
            note.HasDuplicateNotation = !note.HasMissingNotation &&
                                        notes.Any(other => other != note && other.Notation == note.Notation);
            hasError |= note.HasMissingNotation || note.HasDuplicateNotation;
        }

        return hasError;
    }

    /// <summary>
    /// Labels offered for custom numbering: D for the dings, 1..n for the top, B1..Bn or 1..n for
    /// the bottom. Boolean marks a label already given to a note.
    /// </summary>
    private void BuildNumberingLists()
    {
        List<EditableHandpanNoteViewModel> notes = Notes.Where(n => !n.IsPercussiveSound()).ToList();
        HashSet<string> used = notes.Select(n => n.Notation).Where(n => !string.IsNullOrEmpty(n)).ToHashSet();
        int tunedCount = notes.Count(n => !n.IsDingDome());
        int bottomCount = notes.Count(n => n.IsBottomNote());

        List<string> numbers = Enumerable.Range(1, tunedCount).Select(i => i.ToString()).ToList();
        DingNumbering = UpdateNumberingList(DingNumbering, ["D", "D2", "D3"], used);
        TopLayoutNumbering = UpdateNumberingList(TopLayoutNumbering, numbers, used);
        BottomLayoutNumbering = UpdateNumberingList(BottomLayoutNumbering,
            Enumerable.Range(1, bottomCount).Select(i => "B" + i).Concat(numbers).ToList(), used);
    }

    /// <summary>
    /// The same labels keep their instances (a note's open list holds them), only their flag is
    /// refreshed.
    /// </summary>
    private static List<BoolString> UpdateNumberingList(List<BoolString> current, List<string> labels, HashSet<string> used)
    {
        if (!current.Select(b => b.Text).SequenceEqual(labels))
        {
            return labels.Select(t => new BoolString(t, used.Contains(t))).ToList();
        }

        foreach (BoolString label in current)
        {
            label.Boolean = used.Contains(label.Text);
        }

        return current;
    }

    #endregion

    private void ShowDebugTools()
    {
        _dialogManager?.Show(new DialogViewModel
        {
            Content = new HandpanEditorDebugToolsViewModel(this),
            HasCancelButton = false
        });
    }

    private HandpanNote ToModel(EditableHandpanNoteViewModel note)
    {
        var model = new HandpanNote(note.HandpanPart, note.Width, note.Height, note.X, note.Y, note.Rotation)
        {
            CustomNotation = note.CustomNotation
        };

        if (note.NoteSample != null)
        {
            model.NoteName = note.NoteSample.Note;
            model.Octave = note.NoteSample.Octave;
            model.IsDingPitch = note.NoteSample.IsDingPitch;
        }

        return model;
    }

    /// <summary>
    /// Every pitch of the range; accidentals are offered with both spellings.
    /// </summary>
    private static List<NoteSampleViewModel> GetSamples(int lowestValue, int highestValue, bool isDingPitch)
    {
        var samples = new List<NoteSampleViewModel>();
        for (int value = lowestValue; value <= highestValue; value++)
        {
            MusicNote sharp = value.ToMusicNote(true);
            samples.Add(new NoteSampleViewModel(sharp.Note, sharp.Octave, isDingPitch));

            MusicNote flat = value.ToMusicNote(false);
            if (flat.Note != sharp.Note)
            {
                samples.Add(new NoteSampleViewModel(flat.Note, flat.Octave, isDingPitch));
            }
        }

        return samples;
    }
}

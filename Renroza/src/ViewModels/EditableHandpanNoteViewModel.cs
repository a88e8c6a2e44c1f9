/*
 * Provides the editable form of a handpan note, which adds layering, overlap geometry and a picker
 * list to the base note view model. The list in Items is either numbering labels or note samples
 * from the owning editor. Which list is shown depends on the note type, the editor's numbering
 * mode and IsDingSamplesList. LoadItems rebuilds the list when the list type changes or the search
 * differs from the last loaded one. Edits to SearchText reload after a 200 ms debounce. Initialize
 * must be called before any list or selection method, since they all read Editor.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.ViewModels;

public class EditableHandpanNoteViewModel : HandpanNoteViewModel
{
    #region Properties

    #region Properties_Main

    /// <summary>
    /// Search filter for the sample list; changes reach SearchTextChanged only on instances that
    /// ran HookCallback.
    /// </summary>
    private string searchText;
    /// <summary>
    /// True when the picker should offer ding samples rather than ordinary note samples.
    /// </summary>
    private bool isDingSamplesList;
    public ObservableCollection<object> Items
    {
        get => items;
        set
        {
            if (Equals(items, value))
            {
                return;
            }

            items = value;
            OnPropertyChanged(nameof(Items));
        }
    }

    public string SearchText
    {
        get => searchText;
        set
        {
            if (string.Equals(searchText, value, StringComparison.Ordinal))
            {
                return;
            }

            searchText = value;
            OnPropertyChanged(nameof(SearchText));
        }
    }

    public bool IsDingSamplesList
    {
        get => isDingSamplesList;
        set
        {
            if (isDingSamplesList == value)
            {
                return;
            }

            isDingSamplesList = value;
            OnPropertyChanged(nameof(IsDingSamplesList));
        }
    }
    #endregion

    #region Properties_Child
    private HandpanEditorViewModel editor;

    public HandpanEditorViewModel Editor
    {
        get => editor;
        set
        {
            if (Equals(editor, value))
            {
                return;
            }

            editor = value;
            OnPropertyChanged(nameof(Editor));
        }
    }

    #endregion

    private int zIndex;

    public int ZIndex
    {
        get => zIndex;
        set
        {
            if (zIndex == value)
            {
                return;
            }

            zIndex = value;
            OnPropertyChanged(nameof(ZIndex));
        }
    }

    private bool hasMissingSample;

    public bool HasMissingSample
    {
        get => hasMissingSample;
        set
        {
            if (hasMissingSample == value)
            {
                return;
            }

            hasMissingSample = value;
            OnPropertyChanged(nameof(HasMissingSample));
        }
    }

    private bool hasMissingNotation;

    public bool HasMissingNotation
    {
        get => hasMissingNotation;
        set
        {
            if (hasMissingNotation == value)
            {
                return;
            }

            hasMissingNotation = value;
            OnPropertyChanged(nameof(HasMissingNotation));
        }
    }

    private bool hasDuplicateNotation;
    
    public bool HasDuplicateNotation
    {
        get => hasDuplicateNotation;
        set
        {
            if (hasDuplicateNotation == value)
            {
                return;
            }

            hasDuplicateNotation = value;
            OnPropertyChanged(nameof(HasDuplicateNotation));
        }
    }

    #endregion

    private ObservableCollection<object> items = [];
    /// <summary>
    /// Stored and returned unchanged by the pre-scale diameter accessors; no other member here
    /// reads it.
    /// </summary>
    private double BottomNote_PreScaleDiameter;

    /// <summary>
    /// Search text the current Items were built from, compared by HasSearchChanged to decide
    /// whether a reload is needed.
    /// </summary>
    private string _previousSearchText = string.Empty;

    private enum EditableNoteItemsType
    {
        None,
        Numbering_Bottom,
        Numbering_Top,
        Numbering_Ding,
        Samples_Dings,
        Samples_Notes
    }

    /// <summary>
    /// Starts at None, so the first LoadItems for any note that wants a list sees a type change and
    /// always builds Items.
    /// </summary>
    private EditableNoteItemsType _currentItemsType = EditableNoteItemsType.None;

    /// <summary>
    /// Unlike the other constructors, this one skips HookCallback, so ZIndex stays 0 and no change
    /// handlers are registered.
    /// </summary>
    public EditableHandpanNoteViewModel()
    {
    }

    public EditableHandpanNoteViewModel(InteractiveHandpanNoteViewModel note)
    {
        NoteSample = note.NoteSample;
        HandpanPart = note.HandpanPart;
        NoteType = note.NoteType;
        CustomNotation = note.CustomNotation;
        Notation = note.Notation;
        X = note.X;
        Y = note.Y;
        Width = note.Width;
        Height = note.Height;
        Rotation = note.Rotation;
        // Copies the sample and notation as well as the geometry, then sets up layering and the
        // initial sample list choice.
        HookCallback();
    }

    public EditableHandpanNoteViewModel(EHandpanNoteType noteType, double width, double height, double x, double y,
        double rotation = 0.0d)
    {
        NoteType = noteType;
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Rotation = rotation;
        HookCallback();
    }

    public EditableHandpanNoteViewModel(HandpanNote note) : base(note)
    {
        HookCallback();
    }

    /// <summary>
    /// The editor serves both as the source of numbering and sample lists and as the note's host.
    /// </summary>
    public void Initialize(HandpanEditorViewModel editor)
    {
        Editor = editor;
        Host = editor;
    }

    /// <summary>
    /// Sets ZIndex and the initial sample list choice, then registers the change handlers. Because
    /// the handlers come last, that first IsDingSamplesList assignment does not trigger LoadItems.
    /// A ding dome with no sample starts on ding samples. Any other note follows IsDingPitch.
    /// </summary>
    private void HookCallback()
    {
        SetZIndex();
        if (IsDingDome() && NoteSample == null)
        {
            IsDingSamplesList = true;
        }
        else
        {
            IsDingSamplesList = IsDingPitch;
        }
        
        AddValueChangedHandler(nameof(SearchText), SearchTextChanged);
        AddValueChangedHandler(nameof(IsDingSamplesList), OnSamplesListChanged);
    }

    /// <summary>
    /// Copies only type and geometry, leaving the sample and notation unset, and the copy runs
    /// HookCallback through that constructor.
    /// </summary>
    public EditableHandpanNoteViewModel CloneGeometry()
    {
        return new EditableHandpanNoteViewModel(NoteType, Width, Height, X, Y, Rotation);
    }

    /// <summary>
    /// Angle, as seen from the handpan centre, between a note's centre and its rim, found with
    /// atan2 from half the width and the centre distance. For example, a width of 42 and a distance
    /// of 100 give atan2(21, 100) ≈ 0.207 rad.
    /// </summary>
    public double GetHalfAngleSpan()
    {
        double adjacentSide_deltaRadiusToBottomNote = Width / 2.0d;
        double oppositeSide_distBottomToCenterHandpan = HandpanGeometry.BottomNoteCenterToHandpanCenter(Width);

        double halfAngleSpan = Math.Atan2(adjacentSide_deltaRadiusToBottomNote, oppositeSide_distBottomToCenterHandpan);
        return halfAngleSpan;
    }

    public double GetPolarAngle()
    {
        return HandpanGeometry.GetPolarAngle(CenterX, CenterY, true);
    }

    /// <summary>
    /// Two notes overlap when the other centre lies within this centre ± the sum of both half
    /// spans. The other angle is also tried shifted by ±2π so that positions across the wrap point
    /// still count. For example, with a centre at 0.1, another at 6.2 and a combined span of 0.3,
    /// the range is −0.2 to 0.4. 6.2 misses it, but 6.2 − 2π ≈ −0.08 falls inside, so they overlap.
    /// </summary>
    public CheckOverlapResult DoesOverlap(EditableHandpanNoteViewModel other)
    {
        double centerAngle = GetPolarAngle();
        double otherCenterAngle = other.GetPolarAngle();
        double compositeHalfAngleSpan = GetHalfAngleSpan() + other.GetHalfAngleSpan();

        double from = centerAngle - compositeHalfAngleSpan;
        double to = centerAngle + compositeHalfAngleSpan;

        bool Overlap(double centerToCheck)
        {
            return centerToCheck >= from && centerToCheck <= to;
        }

        if (Overlap(otherCenterAngle) ||
            Overlap(otherCenterAngle + Math.PI * 2.0d) ||
            Overlap(otherCenterAngle - Math.PI * 2.0d))
        {
            return new CheckOverlapResult(otherCenterAngle, compositeHalfAngleSpan);
        }

        return new CheckOverlapResult();
    }

    public void UpdateSize(double diameter)
    {
        // Captured before Width and Height change, so the note is put back at the angle it had
        // before resizing.
        double polarAngle = GetPolarAngle();

        Width = diameter;
        Height = diameter;

        HandpanStatics.UpdateBottomNotePolarCoordinates(this, polarAngle);
        SetZIndex();
    }

    /// <summary>
    /// Bottom notes get 100 minus their width, so a 42-wide note gets 58 and a 60-wide one gets 40.
    /// Smaller bottom notes thus rank above larger ones. They stay above dings (2) and other notes
    /// (1) while the width is under 98.
    /// </summary>
    public void SetZIndex()
    {
        if (IsBottomNote())
        {
            ZIndex = 100 - (int)Width;
        }
        else if (IsDingDome())
        {
            ZIndex = 2;
        }
        else
        {
            ZIndex = 1;
        }
    }

    public double GetBottomNotePreScaleDiameter()
    {
        return BottomNote_PreScaleDiameter;
    }

    public void SetBottomNotePreScaleDiameter(double value)
    {
        BottomNote_PreScaleDiameter = value;
    }
    
    /// <summary>
    /// Changes IsDingSamplesList while paired with SkipNextValueChanged, so OnSamplesListChanged is
    /// not meant to run. Nothing happens when the value is already equal.
    /// </summary>
    public void SetUseDingSamplesQuietly(bool value)
    {
        if (IsDingSamplesList != value)
        {
            SkipNextValueChanged(nameof(IsDingSamplesList));
            IsDingSamplesList = value;
        }
    }

    private void OnSamplesListChanged()
    {
        LoadItems(false);
    }

    private System.Threading.CancellationTokenSource? _searchCts;

    /// <summary>
    /// Cancels any pending delayed search before deciding whether a new one is needed. Typing "d"
    /// then "de" within 200 ms therefore loads only once, for "de". The comparison ignores case, so
    /// changing "D" to "d" starts no search.
    /// </summary>
    private void SearchTextChanged()
    {
        _searchCts?.Cancel();
        _searchCts = null;
        
        if (HasSearchChanged())
        {
            _searchCts = new System.Threading.CancellationTokenSource();
            InternalSearchAsync(_searchCts.Token);
        }
    }
    
    /// <summary>
    /// After the 200 ms delay, the list is rebuilt only if no newer keystroke has cancelled this
    /// token.
    /// </summary>
    private async System.Threading.Tasks.Task InternalSearchAsync(System.Threading.CancellationToken token)
    {
        await System.Threading.Tasks.Task.Delay(200);
        if (!token.IsCancellationRequested)
        {
            InternalLoadItems();
        }
    }

    /// <summary>
    /// Reloads when the intended list type differs from the current one. Otherwise it reloads only
    /// sample lists whose search has changed; an unchanged numbering list is left as is.
    /// </summary>
    public void LoadItems(bool resetSearchText)
    {
        EditableNoteItemsType prevItemsType = _currentItemsType;
        _currentItemsType = GetIntendedItemsType();

        // Recorded before the reset below, so clearing a search reloads the list. For example,
        // with "d" typed, the previous text becomes "d" and SearchText becomes "".
        // HasSearchChanged is then true, and a sample list is rebuilt unfiltered.
        _previousSearchText = SearchText;

        bool itemsTypeChanged = _currentItemsType != prevItemsType;

        if (resetSearchText && !string.IsNullOrEmpty(SearchText))
        {
            SkipNextValueChanged(nameof(SearchText));
            SearchText = string.Empty;    
        }

        if (itemsTypeChanged)
        {
            InternalLoadItems();
            return;
        }

        if (_currentItemsType is EditableNoteItemsType.Samples_Dings or EditableNoteItemsType.Samples_Notes &&
            HasSearchChanged())
        {
            InternalLoadItems();
        }
    }

    /// <summary>
    /// Always builds a new collection and assigns it to Items, so the collection is replaced, not
    /// edited. For None, Items is left untouched.
    /// </summary>
    private void InternalLoadItems()
    {
        _previousSearchText = SearchText;

        switch (_currentItemsType)
        {
            case EditableNoteItemsType.Numbering_Ding:
            case EditableNoteItemsType.Numbering_Top:
            case EditableNoteItemsType.Numbering_Bottom:
            {
                // reuse instance of BoolString
                List<BoolString> numbering = GetNumberingList();

                ObservableCollection<object> objects = new ObservableCollection<object>();
                foreach (BoolString entry in numbering)
                {
                    objects.Add(entry);
                }

                Items = objects;
            }
                break;

            case EditableNoteItemsType.Samples_Notes:
            case EditableNoteItemsType.Samples_Dings:
            {
                List<NoteSampleViewModel> allSamples = GetSampleList();
                ObservableCollection<object> itemsToAdd = new ObservableCollection<object>();

                if (string.IsNullOrEmpty(SearchText))
                {
                    foreach (NoteSampleViewModel sample in allSamples)
                    {
                        itemsToAdd.Add(sample);
                    }
                }
                else
                {
                    foreach (NoteSampleViewModel sample in allSamples)
                    {
                        if (MatchesSearch(sample))
                        {
                            itemsToAdd.Add(sample);
                        }
                    }
                }

                Items = itemsToAdd;
            }
                break;
        }
    }

    /// <summary>
    /// Compares without regard to case, so "Eb" after "eb" counts as unchanged.
    /// </summary>
    private bool HasSearchChanged()
    {
        return !string.Equals(SearchText, _previousSearchText, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Matches by substring against each sample's display name, ignoring case.
    /// </summary>
    private bool MatchesSearch(NoteSampleViewModel sample)
    {
        if (string.IsNullOrEmpty(SearchText))
        {
            return true;
        }

        string searchText = SearchText.ToLower();
        
        // When flats are shown as a symbol, every 'b' after the first character becomes '♭', so
        // "eb" matches "e♭" and "bb" becomes "b♭". The leading character is kept because it may be
        // the note name B. The check runs against the original text, so an uppercase 'B' alone
        // does not trigger it.
        if (MusicStatics.UseFlatSymbol && SearchText.Length >= 2 && SearchText.Contains('b'))
        {
            char[] searchTextChars = searchText.ToCharArray();
            for (int index = 1; index < searchTextChars.Length; index++)
            {
                if (searchTextChars[index] == 'b')
                {
                    searchTextChars[index] = '♭';
                }
            }

            searchText = new string(searchTextChars);
        }

        // Under that convention a lone "b" keeps only names starting with b, not every name that
        // contains one.
        if (searchText.Length == 1 && searchText[0] == 'b' &&
            Services.IoC.Get<EditorSettingsViewModel>().NoteNameConvention == NoteNameConvention.GermanicHTB)
        {
            return sample.DisplayName.StartsWith(searchText, StringComparison.OrdinalIgnoreCase);
        }

        return sample.DisplayName.Contains(searchText, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the editor's list itself, not a copy, so the same BoolString instances appear in
    /// Items.
    /// </summary>
    private List<BoolString> GetNumberingList()
    {
        return _currentItemsType switch
        {
            EditableNoteItemsType.Numbering_Ding => Editor.DingNumbering,
            EditableNoteItemsType.Numbering_Top => Editor.TopLayoutNumbering,
            EditableNoteItemsType.Numbering_Bottom => Editor.BottomLayoutNumbering,
            _ => null
        };
    }

    private List<NoteSampleViewModel> GetSampleList()
    {
        return _currentItemsType switch
        {
            EditableNoteItemsType.Samples_Dings => Editor.DingSamples,
            EditableNoteItemsType.Samples_Notes => Editor.NoteSamples,
            _ => null
        };
    }

    /// <summary>
    /// The order matters. Note types with no list come first, then numbering mode, and only then
    /// the ding or note sample choice.
    /// </summary>
    private EditableNoteItemsType GetIntendedItemsType()
    {
        if (NoteType == EHandpanNoteType.DingTonefield ||
            NoteType == EHandpanNoteType.TakSlap ||
            NoteType == EHandpanNoteType.Fist)
        {
            return EditableNoteItemsType.None;
        }

        if (Editor.IsEditNumberingMode)
        {
            switch (NoteType)
            {
                case EHandpanNoteType.CircleNote:
                case EHandpanNoteType.MutantNote:
                    return EditableNoteItemsType.Numbering_Top;
                case EHandpanNoteType.BottomNote:
                    return EditableNoteItemsType.Numbering_Bottom;
                case EHandpanNoteType.DingDome:
                    return EditableNoteItemsType.Numbering_Ding;
                default:
                    return EditableNoteItemsType.None;
            }
        }

        if (!IsDingSamplesList)
        {
            return EditableNoteItemsType.Samples_Notes;
        }

        return EditableNoteItemsType.Samples_Dings;
    }

    /// <summary>
    /// In numbering mode the match is by exact Text against Notation. Otherwise the note's sample
    /// is looked up only in Items, so a sample hidden by the current search yields null.
    /// </summary>
    public object GetSelectedItem()
    {
        if (Editor.IsEditNumberingMode)
        {
            if (string.IsNullOrEmpty(Notation))
            {
                return null;
            }

            List<BoolString> items = GetNumberingList();
            if (items == null)
            {
                return null;
            }

            return items.FirstOrDefault(item => item.Text == Notation, null);
        }

        if (NoteSample == null)
        {
            return null;
        }

        return Items.OfType<NoteSampleViewModel>().FirstOrDefault(sample => sample.Equals(NoteSample), null);
    }

    /// <summary>
    /// In numbering mode only a BoolString with non-empty text is applied. Outside it, a sample is
    /// applied and then played. Any other value is ignored.
    /// </summary>
    public void SetSelectedItem(object value)
    {
        if (value == null)
        {
            return;
        }

        if (Editor.IsEditNumberingMode &&
            value is BoolString notationItem &&
            !string.IsNullOrEmpty(notationItem.Text))
        {
            Editor.SetNoteNumbering(this, notationItem.Text);
            return;
        }

        if (!Editor.IsEditNumberingMode &&
            value is NoteSampleViewModel noteSampleItem &&
            noteSampleItem != null)
        {
            Editor.SetNoteSample(this, noteSampleItem);
            PlayNote();
        }
    }
}

/// <summary>
/// The default constructor leaves Overlap false. The other stores the other note's angle and the
/// combined half span, which is the least angular separation that would avoid overlap.
/// </summary>
public class CheckOverlapResult
{
    public bool Overlap;
    public double OtherCenterAngle;
    public double MinRequiredAngleSpanForNoOverlap;

    public CheckOverlapResult()
    {
    }

    public CheckOverlapResult(double otherCenterAngle, double minRequiredAngleSpan)
    {
        Overlap = true;
        OtherCenterAngle = otherCenterAngle;
        MinRequiredAngleSpanForNoOverlap = minRequiredAngleSpan;
    }
}

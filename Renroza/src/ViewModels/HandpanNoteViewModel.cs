/*
 * View model for one handpan note, holding its position, size, rotation, part, note type, labels
 * and pitch sample for binding. Every setter returns early on an equal value and otherwise raises
 * change notices, including for the derived CenterX, CenterY, MusicNoteDisplayName and
 * IsDingPitch, which have no setters of their own. The HandpanNote constructor copies a core note
 * and derives NoteType from its part. PlayNote passes the note to Host, which must be set after
 * construction because it is not serialized.
 */
using System.Text.Json.Serialization;
using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.ViewModels;

/// <summary>
/// View model of one note of a handpan: the geometry, part and pitch of core HandpanNote, plus the
/// label shown on it. The type checks read NoteType, which notes built from a part take from it.
/// </summary>
public class HandpanNoteViewModel : BaseViewModel
{
    private double _X;
    public double X
    {
        get => _X;
        set
        {
            if (_X == value) return;
            _X = value;
            OnPropertyChanged();
            // CenterX is computed from X, so bindings to it are told to refresh too.
            OnPropertyChanged(nameof(CenterX));
        }
    }

    private double _Y;
    public double Y
    {
        get => _Y;
        set
        {
            if (_Y == value) return;
            _Y = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CenterY));
        }
    }

    private double _Width;
    public double Width
    {
        get => _Width;
        set
        {
            if (_Width == value) return;
            _Width = value;
            OnPropertyChanged();
            // Width also moves the centre: with X 10 and Width 40, CenterX goes from 10 + 40 / 2 =
            // 30.
            OnPropertyChanged(nameof(CenterX));
        }
    }

    private double _Height;
    public double Height
    {
        get => _Height;
        set
        {
            if (_Height == value) return;
            _Height = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CenterY));
        }
    }

    private double _Rotation;
    public double Rotation
    {
        get => _Rotation;
        set
        {
            if (_Rotation == value) return;
            _Rotation = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Y used for display once the handpan layout is clamped (see HandpanViewModel.InitializeView).
    /// </summary>
    private double _AdjustedY;
    /// <summary>
    /// Not serialized, so a reloaded note keeps the default 0 until the layout sets it again.
    /// </summary>
    [JsonIgnore]
    public double AdjustedY
    {
        get => _AdjustedY;
        set
        {
            if (_AdjustedY == value) return;
            _AdjustedY = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Computed on each read; the X, Y, Width and Height setters raise the notices for these two.
    /// </summary>
    public double CenterX => X + Width / 2;
    public double CenterY => Y + Height / 2;

    private EHandpanPart _HandpanPart;
    public EHandpanPart HandpanPart
    {
        get => _HandpanPart;
        set
        {
            if (_HandpanPart == value) return;
            _HandpanPart = value;
            OnPropertyChanged();
        }
    }

    private EHandpanNoteType _NoteType;
    public EHandpanNoteType NoteType
    {
        get => _NoteType;
        set
        {
            if (_NoteType == value) return;
            _NoteType = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Label chosen by the user, used when the handpan uses custom numbering.
    /// </summary>
    private string? _CustomNotation;
    public string? CustomNotation
    {
        get => _CustomNotation;
        set
        {
            // Ordinal comparison, so labels that differ only in case still count as a change and
            // notify.
            if (string.Equals(_CustomNotation, value, StringComparison.Ordinal)) return;
            _CustomNotation = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Label shown on the note, set by the numbering.
    /// </summary>
    private string _Notation = string.Empty;
    public string Notation
    {
        get => _Notation;
        set
        {
            if (string.Equals(_Notation, value, StringComparison.Ordinal)) return;
            _Notation = value;
            OnPropertyChanged();
        }
    }

    private NoteSampleViewModel? _NoteSample;
    public NoteSampleViewModel? NoteSample
    {
        get => _NoteSample;
        set
        {
            // The static Equals handles null on either side; a new sample also refreshes the two
            // properties read through it.
            if (Equals(_NoteSample, value)) return;
            _NoteSample = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(MusicNoteDisplayName));
            OnPropertyChanged(nameof(IsDingPitch));
        }
    }

    /// <summary>
    /// False when no sample is set.
    /// </summary>
    public bool IsDingPitch => NoteSample?.IsDingPitch ?? false;

    /// <summary>
    /// Empty when no sample is set, so a binding never receives null.
    /// </summary>
    public string MusicNoteDisplayName => NoteSample?.DisplayName ?? string.Empty;

    /// <summary>
    /// Interval name from the root of the chord shown on the chord chart.
    /// </summary>
    private string _ChordInterval = string.Empty;
    [JsonIgnore]
    public string ChordInterval
    {
        get => _ChordInterval;
        set
        {
            if (string.Equals(_ChordInterval, value, StringComparison.Ordinal)) return;
            _ChordInterval = value;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public IHandpanHost? Host { get; set; }

    public HandpanNoteViewModel()
    {
    }

    public HandpanNoteViewModel(HandpanNote note)
    {
        HandpanPart = note.HandpanPart;
        // NoteType is derived from the part, not copied from the note; setting NoteType later does
        // not change HandpanPart.
        NoteType = note.HandpanPart.ToNoteType();
        X = note.X;
        Y = note.Y;
        Width = note.Width;
        Height = note.Height;
        Rotation = note.Rotation;
        CustomNotation = note.CustomNotation;

        // With no sample, NoteSample stays null, IsDingPitch is false and MusicNoteDisplayName is
        // empty.
        NoteSample? sample = note.GetNoteSample();
        if (sample != null)
        {
            NoteSample = new NoteSampleViewModel(sample);
        }
    }

    public bool IsPercussiveSound() => NoteType.IsPercussiveSound();
    public bool IsTakOrFist() => NoteType.IsTakOrFist();
    public bool IsCircleNote() => NoteType.IsCircleNote();
    public bool IsMutantNote() => NoteType.IsMutantNote();
    public bool IsBottomNote() => NoteType.IsBottomNote();
    public bool IsDingDome() => NoteType.IsDingDome();
    public bool IsDingTonefield() => NoteType.IsDingTonefield();
    public bool IsNoteTonefield() => NoteType.IsNoteTonefield();

    /// <summary>
    /// Reads HandpanPart, while the type checks above read NoteType, so the two can disagree if
    /// NoteType is changed alone.
    /// </summary>
    public ENotation GetNotation() => HandpanPart.ToNotation();

    public void PlayNote()
    {
        // Does nothing when no Host has been set.
        Host?.PlayNote(this);
    }
}

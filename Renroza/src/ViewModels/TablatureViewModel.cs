/*
 * Holds the editable state of one tablature: name, artist, comment, tracks, tempo track,
 * subdivision defaults, undo and redo stacks, and links to the editor and selection, all with
 * change notifications for binding. Editor-facing properties carry JsonIgnore, so JSON
 * serialization skips them. Copy produces a new instance by converting to the model form and back.
 * The redraw properties in the Binding Updates region act as change-notification signals for bound
 * views, and ResetVisualBindings returns most of them to their defaults. The small index classes
 * at the end carry bar, subdivision and note positions for those redraw requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.UndoRedo;

namespace Renroza.ViewModels;

public class TablatureViewModel : BaseViewModel
{
    /// <summary>
    /// Leaves TempoTrack, Name and Artist unset for callers that fill them in afterwards, as
    /// DesignTablatureViewModel does.
    /// </summary>
    public TablatureViewModel() {}

    /// <summary>
    /// InfoChanged is passed as the callback for both name editors. A change to SelectedTrack is
    /// forwarded to the editor through SelectedTrackChanged.
    /// </summary>
    public TablatureViewModel(string name, string artist)
    {
        TempoTrack = new();
        Name = new(name, InfoChanged);
        Artist = new(artist, InfoChanged);
        
        AddValueChangedHandler(nameof(SelectedTrack), SelectedTrackChanged);
    }

    /// <summary>
    /// A plain field with no notification; DefaultBeatsPerBar and GetDuration read it, so it must
    /// be set before either is used.
    /// </summary>
    public TempoTrack TempoTrack;

    private EditableNameViewModel? _name;
    private EditableNameViewModel? _artist;
    private string? _comment;
    private ObservableCollection<TrackViewModel> _tracks = [];
    private int _defaultSubdivisionsPerBeat = 4;
    private Stack<UndoableCommand> _undoStack = [];
    private Stack<UndoableCommand> _redoStack = [];
    private TablatureEditorViewModel? _editor;
    private TrackViewModel? _selectedTrack;
    private Selection? _selection;

    public EditableNameViewModel? Name { get => _name; set { if (Equals(_name, value)) return; _name = value; OnPropertyChanged(nameof(Name)); } }
    public EditableNameViewModel? Artist { get => _artist; set { if (Equals(_artist, value)) return; _artist = value; OnPropertyChanged(nameof(Artist)); } }
    public string? Comment { get => _comment; set { if (string.Equals(_comment, value, StringComparison.Ordinal)) return; _comment = value; OnPropertyChanged(nameof(Comment)); } }
    public ObservableCollection<TrackViewModel> Tracks { get => _tracks; set { if (Equals(_tracks, value)) return; _tracks = value; OnPropertyChanged(nameof(Tracks)); } }
    /// <summary>
    /// The setter also notifies DefaultSubdivisionCountPerBar, because that value is derived from
    /// this one.
    /// </summary>
    public int DefaultSubdivisionsPerBeat { get => _defaultSubdivisionsPerBeat; set { if (_defaultSubdivisionsPerBeat == value) return; _defaultSubdivisionsPerBeat = value; OnPropertyChanged(nameof(DefaultSubdivisionCountPerBar)); OnPropertyChanged(nameof(DefaultSubdivisionsPerBeat)); } }

    /// <summary>
    /// The undo and redo stacks are per-session editor state and are excluded from JSON.
    /// </summary>
    [JsonIgnore] public Stack<UndoableCommand> UndoStack { get => _undoStack; set { if (Equals(_undoStack, value)) return; _undoStack = value; OnPropertyChanged(nameof(UndoStack)); } }
    [JsonIgnore] public Stack<UndoableCommand> RedoStack { get => _redoStack; set { if (Equals(_redoStack, value)) return; _redoStack = value; OnPropertyChanged(nameof(RedoStack)); } }
    [JsonIgnore] public TablatureEditorViewModel? Editor { get => _editor; set { if (Equals(_editor, value)) return; _editor=value; OnPropertyChanged(nameof(Editor)); }}
    [JsonIgnore] public TrackViewModel? SelectedTrack { get => _selectedTrack; set { if (Equals(_selectedTrack, value)) return; _selectedTrack = value; OnPropertyChanged(nameof(SelectedTrack)); } }
    [JsonIgnore] public Selection? Selection { get => _selection; set { if (Equals(_selection, value)) return; _selection = value; OnPropertyChanged(nameof(Selection)); } }
    public int DefaultBeatsPerBar => TempoTrack.DefaultBeatsPerBar;
    /// <summary>
    /// With 4 beats per bar and 4 subdivisions per beat, this gives 16. A change to the tempo
    /// track's beats raises no notification for it.
    /// </summary>
    public int DefaultSubdivisionCountPerBar => DefaultBeatsPerBar * DefaultSubdivisionsPerBeat;
    /// <summary>
    /// Returns a new instance on every access, named with the localized placeholder name and
    /// artist.
    /// </summary>
    public static TablatureViewModel EmptyTablature => new(Common.Untitled, Shared.Artist);

    public void MarkAsModified()
    {
        Editor?.MarkDirty();
    }

    public double GetDuration() => TempoTrack.GetTrackDuration();
    
    private void SelectedTrackChanged() => Editor?.SelectedTrackChanged();

    /// <summary>
    /// Round-trips through the model form to get a separate view model instance.
    /// </summary>
    public TablatureViewModel Copy() => MVVMConverter.ToViewModel(MVVMConverter.ToModel(this));

    public void SetTrackNumber()
    {
        // Numbers are one-based and follow list order: three tracks get 1, 2 and 3. Rerun this
        // after tracks are added, removed or reordered.
        for (int i = 0; i < Tracks.Count; i++) Tracks[i].Number = i + 1;
    }

    /// <summary>
    /// Called after a Name or Artist edit. It marks the document dirty and returns focus to the
    /// editor, which must be set at that point. The completed task fits an async callback
    /// signature.
    /// </summary>
    public Task InfoChanged()
    {
        MarkAsModified();
        Editor!.Focus();
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Passes the same starting bar index to every track.
    /// </summary>
    public void UpdateSubdivisions(int fromBarIndex)
    {
        foreach (var track in Tracks) track.UpdateSubdivisions(fromBarIndex);
    }

    /// <summary>
    /// Trims the name and treats an empty value or the localized placeholder as no artist. So "
    /// Band " gives "Band", and the placeholder gives "".
    /// </summary>
    public string? GetArtist()
    {
        var artist = Artist!.Name?.Trim() ?? string.Empty;

        if (string.IsNullOrEmpty(artist) || Shared.Artist.Equals(artist)) return string.Empty;
        
        return artist;
    }

    /// <summary>
    /// A name of "Song" with artist "Band" gives "Song - Band", while an empty or placeholder
    /// artist gives just "Song". Only a null name falls back to Common.Untitled; a whitespace-only
    /// name trims to "".
    /// </summary>
    public string? GetDefaultFileName()
    {
        var artist = Artist!.Name?.Trim();
        var tabName = Name!.Name?.Trim() ?? Common.Untitled;
        var artistIsEmpty = string.IsNullOrEmpty(artist) || Renroza.Localization.Shared.Artist.Equals(artist);
        var defaultFileName = string.Empty;
        
        if (artistIsEmpty) defaultFileName = tabName;
        else defaultFileName = $"{tabName} - {artist}";
        
        return defaultFileName;
    }

    #region Binding Updates

    /// <summary>
    /// Each backing field below feeds a property that bound views observe as a redraw request, not
    /// as stored data.
    /// </summary>
    private bool _updateLayout;
    private bool _redrawTempo;
    private bool _redrawAllNotes;
    private RedrawNoteArgs? _redrawNote;
    private BarSpan? _redrawBars;
    private Vector1? _redrawSection;
    private Vector3? _redrawAnnotation;
    private bool _updateDesignProperty;
    private bool _updateFontScale;

    public bool UpdateLayout { get => _updateLayout; set { if (_updateLayout == value) return; _updateLayout = value; OnPropertyChanged(nameof(UpdateLayout)); } }
    public bool RedrawTempo { get => _redrawTempo; set { if (_redrawTempo == value) return; _redrawTempo = value; OnPropertyChanged(nameof(RedrawTempo)); } }
    public bool RedrawAllNotes { get => _redrawAllNotes; set { if (_redrawAllNotes == value) return; _redrawAllNotes = value; OnPropertyChanged(nameof(RedrawAllNotes)); } }
    public RedrawNoteArgs? RedrawNote { get => _redrawNote; set { if (Equals(_redrawNote, value)) return; _redrawNote = value; OnPropertyChanged(nameof(RedrawNote)); } }
    public BarSpan? RedrawBars { get => _redrawBars; set { if (Equals(_redrawBars, value)) return; _redrawBars = value; OnPropertyChanged(nameof(RedrawBars)); } }
    public Vector1? RedrawSection { get => _redrawSection; set { if (Equals(_redrawSection, value)) return; _redrawSection = value; OnPropertyChanged(nameof(RedrawSection)); } }
    public Vector3? RedrawAnnotation { get => _redrawAnnotation; set { if (Equals(_redrawAnnotation, value)) return; _redrawAnnotation = value; OnPropertyChanged(nameof(RedrawAnnotation)); } }
    public bool UpdateDesignProperty { get => _updateDesignProperty; set { if (_updateDesignProperty == value) return; _updateDesignProperty = value; OnPropertyChanged(nameof(UpdateDesignProperty)); } }
    public bool UpdateFontScale { get => _updateFontScale; set { if (_updateFontScale == value) return; _updateFontScale = value; OnPropertyChanged(nameof(UpdateFontScale)); } }
    /// <summary>
    /// Flips the value, so every call raises a notification whatever the previous state was.
    /// </summary>
    public void InvalidateNotesVisual() => RedrawAllNotes = !RedrawAllNotes;
    public void Redraw(TablatureNote? note, bool redrawBackground = false, string tempNotation = "")
    {
        // A null note produces no request.
        if (note is null) return;
        // A new RedrawNoteArgs is created on each call. The class has no Equals override, so even
        // a repeat of the same position compares unequal and notifies again.
        RedrawNote = new() { TempNotation = tempNotation, BarIndex = note.Subdivision.BarIndex, SubdivisionIndex = note.SubdivisionIndex, NoteIndex = note.NoteIndex, RedrawBackground = redrawBackground };
    }

    /// <summary>
    /// Returns flags to false and requests to null, so the next set to true or to a new object
    /// registers as a change.
    /// </summary>
    public void ResetVisualBindings()
    {
        UpdateLayout = false;
        RedrawTempo = false;
        RedrawAllNotes = false;
        UpdateDesignProperty = false;
        UpdateFontScale = false;
        RedrawNote = null;
        RedrawSection = null;
        RedrawAnnotation = null;
    }
    #endregion
}

/// <summary>
/// Design-time sample with two tracks numbered 1 and 2.
/// </summary>
public class DesignTablatureViewModel : TablatureViewModel
{
    public DesignTablatureViewModel() : this(new DesignTablatureEditorViewModel()) { }

    public DesignTablatureViewModel(DesignTablatureEditorViewModel editor)
    {
        Editor = editor;
        Name = new("When the Wind Talks");
        Artist = new("Malte Marten");
        TempoTrack = new();
        Tracks = new()
        {
            new DesignTrackViewModel(this, "C# Annaziska 9"),
            new DesignTrackViewModel(this, "F Low Pygmy 20"),
        };
        var trackIndex = 1;
        foreach (var track in Tracks)
        {
            track.Number = trackIndex;
            trackIndex++;
        }
    }
}

/// <summary>
/// A bar range, given by start and end indexes, to redraw.
/// </summary>
public class BarSpan(int fromBarIndex, int toBarIndex)
{
    public int FromBarIndex = fromBarIndex;
    public int ToBarIndex = toBarIndex;
}
/// <summary>
/// Identifies a single bar by its index.
/// </summary>
public class Vector1(int barIndex)
{
    public int BarIndex = barIndex;
}
public class Vector2(int subdivisionIndex, int noteIndex)
{
    public int SubdivisionIndex = subdivisionIndex;
    public int NoteIndex = noteIndex;
}
/// <summary>
/// A position given as bar, subdivision and note.
/// </summary>
public class Vector3
{
    public int BarIndex;
    public int SubdivisionIndex;
    public int NoteIndex;

    public Vector3() { }
    /// <summary>
    /// The note index defaults to 0 when only the bar and subdivision are given.
    /// </summary>
    public Vector3(int barIndex, int subdivisionIndex)
    {
        BarIndex = barIndex;
        SubdivisionIndex = subdivisionIndex;
        NoteIndex = 0;
    }
    public Vector3(int barIndex, int subdivisionIndex, int noteIndex)
    {
        BarIndex = barIndex;
        SubdivisionIndex = subdivisionIndex;
        NoteIndex = noteIndex;
    }
}
/// <summary>
/// A note position plus whether to redraw its background and the temporary notation text to show.
/// </summary>
public class RedrawNoteArgs : Vector3
{
    public bool RedrawBackground;
    public string? TempNotation;

    public RedrawNoteArgs() { }
}

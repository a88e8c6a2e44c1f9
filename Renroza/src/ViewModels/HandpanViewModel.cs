/*
 * Holds one handpan layout for the views: its notes, name, description, and the panel size and
 * vertical offset used to draw them. InitializeView is the entry point once Notes is filled: it
 * gives every note the host, sets numbering and display names, rebuilds the description and places
 * the notes vertically. Scales, chords and the ding sample names are worked out from the notes'
 * samples on the first call and then kept in private fields. The highlight methods look up
 * matching notes in Notes and set their played or chord state. Two design subclasses build a fixed
 * sample layout for previews.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using System;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Services.Audio;

namespace Renroza.ViewModels;

public class HandpanViewModel : BaseViewModel
{
    // PROPERTIES
    private string? _Name;
    /// <summary>
    /// GetScales uses this name to narrow the result when the notes fit more than one scale.
    /// </summary>
    public string? Name
    {
        get => _Name;
        set
        {
            if (string.Equals(_Name, value, StringComparison.Ordinal)) return;
            _Name = value;
            OnPropertyChanged();
        }
    }

    private string? _Description;
    public string? Description
    {
        get => _Description;
        set
        {
            if (string.Equals(_Description, value, StringComparison.Ordinal)) return;
            _Description = value;
            OnPropertyChanged();
        }
    }

    private bool _IsFirstNoteCentered;
    public bool IsFirstNoteCentered
    {
        get => _IsFirstNoteCentered;
        set
        {
            if (_IsFirstNoteCentered == value) return;
            _IsFirstNoteCentered = value;
            OnPropertyChanged();
        }
    }

    private bool _UseCustomNumbering;
    public bool UseCustomNumbering
    {
        get => _UseCustomNumbering;
        set
        {
            if (_UseCustomNumbering == value) return;
            _UseCustomNumbering = value;
            OnPropertyChanged();
        }
    }

    private int _MutantNotesLayoutId;
    public int MutantNotesLayoutId
    {
        get => _MutantNotesLayoutId;
        set
        {
            if (_MutantNotesLayoutId == value) return;
            _MutantNotesLayoutId = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Assigning a different list instance raises a change, because List equality is by reference.
    /// Adding or removing items in place raises nothing.
    /// </summary>
    private List<InteractiveHandpanNoteViewModel> _Notes = new();
    public List<InteractiveHandpanNoteViewModel> Notes
    {
        get => _Notes;
        set
        {
            if (Equals(_Notes, value)) return;
            _Notes = value;
            OnPropertyChanged();
        }
    }

    private double _Width = HandpanGeometry.PanelWidth;
    public double Width
    {
        get => _Width;
        set
        {
            if (_Width == value) return;
            _Width = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Keeps the panel default unless AdjustYCoordinate runs with clamping, which sets it to the
    /// content height or the minimum height, whichever is larger.
    /// </summary>
    private double _Height = HandpanGeometry.PanelHeight;
    public double Height
    {
        get => _Height;
        set
        {
            if (_Height == value) return;
            _Height = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// AdjustYCoordinate sets this to the default top minus the same slack it subtracts from each
    /// note, so the drawn shape moves with the notes.
    /// </summary>
    private double _LayoutY = HandpanGeometry.HandpanTopY;
    public double LayoutY
    {
        get => _LayoutY;
        set
        {
            if (_LayoutY == value) return;
            _LayoutY = value;
            OnPropertyChanged();
        }
    }

    // METHODS
    public void InitializeView(IHandpanHost host, bool clampHeight)
    {
        // Each note needs the host before anything can play through it.
        foreach (var note in Notes)
        {
            note.Host = host;
        }

        UpdateNumbering();
        UpdateNoteDisplayNames();
        SetDescription();
        AdjustYCoordinate(clampHeight);
    }

    public void UpdateNoteDisplayNames()
    {
        foreach (var handPanNote in Notes)
        {
            handPanNote.NoteSample?.SetDisplayName();
        }
    }

    /// <summary>
    /// With UseCustomNumbering off, the standard numbering from HandpanNumbering is applied to
    /// every note.
    /// </summary>
    public void UpdateNumbering()
    {
        if (UseCustomNumbering)
        {
            SetCustomNumbering();
            return;
        }

        HandpanNumbering.SetNumbering(Notes);
    }

    protected void SetCustomNumbering()
    {
        var numberingConvention = Services.IoC.Get<EditorSettingsViewModel>().NumberingConvention;
        var canUseCustomNumbering = true;
        
        // Custom notation counts only if every non-percussive note has one. A single missing value
        // falls back to standard numbering for the whole pan.
        foreach (var note in Notes)
        {
            if (!note.IsPercussiveSound() && string.IsNullOrEmpty(note.CustomNotation))
            {
                canUseCustomNumbering = false;
                break;
            }
        }
        
        if (canUseCustomNumbering)
        {
            foreach (var note in Notes)
            {
                note.Notation = note.CustomNotation ?? string.Empty;
            }

            return;
        }
        
        // The fallback writes the computed notation back into CustomNotation, so the next call
        // finds every note filled and takes the custom branch.
        HandpanNumbering.SetNumbering(Notes);
        
        foreach (var note in Notes)
        {
            note.CustomNotation = note.Notation;
        }
    }

    protected void AdjustYCoordinate(bool clampHeight)
    {
        if (!clampHeight)
        {
            // In the design mode, the coordinates are just what they are
            // For clamping they are calculated at runtime
            foreach (var note in Notes)
            {
                note.AdjustedY = note.Y;
            }

            return;
        }

        // The scan starts from the fixed top and bottom, so the range only grows outward: notes
        // inside those bounds never shrink it.
        var topY = HandpanGeometry.HandpanTopY; // ding padding
        var bottomY = HandpanGeometry.HandpanBottomY; // nothing in distance
        
        foreach (var note in Notes)
        {
            topY = Math.Min(topY, note.Y);
            bottomY = Math.Max(bottomY, note.Y + note.Height);
        }

        // last min distance is 288, 62 to go
        var settingHeight = HandpanGeometry.MinHandpanHeight;
        // Example: topY ends at 10, bottomY at 300, minimum 350. potentialHeight is 290, Height
        // becomes 350 and slack is 10 - (60 / 2) = -20. Every note moves down by 20, which centres
        // the content in the taller panel.
        var potentialHeight = bottomY - topY;
        Height =  Math.Max(potentialHeight, settingHeight);
        
        var slack = topY;
        if (settingHeight > potentialHeight)
        {
            slack -= (settingHeight - potentialHeight) / 2;
        }

        // Without clamping, LayoutY and Height keep their earlier values and only AdjustedY is
        // set.
        LayoutY = HandpanGeometry.HandpanTopY - slack;
        
        foreach (var handpanNote in Notes)
        {
            handpanNote.AdjustedY = handpanNote.Y - slack;
        }
    }
    
    public void SetDescription()
    {
        // HandpanNumberingSolver acts as the comparer, so the description follows numbering order
        // and not list order.
        var orderedNotes = Notes.OrderBy(x => x, new HandpanNumberingSolver());
        var descriptionBuilder = new StringBuilder();
        // The ding is followed by " /", bottom notes go in parentheses, tonefields appear plain,
        // and any other part is skipped. Ding D, tonefields A and C and bottom F, in that order,
        // give "D / A C (F)".
        foreach (var note in orderedNotes)
        {
            if (note.IsDingDome())
            {
                descriptionBuilder.Append($" {note.MusicNoteDisplayName} /");
                continue;
            }
                
            if (note.IsBottomNote())
            {
                descriptionBuilder.Append($" ({note.MusicNoteDisplayName})");
                continue;
            }
                
            if (note.IsNoteTonefield())
            {
                descriptionBuilder.Append($" {note.MusicNoteDisplayName}");
                continue;
            }
        }

        // The leading space added before each entry is trimmed. With no matching notes the result
        // is empty.
        Description = descriptionBuilder.ToString()?.TrimStart() ?? string.Empty;
    }
    
    /// <summary>
    /// Only the name, flags, layout id and note copies with their samples are carried over.
    /// Description, size, LayoutY and the cached music data start fresh, and the copied notes have
    /// no host until InitializeView runs on the copy.
    /// </summary>
    public HandpanViewModel Copy()
    {
        var copiedNotes = Notes.Select(n => n.Copy(true));
        
        var result = new HandpanViewModel
        {
            Name = Name,
            IsFirstNoteCentered = IsFirstNoteCentered,
            UseCustomNumbering = UseCustomNumbering,
            MutantNotesLayoutId = MutantNotesLayoutId,
            Notes = copiedNotes.ToList()
        };
        
        return result;
    }

    public InteractiveHandpanNoteViewModel? FindNote(EHandpanPart handpanNote)
    {
        // The default enum value stands for no part and never matches. Otherwise the first note
        // with that part is returned.
        if (handpanNote == default)
        {
            return null;
        }

        foreach (var note in Notes)
        {
            if (note.HandpanPart == handpanNote)
            {
                return note;
            }
        }

        return null;
    }

    private string? _fistSoundName;
    public string GetFistSoundName()
    {
        // The check uses IsNullOrEmpty, so an empty sample name is computed again on the next
        // call.
        if (string.IsNullOrEmpty(_fistSoundName))
        {
            var dingNote = Notes.FirstOrDefault(x => x.HandpanPart == EHandpanPart.DingDome)?.NoteSample;

            if (dingNote != null)
            {
                var octave = dingNote.Octave; 
                var noteValue = dingNote.Note.GetNumericValue(octave);
                // Lowers the ding's octave one step at a time until its numeric value is no higher
                // than HighestDingValue. The fist sample is then named for that lowered pitch.
                while (noteValue > HandpanStatics.HighestDingValue)
                {
                    octave--;
                    noteValue = dingNote.Note.GetNumericValue(octave);
                }

                _fistSoundName =
                    SoundSamples.GetSampleName(dingNote.Note, octave, EDingSampleType.Fist);
            }
            else
            {
                var scales = GetScales();
                if (scales.Count > 0)
                {
                    var rootNote = scales[0].RootNote;
                    // With no ding, the root of the first candidate scale is used: octave 2 for
                    // roots above F sharp in the enum order, octave 3 for the others. With no
                    // scale at all, C3 is used.
                    var octave = (int)rootNote > (int)ENote.Fsharp ? 2 : 3;
                    _fistSoundName =
                        SoundSamples.GetSampleName(rootNote, octave, EDingSampleType.Fist);    
                }
                else
                {
                    _fistSoundName =
                        SoundSamples.GetSampleName(ENote.C, 3, EDingSampleType.Fist);
                }
            }
        }
        
        return _fistSoundName;
    }

    private string? _dingTonefieldSoundName;
    public string GetDingTonefieldSoundName()
    {
        // This cache checks only for null. A pan without a ding stores an empty string, and later
        // calls return it without searching again.
        if (_dingTonefieldSoundName == null)
        {
            _dingTonefieldSoundName = string.Empty;
            var dingNote = Notes.FirstOrDefault(x => x.HandpanPart == EHandpanPart.DingDome)?.NoteSample;

            if (dingNote != null)
            {
                var octave = dingNote.Octave;
                var noteValue = dingNote.Note.GetNumericValue(octave);
                while (noteValue > HandpanStatics.HighestDingValue)
                {
                    octave--;
                    noteValue = dingNote.Note.GetNumericValue(octave);
                }

                _dingTonefieldSoundName =
                    SoundSamples.GetSampleName(dingNote.Note, octave, EDingSampleType.DingTonefield);
            }
            else
            {
                _dingTonefieldSoundName = string.Empty;
            }
        }
            
        return _dingTonefieldSoundName;
    }
    
    public IEnumerable<NoteTranspositionData> GetTranspositionData()
    {
        // Notes without a sample are left out, and the transposition data carries each remaining
        // note's part notation and its sample.
        return Notes
            .Where(x => x.NoteSample != null)
            .Select(x => new NoteTranspositionData(x.HandpanPart.ToNotation(), x.NoteSample!));
    }

    private List<Scale>? _potentialScales;
    public List<Scale> GetScales()
    {
        if (_potentialScales == null)
        {
            // Scales are found from the distinct note names, ignoring octaves.
            _potentialScales = MusicStatics.FindScales(GetMusicNotes());
            // When several scales fit and a ding exists, the scale implied by the name and ding
            // replaces the list. This happens only if that scale is already among the candidates,
            // otherwise every candidate stays.
            if (_potentialScales.Count > 1)
            {
                var ding = Notes.FirstOrDefault(n => n.HandpanPart == EHandpanPart.DingDome)?.NoteSample?.Note;
                if (ding != null)
                {
                    var scaleFromName = MusicStatics.GetScaleFromHandpanName(Name, ding.Value);
                    if (scaleFromName != null && _potentialScales.Any(s => s.Equals(scaleFromName)))
                    {
                        _potentialScales = new() {scaleFromName};   
                    }
                }
            }
        }

        return _potentialScales;
    }
    
    public HashSet<ENote> GetMusicNotes()
    {
        var result = Notes
            .Where(n => n.NoteSample != null)
            .Select(n => n.NoteSample!.Note)
            .ToHashSet();

        return result;
    }

    /// <summary>
    /// Every highlight is cleared first, so notes missing from playedNotes end up null. Matched
    /// notes become true when played by the right hand and false otherwise.
    /// </summary>
    public void HighlightPlayedNotes(List<PlayedNote> playedNotes)
    {
        TurnOffHighlightedNotes();
        
        foreach (var playedHandpanNote in playedNotes)
        {
            var handpanNote = FindNote(playedHandpanNote.HandpanNote);
            if (handpanNote != null)
            {
                handpanNote.IsPlayed = playedHandpanNote.IsPlayedByRightHand;
            }
        }
    }

    public void TurnOffHighlightedNotes()
    {
        foreach (var note in Notes)
        {
            note.IsPlayed = null;
        }
    }
    
    /// <summary>
    /// This is an iterator: clearing and marking happen only as the result is enumerated, and
    /// enumerating it twice repeats them. Notes in the chord are yielded. Only the chord's root
    /// gets ShowChord true, other chord notes get false, and notes outside the chord stay null.
    /// </summary>
    public IEnumerable<InteractiveHandpanNoteViewModel> HighlightChordNotes(ENote rootNote, List<ChordNote> notes, 
        bool showChordIntervalName)
    {
        TurnOffChordNotes();

        foreach (var note in Notes)
        {
            if (note.NoteSample == null) continue;

            var chordNote = notes.FirstOrDefault(x => x.Note == note.NoteSample.Note);
            if (chordNote != null)
            {
                // this time it is enough to keep UI simple and hide
                // the chords whose root should not be highlighted
                note.ShowChord = chordNote.IsRootNote;
                
                if (showChordIntervalName)
                {
                    note.ChordInterval = chordNote.IntervalName;
                }

                yield return note;
            }
            else
            {
                // Notes outside the chord still get an interval name measured from rootNote when
                // names are shown.
                if (showChordIntervalName)
                {
                    note.ChordInterval =
                        MusicStatics.GetIntervalName(rootNote, note.NoteSample.Note);
                }
            }
        }
    }

    public void TurnOffChordNotes()
    {
        foreach (var note in Notes)
        {
            note.ShowChord = null;
            // Resets both chord markers on every note, including notes without a sample.
            note.ChordInterval = string.Empty;
        }
    }

    private List<ChordCategoryViewModel>? _chordCategories;
    /// <summary>
    /// Chords are found once and kept. FindChords always sets the field, and the null fallback only
    /// guards the return type.
    /// </summary>
    public List<ChordCategoryViewModel> GetChords()
    {
        if (_chordCategories == null)
        {
            FindChords();
        }
        
        return _chordCategories ?? new List<ChordCategoryViewModel>();
    }
    
    private void FindChords()
    {
        _chordCategories = new();
        // notes may contain not only dings, but also some bottom and other notes
        // so, we actually have some (hopefully not absolutely) random set of notes
        
        // get all the notes rotated so they would fit in the first octave for easy chord finding
        var notesDict = new Dictionary<int, ENote>();
        // Keys come from the parameterless GetNumericValue, so the same note name in different
        // octaves shares one key and is kept once.
        foreach (var note in Notes)
        {
            if (note.NoteSample != null)
            {
                var musicNote = note.NoteSample.Note;
                var key = musicNote.GetNumericValue();
                notesDict[key] = musicNote;
            }
        }
            
        // go over each note
        foreach (var note in notesDict.Values)
        {
            // try to build each chord, for which there is matching structure (like "major, minor, ...")
            foreach (var chordStructure in MusicStatics.ChordStructures)
            {
                TryAddChord(note, chordStructure, notesDict);
            }
        }

        // Categories are sorted by their category value after all chords are added.
        _chordCategories = _chordCategories.OrderBy(x => x.ChordCategory).ToList();
    }
    private void TryAddChord(ENote rootNote, ChordStructure chordStructure, Dictionary<int, ENote> map)
    {
        var rootNumericValue = MusicStatics.GetNumericValue(rootNote);
        var notes = new List<ChordNote> { new ChordNote(rootNote, isRootNote:true, "1") };

        foreach (var interval in chordStructure.Intervals)
        {
            // calculate the value for this note, which would be needed for this chord
            var noteValue = MusicStatics.AddInterval_Normalized(rootNumericValue, interval);
            // One missing interval drops the whole chord, and nothing is added for that root and
            // structure.
            if (map.ContainsKey(noteValue))
            {
                var chordNote = new ChordNote(map[noteValue], isRootNote:false, MusicStatics.GetIntervalName(interval));
                notes.Add(chordNote);
            }
            else
            {
                return;
            }
        }

        var chord = new ChordViewModel(chordStructure.ChordType, rootNote, notes);
        // The chord goes into the category for its chord type, which is created on first use.
        GetChordsCategory(chordStructure.ChordType).Chords.Add(chord);
    }

    private ChordCategoryViewModel GetChordsCategory(EChordType chordType)
    {
        var chordCategory = MusicStatics.GetChordCategory(chordType);
        // _chordCategories is set before any chord is added, so it is not null here. Lookup is a
        // linear search by category.
        foreach (var category in _chordCategories!)
        {
            if (category.ChordCategory == chordCategory)
            {
                return category;
            }
        }

        var result = new ChordCategoryViewModel(chordCategory);
        _chordCategories.Add(result);
        return result;
    }
}

public class DesignHandpanViewModel_Adjusted : DesignHandpanViewModel
{
    public DesignHandpanViewModel_Adjusted()
    {
        // The base constructor has already set AdjustedY without clamping. This call clamps, which
        // sets Height, LayoutY and AdjustedY again.
        AdjustYCoordinate(true);
    }
}

public class DesignHandpanViewModel : HandpanViewModel
{
    public DesignHandpanViewModel()
    {
        // Fills a fixed sample pan for the designer: one ding, ten tonefields, three mutant notes,
        // six bottom notes and the percussive sounds from the generator.
        Name = "F# Kurd 20";
        UseCustomNumbering = false;
        
        IsFirstNoteCentered = true;
        MutantNotesLayoutId = 3;
        var mutantNotesCount = 10;
        const int bottomLayoutsCount = 1;
        const int bottomNotesTotalCount = 16;

        var dings = HandpanNotesGenerator.GetDings(bottomLayoutsCount, MutantNotesLayoutId);
        var tonefieldNotes = HandpanNotesGenerator.GetCircleNotes(mutantNotesCount, IsFirstNoteCentered);
        var mutantNotes = HandpanNotesGenerator.GetMutantNotes(MutantNotesLayoutId, bottomLayoutsCount);
        var bottomNotes = HandpanNotesGenerator.GetBottomNotes_Legacy(bottomNotesTotalCount);
        var percussiveSounds = HandpanNotesGenerator.GetPercussiveSounds(mutantNotesCount, IsFirstNoteCentered,
            bottomLayoutsCount, MutantNotesLayoutId);

        // SetNote changes the generator's HandpanNote objects in place, so this must happen before
        // they are wrapped in view models below.
        SetNote(dings[1], "D", ENote.Fsharp, octave: 3, isDingPitch:true);
        SetNote(tonefieldNotes[0], "1", ENote.Csharp, 4);
        SetNote(tonefieldNotes[1], "2", ENote.D, 4);
        SetNote(tonefieldNotes[2], "3", ENote.E, 4);
        SetNote(tonefieldNotes[3], "4", ENote.Fsharp, 4);
        SetNote(tonefieldNotes[4], "5", ENote.Gsharp, 4);
        SetNote(tonefieldNotes[5], "6", ENote.A, 4);
        SetNote(tonefieldNotes[6], "7", ENote.B, 4);
        SetNote(tonefieldNotes[7], "8", ENote.Csharp, 5);
        SetNote(tonefieldNotes[8], "9", ENote.D, 5);
        SetNote(tonefieldNotes[9], "10", ENote.E, 5);

        SetNote(mutantNotes[0], "11", ENote.Fsharp, 5);
        SetNote(mutantNotes[1], "12", ENote.Gsharp, 5);
        SetNote(mutantNotes[2], "13", ENote.A, 5);

        SetNote(bottomNotes[0], "B6", ENote.B, octave: 3);
        SetNote(bottomNotes[1], "B1", ENote.Csharp, octave: 3);
        SetNote(bottomNotes[2], "B5", ENote.A, octave: 3);
        SetNote(bottomNotes[3], "B3", ENote.E, octave: 3);
        SetNote(bottomNotes[4], "B2", ENote.D, octave: 3);
        SetNote(bottomNotes[5], "B4", ENote.Gsharp, octave: 3);

        var allNotes = dings
            .Concat(tonefieldNotes)
            .Concat(mutantNotes)
            .Concat(bottomNotes)
            .Concat(percussiveSounds);
        // After wrapping, display names and the description are built from these notes, without
        // numbering or hosts.
        Notes = allNotes.Select(n => new InteractiveHandpanNoteViewModel(n)).ToList();
        UpdateNoteDisplayNames();
        
        SetDescription();
        AdjustYCoordinate(false);
    }

    private void SetNote(HandpanNote note, string notation, ENote musicNote, int octave, bool isDingPitch = false)
    {
        // Sets the pitch, octave, ding flag and custom notation on the raw note. The notation
        // takes effect only through custom numbering.
        note.NoteName = musicNote;
        note.Octave = octave;
        note.IsDingPitch = isDingPitch;
        note.CustomNotation = notation;
    }
}

/*
 * Builds the view state for a dialog that maps the notes of one handpan onto another handpan's
 * notes at several semitone shifts. A TranspositionFinder supplies the source notes, the target
 * notes and the candidate shifts. TranspositionPageViewModel turns each shift into a
 * TranspositionViewModel, whose TransposedNoteViewModel rows pair each source note with a matching
 * target note or, when there is none, a suggested note to add. The user can change a row's
 * selection from a list that all rows share, and every change recomputes that shift's coverage
 * metrics from the play counts on the source notes. HasError reports an error until one shift is
 * selected, and a preview item pairs a handpan name with a whole-number match percentage.
 */
using Renroza.Core;
using Renroza.Services.Handpan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// Result for one candidate shift. The constructor sets only SemitoneShift, and the other fields
/// stay at zero or false until something assigns them.
/// </summary>
public class TranspositionAttempt
{
    public int SemitoneShift;
    public int TransposedNotes;
    public int NotesPlayed;
    public int NotesPlayed_OctaveAdjusted;
    public int TransposedNotes_OctaveAdjusted;
    public bool IsIntendedScale;
    public bool IsFullTranspose;

    public TranspositionAttempt(int modifier)
    {
        SemitoneShift = modifier;
    }
}

/// <summary>
/// One selectable note of a handpan. MakeTranspositionViewModel adds a semitone shift to a source
/// NoteValue and looks for a target note whose NoteValue equals the result exactly.
/// </summary>
public class NoteTranspositionData
{
    public ENote Note;
    public int Octave;
    public int NoteValue;
    public ENotation Notation;
    public string DisplayName { get; set; }
    public int TimesPlayed { get; set; } // The times the note was played in the song

    /// <summary>
    /// Copies the pitch data from the sample. When the notation is a ding notation, the display
    /// name gets a " - ding" suffix so the ding stands out in the selection list.
    /// </summary>
    public NoteTranspositionData(ENotation notation, NoteSampleViewModel noteSample)
    {
        Notation = notation;
        NoteValue = noteSample.GetNumericValue();
        Octave = noteSample.Octave;
        Note = noteSample.Note;
        DisplayName = notation.IsDingNotation()
            ? noteSample.DisplayName + " - ding"
            : noteSample.DisplayName;
    }

    /// <summary>
    /// Label-only entry that leaves Note, Octave, NoteValue and Notation at their defaults. It is
    /// used for the delete option and for design data.
    /// </summary>
    public NoteTranspositionData(string displayName)
    {
        DisplayName = displayName;
    }

    /// <summary>
    /// Builds the entry that lets a user clear a row's mapping. SetMetrics treats its Notation of
    /// None as "not transposed", so a row set to it stops counting toward the metrics.
    /// </summary>
    public static NoteTranspositionData DeleteItem()
    {
        return new NoteTranspositionData(Renroza.Core.Localization.Common.Delete) { Notation = ENotation.None };
    }
}

public class TranspositionPageViewModel : BaseViewModel, IDialogContent
{
    /// <summary>
    /// Denominator for each shift's song percentage. When it is zero, SetMetrics reports 100%.
    /// </summary>
    public int TotalNotesPlayedCount;
    /// <summary>
    /// Set once by SetUseSharp and used to spell suggested notes that the new handpan lacks.
    /// </summary>
    public bool NewNotesUseSharp;
    private List<TranspositionViewModel> _transpositions = new();

    public List<NoteTranspositionData> SourceNotes
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public List<NoteTranspositionData> NewNotes
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public List<TranspositionViewModel> Transpositions
    {
        get { return _transpositions; }
        set
        {
            if (Equals(_transpositions, value))
                return;
            _transpositions = value;
            OnPropertyChanged();
        }
    }

    public string ErrorMessage
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string Context
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The order of steps matters. NewNotes and the sharp/flat choice must be set before the rows
    /// are built, because suggested notes are spelled from NewNotesUseSharp. The delete option is
    /// inserted only afterwards, so the NoteValue lookup in MakeTranspositionViewModel cannot match
    /// its default value of 0.
    /// </summary>
    public TranspositionPageViewModel(TranspositionFinder transposer, string newHandpanName, string context)
    {
        SourceNotes = transposer.FromNotes;
        NewNotes = transposer.NewNotes;
        TotalNotesPlayedCount = transposer.TotalNotesPlayedCount;
        Context = context;

        SetUseSharp(newHandpanName);

        foreach (var attempt in transposer.RelevantTranspositions)
        {
            Transpositions.Add(MakeTranspositionViewModel(attempt));
        }

        // With a single candidate there is nothing to choose, so it is preselected and HasError
        // will not block on it.
        if (Transpositions.Count == 1)
        {
            Transpositions.First().IsSelected = true;
        }

        // Every live row received this same list instance as AvailableNotes through ResetNotes, so
        // the inserted option also appears in rows that were already built.
        NewNotes.Insert(0, NoteTranspositionData.DeleteItem()); // insert a delete note option as the first option
    }

    /// <summary>
    /// Used for design data. It leaves SourceNotes, NewNotes and Context unset.
    /// </summary>
    public TranspositionPageViewModel() { }

    /// <summary>
    /// Helps decide if flats or sharp should be used.
    /// </summary>
    /// <remarks>
    /// Handpans are usually made with essentially ascending music key notes. Ex: A, B, C, D, E, F, G.
    /// But some handpans will have a descending feel to them (Ex: A, G, F, E, D, C, B).
    /// I believe this is called modes and some modern ones have them.
    /// </remarks>
    private void SetUseSharp(string newHandpanName)
    {
        var sharps = 0;
        var flats = 0;
        // The delete option has not been inserted yet at this point, so only real notes are
        // counted.
        foreach (var noteItem in NewNotes)
        {
            if (noteItem.Note.IsFlat())
                flats++;
            else if (noteItem.Note.IsSharp())
                sharps++;
        }

        // A tie, which includes a handpan with no sharps or flats at all, falls back to
        // MusicStatics.UseSharp with the note set, the ding note if one exists, and the handpan
        // name. Otherwise the majority decides: for example, 3 sharps and 1 flat gives sharps.
        if (sharps == flats)
        {
            var allNotes = NewNotes.Select(n => n.Note).ToHashSet();
            var foundItem = NewNotes.FirstOrDefault(n => n.Notation == ENotation.Ding);
            NewNotesUseSharp = MusicStatics.UseSharp(
                allNotes,
                foundItem?.Note,
                newHandpanName,
                true);
            return;
        }

        NewNotesUseSharp = sharps > flats;
    }

    /// <summary>
    /// Builds one row per source note, in SourceNotes order, and SetMetrics relies on that order to
    /// pair Notes[i] with SourceNotes[i]. For example, a source value of 57 with a shift of +3
    /// looks for a target value of 60, and the first such note is taken.
    /// </summary>
    private TranspositionViewModel MakeTranspositionViewModel(TranspositionAttempt attempt)
    {
        var transposedNotes = new List<TransposedNoteViewModel>();
        foreach (var sourceNote in SourceNotes)
        {
            // get what value would be the same note in the new handpan's notes
            var desiredMusicNoteValue = sourceNote.NoteValue + attempt.SemitoneShift;

            // use this value to try to find a note of the same frequency/value in the new handpan
            // Ex: A 220 Hertz in our source handpan means we want to find a note with 220 hertz in the new handpan
            var newNote = NewNotes.FirstOrDefault(x => x.NoteValue == desiredMusicNoteValue, null);
            // Exactly one of newNote and desiredMusicNote ends up non-null. The imagined note is
            // spelled with sharps or flats according to NewNotesUseSharp.
            var desiredMusicNote =
                newNote == null ? new MusicNote(desiredMusicNoteValue, NewNotesUseSharp) : null; // we failed to find a note in the new handpan so show that we imagined another one
            // These rows have no owner and no change handler. TranspositionViewModel keeps them as
            // a template and builds its live rows from them.
            var transposedNote = new TransposedNoteViewModel(sourceNote.Notation, newNote, desiredMusicNote);
            transposedNotes.Add(transposedNote);
        }

        return new TranspositionViewModel(this, transposedNotes, attempt.SemitoneShift);
    }

    /// <summary>
    /// When nothing is selected, every candidate is flagged, and this also happens when the list is
    /// empty. The result depends on ErrorMessage, so an earlier message still counts until
    /// RemoveErrors clears it, which happens whenever any candidate's IsSelected changes.
    /// </summary>
    public bool HasError()
    {
        if (!Transpositions.Any(x => x.IsSelected))
        {
            ErrorMessage = Localization.Handpan.Transposition_SelectTransposition;
            foreach (var transposition in Transpositions)
            {
                transposition.HasError = true;
            }
        }

        return !string.IsNullOrEmpty(ErrorMessage);
    }

    public void RemoveErrors()
    {
        ErrorMessage = string.Empty;
        foreach (var transposition in Transpositions)
        {
            transposition.HasError = false;
        }
    }
}

/// <summary>
/// One candidate shift, holding its editable rows, an untouched template for resetting them, and
/// the two coverage strings shown to the user.
/// </summary>
public class TranspositionViewModel : BaseViewModel
{
    private TranspositionPageViewModel _parent;
    /// <summary>
    /// Template rows that are copied into Notes on each reset. Their count is the denominator of
    /// the transposed-notes metric.
    /// </summary>
    private List<TransposedNoteViewModel> _backupNotes;

    public int SemitoneMod;

    public List<TransposedNoteViewModel> Notes
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelected
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool HasError
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string TransposedNoteScore
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string SongPercentagePlayedScore
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool ShowResetButton
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ResetCommand
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// ResetNotes is what first fills Notes and computes the initial metrics; without that call,
    /// Notes stays null.
    /// </summary>
    public TranspositionViewModel(TranspositionPageViewModel parent, List<TransposedNoteViewModel> notes,
        int semitoneMod)
    {
        _parent = parent;
        _backupNotes = notes;
        SemitoneMod = semitoneMod;

        ResetCommand = new RelayCommand(ResetNotes);

        ResetNotes(); // setup metrics display

        // Selecting or deselecting any candidate clears the page-wide message and the error flag
        // on all candidates.
        AddValueChangedHandler(nameof(IsSelected), () => { _parent.RemoveErrors(); });
    }

    public TranspositionViewModel()
    {
    }

    /// <summary>
    /// Called by a row whenever its SelectedNote changes, so that the reset option appears and the
    /// scores update.
    /// </summary>
    public void ChildNoteChanged()
    {
        ShowResetButton = true;
        SetMetrics();
    }

    /// <summary>
    /// Builds fresh rows from the template instead of reusing them, so a changed selection in Notes
    /// leaves the template as computed. The new rows get the parent's NewNotes list as their
    /// choices and are wired back to this candidate.
    /// </summary>
    private void ResetNotes()
    {
        Notes = _backupNotes.Select(x => new TransposedNoteViewModel(this, _parent.NewNotes, x.SourceNotation,
            x.SelectedNote, x.DesiredNote)).ToList();
        ShowResetButton = false;
        SetMetrics();
    }

    /// <summary>
    /// Counts the rows that have a real selection (not null and not the delete option) and sums the
    /// play counts of the source notes at the same indexes. For example, 150 matched plays out of
    /// 200 gives 0.75, which becomes 75. A ratio of 0.999 floors to 99.
    /// </summary>
    private void SetMetrics()
    {
        int notesTransposedCount = 0;
        int timesPlayedSum = 0;
        for (int i = 0; i < Notes.Count; i++)
        {
            if (Notes[i].SelectedNote != null &&
                Notes[i].SelectedNote.Notation != ENotation.None)
            {
                timesPlayedSum += _parent.SourceNotes[i].TimesPlayed;
                notesTransposedCount++;
            }
        }
        // With no recorded plays the ratio is taken as 1, which shows as 100%, and no division by
        // zero occurs.
        var transpositionPercentage = _parent.TotalNotesPlayedCount > 0
            ? (((float)timesPlayedSum / _parent.TotalNotesPlayedCount))
            : 1;
        var songPercentage = Math.Clamp((int)Math.Floor(transpositionPercentage * 100), 0, 100); // convert before rounding
        TransposedNoteScore = string.Format(Localization.Handpan.Transposition_NotesTransposedMetric, notesTransposedCount, _backupNotes.Count);
        SongPercentagePlayedScore = string.Format(Localization.Handpan.Transposition_SongPercentageMetric, songPercentage);
    }
}

/// <summary>
/// One row of a candidate, holding the source note's notation, the target note chosen for it, and a
/// suggested note when the target handpan had no match.
/// </summary>
public class TransposedNoteViewModel : BaseViewModel
{
    private TranspositionViewModel _transposition;
    public ENotation SourceNotation;

    /// <summary>
    /// All the selectable notes.
    /// </summary>
    public List<NoteTranspositionData> AvailableNotes
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The note to play after transposition.
    /// </summary>
    public NoteTranspositionData SelectedNote
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A note we should physically add to the instrument for best transposition results.
    /// </summary>
    public MusicNote DesiredNote
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A note we should physically add to the instrument for best transposition results.
    /// </summary>
    public string DesiredNoteDisplayName
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Live row. The suggested note's display name is computed once here using the editor's
    /// note-name convention, and it is empty when there is no suggestion. Any later change to
    /// SelectedNote notifies the owning candidate.
    /// </summary>
    public TransposedNoteViewModel(TranspositionViewModel parent, List<NoteTranspositionData> availableNotes, ENotation sourceNotation, NoteTranspositionData newNote, MusicNote desiredNote)
    {
        _transposition = parent;
        AvailableNotes = availableNotes;
        SelectedNote = newNote;
        DesiredNote = desiredNote;
        SourceNotation = sourceNotation;
        DesiredNoteDisplayName = DesiredNote?.GetNoteDisplayName(Services.IoC.Get<EditorSettingsViewModel>().NoteNameConvention) ?? String.Empty;
        AddValueChangedHandler(nameof(SelectedNote), () => { _transposition.ChildNoteChanged(); });
    }

    /// <summary>
    /// Template row only: it has no owner, no selectable list and no change handler, and it leaves
    /// DesiredNoteDisplayName unset.
    /// </summary>
    public TransposedNoteViewModel(ENotation sourceNotation, NoteTranspositionData newNote, MusicNote desiredNote)
    {
        SelectedNote = newNote;
        DesiredNote = desiredNote;
        SourceNotation = sourceNotation;
    }

    public TransposedNoteViewModel() { }
}

/// <summary>
/// Sample data for a design surface. It uses the parameterless constructors, so no metrics are
/// computed, no handlers are attached, and NewNotes stays null.
/// </summary>
public class DesignTranspositionPageViewModel : TranspositionPageViewModel
{
    public DesignTranspositionPageViewModel()
    {
        SourceNotes = new List<NoteTranspositionData>()
        {
            new NoteTranspositionData("A3") { TimesPlayed = 18 },
            new NoteTranspositionData("B3") { TimesPlayed = 18 },
            new NoteTranspositionData("C#3 - ding") { TimesPlayed = 18 },
            new NoteTranspositionData("D3") { TimesPlayed = 18 },
            new NoteTranspositionData("E3") { TimesPlayed = 18 },
            new NoteTranspositionData("F3") { TimesPlayed = 18 },
            new NoteTranspositionData("G3") { TimesPlayed = 18 },
            new NoteTranspositionData("G#3") { TimesPlayed = 18 },
        };

        Transpositions = new List<TranspositionViewModel>()
        {
            new TranspositionViewModel()
            {
                Notes = new List<TransposedNoteViewModel>()
                {
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "Bb4"
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "Bb4"
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "Bb4"
                    }
                },
                SongPercentagePlayedScore = "90% of the song",
                TransposedNoteScore = "5/8 notes transposed",
                ShowResetButton = false,
                HasError = false,
                IsSelected = true,
                ResetCommand = new DummyCommand()
            },
            new TranspositionViewModel()
            {
                Notes = new List<TransposedNoteViewModel>()
                {
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "D5"
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        SelectedNote = new NoteTranspositionData("A3")
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "Bb4"
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "Bb4"
                    },
                    new TransposedNoteViewModel()
                    {
                        DesiredNoteDisplayName = "Bb4"
                    }
                },
                SongPercentagePlayedScore = "20% of the song",
                TransposedNoteScore = "4/8 notes transposed",
                ShowResetButton = true,
                HasError = true,
                IsSelected = false,
                ResetCommand = new DummyCommand()
            }
        };
        ErrorMessage = Localization.Handpan.Transposition_SelectTransposition;
        Context = "C# Annaziska 9 > F Low Pygmy 19";
    }
}

/// <summary>
/// A small container to show the transposition percentage for a given handpan in a list.
/// It is technically a handpan - percentage match pair.
/// </summary>
public class TranspositionPreviewItem : BaseViewModel
{
    public Guid HandpanId
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string HandpanName
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public int Percentage
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Rounds up, so any non-zero match shows at least 1%. For example, 0.001 gives 1, and the
    /// clamp keeps the result between 0 and 100.
    /// </summary>
    public TranspositionPreviewItem(string handpanName, float percentage)
    {
        HandpanName = handpanName;
        Percentage = Math.Clamp((int)Math.Ceiling(percentage * 100), 0, 100); // convert before rounding
    }

    /// <summary>
    /// Rounds down instead, so 0.994 shows 99 rather than 100 and 0.001 shows 0.
    /// </summary>
    public TranspositionPreviewItem(UserHandpanItem handpan, float percentage)
    {
        HandpanId = handpan.Id;
        HandpanName = handpan.Name;
        Percentage = Math.Clamp((int)Math.Floor(percentage * 100), 0, 100); // convert before rounding
    }
}

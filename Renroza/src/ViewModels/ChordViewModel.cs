using System.Collections.Generic;
using System.Linq;
using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// One note of a chord: its pitch class, whether it is the root, and its interval name from the
/// root ("1", "3", "5"...).
/// </summary>
public class ChordNote
{
    public ENote Note { get; }
    public bool IsRootNote { get; }
    public string IntervalName { get; }

    public ChordNote(ENote note, bool isRootNote, string intervalName)
    {
        Note = note;
        IsRootNote = isRootNote;
        IntervalName = intervalName;
    }
}

/// <summary>
/// A chord found on a handpan, shown as a button of the chord chart.
/// </summary>
public class ChordViewModel : BaseViewModel
{
    public EChordType ChordType { get; }
    public ENote RootNote { get; }
    public List<ChordNote> Notes { get; }

    public ChordViewModel(EChordType chordType, ENote rootNote, List<ChordNote> notes)
    {
        ChordType = chordType;
        RootNote = rootNote;
        Notes = notes;
        SetDisplayName();
    }

    private string _displayName = string.Empty;
    public string DisplayName
    {
        get => _displayName;
        set
        {
            if (string.Equals(_displayName, value, StringComparison.Ordinal))
                return;
            _displayName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The chord's notes, root first, e.g. "D F A".
    /// </summary>
    private string _notesDisplayName = string.Empty;
    public string NotesDisplayName
    {
        get => _notesDisplayName;
        set
        {
            if (string.Equals(_notesDisplayName, value, StringComparison.Ordinal))
                return;
            _notesDisplayName = value;
            OnPropertyChanged();
        }
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value)
                return;
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    public void SetDisplayName()
    {
        NoteNameConvention convention = Services.IoC.Get<EditorSettingsViewModel>().NoteNameConvention;
        DisplayName = RootNote.GetChordName(ChordType, convention);
        NotesDisplayName = string.Join(" ", Notes.Select(n => n.Note.GetNoteDisplayName(convention)));
    }
}

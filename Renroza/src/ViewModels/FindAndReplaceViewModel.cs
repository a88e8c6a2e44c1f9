/*
 * Backs a find-and-replace dialog for notes, in which each row pairs a note to find with a note to
 * replace it by. The parent builds both choice lists once from the track's notation map, and every
 * row reuses those same lists, so all rows offer identical entries. Rows are added through
 * AddItemCommand and remove themselves by calling back into the parent; the first row is created
 * without a delete button. ReplaceBy and NoteToFind expose each row's choice as an ENotation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.ViewModels;

public class FindAndReplaceViewModel : BaseViewModel, IDialogContent
{
    /// <summary>
    /// These are plain fields, not notifying properties. They are filled once in the constructor
    /// before any row is created, and each row copies the references.
    /// </summary>
    public List<FindNoteViewModel> FindChoices;
    public List<FindNoteViewModel> ReplaceChoices;

    private ObservableCollection<FindAndReplaceItemViewModel> _items;
    public ObservableCollection<FindAndReplaceItemViewModel> Items
    {
        get => _items;
        set
        {
            if (Equals(_items, value))
                return;
            _items = value;
            OnPropertyChanged();
        }
    }

    private bool _searchInWholeTablature;
    public bool SearchInWholeTablature
    {
        get => _searchInWholeTablature;
        set
        {
            if (_searchInWholeTablature == value)
                return;
            _searchInWholeTablature = value;
            OnPropertyChanged();
        }
    }

    private bool _multiSelectionActive;
    public bool MultiSelectionActive
    {
        get => _multiSelectionActive;
        set
        {
            if (_multiSelectionActive == value)
                return;
            _multiSelectionActive = value;
            OnPropertyChanged();
        }
    }


    #region Commands
    private System.Windows.Input.ICommand _addItemCommand;
    public System.Windows.Input.ICommand AddItemCommand
    {
        get => _addItemCommand;
        set
        {
            if (Equals(_addItemCommand, value))
                return;
            _addItemCommand = value;
            OnPropertyChanged();
        }
    }
    #endregion

    public FindAndReplaceViewModel(TrackViewModel track, bool multiSelectionActive)
    {
        AddItemCommand = new RelayCommand(AddItem);

        MultiSelectionActive = multiSelectionActive;
        // Searching the whole tablature is on by default only when there is no multi-selection.
        SearchInWholeTablature = !multiSelectionActive;

        // Creates one choice per entry of the track's notation map, labelled with the entry's Main
        // value and sorted by the numeric value of its ENotation key.
        FindChoices = track.NotationToVisual_NoteNumber.Select(pair =>
                new FindNoteViewModel(pair.Key, pair.Value.Main))
            .OrderBy(x => x.OrderIndex).ToList();

        // A copy, so inserting the extra entry leaves FindChoices unchanged; both lists still hold
        // the same FindNoteViewModel instances.
        ReplaceChoices = new List<FindNoteViewModel>(FindChoices);
        // The front entry pairs ENotation.None with the localized Delete text, and it becomes each
        // new row's default replacement.
        ReplaceChoices.Insert(0, new FindNoteViewModel(ENotation.None, Common.Delete));

        // The row created here has no delete button, so it cannot be removed through the row's own
        // command.
        Items = new ObservableCollection<FindAndReplaceItemViewModel>
        {
            new FindAndReplaceItemViewModel(this)
            {
                ShowDeleteButton = false,
            }
        };
    }

    /// <summary>
    /// Leaves the choice lists, Items and AddItemCommand unset; the design-time subclass fills in
    /// what it needs.
    /// </summary>
    public FindAndReplaceViewModel()
    {
    }


    private void AddItem(object parameter = null)
    {
        Items.Add(new FindAndReplaceItemViewModel(this));
    }

    public void RemoveItem(FindAndReplaceItemViewModel item)
    {
        Items.Remove(item);
    }

    /// <summary>
    /// Always returns false, because this dialog performs no validation.
    /// </summary>
    public bool HasError()
    {
        return false;
    }
}

public class FindAndReplaceItemViewModel : ErrorBaseViewModel
{
    private FindAndReplaceViewModel _parentView;


    private List<FindNoteViewModel> _findChoices;

    public List<FindNoteViewModel> FindChoices
    {
        get => _findChoices;
        set
        {
            if (Equals(_findChoices, value))
                return;
            _findChoices = value;
            OnPropertyChanged();
        }
    }

    private List<FindNoteViewModel> _replaceChoices;
    public List<FindNoteViewModel> ReplaceChoices
    {
        get => _replaceChoices;
        set
        {
            if (Equals(_replaceChoices, value))
                return;
            _replaceChoices = value;
            OnPropertyChanged();
        }
    }


    private FindNoteViewModel _find;
    public FindNoteViewModel Find
    {
        get => _find;
        set
        {
            if (Equals(_find, value))
                return;
            _find = value;
            OnPropertyChanged();
        }
    }

    private FindNoteViewModel _replace;
    public FindNoteViewModel Replace
    {
        get => _replace;
        set
        {
            if (Equals(_replace, value))
                return;
            _replace = value;
            OnPropertyChanged();
        }
    }

    private bool _showDeleteButton = true;
    public bool ShowDeleteButton
    {
        get => _showDeleteButton;
        set
        {
            if (_showDeleteButton == value)
                return;
            _showDeleteButton = value;
            OnPropertyChanged();
        }
    }

    private System.Windows.Input.ICommand _removeItemCommand;
    public System.Windows.Input.ICommand RemoveItemCommand
    {
        get => _removeItemCommand;
        set
        {
            if (Equals(_removeItemCommand, value))
                return;
            _removeItemCommand = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Must be created after the parent's lists are filled. It takes the same list references and
    /// defaults Find to the first note choice and Replace to the Delete entry; an empty FindChoices
    /// would make FindChoices[0] throw.
    /// </summary>
    public FindAndReplaceItemViewModel(FindAndReplaceViewModel parent)
    {
        _parentView = parent;
        RemoveItemCommand = new RelayCommand(RemoveItem);

        FindChoices = parent.FindChoices;
        ReplaceChoices = parent.ReplaceChoices;

        Find = FindChoices[0];
        Replace = ReplaceChoices[0];
    }

    public FindAndReplaceItemViewModel()
    {
    }


    /// <summary>
    /// Removes this row from the parent's Items by reference.
    /// </summary>
    private void RemoveItem(object parameter = null)
    {
        _parentView.RemoveItem(this);
    }

    /// <summary>
    /// Returns ENotation.None when the Delete entry is chosen.
    /// </summary>
    public ENotation ReplaceBy()
    {
        return Replace.InternalNote;
    }
    public ENotation NoteToFind()
    {
        return Find.InternalNote;
    }
}

public class FindNoteViewModel : BaseViewModel
{
    public ENotation InternalNote;
    public int OrderIndex;

    private string _noteDisplay;
    public string NoteDisplay
    {
        get => _noteDisplay;
        set
        {
            if (string.Equals(_noteDisplay, value, StringComparison.Ordinal))
                return;

            _noteDisplay = value;
            OnPropertyChanged();
        }
    }

    public FindNoteViewModel(ENotation note, string displayText)
    {
        InternalNote = note;
        NoteDisplay = displayText;
        // The numeric value of the enum, which is the key the parent sorts the choices by.
        OrderIndex = (int)note;
    }
}

/// <summary>
/// Sample rows built with the parameterless row constructor, so they have no parent and no choice
/// lists, only fixed Find and Replace values.
/// </summary>
public class DesignFindAndReplaceViewModel : FindAndReplaceViewModel
{
    public DesignFindAndReplaceViewModel() : base()
    {
        AddItemCommand = new DummyCommand();

        MultiSelectionActive = true;
        SearchInWholeTablature = true;

        Items = new ObservableCollection<FindAndReplaceItemViewModel>
        {
            new FindAndReplaceItemViewModel()
            {
                Find = new FindNoteViewModel(ENotation.Tonefield3, "3"),
                Replace = new FindNoteViewModel(ENotation.Tonefield4, "4"),
                ShowDeleteButton = false
            },
            new FindAndReplaceItemViewModel()
            {
                Find = new FindNoteViewModel(ENotation.Ding, "D"),
                Replace = new FindNoteViewModel(ENotation.None, "Delete")
            }
        };
    }
}

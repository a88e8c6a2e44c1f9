/*
 * Holds one chord category, its localized display name and the list of chord view models shown
 * under it.
 */
using System.Collections.Generic;
using Renroza.Core;

namespace Renroza.ViewModels;

public class ChordCategoryViewModel : BaseViewModel
{
    public ChordCategoryViewModel(EChordCategory chordCategory)
    {
        ChordCategory = chordCategory;
        DisplayName = chordCategory.GetAttributeOfType<LocalizedNameAttribute>().LocalizedName;
    }

    public EChordCategory ChordCategory;

    string _displayName;

    public string DisplayName
    {
        get => _displayName;
        set
        {
            if (string.Equals(_displayName, value))
                return;
            _displayName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Starts as an empty list, so Chords is never null unless null is assigned.
    /// </summary>
    List<ChordViewModel> _chords = new();

    public List<ChordViewModel> Chords
    {
        get => _chords;
        set
        {
            // List<T> compares by reference, so adding to or removing from the current list raises
            // no notification; only assigning a different list instance does.
            if (Equals(_chords, value))
                return;
            _chords = value;
            OnPropertyChanged();
        }
    }
}

/*
 * Defines small view models used by handpan lists and dialogs. A numbering convention is paired
 * with its localized label and description. An upload form requires a scale before it passes
 * validation. A saved handpan entry caches its lowercased name for searching. GetItems always
 * yields the four numbering conventions with TopThenBottom first.
 */
using Renroza.Core;
using Renroza.Services.Handpan;

// ReSharper disable InconsistentNaming

namespace Renroza.ViewModels;

public class NumberingConventionItem
{
    public HandpanNumberingConvention Convention;
    public string DisplayName { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// A convention outside the four handled cases leaves DisplayName and Description null.
    /// </summary>
    public NumberingConventionItem(HandpanNumberingConvention convention)
    {
        Convention = convention;
        switch(convention)
        {
            case HandpanNumberingConvention.BForBottom:
                DisplayName = Localization.Handpan.NumberingConvention_BForBottom_Label;
                Description = Localization.Handpan.NumberingConvention_BForBottom_Description;
                break;
            case HandpanNumberingConvention.LowestToHighest:
                DisplayName = Localization.Handpan.NumberingConvention_LowestToHighest_Label;
                Description = Localization.Handpan.NumberingConvention_LowestToHighest_Description;
                break;
            case HandpanNumberingConvention.LowestToHighest_DForDing:
                DisplayName = Localization.Handpan.NumberingConvention_LowestToHighest_DForDing_Label;
                Description = Localization.Handpan.NumberingConvention_LowestToHighest_DForDing_Description;
                break;
            case HandpanNumberingConvention.TopThenBottom:
                DisplayName = Localization.Handpan.NumberingConvention_TopBeforeBottom_Label;
                Description = Localization.Handpan.NumberingConvention_TopBeforeBottom_Description;
                break;
        }
    }

    public static List<NumberingConventionItem> GetItems()
    {
        return new List<NumberingConventionItem>
        {
            new(HandpanNumberingConvention.TopThenBottom),
            new(HandpanNumberingConvention.BForBottom),
            new(HandpanNumberingConvention.LowestToHighest),
            new(HandpanNumberingConvention.LowestToHighest_DForDing),
        };
    }
}

public class UploadHandpanFormViewModel : ErrorBaseViewModel, IDialogContent, Services.Handpan.ICatalogHandpanForm
{
    private string scale;
    private List<string> scales;

    public string Scale
    {
        get => scale;
        set
        {
            if (string.Equals(scale, value, StringComparison.Ordinal))
            {
                return;
            }

            scale = value;
            // The previous Scale error is cleared before the change is announced, so a field
            // marked required loses its error once the user types.
            OnScaleChanged();
            OnPropertyChanged(nameof(Scale));
        }
    }

    public List<string> Scales
    {
        get => scales;
        set
        {
            if (Equals(scales, value))
            {
                return;
            }

            scales = value;
            OnPropertyChanged(nameof(Scales));
        }
    }

    private void OnScaleChanged()
    {
        ClearError(nameof(Scale));
    }

    /// <summary>
    /// All errors are cleared first, so the result reflects only the current Scale. Null, empty and
    /// whitespace-only scales are all reported as required.
    /// </summary>
    public bool HasError()
    {
        ClearAllErrors();
        if (string.IsNullOrEmpty(Scale) || string.IsNullOrWhiteSpace(Scale))
        {
            AddError(nameof(Scale), Renroza.Core.Localization.Common.Field_FieldRequired);
        }

        return HasErrors;
    }
}

public class UserHandpanItemViewModel : BaseViewModel
{
    public UserHandpanItem Item;

    private string name;

    /// <summary>
    /// Reads from Item, so it needs UpdateValues or a direct Item assignment first.
    /// </summary>
    public Guid Id => Item.Id;
    public string Name
    {
        get => name;
        set
        {
            if (string.Equals(name, value, StringComparison.Ordinal))
            {
                return;
            }

            name = value;
            OnPropertyChanged(nameof(Name));
        }
    }
    
    /// <summary>
    /// Set only by UpdateValues; assigning Name directly does not change it.
    /// </summary>
    private string _lowerName;
    
    public UserHandpanItemViewModel()
    {
        
    }

    public UserHandpanItemViewModel(UserHandpanItem item)
    {
        UpdateValues(item);
    }
    
    public void UpdateValues(UserHandpanItem item)
    {
        Item = item;
        Name = item.Name;
        _lowerName = Name.ToLower();
    }

    /// <summary>
    /// The argument must already be lower case, since it is matched by an ordinal substring test
    /// against the cached lowercased name.
    /// </summary>
    public bool MatchesSearch(string lowerSearchText)
    {
        return _lowerName.Contains(lowerSearchText);
    }
}

public class DesignUserHandpanItemViewModel : UserHandpanItemViewModel
{
    /// <summary>
    /// Sets Name and a fresh random Id without calling UpdateValues.
    /// </summary>
    public DesignUserHandpanItemViewModel(string name)
    {
        Name = name;
        Item = new UserHandpanItem { Id = Guid.NewGuid() };
    }
}

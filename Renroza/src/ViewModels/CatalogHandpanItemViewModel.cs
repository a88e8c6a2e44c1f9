/*
 * Wraps one catalog handpan item for display, copying its id, name and scale and keeping lowercase
 * copies of the name and scale for search. UpdateValues refreshes the copied values and the
 * lowercase copies together, and MatchesSearch reads only the lowercase copies. The design
 * subclass fills in sample values without a source item.
 */
using Renroza.Core;
using Renroza.Core.Handpans;
using System;

namespace Renroza.ViewModels;

public class CatalogHandpanItemViewModel : BaseViewModel {
    public Guid Id;
    private string _lowerName=null!;
    private string _lowerScale=null!;

    public string Name {
        get => field;
        set => SetProp(ref field, value, comparer: StringComparer.Ordinal);
    }

    public string Scale {
        get => field;
        set => SetProp(ref field, value, comparer: StringComparer.Ordinal);
    }

    public CatalogHandpanItemViewModel() { }
    public CatalogHandpanItemViewModel(CatalogHandpanItem item) { 
        UpdateValues(item);
    }

    public void UpdateValues(CatalogHandpanItem item) {
        Id = item.Id;
        Name = item.Name;
        Scale = item.Scale;
        // The lowercase copies are taken after Name and Scale are assigned, so they reflect the
        // values just stored.
        _lowerScale = Scale.ToLower();
        _lowerName = Name.ToLower();
    }

    /// <summary>
    /// Contains here is an ordinal substring test, so the caller must lowercase the search text
    /// first: "kurd" matches scale "Kurd / Annaziska", but "Kurd" does not.
    /// </summary>
    public bool MatchesSearch(string lowerSearchText) {
        return _lowerScale.Contains(lowerSearchText)
            || _lowerName.Contains(lowerSearchText);
    }
}

public class DesignCatalogHandpanItemViewModel : CatalogHandpanItemViewModel {
    public DesignCatalogHandpanItemViewModel(string name, string? scale = null) {
        Id = Guid.NewGuid();
        Name = name;
        Scale = scale ?? "Kurd / Annaziska";
    }
}

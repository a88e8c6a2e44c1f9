using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// Sort choice for filter lists (artists, authors...).
/// </summary>
public class FilterSortOptionItem : BaseSortOptionItem
{
    public FilterSortOption Option { get; set; }
}

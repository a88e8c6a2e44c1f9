namespace Renroza.Core;

/// <summary>
/// Indicates what triggered a tablature search or filter change (for analytics).
/// </summary>
public enum TablatureSearchOrigin
{
    /// <summary>
    /// Numbering is implicit; append new origins at the end so earlier values keep their numbers.
    /// </summary>
    SearchBar,
    Facet,
    TablatureClick,
    Discover,
    SortOptionChanged,
    TablaturesPage,
    FiltersPage,
    Editor,
    PageNavigation
}

/*
 * Six sort orders for filter lists, numbered 0 to 5.
 */
namespace Renroza.Core
{
    public enum FilterSortOption
    {
        MostPopular,
        LeastPopular,
        Alphabetical,
        ReverseAlphabetical,
        MostTablature,
        LeastTablature
    }
}

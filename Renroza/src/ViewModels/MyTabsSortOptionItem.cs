/*
 * Pairs a base sort option entry with the My Tabs file order it selects.
 */
namespace Renroza.ViewModels;

public class MyTabsSortOptionItem : BaseSortOptionItem
{
    public MyTabsSortOption SortOption { get; set; }
}

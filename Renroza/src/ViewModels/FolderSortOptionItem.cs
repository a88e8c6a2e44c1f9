/*
 * Pairs a base sort option entry with the folder order it selects.
 */
namespace Renroza.ViewModels;

public class FolderSortOptionItem : BaseSortOptionItem
{
    public FolderSortOption SortOption { get; set; }
}

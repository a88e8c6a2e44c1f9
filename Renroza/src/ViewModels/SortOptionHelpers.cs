/*
 * Extension methods that map a sort option to a lazy LINQ ordering of folder or file view models.
 * Unknown options throw as soon as the method is called, not when the result is enumerated.
 */
namespace Renroza.ViewModels;

public static class SortOptionHelpers
{
    /// <summary>
    /// Pinned folders come first, because true sorts above false in descending order; the option
    /// only orders folders within the pinned group and within the unpinned group.
    /// </summary>
    public static IEnumerable<FolderViewModel> Sort(this FolderSortOption sortOption, IEnumerable<FolderViewModel> folders)
    {
        return sortOption switch
        {
            FolderSortOption.Name_AZ=> folders.OrderByDescending(f => f.IsPinned)
                .ThenBy(f => f.Name),
            FolderSortOption.CreatedAt_Newest => folders.OrderByDescending(f => f.IsPinned)
                .ThenByDescending(f => f.SortByDate),
            FolderSortOption.CreatedAt_Oldest => folders.OrderByDescending(f => f.IsPinned)
                .ThenBy(f => f.SortByDate),
            _=> throw new Exception($"{sortOption} not implemented"),
        };
    }
    
    /// <summary>
    /// Names use the default string comparer. Scale and folder orders break ties by name A to Z,
    /// even in the Z to A variants. LastActivity puts the most recent first with no tie-breaker, so
    /// equal times keep their input order because LINQ ordering is stable.
    /// </summary>
    public static IEnumerable<LocalFileViewModel> Sort(this MyTabsSortOption sortOption, IEnumerable<LocalFileViewModel> files)
    {
        return sortOption switch
        {
            MyTabsSortOption.Name_AZ=> files.OrderBy(f => f.Name),
            MyTabsSortOption.Name_ZA=> files.OrderByDescending(f => f.Name),
            MyTabsSortOption.Scale_AZ=> files.OrderBy(f => f.Scale).ThenBy(f=>f.Name),
            MyTabsSortOption.Scale_ZA=> files.OrderByDescending(f => f.Scale).ThenBy(f=>f.Name),
            MyTabsSortOption.Folder_AZ=> files.OrderBy(f => f.FolderName).ThenBy(f=>f.Name),
            MyTabsSortOption.Folder_ZA=> files.OrderByDescending(f => f.FolderName).ThenBy(f=>f.Name),
            MyTabsSortOption.LastActivity=> files.OrderByDescending(f => f.LastActivity),
            _=> throw new Exception($"{sortOption} not implemented"),
        };
    }
}

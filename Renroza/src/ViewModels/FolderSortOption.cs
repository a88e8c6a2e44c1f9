/*
 * Folder sort orders: by name A to Z, or by creation date either way.
 */
namespace Renroza.ViewModels;

public enum FolderSortOption { Name_AZ, CreatedAt_Newest, CreatedAt_Oldest }

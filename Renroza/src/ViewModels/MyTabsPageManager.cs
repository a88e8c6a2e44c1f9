/*
 * Sort orders and the three sub-pages of the My Tabs area.
 */
namespace Renroza.ViewModels;

public enum MyTabsSortOption { Name_AZ, Name_ZA, Scale_AZ, Scale_ZA, LastActivity, Folder_AZ, Folder_ZA, DeletedAt }
public enum MyTabsPage { PersonalTablatures, Trash, PublishedTabs }

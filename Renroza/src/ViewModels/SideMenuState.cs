/*
 * Expansion states for the personal and catalog lists, and the side menu's tabs.
 */
namespace Renroza.ViewModels;

public enum SideMenuState { NotInitialized, PersonalThenCatalog, PersonalHandpansExpanded, CatalogExpanded, BothExpanded, BothCollapsed, Search }
public enum SideMenuTab { Hidden, SectionManager, BundleManager, DesignMode, Library }

using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// The sections of the online tab library.
/// </summary>
public enum TabLibraryPage { Discover, Artists, Contributors, Playlists, AllTabs }

public enum TablatureResultsContext { Discover, Playlist, AllTabsPage, Search, Unspecified }

/// <summary>
/// One tab of the library's tab strip.
/// </summary>
public class LibraryTabItem
{
    public string Header { get; set; } = "";
    public TabLibraryPage Tab { get; set; }
}

/*
 * Contract for a cache of library data: the discover page, scale filters, single tablatures
 * fetched by id and search results keyed by their search parameters, with a reset and a like-count
 * update.
 */
using Renroza.Core;

namespace Renroza.Services.TabLibrary;

public interface ILibraryCache
{
    void Cache(TabLibraryDTO tabLibraryDto);
    void Cache(List<string> scaleFilters);
    void Cache(PublishedTablatureDto tablature);
    void Cache(TablatureSearchParams searchParams, TablatureSearchResults searchResults);
    TablatureSearchResults? GetSearchResults(TablatureSearchParams searchParams);
    PublishedTablatureDto GetTablature(string tablatureId);
    TabLibraryDTO GetLibraryDTO();
    List<string> GetScaleFilters();
    void ResetCache();
    void UpdateCache_LikeChanged(string tablatureId, int likes, bool likedByMe);
}

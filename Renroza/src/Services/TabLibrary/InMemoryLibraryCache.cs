/*
 * Keeps four kinds of library answers under one lock: the library page, the scale filters, single
 * tablatures by id, and search results by a normalized key. Every entry except the scale filters
 * carries the UTC time it was stored, and each read checks it against Lifetime and drops a stale
 * entry on the spot. The scale filters stay until ResetCache clears them. UpdateCache_LikeChanged
 * edits like counts in place in every cached copy, so pages served from the cache show the new
 * count without asking the server again.
 */
using Renroza.Core;

namespace Renroza.Services.TabLibrary;

/// <summary>
/// Keeps the library's answers in memory for a few minutes, so going back and forth between the
/// library pages does not ask the server again. Publishing, updating and unpublishing reset it.
/// </summary>
public class InMemoryLibraryCache : ILibraryCache
{
    /// <summary>
    /// The check in IsFresh is strict: an entry stored at 10:00:00 is stale at exactly 10:05:00.
    /// </summary>
    private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(5);

    /// <summary>
    /// This single lock guards all four stores, because the getters also remove entries from the
    /// dictionaries.
    /// </summary>
    private readonly object _lock = new();
    private (TabLibraryDTO Value, DateTime At)? _libraryDto;
    private List<string>? _scaleFilters;
    private readonly Dictionary<string, (PublishedTablatureDto Value, DateTime At)> _tablatures = new();
    private readonly Dictionary<string, (TablatureSearchResults Value, DateTime At)> _searchResults = new();

    public void Cache(TabLibraryDTO tabLibraryDto)
    {
        lock (_lock) _libraryDto = (tabLibraryDto, DateTime.UtcNow);
    }

    public void Cache(List<string> scaleFilters)
    {
        lock (_lock) _scaleFilters = scaleFilters;
    }

    public void Cache(PublishedTablatureDto tablature)
    {
        // Caching the same Id again overwrites the entry and restarts its lifetime.
        lock (_lock) _tablatures[tablature.Id] = (tablature, DateTime.UtcNow);
    }

    public void Cache(TablatureSearchParams searchParams, TablatureSearchResults searchResults)
    {
        lock (_lock) _searchResults[GetKey(searchParams)] = (searchResults, DateTime.UtcNow);
    }

    public TablatureSearchResults? GetSearchResults(TablatureSearchParams searchParams)
    {
        lock (_lock)
        {
            var key = GetKey(searchParams);
            if (_searchResults.TryGetValue(key, out var entry) && IsFresh(entry.At))
                return entry.Value;
            // The entry is removed whether it was stale or never there, so a later Cache call
            // starts fresh.
            _searchResults.Remove(key);
            return null;
        }
    }

    public PublishedTablatureDto? GetTablature(string tablatureId)
    {
        lock (_lock)
        {
            if (_tablatures.TryGetValue(tablatureId, out var entry) && IsFresh(entry.At))
                return entry.Value;
            _tablatures.Remove(tablatureId);
            return null;
        }
    }

    public TabLibraryDTO? GetLibraryDTO()
    {
        lock (_lock)
        {
            if (_libraryDto is { } entry && IsFresh(entry.At))
                return entry.Value;
            _libraryDto = null;
            return null;
        }
    }

    public List<string>? GetScaleFilters()
    {
        // Unlike the other getters, this one makes no freshness check.
        lock (_lock) return _scaleFilters;
    }

    public void ResetCache()
    {
        lock (_lock)
        {
            _libraryDto = null;
            _scaleFilters = null;
            _tablatures.Clear();
            _searchResults.Clear();
        }
    }

    public void UpdateCache_LikeChanged(string tablatureId, int likes, bool likedByMe)
    {
        lock (_lock)
        {
            if (_tablatures.TryGetValue(tablatureId, out var tablature))
            {
                tablature.Value.Likes = likes;
                tablature.Value.LikedByMe = likedByMe;
            }

            // The search results and the library's discover sections can hold copies of the same
            // tablature, so each of them is searched too.
            var minimized = _searchResults.Values.SelectMany(r => r.Value.Results);
            if (_libraryDto is { } library)
            {
                minimized = minimized.Concat(library.Value.DiscoverSections
                    .Where(s => s.Tablatures != null)
                    .SelectMany(s => s.Tablatures!));
            }
            // One Id can appear in several pages and sections, and every match is updated.
            foreach (var tab in minimized.Where(t => t.Id == tablatureId))
            {
                tab.Likes = likes;
                tab.LikedByMe = likedByMe;
            }
        }
    }

    private static bool IsFresh(DateTime at) => DateTime.UtcNow - at < Lifetime;

    /// <summary>
    /// What decides the answer: the text, the filters (in any order), the sort and the page. The
    /// origin and the facets flag do not change the tablatures returned.
    /// </summary>
    private static string GetKey(TablatureSearchParams p)
    {
        // Each filter becomes "type:value" in lower case, sorted ordinally. For example, text "
        // Amara ", sort 1, page 0 and filters (2,"D") and (1,"Kurd") give "amara|1|0|1:kurd;2:d".
        // Null text leaves the first segment empty.
        var filters = p.Filters
            .Select(f => $"{(int)f.Type}:{f.Value.ToLowerInvariant()}")
            .OrderBy(f => f, StringComparer.Ordinal);
        return $"{p.SearchText?.Trim().ToLowerInvariant()}|{(int)p.SortOption}|{p.PageIndex}|{string.Join(";", filters)}";
    }
}

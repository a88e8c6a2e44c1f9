/*
 * Serves the tablature library through a read-through cache: the discover page, tablature searches
 * and single tablatures are looked up in ILibraryCache first, fetched from the API only on a miss,
 * and cached only when the call succeeds. Filter searches always go to the API. A download takes
 * two calls: the API returns a string, which is then handed to SasClient to fetch the bytes. A
 * like is posted to the API, and only if that succeeds are listeners notified and the cache
 * patched.
 */
using Renroza.Core;
using Renroza.Core.TabLibrary;
using Renroza.Services.FileSync;

namespace Renroza.Services.TabLibrary;

/// <summary>
/// Carries the like state exactly as the caller of LikeTablatureAsync passed it; the service does
/// not recount likes.
/// </summary>
public class TablatureLikedChangedEventArgs : EventArgs
{
    public required string TablatureId { get; init; }
    public required int Likes { get; init; }
    public required bool LikedByMe { get; init; }
}

public class LibraryService : ILibraryService
{
    public event EventHandler<TablatureLikedChangedEventArgs>? TablatureLikedChanged;

    private readonly ApiClient _apiClient;
    private readonly SasClient _sasClient;
    private readonly ILibraryCache _cache;

    public LibraryService(ApiClient apiClient, ILibraryCache cache, SasClient sasClient)
    {
        _apiClient = apiClient;
        _cache = cache;
        _sasClient = sasClient;
    }

    public async Task<ApiResult<TabLibraryDTO>> GetLibraryDiscoverPageAsync()
    {
        // A cache hit is wrapped as a successful result and no request is made.
        TabLibraryDTO? cached = _cache.GetLibraryDTO();
        if (cached != null)
        {
            return new ApiResult<TabLibraryDTO>(cached);
        }

        // Only this request has a fixed 8-second limit, and the token source is disposed when the
        // method returns.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(8));
        var result = await _apiClient.GetAsync("api/tablatures/search/home", JsonContext.Default.TabLibraryDTO, cts.Token);
        if (result.IsSuccess)
        {
            // Failed results are not cached, so the next call tries the API again.
            _cache.Cache(result.Content);
        }
        return result;
    }

    public async Task<ApiResult<FilterSearchResults>> SearchFiltersAsync(FilterSearchParams searchParams)
    {
        // No cache lookup here, so every call makes a request.
        return await _apiClient.PostAsync("api/tablatures/search/filters", JsonContext.Default.FilterSearchResults, searchParams);
    }

    public async Task<ApiResult<TablatureSearchResults>> SearchTablaturesAsync(TablatureSearchParams searchParams, CancellationToken? token = default)
    {
        TablatureSearchResults? cached = _cache.GetSearchResults(searchParams);
        if (cached != null)
        {
            return new ApiResult<TablatureSearchResults>(cached);
        }

        // Facets are requested only for non-empty searches. This changes the caller's params
        // object after the cache lookup, and that same object is later passed to the cache as the
        // key.
        searchParams.IncludeFacets = !searchParams.IsEmpty();
        var result = await _apiClient.PostAsync("api/tablatures/search/tabs", JsonContext.Default.TablatureSearchResults, searchParams, token);
        if (result.IsSuccess)
        {
            _cache.Cache(searchParams, result.Content);
        }
        return result;
    }

    public async Task<ApiResult<PublishedTablatureDto>> GetTablatureAsync(string tablatureId)
    {
        PublishedTablatureDto? cached = _cache.GetTablature(tablatureId);
        if (cached != null)
        {
            return new ApiResult<PublishedTablatureDto>(cached);
        }

        var url = ApiRoutes.TabLibraryGetUrl(tablatureId);
        ApiResult<PublishedTablatureDto> result = await _apiClient.GetAsync(url, JsonContext.Default.PublishedTablatureDto);
        if (result.IsSuccess)
        {
            _cache.Cache(result.Content);
        }

        return result;
    }

    /// <summary>
    /// Returns null on either failure. The notify flag decides whether the user is told, but an
    /// exception from the byte download is reported either way.
    /// </summary>
    public async Task<byte[]?> DownloadBytesAsync(string tablatureId, bool notify)
    {
        var url = ApiRoutes.GetTabLibraryDownloadUrl(tablatureId);
        var result = await _apiClient.GetAsync(url, JsonContext.Default.String);
        if (!result.IsSuccess)
        {
            if (notify)
            {
                // An API failure is only notified, not reported; only exceptions from the second
                // step are reported.
                result.Notify();
            }
            return null;
        }

        try
        {
            var sasUrl = result.Content;
            // The string returned by the API is the address the bytes are fetched from.
            return await _sasClient.DownloadBytesAsync(sasUrl);
        }
        catch (Exception ex)
        {
            if (notify)
            {
                ex.NotifyAndReport();
            }
            else
            {
                ex.Report();
            }
            return null;
        }
    }

    /// <summary>
    /// The likes and isLikedByMe values are the new state computed by the caller and are passed
    /// through unchanged.
    /// </summary>
    public async Task<bool> LikeTablatureAsync(string tablatureId, bool isLikedByMe, int likes)
    {
        var request = new LikeTablatureRequest { TablatureId = tablatureId, IsLikedByMe = isLikedByMe };
        ApiResult result = await _apiClient.PostAsync(ApiRoutes.TabLibraryLike.Replace("{tablatureId}", tablatureId), request);
        if (result.IsSuccess)
        {
            // Handlers run synchronously before the cache update below, so a handler that reads
            // the cache still sees the old values.
            TablatureLikedChanged?.Invoke(this, new TablatureLikedChangedEventArgs { TablatureId = tablatureId, Likes = likes, LikedByMe = isLikedByMe });
            _cache.UpdateCache_LikeChanged(tablatureId, likes, isLikedByMe);
        }
        return result.IsSuccess;
    }
}

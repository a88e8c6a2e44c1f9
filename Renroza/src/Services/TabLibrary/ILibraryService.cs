/*
 * Contract for the online tab library: it loads the discover page, searches filters and
 * tablatures, fetches one tablature, downloads its bytes and likes it, and raises an event when a
 * like changes.
 */
using System.Net.Http.Json;
using Renroza.Core;

namespace Renroza.Services.TabLibrary;

public interface ILibraryService
{
    event EventHandler<TablatureLikedChangedEventArgs>? TablatureLikedChanged;

    Task<ApiResult<TabLibraryDTO>> GetLibraryDiscoverPageAsync();
    Task<ApiResult<FilterSearchResults>> SearchFiltersAsync(FilterSearchParams searchParams);
    Task<ApiResult<TablatureSearchResults>> SearchTablaturesAsync(TablatureSearchParams searchParams, CancellationToken? token = null);
    Task<ApiResult<PublishedTablatureDto>> GetTablatureAsync(string tablatureId);
    Task<byte[]> DownloadBytesAsync(string tablatureId, bool notify);
    Task<bool> LikeTablatureAsync(string tablatureId, bool isLikedByMe, int likes);
}

/*
 * Contract for publishing local tablatures to the library and managing them afterwards: it
 * uploads, updates metadata or content, unpublishes, accepts or rejects submissions, and queries
 * the user's published tabs and their count.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Renroza.Core;
using Renroza.Core.TabLibrary;
using Renroza.ViewModels;

namespace Renroza.Services.TabLibrary;

public interface ILibraryUploadService
{
    /// <summary>
    /// Settable callback that takes an int count of the user's published tabs; consumers assign it
    /// rather than subscribing as an event.
    /// </summary>
    Action<int> UserPublishedTabsCountChanged { get; set; }
    /// <summary>
    /// localFile defaults to null, so callers may omit it.
    /// </summary>
    Task<PublishedTablatureDto?> UploadAsync(LocalFileViewModel? localFile = null);
    Task<PublishedTablatureDto?> UpdateAsync(PublishedTablatureDto tablature);
    Task<PublishedTablatureDto?> UpdateTablatureAsync(PublishedTablatureDto tablature, PanFile panFile);
    Task<bool> UnpublishAsync(string tablatureId, string tablatureName);
    Task<ApiResult<NoContent>> RejectSubmissionAsync(string tablatureId, string reasonPhrase);
    Task<ApiResult<NoContent>> AcceptSubmissionAsync(TablatureUploadForm tablature, string filePath, PanFile panFile, string message);
    Task<List<string>?> GetScaleFiltersAsync();
    Task<ApiResult<UserPublishedTabsResponse>> GetUserPublishedDataAsync(TablatureSearchParams searchParams);
    Task<ApiResult<TablatureSearchResults>> GetUserPublishedTabsAsync(TablatureSearchParams searchParams);
    Task<int> GetUserPublishedTabsCountAsync();
}

using System.Net;
using System.Text;
using System.Text.Json;
using Renroza.Core.API;

namespace Renroza.Services;

/// <summary>
/// Sends the logouts. Kept apart from ApiClient so that a refused token is never refreshed here and
/// a failing logout never starts another logout.
/// </summary>
public class LogoutApiClient
{
    private readonly HttpClient _httpClient;

    public LogoutApiClient(string baseUrl, DelegatingHandler handler)
    {
        _httpClient = new HttpClient(handler)
        {
            BaseAddress = new Uri(baseUrl),
            Timeout = TimeSpan.FromSeconds(10)
        };
    }

    /// <summary>
    /// The status the server answered, or null when it could not be reached.
    /// </summary>
    public async Task<HttpStatusCode?> PostAsync(string relativeUrl, LogoutDto session)
    {
        try
        {
            var json = JsonSerializer.Serialize(session, JsonContext.Default.LogoutDto);
            using var content = new StringContent(json, Encoding.UTF8, "application/json");
            using var response = await _httpClient.PostAsync(relativeUrl, content);
            return response.StatusCode;
        }
        catch (HttpRequestException)
        {
            return null;
        }
        catch (TaskCanceledException)
        {
            return null;
        }
    }
}

/*
 * Wraps an HttpClient built on a caller-supplied handler and turns every HTTP call into an
 * ApiResult instead of letting errors escape. The Get, Post and Delete overloads each build an
 * HttpRequestMessage and funnel into SendRequestInternalAsync. That method maps status codes to
 * ApiRequestResult values, deserializes successful bodies through source-generated JsonTypeInfo,
 * and converts cancellation, timeouts and network failures into result codes. Overloads without a
 * type argument use NoContent when the caller ignores the body. Any response carrying an
 * X-Server-Time header updates LocalDevice's trusted date, and the connectivity probe uses its own
 * static client.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Configuration;

namespace Renroza.Services;

public class ApiClient
{
    /// <summary>
    /// Shared by the serializing Post overload. IgnoreCycles writes null for an object already on
    /// the current path instead of failing, and the resolver is JsonContext alone, so a form whose
    /// runtime type is not in that context cannot be serialized.
    /// </summary>
    private static readonly JsonSerializerOptions _serializeOptions = new()
    {
        ReferenceHandler = ReferenceHandler.IgnoreCycles,
        TypeInfoResolver = JsonContext.Default
    };
        
    /// <summary>
    /// One instance per ApiClient, running every request through the handler chain passed to the
    /// constructor.
    /// </summary>
    private readonly HttpClient _httpClient;

    /// <summary>
    /// baseUrl must be absolute, since new Uri throws otherwise, and every relativeUrl passed to
    /// the request methods is resolved against it.
    /// </summary>
    public ApiClient(string baseUrl, DelegatingHandler handler)
    {
        _httpClient = new HttpClient(handler)
        {
            BaseAddress = new Uri(baseUrl)
        };
            
        // The default Accept header is replaced so only JSON is advertised.
        _httpClient.DefaultRequestHeaders.Accept.Clear();
        _httpClient.DefaultRequestHeaders.Accept.Add(new("application/json"));
        // When these 30 seconds elapse, HttpClient throws TaskCanceledException.
        // SendRequestInternalAsync reports it as Timeout because the caller's token is not
        // cancelled.
        _httpClient.Timeout = TimeSpan.FromSeconds(30);
    }
        
    /// <summary>
    /// The probe has its own client, so no token or client header goes with it.
    /// </summary>
    private static readonly HttpClient _connectivityClient = new();

    /// <summary>
    /// The probe address comes from appsettings.json ("ConnectivityCheckAddress"). Only a 204
    /// counts as connected, and any exception, including the short timeout, yields false.
    /// </summary>
    public async Task<bool> HasInternetConnection(int secondsTimeout = 2)
    {
        try
        {
            // The token source bounds the whole probe to secondsTimeout, which defaults to 2
            // seconds, well under the 30-second API timeout.
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(secondsTimeout));
            var address = IoC.Get<IConfiguration>()["ConnectivityCheckAddress"];
            // ResponseHeadersRead lets the check finish once the status line arrives, without
            // waiting for or buffering a body.
            using var response = await _connectivityClient.GetAsync(address, HttpCompletionOption.ResponseHeadersRead, cts.Token);
            return response.StatusCode == HttpStatusCode.NoContent;
        }
        catch
        {
            return false;
        }
    }
        
    public async Task<ApiResult<NoContent>> DeleteAsync(string relativeUrl, CancellationToken? token = null)
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Delete, relativeUrl);
        // A null token becomes CancellationToken.None, so only the client timeout can end the
        // request early.
        return await SendRequestInternalAsync(requestMessage, JsonContext.Default.NoContent, token ?? CancellationToken.None);

    }

    /// <summary>
    /// With NoContent as the target, a 204 skips deserialization, but a successful response with a
    /// JSON body is still parsed into a NoContent instance.
    /// </summary>
    public async Task<ApiResult<NoContent>> GetAsync(string relativeUrl, CancellationToken? token = null) =>
        await GetAsync(relativeUrl, JsonContext.Default.NoContent, token);

    public async Task<ApiResult<T>> GetAsync<T>(string relativeUrl, JsonTypeInfo<T> typeInfo, CancellationToken? token = null)
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Get, relativeUrl);
        return await SendRequestInternalAsync(requestMessage, typeInfo, token ?? CancellationToken.None);
    }
        
    public async Task<ApiResult<NoContent>> PostAsync(string relativeUrl, HttpContent content, CancellationToken? token = null) =>
        await PostAsync(relativeUrl, content, JsonContext.Default.NoContent, token);

    public async Task<ApiResult<T>> PostAsync<T>(string relativeUrl, HttpContent content, JsonTypeInfo<T> typeInfo, CancellationToken? token = null)
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Post, relativeUrl);
        // The caller's content is disposed together with the request message when this method
        // returns, so it cannot be reused for another call.
        requestMessage.Content = content;
        return await SendRequestInternalAsync(requestMessage, typeInfo, token ?? CancellationToken.None);
    }

    public async Task<ApiResult<NoContent>> PostAsync(string relativeUrl, object? form = null, CancellationToken? token = null) =>
        await PostAsync(relativeUrl, JsonContext.Default.NoContent, form, token);

    public async Task<ApiResult<T>> PostAsync<T>(string relativeUrl, JsonTypeInfo<T> typeInfo, object? form = null, CancellationToken? token = null)
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Post, relativeUrl);
        // An HttpContent is sent as given, any other non-null object is serialized as JSON, and a
        // null form sends the POST with no body.
        if (form is HttpContent content)
            requestMessage.Content = content;
        else if (form is not null)
        {
            // The runtime type is used rather than object, so the properties of the actual form
            // type are written.
            var json = JsonSerializer.Serialize(form, form.GetType(), _serializeOptions);
            requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
        }
        return await SendRequestInternalAsync(requestMessage, typeInfo, token ?? CancellationToken.None);
    }

    /// <summary>
    /// Checks run in a fixed order: the server-time header, then the special status codes, then the
    /// 2xx success path. Any exception is caught and returned as a result, so callers only inspect
    /// ApiResult.
    /// </summary>
    private async Task<ApiResult<T>> SendRequestInternalAsync<T>(HttpRequestMessage request, JsonTypeInfo<T> typeInfo, CancellationToken token)
    {
        try
        {
            using var response = await _httpClient.SendAsync(request, token);

            // A missing or unparseable header is ignored and leaves the trusted date unchanged.
            if (response.Headers.TryGetValues("X-Server-Time", out var vals) &&
                DateTimeOffset.TryParse(vals.FirstOrDefault(), out var serverTime))
            {
                LocalDevice.SetTrustedDate(serverTime.UtcDateTime);
            }

            // 599 is not a standard status; ApiHeaderHandler sets it when a token refresh fails
            // for any reason other than Unauthorized.
            if (response.StatusCode == (HttpStatusCode)599)
                return new ApiResult<T>(ApiRequestResult.RefreshTokenFailed);

            if (response.StatusCode == HttpStatusCode.UpgradeRequired)
            {
                // 426 also raises the upgrade toast before returning, so each request hitting it
                // shows the notice.
                IoC.ToastManager.UpgradeRequired();
                return new ApiResult<T>(ApiRequestResult.UpgradeRequired);
            }

            // For 401, 403, 404 and 400 the raw body is kept so callers can read the server's
            // error text; it is an empty string when there is no content.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var result = new ApiResult<T> { Result = ApiRequestResult.Unauthorized };
                result.RawStringResponse = response.Content is null ? "" : await response.Content.ReadAsStringAsync();
                return result;
            }

            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                var result = new ApiResult<T> { Result = ApiRequestResult.Forbidden };
                result.RawStringResponse = response.Content is null ? "" : await response.Content.ReadAsStringAsync();
                return result;
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                var result = new ApiResult<T> { Result = ApiRequestResult.NotFound };
                result.RawStringResponse = response.Content is null ? "" : await response.Content.ReadAsStringAsync();
                return result;
            }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var result = new ApiResult<T> { Result = ApiRequestResult.BadRequest };
                result.RawStringResponse = response.Content is null ? "" : await response.Content.ReadAsStringAsync();
                return result;
            }

            if (response.StatusCode == HttpStatusCode.PaymentRequired)
            {
                var rawBody = response.Content is null ? "" : await response.Content.ReadAsStringAsync();
                var feature = ApiRequestResult.NeedPremium_Feature;
                // The body is matched by substring and tabLibrary is tested first, so a body
                // containing both words maps to NeedPremium_TabLibrary, and one with neither maps
                // to NeedPremium_Feature.
                if (rawBody.Contains("tabLibrary"))
                    feature = ApiRequestResult.NeedPremium_TabLibrary;
                else if (rawBody.Contains("personalTab"))
                    feature = ApiRequestResult.NeedPremium_PersonalTab;
                
                return new ApiResult<T>(feature);
            }

            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                return new ApiResult<T>(ApiRequestResult.ServerError);
            }

            // 503, 429, 502 and 504 are all folded into Timeout, the same code used for a
            // client-side timeout.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable || response.StatusCode == HttpStatusCode.TooManyRequests || response.StatusCode == HttpStatusCode.BadGateway || response.StatusCode == HttpStatusCode.GatewayTimeout)
            {
                return new ApiResult<T>(ApiRequestResult.Timeout);
            }

            if (response.IsSuccessStatusCode)
            {
                var result = new ApiResult<T> { Result = ApiRequestResult.Success, Content = default };

                // A 204 returns Success with Content left at default, which is null for reference
                // types.
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return result;

                // A gzip Content-Encoding is decompressed by hand here. A body of JSON null
                // deserializes to null and triggers the exception, which the general catch below
                // reports.
                if (response.Content.Headers.ContentEncoding.Contains("gzip"))
                {
                    using var stream = await response.Content.ReadAsStreamAsync();
                    using var gzip = new GZipStream(stream, CompressionMode.Decompress);
                    using var reader = new StreamReader(gzip, Encoding.UTF8);
                    var jsonStr = await reader.ReadToEndAsync();
                    result.Content = JsonSerializer.Deserialize(jsonStr, typeInfo)
                                     ?? throw new Exception($"Response of type {typeof(T)} was expected by the serializer.");
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    // For byte[] the body is returned as raw bytes without any JSON parsing.
                    result.Content = (T)(object)await response.Content.ReadAsByteArrayAsync();
                }
                else
                {
                    _ = await response.Content.ReadAsStringAsync(); // This is for debugging purposes
                    result.Content = await response.Content.ReadFromJsonAsync(typeInfo) ?? throw new Exception($"Response of type {typeof(T)} was expected by the serializer.");
                }

                return result;
            }

            // Any other status, such as 409, 422 or an unfollowed 3xx, lands here; the general
            // catch below reports the exception and wraps it in the result.
            throw new Exception($"Status code not supported: {response.StatusCode}");
        }
        catch (TaskCanceledException)
        {
            // Caller cancellation and the HttpClient timeout both surface as
            // TaskCanceledException; only the caller's token tells them apart.
            if (token.IsCancellationRequested)
                return new ApiResult<T>(ApiRequestResult.Cancelled);

            return new ApiResult<T>(ApiRequestResult.Timeout);
        }
        catch (HttpRequestException ex)
        {
            // With no StatusCode, no response arrived. This maps to NoInternet only when the
            // connectivity probe also fails; otherwise the exception is reported and returned.
            var isNetworkError = !ex.StatusCode.HasValue && !await HasInternetConnection();

            if (isNetworkError)
                return new ApiResult<T>(ApiRequestResult.NoInternet);

            // Unmapped failures go to Report and are wrapped in the result, so the caller receives
            // the exception instead of a throw.
            ex.Report();
            return new ApiResult<T>(ex);
        }
        catch (Exception ex)
        {
            ex.Report();
            return new ApiResult<T>(ex);
        }
    }

    /// <summary>
    /// Returns the three literals joined as base?key=value.
    /// </summary>
    public string GetUrlWithParam()
    {
        string baseUrl = "lalala";
        string paramKey = "query";
        string paramValue = "blablabla & bliblibli";

        string encodedKey = Uri.EscapeDataString(paramValue);

        // Combine for demonstration
        string fullUrl = $"{baseUrl}?{paramKey}={paramValue}";
        return fullUrl;
    }
}

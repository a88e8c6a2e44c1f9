/*
 * Sits in ApiClient's HttpClient pipeline and adds the bearer token, client version and culture
 * headers to each request. On a 401 it refreshes the token once and retries with a copy of the
 * request. Concurrent 401s share a single refresh task guarded by a lock, so parallel requests
 * wait on one refresh. A failed refresh rewrites the status to 401 or 599, which ApiClient maps to
 * Unauthorized or RefreshTokenFailed.
 */
using System.Net;
using System.Net.Http.Headers;

namespace Renroza.Services;

public class ApiHeaderHandler(Func<IAuthSession> getSession, ApplicationSettings appSettings) : DelegatingHandler
{
    /// <summary>
    /// The in-flight refresh shared by concurrent requests; it is null when no refresh runs and is
    /// only touched under _refreshSync.
    /// </summary>
    private Task<ApiRequestResult>? _refreshTask;
    private readonly object _refreshSync = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The session is fetched through the factory on every request, so a replaced session is
        // picked up.
        var session = getSession();
        var token = session.GetAccessToken();
        if (!string.IsNullOrWhiteSpace(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        
        request.Headers.Add("ClientVersion", AppVersion.GetVersionString(true));
        request.Headers.Add("ClientCulture", appSettings.Get<string>(s => s.Language));

        var response = await base.SendAsync(request, cancellationToken);

        if (response.StatusCode != HttpStatusCode.Unauthorized)
            return response;

        // A 401 from the refresh endpoint itself is returned as-is, which keeps a failed refresh
        // from triggering another refresh.
        if (request.RequestUri!.AbsolutePath.Contains("api/auth/refresh", StringComparison.OrdinalIgnoreCase))
            return response;

        var refreshResult = await EnsureTokenRefreshedAsync(session);
        if (refreshResult != ApiRequestResult.Success)
        {
            response.StatusCode = refreshResult == ApiRequestResult.Unauthorized ? HttpStatusCode.Unauthorized : (HttpStatusCode)599;
            return response;
        }

        // The original message has already been sent and cannot be sent again, so a copy carrying
        // the new token is built.
        var clone = await CloneHttpRequestAsync(request);
        clone.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.GetAccessToken()!);

        var retryResponse = await base.SendAsync(clone, cancellationToken);
        response.Dispose();

        if (retryResponse.StatusCode == HttpStatusCode.Unauthorized)
            session.OnUnauthorizedAsync();

        return retryResponse;
    }
    
    private Task<ApiRequestResult> EnsureTokenRefreshedAsync(IAuthSession authSession)
    {
        lock (_refreshSync)
        {
            // A caller arriving while a refresh runs gets the same task instead of starting
            // another.
            if (_refreshTask is not null && !_refreshTask.IsCompleted)
                return _refreshTask;

            _refreshTask = RefreshInternalAsync(authSession);
            return _refreshTask;
        }
    }
    
    private async Task<ApiRequestResult> RefreshInternalAsync(IAuthSession authSession)
    {
        try
        {
            return await authSession.TryRefreshTokenAsync();
        }
        finally
        {
            // Clearing the slot in finally lets a later 401 start a fresh refresh instead of
            // reusing a completed result.
            lock (_refreshSync)
                _refreshTask = null;
        }
    }

    private async Task<HttpRequestMessage> CloneHttpRequestAsync(HttpRequestMessage original)
    {
        var clone = new HttpRequestMessage(original.Method, original.RequestUri)
        {
            Version = original.Version,
            VersionPolicy = original.VersionPolicy
        };

        if (original.Content != null)
        {
            // The body is buffered so the retry owns its content. Content headers such as
            // Content-Type are copied afterwards because a new StreamContent starts without them.
            var ms = new MemoryStream();
            await original.Content.CopyToAsync(ms);
            ms.Position = 0;
            clone.Content = new StreamContent(ms);

            foreach (var h in original.Content.Headers)
                clone.Content.Headers.Add(h.Key, h.Value);
        }

        // This copies the old Authorization header too; SendAsync overwrites it on the clone with
        // the refreshed token.
        foreach (var h in original.Headers)
            clone.Headers.TryAddWithoutValidation(h.Key, h.Value);

        return clone;
    }
}

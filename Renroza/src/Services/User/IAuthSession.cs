namespace Renroza.Services;

/// <summary>
/// What ApiHeaderHandler needs of the session: the access token to send, one refresh when the
/// server answers 401, and the end of the session when the retry is refused again.
/// </summary>
public interface IAuthSession
{
    string? GetAccessToken();

    Task<ApiRequestResult> TryRefreshTokenAsync();

    Task OnUnauthorizedAsync();
}

using System.Text.Json;
using Avalonia;
using Avalonia.Threading;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services.Notification;
using Renroza.Services.User;

namespace Renroza.Services;

/// <summary>
/// The signed-in user and its session with the online service: sign-up, login, token refresh,
/// logout (deferred when the server cannot be reached), account changes, and the events the rest of
/// the app listens to. The session (id, secret, refresh token) and the user are kept in the local
/// stores, so a restart resumes them; the access token lives in memory only and is renewed by a
/// refresh.
/// </summary>
public class UserManager : IAuthSession
{
    private readonly ApiClient _apiClient;
    private readonly ISessionDataStore _sessionStore;
    private readonly IUserStore _userStore;
    private readonly ToastManager _toastManager;
    private readonly Func<SessionLifetimeCoordinator> _getCoordinator;

    private UserSessionDto? _session;
    private string? _accessToken;
    private bool _endingSession;

    public UserManager(
        ApiClient apiClient,
        ISessionDataStore sessionStore,
        IUserStore userStore,
        ToastManager toastManager,
        Func<SessionLifetimeCoordinator> getCoordinator)
    {
        _apiClient = apiClient;
        _sessionStore = sessionStore;
        _userStore = userStore;
        _toastManager = toastManager;
        _getCoordinator = getCoordinator;
    }

    #region State

    public UserModel? User { get; private set; }

    /// <summary>
    /// Empty while nobody is signed in.
    /// </summary>
    public string UserId => User?.Id ?? "";

    public bool HasLoggedInUser => User is not null && _session is not null;

    public PremiumPlan CurrentPlan => User?.CurrentPlan ?? PremiumPlan.FreeAccount;

    /// <summary>
    /// Premium access: a paid plan or a trial that has not expired. Lifetime access never expires.
    /// The clock is the later of the local one and the last server time, so setting the computer's
    /// clock back does not extend a plan.
    /// </summary>
    public bool IsAccountActive
    {
        get
        {
            if (User is null || User.CurrentPlan == PremiumPlan.FreeAccount)
                return false;

            if (User.CurrentPlan.IsLifetimeAccess())
                return true;

            var now = DateTime.UtcNow > LocalDevice.TrustedDateUtc ? DateTime.UtcNow : LocalDevice.TrustedDateUtc;
            return User.ExpirationDate.ToUniversalTime() > now;
        }
    }

    public string? GetAccessToken() => _accessToken;

    #endregion

    #region Events

    public event Func<UserModel, Task>? LoggedIn;
    public event Func<Task>? LoggedOut;
    public event Func<UserUpdatedArgs, Task>? UserUpdated;
    public event Action? EmailConfirmed;

    /// <summary>
    /// Runs the handlers one after the other; a failing handler is reported and the others still
    /// run.
    /// </summary>
    private static async Task RaiseAsync<TArg>(Func<TArg, Task>? handlers, TArg arg)
    {
        if (handlers is null)
            return;

        foreach (Func<TArg, Task> handler in handlers.GetInvocationList())
        {
            try
            {
                await handler(arg);
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }
    }

    private async Task RaiseLoggedOutAsync()
    {
        if (LoggedOut is null)
            return;

        foreach (Func<Task> handler in LoggedOut.GetInvocationList())
        {
            try
            {
                await handler();
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }
    }

    #endregion

    #region Session start

    /// <summary>
    /// At start: resumes the stored session (the user stays available offline when the server
    /// cannot be reached) and sends the logouts that could not be sent before.
    /// </summary>
    public async Task InitializeAsync()
    {
        var session = await _sessionStore.GetAsync();
        var user = await _userStore.GetAsync();
        if (session is null || user is null)
        {
            await _getCoordinator().SendPendingLogoutsAsync();
            return;
        }

        _session = session;
        User = user;

        // A refused refresh has already ended the session.
        var refresh = await TryRefreshTokenAsync();
        if (refresh == ApiRequestResult.Unauthorized || !HasLoggedInUser)
            return;

        await OnSessionStartedAsync();
    }

    public async Task<bool> LoginAsync(string email, string password)
    {
        var request = new LoginRequest
        {
            Email = email,
            Password = password,
            Device = LocalDevice.GetDeviceModel()
        };

        var result = await _apiClient.PostAsync(ApiRoutes.Login, JsonContext.Default.LoginResponse, request);
        if (!result.IsSuccess)
        {
            // A wrong email or password comes back as a bad request whose message is shown.
            result.Notify();
            return false;
        }

        return await StartSessionAsync(result.Content!);
    }

    /// <summary>
    /// Login with the one-time token the server gives after an email confirmation.
    /// </summary>
    private async Task<bool> LoginWithTokenAsync(string tempToken)
    {
        var result = await _apiClient.PostAsync(ApiRoutes.LoginWithToken, JsonContext.Default.LoginResponse, tempToken);
        if (!result.IsSuccess)
        {
            result.Notify();
            return false;
        }

        return await StartSessionAsync(result.Content!);
    }

    private async Task<bool> StartSessionAsync(LoginResponse response)
    {
        if (string.IsNullOrEmpty(response.AccessToken) || response.UserSession is null || response.UserData is null)
        {
            if (response.TooManyConnections)
                _toastManager.Error(UserAccount.Login_TooManyConnections, 8);
            else if (response.NeedsEmailConfirmation)
                _toastManager.Info(UserAccount.Login_NeedsEmailConfirmation, 8);
            return false;
        }

        _accessToken = response.AccessToken;
        _session = response.UserSession;
        await _sessionStore.SaveAsync(_session);
        await SetUserAsync(response.UserData);

        await OnSessionStartedAsync();
        return true;
    }

    private async Task OnSessionStartedAsync()
    {
        await RaiseAsync(LoggedIn, User!);
        await _getCoordinator().OnSessionStartedAsync();
    }

    /// <summary>
    /// Creates the account, then signs in with it. Returns the server's field errors, or null.
    /// </summary>
    public async Task<SignUpErrors?> RegisterAsync(SignUpRequest request)
    {
        var result = await _apiClient.PostAsync(ApiRoutes.CreateAccount, JsonContext.Default.SignUpResponse, request);
        if (result.IsBadRequest && !string.IsNullOrEmpty(result.RawStringResponse))
            return JsonSerializer.Deserialize(result.RawStringResponse, JsonContext.Default.SignUpErrors);

        if (!result.IsSuccess)
        {
            result.Notify();
            return null;
        }

        await LoginAsync(request.Email, request.Password);
        return null;
    }

    #endregion

    #region Token refresh

    /// <summary>
    /// Gets a new access token for the session. The server may also send new user data and a new
    /// refresh token. A refusal (401) ends the session.
    /// </summary>
    public async Task<ApiRequestResult> TryRefreshTokenAsync()
    {
        var session = _session;
        if (session is null)
            return ApiRequestResult.Unauthorized;

        var request = new RefreshSessionRequest
        {
            SessionToken = session.GetSessionToken(),
            Device = LocalDevice.GetDeviceModel(),
            RefreshTokenOnly = false
        };

        var result = await _apiClient.PostAsync(ApiRoutes.RefreshSession, JsonContext.Default.RefreshSessionResponse, request);
        if (result.IsSuccess)
        {
            var content = result.Content!;
            _accessToken = content.AccessToken;

            if (content.UserSession is not null)
            {
                _session = content.UserSession;
                await _sessionStore.SaveAsync(_session);
            }

            // Kept without raising UserUpdated: a refresh runs inside another request, possibly on
            // a background sync's thread.
            if (content.UserData is not null)
                await SetUserAsync(content.UserData);

            return ApiRequestResult.Success;
        }

        // Not awaited: the request that asked for this refresh may hold a sync lock that ending
        // the session waits for.
        if (result.Result == ApiRequestResult.Unauthorized)
            _ = OnUnauthorizedAsync();

        return result.Result;
    }

    #endregion

    #region Session end

    public async Task LogoutAsync()
    {
        await EndSessionAsync(unauthorized: false);
    }

    /// <summary>
    /// The server refused the session even after a refresh: the session ends here, and the server
    /// is told through the deferred logout.
    /// </summary>
    public async Task OnUnauthorizedAsync()
    {
        // A background sync's request can get here on another thread; the session ends (and
        // LoggedOut is raised) on the UI thread, as for a logout.
        if (Application.Current is not null && !Dispatcher.UIThread.CheckAccess())
            await Dispatcher.UIThread.InvokeAsync(() => EndSessionAsync(unauthorized: true));
        else
            await EndSessionAsync(unauthorized: true);
    }

    private async Task EndSessionAsync(bool unauthorized)
    {
        var session = _session;
        if (session is null || _endingSession)
            return;

        _endingSession = true;
        try
        {
            var coordinator = _getCoordinator();
            // The syncs stop (and push what is pending while the session still works) before the
            // server ends the session.
            await coordinator.OnSessionEndingAsync(pushPending: !unauthorized);
            await coordinator.LogoutOnServerAsync(session.GetLogoutDto(), unauthorized);
            await ClearSessionAsync();
        }
        finally
        {
            _endingSession = false;
        }
    }

    private async Task ClearSessionAsync()
    {
        _accessToken = null;
        _session = null;
        User = null;

        await _sessionStore.DeleteAsync();
        await _userStore.DeleteAsync();

        await RaiseLoggedOutAsync();
    }

    #endregion

    #region User data

    private async Task SetUserAsync(UserModel user)
    {
        user.SetCourseTokens();
        User = user;
        await _userStore.SaveAsync(user);
    }

    /// <summary>
    /// Replaces the user data (from a server reply) and tells the listeners.
    /// </summary>
    public async Task UpdateUserAsync(UserModel user)
    {
        bool wasConfirmed = User?.EmailConfirmed ?? false;

        await SetUserAsync(user);

        // Raised before UserUpdated: the account page listens only while the email is unconfirmed
        // and stops listening on the user update.
        if (!wasConfirmed && user.EmailConfirmed)
            EmailConfirmed?.Invoke();

        await RaiseAsync(UserUpdated, new UserUpdatedArgs { User = user });
    }

    public async Task<bool> RefreshUserDataAsync(CancellationToken token)
    {
        var result = await _apiClient.GetAsync(ApiRoutes.RefreshData, JsonContext.Default.UserModel, token);
        if (!result.IsSuccess)
            return false;

        await UpdateUserAsync(result.Content!);
        return true;
    }

    /// <summary>
    /// Confirms the email of the user with the code the server sent. Returns the server's errors
    /// (a wrong or expired code), or null.
    /// </summary>
    public async Task<BadRequestPayload?> ConfirmEmailAsync(string confirmationCode)
    {
        var request = new ConfirmEmailRequest
        {
            Email = User?.Email ?? "",
            ConfirmationCode = confirmationCode
        };

        var result = await _apiClient.PostAsync(ApiRoutes.ConfirmEmail, JsonContext.Default.ConfirmEmailResponse, request);
        if (result.IsBadRequest && !string.IsNullOrEmpty(result.RawStringResponse))
            return JsonSerializer.Deserialize(result.RawStringResponse, JsonContext.Default.BadRequestPayload);

        if (!result.IsSuccess)
        {
            result.Notify();
            return null;
        }

        var content = result.Content!;
        if (!HasLoggedInUser && !string.IsNullOrEmpty(content.TempToken))
            await LoginWithTokenAsync(content.TempToken);
        else if (content.User is not null)
            await UpdateUserAsync(content.User);

        return null;
    }

    public async Task<UserResult> UpdateEmailAsync(string email)
    {
        var result = await _apiClient.PostAsync(ApiRoutes.UpdateEmail, JsonContext.Default.UserModel, email);
        return await ToUserResultAsync(result);
    }

    public async Task<UserResult> UpdateUsernameAsync(string username)
    {
        var result = await _apiClient.PostAsync(ApiRoutes.UpdateUsername, JsonContext.Default.UserModel, username);
        return await ToUserResultAsync(result);
    }

    public async Task<UserResult> UpdatePasswordAsync(string currentPassword, string newPassword)
    {
        var request = new ChangePasswordModel { CurrentPassword = currentPassword, NewPassword = newPassword };
        var result = await _apiClient.PostAsync(ApiRoutes.UpdatePassword, request);
        if (result.IsSuccess)
            return new UserResult();

        if (result.IsBadRequest)
            return new UserResult(result.GetFirstError());

        result.Notify();
        return new UserResult((string?)null);
    }

    private async Task<UserResult> ToUserResultAsync(ApiResult<UserModel> result)
    {
        if (result.IsSuccess)
        {
            await UpdateUserAsync(result.Content!);
            return new UserResult();
        }

        // A bad request is shown beside the field; other failures as a toast.
        if (result.IsBadRequest)
            return new UserResult(result.GetFirstError());

        result.Notify();
        return new UserResult((string?)null);
    }

    /// <summary>
    /// Deletes the account on the server (the password confirms it); the server ends its sessions,
    /// so only the local session is cleared.
    /// </summary>
    public async Task<bool> DeleteAccountAsync(string password)
    {
        var result = await _apiClient.PostAsync(ApiRoutes.DeleteAccount, password);
        if (!result.IsSuccess)
        {
            result.Notify();
            return false;
        }

        if (_session is not null && !_endingSession)
        {
            _endingSession = true;
            try
            {
                await _getCoordinator().OnSessionEndingAsync(pushPending: false);
                await ClearSessionAsync();
            }
            finally
            {
                _endingSession = false;
            }
        }
        return true;
    }

    #endregion
}

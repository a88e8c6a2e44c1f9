using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Services.Handpan;

namespace Renroza.Services;

/// <summary>
/// What starts and ends with a session: the background syncs of files, courses and handpans, and
/// the logout on the server. A logout that cannot reach the server is kept in PendingLogouts and
/// sent later through the deferred logout, which the session secret authorizes.
/// </summary>
public class SessionLifetimeCoordinator
{
    /// <summary>
    /// How long the push of pending changes may take when the user signs out.
    /// </summary>
    private const int PushTimeoutSeconds = 10;

    private readonly UserManager _userManager;
    private readonly LogoutApiClient _logoutApiClient;
    private readonly SyncEngine _fileSync;
    private readonly IUserCourseSyncService _courseSync;
    private readonly HandpanStore _handpanStore;

    public SessionLifetimeCoordinator(
        UserManager userManager,
        LogoutApiClient logoutApiClient,
        SyncEngine fileSync,
        IUserCourseSyncService courseSync,
        HandpanStore handpanStore)
    {
        _userManager = userManager;
        _logoutApiClient = logoutApiClient;
        _fileSync = fileSync;
        _courseSync = courseSync;
        _handpanStore = handpanStore;
    }

    /// <summary>
    /// The access token of the session being ended, for the logout request.
    /// </summary>
    public string? GetAccessToken() => _userManager.GetAccessToken();

    public async Task OnSessionStartedAsync()
    {
        await SendPendingLogoutsAsync();

        await _fileSync.OnUserLoggedInAsync();
        _courseSync.OnUserLoggedIn();
        _handpanStore.OnUserLoggedIn();
    }

    /// <summary>
    /// Stops the syncs; with pushPending, what is still local goes up while the session works.
    /// </summary>
    public async Task OnSessionEndingAsync(bool pushPending)
    {
        await Task.WhenAll(
            _fileSync.StopAllSyncAsync(),
            _courseSync.StopAllSyncAsync(),
            _handpanStore.StopAllSyncAsync());

        if (pushPending)
        {
            await Task.WhenAll(
                _fileSync.PushNowAsync(PushTimeoutSeconds),
                _courseSync.PushNowAsync(PushTimeoutSeconds),
                _handpanStore.PushNowAsync(PushTimeoutSeconds));
        }
    }

    /// <summary>
    /// Ends the session on the server. A session whose access token is refused is ended through the
    /// deferred logout; one the server cannot be reached for is kept for later.
    /// </summary>
    public async Task LogoutOnServerAsync(LogoutDto session, bool unauthorized)
    {
        bool? reached = null;
        if (!unauthorized)
        {
            var status = await _logoutApiClient.PostAsync(ApiRoutes.Logout, session);
            reached = status is not null;
            unauthorized = status == System.Net.HttpStatusCode.Unauthorized;
        }

        if (unauthorized)
            reached = await _logoutApiClient.PostAsync(ApiRoutes.Logout_Unauthorized, session) is not null;

        if (reached == false)
            await QueuePendingLogoutAsync(session);
    }

    /// <summary>
    /// Sends the logouts kept while offline; each one the server answers leaves the table.
    /// </summary>
    public async Task SendPendingLogoutsAsync()
    {
        var pending = await LocalDBContext.ReadAsync(db => db.PendingLogouts.AsNoTracking().ToListAsync());

        foreach (var logout in pending)
        {
            if (await _logoutApiClient.PostAsync(ApiRoutes.Logout_Unauthorized, logout) is null)
                continue;

            await LocalDBContext.QueueAsync(db =>
                db.PendingLogouts.Where(p => p.SessionId == logout.SessionId).ExecuteDeleteAsync());
        }
    }

    private static async Task QueuePendingLogoutAsync(LogoutDto session)
    {
        await LocalDBContext.QueueAsync(async db =>
        {
            if (await db.PendingLogouts.AnyAsync(p => p.SessionId == session.SessionId))
                return;

            db.PendingLogouts.Add(new LogoutDto { SessionId = session.SessionId, Secret = session.Secret });
            await db.SaveChangesAsync();
        });
    }
}

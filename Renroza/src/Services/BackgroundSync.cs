/*
 * Runs a repeating pull-then-push synchronisation for subclasses, which supply the actual pull,
 * push and conflict count, and offers them helpers for temporary files and throttled downloads.
 * The periodic loop, the one-off SyncNow and PushNow calls with a timeout, and debounced pushes
 * all go through SyncAsync. SyncAsync holds a single-slot semaphore, so only one of them runs at a
 * time. The loop and the one-off syncs share _syncCts, so StopAllSyncAsync cancels both and then
 * waits for the semaphore to drain. Until a pull has succeeded, any sync that reaches the pull
 * step pulls, even when only a push was asked for.
 */
using Renroza.Services.FileSync;

namespace Renroza.Services;

/// <summary>
/// Outcome of a pull: whether it succeeded and, on success, whether local state changed so
/// listeners must refresh; Fail always reports no change.
/// </summary>
public class PullResult
{
    public bool IsSuccess;
    public bool StateChanged;

    public static PullResult Success(bool hasChanged)
    {
        return new PullResult { IsSuccess = true, StateChanged = hasChanged };
    }

    public static PullResult Fail()
    {
        return new PullResult { IsSuccess = false, StateChanged = false };
    }
}

public abstract class BackgroundSync
{
    #region Fields
    private CancellationTokenSource? _syncCts;
    private CancellationTokenSource? _debounceCts;
    protected readonly SemaphoreSlim _syncLock = new(1, 1);

    private readonly TimeSpan _interval;
    /// <summary>
    /// Set only after a successful pull and cleared by StopAllSyncAsync by default; while false,
    /// SyncAsync turns a push-only request into pull plus push.
    /// </summary>
    private volatile bool _hasPulledAtLeastOnce; // S'assure qu'on fait au moins une fois un pull au démarrage

    protected readonly ApiClient _apiClient;
    protected readonly SasClient _sasClient;
    protected readonly UserManager _userManager;
    #endregion

    #region Events
    public Action<int>? ConflictsCountChanged { get; set; }
    public Action? StateChanged { get; set; }
    #endregion

    #region Constructors
    /// <summary>
    /// intervalMinutes is the wait between successful loop iterations, e.g. 0.5 gives 30 seconds.
    /// </summary>
    protected BackgroundSync(ApiClient apiClient, UserManager userManager, SasClient sasClient, double intervalMinutes)
    {
        _apiClient = apiClient;
        _userManager = userManager;
        _sasClient = sasClient;
        _interval = TimeSpan.FromMinutes(intervalMinutes);
    }

    /// <summary>
    /// Leaves _sasClient null, which makes DownloadWithRetriesAsync return without downloading.
    /// </summary>
    protected BackgroundSync(ApiClient apiClient, UserManager userManager, double intervalMinutes)
    {
        _apiClient = apiClient;
        _userManager = userManager;
        _interval = TimeSpan.FromMinutes(intervalMinutes);
    }
    #endregion

    #region Public
    /// <summary>
    /// Each call cancels the pending one, so a burst of calls less than 8 seconds apart yields a
    /// single push-only sync 8 seconds after the last call; restartBackgroundSync restarts the
    /// periodic loop once that sync ends.
    /// </summary>
    public void DebouncePush(bool restartBackgroundSync = false)
    {
        _debounceCts?.Cancel();
        _debounceCts = new CancellationTokenSource();
        _ = InternalDebounceSyncAsync(8_000, false, restartBackgroundSync, _debounceCts.Token);
    }

    public async Task SyncNowAsync(int timeoutSeconds) => await PonctualSyncAsync(timeoutSeconds, true).ConfigureAwait(false);
    public async Task PushNowAsync(int timeoutSeconds) => await PonctualSyncAsync(timeoutSeconds, false).ConfigureAwait(false);
    /// <summary>
    /// Calls the subclass PushAsync directly with the given client and token, without the lock, the
    /// login check or any pull.
    /// </summary>
    public async Task PushNowAsync(ApiClient client, string userId, CancellationToken token) => await PushAsync(userId, client, token).ConfigureAwait(false);

    public async Task StopAllSyncAsync(bool forcePullOnNextSync = true)
    {
        _debounceCts?.Cancel();
        _syncCts?.Cancel();
        _syncCts = null;
        _debounceCts = null;

        // S'assure que toutes les tâches en cours soient bien terminées
        await _syncLock.WaitAsync().ConfigureAwait(false);
        _syncLock.Release();

        if (forcePullOnNextSync)
            _hasPulledAtLeastOnce = false;
    }

    public async Task<bool> HasConflictsAsync()
    {
        int count = await GetConflitsCountAsync();
        return count > 0;
    }

    public async Task OnConflictsCountChangedAsync()
    {
        var count = await GetConflitsCountAsync();
        ConflictsCountChanged?.Invoke(count);
    }

    #endregion

    #region Abstract

    protected abstract Task<int> GetConflitsCountAsync();
    protected abstract Task<PullResult> PullAsync(CancellationToken token);
    protected abstract Task<bool> PushAsync(string userId, ApiClient apiClient, CancellationToken token);

    protected virtual Task PrePullAsync(string userId, CancellationToken token) => Task.CompletedTask;
    protected virtual Task PostPushAsync(CancellationToken token) => Task.CompletedTask; 
    #endregion

    #region Private
    /// <summary>
    /// Cancels the previous loop's token before starting a new loop, so the old loop stops at its
    /// next cancellation check or delay.
    /// </summary>
    protected void StartBackgroundSync()
    {
        _syncCts?.Cancel();
        _syncCts = new CancellationTokenSource();
        _ = DoBackgroundSyncAsync(_syncCts.Token).ConfigureAwait(false);
    }

    private async Task DoBackgroundSyncAsync(CancellationToken token)
    {
        // After consecutive failures the waits are 5, 15, 30, 60 and 120 seconds, then 300 seconds
        // for the sixth and later failures; a success resets the count and waits the configured
        // interval instead.
        var delays = new[] { 5, 15, 30, 60, 120 }; // secondes: premier essai rapide, puis backoff
        int retry = 0;

        while (!token.IsCancellationRequested)
        {
            bool ok = false;
            try
            {
                // Zero timeout: if another sync holds the lock this returns false at once, which
                // counts as a failure and triggers the backoff.
                ok = await SyncAsync(token, 0, false).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception e)
            {
                ok = false;
                e.Report();
            }

            if (ok)
            {
                retry = 0;
                await Task.Delay(_interval, token).ConfigureAwait(false);
            }
            else
            {
                int wait = retry < delays.Length ? delays[retry] : 300; // backoff plafonné à 5 min
                retry++;
                await Task.Delay(TimeSpan.FromSeconds(wait), token).ConfigureAwait(false);
            }
        }
    }

    private async Task InternalDebounceSyncAsync(int debounceMs, bool doPull, bool restartSync, CancellationToken token)
    {
        if (debounceMs > 0)
            await Task.Delay(debounceMs, token);

        // Covers a cancellation that arrives after the delay has finished; a cancellation during
        // the delay throws from Task.Delay instead.
        if (token.IsCancellationRequested)
            return;

        await PonctualSyncAsync(10, doPull).ConfigureAwait(false);
        if (restartSync) StartBackgroundSync();
    }

    private async Task PonctualSyncAsync(int timeoutSeconds, bool doPull)
    {
        try
        {
            // Creating the source here when none exists lets StopAllSyncAsync cancel this one-off
            // sync too.
            _syncCts ??= new CancellationTokenSource();

            // The timeout is how long to wait for the lock, e.g. 10 seconds becomes 10000 ms; if
            // it expires SyncAsync returns false and nothing is synced.
            await SyncAsync(_syncCts.Token, timeoutSeconds * 1000, doPull).ConfigureAwait(false);
        }
        catch (OperationCanceledException) { }
        catch (Exception e) { e.Report(); }
    }

    private async Task<bool> SyncAsync(CancellationToken token, int timeoutMs = 0, bool doPull = true)
    {
        if (!await _syncLock.WaitAsync(timeoutMs, token))
            return false;

        try
        {
            // No logged-in user counts as a failed sync, so the background loop backs off.
            if (!_userManager.HasLoggedInUser)
                return false;

            var userId = _userManager.UserId;
            token.ThrowIfCancellationRequested();

            // Cancellation still propagates, but any other PrePullAsync error is ignored and the
            // sync goes on to the pull.
            try
            {
                await PrePullAsync(_userManager.UserId, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch { }

            // Fonction generique entre 3 types de sync
            doPull = doPull || !_hasPulledAtLeastOnce;
            if (doPull)
            {
                token.ThrowIfCancellationRequested();

                var pulled = await PullAsync(token).ConfigureAwait(false);
                // A failed pull ends the sync before anything is pushed and leaves
                // _hasPulledAtLeastOnce unchanged, so the next sync pulls again.
                if (!pulled.IsSuccess) return false;

                if (pulled.StateChanged) StateChanged?.Invoke();

                _hasPulledAtLeastOnce = true;
            }

            token.ThrowIfCancellationRequested();

            var pushed = await PushAsync(userId, _apiClient, token).ConfigureAwait(false);

            token.ThrowIfCancellationRequested();

            await PostPushAsync(token).ConfigureAwait(false);

            // The result reflects only the push; PostPushAsync has already run whatever the push
            // returned.
            return pushed;
        }
        finally
        {
            // Released in finally so an exception or cancellation after acquiring does not leave
            // the lock held.
            _syncLock.Release();
        }
    }
    #endregion


    #region Methods
    /// <summary>
    /// Moves each temp file over its destination, skipping pairs whose temp file is missing; a
    /// failed move is reported and the remaining pairs are still attempted, and the result is false
    /// if any move threw.
    /// </summary>
    protected bool Pull_PromoteTempFiles(List<(string Src, string Dest)> paths)
    {
        bool ok = true;
        foreach (var (src, dest) in paths)
        {
            try
            {
                if (!File.Exists(src)) continue;
                File.Move(src, dest, overwrite: true);
            }
            catch (Exception e)
            {
                e.Report();
                ok = false;
            }
        }
        return ok;
    }

    /// <summary>
    /// Deletes only the Src side of each pair and ignores errors.
    /// </summary>
    protected void DeleteTempFiles(List<(string Src, string Dest)> paths)
    {
        foreach (var (tmp, _) in paths)
        {
            try
            {
                if (File.Exists(tmp))
                    File.Delete(tmp);
            }
            catch { }
        }
    }

    /// <summary>
    /// A null path makes File.Exists return false, so nothing happens; delete errors are ignored.
    /// </summary>
    protected void DeleteFileFromDisk_BestEffort(string? filePath)
    {
        try
        {
            if (File.Exists(filePath))
                File.Delete(filePath!);
        }
        catch { }
    }

    /// <summary>
    /// The caller's semaphore limits how many downloads run at once and is released even if the
    /// download throws; SasClient is asked for up to 3 retries.
    /// </summary>
    protected async Task DownloadWithRetriesAsync(string downloadUrl, string toPath, string expectedSha256, CancellationToken token, SemaphoreSlim semaphore)
    {
        if (_sasClient == null)
            return;

        await semaphore.WaitAsync(token);

        try
        {
            await _sasClient.DownloadWithRetriesAsync(downloadUrl, toPath, expectedSha256, maxRetries : 3, token);
        }
        finally
        {
            semaphore.Release();
        }
    }
    #endregion

}

/*
 * Coordinates app exit in two calls. CanCloseAsync stops playback before the main view model
 * decides whether open files may close, so playback stays stopped even when the close is refused.
 * ShutdownAsync then runs its steps in a fixed order: it stops the three sync services and clears
 * autosave in parallel, releases audio resources, and only then, for a logged-in user, pushes
 * pending changes. Exceptions from these steps are reported and not rethrown.
 */
using Renroza.Services.Handpan;
using Renroza.Services.Notification;
using Renroza.ViewModels;
using System;
using System.Threading.Tasks;

namespace Renroza.Services;

/// <summary>
/// Coordinates app exit: CanCloseAsync asks about open files, then ShutdownAsync stops sync and
/// uploads pending changes, after the settings are saved.
/// </summary>
public class AppShutdownManager : IAppShutdownManager
{
    private readonly SyncEngine _fileSync;
    private readonly HandpanStore _handpanStore;
    private readonly IUserCourseSyncService _userCourseService;
    private readonly MainViewModel _mainViewModel;
    private readonly Audio.IAudioEngine _audioEngine;
    private readonly Playback.IPlaybackEngine _playbackEngine;
    private readonly UserManager _userManager;
    private readonly AutoSaveService _autoSaveService;
    private readonly ApplicationSettings _settings;

    public AppShutdownManager(
        SyncEngine fileSync,
        MainViewModel mainViewModel,
        Audio.IAudioEngine audioEngine,
        Playback.IPlaybackEngine playbackEngine,
        IUserCourseSyncService userCourseService,
        HandpanStore handpanStore,
        UserManager userManager,
        AutoSaveService autoSaveService,
        ApplicationSettings settings
    )
    {
        _fileSync = fileSync;
        _mainViewModel = mainViewModel;
        _audioEngine = audioEngine;
        _playbackEngine = playbackEngine;
        _userCourseService = userCourseService;
        _handpanStore = handpanStore;
        _userManager = userManager;
        _autoSaveService = autoSaveService;
        _settings = settings;
    }

    public async Task<bool> CanCloseAsync()
    {
        _playbackEngine.StopPlayback();
        return await _mainViewModel.CanCloseOpenFilesAsync(false);
    }

    public async Task ShutdownAsync()
    {
        // Settings changed without a save (flush: false) are written now.
        _settings.Save();
        // The settings save sits outside this try, so a failure there reaches the caller. Failures
        // inside are reported, and ShutdownAsync still completes normally.
        try
        {
            // The four tasks run concurrently. If any of them faults, WhenAll waits for all of
            // them and then throws, which skips both the audio disposal and the push below.
            await Task.WhenAll(
                _fileSync.StopAllSyncAsync(forcePullOnNextSync: false),
                _userCourseService.StopAllSyncAsync(forcePullOnNextSync: false),
                _handpanStore.StopAllSyncAsync(forcePullOnNextSync: false),
                _autoSaveService.ClearAsync()
                );

            _audioEngine.DisposeResources();

            if (_userManager.HasLoggedInUser)
            {
                // Upload any pending updates to the cloud - before shutting down.
                const int concurrency = 5;
                // The three pushes run in parallel, and each one is given its own concurrency
                // limit of 5.
                await Task.WhenAll(
                    _fileSync.PushNowAsync(concurrency),
                    _userCourseService.PushNowAsync(concurrency),
                    _handpanStore.PushNowAsync(concurrency)
                );
            }
        }
        catch (Exception ex)
        {
            // Awaiting WhenAll rethrows only the first inner exception, so only that one is
            // reported here.
            ex.Report();
        }
    }
}

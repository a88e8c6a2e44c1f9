/*
 * Declares the course sync contract: opening and saving a course by id, conflict checks with a
 * callback for the conflict count, and sync, push and stop calls that each take a timeout in
 * seconds.
 */
using Renroza.Core;

namespace Renroza.Services;

/// <summary>
/// The course copies of the user, synced with the server (UserCourseSyncService).
/// </summary>
public interface IUserCourseSyncService
{
    Action<int>? ConflictsCountChanged { get; set; }

    void OnUserLoggedIn();
    Task<bool> ClearDataIfNothingToPushAsync(string userId);
    Task<PanFile?> OpenCourseAsync(string courseId);
    Task<ClientUserCourse?> SaveCourseAsync(PanFile content, string courseId);
    Task<bool> IsCourseInConflictAsync(string courseId);
    Task<bool> HasConflictsAsync();
    Task OnConflictsCountChangedAsync();
    Task SyncNowAsync(int timeoutSeconds);
    Task PushNowAsync(int timeoutSeconds);
    Task StopAllSyncAsync(bool forcePullOnNextSync = true);
}

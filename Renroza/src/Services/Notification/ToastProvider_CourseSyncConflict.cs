namespace Renroza.Services.Notification;

/// <summary>
/// Toast form of the course conflict card; its button opens the conflict dialog.
/// </summary>
public class ToastProvider_CourseSyncConflict : IToastNotificationProvider
{
  private readonly ISyncConflictResolver _conflictResolver;

  public ToastProvider_CourseSyncConflict(ISyncConflictResolver conflictResolver)
  {
    _conflictResolver = conflictResolver;
  }

  public NotificationToast? GetNotification()
  {
    var toast = NotificationToast.CourseConflict(_conflictResolver.ResolveConflictsAsync);
    toast.Duration = 8;
    return toast;
  }
}

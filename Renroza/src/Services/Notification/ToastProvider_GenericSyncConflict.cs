namespace Renroza.Services.Notification;

/// <summary>
/// Toast form of the file conflict card of My Tabs; its button opens the conflict dialog.
/// </summary>
public class ToastProvider_GenericSyncConflict : IToastNotificationProvider
{
  private readonly ISyncConflictResolver _conflictResolver;

  public ToastProvider_GenericSyncConflict(ISyncConflictResolver conflictResolver)
  {
    _conflictResolver = conflictResolver;
  }

  public NotificationToast? GetNotification()
  {
    var toast = NotificationToast.FileConflict(_conflictResolver.ResolveConflictsAsync);
    toast.Duration = 8;
    return toast;
  }
}

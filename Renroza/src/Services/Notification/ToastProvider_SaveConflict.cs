using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// Shown after a save when the saved file is in a sync conflict: the save is kept locally and the
/// button opens the conflict dialog.
/// </summary>
public class ToastProvider_SaveConflict : IToastNotificationProvider
{
  private readonly ISyncConflictResolver _conflictResolver;

  public ToastProvider_SaveConflict(ISyncConflictResolver conflictResolver)
  {
    _conflictResolver = conflictResolver;
  }

  public NotificationToast? GetNotification()
  {
    return new NotificationToast(NotificationCardType.Warning, Notifications.Conflict_Generic_Title, Notifications.Conflict_Save_Message, 8)
      .WithPrimaryAction(Notifications.Conflict_CTA_Primary, _conflictResolver.ResolveConflictsAsync);
  }
}

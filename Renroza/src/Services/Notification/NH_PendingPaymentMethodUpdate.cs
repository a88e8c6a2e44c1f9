using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// Past-due payment toast. The received notifications are kept so that either button can mark them
/// seen.
/// </summary>
public class NH_PendingPaymentMethodUpdate : INotificationHandler
{
  private readonly IPremiumService _premiumService;
  private readonly NotificationBus _notificationBus;
  private List<NotificationDto>? _notifications;

  public NH_PendingPaymentMethodUpdate(IPremiumService premiumService, NotificationBus notificationBus)
  {
    _premiumService = premiumService;
    _notificationBus = notificationBus;
  }

  /// <summary>
  /// Returns null for an empty list, so no toast is shown.
  /// </summary>
  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    if (notifications.Count == 0)
    {
      return null;
    }

    // Overwritten on each call; the buttons act on the most recent batch.
    _notifications = notifications;

    var notif = new NotificationToast(NotificationCardType.Information, UserAccount.AccountNotification_LastPaymentFailed_Label, UserAccount.AccountNotification_LastPaymentFailed, 0)
      .WithPrimaryAction(UserAccount.AccountNotification_LastPaymentFailed_UpdatePaymentMethod, UpdatePaymentMethodAsync)
      .WithSecondaryAction(UserAccount.AccountNotification_LastPaymentFailed_CancelSubscription, CancelPastDueSubscriptionAsync);

    // French labels are longer, so the toast gets a wider fixed width.
    if (CultureManager_Core.CurrentCulture.TwoLetterISOLanguageName == "fr")
    {
      notif.Width = 520d;
    }

    return notif;
  }

  private async Task UpdatePaymentMethodAsync()
  {
    await _premiumService.UpdatePaymentMethodAsync();
    // Marked seen only after the premium call returns, and not awaited.
    _notificationBus.MarkUserNotificationSeenAsync(_notifications);
  }
  
  private async Task CancelPastDueSubscriptionAsync()
  {
    await _premiumService.CancelPastDueSubscriptionAsync();
    _notificationBus.MarkUserNotificationSeenAsync(_notifications);
  }
}

using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// One-time payment failure toast. Both buttons mark the stored batch seen.
/// </summary>
public class NH_OneTimePaymentFailed : INotificationHandler
{
  private readonly IPremiumService _premiumService;
  private List<NotificationDto>? _notifications;
  private readonly NotificationBus _notificationBus;

  public NH_OneTimePaymentFailed(IPremiumService premiumService, NotificationBus notificationBus)
  {
    _premiumService = premiumService;
    _notificationBus = notificationBus;
  }

  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    if (notifications.Count == 0)
    {
      return null;
    }

    // Kept for the button handlers; a later call replaces it.
    _notifications = notifications;
    _premiumService.GetPricingTableAsync();
    var toast = new NotificationToast(NotificationCardType.Information, UserAccount.AccountNotification_OneTimePaymentFailed_Label, UserAccount.AccountNotification_OneTimePaymentFailed, 0)
      .WithPrimaryAction(UserAccount.AccountNotification_OneTimePaymentFailed_CTA, TryAgainAsync)
      .WithSecondaryAction(UserAccount.AccountNotification_Dismiss, Dismiss);

    return toast;
  }

  private void Dismiss()
  {
    // Not awaited; the call is dropped silently if the request fails.
    _notificationBus.MarkUserNotificationSeenAsync(_notifications);
  }

  private async Task TryAgainAsync()
  {
    // Marked seen before the retry starts, so the toast clears even if the upgrade fails.
    _notificationBus.MarkUserNotificationSeenAsync(_notifications);
    await _premiumService.UpgradeToPremiumAsync(PremiumPlan.LifetimeAccess);
  }
}

using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// Cancelled subscription toast. The notifications are attached to the toast rather than marked
/// seen here.
/// </summary>
public class NH_SubscriptionCancelled : INotificationHandler
{
  private readonly IPremiumService _premiumService;

  public NH_SubscriptionCancelled(IPremiumService premiumService)
  {
    _premiumService = premiumService;
  }

  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    if (notifications.Count == 0)
    {
      return null;
    }

    // The pricing table load is started early and not awaited, so plans are ready when the button
    // is pressed.
    _premiumService.GetPricingTableAsync();
    var toast = new NotificationToast(NotificationCardType.Information, UserAccount.AccountNotification_SubscriptionCancelled_Label, UserAccount.AccountNotification_SubscriptionCancelled, 0)
      .WithPrimaryAction(UserAccount.AccountNotification_SubscriptionCancelled_CTA, _premiumService.SeePremiumPlansAsync)
      .WithSecondaryAction(UserAccount.AccountNotification_Dismiss);

    toast.Notifications = notifications;
    return toast;
  }
}

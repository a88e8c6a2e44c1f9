using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// Subscription-ended toast. No toast is shown while logged out.
/// </summary>
public class NH_SubscriptionEnded : INotificationHandler
{
  private readonly UserManager _userManager;
  private readonly NotificationBus _notificationBus;
  private readonly IPremiumService _premiumService;

  public NH_SubscriptionEnded(UserManager userManager, NotificationBus notificationBus, IPremiumService premiumService)
  {
    _userManager = userManager;
    _notificationBus = notificationBus;
    _premiumService = premiumService;
  }
  
  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    if (!_userManager.HasLoggedInUser)
    {
      return null;
    }

    // An active account makes the notice obsolete, so it is marked seen on the server with no
    // toast.
    if (_userManager.IsAccountActive)
    {
      _notificationBus.MarkUserNotificationSeenAsync(notifications);
      return null;
    }

    // Pricing is prefetched for the See plans button.
    _premiumService.GetPricingTableAsync();
    var toast = new NotificationToast(NotificationCardType.Information, UserAccount.SubscriptionEnded_Title, UserAccount.SubscriptionEnded_Message, 0)
      .WithPrimaryAction(UserAccount.SeePremiumPlans, _premiumService.SeePremiumPlansAsync);
    toast.Notifications = notifications;
    return toast;
  }
}

using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// Trial-ended toast. Same rules as subscription ended: nothing while logged out, and the notice is
/// marked seen if the account became active.
/// </summary>
public class NH_TrialEnded : INotificationHandler
{
  private readonly UserManager _userManager;
  private readonly NotificationBus _notificationBus;
  private readonly IPremiumService _premiumService;

  public NH_TrialEnded(UserManager userManager, NotificationBus notificationBus, IPremiumService premiumService)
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

    if (_userManager.IsAccountActive)
    {
      // Not awaited; the toast is skipped whether or not the server call succeeds.
      _notificationBus.MarkUserNotificationSeenAsync(notifications);
      return null;
    }
    
    _premiumService.GetPricingTableAsync();
    var toast = new NotificationToast(NotificationCardType.Information, UserAccount.Trial_TrialEnded_Title, UserAccount.Trial_TrialEnded_Message, 0)
      .WithPrimaryAction(UserAccount.SeePremiumPlans, _premiumService.SeePremiumPlansAsync);
    toast.Notifications = notifications;
    return toast;
  }
}

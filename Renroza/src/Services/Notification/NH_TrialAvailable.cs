using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// Trial offer toast, shown only to accounts that are not active and still have trial days.
/// </summary>
public class NH_TrialAvailable : INotificationHandler
{
  private readonly UserManager _userManager;
  private readonly IPremiumService _premiumService;

  public NH_TrialAvailable(UserManager userManager, IPremiumService premiumService)
  {
    _userManager = userManager;
    _premiumService = premiumService;
  }
  
  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    if (_userManager.IsAccountActive)
    {
      return null;
    }

    int days = _userManager.User.TrialDays;

    // Zero days means no trial is left; no toast, and the notification stays unseen.
    if (days == 0)
    {
      return null;
    }

    _premiumService.GetPricingTableAsync();
    string message = string.Format(UserAccount.Trial_TrialAvailable_Message, days);
    var toast = new NotificationToast(NotificationCardType.Trial, UserAccount.Trial_TrialAvailable_Title, message, 0)
      .WithPrimaryAction(UserAccount.Trial_TrialAvailable_Start, _premiumService.StartTrialAsync)
      .WithSecondaryAction(UserAccount.Trial_TrialAvailable_Later);
    toast.Notifications = notifications;
    return toast;
  }
}

using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// Premium prompt for a premium feature the free account cannot use. Its button opens the plans, or the trial when one is still available.
/// </summary>
public class ToastProvider_NeedPremium_Feature : IToastNotificationProvider
{
  private readonly IPremiumService _premiumService;

  public ToastProvider_NeedPremium_Feature(IPremiumService premiumService)
  {
    _premiumService = premiumService;
  }

  public NotificationToast? GetNotification()
  {
    return new NotificationToast(NotificationCardType.Premium, Notifications.NeedPremium_Feature_Title, Notifications.NeedPremium_Feature_Message, 8)
      .WithPrimaryAction(UserAccount.SeePremiumPlans, _premiumService.SeePremiumPlansOrTrialAsync);
  }
}

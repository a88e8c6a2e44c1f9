using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// Premium prompt for the transposition tools, reserved to premium accounts. Its button opens the plans, or the trial when one is still available.
/// </summary>
public class ToastProvider_NeedPremium_Transposition : IToastNotificationProvider
{
  private readonly IPremiumService _premiumService;

  public ToastProvider_NeedPremium_Transposition(IPremiumService premiumService)
  {
    _premiumService = premiumService;
  }

  public NotificationToast? GetNotification()
  {
    return new NotificationToast(NotificationCardType.Premium, Notifications.NeedPremium_Transposition_Title, Notifications.NeedPremium_Transposition_Message, 8)
      .WithPrimaryAction(UserAccount.SeePremiumPlans, _premiumService.SeePremiumPlansOrTrialAsync);
  }
}

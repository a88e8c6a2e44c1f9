using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// Premium prompt for the free account's limit of personal tablatures (a 402 naming "personalTab"). Its button opens the plans, or the trial when one is still available.
/// </summary>
public class ToastProvider_NeedPremium_PersonalFile : IToastNotificationProvider
{
  private readonly IPremiumService _premiumService;

  public ToastProvider_NeedPremium_PersonalFile(IPremiumService premiumService)
  {
    _premiumService = premiumService;
  }

  public NotificationToast? GetNotification()
  {
    return new NotificationToast(NotificationCardType.Premium, Notifications.NeedPremium_PersonalFile_Title, Notifications.NeedPremium_PersonalFile_Message, 8)
      .WithPrimaryAction(UserAccount.SeePremiumPlans, _premiumService.SeePremiumPlansOrTrialAsync);
  }
}

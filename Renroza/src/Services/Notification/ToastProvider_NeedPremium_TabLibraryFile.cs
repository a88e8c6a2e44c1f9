using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// Premium prompt for a library tablature reserved to premium accounts (a 402 naming "tabLibrary"). Its button opens the plans, or the trial when one is still available.
/// </summary>
public class ToastProvider_NeedPremium_TabLibraryFile : IToastNotificationProvider
{
  private readonly IPremiumService _premiumService;

  public ToastProvider_NeedPremium_TabLibraryFile(IPremiumService premiumService)
  {
    _premiumService = premiumService;
  }

  public NotificationToast? GetNotification()
  {
    return new NotificationToast(NotificationCardType.Premium, Notifications.NeedPremium_TabLibraryFile_Title, Notifications.NeedPremium_TabLibraryFile_Message, 8)
      .WithPrimaryAction(UserAccount.SeePremiumPlans, _premiumService.SeePremiumPlansOrTrialAsync);
  }
}

using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// The toast shown after an unexpected error: it says the error was reported, or offers to turn
/// automatic reports back on.
/// </summary>
public class ToastProvider_AutomaticErrorReport : IToastNotificationProvider
{
	readonly ApplicationSettings _settings;
	public ToastProvider_AutomaticErrorReport(ApplicationSettings settings)
	{
		_settings = settings;
	}

	public NotificationToast? GetNotification()
	{
		if (_settings.Get(s => s.SendAutomaticErrorReport))
		{
			return new(
				NotificationCardType.Information,
				Notifications.AutomaticReport_Title,
				Notifications.AutomaticReport_Message,
				8);
		}
		else
		{
			// Shown when reporting is off; the action turns it back on.
			return new NotificationToast(
				NotificationCardType.Information,
				Notifications.AutomaticReport_Title,
				Notifications.AutomaticReport_Message_Disabled,
				10)
				.WithPrimaryAction(Notifications.AutomaticReport_ReEnable, () =>
				{
					_settings.Set(s => s.SendAutomaticErrorReport, true, false);
				});
		}
	}
}

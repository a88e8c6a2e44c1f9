using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;
using ReactiveUI;

namespace Renroza.Services.Notification;

/// <summary>
/// Tablature submission review result. One item gets a specific approved or rejected toast; several
/// get a summary toast.
/// </summary>
public class NH_TablatureSubmissionStatusChanged : INotificationHandler
{
  private readonly IDialogManager _dialogManager;
  private readonly NotificationBus _notificationBus;
  
  public NH_TablatureSubmissionStatusChanged(IDialogManager dialogManager, NotificationBus notificationBus)
  {
    _dialogManager = dialogManager;
    _notificationBus = notificationBus;
  }

  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    // Any other count, including zero, falls through to the summary toast.
    if (notifications.Count == 1)
    {
      var notif = notifications[0];
      var payload = notif.GetPayload<SubmissionStatusChangedNotification>(JsonContext.Default.SubmissionStatusChangedNotification);
      var hasMessage = !string.IsNullOrEmpty(payload.Message);

      string message = "";
      string title = "";

      if (notif.Type == ENotificationType.User_TablatureSubmissionAccepted)
      {  
        message = string.Format(Notifications.TablatureSubmission_Accepted_Message, payload.Title, payload.Artist, payload.Scale);
        title = Notifications.TablatureSubmission_Accepted;  
      }
      else
      {
        message = string.Format(Notifications.TablatureSubmission_Rejected_Message, payload.Title, payload.Artist, payload.Scale);
        title = Notifications.TablatureSubmission_Rejected; 
      }

      // With no reviewer message there are no details to open, so the item is marked seen as soon
      // as it is shown.
      if (!hasMessage)
      {
        _notificationBus.MarkUserNotificationSeenAsync(notif);
      }

      var toast = new NotificationToast(NotificationCardType.Information, title, message);
      
      if (hasMessage)
      {
        toast.WithPrimaryAction(Notifications.TablatureSubmission_ViewDetails, () =>
        {
          ShowDetails(notifications); 
        });
      }

      return toast;
    }
    
    // The count is not in the summary text; Details lists the items.
    return new NotificationToast(NotificationCardType.Information, Notifications.TablatureSubmission_Multi, 0)
      .WithPrimaryAction(Notifications.TablatureSubmission_ViewDetails, () =>
      {
        ShowDetails(notifications); 
      });
  }

  /// <summary>
  /// Runs from a button as async void, so exceptions are caught and reported here instead of
  /// escaping.
  /// </summary>
  private async void ShowDetails(List<NotificationDto> notifications)
  {
    try
    {
      var dialog = new DialogViewModel
      {
        Content = new SubmissionDetailsViewModel(notifications, true),
        HasCancelButton = false,
        OkButtonText = Common.Close
      };
        
      _dialogManager.Show(dialog, showOverlay: true);

      // Marked seen right after the dialog is shown.
      await _notificationBus.MarkUserNotificationSeenAsync(notifications);
    }
    catch (Exception e)
    {
      e.Report();
    }
  }
}

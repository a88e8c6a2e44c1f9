using System.Collections.Generic;
using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// A tab or menu entry with a header and a badge counting its unseen notifications. A
/// notification is counted once however often it is added.
/// </summary>
public class TabItemWithNotifications : BaseViewModel
{
    private readonly HashSet<System.Guid> _notificationIds = new();

    private string _header = "";
    public string Header
    {
        get => _header;
        set => Set(ref _header, value);
    }

    private int _notificationsCount;
    public int NotificationsCount
    {
        get => _notificationsCount;
        set
        {
            if (Set(ref _notificationsCount, value))
                OnPropertyChanged(nameof(HasNotifications));
        }
    }

    public bool HasNotifications => NotificationsCount > 0;

    public void AddNotifications(List<NotificationDto> notifications)
    {
        foreach (var notification in notifications)
        {
            if (_notificationIds.Add(notification.Id))
                NotificationsCount++;
        }
    }

    public void RemoveNotifications(List<NotificationDto> notifications)
    {
        foreach (var notification in notifications)
        {
            if (_notificationIds.Remove(notification.Id) && NotificationsCount > 0)
                NotificationsCount--;
        }
    }

    public void ClearNotifications()
    {
        _notificationIds.Clear();
        NotificationsCount = 0;
    }
}

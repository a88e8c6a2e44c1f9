using System.Runtime.CompilerServices;
using System.Text.Json;
using DynamicData;
using Renroza.Core;

namespace Renroza.Services.Notification;

/// <summary>
/// Client-side store of unseen notifications, grouped by type, that fans out Unseen and Seen events
/// to subscribers and mirrors seen marks to the server.
/// </summary>
public class NotificationBus(ApiClient apiClient)
{
  private EventHandler<NotificationsEventArgs>? NotificationsEvent { get; set; }

  /// <summary>
  /// Keyed by Id; a notification already held is not published again, so fetching the unread ones
  /// on each user update adds only the new ones.
  /// </summary>
  private Dictionary<Guid, NotificationDto> _unseen = new();
  private Dictionary<ENotificationType, List<NotificationDto>> _unseenTypes = new();
  /// <summary>
  /// Page results keyed by the serialized request, cleared whenever notifications are published
  /// or marked seen.
  /// </summary>
  private Dictionary<string, UserNotificationReponse> _cache = new ();
  /// <summary>
  /// Sent as the cut-off when marking global notifications seen, so it must be updated on every
  /// publish.
  /// </summary>
  private DateTime _lastFetchGlobalNotifications;

  /// <summary>
  /// A new subscriber is replayed every non-empty unseen group, so late subscribers still see what
  /// is pending. The broadcastImmediately flag is not read.
  /// </summary>
  public void Subscribe(EventHandler<NotificationsEventArgs> callback, bool broadcastImmediately = true)
  {
    NotificationsEvent += callback;

    foreach (var kvp in _unseenTypes)
    {
      if (kvp.Value.Count > 0)
      {
        callback(this, new NotificationsEventArgs
        {
          Notifications = kvp.Value,
          Type = kvp.Key,
          Status = NotificationStatus.Unseen
        });
      }
    }
  }

  public void Unsubscribe(EventHandler<NotificationsEventArgs> callback)
  {
    NotificationsEvent -= callback;
  }

  public void Publish(NotificationDto notification)
  {
    Publish([notification]);
  }

  public void Publish(List<NotificationDto> notifications)
  {
    // Stamped even when the list is empty or holds only read items.
    _lastFetchGlobalNotifications = DateTime.UtcNow;
    _cache.Clear();

    Dictionary<ENotificationType, List<NotificationDto>> newTypes = [];

    foreach (NotificationDto dto in notifications)
    {
      // Read notifications are dropped; they never enter the unseen state.
      if (!dto.IsRead && !_unseen.ContainsKey(dto.Id))
      {
        if (!newTypes.ContainsKey(dto.Type))
        {
          newTypes.Add(dto.Type, []);
        }

        newTypes[dto.Type].Add(dto);
        _unseen[dto.Id] = dto;
      }
    }

    foreach (var kvp in newTypes)
    {
      // Subscribers get only the new batch for the type, not the type's full unseen list.
      OnNotificationsEvent(kvp.Key, kvp.Value, NotificationStatus.Unseen);

      if (!_unseenTypes.ContainsKey(kvp.Key))
      {
        // The batch list itself is stored, so the list handed out in the event is also the stored
        // list and later removals change it.
        _unseenTypes.Add(kvp.Key, kvp.Value);
      }
      else
      {
        _unseenTypes[kvp.Key].AddRange(kvp.Value);
      }
    }
  }

  /// <summary>
  /// Raises Seen for every group before clearing, so the UI can drop its toasts. Nothing is sent to
  /// the server.
  /// </summary>
  public void ClearUI()
  {
    foreach (var kvp in _unseenTypes)
    {
      OnNotificationsEvent(kvp.Key, kvp.Value, NotificationStatus.Seen);
    }

    _unseen.Clear();
    _unseenTypes.Clear();
  }

  private void OnNotificationsEvent(ENotificationType type, List<NotificationDto> notifications, NotificationStatus status)
  {
    // Empty or null lists raise no event, so callers can pass results without checking.
    if (notifications == null || notifications.Count == 0)
    {
      return;
    }
    
    NotificationsEvent?.Invoke(this, new NotificationsEventArgs
    {
      Type = type,
      Notifications = notifications,
      Status = status
    });
  }

  public async Task<UserNotificationReponse?> GetAsync(int pageIndex, int pageSize, List<ENotificationType> filters)
  {
    UserNotificationRequest request = new UserNotificationRequest
    {
      PageIndex = pageIndex,
      Filters = filters,
      PageSize = pageSize
    };

    // Serializing the request gives a value key: equal page, size and filters hit the same entry.
    var key = JsonSerializer.Serialize(request, JsonContext.Default.UserNotificationRequest);

    if (_cache.ContainsKey(key))
    {
      return _cache[key];
    }

    var result = await apiClient.PostAsync("api/notifications/get", JsonContext.Default.UserNotificationReponse, request);

    if (result.IsSuccess)
    {
      _cache[key] = result.Content;
      return result.Content;
    }

    // Failures are not cached, so the next call retries.
    return null;
  }

  public async Task MarkGlobalNotificationsSeenAsync()
  {
    foreach (var kvp in _unseenTypes)
    {
      var type = kvp.Key;
      
      if (type.IsGlobal())
      {
        List<NotificationDto> list = new List<NotificationDto>();

        if (_unseenTypes.ContainsKey(type))
        {
          list = _unseenTypes[type];
          _unseenTypes.Remove(type);
        }

        foreach (var notif in list)
        {
          _unseen.Remove(notif.Id);
        }

        OnNotificationsEvent(type, list, NotificationStatus.Seen);
      }
    }

    // Posts the last publish time rather than a list of ids.
    await apiClient.PostAsync("api/notifications/global/mark-seen", _lastFetchGlobalNotifications);
    _cache.Clear();
  }

  public async Task MarkUserNotificationSeenAsync(Guid id)
  {
    if (_unseen.ContainsKey(id))
    {
      await MarkUserNotificationSeenAsync(_unseen[id]);
    }
  }

  public async Task MarkUserNotificationSeenAsync(List<Guid> ids)
  {
    List<NotificationDto> notifs = [];

    foreach (var id in ids)
    {
      if (_unseen.ContainsKey(id))
      {
        notifs.Add(_unseen[id]);
      }
    }
    
    await MarkUserNotificationSeenAsync(notifs);
  }

  public async Task MarkUserNotificationSeenAsync(NotificationDto notif)
  {
    var url = ApiRoutes.GetNotificationsSeenUrl(notif.Id);
    // The request starts before local state changes, so the UI updates without waiting for the
    // network; it is awaited last.
    var task = apiClient.PostAsync(url);

    OnNotificationsEvent(notif.Type, [ notif ], NotificationStatus.Seen);
    _unseen.Remove(notif.Id);

    if (_unseenTypes.ContainsKey(notif.Type))
    {
      var notifs = _unseenTypes[notif.Type];

      // Removes only the first match from the end, so a duplicated Id leaves one copy behind.
      for (int i = notifs.Count - 1; i >= 0; i--)
      {
        if (notifs[i].Id == notif.Id)
        {
          notifs.RemoveAt(i);
          break;
        }
      }
    }

    await task;
    _cache.Clear();
  }
  
  public async Task MarkUserNotificationSeenAsync(List<NotificationDto> notifications)
  {
    if (notifications == null || notifications.Count == 0)
    {
      return;
    }

    // A single item goes through the per-id endpoint instead of the list endpoint.
    if (notifications.Count == 1)
    {
      await MarkUserNotificationSeenAsync(notifications.First());
      return;
    }

    List<Guid> ids = notifications.Select(n => n.Id).ToList();

    var task = apiClient.PostAsync("api/notifications/mark-seen-list", ids);

    // Regroups by type so each type raises one Seen event.
    Dictionary<ENotificationType, List<NotificationDto>> dic = [];

    foreach (var notif in notifications)
    {
      _unseen.Remove(notif.Id);

      ENotificationType type = notif.Type;

      if (!dic.ContainsKey(type))
      {
        dic.Add(type, new List<NotificationDto>());
      }

      dic[type].Add(notif);
    }

    foreach (var kvp in dic)
    {
      ENotificationType type = kvp.Key;

      OnNotificationsEvent(type, kvp.Value, NotificationStatus.Seen);

      if (_unseenTypes.ContainsKey(type))
      {
        _unseenTypes[type].RemoveMany(kvp.Value);
      }
    }

    await task;
    _cache.Clear();
  }
}

public class NotificationsEventArgs : EventArgs
{
  public ENotificationType Type { get; set; }
  public List<NotificationDto> Notifications { get; set; }
  public NotificationStatus Status { get; set; }

  public bool Unseen => Status == NotificationStatus.Unseen;
}

// Stand-in for the online service's notifications: per-user notifications and global ones (seen up
// to a time per user), the unread list the client fetches after login, pages of the history,
// marking seen one by one, by list, and globals up to a time. The stand-in's own events raise them
// through NotificationCenter.Raise/RaiseGlobal (sign-up: trial available; plan end: trial or
// subscription ended; the library routes: tab submitted, accepted, rejected, updated, deleted), and
// a test can create one through POST test/notifications.

using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Renroza.Core;

namespace Renroza.ApiServer;

/// <summary>
/// The notifications of the stand-in. Raise and RaiseGlobal are for every route file; the payload
/// is serialized as the notification's JSON payload.
/// </summary>
public class NotificationCenter
{
    private readonly object _lock = new();
    /// <summary>
    /// UserId is null for a global notification.
    /// </summary>
    private readonly List<(string? UserId, NotificationDto Notification)> _notifications = new();
    /// <summary>
    /// Per user, the time up to which each global type has been seen. A user starts at the time
    /// the stand-in first hears of them, so older globals do not flood a new account.
    /// </summary>
    private readonly Dictionary<string, GlobalNotificationLastSeen> _globalSeen = new();

    public NotificationDto Raise(string userId, ENotificationType type, object payload)
    {
        return Add(userId, type, JsonSerializer.Serialize(payload, payload.GetType()));
    }

    public NotificationDto RaiseGlobal(ENotificationType type, object payload)
    {
        return Add(null, type, JsonSerializer.Serialize(payload, payload.GetType()));
    }

    public NotificationDto Add(string? userId, ENotificationType type, string payload)
    {
        lock (_lock)
        {
            if (userId is not null)
                GetGlobalSeen(userId);

            var notification = new NotificationDto
            {
                Id = Guid.NewGuid(),
                Type = type,
                CreatedAt = DateTime.UtcNow,
                Payload = payload
            };
            _notifications.Add((userId, notification));
            return notification;
        }
    }

    /// <summary>
    /// The user's unread notifications and the globals created since the user last saw them,
    /// oldest first.
    /// </summary>
    public List<NotificationDto> GetUnread(string userId)
    {
        lock (_lock)
            return ForUser(userId).Where(n => !n.IsRead).OrderBy(n => n.CreatedAt).ToList();
    }

    /// <summary>
    /// A page of the user's notifications (read or not), newest first, of the requested types (all
    /// when none is named).
    /// </summary>
    public UserNotificationReponse GetPage(string userId, UserNotificationRequest request)
    {
        lock (_lock)
        {
            var all = ForUser(userId)
                .Where(n => request.Filters is null || request.Filters.Count == 0 || request.Filters.Contains(n.Type))
                .OrderByDescending(n => n.CreatedAt)
                .ToList();

            int pageSize = Math.Max(1, request.PageSize);
            return new UserNotificationReponse
            {
                PageSize = pageSize,
                TotalCount = all.Count,
                Notifications = all.Skip(Math.Max(0, request.PageIndex) * pageSize).Take(pageSize).ToList()
            };
        }
    }

    /// <summary>
    /// Marks the user's own notifications seen; false when none of the ids is one of them.
    /// </summary>
    public bool MarkSeen(string userId, IEnumerable<Guid> ids)
    {
        var set = ids.ToHashSet();
        lock (_lock)
        {
            bool any = false;
            foreach (var (owner, notification) in _notifications)
            {
                if (owner == userId && set.Contains(notification.Id))
                {
                    notification.IsRead = true;
                    any = true;
                }
            }
            return any;
        }
    }

    /// <summary>
    /// Every global type counts as seen up to the given time (never moved back).
    /// </summary>
    public void MarkGlobalSeen(string userId, DateTime timeUtc)
    {
        lock (_lock)
        {
            var seen = GetGlobalSeen(userId);
            for (int i = 0; i < (int)ENotificationType.GLOBAL_LAST; i++)
            {
                var type = (ENotificationType)i;
                if (!seen.Map.TryGetValue(type, out var current) || current < timeUtc)
                    seen.Map[type] = timeUtc;
            }
        }
    }

    private IEnumerable<NotificationDto> ForUser(string userId)
    {
        var seen = GetGlobalSeen(userId);
        foreach (var (owner, notification) in _notifications)
        {
            if (owner == userId)
            {
                yield return Copy(notification, notification.IsRead);
            }
            else if (owner is null)
            {
                bool read = seen.Map.TryGetValue(notification.Type, out var lastSeen) && notification.CreatedAt <= lastSeen;
                yield return Copy(notification, read);
            }
        }
    }

    private GlobalNotificationLastSeen GetGlobalSeen(string userId)
    {
        if (!_globalSeen.TryGetValue(userId, out var seen))
        {
            seen = new GlobalNotificationLastSeen(DateTime.UtcNow);
            _globalSeen[userId] = seen;
        }
        return seen;
    }

    private static NotificationDto Copy(NotificationDto n, bool isRead) => new()
    {
        Id = n.Id,
        Type = n.Type,
        CreatedAt = n.CreatedAt,
        Payload = n.Payload,
        IsRead = isRead
    };
}

/// <summary>
/// Body of the test-only route: whom (by email; none for a global type), which type, and the
/// payload as JSON text.
/// </summary>
public class TestNotificationRequest
{
    public string? Email { get; set; }
    public ENotificationType Type { get; set; }
    public string Payload { get; set; } = "{}";
}

public static class NotificationRoutes
{
    public static void MapNotifications(this WebApplication app)
    {
        var accounts = app.Services.GetRequiredService<Accounts>();
        var center = app.Services.GetRequiredService<NotificationCenter>();

        app.MapGet(ApiRoutes.NotificationsGetAllUnread, (HttpContext context) =>
        {
            var user = accounts.GetUser(context);
            return user is null ? Results.Unauthorized() : Results.Ok(center.GetUnread(user.Id));
        });

        app.MapPost(ApiRoutes.NotificationsGet, (HttpContext context, UserNotificationRequest request) =>
        {
            var user = accounts.GetUser(context);
            return user is null ? Results.Unauthorized() : Results.Ok(center.GetPage(user.Id, request));
        });

        app.MapPost(ApiRoutes.NotificationsSeen, (HttpContext context, Guid id) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            return center.MarkSeen(user.Id, [id]) ? Results.NoContent() : Results.NotFound();
        });

        app.MapPost(ApiRoutes.NotificationsSeen_List, (HttpContext context, List<Guid> ids) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            center.MarkSeen(user.Id, ids);
            return Results.NoContent();
        });

        app.MapPost(ApiRoutes.NotificationsGlobalSeen, (HttpContext context, [FromBody] DateTime time) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            center.MarkGlobalSeen(user.Id, time.ToUniversalTime());
            return Results.NoContent();
        });

        // Test only: creates a notification for the user of the email, or a global one.
        app.MapPost("test/notifications", (TestNotificationRequest request) =>
        {
            if (request.Type.IsGlobal())
                return Results.Ok(center.Add(null, request.Type, request.Payload));

            var user = request.Email is null ? null : accounts.FindUserByEmail(request.Email);
            return user is null ? Results.NotFound() : Results.Ok(center.Add(user.Id, request.Type, request.Payload));
        });
    }
}

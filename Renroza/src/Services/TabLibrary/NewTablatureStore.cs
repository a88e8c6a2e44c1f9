/*
 * Keeps an in-memory set of tablature ids to show as new. Ids arrive from unseen notifications
 * about newly published tablatures, leave the set when marked seen, and are all dropped on logout.
 * DummyNewTablatureStore reports nothing as new.
 */
using Renroza.Core;
using Renroza.Services.Notification;

namespace Renroza.Services.TabLibrary;

/// <summary>
/// No-op implementation: IsNew is always false and MarkAsSeen changes nothing.
/// </summary>
public class DummyNewTablatureStore : INewTablaturesStore
{
    public bool IsNew(string tablatureId) => false;

    public void MarkAsSeen(string tablatureId)
    {
    }
}

public class NewTablatureStore : INewTablaturesStore
{
    private HashSet<string> _newTablatureIds = new HashSet<string>();

    public NewTablatureStore(NotificationBus notificationsBus, UserManager userManager)
    {
        notificationsBus.Subscribe(OnNotificationsEvent, true);
        // Clears the set on logout so ids from the previous account do not carry over.
        userManager.LoggedOut += () =>
        {
            _newTablatureIds.Clear();
            return Task.CompletedTask;
        };
    }

    private async Task OnUserLoggedInAsync(UserModel user)
    {
    }

    private void OnNotificationsEvent(object? sender, NotificationsEventArgs args)
    {
        // Only unseen notifications of the new-tablature type add ids; all others are ignored.
        if (args.Unseen && args.Type == ENotificationType.Global_NewTablaturePublished)
        {
            foreach (NotificationDto n in args.Notifications)
            {
                var p = n.GetPayload(JsonContext.Default.TablaturePublishedNotification);
                // The set ignores duplicates, so a repeated notification adds nothing.
                _newTablatureIds.Add(p.TablatureId);
            }
        }
    }

    public bool IsNew(string tablatureId)
    {
        return _newTablatureIds.Contains(tablatureId);
    }

    public void MarkAsSeen(string tablatureId)
    {
        // Removing an id that is not in the set does nothing.
        _newTablatureIds.Remove(tablatureId);
    }
}

using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Threading;
using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.Services.Notification;

/// <summary>
/// Shows the toasts: the ones callers build or name, the ones the toast providers build, and the
/// ones the notification handlers build from the unseen notifications of the bus. Toasts holds what
/// is on screen, oldest first; a toast leaves it when it closes.
/// </summary>
public class ToastManager
{
    private readonly Func<ToastProviderType, IToastNotificationProvider> _getProvider;
    private readonly Func<ENotificationType, INotificationHandler> _getHandler;
    private readonly NotificationBus _notificationBus;

    /// <summary>
    /// The provider of each open provider toast, so a caller can ask for no second copy.
    /// </summary>
    private readonly Dictionary<NotificationToast, ToastProviderType> _providerToasts = new();

    /// <summary>
    /// The notifications still unseen behind each open handler toast; the toast closes once all of
    /// them are marked seen, wherever that happens.
    /// </summary>
    private readonly Dictionary<NotificationToast, HashSet<Guid>> _handlerToasts = new();
    private readonly object _lock = new();

    /// <summary>
    /// Bound by the window's toast area, so it changes on the UI thread only (background syncs
    /// report from other threads).
    /// </summary>
    public ObservableCollection<NotificationToast> Toasts { get; } = new();

    public ToastManager(
        Func<ToastProviderType, IToastNotificationProvider> getProvider,
        Func<ENotificationType, INotificationHandler> getHandler,
        NotificationBus notificationBus)
    {
        _getProvider = getProvider;
        _getHandler = getHandler;
        _notificationBus = notificationBus;

        // Subscribing replays what is already unseen, so a late start misses nothing.
        _notificationBus.Subscribe(OnNotificationsEvent);
    }

    #region Show

    public NotificationToast Show(NotificationToast toast)
    {
        OnUiThread(() =>
        {
            if (toast.IsClosed || Toasts.Contains(toast))
                return;

            toast.Closing += () => OnUiThread(() => OnToastClosing(toast));
            Toasts.Add(toast);

            if (toast.Duration > 0)
                _ = CloseAfterAsync(toast, toast.Duration);
        });
        return toast;
    }

    /// <summary>
    /// Without an Avalonia application (no UI thread to post to) the action runs where it is.
    /// </summary>
    private static void OnUiThread(Action action)
    {
        if (Application.Current is null || Dispatcher.UIThread.CheckAccess())
            action();
        else
            Dispatcher.UIThread.Post(action);
    }

    public NotificationToast Success(string message, int duration = 3, double width = double.NaN) =>
        Show(NotificationCardType.Success, "", message, duration, width);

    public NotificationToast Success(string message, string title, int duration = 3, double width = double.NaN) =>
        Show(NotificationCardType.Success, title, message, duration, width);

    public NotificationToast Error(string message, int duration = 6, double width = double.NaN) =>
        Show(NotificationCardType.Error, "", message, duration, width);

    public NotificationToast Error(string message, string title, int duration = 6, double width = double.NaN) =>
        Show(NotificationCardType.Error, title, message, duration, width);

    public NotificationToast Info(string message, int duration = 4, double width = double.NaN) =>
        Show(NotificationCardType.Information, "", message, duration, width);

    private NotificationToast Show(NotificationCardType type, string title, string message, int duration, double width)
    {
        return Show(new NotificationToast(type, title, message, duration) { Width = width });
    }

    /// <summary>
    /// Shows the toast of a provider. With allowDuplicate false nothing is shown while a toast of
    /// the same provider is still open. A provider with no toast shows nothing.
    /// </summary>
    public NotificationToast? ShowGenericToast(ToastProviderType type, bool allowDuplicate = true)
    {
        lock (_lock)
        {
            if (!allowDuplicate && _providerToasts.ContainsValue(type))
                return null;
        }

        var toast = _getProvider(type)?.GetNotification();
        if (toast is null)
            return null;

        lock (_lock)
            _providerToasts[toast] = type;
        return Show(toast);
    }

    public void AutomaticReport() => ShowGenericToast(ToastProviderType.AutomaticReport);

    public void NeedPremium_Feature(bool allowDuplicate = true) => ShowGenericToast(ToastProviderType.NeedPremium_Feature, allowDuplicate);

    public void NeedPremium_TabLibraryFile() => ShowGenericToast(ToastProviderType.NeedPremium_TabLibraryFile);

    public void NeedPremium_PersonalFile() => ShowGenericToast(ToastProviderType.NeedPremium_PersonalFile);

    public void NeedPremium_Transposition() => ShowGenericToast(ToastProviderType.NeedPremium_Transposition);

    public void NoInternet() => Error(Notifications.NoInternet_Message, Notifications.NoInternet_Title, 6);

    public void TryAgain() => Error(Notifications.TryAgain_Message, 6);

    public void UnexpectedError() => Error(Common.Error_Unexpected, 6);

    /// <summary>
    /// The server refuses this version of the app (426): the toast stays until closed.
    /// </summary>
    public void UpgradeRequired() => Error(Notifications.UpgradeRequired_Message, Notifications.UpgradeRequired_Title, 0);

    #endregion

    #region Closing

    private async Task CloseAfterAsync(NotificationToast toast, int seconds)
    {
        await Task.Delay(TimeSpan.FromSeconds(seconds));
        toast.Close();
    }

    private void OnToastClosing(NotificationToast toast)
    {
        Toasts.Remove(toast);

        bool closedBySeen;
        lock (_lock)
        {
            _providerToasts.Remove(toast);
            closedBySeen = _handlerToasts.TryGetValue(toast, out var unseen) && unseen.Count == 0;
            _handlerToasts.Remove(toast);
        }

        // The notifications a handler attached to its toast count as seen once the toast is
        // dismissed. The bus posts only the ones it still holds as unseen.
        if (!closedBySeen && toast.Notifications is { Count: > 0 })
            _ = _notificationBus.MarkUserNotificationSeenAsync(toast.Notifications.Select(n => n.Id).ToList());
    }

    #endregion

    #region Notifications

    private void OnNotificationsEvent(object? sender, NotificationsEventArgs args)
    {
        try
        {
            if (args.Unseen)
                ShowNotifications(args);
            else
                OnNotificationsSeen(args);
        }
        catch (Exception ex)
        {
            // A handler that fails on a payload shows nothing; the other types still show.
            ex.Report();
        }
    }

    private void ShowNotifications(NotificationsEventArgs args)
    {
        // Types with no handler (global ones, the ones only pages read) give no toast.
        var handler = _getHandler(args.Type);
        if (handler is null)
            return;

        // The ids are copied now: the bus keeps changing the list it handed out.
        var ids = args.Notifications.Select(n => n.Id).ToHashSet();
        var toast = handler.GetNotification(args.Notifications);
        if (toast is null)
            return;

        lock (_lock)
            _handlerToasts[toast] = ids;
        Show(toast);
    }

    private void OnNotificationsSeen(NotificationsEventArgs args)
    {
        var seenIds = args.Notifications.Select(n => n.Id).ToList();

        List<NotificationToast> allSeen;
        lock (_lock)
        {
            allSeen = [];
            foreach (var (toast, unseen) in _handlerToasts)
            {
                unseen.ExceptWith(seenIds);
                if (unseen.Count == 0)
                    allSeen.Add(toast);
            }
        }

        foreach (var toast in allSeen)
            toast.Close();
    }

    #endregion
}

/*
 * Turns API results and server-sent toast payloads into on-screen toasts through the ToastManager
 * taken from Services.IoC. Notify switches on the result kind. Bad requests show their first
 * error. Not-found and forbidden results first try to show a toast parsed from the raw response
 * body, and fall back to generic localized text. Each other handled kind maps to one fixed
 * ToastManager call. An exception thrown while notifying is reported instead of propagating, and
 * it first breaks into the debugger when one is attached.
 */
using Renroza.Core;
using Renroza.Services;
using System.Diagnostics;
using System.Text.Json;

namespace Renroza;

public static class NotificationHelpers
{
    /// <summary>
    /// Being expression-bodied, this reads Services.IoC.ToastManager again on every access rather
    /// than holding one instance.
    /// </summary>
    private static Services.Notification.ToastManager _notification => Services.IoC.ToastManager;


    public static void Show(this NotificationToastDto notification)
    {
        var toast = new Services.Notification.NotificationToast(notification);
        _notification.Show(toast);
    }

    public static void Notify<T>(this ApiResult<T> result, 
        int badRequestDuration = 6, 
        string? badRequestTitle = null, 
        bool noTitle = false)
    {
        try
        {
            // Result kinds not matched by any case show nothing.
            switch (result.Result)
            {
                case ApiRequestResult.BadRequest:
                    var badRequestMessage = result.GetFirstError();
                    // A bad request with no error text shows no toast at all.
                    if (!string.IsNullOrEmpty(badRequestMessage))
                    {
                        // With noTitle the message is shown alone, and break leaves the switch so
                        // the titled call below is skipped.
                        if (noTitle)
                        {
                            _notification?.Error(badRequestMessage, badRequestDuration);
                            break;
                        }

                        // A title passed by the caller wins; the generic localized title is used
                        // only when none was given.
                        badRequestTitle ??= Core.Localization.Notifications.BadRequest_GenericTitle;
                        _notification?.Error(badRequestMessage, badRequestTitle, badRequestDuration);
                    }
                    break;

                case ApiRequestResult.NotFound:
                    // Falls back to the generic toast when the body is empty, is not valid JSON,
                    // or deserializes to null.
                    if (!TryShowToastFromRawString(result.RawStringResponse))
                    {
                        _notification?.Error(Core.Localization.Notifications.NotFound_GenericTitle, 3);
                    }
                    break;

                case ApiRequestResult.Forbidden:
                    // Handle specific forbidden cases first
                    if (!TryShowToastFromRawString(result.RawStringResponse))
                    {
                        var forbidden = new Services.Notification.NotificationToast(
                            NotificationCardType.NotAllowed, "", Core.Localization.Notifications.Forbid_GenericMessage, 4);
                        _notification?.Show(forbidden);
                    }
                    break;

                case ApiRequestResult.NeedPremium_Feature:
                    _notification?.NeedPremium_Feature();
                    break;

                case ApiRequestResult.NeedPremium_TabLibrary:
                    _notification?.NeedPremium_TabLibraryFile();
                    break;

                case ApiRequestResult.NeedPremium_PersonalTab:
                    _notification?.NeedPremium_PersonalFile();
                    break;

                case ApiRequestResult.RefreshTokenFailed:
                    _notification.Error(Core.Localization.Notifications.HttpRefreshTokenFailed_Message, 7);
                    break;

                case ApiRequestResult.NoInternet:
                    _notification?.NoInternet();
                    break;

                case ApiRequestResult.Timeout:
                    _notification?.Error(Core.Localization.Notifications.HttpRequestTimeout_Message, Core.Localization.Notifications.HttpRequestTimeout_Title, 7);
                    break;

                case ApiRequestResult.ServerError:
                    _notification?.Error(Core.Localization.Notifications.ServerError_Generic_Message, Core.Localization.Notifications.ServerError_Generic_Title, 7);
                    break;

                // An exception result shows the automatic-report toast rather than any message
                // taken from the result.
                case ApiRequestResult.Exception:
                    _notification?.AutomaticReport();
                    break;
            }
        }
        catch (Exception ex)
        {
            if (Debugger.IsAttached)
                Debugger.Break();

            ex.Report();
        }
    }

    /// <summary>
    /// Shows the alert's own text for a failed request instead of the generic toast of its result.
    /// </summary>
    public static void Notify<T>(this ApiResult<T> result, Localization.CustomAlerts.EAlertType alertType)
    {
        _notification?.Error(Localization.CustomAlerts.GetMessage(alertType), Localization.CustomAlerts.GetTitle(alertType));
    }

    private static bool TryShowToastFromRawString(string? rawString)
    {
        // Blank or whitespace-only bodies are never treated as toast payloads.
        if (string.IsNullOrEmpty(rawString) || string.IsNullOrWhiteSpace(rawString))
            return false;

        try
        {
            // Uses the source-generated JsonContext. A body of the JSON literal null yields null
            // and so returns false, while malformed JSON throws and is caught below.
            var info = JsonSerializer.Deserialize(rawString, JsonContext.Default.NotificationToastDto);
            info?.Show();
            return info is not null;
        }
        catch
        {
            return false;
        }
    }
}

/// <summary>
/// Toast durations, in seconds, for messages that need more reading time than the default.
/// </summary>
public static class NotificationDuration
{
    public const int ABitLonger = 10;
}

using Renroza.Core;
using Renroza.Services;
using System;

namespace Renroza;

public static class ExceptionExtensions
{
    /// <summary>Report error to Backtrace server.</summary>
    public static void Report(this Exception e)
    {
        // Does nothing until a reporter has been registered.
        if (IoC.ExceptionReporter != null)
        {
            // Fire-and-forget: the caller does not wait, and an error from reporting is not
            // observed here.
            _ = IoC.ExceptionReporter.ReportAsync(e).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Show a simple toast notification and report error to Backtrace server.
    /// </summary>
    public static void NotifyAndReport(this Exception e)
    {
        // Shows a toast even when no reporter is set, in which case nothing is reported.
        IoC.ToastManager?.AutomaticReport();
        e.Report();
    }

    /// <summary>Report error to Backtrace server.</summary>
    public static void Report(this EmptyResult result)
    {
        if (result.Exception != null)
        {
            result.Exception.Report();
        }
    }

    public static void Notify(this EmptyResult result, int seconds = 6)
    {
        // Shows a toast only when the result has error text. The exception is ignored here.
        if (!string.IsNullOrEmpty(result.Error))
        {
            IoC.ToastManager?.Error(result.Error, seconds);
        }
    }

    /// <summary>
    /// Show a notification and report error to Backtrace server.
    /// </summary>
    public static void NotifyAndReport(this EmptyResult result, int seconds = 6)
    {
        result.Notify(seconds);
        result.Report();
    }

    /// <summary>
    /// Show the alert's own text and report error to Backtrace server.
    /// </summary>
    public static void NotifyAndReport(this EmptyResult result, Localization.CustomAlerts.EAlertType alertType)
    {
        IoC.ToastManager?.Error(Localization.CustomAlerts.GetMessage(alertType), Localization.CustomAlerts.GetTitle(alertType));
        result.Report();
    }
}

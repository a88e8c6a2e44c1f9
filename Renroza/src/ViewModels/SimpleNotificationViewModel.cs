/*
 * Drives a transient notification banner: Info, Error, Warning, Success and Loading all funnel
 * into SetValues, which sets the flags and message, shows the banner and, for a positive duration,
 * starts a fire-and-forget hide timer. Each new call cancels the previous timer's token, so only
 * the latest message decides when the banner disappears.
 */
using System;
using System.Threading;

namespace Renroza.ViewModels;

public class SimpleNotificationViewModel : BaseViewModel
{
    private CancellationTokenSource? _cts;

    public bool IsVisible
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsLoading
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsSuccess
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsError
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string Message
    {
        get;
        set
        {
            if (String.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string Title
    {
        get;
        set
        {
            if (String.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public void Info(string message, int seconds = 5)
    {
        SetValues(false, false, false, message, seconds);
    }
    public void Error(string message, int seconds = 5)
    {
        SetValues(false, true, false, message, seconds);
    }
    public void Warning(string title, string message, int seconds = 5)
    {
        SetValues(false, true, false, message, seconds);
    }
    public void Success(string message, int seconds = 5)
    {
        SetValues(true, false, false, message, seconds);
    }
    /// <summary>
    /// A duration of zero starts no timer, so the spinner stays until another call or Hide replaces
    /// it.
    /// </summary>
    public void Loading()
    {
        SetValues(false, false, true, "", 0);
    }
    public void Hide()
    {
        IsVisible = false;
    }

    private void SetValues(bool success, bool error, bool loading, string message, int seconds)
    {
        // Cancelling first matters: with Info("a", 5) at 0 s and Success("b", 5) at 2 s, the first
        // timer still ends at 5 s but sees its token cancelled and leaves "b" visible until the
        // second ends at 7 s.
        _cts?.Cancel();
        // An empty message hides the banner unless this is the loading state, which carries no
        // text.
        if (string.IsNullOrEmpty(message) && !loading)
        {
            IsVisible = false;
            return;
        }

        IsSuccess = success;
        IsError = error;
        IsLoading = loading;
        Message = IsLoading ? "" : message;
        IsVisible = true;
        if (seconds > 0)
        {
            _cts = new CancellationTokenSource();
            HideAfterDelay(seconds, _cts.Token);
        }
    }

    private async void HideAfterDelay(int seconds, CancellationToken token)
    {
        try
        {
            // The token is not passed to the delay, so the wait always runs in full; cancellation
            // is only checked afterwards.
            await System.Threading.Tasks.Task.Delay(seconds * 1000);
        }
        finally
        {
            if (!token.IsCancellationRequested)
                IsVisible = false;
        }
    }
}

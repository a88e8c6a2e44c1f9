/*
 * Drives the status line and version label of a loading window. The constructor formats the entry
 * assembly's major and minor version into a localized template. Two timer modes share _timer and
 * _index: StartRandomStatus cycles endlessly through a shuffled list of twelve phrases every 2.5
 * seconds, while StartScrollingStatus shows a fixed three-step sequence at 2-second intervals and
 * then stops its timer. StopScrollStatus stops and disposes whichever timer was created last.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using Timer = System.Timers.Timer;
using Renroza.Localization;

namespace Renroza.ViewModels;

public class LoadingWindowViewModel : BaseViewModel
{
    private Timer _timer;
    private List<string> _status;
    private int _index;

    private string _currentStatus;
    public string Status
    {
        get => _currentStatus;
        set
        {
            if (string.Equals(_currentStatus, value, StringComparison.Ordinal))
                return;
            _currentStatus = value;
            OnPropertyChanged(nameof (Status));
        }
    }

    private bool _showDownloadProgress;
    public bool ShowDownloadProgress
    {
        get => _showDownloadProgress;
        set
        {
            if (_showDownloadProgress == value)
                return;
            _showDownloadProgress = value;
            OnPropertyChanged(nameof (ShowDownloadProgress));
        }
    }

    private int _downloadProgress;
    public int DownloadProgress
    {
        get => _downloadProgress;
        set
        {
            if (_downloadProgress == value)
                return;
            _downloadProgress = value;
            OnPropertyChanged(nameof (DownloadProgress));
        }
    }

    private string _appVersion;
    public string AppVersion
    {
        get => _appVersion;
        set
        {
            if (string.Equals(_appVersion, value, StringComparison.Ordinal))
                return;
            _appVersion = value;
            OnPropertyChanged(nameof (AppVersion));
        }
    }

    public LoadingWindowViewModel()
    {
        var version = Assembly.GetEntryAssembly().GetName().Version;
        var shortVersion = $"{version.Major}.{version.Minor}";
        AppVersion = string.Format(Shared.Version, shortVersion);
    }

    public void StartRandomStatus()
    {
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so Status changes made by
        // the ticks arrive off the calling thread.
        _timer = new Timer(2500);
        _timer.Elapsed += (s, e) => Timer_Elapsed();
        _timer.AutoReset = true;
        _timer.Start();

        var status = new List<string>
        {
            Shared.RandomText_MetronomePractice,
            Shared.RandomText_Grooving,
            Shared.RandomText_FavoriteSong,
            Shared.RandomText_NewTricks,
            Shared.RandomText_OddTimeSignature,
            Shared.RandomText_HandIndependance,
            Shared.RandomText_PlayFast,
            Shared.RandomText_SingTheDing,
            Shared.RandomText_DiscoveringNewGroove,
            Shared.RandomText_SamMaher,
            Shared.RandomText_HandpanFalling,
            Shared.RandomText_WarmUp
        };

        _status = new List<string>();
        var r = new Random();
        // Each pass draws a random remaining entry and removes it, so after twelve passes every
        // phrase appears exactly once in _status, in random order.
        while (status.Count > 0)
        {
            var index = r.Next(status.Count);
            _status.Add(status[index]);
            status.RemoveAt(index);
        }

        // Shows the first phrase at once instead of waiting 2500 ms for the first tick.
        Timer_Elapsed();
    }

    public void StopScrollStatus()
    {
        _timer.Stop();
        _timer.Dispose();
    }

    private void Timer_Elapsed()
    {
        Status = _status[_index];
        // Advances and wraps: with twelve entries, showing index 11 sets _index back to 0, so the
        // cycle repeats.
        if (_index + 1 < _status.Count)
            _index++;
        else
            _index = 0;
    }

    public void StartScrollingStatus()
    {
        // Shown immediately; the first tick replaces it after 2000 ms.
        Status = Shared.LoadingWindow_LoadingLibraries;
        _timer = new Timer(2000);
        _timer.Elapsed += (s, e) => ChangeStatus();
        _timer.AutoReset = true;
        _timer.Start();
    }

    void ChangeStatus()
    {
        // The sequence assumes _index is 0 at start, since neither start method resets it: the
        // first tick shows warm-up, the second grooving, the third stops the timer.
        if (_index == 0)
            Status = Shared.RandomText_WarmUp;
        else if (_index == 1)
            Status = Shared.RandomText_Grooving;
        else
        {
            _timer.Stop();
        }

        _index++;
    }
}

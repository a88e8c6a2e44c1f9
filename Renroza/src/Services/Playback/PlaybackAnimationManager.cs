/*
 * Turns the playback engine's coarse position reports into a smooth per-frame cursor for the UI.
 * Engine events record the start position and then start a 16 ms UI timer and a stopwatch. Each
 * tick samples the engine position together with the stopwatch time, and GetCurrentProgression
 * extrapolates from that sample by the milliseconds elapsed since it was taken. Engine callbacks
 * are posted to the UI thread before the manager's own events are raised.
 */
using Avalonia.Threading;
using Renroza.ViewModels;
using System.Diagnostics;

namespace Renroza.Services.Playback;

public class PlaybackAnimationProgression {
    public double PositionSeconds;
    public int BarIndex;
    public int SubdivisionIndex;
}

public class PlaybackAnimationManager : IPlaybackAnimationManager {
    private readonly IPlaybackEngine _playbackEngine;
    private readonly Stopwatch _watch = new();
    /// <summary>
    /// Stopwatch time of the last engine sample; double.MaxValue means no sample has been taken
    /// yet, so extrapolation adds nothing.
    /// </summary>
    private double _measuredAtMs = 0;
    private double _positionSeconds = 0;
    private DispatcherTimer _timer;
    /// <summary>
    /// Last value returned by GetCurrentProgression, so the estimate never moves backward when a
    /// new engine sample is lower than the previous extrapolation.
    /// </summary>
    private double _lastPositionSeconds = 0;
    
    public event Action? AnimationStarting;
    public event Action? AnimationStopped;
    public event Action? RequestAnimationUpdate;
    public event Action<NotePlayedArgs>? NotePlayed;

    public PlaybackAnimationManager(IPlaybackEngine playbackEngine) {
        _playbackEngine = playbackEngine;

        _playbackEngine.PlaybackStarting += OnPlaybackStarting;
        _playbackEngine.PlaybackStarted += OnPlaybackStarted;
        _playbackEngine.PlaybackStopped += OnPlaybackStopped;
        _playbackEngine.NotePlayed += OnNotePlayed;

        _timer = new DispatcherTimer(DispatcherPriority.Normal);
        _timer.Interval = TimeSpan.FromMilliseconds(16);
        _timer.Tick += _timer_Tick;
    }

    public PlaybackAnimationProgression? GetCurrentProgression() {
        if (!_playbackEngine.IsPlaying())
            return null;
        
        // Milliseconds since the last sample; e.g. a 3.2 s sample taken at 500 ms and read at 508
        // ms gives 8 ms and an estimate of 3.208 s.
        double completionRatio = _watch.IsRunning ? Math.Max(0, _watch.ElapsedMilliseconds - _measuredAtMs) : 0;
        // Estimated position with a ms resolution - much more precision than waiting for engine's update event,
        // hence smoother animations.
        double estimatedPosition = Math.Max(_lastPositionSeconds, _positionSeconds + completionRatio / 1000);

        Vector3 point = _playbackEngine.PositionSecondsToVector(estimatedPosition);
        _lastPositionSeconds = estimatedPosition;
        return new PlaybackAnimationProgression {
            PositionSeconds = estimatedPosition,
            BarIndex = point.BarIndex,
            SubdivisionIndex = point.SubdivisionIndex,
        };
    }
    private void OnPlaybackStarting(double positionSeconds) {
        _measuredAtMs = double.MaxValue;
        _positionSeconds = positionSeconds;
        _lastPositionSeconds = positionSeconds;

        // Realign UI thread
        Dispatcher.UIThread.Post(() => {
            AnimationStarting?.Invoke();
        }, DispatcherPriority.MaxValue);
    }
    private void OnPlaybackStarted() {
        Dispatcher.UIThread.Post(() => {
            // These start only once the engine reports that audio has passed its leading silence,
            // so the cursor stays still during a countdown.
            _timer.Start();
            _watch.Start();
        }, DispatcherPriority.MaxValue);
    }

    private void OnPlaybackStopped() {
        _timer.Stop();
        _watch.Stop();
        Dispatcher.UIThread.Post(() => {
            AnimationStopped?.Invoke();
        }, DispatcherPriority.MaxValue);
    }

    /// <summary>
    /// Runs on the UI thread; once the engine reports it is not playing, the tick stops the timer
    /// and raises AnimationStopped itself instead of requesting another frame.
    /// </summary>
    private void _timer_Tick(object? sender, EventArgs e) {
        if (!_playbackEngine.IsPlaying()) {
            _timer?.Stop();
            _watch.Stop();
            AnimationStopped?.Invoke();
            return;
        }
        _measuredAtMs = _watch.ElapsedMilliseconds;
        _positionSeconds = _playbackEngine.GetPlaybackCurrentPosition();
        RequestAnimationUpdate?.Invoke();            
    }

    private void OnNotePlayed(NotePlayedArgs args) {
        Dispatcher.UIThread.Post(() => {
            NotePlayed?.Invoke(args);
        }, DispatcherPriority.MaxValue);
    }
}

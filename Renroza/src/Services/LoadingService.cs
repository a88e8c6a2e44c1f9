/*
 * Counts active loading operations. Each Load increments the count and returns a scope whose first
 * Dispose decrements it. Loading is true while the count is above zero, and both changes raise
 * PropertyChanged.
 */
using Renroza.ViewModels;
using System;
using System.Threading;

namespace Renroza.Services;

public class LoadingService : BaseViewModel, ILoadingService
{
    private readonly object _lock = new object();
    private int _count;
    public bool Loading => _count > 0;

    public IDisposable Load()
    {
        Interlocked.Increment(ref _count);
        OnPropertyChanged(nameof(Loading));

        return new LoadingScope(StopLoading);
    }

    private void StopLoading()
    {
        lock (_lock)
        {
            // Clamps the count at zero so an extra decrement cannot make Loading stay false after
            // the next Load.
            _count = Math.Max(0, _count - 1);
        }
        OnPropertyChanged(nameof(Loading));
    }

    private sealed class LoadingScope : IDisposable
    {
        private readonly Action _onDispose;
        private int _disposed;

        public LoadingScope(Action onDispose)
        {
            _onDispose = onDispose;
        }

        public void Dispose()
        {
            // Exchange lets only the first Dispose run the callback. Callers that dispose
            // explicitly and then again through using var therefore decrement once.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _onDispose();
            }
        }
    }
}

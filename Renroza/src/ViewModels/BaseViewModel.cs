using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using ReactiveUI;

namespace Renroza.ViewModels;

/// <summary>
/// Base of the view models: property change notification (ReactiveUI, so WhenAnyValue works on
/// every view model) with the setter spellings the view models use, and per-property change
/// handlers that can be throttled or skipped once.
/// </summary>
public class BaseViewModel : ReactiveObject
{
    private Dictionary<string, List<ValueChangedHandler>>? _valueChangedHandlers;
    private HashSet<string>? _skipNextValueChanged;

    public void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        this.RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// Stores the value and raises PropertyChanged when it differs from the current one.
    /// </summary>
    public bool SetProp<T>(ref T field, T value, IEqualityComparer<T>? comparer = null, [CallerMemberName] string? propertyName = null)
    {
        if ((comparer ?? EqualityComparer<T>.Default).Equals(field, value))
        {
            // An assignment that changes nothing consumes a pending skip, so it does not swallow
            // the next real change.
            _skipNextValueChanged?.Remove(propertyName!);
            return false;
        }

        this.RaisePropertyChanging(propertyName);
        field = value;
        this.RaisePropertyChanged(propertyName);
        return true;
    }

    public bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        => SetProp(ref field, value, null, propertyName);

    public bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        => SetProp(ref field, value, null, propertyName);

    public bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        => SetProp(ref field, value, null, propertyName);

    public bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        => SetProp(ref field, value, null, propertyName);

    /// <summary>
    /// Calls <paramref name="handler"/> after each change of the property. With a throttle, the
    /// handler runs once the value has stayed unchanged for that many milliseconds (on the main
    /// thread scheduler).
    /// </summary>
    public void AddValueChangedHandler(string propertyName, Action handler, int throttleMilliseconds = 0)
    {
        if (_valueChangedHandlers == null)
        {
            _valueChangedHandlers = new Dictionary<string, List<ValueChangedHandler>>();
            PropertyChanged += OnValueChanged;
        }

        if (!_valueChangedHandlers.TryGetValue(propertyName, out var handlers))
        {
            handlers = new List<ValueChangedHandler>();
            _valueChangedHandlers[propertyName] = handlers;
        }
        handlers.Add(new ValueChangedHandler(handler, throttleMilliseconds));
    }

    /// <summary>
    /// The next change of the property does not call its value-changed handlers.
    /// </summary>
    public void SkipNextValueChanged(string propertyName)
    {
        _skipNextValueChanged ??= new HashSet<string>();
        _skipNextValueChanged.Add(propertyName);
    }

    private void OnValueChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == null)
            return;

        if (_skipNextValueChanged != null && _skipNextValueChanged.Remove(e.PropertyName))
            return;

        if (_valueChangedHandlers!.TryGetValue(e.PropertyName, out var handlers))
        {
            foreach (var handler in handlers.ToArray())
                handler.Invoke();
        }
    }

    private sealed class ValueChangedHandler
    {
        private readonly Action _handler;
        private readonly int _throttleMilliseconds;
        private IDisposable? _pending;

        public ValueChangedHandler(Action handler, int throttleMilliseconds)
        {
            _handler = handler;
            _throttleMilliseconds = throttleMilliseconds;
        }

        public void Invoke()
        {
            if (_throttleMilliseconds <= 0)
            {
                _handler();
                return;
            }

            // Each change restarts the delay; only the last change of a burst runs the handler.
            _pending?.Dispose();
            _pending = RxApp.MainThreadScheduler.Schedule(TimeSpan.FromMilliseconds(_throttleMilliseconds), _handler);
        }
    }
}

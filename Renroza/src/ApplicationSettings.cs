/*
 * Holds one Settings object behind a lock; it is read from JSON at start and the whole object is
 * written back on each save. Set resolves its lambda to a property by reflection, assigns under
 * the lock, saves at once or after a delay, and then raises the typed event that matches the
 * property, but only when the value really changed. Until LoadSettingsAsync has run, Get returns
 * the defaults.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza;

/// <summary>
/// The application settings: read with Get(s => s.X), changed with Set(s => s.X, value), which
/// saves the settings file (Paths.SettingsFile) and raises the change event of the settings that
/// views follow. A change with flush false is written a little later, and at the latest when the
/// app closes (AppShutdownManager).
/// </summary>
public class ApplicationSettings
{
    /// <summary>
    /// Each deferred Set starts its own timer, so two such changes within a second give two writes,
    /// each holding the whole current settings.
    /// </summary>
    private static readonly TimeSpan DeferredSaveDelay = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Guards _settings and its contents, including the file write in Save, so a snapshot cannot
    /// change while it is being serialized.
    /// </summary>
    private readonly object _lock = new();
    private Settings _settings = new();

    public event Action<bool>? NotationConventionChanged;
    public event Action<HandpanNumberingConvention>? NumberingConventionChanged;
    public event Action<NoteNameConvention>? NoteNameConventionChanged;
    public event Action? TablatureFontScaleChanged;
    /// <summary>Note names, octave subscripts or note colour changed.</summary>
    public event Action? TablatureDesignPropertyChanged;
    public event Action<int>? MetronomeVolumeChanged;
    public event Action<string>? MetronomeTickSoundChanged;

    /// <summary>
    /// Reads the settings file; a missing or unreadable file leaves the defaults.
    /// </summary>
    public async Task LoadSettingsAsync()
    {
        try
        {
            if (!File.Exists(Paths.SettingsFile))
                return;

            await using var stream = File.OpenRead(Paths.SettingsFile);
            // A file that holds JSON null deserializes to null and leaves the defaults.
            var settings = await JsonSerializer.DeserializeAsync(stream, JsonContext.Default.Settings);
            if (settings != null)
            {
                lock (_lock)
                    _settings = settings;
            }
        }
        catch (Exception e)
        {
            // An unreadable file is reported and the defaults stay; the next Save rewrites the
            // file from them.
            e.Report();
        }
    }

    public T Get<T>(Func<Settings, T> getter)
    {
        lock (_lock)
            return getter(_settings);
    }

    public void Set<T>(Expression<Func<Settings, T>> property, T value, bool flush = true)
    {
        // A cast around the property, as in s => (object)s.MetronomeVolume, shows up as a Convert
        // node and is unwrapped so that the property is still found.
        var body = property.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : property.Body;
        // Only a property access is accepted; a method call or a constant throws before anything
        // changes.
        if (body is not MemberExpression { Member: PropertyInfo propertyInfo })
            throw new ArgumentException("The expression must name a settings property.", nameof(property));

        bool changed;
        lock (_lock)
        {
            // Equals compares boxed values and strings by value, so setting the current value
            // again still saves but raises no event.
            changed = !Equals(propertyInfo.GetValue(_settings), value);
            propertyInfo.SetValue(_settings, value);
        }

        if (flush)
            Save();
        else
            ScheduleSave();

        // Events are raised outside the lock, on the thread that called Set.
        if (changed)
            RaiseChanged(propertyInfo.Name, value);
    }

    public bool? GetChordChartFilter(EChordCategory category)
    {
        // Null means no choice is stored for the category, so the caller falls back to its own
        // default.
        lock (_lock)
            return _settings.ChordChartFilters.TryGetValue(category, out bool isVisible) ? isVisible : null;
    }

    public void SetChordChartFilter(EChordCategory category, bool isVisible)
    {
        lock (_lock)
            _settings.ChordChartFilters[category] = isVisible;
        // Filter changes always save at once; they have no deferred path.
        Save();
    }

    /// <summary>
    /// Writes the settings file; a failure is reported and the settings stay in memory.
    /// </summary>
    public void Save()
    {
        try
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Paths.AppDataFolder);
                var json = JsonSerializer.SerializeToUtf8Bytes(_settings, JsonContext.Default.Settings);
                File.WriteAllBytes(Paths.SettingsFile, json);
            }
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

    private void ScheduleSave()
    {
        // Save runs on a thread pool thread after the delay, which is why it takes the lock; it
        // reports its own failures, so the task is not awaited.
        _ = Task.Delay(DeferredSaveDelay).ContinueWith(_ => Save());
    }

    private void RaiseChanged(string propertyName, object? value)
    {
        // A property that is not listed here raises nothing. Each cast matches the type of its
        // property, since the value is the one that was just stored.
        switch (propertyName)
        {
            case nameof(Settings.UseNotepanNotationConvention):
                NotationConventionChanged?.Invoke((bool)value!);
                break;
            case nameof(Settings.NumberingConvention):
                NumberingConventionChanged?.Invoke((HandpanNumberingConvention)value!);
                break;
            case nameof(Settings.NoteNameConvention):
                NoteNameConventionChanged?.Invoke((NoteNameConvention)value!);
                break;
            case nameof(Settings.TablatureFontScale):
                TablatureFontScaleChanged?.Invoke();
                break;
            case nameof(Settings.ShowNoteNames):
            case nameof(Settings.UseSubscriptForOctave):
            case nameof(Settings.TablatureNoteColor):
                TablatureDesignPropertyChanged?.Invoke();
                break;
            case nameof(Settings.MetronomeVolume):
                MetronomeVolumeChanged?.Invoke((int)value!);
                break;
            case nameof(Settings.MetronomeTickSound):
                MetronomeTickSoundChanged?.Invoke((string)value!);
                break;
        }
    }
}

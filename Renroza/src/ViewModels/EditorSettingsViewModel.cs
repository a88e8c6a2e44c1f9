/*
 * Holds the editor's display and playback settings as bindable properties, loads them from
 * ApplicationSettings in the two-argument constructor and writes user changes back. Each Init
 * method assigns the stored values first and registers its value-changed handlers afterwards, so
 * loading does not save again. TablatureFontScale is the exception: it saves straight from its
 * setter. The notation and numbering conventions also listen for change events from the settings
 * store, so a change made elsewhere is mirrored here. The parameterless constructor leaves both
 * services null and registers no handlers, so changes then stay in memory only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.Localization;
using Renroza.Services.Audio;

namespace Renroza.ViewModels;

public class EditorSettingsViewModel : BaseViewModel
{
    /// <summary>
    /// InitNumberingConvention and the settings event pick the entry whose Convention equals the
    /// stored value.
    /// </summary>
    public List<NumberingConventionItem> NumberingConventions { get; } =
        NumberingConventionItem.GetItems();

    /// <summary>
    /// There are two entries, one for each value of UseNotepanNotation, so the First lookups on a
    /// stored bool always find a match.
    /// </summary>
    public List<NotationConvention> NotationConventions { get; } =
        new()
        {
            new NotationConvention(false, Editor.Display_Notation_TForDingShoulder),
            new NotationConvention(true, Editor.Display_Notation_TForTak),
        };

    /// <summary>
    /// These strings are both the stored MetronomeTickSound value and the input to
    /// SoundSamples.GetMetronomeSampleName.
    /// </summary>
    public List<string> MetronomeTickSounds { get; } =
        new()
        {
            "Classic",
            "Classic 2",
            "Clap",
            "Snare",
            "Hihat",
            "Bass drum",
        };

    /// <summary>
    /// Beat counts 4 to 12. Index 0 (4 beats) is the fallback when a stored count has no entry.
    /// </summary>
    public List<CountdownDuration> CountdownDurations { get; } =
        new()
        {
            new(4),
            new(5),
            new(6),
            new(7),
            new(8),
            new(9),
            new(10),
            new(11),
            new(12),
        };

    /// <summary>
    /// These are the bounds the TablatureFontScale setter clamps to.
    /// </summary>
    public const double MinTablatureFontScale = 0.8;
    public const double MaxTablatureFontScale = 1.5;

    private double _tablatureFontScale;

    public double TablatureFontScale
    {
        get => _tablatureFontScale;
        set
        {
            // The check compares the unclamped value. For example, setting 2.0 when the scale is
            // 1.0 stores 1.5, notifies and saves 1.5.
            if (value != _tablatureFontScale)
            {
                _tablatureFontScale = Math.Clamp(value, MinTablatureFontScale, MaxTablatureFontScale);
                OnPropertyChanged();
                // Saved directly rather than through a value-changed handler, so a clamped value
                // read during loading is written back too. Without settings the save is skipped.
                _appSettings?.Set(s => s.TablatureFontScale, _tablatureFontScale);
            }
        }
    }

    /// <summary>
    /// The three colour flags act as radio options. InitTablatureNoteColor sets at most one of them
    /// from the store, and TablatureNoteColor derives the enum from them.
    /// </summary>
    private bool _color_default;
    public bool Color_Default
    {
        get => _color_default;
        set
        {
            if (_color_default == value)
                return;
            _color_default = value;
            OnPropertyChanged();
        }
    }

    private bool _color_black;
    public bool Color_Black
    {
        get => _color_black;
        set
        {
            if (_color_black == value)
                return;
            _color_black = value;
            OnPropertyChanged();
        }
    }

    private bool _color_custom;
    public bool Color_Custom
    {
        get => _color_custom;
        set
        {
            if (_color_custom == value)
                return;
            _color_custom = value;
            OnPropertyChanged();
        }
    }

    private bool _showNoteNames;
    public bool ShowNoteNames
    {
        get => _showNoteNames;
        set
        {
            if (_showNoteNames == value)
                return;
            _showNoteNames = value;
            OnPropertyChanged();
        }
    }

    private bool _useSubscriptForOctave;
    public bool UseSubscriptForOctave
    {
        get => _useSubscriptForOctave;
        set
        {
            if (_useSubscriptForOctave == value)
                return;
            _useSubscriptForOctave = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Compared with Equals, so the item type's equality decides whether a reassignment raises
    /// PropertyChanged.
    /// </summary>
    private NumberingConventionItem _selectedNumberingConvention;
    public NumberingConventionItem SelectedNumberingConvention
    {
        get => _selectedNumberingConvention;
        set
        {
            if (Equals(_selectedNumberingConvention, value))
                return;
            _selectedNumberingConvention = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The == here is reference equality for this class, so only picking a different instance
    /// raises a change.
    /// </summary>
    private NotationConvention _selectedNotationConvention;
    public NotationConvention SelectedNotationConvention
    {
        get => _selectedNotationConvention;
        set
        {
            if (_selectedNotationConvention == value)
                return;
            _selectedNotationConvention = value;
            OnPropertyChanged();
        }
    }

    private string _metronomeTickSound;
    public string MetronomeTickSound
    {
        get => _metronomeTickSound;
        set
        {
            if (string.Equals(_metronomeTickSound, value))
                return;
            _metronomeTickSound = value;
            OnPropertyChanged();
        }
    }

    private int _metronomeVolume;
    public int MetronomeVolume
    {
        get => _metronomeVolume;
        set
        {
            if (_metronomeVolume == value)
                return;
            _metronomeVolume = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Holds an entry of CountdownDurations. Its Integer is the value saved to the settings.
    /// </summary>
    private CountdownDuration _countdownDuration;
    public CountdownDuration CountdownDuration
    {
        get => _countdownDuration;
        set
        {
            if (Equals(_countdownDuration, value))
                return;
            _countdownDuration = value;
            OnPropertyChanged();
        }
    }

    private bool _countdownOnEachLoop;
    public bool CountdownOnEachLoop
    {
        get => _countdownOnEachLoop;
        set
        {
            if (_countdownOnEachLoop == value)
                return;
            _countdownOnEachLoop = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The note colour chosen by the three flags.
    /// </summary>
    public NoteColorSetting TablatureNoteColor =>
        Color_Black ? NoteColorSetting.Black : Color_Custom ? NoteColorSetting.Custom : NoteColorSetting.Default;

    /// <summary>
    /// Falls back to false while no convention is selected.
    /// </summary>
    public bool UseNotepanNotation => SelectedNotationConvention?.UseNotepanNotation ?? false;

    /// <summary>
    /// No null check, so SelectedNumberingConvention must be set first, as the two-argument
    /// constructor and the design subclass do.
    /// </summary>
    public HandpanNumberingConvention NumberingConvention => SelectedNumberingConvention.Convention;

    /// <summary>
    /// Set on the account page, read here for the note names the editor draws.
    /// </summary>
    public NoteNameConvention NoteNameConvention => _appSettings?.Get(s => s.NoteNameConvention) ?? NoteNameConvention.Alphabetical;

    /// <summary>
    /// Both services are null when the parameterless constructor is used.
    /// </summary>
    private readonly IAudioEngine _audioEngine;
    private readonly ApplicationSettings _appSettings;

    /// <summary>
    /// DesignEditorSettingsViewModel builds on this constructor.
    /// </summary>
    public EditorSettingsViewModel() { }

    public EditorSettingsViewModel(ApplicationSettings appSettings, IAudioEngine audioEngine)
    {
        _audioEngine = audioEngine;
        _appSettings = appSettings;

        // Each Init method dereferences _appSettings, so appSettings must not be null. Each one
        // touches only its own properties, so their order does not matter.
        InitPlaybackSettings();
        InitNumberingConvention();
        InitNotationConvention();
        InitTablatureNoteColor();
        InitDisplaySettings();
    }

    private void InitDisplaySettings()
    {
        // Going through the setter clamps the stored scale. For example, a stored 2.0 becomes 1.5
        // and is saved back as 1.5.
        TablatureFontScale = _appSettings.Get(s => s.TablatureFontScale);
        ShowNoteNames = _appSettings.Get(s => s.ShowNoteNames);
        UseSubscriptForOctave = _appSettings.Get(s => s.UseSubscriptForOctave);

        // Registered after the initial assignments, so loading does not trigger a save.
        AddValueChangedHandler(
            nameof(ShowNoteNames),
            () => _appSettings.Set(s => s.ShowNoteNames, ShowNoteNames)
        );

        AddValueChangedHandler(
            nameof(UseSubscriptForOctave),
            () => _appSettings.Set(s => s.UseSubscriptForOctave, UseSubscriptForOctave)
        );
    }

    private void InitPlaybackSettings()
    {
        // Assigned before any handler exists, so the tick sound is neither saved nor previewed
        // while loading.
        MetronomeTickSound = _appSettings.Get(s => s.MetronomeTickSound);
        MetronomeVolume = _appSettings.Get(s => s.MetronomeVolume);
        CountdownOnEachLoop = _appSettings.Get(s => s.CountdownOnEachLoop);

        var countdownDuration = _appSettings.Get(s => s.CountdownDuration);
        // Uses the FirstOrDefault overload with an explicit default. A stored 7 selects the 7-beat
        // entry, while a stored 20 matches nothing and falls back to the 4-beat entry.
        CountdownDuration = CountdownDurations.FirstOrDefault(
            d => d.Integer == countdownDuration,
            CountdownDurations[0]
        );

        AddValueChangedHandler(
            nameof(CountdownDuration),
            () => _appSettings.Set(s => s.CountdownDuration, CountdownDuration.Integer)
        );

        AddValueChangedHandler(
            nameof(CountdownOnEachLoop),
            () => _appSettings.Set(s => s.CountdownOnEachLoop, CountdownOnEachLoop)
        );

        AddValueChangedHandler(
            nameof(MetronomeVolume),
            () => _appSettings.Set(s => s.MetronomeVolume, MetronomeVolume)
        );

        // Besides saving, this plays the chosen tick through the audio engine as a preview on each
        // change.
        AddValueChangedHandler(
            nameof(MetronomeTickSound),
            () =>
            {
                _appSettings.Set(s => s.MetronomeTickSound, MetronomeTickSound);
                var sample = SoundSamples.GetMetronomeSampleName(MetronomeTickSound);
                _audioEngine.Play(sample);
            }
        );
    }

    private void InitTablatureNoteColor()
    {
        // All three flags are cleared first, so only the stored one ends up true. An unlisted
        // stored value leaves all three false, which TablatureNoteColor reads as Default.
        Color_Default = false;
        Color_Black = false;
        Color_Custom = false;
        var color = _appSettings.Get(s => s.TablatureNoteColor);
        switch (color)
        {
            case NoteColorSetting.Default:
                Color_Default = true;
                break;
            case NoteColorSetting.Black:
                Color_Black = true;
                break;
            case NoteColorSetting.Custom:
                Color_Custom = true;
                break;
        }

        // Each handler saves only when its flag turns true. A flag switching off raises its own
        // change but writes nothing.
        AddValueChangedHandler(
            nameof(Color_Black),
            () =>
            {
                if (Color_Black)
                    _appSettings.Set(s => s.TablatureNoteColor, NoteColorSetting.Black);
            }
        );

        AddValueChangedHandler(
            nameof(Color_Default),
            () =>
            {
                if (Color_Default)
                    _appSettings.Set(s => s.TablatureNoteColor, NoteColorSetting.Default);
            }
        );

        AddValueChangedHandler(
            nameof(Color_Custom),
            () =>
            {
                if (Color_Custom)
                    _appSettings.Set(s => s.TablatureNoteColor, NoteColorSetting.Custom);
            }
        );
    }

    private void InitNotationConvention()
    {
        var useNotepanNotation = _appSettings.Get(s => s.UseNotepanNotationConvention);

        // Maps the stored bool to the matching one of the two entries.
        SelectedNotationConvention = NotationConventions.First(i =>
            i.UseNotepanNotation == useNotepanNotation
        );

        AddValueChangedHandler(
            nameof(SelectedNotationConvention),
            () =>
            {
                // The event handler is detached around Set so that a NotationConventionChanged
                // raised by this write does not come back into this instance. It is reattached
                // right after.
                _appSettings.NotationConventionChanged -= _appSettings_NotationConventionChanged;
                _appSettings.Set(
                    s => s.UseNotepanNotationConvention,
                    SelectedNotationConvention.UseNotepanNotation
                );
                _appSettings.NotationConventionChanged += _appSettings_NotationConventionChanged;
            }
        );

        // Keeps this instance in step when the convention is changed through the settings store by
        // other code.
        _appSettings.NotationConventionChanged += _appSettings_NotationConventionChanged;
    }

    private void _appSettings_NotationConventionChanged(bool value)
    {
        // Only reacts when the value differs from the current selection, so a repeat of the same
        // value changes nothing.
        if (SelectedNotationConvention.UseNotepanNotation != value)
        {
            // Called before the assignment so the save handler for SelectedNotationConvention
            // skips this update, which came from the store.
            SkipNextValueChanged(nameof(SelectedNotationConvention));
            SelectedNotationConvention = NotationConventions.First(i =>
                i.UseNotepanNotation == value
            );
        }
    }

    private void InitNumberingConvention()
    {
        var numberingConvention = _appSettings.Get(s => s.NumberingConvention);

        // First throws if GetItems has no item with the stored convention.
        SelectedNumberingConvention = NumberingConventions.First(i =>
            i.Convention == numberingConvention
        );

        AddValueChangedHandler(
            nameof(SelectedNumberingConvention),
            () =>
            {
                // The same detach, write and reattach pattern as the notation convention handler.
                _appSettings.NumberingConventionChanged -= _appSettings_NumberingConventionChanged;
                _appSettings.Set(
                    s => s.NumberingConvention,
                    SelectedNumberingConvention.Convention
                );
                _appSettings.NumberingConventionChanged += _appSettings_NumberingConventionChanged;
            }
        );

        _appSettings.NumberingConventionChanged += _appSettings_NumberingConventionChanged;
    }

    private void _appSettings_NumberingConventionChanged(HandpanNumberingConvention value)
    {
        // Mirrors the notation handler: it skips the save handler and selects the matching item
        // only when the value differs.
        if (value != SelectedNumberingConvention.Convention)
        {
            SkipNextValueChanged(nameof(SelectedNumberingConvention));
            SelectedNumberingConvention = NumberingConventions.First(i => i.Convention == value);
        }
    }
}

public class CountdownDuration : StringInt
{
    /// <summary>
    /// The count fills the placeholder of the localized beat format to make the label, and is also
    /// passed on as the integer value.
    /// </summary>
    public CountdownDuration(int duration)
        : base(string.Format(Editor.Settings_Countdown_Duration_Beats, duration), duration) { }
}

/// <summary>
/// How notes are coloured in the tablature: by hand, all black, or custom. Stored in the settings.
/// </summary>
public enum NoteColorSetting : byte { Default, Black, Custom }

/// <summary>
/// One of the two ways to write the percussive sounds (T for the ding shoulder or for the tak),
/// with the text the display settings show for it.
/// </summary>
public class NotationConvention
{
    /// <summary>
    /// Matched against the stored UseNotepanNotationConvention setting when an entry is chosen.
    /// </summary>
    public bool UseNotepanNotation { get; }
    public string DisplayName { get; }

    public NotationConvention(bool useNotepanNotation, string displayName)
    {
        UseNotepanNotation = useNotepanNotation;
        DisplayName = displayName;
    }

    /// <summary>
    /// Returns the display name, so controls that show the item as text show its label.
    /// </summary>
    public override string ToString() => DisplayName;
}

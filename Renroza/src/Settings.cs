using System.Collections.Generic;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza;

/// <summary>
/// The user's application settings as stored in the settings file; read and written through
/// ApplicationSettings.
/// </summary>
public class Settings
{
    /// <summary>Culture name ("en", "fr"); null until chosen, then the system language is taken.</summary>
    public string? Language { get; set; }

    public bool SendAutomaticErrorReport { get; set; } = true;

    // Editor display
    public bool UseNotepanNotationConvention { get; set; } = true;
    public HandpanNumberingConvention NumberingConvention { get; set; }
    public NoteNameConvention NoteNameConvention { get; set; }
    public double TablatureFontScale { get; set; } = 1;
    public bool ShowNoteNames { get; set; }
    public bool UseSubscriptForOctave { get; set; } = true;
    public NoteColorSetting TablatureNoteColor { get; set; }
    public RenrozaColor DefaultFillColor { get; set; } = RenrozaColor.Blue;
    public Dictionary<EChordCategory, bool> ChordChartFilters { get; set; } = new();

    // Playback
    public string MetronomeTickSound { get; set; } = "Classic";
    public int MetronomeVolume { get; set; } = 80;
    public int CountdownDuration { get; set; } = 4;
    public bool CountdownOnEachLoop { get; set; }

    // Lists
    public FolderSortOption FolderSortOption { get; set; } = FolderSortOption.Name_AZ;
    public MyTabsSortOption PersonalFileSortOption { get; set; } = MyTabsSortOption.LastActivity;
    public MyTabsSortOption TrashSortOption { get; set; } = MyTabsSortOption.DeletedAt;
    public TablatureSortOption MyPublishedTabsSortOption { get; set; } = TablatureSortOption.Newest;
}

/*
 * Builds the release notes for the What's New view from fixed data. Each private builder returns
 * one ReleaseModel with its version, date and sections of localized item texts. Get gathers them,
 * sorts them newest first and flags the first as latest. Section titles come from the WhatsNew
 * resources and are reused across releases, so one title such as the tablature editor can appear
 * under several releases.
 */
using Renroza.Core.Localization;

namespace Renroza.Core;

public static class WhatsNewStatics
{
    /// <summary>
    /// To add a release, write a builder and list it here. Its position in the list does not
    /// matter, because the sort decides the order.
    /// </summary>
    public static WhatsNewModel Get()
    {
        var releases = new List<ReleaseModel>
        {
            Get200(),
            Get120(),
            Get111(),
            Get110(),
            Get100(),
        };
        
        // Sorting by Date, not by list position, decides which release counts as newest.
        releases = releases.OrderByDescending(r => r.Date).ToList();
        // The list always holds five entries here, so index zero exists. Only the newest release
        // gets IsLatest; the others keep false.
        releases[0].IsLatest = true;
        
        var model = new WhatsNewModel
        {
            Releases = releases
        };
        
        return model;
    }
    
    /// <summary>
    /// The largest release, with five sections: library, handpans, personal tabs, tablature editor
    /// and other changes. Each item is a WhatsNew resource string, and sections appear in the order
    /// listed.
    /// </summary>
    private static ReleaseModel Get200()
    {
        var release = new ReleaseModel
        {
            Version = "2.0.0",
            Date = new DateTime(2026, 6, 19),
            Sections = new()
            {
                new ReleaseSection()
                {
                    Title = WhatsNew.Section_Library,
                    Items = new()
                    {
                        WhatsNew._200_LibraryFree,
                        WhatsNew._200_LibrarySearch,
                        WhatsNew._200_LibraryDiscover,
                        WhatsNew._200_LibraryTranspose,
                        WhatsNew._200_LibraryLike,
                    }
                },
                new ReleaseSection()
                {
                    Title = WhatsNew.Section_Handpans,
                    Items = new()
                    {
                        WhatsNew._200_PersonalHandpans,
                        WhatsNew._200_HandpanSync,
                        WhatsNew._200_DragBottomNotes,
                        WhatsNew._200_FlatNotes,
                        WhatsNew._200_NumberingTemplate,
                        WhatsNew._200_Chords,
                        WhatsNew._200_SemitoneShift,
                        WhatsNew._200_DuplicateHandpans,
                    }
                },
                new ReleaseSection
                {
                    Title = WhatsNew.Section_PersonalTabs,
                    Items = new List<string>
                    {
                        WhatsNew._200_Folders,
                        WhatsNew._200_CloudStorage,
                        WhatsNew._200_Trash,
                        WhatsNew._200_PublishedTabsInterface,
                        WhatsNew._200_SortOptions,
                        WhatsNew._200_DuplicateTabs,
                    }
                },
                new ReleaseSection
                {
                    Title = WhatsNew.Section_TablatureEditor,
                    Items = new List<string>
                    {
                        WhatsNew._200_MultiTabs,
                        WhatsNew._200_AutoSave,
                        WhatsNew._200_TablatureZoom,
                        WhatsNew._200_PDFExport,
                        WhatsNew._200_ImprovedTransposition,
                        WhatsNew._200_ShowNoteNames,
                        WhatsNew._200_NoteBlackColor,
                        WhatsNew._200_FontSize,
                    }
                },
                new ReleaseSection()
                {
                    Title = WhatsNew.Section_OtherChanges,
                    Items = new()
                    {
                        WhatsNew._200_UIRevamp,
                        WhatsNew._200_AccountSettings,
                        WhatsNew._200_CrashReports,
                        WhatsNew._200_PerformanceImprovements,
                        WhatsNew._200_BugFix,
                    }
                },
            }
        };

        return release;
    }
    
    /// <summary>
    /// Two sections: a single general entry, followed by the tablature editor items.
    /// </summary>
    private static ReleaseModel Get120()
    {
        var release = new ReleaseModel
        {
            Version = "1.2.0",
            Date = new DateTime(2024, 6, 16),
            Sections = new()
            {
                new ReleaseSection
                {
                    Title = WhatsNew.Section_General,
                    Items = new List<string>
                    {
                        WhatsNew._120_Courses,
                    }
                },
                
                new ReleaseSection
                {
                    Title = WhatsNew.Section_TablatureEditor,
                    Items = new List<string>
                    {
                        WhatsNew._120_Sections,
                        WhatsNew._120_Annotations,
                        WhatsNew._120_LineBreak,
                        WhatsNew._120_FillColor,
                        WhatsNew._120_Collection,
                    }
                },
            }
        };

        return release;
    }

    /// <summary>
    /// One general section holding a single item.
    /// </summary>
    private static ReleaseModel Get111()
    {
        var release = new ReleaseModel
        {
            Version = "1.1.1",
            Date = new DateTime(2023, 12, 10),
            Sections = new()
            {
                new ReleaseSection
                {
                    Title = WhatsNew.Section_General,
                    Items = new List<string>
                    {
                        WhatsNew._111_French,
                    }
                },
            }
        };

        return release;
    }
    
    /// <summary>
    /// Two sections: tablature editor items, followed by playback items.
    /// </summary>
    private static ReleaseModel Get110()
    {
        var release = new ReleaseModel
        {
            Version = "1.1.0",
            Date = new DateTime(2023, 10, 13),
            Sections = new()
            {
                new ReleaseSection
                {
                    Title = WhatsNew.Section_TablatureEditor,
                    Items = new List<string>
                    {
                        WhatsNew._110_Transposition,
                        WhatsNew._110_Export,
                        WhatsNew._110_SwitchHands,
                        WhatsNew._110_FingerRoll,
                    }
                },

                new ReleaseSection
                {
                    Title = WhatsNew.Section_Playback,
                    Items = new List<string>
                    {
                        WhatsNew._110_Loop,
                        WhatsNew._110_Metronome,
                        WhatsNew._110_Countdown,
                    }
                },
            }
        };

        return release;
    }

    /// <summary>
    /// The initial release has no sections, so Sections stays the empty list from ReleaseModel's
    /// initializer, and IsInitialRelease is its only flag.
    /// </summary>
    private static ReleaseModel Get100()
    {
        var release = new ReleaseModel
        {
            Version = "1.0.0",
            Date = new DateTime(2023, 6, 16),
            IsInitialRelease = true,
        };

        return release;
    }
}

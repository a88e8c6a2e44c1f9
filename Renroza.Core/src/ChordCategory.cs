/*
 * Two byte-backed chord enums. Each EChordCategory member is tied to a display name through a
 * LocalizedName attribute that points at a label in the Music resources. EChordType carries no
 * such names.
 */
using Renroza.Core.Localization;


namespace Renroza.Core
{
    public enum EChordCategory : byte
    {
        /// <summary>
        /// nameof ties the label to the resource property when the code compiles, so renaming that
        /// property without changing it here breaks the build.
        /// </summary>
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Major), ResourceType = typeof(Music))]
        Major,
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Minor), ResourceType = typeof(Music))]
        Minor,
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Third), ResourceType = typeof(Music))]
        Third,
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Fifth), ResourceType = typeof(Music))]
        Fifth,
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Seventh), ResourceType = typeof(Music))]
        Seventh,
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Suspended2), ResourceType = typeof(Music))]
        Suspended2,
        [LocalizedName(ResourceLabel = nameof(Music.Chord_Suspended4), ResourceType = typeof(Music))]
        Suspended4,
    };

    /// <summary>
    /// Declaration order sets the byte values, Major 0 through Suspended4 9, so reordering changes
    /// each member's number.
    /// </summary>
    public enum EChordType : byte
    {
        Major, Minor, SeventhDominant, SeventhMinor, SeventhMajor, Fifth, MajorThird, MinorThird, Suspended2, Suspended4
    }
}

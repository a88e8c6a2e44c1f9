/*
 * Filter kinds numbered by position, from Playlist at 0 to Tuning at 9, so new kinds belong at the
 * end.
 */
using Renroza.Core.Localization;

namespace Renroza.Core
{
    // Do Not Reorder
    public enum FilterType
    {
        Playlist,
        Difficulty,
        Scale,
        Category,
        Artist,
        Author,
        Free,
        AuthorType,
        Other,
        Tuning
    }
}

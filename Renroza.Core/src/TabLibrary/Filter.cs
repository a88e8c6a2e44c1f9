using Renroza.Core.Localization;

namespace Renroza.Core
{
    public enum FilterMode
    {
        None
    }

    /// <summary>
    /// One search criterion of the library (an artist, an author, a scale family, a tag, a
    /// difficulty...), with the number of tablatures it matches.
    /// </summary>
    public class Filter
    {
        public const string FreeValue = "free";
        public const string HiddenGemsValue = "hidden-gems";
        public const string OfficialValue = "official";
        public const string CommunityValue = "community";

        public FilterType Type { get; set; }
        /// <summary>
        /// What the server matches on (an author id, a tag, a difficulty name...).
        /// </summary>
        public string Value { get; set; } = "";
        /// <summary>
        /// What the user sees.
        /// </summary>
        public string Display { get; set; } = "";
        public int TablatureCount { get; set; }
        public int Views { get; set; }
        public FilterMode Mode { get; set; }

        public Filter()
        {
        }

        public Filter(FilterType type, string value, string display, int tablatureCount = 0, int views = 0)
        {
            Type = type;
            Value = value;
            Display = display;
            TablatureCount = tablatureCount;
            Views = views;
        }

        public Filter(Difficulty difficulty, int tablatureCount)
            : this(FilterType.Difficulty, difficulty.ToString(), TabLibraryHelpers.GetDisplayName(difficulty, false), tablatureCount)
        {
        }

        public Filter(string display, int tablatureCount, int views)
        {
            Value = display;
            Display = display;
            TablatureCount = tablatureCount;
            Views = views;
        }

        public Filter(string display, int tablatureCount, FilterMode mode)
        {
            Value = display;
            Display = display;
            TablatureCount = tablatureCount;
            Mode = mode;
        }

        public static Filter FreeTabs(int count) => new(FilterType.Free, FreeValue, Library.Filter_FreeTabs, count);
        public static Filter HiddenGems(int count) => new(FilterType.Free, HiddenGemsValue, Library.Filter_HiddenGems, count);
        public static Filter OfficialTabs(int count) => new(FilterType.AuthorType, OfficialValue, Library.Filter_OfficialTabs, count);
        public static Filter CommunityTabs(int count) => new(FilterType.AuthorType, CommunityValue, Library.Filter_CommunityTabs, count);

        /// <summary>
        /// Two filters are the same when they match the same tablatures: same type and value,
        /// whatever their display text or counts.
        /// </summary>
        public bool IsSame(Filter? other)
        {
            return other != null && other.Type == Type && string.Equals(other.Value, Value, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsHiddenGem()
        {
            return Type == FilterType.Free && Value == HiddenGemsValue;
        }
    }

    public class FilterCategory
    {
        public string Name { get; set; } = "";
        public List<Filter> Filters { get; set; } = new();
        /// <summary>
        /// When true, the filters are shown sorted by their display text.
        /// </summary>
        public bool SortByName { get; set; }
    }

    public static class TabLibraryHelpers
    {
        public static Filter GetFilter(Difficulty difficulty, int tablatureCount)
        {
            return new Filter(difficulty, tablatureCount);
        }

        public static string GetDisplayName(Difficulty difficulty, bool toLower)
        {
            var name = difficulty switch
            {
                Difficulty.Easy => Library.Difficulty_Easy,
                Difficulty.Intermediate => Library.Difficulty_Intermediate,
                Difficulty.Hard => Library.Difficulty_Hard,
                Difficulty.Expert => Library.Difficulty_Expert,
                _ => Library.Difficulty_AllLevel
            };
            return toLower ? name.ToLowerInvariant() : name;
        }
    }
}

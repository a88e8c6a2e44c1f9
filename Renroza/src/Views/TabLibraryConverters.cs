using Avalonia.Data.Converters;
using Renroza.Core;

namespace Renroza.Views;

public static class TabLibraryConverters
{
    /// <summary>
    /// An empty or whitespace Like value means the tab is not liked yet, so the menu offers Like;
    /// any other value offers Unlike.
    /// </summary>
    public static readonly FuncValueConverter<string?, string?> LikeToActionName =
        new(like => string.IsNullOrWhiteSpace(like)
            ? Renroza.Core.Localization.Library.TabOptions_Like
            : Renroza.Core.Localization.Library.TabOptions_Unlike);

    /// <summary>
    /// A tab shows how well it fits the chosen handpan only once a transposition was scored for it
    /// (TranspositionResult stays 0 until then).
    /// </summary>
    public static readonly FuncValueConverter<int, bool> ShowTranspositionResult = new(result => result > 0);

    /// <summary>A difficulty as the core names it (Library.Difficulty_*).</summary>
    public static readonly FuncValueConverter<Difficulty, string> DifficultyName = new(d => TabLibraryHelpers.GetDisplayName(d, false));
}

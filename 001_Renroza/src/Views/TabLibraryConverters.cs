using Avalonia.Data.Converters;

namespace Renroza.Views;

public static class TabLibraryConverters
{
    /// <summary>
    /// A tab shows how well it fits the chosen handpan only once a transposition was scored for it
    /// (TranspositionResult stays 0 until then).
    /// </summary>
    public static readonly FuncValueConverter<int, bool> ShowTranspositionResult = new(result => result > 0);
}

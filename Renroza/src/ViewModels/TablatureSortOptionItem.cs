/*
 * Lists the six tablature sort choices, each pairing a localized label from Common with the
 * TablatureSortOption it applies.
 */
using System.Collections.Generic;
using Renroza.Core;
using Renroza.Core.Localization;

namespace Renroza.ViewModels;

/// <summary>
/// Sort choice for tablature lists (library results, published tabs).
/// </summary>
public class TablatureSortOptionItem : BaseSortOptionItem
{
    /// <summary>
    /// The ordering that this choice stands for; its shown label goes in the inherited Name.
    /// </summary>
    public TablatureSortOption Option { get; set; }

    /// <summary>
    /// Builds a new list on each call, in display order: popularity, then date, then title.
    /// </summary>
    public static List<TablatureSortOptionItem> GetItems() =>
    [
        new() { Name = Common.SortOption_MostPopular, Option = TablatureSortOption.MostPopular },
        new() { Name = Common.SortOption_LeastPopular, Option = TablatureSortOption.LeastPopular },
        new() { Name = Common.SortOption_Newest, Option = TablatureSortOption.Newest },
        new() { Name = Common.SortOption_Oldest, Option = TablatureSortOption.Oldest },
        new() { Name = Common.SortOption_Name_AZ, Option = TablatureSortOption.TitleAZ },
        new() { Name = Common.SortOption_Name_ZA, Option = TablatureSortOption.TitleZA },
    ];
}

/*
 * Builds the feature lists for pricing: a free-versus-premium comparison and separate lists for
 * the trial, free and premium tiers, with texts from the Pricing resources. Full-library counts
 * are rounded down before they are formatted into the text, while the free tab count is used as
 * given.
 */
using Renroza.Core.Localization;

namespace Renroza.Core;

public class PremiumFeature
{
    public string Label { get; set; }
    
    /// <summary>
    /// If True, then FreeText is null, else FreeText contains a string.
    /// </summary>
    public bool IsFree { get; set; }
    
    /// <summary>
    /// This contains the string for the free/trial version 
    /// </summary>
    public string FreeText { get; set; }

    /// <summary>
    /// Get all features for the comparison
    /// </summary>
    public static List<PremiumFeature> GetFeaturesComparison(int tabsCount, int freeTabsCount)
    {
        // Rounds the count down for display: up to 10 stays exact, 11 to 100 drops to tens, and
        // above 100 drops to hundreds. For example, 7 stays 7, 47 becomes 40, 100 stays 100 and
        // 1234 becomes 1200.
        tabsCount = tabsCount <= 100
            ? tabsCount <= 10 ? tabsCount : (tabsCount / 10) * 10
            : (tabsCount / 100) * 100;

        var fullLibraryAccessText = string.Format(Pricing.Features_LibraryAccess, tabsCount);
        var limitedLibraryAccessText = string.Format(Pricing.Features_LibraryAccess_FreeTabs, freeTabsCount);

        // Entries marked IsFree have no FreeText. The library entry instead carries the
        // limited-access text in FreeText, and the remaining entries have neither.
        return new List<PremiumFeature>
        {
            new() { Label = Pricing.Features_Handpan, IsFree = true },
            new() { Label = fullLibraryAccessText, FreeText = limitedLibraryAccessText },
            new() { Label = Pricing.Features_Export, IsFree = true },
            new() { Label = Pricing.Features_CreateTabs },
            new() { Label = Pricing.Features_Transposition },
            new() { Label = Pricing.Features_OfflineUse },
        };
    }

    public static List<string> GetTrialFeatures(int tabsCount)
    {
        // Same rounding as the comparison list, so every tier shows the same full-library count.
        tabsCount = tabsCount <= 100
            ? tabsCount <= 10 ? tabsCount : (tabsCount / 10) * 10
            : (tabsCount / 100) * 100;

        var libraryAccessText = string.Format(Pricing.Features_Library_FullAccess, tabsCount);
        
        return new List<string>
        {
            libraryAccessText,
            Pricing.Features_CreateTabs,
            Pricing.Features_Transposition,
            Pricing.Features_Export,
            Pricing.Features_OfflineUse
        };
    }

    public static List<string> GetFreeFeatures(int freeTabsCount)
    {
        // freeTabsCount is formatted without rounding.
        var libraryAccessText = string.Format(Pricing.Features_Library_LimitedAccess, freeTabsCount);

        return new List<string>
        {
            Pricing.Features_Handpan,
            libraryAccessText,
            Pricing.Features_Export,
            Pricing.Features_Trial
        };
    }

    public static List<string> GetPremiumFeatures(int tabsCount)
    {
        // Same rounding again; any change to the rule has to be made in all three places.
        tabsCount = tabsCount <= 100
            ? tabsCount <= 10 ? tabsCount : (tabsCount / 10) * 10
            : (tabsCount / 100) * 100;

        var libraryAccessText = string.Format(Pricing.Features_Library_FullAccess, tabsCount);

        return new List<string>
        {
            Pricing.Features_Handpan,
            libraryAccessText,
            Pricing.Features_Export,
            Pricing.Features_CreateTabs,
            Pricing.Features_Transposition,
            Pricing.Features_OfflineUse
        };
    }
}

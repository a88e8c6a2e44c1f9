namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Pricing strings (Pricing.resx).
/// </summary>
public class Pricing
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Pricing", typeof(Pricing).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string CTA_Buy => ResourceManager.GetString("CTA_Buy", Culture)!;
    public static string CTA_Subscribe => ResourceManager.GetString("CTA_Subscribe", Culture)!;
    public static string ChangePlan => ResourceManager.GetString("ChangePlan", Culture)!;
    public static string CurrentPlan => ResourceManager.GetString("CurrentPlan", Culture)!;
    public static string Features_CreateTabs => ResourceManager.GetString("Features_CreateTabs", Culture)!;
    public static string Features_Export => ResourceManager.GetString("Features_Export", Culture)!;
    public static string Features_Handpan => ResourceManager.GetString("Features_Handpan", Culture)!;
    public static string Features_LibraryAccess => ResourceManager.GetString("Features_LibraryAccess", Culture)!;
    public static string Features_LibraryAccess_FreeTabs => ResourceManager.GetString("Features_LibraryAccess_FreeTabs", Culture)!;
    public static string Features_Library_FullAccess => ResourceManager.GetString("Features_Library_FullAccess", Culture)!;
    public static string Features_Library_LimitedAccess => ResourceManager.GetString("Features_Library_LimitedAccess", Culture)!;
    public static string Features_OfflineUse => ResourceManager.GetString("Features_OfflineUse", Culture)!;
    public static string Features_Transposition => ResourceManager.GetString("Features_Transposition", Culture)!;
    public static string Features_Trial => ResourceManager.GetString("Features_Trial", Culture)!;
    public static string PerMonth => ResourceManager.GetString("PerMonth", Culture)!;
    public static string PerMonth_Slash => ResourceManager.GetString("PerMonth_Slash", Culture)!;
    public static string PerYear => ResourceManager.GetString("PerYear", Culture)!;
    public static string PerYear_Slash => ResourceManager.GetString("PerYear_Slash", Culture)!;
    public static string PremiumPlan_AnnualSubscription => ResourceManager.GetString("PremiumPlan_AnnualSubscription", Culture)!;
    public static string PremiumPlan_AnnualSubscription_Description => ResourceManager.GetString("PremiumPlan_AnnualSubscription_Description", Culture)!;
    public static string PremiumPlan_LifetimeAccess => ResourceManager.GetString("PremiumPlan_LifetimeAccess", Culture)!;
    public static string PremiumPlan_LifetimeAccess_Description => ResourceManager.GetString("PremiumPlan_LifetimeAccess_Description", Culture)!;
    public static string PremiumPlan_MonthlySubscription => ResourceManager.GetString("PremiumPlan_MonthlySubscription", Culture)!;
    public static string PremiumPlan_MonthlySubscription_Description => ResourceManager.GetString("PremiumPlan_MonthlySubscription_Description", Culture)!;
    public static string PromotionText_Default => ResourceManager.GetString("PromotionText_Default", Culture)!;
    public static string UpgradeToPremium => ResourceManager.GetString("UpgradeToPremium", Culture)!;
}

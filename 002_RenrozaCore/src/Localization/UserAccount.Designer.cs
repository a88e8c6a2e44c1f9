namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the UserAccount strings (UserAccount.resx).
/// </summary>
public class UserAccount
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.UserAccount", typeof(UserAccount).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string CurrentPlanName_AnnualSubscription => ResourceManager.GetString("CurrentPlanName_AnnualSubscription", Culture)!;
    public static string CurrentPlanName_FreeAccount => ResourceManager.GetString("CurrentPlanName_FreeAccount", Culture)!;
    public static string CurrentPlanName_LifetimeAccess => ResourceManager.GetString("CurrentPlanName_LifetimeAccess", Culture)!;
    public static string CurrentPlanName_MonthlySubscription => ResourceManager.GetString("CurrentPlanName_MonthlySubscription", Culture)!;
    public static string CurrentPlanName_TrialPeriod => ResourceManager.GetString("CurrentPlanName_TrialPeriod", Culture)!;
    public static string Expiration_SubscriptionEndsOn => ResourceManager.GetString("Expiration_SubscriptionEndsOn", Culture)!;
    public static string Expiration_SubscriptionRenewsOn => ResourceManager.GetString("Expiration_SubscriptionRenewsOn", Culture)!;
    public static string Expiration_TrialExpiresOn => ResourceManager.GetString("Expiration_TrialExpiresOn", Culture)!;
    public static string Message_Error_CurrentPasswordInvalid => ResourceManager.GetString("Message_Error_CurrentPasswordInvalid", Culture)!;
    public static string Message_Error_DuplicateEmail => ResourceManager.GetString("Message_Error_DuplicateEmail", Culture)!;
    public static string Message_Error_DuplicateUserName => ResourceManager.GetString("Message_Error_DuplicateUserName", Culture)!;
    public static string Message_Error_InvalidEmail => ResourceManager.GetString("Message_Error_InvalidEmail", Culture)!;
    public static string Message_Error_PasswordMismatch => ResourceManager.GetString("Message_Error_PasswordMismatch", Culture)!;
    public static string Message_Error_PasswordRequiresDigit => ResourceManager.GetString("Message_Error_PasswordRequiresDigit", Culture)!;
    public static string Message_Error_PasswordRequiresUpper => ResourceManager.GetString("Message_Error_PasswordRequiresUpper", Culture)!;
    public static string Password => ResourceManager.GetString("Password", Culture)!;
    public static string PasswordRequirements_1Digit => ResourceManager.GetString("PasswordRequirements_1Digit", Culture)!;
    public static string PasswordRequirements_1Uppercase => ResourceManager.GetString("PasswordRequirements_1Uppercase", Culture)!;
    public static string PasswordRequirements_Characters => ResourceManager.GetString("PasswordRequirements_Characters", Culture)!;
}

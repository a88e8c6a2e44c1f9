namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Common strings (Common.resx).
/// </summary>
public class Common
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Common", typeof(Common).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Ago_Day => ResourceManager.GetString("Ago_Day", Culture)!;
    public static string Ago_Days => ResourceManager.GetString("Ago_Days", Culture)!;
    public static string Ago_Hour => ResourceManager.GetString("Ago_Hour", Culture)!;
    public static string Ago_Hours => ResourceManager.GetString("Ago_Hours", Culture)!;
    public static string Ago_JustNow => ResourceManager.GetString("Ago_JustNow", Culture)!;
    public static string Ago_Minute => ResourceManager.GetString("Ago_Minute", Culture)!;
    public static string Ago_Minutes => ResourceManager.GetString("Ago_Minutes", Culture)!;
    public static string Ago_Month => ResourceManager.GetString("Ago_Month", Culture)!;
    public static string Ago_Months => ResourceManager.GetString("Ago_Months", Culture)!;
    public static string Ago_Year => ResourceManager.GetString("Ago_Year", Culture)!;
    public static string Ago_Years => ResourceManager.GetString("Ago_Years", Culture)!;
    public static string Error_Unexpected => ResourceManager.GetString("Error_Unexpected", Culture)!;
    public static string Field_FieldRequired => ResourceManager.GetString("Field_FieldRequired", Culture)!;
    public static string Field_MaxLength => ResourceManager.GetString("Field_MaxLength", Culture)!;
    public static string Field_MinLength => ResourceManager.GetString("Field_MinLength", Culture)!;
}

namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Common strings (Common.resx).
/// </summary>
public class Common
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Common", typeof(Common).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Add => ResourceManager.GetString("Add", Culture)!;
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
    public static string Back => ResourceManager.GetString("Back", Culture)!;
    public static string Cancel => ResourceManager.GetString("Cancel", Culture)!;
    public static string Close => ResourceManager.GetString("Close", Culture)!;
    public static string Confirm => ResourceManager.GetString("Confirm", Culture)!;
    public static string Count_Results_Plural => ResourceManager.GetString("Count_Results_Plural", Culture)!;
    public static string Count_Results_Singular => ResourceManager.GetString("Count_Results_Singular", Culture)!;
    public static string Count_SelectedItems_Plural => ResourceManager.GetString("Count_SelectedItems_Plural", Culture)!;
    public static string Count_SelectedItems_Singular => ResourceManager.GetString("Count_SelectedItems_Singular", Culture)!;
    public static string Count_Tablatures_Plural => ResourceManager.GetString("Count_Tablatures_Plural", Culture)!;
    public static string Count_Tablatures_Singular => ResourceManager.GetString("Count_Tablatures_Singular", Culture)!;
    public static string Delete => ResourceManager.GetString("Delete", Culture)!;
    public static string Duplicate => ResourceManager.GetString("Duplicate", Culture)!;
    public static string Edit => ResourceManager.GetString("Edit", Culture)!;
    public static string Error_Unexpected => ResourceManager.GetString("Error_Unexpected", Culture)!;
    public static string Field_FieldRequired => ResourceManager.GetString("Field_FieldRequired", Culture)!;
    public static string Field_MaxLength => ResourceManager.GetString("Field_MaxLength", Culture)!;
    public static string Field_MinLength => ResourceManager.GetString("Field_MinLength", Culture)!;
    public static string MoveToFolder => ResourceManager.GetString("MoveToFolder", Culture)!;
    public static string NameCopy => ResourceManager.GetString("NameCopy", Culture)!;
    public static string NameCopy_Local => ResourceManager.GetString("NameCopy_Local", Culture)!;
    public static string NeedHelp => ResourceManager.GetString("NeedHelp", Culture)!;
    public static string No => ResourceManager.GetString("No", Culture)!;
    public static string Ok => ResourceManager.GetString("Ok", Culture)!;
    public static string Open => ResourceManager.GetString("Open", Culture)!;
    public static string PinFolder => ResourceManager.GetString("PinFolder", Culture)!;
    public static string Rename => ResourceManager.GetString("Rename", Culture)!;
    public static string Search => ResourceManager.GetString("Search", Culture)!;
    public static string Select => ResourceManager.GetString("Select", Culture)!;
    public static string SortOption_DeletedAt => ResourceManager.GetString("SortOption_DeletedAt", Culture)!;
    public static string SortOption_Folder_AZ => ResourceManager.GetString("SortOption_Folder_AZ", Culture)!;
    public static string SortOption_Folder_ZA => ResourceManager.GetString("SortOption_Folder_ZA", Culture)!;
    public static string SortOption_LastActivity => ResourceManager.GetString("SortOption_LastActivity", Culture)!;
    public static string SortOption_LeastPopular => ResourceManager.GetString("SortOption_LeastPopular", Culture)!;
    public static string SortOption_MostPopular => ResourceManager.GetString("SortOption_MostPopular", Culture)!;
    public static string SortOption_MostTablature => ResourceManager.GetString("SortOption_MostTablature", Culture)!;
    public static string SortOption_Name => ResourceManager.GetString("SortOption_Name", Culture)!;
    public static string SortOption_Name_AZ => ResourceManager.GetString("SortOption_Name_AZ", Culture)!;
    public static string SortOption_Name_ZA => ResourceManager.GetString("SortOption_Name_ZA", Culture)!;
    public static string SortOption_Newest => ResourceManager.GetString("SortOption_Newest", Culture)!;
    public static string SortOption_Oldest => ResourceManager.GetString("SortOption_Oldest", Culture)!;
    public static string SortOption_Scale => ResourceManager.GetString("SortOption_Scale", Culture)!;
    public static string UnpinFolder => ResourceManager.GetString("UnpinFolder", Culture)!;
    public static string Untitled => ResourceManager.GetString("Untitled", Culture)!;
    public static string Update => ResourceManager.GetString("Update", Culture)!;
    public static string Yes => ResourceManager.GetString("Yes", Culture)!;
}

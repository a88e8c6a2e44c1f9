namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Errors strings (Errors.resx).
/// </summary>
public class Errors
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Errors", typeof(Errors).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string ConfirmPassword => ResourceManager.GetString("ConfirmPassword", Culture)!;
    public static string Count => ResourceManager.GetString("Count", Culture)!;
    public static string CurrentPassword => ResourceManager.GetString("CurrentPassword", Culture)!;
    public static string EmailRequired => ResourceManager.GetString("EmailRequired", Culture)!;
    public static string NewPassword => ResourceManager.GetString("NewPassword", Culture)!;
    public static string PanFile_CannotOpen => ResourceManager.GetString("PanFile_CannotOpen", Culture)!;
    public static string PanFile_Corrupted => ResourceManager.GetString("PanFile_Corrupted", Culture)!;
    public static string PanFile_NotAPanFile => ResourceManager.GetString("PanFile_NotAPanFile", Culture)!;
    public static string PanFile_UnsupportedVersion => ResourceManager.GetString("PanFile_UnsupportedVersion", Culture)!;
    public static string Password => ResourceManager.GetString("Password", Culture)!;
    public static string PasswordLength => ResourceManager.GetString("PasswordLength", Culture)!;
    public static string PasswordRegex => ResourceManager.GetString("PasswordRegex", Culture)!;
    public static string PasswordRequired => ResourceManager.GetString("PasswordRequired", Culture)!;
    public static string PasswordsMismatch => ResourceManager.GetString("PasswordsMismatch", Culture)!;
}

namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the ApiErrors strings (ApiErrors.resx).
/// </summary>
public class ApiErrors
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.ApiErrors", typeof(ApiErrors).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string InvalidEmail => ResourceManager.GetString("InvalidEmail", Culture)!;
}

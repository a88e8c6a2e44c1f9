namespace Renroza.Localization;

/// <summary>
/// Strongly typed access to the Link strings (Link.resx).
/// </summary>
public class Link
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Localization.Link", typeof(Link).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Help_Transposition => ResourceManager.GetString("Help_Transposition", Culture)!;
    public static string NewFeatures => ResourceManager.GetString("NewFeatures", Culture)!;
    public static string Privacy => ResourceManager.GetString("Privacy", Culture)!;
    public static string TermsOfUse => ResourceManager.GetString("TermsOfUse", Culture)!;
    public static string Tutorials => ResourceManager.GetString("Tutorials", Culture)!;
}

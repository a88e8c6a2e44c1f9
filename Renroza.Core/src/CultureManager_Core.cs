using System.Globalization;

namespace Renroza.Core;

/// <summary>
/// A language the application offers: its culture name ("en", "fr") and the name shown in the
/// language picker.
/// </summary>
public class NotepanCultureData
{
    public string Name { get; }
    public string DisplayName { get; }
    public CultureInfo Culture { get; }

    public NotepanCultureData(string name, string displayName)
    {
        Name = name;
        DisplayName = displayName;
        Culture = CultureInfo.GetCultureInfo(name);
    }
}

/// <summary>
/// The cultures the application offers and the one in use, for the core's formatting.
/// </summary>
public static class CultureManager_Core
{
    public static Dictionary<string, NotepanCultureData> AvailableCultures { get; } = new()
    {
        { "en", new NotepanCultureData("en", "English") },
        { "fr", new NotepanCultureData("fr", "Français") },
    };

    public static CultureInfo DefaultCulture => AvailableCultures["en"].Culture;

    public static CultureInfo CurrentCulture { get; set; } = DefaultCulture;

    /// <summary>
    /// The offered culture for a language name; an unknown name gives the default culture.
    /// </summary>
    public static CultureInfo GetCultureFromName(string? name)
    {
        if (name != null && AvailableCultures.TryGetValue(name, out var data))
            return data.Culture;
        return DefaultCulture;
    }

    public static string GetCultureFormattedDate(DateTime date, bool includeTime)
    {
        var format = includeTime ? "g" : "d";
        return date.ToString(format, CurrentCulture);
    }
}

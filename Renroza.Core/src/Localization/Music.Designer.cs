namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Music strings (Music.resx).
/// </summary>
public class Music
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Music", typeof(Music).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Chord_Fifth => ResourceManager.GetString("Chord_Fifth", Culture)!;
    public static string Chord_Major => ResourceManager.GetString("Chord_Major", Culture)!;
    public static string Chord_Minor => ResourceManager.GetString("Chord_Minor", Culture)!;
    public static string Chord_Seventh => ResourceManager.GetString("Chord_Seventh", Culture)!;
    public static string Chord_Suspended2 => ResourceManager.GetString("Chord_Suspended2", Culture)!;
    public static string Chord_Suspended4 => ResourceManager.GetString("Chord_Suspended4", Culture)!;
    public static string Chord_Third => ResourceManager.GetString("Chord_Third", Culture)!;
    public static string Scale_HarmonicMinor => ResourceManager.GetString("Scale_HarmonicMinor", Culture)!;
    public static string Scale_Major => ResourceManager.GetString("Scale_Major", Culture)!;
    public static string Scale_Minor => ResourceManager.GetString("Scale_Minor", Culture)!;
}

using System;
using System.Collections.Generic;
using System.IO;

namespace Renroza;

/// <summary>
/// Where the application keeps its files. Everything lives under AppDataFolder (the local
/// application data folder by default); each user's tablatures and courses have their own
/// folders there.
/// </summary>
public static class Paths
{
    public static string AppDataFolder { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Renroza");

    public static string LocalDB => Path.Combine(AppDataFolder, "local.db");

    public static string SettingsFile => Path.Combine(AppDataFolder, "settings.json");

    public static string TimeFile => Path.Combine(AppDataFolder, ".time");

    public static string DeviceFile => Path.Combine(AppDataFolder, ".device");

    public static string DismissFile(string userId) => Path.Combine(AppDataFolder, $"dismissed_{userId}.json");

    public static string UserFolder(string userId) => Path.Combine(AppDataFolder, "Users", userId);

    public static string UserTablaturesFolder(string userId) => Path.Combine(UserFolder(userId), "Tablatures");

    public static string UserTablatureFilePath(string userId, string fileId) => Path.Combine(UserTablaturesFolder(userId), fileId + ".pan");

    public static string UserCoursesFolder(string userId) => Path.Combine(UserFolder(userId), "Courses");

    public static string UserCourseFilePath(string userId, string courseId) => Path.Combine(UserCoursesFolder(userId), courseId + ".pan");

    /// <summary>The folder where versions before the cloud sync kept the tablatures.</summary>
    public static string Legacy_OldTablatureFolder()
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Renroza Tablatures");

    /// <summary>The folder where versions before the course sync kept the courses.</summary>
    public static string Legacy_OldCourseFolder() => Path.Combine(AppDataFolder, "Courses");

    /// <summary>
    /// Characters a file name may not hold on any of the systems the files sync to.
    /// </summary>
    public static HashSet<char> InvalidCharactersMap { get; } = BuildInvalidCharactersMap();

    private static HashSet<char> BuildInvalidCharactersMap()
    {
        var map = new HashSet<char>(Path.GetInvalidFileNameChars());
        foreach (char c in "\\/:*?\"<>|")
            map.Add(c);
        for (char c = '\0'; c < ' '; c++)
            map.Add(c);
        return map;
    }
}

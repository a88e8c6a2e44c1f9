using System;

namespace Renroza;

/// <summary>
/// The version of the running app, from its assembly.
/// </summary>
public static class AppVersion
{
    public static Version Version { get; } = typeof(AppVersion).Assembly.GetName().Version ?? new Version(1, 0, 0, 0);

    /// <summary>
    /// "2.1" or, with the patch, "2.1.3".
    /// </summary>
    public static string GetVersionString(bool withPatch)
    {
        return withPatch
            ? $"{Version.Major}.{Version.Minor}.{Math.Max(Version.Build, 0)}"
            : $"{Version.Major}.{Version.Minor}";
    }
}

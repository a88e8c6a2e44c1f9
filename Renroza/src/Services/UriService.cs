using System.ComponentModel;
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace Renroza.Services;

/// <summary>
/// Init must be called with the window before any launch, since every call goes through its
/// Launcher; on Linux, web addresses go to the system's opener (xdg-open) instead.
/// </summary>
public static class UriService
{
    private static TopLevel _topLevel;

    public static void Init(TopLevel topLevel) => _topLevel = topLevel;

    public static void LaunchUri(string url)
    {
        // Null or empty URLs are ignored. Any other malformed string throws from the Uri
        // constructor.
        if (!string.IsNullOrEmpty(url)) LaunchUri(new Uri(url));
    }

    /// <summary>
    /// Launches are started without awaiting, so the result and any failure are not seen here,
    /// except a missing opener on Linux, which is reported with a toast.
    /// </summary>
    public static void LaunchUri(Uri uri)
    {
        // The launcher hands a Linux URL to "sh -c xdg-open" and reports success even when no
        // opener is installed, so the opener is started directly here.
        if (OperatingSystem.IsLinux())
            LaunchWithOpener(uri.AbsoluteUri);
        else
            _topLevel.Launcher.LaunchUriAsync(uri);
    }

    public static void LaunchFile(IStorageItem item) => _topLevel.Launcher.LaunchFileAsync(item);

    public static void LaunchFileInfo(FileInfo info) => _topLevel.Launcher.LaunchFileInfoAsync(info);

    public static void LaunchDirectoryInfo(DirectoryInfo info) => _topLevel.Launcher.LaunchDirectoryInfoAsync(info);

    private static void LaunchWithOpener(string url)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false });
        }
        catch (Win32Exception)
        {
            // No opener on this system: the user is told where to go, and the app carries on.
            IoC.ToastManager.Error(string.Format(Localization.Shared.Error_CannotOpenLink, url), 8);
        }
    }
}

using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace Renroza.Services;

/// <summary>
/// Init must be called with the window before any launch, since every call goes through its
/// Launcher.
/// </summary>
public static class UriService
{
    private static TopLevel _topLevel;

    public static void Init(TopLevel topLevel) => _topLevel = topLevel;

    public static void LaunchUri(string url)
    {
        // Null or empty URLs are ignored. Any other malformed string throws from the Uri
        // constructor.
        if (!string.IsNullOrEmpty(url)) _topLevel.Launcher.LaunchUriAsync(new Uri(url));
    }

    /// <summary>
    /// Launches are started without awaiting, so the result and any failure are not seen here.
    /// </summary>
    public static void LaunchUri(Uri uri) => _topLevel.Launcher.LaunchUriAsync(uri);

    public static void LaunchFile(IStorageItem item) => _topLevel.Launcher.LaunchFileAsync(item);

    public static void LaunchFileInfo(FileInfo info) => _topLevel.Launcher.LaunchFileInfoAsync(info);

    public static void LaunchDirectoryInfo(DirectoryInfo info) => _topLevel.Launcher.LaunchDirectoryInfoAsync(info);
}

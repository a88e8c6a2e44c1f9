using System.Diagnostics;
using System.IO;

namespace Renroza;

/// <summary>
/// Shows files of the user in the system's file manager (after an export).
/// </summary>
public static class NotepanStatics
{
    /// <summary>
    /// Opens the folder in the file manager. A missing folder does nothing.
    /// </summary>
    public static void OpenFolder(string? folderPath)
    {
        if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            return;

        Start(OperatingSystem.IsWindows() ? "explorer.exe" : OperatingSystem.IsMacOS() ? "open" : "xdg-open", folderPath);
    }

    /// <summary>
    /// Opens the folder of the file with the file selected where the file manager can (Windows,
    /// macOS); elsewhere the folder is opened.
    /// </summary>
    public static void RevealInExplorer(string? filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            return;

        if (OperatingSystem.IsWindows())
            Start("explorer.exe", "/select," + filePath);
        else if (OperatingSystem.IsMacOS())
            Start("open", "-R", filePath);
        else
            OpenFolder(Path.GetDirectoryName(filePath));
    }

    private static void Start(string fileName, params string[] arguments)
    {
        try
        {
            var startInfo = new ProcessStartInfo(fileName) { UseShellExecute = false };
            foreach (var argument in arguments)
                startInfo.ArgumentList.Add(argument);
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }
}

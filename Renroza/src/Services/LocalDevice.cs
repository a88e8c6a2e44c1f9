/*
 * Gathers device facts for the server and keeps a tamper-checked record of the last trusted UTC
 * time. The time record is an encrypted file at Paths.TimeFile: CheckClockIntegrity compares it
 * with the clock and, on success, rewrites it through SetTrustedDate, which also updates
 * TrustedDateUtc. The device id is mirrored in a registry value under the current user and in a
 * hidden file, so either copy can restore the other; off Windows only the file is used.
 */
using Microsoft.Win32;
using Renroza.Core;
using System.Runtime.InteropServices;

namespace Renroza.Services;

public static class LocalDevice
{
    private const string RegistryKeyPath = @"Software\Notepan";
    private const string RegistryValueName = "DeviceId";

    /// <summary>
    /// Holds the process start time until SetTrustedDate writes a record; a failed write leaves it
    /// unchanged.
    /// </summary>
    public static DateTime TrustedDateUtc = DateTime.UtcNow;

    // Prevent clock cheating users
    public static bool CheckClockIntegrity()
    {
        // A missing record counts as failure, as does any read or decrypt exception below.
        if (!File.Exists(Paths.TimeFile)) return false; 

        try
        {
            var data = File.ReadAllBytes(Paths.TimeFile);
            // Two minutes of slack allow small clock drift: with a record of 10:00, a clock at
            // 9:59 passes and one at 9:57 fails.
            var lastConnect = data.DecryptDateFromBytes().AddMinutes(-2);
            if (DateTime.UtcNow < lastConnect) return false;

            SetTrustedDate(DateTime.UtcNow);
            return true;
        }
        catch { return false; }
    }

    public static void SetTrustedDate(DateTime dateUtc)
    {
        try
        {
            var path = Paths.TimeFile;
            var dir = Path.GetDirectoryName(Paths.TimeFile)!;
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // On Windows an existing file with the Hidden attribute cannot be overwritten by
            // WriteAllBytes, so it is removed first.
            if (File.Exists(path)) File.Delete(path);

            var encryptedDate = dateUtc.EncryptDateToBytes();
            File.WriteAllBytes(Paths.TimeFile, encryptedDate);
            File.SetAttributes(Paths.TimeFile, FileAttributes.Hidden | FileAttributes.System | FileAttributes.Encrypted);
            TrustedDateUtc = dateUtc;
        }
        catch (Exception ex) { ex.Report(); }
    }

    public static DeviceModel GetDeviceModel()
    {
        return new DeviceModel
        {
            DeviceOS = GetOS(),
            DeviceId = GetDeviceId()
        };
    }

    public static string GetOS()
    {
        if(OperatingSystem.IsWindows()) return "Windows";
        if (OperatingSystem.IsMacOS()) return "MacOS";
        if (OperatingSystem.IsAndroid()) return "Android";
        if (OperatingSystem.IsIOS()) return "iOS";
        return "Other";
    }

    public static string GetOSInformation()
    {
#pragma warning disable CA1416
        return $"OS: {RuntimeInformation.OSDescription} | Arch: {RuntimeInformation.OSArchitecture}";
#pragma warning restore CA1416
    }

    private static string GetDeviceId()
    {
        // Local device id is not properly intended to be unique or persistent. 
        // It is used just to give a little more info to the server.

        var idFromReg = ReadFromRegistry();
        // The registry copy wins: the file is rewritten whenever it is missing or differs.
        if(!string.IsNullOrEmpty(idFromReg))
        {
            var idFromFile = ReadFromFile();
            if (string.IsNullOrEmpty(idFromFile) || !string.Equals(idFromFile, idFromReg)) SaveToFile(idFromReg);
            return idFromReg;
        }

        // Reached when the registry read gives empty or null (off Windows it always gives empty),
        // so the file copy restores the registry value.
        var idFromFileBackup = ReadFromFile();
        if (!string.IsNullOrEmpty(idFromFileBackup))
        {
            SaveToRegistry(idFromFileBackup);
            return idFromFileBackup;
        }
        
        var newId = Guid.NewGuid().ToString();
        SaveToFile(newId);
        SaveToRegistry(newId);
        return newId;
    }

    private static string? ReadFromRegistry()
    {
        if (!OperatingSystem.IsWindows()) return "";
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);
            return key?.GetValue(RegistryValueName)?.ToString();
        }
        catch (Exception ex) 
        {
            ex.Report();
            return null;
        }
    }

    private static void SaveToRegistry(string id)
    {
        if (!OperatingSystem.IsWindows()) return;
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            key?.SetValue(RegistryValueName, id);
        }
        catch (Exception ex) { ex.Report(); }
    }

    private static void SaveToFile(string id)
    {
        try
        {
            var path = Paths.DeviceFile;
            var dir = Path.GetDirectoryName(path)!;
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, id);
            File.SetAttributes(path, FileAttributes.Hidden); // FAT32 safe
        }
        catch (Exception ex) { ex.Report(); }
    }

    private static string ReadFromFile()
    {
        try
        {
            var path = Paths.DeviceFile;
            // A missing file and read errors both give an empty string, which GetDeviceId treats
            // as no copy.
            if (File.Exists(path)) return File.ReadAllText(path);
        }
        catch (Exception ex) { ex.Report(); }
        return "";
    }
}

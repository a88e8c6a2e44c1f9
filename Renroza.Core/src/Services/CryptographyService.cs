using System.Security.Cryptography;
using System.Text;

namespace Renroza.Core.Services;

/// <summary>
/// The encryption of the access token stored in .pan files (AES with a key derived from a
/// passphrase, the IV written before the cipher text) and the SHA-256 file hashes that sync uses.
/// </summary>
public static class CryptographyService
{
    /// <summary>
    /// The passphrase of the access token in .pan files, shared by the reader and the writer.
    /// </summary>
    public const string PanFileTokenKey = "PAN access token";

    public static byte[] Encrypt(string plainText, string passphrase)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(passphrase));
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
        return [.. aes.IV, .. cipher];
    }

    public static string Decrypt(byte[] encrypted, string passphrase)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(passphrase));
        var iv = encrypted.AsSpan(0, 16);
        var plain = aes.DecryptCbc(encrypted.AsSpan(16), iv);
        return Encoding.UTF8.GetString(plain);
    }

    /// <summary>
    /// The SHA-256 of a file's bytes, as lowercase hexadecimal.
    /// </summary>
    public static string ComputeSHA256FromFile(string filePath)
    {
        using var stream = File.OpenRead(filePath);
        return Convert.ToHexStringLower(SHA256.HashData(stream));
    }
}

using System.Globalization;
using Renroza.Core.Services;

namespace Renroza.Services;

/// <summary>
/// The encrypted form of the trusted date kept in the time file (LocalDevice), so the file cannot
/// be edited by hand to move the clock.
/// </summary>
public static class DateEncryptionExtensions
{
    private const string TimeFileKey = "Renroza trusted time";

    public static byte[] EncryptDateToBytes(this DateTime date)
    {
        return CryptographyService.Encrypt(date.ToBinary().ToString(CultureInfo.InvariantCulture), TimeFileKey);
    }

    public static DateTime DecryptDateFromBytes(this byte[] bytes)
    {
        return DateTime.FromBinary(long.Parse(CryptographyService.Decrypt(bytes, TimeFileKey), CultureInfo.InvariantCulture));
    }
}

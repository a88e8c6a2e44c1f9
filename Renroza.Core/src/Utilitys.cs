/*
 * Gathers standalone extension helpers that share no state: string filtering and title-casing,
 * hashing by algorithm name, hex output with dashes, enum attribute lookup, duplicate-free adds,
 * numeric clamping, and relative-time text drawn from the localized Common resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
namespace Renroza.Core
{
    public static class EncryptionHelpers
    {
        public static string Clean(this string str, char[] invalid)
        {
            // Keeps characters in their order and drops every one that appears in invalid; each
            // character scans the whole invalid array.
            return new string(str.Where(c => !invalid.Contains(c)).ToArray());
        }

        public static byte[] ComputeHash(
            this HashAlgorithmName hashName, 
            byte[] data) 
        {
            // Creates the algorithm from its name, such as SHA256, and disposes it after a single
            // hash.
            using (var hasher = HashAlgorithm.Create(hashName.Name))
            {
                return hasher.ComputeHash(data);
            }
        }

        public static string ToOneWayHex(this byte[] bytes, params int[] dashes)
        {
            var hex = new StringBuilder();
            var dashIndex = 0;

            foreach (var b in bytes)
            {
                // Each byte is appended as lowercase hex without padding, so a byte below 16 adds
                // only one character.
                hex.Append(Convert.ToString(b, 16));

                // dashes holds target lengths of the output string, used in turn and wrapping back
                // to the first after the last. A dash is added whenever the current length is
                // within 2 of the current target.
                if (dashes.Length != 0 && (Math.Abs(hex.Length - dashes[dashIndex])  <= 2))
                {
                    hex.Append('-');
                    dashIndex++;

                    if (dashIndex >= dashes.Length)
                    {
                        dashIndex = 0;
                    }
                }
            }
            return hex.ToString();
        }
    }

    public static class GenericHelpers
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : System.Attribute
        {
            // Finds the member by its ToString name. A value that is not a single named member,
            // such as an undefined number or combined flags, makes First throw, and a member
            // without the attribute yields null.
            return enumVal.GetType()
                .GetMember(enumVal.ToString())
                .First()
                .GetCustomAttribute<T>();
        }

        public static void AddUnique<T>(this List<T> list, T item)
        {
            // Contains uses default equality and scans the whole list, so each add is linear in
            // the list's length.
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }
        public static void AddUnique<T>(this ObservableCollection<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        public static int Clamp(this int number, int min, int max)
        {
            // If min exceeds max, the result is min, because Math.Max is applied last; both Box
            // overloads behave the same way.
            return Math.Max(min, Math.Min(max, number));
        }

        public static double Box(this double number, double min, double max)
        {
            return Math.Max(min, Math.Min(max, number));
        }

        public static float Box(this float number, float min, float max)
        {
            return Math.Max(min, Math.Min(max, number));
        }

        public static string ToTitleCase(this string? input, bool affectOneCharWords = false)
        {
            if (input == null || string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            // Splitting on single spaces with RemoveEmptyEntries collapses runs of spaces, and
            // only each word's first letter changes. For example, "  the a  cAT" becomes "The a
            // CAT" unless affectOneCharWords is set.
            var words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(word =>
                {
                    if (affectOneCharWords || word.Length != 1)
                    {
                        return Char.ToUpper(word[0]) + word.Substring(1);
                    }
                    return word;
                });

            return string.Join(" ", words);
        }

        public static string Ago(this DateTimeOffset date)
        {
            return Ago(date.UtcDateTime);
        }

        public static string Ago(this DateTime utc)
        {
            // The argument is treated as UTC whatever its Kind, and a future time gives a negative
            // difference that reads as just now.
            var diff = DateTime.UtcNow - utc;

            if (diff.TotalSeconds < 60)
            {
                return Localization.Common.Ago_JustNow;
            }

            if (diff.TotalMinutes < 60)
            {
                return diff.TotalMinutes < 2
                    ? Localization.Common.Ago_Minute
                    : string.Format(Localization.Common.Ago_Minutes, (int)diff.TotalMinutes);
            }

            if (diff.TotalHours < 24)
            {
                return diff.TotalHours < 2
                    ? Localization.Common.Ago_Hour
                    : string.Format(Localization.Common.Ago_Hours, (int)diff.TotalHours);
            }

            if (diff.TotalDays < 30)
            {
                return diff.TotalDays < 2
                    ? Localization.Common.Ago_Day
                    : string.Format(Localization.Common.Ago_Days, (int)diff.TotalDays);
            }

            // Counts truncate and use the singular text below 2, with 30-day months and 365-day
            // years. For example, 45 days gives 1 and so the month text, and 800 days gives 2
            // years.
            if (diff.TotalDays < 365)
            {
                int months = (int)(diff.TotalDays / 30);
                return months < 2
                    ? Localization.Common.Ago_Month
                    : string.Format(Localization.Common.Ago_Months, months);
            }

            int years = (int)(diff.TotalDays / 365);
            return years < 2
                    ? Localization.Common.Ago_Year
                    : string.Format(Localization.Common.Ago_Years, years);
        }
    }
}

/*
 * Produces an uppercase hex SHA-256 fingerprint of a handpan's tuned notes, so the same notes give
 * the same string in any input order. Notes that share a HandpanPart keep their input order. Any
 * exception is reported, and the method then returns an empty string.
 */
using System.Security.Cryptography;
using Renroza.Core.Handpans;

namespace Renroza.Services.Handpan;

public static class HandpanNotesHasher
{
    public static string HashNotes(IEnumerable<HandpanNote> notes)
    {
        try
        {
            using var sha256 = SHA256.Create();
            using var ms = new System.IO.MemoryStream();
            using var writer = new System.IO.BinaryWriter(ms);

            // Sort by handpan part for a deterministic ordering
            notes = notes.Where(n => n.IsTunedNote())
                .OrderBy(n => n.HandpanPart);

            foreach (var n in notes)
            {
                // Binary preserves float bit-exact representations
                writer.Write((byte)n.HandpanPart);
                writer.Write((byte)n.NoteName);
                writer.Write(n.Octave);
                writer.Write(n.IsDingPitch);
                writer.Write(n.X);
                writer.Write(n.Y);
                // A null notation hashes the same as an empty one.
                writer.Write(n.CustomNotation ?? string.Empty);
            }

            writer.Flush();
            var bytes = sha256.ComputeHash(ms.ToArray());
            return Convert.ToHexString(bytes);
        }
        catch (Exception e)
        {
            e.Report();
            return string.Empty;
        }
    }
}

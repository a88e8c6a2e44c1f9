/*
 * Turns a .pan file path, byte array or stream into a PanFileResult holding either the read
 * PanFile or a localized error message. ReadFromPath and ReadFromBytes wrap their source in a
 * stream and pass it to ReadFromStream. ReadFromStream parses the header, picks the reader for the
 * stored version, then reads the access token and the content from that same stream.
 */
using System.Text;
using Renroza.Core.Localization;
using Renroza.Core.Services;

namespace Renroza.Core;

/// <summary>
/// Reads a .pan file: the header (the chars PAN, the format string, the version and the
/// compression flag), then the access token and the content through the reader of that version.
/// </summary>
public static class PanFileReader
{
    public static PanFileResult ReadFromPath(string path)
    {
        try
        {
            using var stream = File.OpenRead(path);
            // ReadFromStream catches its own errors, so this catch only reports failures to open
            // the file, such as a missing path.
            return ReadFromStream(stream);
        }
        catch (Exception e)
        {
            return new PanFileResult(e, Errors.PanFile_CannotOpen);
        }
    }

    public static PanFileResult ReadFromBytes(byte[] bytes)
    {
        using var stream = new MemoryStream(bytes);
        return ReadFromStream(stream);
    }

    public static PanFileResult ReadFromStream(Stream stream)
    {
        try
        {
            int version;
            bool isCompressed;
            // leaveOpen keeps the stream usable after the header reader is disposed, so the
            // version reader can go on from just past the compression flag.
            using (var header = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true))
            {
                if (new string(header.ReadChars(3)) != "PAN")
                    return new PanFileResult(Errors.PanFile_NotAPanFile);

                // Read only to move past the format string; its value is never checked.
                header.ReadString();
                version = header.ReadInt32();
                isCompressed = header.ReadBoolean();
            }

            // Each reader is assignable to PanFileReader_V2, so one variable holds any of them; a
            // version outside 2 to 8 gives null.
            PanFileReader_V2? reader = version switch
            {
                2 => new PanFileReader_V2(),
                3 => new PanFileReader_V3(),
                4 => new PanFileReader_V4(),
                5 => new PanFileReader_V5(),
                6 => new PanFileReader_V6(),
                7 => new PanFileReader_V7(),
                8 => new PanFileReader_V8(),
                _ => null,
            };

            if (reader == null)
                return new PanFileResult(string.Format(Errors.PanFile_UnsupportedVersion, version));

            reader.Init(stream, isCompressed);
            var panFile = new PanFile();
            panFile.AccessToken = reader.ReadAccessToken(CryptographyService.PanFileTokenKey);
            panFile.Content = reader.ReadContent();
            return new PanFileResult(panFile);
        }
        catch (Exception e)
        {
            // Any read failure after a valid header, including one from the version reader, is
            // reported as a corrupted file.
            return new PanFileResult(e, Errors.PanFile_Corrupted);
        }
    }
}

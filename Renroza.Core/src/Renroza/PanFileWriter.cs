/*
 * Serializes PAN file content to bytes and, optionally, to disk. WriteBytes writes a fixed header
 * into a memory stream, passes that same stream to PanFileContentWriter for the body and returns
 * the whole buffer, which WriteToFileAsync writes to a path. Both methods report any exception as
 * a failed Result carrying Common.Error_Unexpected.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using System.IO.Compression;

namespace Renroza
{
    /// <summary>
    /// Save and load PAN files.
    /// </summary>
    public class PanFileWriter
    {
        static int _writerVersion = 8;
        const bool _compress = false;

        public static async Task<EmptyResult> WriteToFileAsync(string filePath, PanFile panFile)
        {
            return await WriteToFileAsync(filePath, panFile.Content, panFile.AccessToken);
        }

        public static async Task<EmptyResult> WriteToFileAsync(string filePath, IPanFileContent content, string accessToken)
        {
            Result<byte[]> bytesResult = WriteBytes(content, accessToken);
            if (!bytesResult.IsSuccess)
            {
                // Serialization finishes before the file is touched, so a failed serialization
                // leaves any existing file at the path unchanged.
                return bytesResult;
            }

            try
            {
                await File.WriteAllBytesAsync(filePath, bytesResult.Value);
                return EmptyResult.Success();
            }
            catch (Exception ex)
            {
                return EmptyResult.Failure(
                    exception: ex,
                    errorMessage: Common.Error_Unexpected
                );
            }
        }

        public static Result<byte[]> WriteBytes(PanFile panFile)
        {
            return WriteBytes(panFile.Content, panFile.AccessToken);
        }

        public static Result<byte[]> WriteBytes(IPanFileContent content, string accessToken)
        {
            try
            {
                using var stream = new MemoryStream();

                // Write the entire file in memory;
                using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, leaveOpen: true))
                {
                    // A reader must consume the header in this order: P, A, N as one UTF-8 byte
                    // each, then the length-prefixed string 2.0.0, then the 4-byte _writerVersion,
                    // then a one-byte compression flag.
                    writer.Write(new char[] { 'P', 'A', 'N' });
                    writer.Write("2.0.0");
                    writer.Write(_writerVersion);
                    writer.Write(_compress);
                    // The flush, together with leaveOpen, lets the content writer continue in the
                    // same stream right after the header.
                    writer.Flush();
                }

                using (var contentWriter = new PanFileContentWriter(stream))
                {
                    contentWriter.WriteContent(content, accessToken);
                }

                // MemoryStream.ToArray works even on a closed stream, so the result does not
                // depend on whether the content writer closes it.
                return Result<byte[]>.Success(stream.ToArray());
            }
            catch (Exception ex)
            {
                return Result<byte[]>.Failure(
                    exception: ex,
                    errorMessage: Common.Error_Unexpected
                );
            }
        }
    }
}

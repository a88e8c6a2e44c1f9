using System.Net.Http.Headers;
using Renroza.Core.Services;

namespace Renroza.Services.FileSync;

/// <summary>
/// Moves file contents to and from the blob store through the signed (SAS) URLs the server hands
/// out. These URLs carry their own authorization, so no session header goes with them.
/// </summary>
public class SasClient
{
    private readonly HttpClient _httpClient = new() { Timeout = Timeout.InfiniteTimeSpan };

    public async Task<byte[]> DownloadBytesAsync(string url)
    {
        using var response = await _httpClient.GetAsync(url);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>
    /// Downloads to a ".download" file beside the target and moves it over the target only once its
    /// SHA-256 matches, so a failed or corrupted download never replaces a good file. Each failure
    /// waits a little longer before the next attempt; after the last one the error is thrown.
    /// </summary>
    public async Task DownloadWithRetriesAsync(string url, string toPath, string expectedSha256, int maxRetries, CancellationToken token = default)
    {
        string tempPath = toPath + ".download";
        var directory = Path.GetDirectoryName(toPath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        for (int attempt = 1; ; attempt++)
        {
            try
            {
                using (var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();
                    await using var file = File.Create(tempPath);
                    await response.Content.CopyToAsync(file, token);
                }

                var sha256 = CryptographyService.ComputeSHA256FromFile(tempPath);
                if (!string.Equals(sha256, expectedSha256, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException($"SHA-256 mismatch for {Path.GetFileName(toPath)}: expected {expectedSha256}, received {sha256}.");

                File.Move(tempPath, toPath, overwrite: true);
                return;
            }
            catch (Exception ex)
            {
                DeleteFile(tempPath);
                if (ex is OperationCanceledException && token.IsCancellationRequested || attempt >= maxRetries)
                    throw;
            }

            await Task.Delay(TimeSpan.FromSeconds(attempt), token);
        }
    }

    /// <summary>
    /// Uploads the file as one block (PUT). Each attempt may take timeoutSeconds; a failed attempt
    /// is retried until maxRetries, then the error is thrown.
    /// </summary>
    public async Task UploadWithRetriesAsync(string url, string fromPath, int maxRetries, CancellationToken token, int timeoutSeconds)
    {
        for (int attempt = 1; ; attempt++)
        {
            try
            {
                using var attemptCts = CancellationTokenSource.CreateLinkedTokenSource(token);
                attemptCts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

                await using var file = File.OpenRead(fromPath);
                using var content = new StreamContent(file);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                using var request = new HttpRequestMessage(HttpMethod.Put, url) { Content = content };
                request.Headers.Add("x-ms-blob-type", "BlockBlob");

                using var response = await _httpClient.SendAsync(request, attemptCts.Token);
                response.EnsureSuccessStatusCode();
                return;
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException && token.IsCancellationRequested || attempt >= maxRetries)
                    throw;
            }

            await Task.Delay(TimeSpan.FromSeconds(attempt), token);
        }
    }

    private static void DeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch (IOException) { }
    }
}

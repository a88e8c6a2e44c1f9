// Stand-in for the blob storage the online service hands out signed (SAS-style) URLs for: the
// stand-in serves these URLs itself. An upload URL accepts one PUT of the whole content, a download
// URL answers GET with the bytes; each URL names its blob, its permission (r or w) and its expiry,
// signed with a key of this server instance.

using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace Renroza.ApiServer;

/// <summary>
/// The blobs of the stand-in, for every route file: URLs to hand to the client, and direct access to
/// what was uploaded.
/// </summary>
public class BlobStore
{
    public TimeSpan UrlLifetime { get; set; } = TimeSpan.FromHours(1);

    private readonly byte[] _key = RandomNumberGenerator.GetBytes(32);
    private readonly ConcurrentDictionary<string, byte[]> _blobs = new();

    /// <summary>
    /// An absolute URL on this server through which the client can PUT the blob's content.
    /// </summary>
    public string GetUploadUrl(HttpContext context, string blobName) => GetUrl(context, blobName, "w");

    /// <summary>
    /// An absolute URL on this server through which the client can GET the blob's content.
    /// </summary>
    public string GetDownloadUrl(HttpContext context, string blobName) => GetUrl(context, blobName, "r");

    public bool TryGet(string blobName, out byte[] content) => _blobs.TryGetValue(blobName, out content!);

    public void Put(string blobName, byte[] content) => _blobs[blobName] = content;

    public bool Delete(string blobName) => _blobs.TryRemove(blobName, out _);

    /// <summary>
    /// The SHA-256 of a blob as the client computes it (lowercase hexadecimal), or null.
    /// </summary>
    public string? GetSha256(string blobName) =>
        _blobs.TryGetValue(blobName, out var content) ? Convert.ToHexStringLower(SHA256.HashData(content)) : null;

    public bool IsValid(string blobName, string? permission, string? expiry, string? signature)
    {
        if (permission is null || expiry is null || signature is null || !long.TryParse(expiry, out var expiresUnix))
            return false;
        if (DateTimeOffset.FromUnixTimeSeconds(expiresUnix) <= DateTimeOffset.UtcNow)
            return false;

        var expected = Encoding.ASCII.GetBytes(Sign(blobName, permission, expiry));
        return CryptographicOperations.FixedTimeEquals(expected, Encoding.ASCII.GetBytes(signature));
    }

    private string GetUrl(HttpContext context, string blobName, string permission)
    {
        var expiry = DateTimeOffset.UtcNow.Add(UrlLifetime).ToUnixTimeSeconds().ToString();
        var path = string.Join('/', blobName.Split('/').Select(Uri.EscapeDataString));
        return $"{context.Request.Scheme}://{context.Request.Host}/blobs/{path}?sp={permission}&se={expiry}&sig={Sign(blobName, permission, expiry)}";
    }

    private string Sign(string blobName, string permission, string expiry)
    {
        var hash = HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes($"{blobName}\n{permission}\n{expiry}"));
        return Convert.ToHexStringLower(hash);
    }
}

public static class BlobRoutes
{
    public static void MapBlobs(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<BlobStore>();

        app.MapPut("blobs/{**name}", async (HttpContext context, string name) =>
        {
            var query = context.Request.Query;
            if (query["sp"] != "w" || !store.IsValid(name, query["sp"], query["se"], query["sig"]))
                return Results.StatusCode(StatusCodes.Status403Forbidden);

            using var buffer = new MemoryStream();
            await context.Request.Body.CopyToAsync(buffer);
            store.Put(name, buffer.ToArray());
            return Results.StatusCode(StatusCodes.Status201Created);
        });

        app.MapGet("blobs/{**name}", (HttpContext context, string name) =>
        {
            var query = context.Request.Query;
            if (query["sp"] != "r" || !store.IsValid(name, query["sp"], query["se"], query["sig"]))
                return Results.StatusCode(StatusCodes.Status403Forbidden);

            return store.TryGet(name, out var content)
                ? Results.Bytes(content, "application/octet-stream")
                : Results.NotFound();
        });
    }
}

/*
 * Stores JSON-serialised values as UTF-8 bytes in a key/value table of the local database. Each
 * operation comes in two forms: one that schedules its own work through LocalDBContext.QueueAsync
 * or ReadAsync, and one that runs on a context the caller passes in. The second form lets several
 * operations share one context and one SaveChangesAsync.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.EntityFrameworkCore;

namespace Renroza.Services;

public class KeyValueModel
{
    public string Key { get; set; }
    public byte[] Value { get; set; }
    
    public KeyValueModel(string key) : this(key, bytes: null) { }

    public KeyValueModel(string key, byte[]? bytes)
    {
        Key = key;
        // A null byte array is replaced by an 8-byte placeholder, so Value is never null; the
        // key-only constructor always takes this path.
        Value = bytes ?? new byte[8]; // Utilisé lors d'un "DELETE" dans la base de donnée. On doit quand même spécifier un type. Donc j'arbitrairement un petit tableau qui prend peu de donnée.
    }
}

public class KeyValueStore
{
    public const string Key_User = "user";
    public const string Key_SessionData = "session-token";
    public const string Key_UserPublishedTabsCount = "user-published-tabs-count";
    /// <summary>
    /// Per-user keys append the user id, e.g. user "abc" gives "sync-engine-last-sync_abc".
    /// </summary>
    public static string Key_SyncEngine_LastSync(string userId) => $"sync-engine-last-sync_{userId}";
    public static string Key_UserCourses_LastSync(string userId) => $"user-courses-last-sync_{userId}";
    public static string Key_Handpans_LastSync(string userId) => $"handpans-last-sync_{userId}";

    public async Task DeleteAsync(string key)
    {
        await LocalDBContext.QueueAsync(async (db) =>
        {
            // ExecuteDeleteAsync runs the delete directly in the database, without change
            // tracking, so no SaveChangesAsync is needed; a missing key deletes nothing.
            await db.KeyValuePairs.Where(kvp => kvp.Key == key).ExecuteDeleteAsync();
        });
    }

    public async Task DeleteAsync(string key, LocalDBContext db)
    {
        await db.KeyValuePairs.Where(kvp => kvp.Key == key).ExecuteDeleteAsync();
    }

    public async Task<bool> ExistsAsync(string key)
    {
        return await LocalDBContext.ReadAsync(async (db) =>
        {
            return await db.KeyValuePairs.AnyAsync(kvp => kvp.Key == key);
        });
    }

    public async Task<bool> ExistsAsync(string key, LocalDBContext db)
    {
        return await db.KeyValuePairs.AnyAsync(kvp => kvp.Key == key);
    }

    public async Task<T?> GetAsync<T>(string key, JsonTypeInfo<T> typeInfo)
    {
        var entity = await LocalDBContext.ReadAsync(async (db) =>
        {
            return await db.KeyValuePairs.FindAsync(key);
        });

        if (entity != null && entity.Value != null)
            return JsonSerializer.Deserialize(entity.Value, typeInfo);

        // A missing key yields default, which is null for reference types and zero for value types
        // such as int.
        return default;
    }

    public async Task<T?> GetAsync<T>(string key, JsonTypeInfo<T> typeInfo, LocalDBContext db)
    {
        var entity = await db.KeyValuePairs.FindAsync(key);

        if (entity != null && entity.Value != null)
            return JsonSerializer.Deserialize(entity.Value, typeInfo);

        return default;
    }

    public async Task SaveAsync<T>(string key, T entity, JsonTypeInfo<T> typeInfo)
    {
        await LocalDBContext.QueueAsync(async (db) =>
        {
            // The overload with a context only stages the insert or update; this SaveChangesAsync
            // is what writes it.
            await SaveAsync(key, entity, typeInfo, db);
            await db.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Nothing is persisted until the caller saves the context.
    /// </summary>
    public async Task SaveAsync<T>(string key, T entity, JsonTypeInfo<T> typeInfo, LocalDBContext db)
    {
        var jsonBytes = JsonSerializer.SerializeToUtf8Bytes(entity, typeInfo); // 2025/12/08 : Switch sur du binaire utf8 brut pour le champ "Value"

        var existing = await db.KeyValuePairs.FindAsync(key);
        if (existing == null)
        {
            var newEntity = new KeyValueModel(key, jsonBytes);
            await db.KeyValuePairs.AddAsync(newEntity);
        }
        else
        {
            // Changing the tracked entity's Value is enough; the change is picked up on the next
            // save.
            existing.Value = jsonBytes;
        }
    }
    
}

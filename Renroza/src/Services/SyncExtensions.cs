using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Localization;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Renroza.Services;

public static class SyncExtensions
{
    public const int BinPeriodDays = 30;
    public static IQueryable<ClientUserFile> InTrash(this IQueryable<ClientUserFile> query, string userId)
    {
        var binPeriod = DateTime.UtcNow.AddDays(-BinPeriodDays);
        // Only files deleted within the last BinPeriodDays count as in the trash; older deletions
        // drop out even if the rows remain. Files deleted definitively wait for the push that
        // tells the server, and are no longer in the trash meanwhile.
        return query.Where(m => m.UserId == userId && m.DeletedAtUtc != null && m.DeletedAtUtc > binPeriod && m.PermanentlyDeletedAtUtc == null);
    }

    public static IQueryable<ClientUserFile> InTrash(this IQueryable<ClientUserFile> query)
    {
        var binPeriod = DateTime.UtcNow.AddDays(-BinPeriodDays);
        return query.Where(m => m.DeletedAtUtc != null && m.DeletedAtUtc > binPeriod && m.PermanentlyDeletedAtUtc == null);
    }

    public static IQueryable<ClientUserFile> NotInTrash(this IQueryable<ClientUserFile> query)
    {
        return query.Where(m => m.DeletedAtUtc == null);
    }

    public static IQueryable<ClientUserFile> ForUserId(this IQueryable<ClientUserFile> query, string userId)
    {
        return query.Where(m => m.UserId == userId);
    }

    /// <summary>
    /// The default name of a new folder, numbered from 2 when taken: with "New folder" and
    /// "New folder (2)" in use, "New folder (3)". Deleted folders are not compared, so their names
    /// can be reused.
    /// </summary>
    public static async Task<string> GetDefaultFolderNameAsync(this IQueryable<ClientUserFolder> query, string userId)
    {
        var folderNames = await query
            .Where(f => f.UserId == userId && f.DeletedAtUtc == null)
            .Select(f => f.Name)
            .ToListAsync();

        var defaultName = MyTabs.NewFolderName;
        var uniqueName = defaultName;
        for (int n = 2; folderNames.Contains(uniqueName); n++)
        {
            uniqueName = $"{defaultName} ({n})";
        }

        return uniqueName;
    }
}

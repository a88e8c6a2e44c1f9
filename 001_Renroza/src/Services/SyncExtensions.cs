using Renroza.Core;
using Renroza.Core.API;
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
        // drop out even if the rows remain.
        return query.Where(m => m.UserId == userId && m.DeletedAtUtc != null && m.DeletedAtUtc > binPeriod);
    }
}

using Microsoft.EntityFrameworkCore;

namespace Renroza.Services.DAL;

/// <summary>
/// Handles database migrations and data migration for LocalDBContext.
/// </summary>
public interface IDatabaseMigrationService
{
    /// <summary>
    /// Gather data to migrate from the current database version to the latest version.
    /// </summary>
    Task<bool> GetDataToMigrateAsync(IEnumerable<string> pendingMigrations);

    /// <summary>
    /// Applies the data gathered by GetDataToMigrateAsync to the given context, so it runs after
    /// that call.
    /// </summary>
    Task MigrateDataAsync(LocalDBContext db);
}

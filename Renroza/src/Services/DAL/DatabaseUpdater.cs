using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Renroza.Services.DAL;

/// <summary>
/// Brings the local database (Paths.LocalDB) to the current model at start. A new database is
/// created from the model, and every migration is recorded as applied since the model already
/// holds them. An existing database gets its pending migrations, with the data gathered before
/// and applied after them when a migration service is given.
/// </summary>
public class DatabaseUpdater
{
    private readonly IDatabaseMigrationService? _migrationService;

    public DatabaseUpdater(IDatabaseMigrationService? migrationService = null)
    {
        _migrationService = migrationService;
    }

    public async Task UpdateAsync()
    {
        Directory.CreateDirectory(Paths.AppDataFolder);

        await using var db = new LocalDBContext();

        if (await db.Database.EnsureCreatedAsync())
        {
            await RecordMigrationsAsAppliedAsync(db);
            return;
        }

        var pendingMigrations = (await db.Database.GetPendingMigrationsAsync()).ToList();
        if (pendingMigrations.Count == 0)
            return;

        bool hasDataToMigrate = _migrationService != null
            && await _migrationService.GetDataToMigrateAsync(pendingMigrations);

        await db.Database.MigrateAsync();

        if (hasDataToMigrate)
            await _migrationService!.MigrateDataAsync(db);
    }

    private static async Task RecordMigrationsAsAppliedAsync(LocalDBContext db)
    {
        var history = db.GetService<IHistoryRepository>();
        await db.Database.ExecuteSqlRawAsync(history.GetCreateIfNotExistsScript());
        foreach (var migrationId in db.Database.GetMigrations())
        {
            var row = new HistoryRow(migrationId, ProductInfo.GetVersion());
            await db.Database.ExecuteSqlRawAsync(history.GetInsertScript(row));
        }
    }
}

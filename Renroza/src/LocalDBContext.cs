/*
 * Entity Framework Core context over a local SQLite file at Paths.LocalDB. Its static helpers
 * create a new context for each operation and dispose it afterwards. QueueAsync passes operations
 * through one semaphore shared by the whole process, so they run one at a time, while ReadAsync
 * takes no lock. OnModelCreating maps the handpan, course, file, folder, logout and key/value
 * tables. Several synced entities keep a current value, a _Base value, a nullable _Remote value
 * and a required _State for fields such as Name, Sha256 and FolderId.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Handpans;
using Renroza.Core.Sync;
using Renroza.Services;
using Renroza.Services.Handpan;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Renroza;

public class LocalDBContext : DbContext
{
    #region Initialization
    /// <summary>
    /// Static, so one semaphore serves every context in the process; its count of 1 lets a single
    /// QueueAsync operation run while others wait. Only QueueAsync acquires it.
    /// </summary>
    private static readonly SemaphoreSlim _writeLock = new(1, 1); // Writes limited to 1 at a time

    /// <summary>
    /// The plain data-source string, without the shared-cache and timeout settings that
    /// OnConfiguring applies.
    /// </summary>
    public static string ConnectionString => "Data Source=" + Paths.LocalDB;

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Configures the connection only when no provider was set earlier, for example by code
        // that supplies its own options.
        if (!optionsBuilder.IsConfigured)
        {
            // Shared cache mode lets connections within this process share one SQLite page cache.
            var connectionStringBuilder = new SqliteConnectionStringBuilder
            {
                DataSource = Paths.LocalDB,
                Cache = SqliteCacheMode.Shared
            };

            var connection = new SqliteConnection(connectionStringBuilder.ToString());
            // Commands created on this connection default to a 5-second timeout.
            connection.DefaultTimeout = 5;

            optionsBuilder.UseSqlite(connection);
        }
    }

    public LocalDBContext() { }

    /// <summary>
    /// Waits for the semaphore, runs the operation on a new context, then releases the semaphore in
    /// finally so that a throwing operation does not leave it held. SemaphoreSlim is not reentrant,
    /// so an operation that calls QueueAsync again would wait forever.
    /// </summary>
    public static async Task QueueAsync(Func<LocalDBContext, Task> operation)
    {
        await _writeLock.WaitAsync();
        try
        {
            // The context is disposed when the try block ends, before finally releases the lock,
            // so the next queued operation never overlaps this disposal.
            await using var db = new LocalDBContext();
            await operation(db);
        }
        finally
        {
            _writeLock.Release();
        }
    }

    /// <summary>
    /// Same sequence as the void overload, but returns the operation's result after the context has
    /// been disposed and the lock released.
    /// </summary>
    public static async Task<T> QueueAsync<T>(Func<LocalDBContext, Task<T>> operation)
    {
        await _writeLock.WaitAsync();
        try
        {
            await using var db = new LocalDBContext();
            return await operation(db);
        }
        finally
        {
            _writeLock.Release();
        }
    }

    /// <summary>
    /// No lock is taken, so a read can run at the same time as a queued write; each call still gets
    /// its own context.
    /// </summary>
    public static async Task ReadAsync(Func<LocalDBContext, Task> operation)
    {
        await using var db = new LocalDBContext();
        await operation(db);
    }

    public static async Task<T> ReadAsync<T>(Func<LocalDBContext, Task<T>> operation)
    {
        await using var db = new LocalDBContext();
        return await operation(db);
    }
    #endregion

    #region Query handlers
    public DbSet<ClientUserHandpan> UserHandpans { get; set; }
    public DbSet<HandpanNote> UserHandpanNotes { get; set; }
    public DbSet<CourseModel> Courses { get; set; }
    public DbSet<ClientUserCourse> UserCourses { get; set; }
    public DbSet<ClientUserFile> Files { get; set; }
    public DbSet<ClientUserFolder> Folders { get; set; }
    public DbSet<LogoutDto> PendingLogouts { get; set; }
    public DbSet<KeyValueModel> KeyValuePairs { get; set; }

    /// <summary>
    /// Static, and neither a DbSet nor mapped, so these entries live only in memory for the process
    /// and are the same list for every context instance.
    /// </summary>
    private static readonly List<string> _filesDuplicatedFromOriginalLastActivity = new();
    private static readonly List<string> _folderDuplicatedFromOriginalLastActivity = new();

    /// <summary>
    /// JSON entries (copy id, user id, last activity of the original) of the files duplicated
    /// during this session; not stored in the database.
    /// </summary>
    public List<string> FilesDuplicatedFromOriginalLastActivity => _filesDuplicatedFromOriginalLastActivity;

    /// <summary>Same as FilesDuplicatedFromOriginalLastActivity, for duplicated folders.</summary>
    public List<string> FolderDuplicatedFromOriginalLastActivity => _folderDuplicatedFromOriginalLastActivity;

    protected override void ConfigureConventions(ModelConfigurationBuilder builder)
    {
        base.ConfigureConventions(builder);
        // Every DateTime property in the model is read and written through UtcDateTimeConverter,
        // with no per-property setup.
        builder.Properties<DateTime>().HaveConversion<UtcDateTimeConverter>();
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Key/value pairs are keyed by Key alone, so saving a second entry with the same Key
        // conflicts with the first instead of adding a row.
        builder.Entity<KeyValueModel>().HasKey(o => o.Key);
        builder.Entity<KeyValueModel>()
            .Property(o => o.Value)
            .IsRequired();

        builder.Entity<LogoutDto>(entity =>
        {
            // Pending logouts are keyed by SessionId, which allows one pending entry per session.
            entity.HasKey(o => o.SessionId);
                                    
            entity.Property(o => o.Secret)
                .IsRequired();
        });

        builder.Entity<ClientUserHandpan>(entity =>
        {
            entity.HasKey(h => h.Id);
            entity.Property(h => h.Id).IsRequired();
            entity.Property(h => h.Name).IsRequired();
            entity.Property(h => h.MutantNotesLayoutId).IsRequired();
            entity.Property(h => h.IsFirstNoteCentered).IsRequired();
            entity.Property(h => h.UpdatedAtUtc).IsRequired();
            entity.Property(h => h.CreatedAtUtc).IsRequired();
            entity.Property(h => h.UserId).IsRequired();
            entity.Property(h => h.IsDeleted).IsRequired();
            entity.Property(h => h.UseCustomNumbering).IsRequired();
            entity.Property(h => h.IsDirty_Metadata).IsRequired();
            entity.Property(h => h.IsDirty_Notes).IsRequired();
            entity.Property(h => h.IsDirty_Creation).IsRequired();
            entity.Property(h => h.NotesHash).IsRequired();
            
            // Notes have no navigation back to the handpan; HandpanId is a required foreign key,
            // and deleting a handpan deletes its notes.
            entity.HasMany(h => h.Notes)
                .WithOne()
                .IsRequired(true)
                .HasForeignKey(n => n.HandpanId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<HandpanNote>(entity =>
        {
            entity.HasKey(h => h.Id);
            entity.Property(h => h.HandpanId).IsRequired();
            entity.Property(h => h.HandpanPart).IsRequired();
            entity.Property(h => h.NoteName).IsRequired();
            entity.Property(h => h.Octave).IsRequired();
            entity.Property(h => h.IsDingPitch).IsRequired();
            entity.Property(h => h.X).IsRequired();
            entity.Property(h => h.Y).IsRequired();
            entity.Property(h => h.Width).IsRequired();
            entity.Property(h => h.Height).IsRequired();
            entity.Property(h => h.Rotation).IsRequired();
            // CustomNotation is the only optional note column.
            entity.Property(h => h.CustomNotation).IsRequired(false);
        });

        builder.Entity<CourseModel>(entity =>
        {
            entity.HasKey(c => c.Id);
            entity.Property(c => c.Author).IsRequired();
            entity.Property(c => c.Name).IsRequired();
            entity.Property(c => c.ReleaseDateUtc).IsRequired();
            entity.Property(c => c.LastUpdatedUtc).IsRequired();
            entity.Property(c => c.LessonsCount).IsRequired();
            entity.Property(c => c.Link).IsRequired();
            entity.Property(c => c.WriteAccess).IsRequired();
            entity.Property(c => c.Hash).IsRequired();
        });

        builder.Entity<ClientUserCourse>(entity =>
        {
            // The composite key allows each course only once per user.
            entity.HasKey(c => new { c.UserId, c.CourseId });
            entity.Property(c => c.UserId).IsRequired();
            entity.Property(c => c.CourseId).IsRequired();
            entity.Property(c => c.CourseAuthor).IsRequired();
            entity.Property(c => c.CourseName).IsRequired();
            entity.Property(c => c.Sha256).IsRequired();
            entity.Property(c => c.Sha256_Base).IsRequired();
            // The _Remote value can be absent, but _Base and _State are always required.
            entity.Property(c => c.Sha256_Remote).IsRequired(false);
            entity.Property(c => c.Sha256_State).IsRequired();
            entity.Property(c => c.FileUpdatedAtUtc).IsRequired();
            entity.Property(c => c.FileUpdatedAtUtc_Remote).IsRequired(false);
        });

        builder.Entity<ClientUserFile>(entity =>
        {
            entity.HasKey(c => c.Id);
            entity.Property(c => c.UserId).IsRequired();
            entity.Property(c => c.LastActivityUtc).IsRequired();
            entity.Property(c => c.IsDirty_Creation).IsRequired();
            entity.Property(c => c.FileUpdatedAtUtc).IsRequired();
            entity.Property(c => c.FileUpdatedAtUtc_Remote).IsRequired(false);
            entity.Property(c => c.IsBundle).IsRequired();
            entity.Property(c => c.Scale).IsRequired();
            entity.Property(c => c.Name).IsRequired();
            entity.Property(c => c.Name_Base).IsRequired();
            entity.Property(c => c.Name_Remote).IsRequired(false);
            entity.Property(c => c.Name_State).IsRequired();
            entity.Property(c => c.Sha256).IsRequired();
            entity.Property(c => c.Sha256_Base).IsRequired();
            entity.Property(c => c.Sha256_Remote).IsRequired(false);
            entity.Property(c => c.Sha256_State).IsRequired();

            // A file with a null FolderId belongs to no folder; all of FolderId's variants are
            // nullable, while FolderId_State is required.
            entity.Property(c => c.FolderId).IsRequired(false);
            entity.Property(c => c.FolderId_Base).IsRequired(false);
            entity.Property(c => c.FolderId_Remote).IsRequired(false);
            entity.Property(c => c.FolderId_State).IsRequired();

            entity.Property(c => c.DeletedAtUtc).IsRequired(false);
            entity.Property(c => c.DeletedAtUpdatedAtUtc).IsRequired();
            entity.Property(c => c.IsDirty_DeletedAt).IsRequired();

            // The folder names are not columns and are not loaded by queries against this table.
            entity.Ignore(c => c.FolderName);
            entity.Ignore(c => c.FolderName_Remote);

            // No delete behavior is set, so EF Core's default for optional relationships applies
            // to files when their folder is removed.
            entity.HasOne(f => f.Folder)
                .WithMany(folder => folder.Files)
                .HasForeignKey(f => f.FolderId)
                .IsRequired(false);
        });


        // Folders have no hash or file-timestamp columns; they add PinnedAtUtc with its own dirty
        // flag, and their Files navigation is configured from the file side.
        builder.Entity<ClientUserFolder>(entity =>
        {
            entity.HasKey(c => c.Id);
            entity.Property(c => c.UserId).IsRequired();
            entity.Property(c => c.CreatedAtUtc).IsRequired();

            entity.Property(c => c.IsDirty_Creation).IsRequired();

            entity.Property(c => c.Name).IsRequired();
            entity.Property(c => c.Name_Base).IsRequired();
            entity.Property(c => c.Name_Remote).IsRequired(false);
            entity.Property(c => c.Name_State).IsRequired();

            entity.Property(c => c.DeletedAtUtc).IsRequired(false);
            entity.Property(c => c.IsDirty_DeletedAt).IsRequired();

            entity.Property(c => c.PinnedAtUtc).IsRequired(false);
            entity.Property(c => c.IsDirty_PinnedAt).IsRequired();

            // FileCount is not stored, so a loaded folder does not get it from the database.
            entity.Ignore(c => c.FileCount);
        });
    }
    #endregion
}

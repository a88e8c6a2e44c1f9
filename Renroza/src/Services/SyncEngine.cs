/*
 * Keeps a user's tablature files and folders in a local database and on disk, and records each
 * local change so the background sync inherited from BackgroundSync can push it. Database writes
 * run inside LocalDBContext.QueueAsync and reads inside ReadAsync. After a successful write, most
 * methods call DebouncePush and raise one of the Action events so listeners can update. Files and
 * folders carry per-field base, remote and state values, and each edit compares the new value with
 * the base to choose Clean, Dirty or a resolved conflict. On login a first sync runs, legacy files
 * are migrated, and then periodic background sync starts.
 */
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.Sync;
using Renroza.Localization;
using Renroza.Services.FileSync;
using Renroza.Services;
using Renroza.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Renroza.Services;

public partial class SyncEngine : BackgroundSync
{
    /// <summary>
    /// Set while the login sync and migration run, and cleared just before FirstSyncEnded fires.
    /// Being volatile, readers on other threads see the latest value without a lock.
    /// </summary>
    public volatile bool IsFirstSyncRunning = false;

    /// <summary>
    /// Used only to delete the per-user last-sync key when local data is cleared.
    /// </summary>
    private readonly KeyValueStore _keyValueStore;

    /// <summary>
    /// The events are plain Action properties, so assigning one replaces its delegate chain. Every
    /// one of them is invoked with ?., so an unset event is simply skipped.
    /// </summary>
    public Action FirstSyncEnded { get; set; }
    public Action<ItemRenamedArgs> FileRenamed { get; set; }
    public Action<ItemRenamedArgs> FolderRenamed { get; set; }
    public Action<ClientUserFolder> FolderCreated { get; set; }
    public Action<List<string>> OnFilesMovedToTrash { get; set; }
    public Action<List<string>> FoldersDeleted { get; set; }
    public Action<FilesMovedArgs> FilesMoved { get; set; }
    public Action<ClientUserFile> FileSaved { get; set; }
    /// <summary>
    /// Receives the file id and the single UTC instant that UpdateLastActivityAsync also writes to
    /// the row and posts to the server.
    /// </summary>
    public Action<string, DateTime> LastActivityChanged { get; set; }
    
    /// <summary>
    /// The base interval is 15 / 60.0 = 0.25 minutes, so background sync runs every 15 seconds once
    /// started.
    /// </summary>
    public SyncEngine(
        SasClient sasClient,
        ApiClient apiClient,
        UserManager userManager,
        KeyValueStore keyValueStore) 
        : base(apiClient, userManager, sasClient, intervalMinutes: 15 / 60.0)
    {
        _keyValueStore = keyValueStore;
    }

    /// <summary>
    /// The inner task is started but not awaited. The caller gets control back after about one
    /// second while the first sync, migration and the start of background sync carry on.
    /// </summary>
    public async Task OnUserLoggedInAsync()
    {
        InternalOnUserLoggedInAsync();
        await Task.Delay(1000);
    }

    private async Task InternalOnUserLoggedInAsync()
    {
        // Order matters here. The flag goes up before SyncNowAsync. Migration runs only after that
        // call completes and reads the user's rows as they then stand. Background sync starts only
        // after the flag is down and FirstSyncEnded has fired.
        IsFirstSyncRunning = true;
        await SyncNowAsync(20);
        await MigrateAsync();
        IsFirstSyncRunning = false;
        FirstSyncEnded?.Invoke();
        StartBackgroundSync();
    }

    /// <summary>
    /// Returns true only when nothing is pending for this user: no unsynced file hash, name, folder,
    /// trash or deletion state or creation, and no unsynced folder name, deletion, pin or creation.
    /// Only then are rows, the last-sync key and the local folder removed.
    /// </summary>
    public async Task<bool> ClearDataIfNothingToPushAsync(string userId)
    {
        // Any exception, from the queries, the key deletion or the folder deletion, is reported
        // and turns into false.
        try
        {
            bool needsPush = false;
            // needsPush is assigned inside the queued call and read again after it completes, to
            // decide whether the disk folder goes too.
            await LocalDBContext.QueueAsync(async db =>
            {
                // A file with PermanentlyDeletedAtUtc set counts as pending even when all of its
                // state fields are Clean.
                bool filesNeedsPush = await db.Files.AsNoTracking()
                    .Where(c => c.UserId == userId && (c.Sha256_State != MetadataState.Clean || c.IsDirty_Creation
                        || c.Name_State != MetadataState.Clean || c.FolderId_State != MetadataState.Clean || c.IsDirty_DeletedAt || c.PermanentlyDeletedAtUtc != null))
                    .AnyAsync();

                bool foldersNeedsPush = await db.Folders.AsNoTracking()
                    .Where(c => c.UserId == userId && (c.Name_State != MetadataState.Clean || c.IsDirty_DeletedAt || c.IsDirty_Creation || c.IsDirty_PinnedAt))
                    .AnyAsync();

                needsPush = filesNeedsPush || foldersNeedsPush;

                if (!needsPush)
                {
                    // ExecuteDeleteAsync deletes in the database directly, without loading or
                    // tracking rows, so no SaveChangesAsync is needed for these removals.
                    await db.Files.Where(c => c.UserId == userId).ExecuteDeleteAsync();
                    await db.Folders.Where(c => c.UserId == userId).ExecuteDeleteAsync();

                    string lastSyncKey = KeyValueStore.Key_SyncEngine_LastSync(userId);
                    // Passing db lets the key deletion use the same context as the row deletions
                    // above.
                    await _keyValueStore.DeleteAsync(lastSyncKey, db);
                }
            }).ConfigureAwait(false);

            if (!needsPush)
            {
                // The folder is removed only after the queued call returns, and only when nothing
                // was pending. Recursive deletion takes every tablature file stored for the user.
                string userTablaturesFolder = Paths.UserTablaturesFolder(userId);
                if (Directory.Exists(userTablaturesFolder))
                {
                    Directory.Delete(userTablaturesFolder, recursive: true);
                }
            }

            return !needsPush;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Brings tablatures from the legacy folder into the current user's data. It backs up top-level
    /// files once, then commits each .pan file that has no matching row or whose creation time
    /// differs from that row. It then deletes the legacy folder and schedules a push if anything
    /// was committed. Errors are reported, not thrown.
    /// </summary>
    private async Task MigrateAsync()
    {
        try
        {
            var oldPath = Paths.Legacy_OldTablatureFolder();
            // Once the legacy folder is gone, as it is after a completed run, this returns at
            // once.
            if (!Directory.Exists(oldPath)) return;

            // The search includes subfolders, so nested .pan files are migrated too.
            var allFiles = Directory.EnumerateFiles(oldPath, "*.pan", SearchOption.AllDirectories).ToList();
            // A legacy folder holding no .pan files is deleted without any backup.
            if (allFiles.Count == 0)
            {
                Directory.Delete(oldPath, true);
                return;
            }

            // Example: ".../Renroza Tablatures" becomes ".../Renroza Tablatures Backup". If the
            // text is absent, the path is unchanged and already exists, so no backup is made.
            var backupPath = oldPath.Replace("Renroza Tablatures", "Renroza Tablatures Backup");

            if (!Directory.Exists(backupPath))
            {
                // Only files directly in the legacy folder are copied, not subfolders, and
                // existing copies are overwritten. A failure here is reported but does not stop
                // the migration.
                try
                {
                    Directory.CreateDirectory(backupPath);
                    var directory = new DirectoryInfo(oldPath);
                    foreach (var file in directory.GetFiles())
                    {
                        string newFilePath = Path.Combine(backupPath, file.Name);
                        file.CopyTo(newFilePath, true);
                    }
                }
                catch (Exception bex)
                {
                    bex.Report();
                }
            }

            var userId = _userManager.UserId;
            // Only names without extension are kept, so a file in a subfolder is matched by name
            // exactly like a top-level one.
            var fileNames = allFiles.Select(f => Path.GetFileNameWithoutExtension(f)).ToList();

            // A snapshot of id, name and folder id (Item1, Item2, Item3) for every row of the
            // user, taken once before the loop.
            var dbFiles = await LocalDBContext.ReadAsync(async db =>
            {
                return await db.Files
                    .AsNoTracking()
                    .Where(f => f.UserId == userId)
                    .Select(f => new FileIndexEntry<string, string, string>(f.Id, f.Name, f.FolderId))
                    .ToListAsync();
            });

            bool shouldPush = false;
            await Task.Run(async () =>
            {
                await LocalDBContext.QueueAsync(async db =>
                {
                    foreach (var fileName in fileNames)
                    {
                        try
                        {
                            // Names match ignoring case and the first match wins. For example,
                            // "Blues.pan" matches a row named "blues".
                            var existingFile = dbFiles
                                .FirstOrDefault(r => r.Item2.Equals(fileName, StringComparison.OrdinalIgnoreCase));

                            var needsUpload = existingFile == null;
                            if (!needsUpload) // possibly duplicated file
                            {
                                // The stored creation time, in Unix seconds, is read from the live
                                // table by id, not from the snapshot.
                                long? uploadedDbFileTs = db.Files
                                    .Where(r => r.Id == existingFile!.Item1)
                                    .Select(r => r.CreationUtc.ToUnixTimeSeconds())
                                    .FirstOrDefault();

                                long? localFileTs = null;
                                // The path is rebuilt from the legacy root. If no file of that
                                // name sits at the top level, or its header can't be read,
                                // localFileTs stays null.
                                var localFilePath = Path.Combine(oldPath, fileName + ".pan");
                                if (File.Exists(localFilePath))
                                {
                                    using var fs = File.Open(localFilePath, FileMode.Open);
                                    var ber = PanFiles.ReadBenTablatureFile(fs);
                                    if (ber.IsSuccess)
                                        localFileTs = ber.Value.BendBon20180307.CreatedTimestamp;
                                }
                                // Example: a stored 1700000000 and a local header of 1700000000
                                // mean no upload. Any difference, or a null local value, queues a
                                // commit.
                                needsUpload = localFileTs != uploadedDbFileTs;
                            }

                            // A matched row is committed with its own name and folder. An
                            // unmatched name is committed with a null folder, which is the root.
                            if (needsUpload)
                            {
                                shouldPush = true;
                                if (existingFile != null)
                                    await CommitFileAsync(db, userId, existingFile.Item2, existingFile.Item3);
                                else
                                    await CommitFileAsync(db, userId, fileName, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is reported and the loop moves on to the next
                            // name.
                            ex.Report();
                        }
                    }

                    // The legacy folder is deleted inside the queued call after the loop, however
                    // many files committed. The backup folder made earlier is separate and stays.
                    Directory.Delete(oldPath, true); // delete old folder
                });
            }).ConfigureAwait(false);

            if (shouldPush)
            {
                // The push and StateChanged happen only when at least one file was committed.
                DebouncePush(false);
                StateChanged?.Invoke();
            }
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }

    /// <summary>
    /// Returns the user's folders that are not marked deleted, each with FileCount filled from a
    /// second grouped query.
    /// </summary>
    public async Task<List<ClientUserFolder>> GetNonDeletedFoldersAsync()
    {
        var result = await LocalDBContext.ReadAsync(async db =>
        {
            var userId = _userManager.UserId;
            var folders = await db.Folders.AsNoTracking()
                .Where(c => c.UserId == userId && !c.DeletedAtUtc.HasValue)
                .ToListAsync();

            // FileCount is no column: each folder counts its files outside the trash.
            var counts = await db.Files.AsNoTracking()
                .Where(f => f.UserId == userId && f.FolderId != null && !f.DeletedAtUtc.HasValue)
                .GroupBy(f => f.FolderId)
                .Select(g => new { FolderId = g.Key, Count = g.Count() })
                .ToListAsync();

            // A folder absent from the grouped counts gets 0. For example, counts {A: 3} give A a
            // FileCount of 3 and any other folder 0.
            foreach (var folder in folders)
                folder.FileCount = counts.FirstOrDefault(c => c.FolderId == folder.Id)?.Count ?? 0;

            return folders;
        }).ConfigureAwait(false);

        return result;
    }

    public async Task<string> GetFolderNameAsync(string folderId)
    {
        // A null, empty or whitespace id returns "" without a query. An unknown id also gives "".
        if (string.IsNullOrWhiteSpace(folderId) || string.IsNullOrEmpty(folderId))
            return string.Empty;

        var result = await LocalDBContext.ReadAsync(async db =>
        {
            var folderName = await db.Folders.AsNoTracking()
                .Where(f => f.Id == folderId)
                .Select(f => f.Name)
                .FirstOrDefaultAsync();

            return folderName ?? string.Empty;
        }).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Folder view models get DummyFolderActions and are sorted before the default folder is added,
    /// so the default folder always sits first whatever the sort.
    /// </summary>
    public async Task<List<FolderViewModel>> GetFolderViewModels(FolderSortOption sortOption, bool addDefaultFolder = true)
    {
        var dummy = new DummyFolderActions();

        var userFolders = await GetNonDeletedFoldersAsync();
        var folders = userFolders
            .Select(f => new FolderViewModel(f, dummy))
            .ToList();

        var orderedFolders = SortOptionHelpers.Sort(sortOption, folders).ToList();

        if (addDefaultFolder)
        {
            // The default folder's count is every non-trashed file of the user, including files
            // that sit inside folders.
            int count = await GetNonDeletedFilesCountAsync();
            FolderViewModel defaultFolder = FolderViewModel.GetDefaultFolder(count);
            orderedFolders.Insert(0, defaultFolder);
        }

        return orderedFolders;
    }

    /// <summary>
    /// Returns the user's files outside the trash, optionally limited to one folder and to names
    /// containing searchText.
    /// </summary>
    public async Task<List<ClientUserFile>> GetNonDeletedFilesAsync(string searchText, bool useFolderFilter, string folderId)
    {
        var result = await LocalDBContext.ReadAsync(async db =>
        {
            var userId = _userManager.UserId;
            var query = db.Files.AsNoTracking()
                .ForUserId(userId)
                .NotInTrash();

            if (useFolderFilter)
                query = query.Where(f => f.FolderId == folderId);

            // Both sides are lowercased, so the search ignores case. For example, "rock" matches
            // "Hard ROCK".
            if (!string.IsNullOrWhiteSpace(searchText))
                query = query.Where(f => f.Name.ToLower().Contains(searchText.ToLower()));

            // Include loads each file's Folder so FolderName can be filled after the query. A file
            // with no folder gets "".
            var files = await query.Include(f => f.Folder).ToListAsync();
            // folder name isn't an actual db column and is populated via join only
            foreach (var file in files)
                file.FolderName = file.Folder?.Name ?? "";
            return files;
        }).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Returns the user's trashed files, with the same optional case-insensitive name search. Only
    /// the Folder navigation is loaded here; FolderName is not set.
    /// </summary>
    public async Task<List<ClientUserFile>> GetDeletedFilesAsync(string searchText)
    {
        var result = await LocalDBContext.ReadAsync(async db =>
        {
            var userId = _userManager.UserId;
            // The folder comes along so the trash can show its name.
            var query = db.Files.AsNoTracking()
                .Include(f => f.Folder)
                .ForUserId(userId)
                .InTrash();

            if (!string.IsNullOrWhiteSpace(searchText))
                query = query.Where(f => f.Name.ToLower().Contains(searchText.ToLower()));

            return await query.ToListAsync();
        }).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Both counts run in one read. Any exception is swallowed, so the result keeps whatever was
    /// set before the failure and the initial values for the rest.
    /// </summary>
    public async Task<TabsCount> GetTabsCountAsync()
    {
        var count = new TabsCount();
        var userId = _userManager.UserId;

        try
        {
            await LocalDBContext.ReadAsync(async db =>
            {
                count.NonDeleted = await db.Files.ForUserId(userId).NotInTrash().CountAsync();
                count.Deleted = await db.Files.ForUserId(userId).InTrash().CountAsync();
            }).ConfigureAwait(false);
        }
        catch (Exception) { }

        return count;
    }

    /// <summary>
    /// Counts the user's files whose DeletedAtUtc is null; this is the figure shown on the default
    /// folder.
    /// </summary>
    public async Task<int> GetNonDeletedFilesCountAsync()
    {
        var count = await LocalDBContext.ReadAsync(async db =>
        {
            var userId = _userManager.UserId;
            return await db.Files.AsNoTracking()
                .Where(c => c.UserId == userId && !c.DeletedAtUtc.HasValue)
                .CountAsync();
        }).ConfigureAwait(false);

        return count;
    }

    public async Task<int> GetDeletedFilesCountAsync()
    {
        var result = await LocalDBContext.ReadAsync(async db =>
        {
            var userId = _userManager.UserId;
            return await db.Files.AsNoTracking()
                .InTrash(userId)
                .CountAsync();
        }).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Creates a folder row for the current user and returns it, or null after a reported failure;
    /// in that case there is no push and no event.
    /// </summary>
    public async Task<ClientUserFolder?> CreateFolderAsync(string folderName = null)
    {
        try
        {
            var newFolder = await LocalDBContext.QueueAsync(async db =>
            {
                var userId = _userManager.UserId;

                // A null or empty name is replaced by GetDefaultFolderNameAsync, by assigning to
                // the captured parameter inside the queued call.
                if (string.IsNullOrEmpty(folderName))
                    folderName = await db.Folders.AsNoTracking()
                        .GetDefaultFolderNameAsync(userId);

                var entity = ClientUserFolder.New(folderName, userId);
                db.Folders.Add(entity);
                await db.SaveChangesAsync();
                return entity;
            });

            // The push and FolderCreated run only after the queued save has completed.
            DebouncePush();

            FolderCreated?.Invoke(newFolder);

            return newFolder;
        }
        catch (Exception ex)
        {
            ex.Report();
            return null;
        }
    }

    /// <summary>
    /// Name_Base holds the last synced name and Name_Remote a server rename not yet applied.
    /// Example: base "Rock", server renamed to "Jazz" (a conflict). Renaming locally to "Jazz"
    /// clears the remote value and marks Dirty. Renaming back to "Rock" returns to Clean.
    /// Any other name keeps the remote state as it is.
    /// </summary>
    public async Task<bool> RenameFolderAsync(string id, string newName)
    {
        try
        {
            await LocalDBContext.QueueAsync(async db =>
            {
                // The folder is looked up by primary key alone and stays tracked, so the edits
                // below are saved by SaveChangesAsync.
                var folder = await db.Folders.FindAsync(id);
                folder.Name = newName;
                if (folder.Name == folder.Name_Base) // back to synced state
                {
                    folder.Name_Remote = null;
                    folder.Name_State = MetadataState.Clean;
                }
                else if (folder.Name_State is MetadataState.Clean or MetadataState.Dirty)
                {
                    // start or keep track
                    folder.Name_State = MetadataState.Dirty;
                }
                else if (folder.Name_State is MetadataState.Conflict_KeepRemote or MetadataState.Conflict_PendingDecision) // could be solved
                {
                    // check against remote meanwhile the sync engine has not processed it
                    if (folder.Name == folder.Name_Remote)
                    {
                        folder.Name_Remote = null;
                        folder.Name_State = MetadataState.Dirty;
                    }
                }

                await db.SaveChangesAsync();
            });

            DebouncePush();

            // The event carries the requested name even when the state logic above left a conflict
            // in place.
            FolderRenamed?.Invoke(new ItemRenamedArgs { Id = id, NewName = newName });

            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// There is no catch here, so a failure propagates to the caller and neither the event nor the
    /// push runs. Files are detached before each folder row is marked deleted, and everything is
    /// saved in one SaveChangesAsync.
    /// </summary>
    public async Task<bool> DeleteFoldersAsync(List<string> folderIds, bool deleteFiles)
    {
        var operationSucceeded = await LocalDBContext.QueueAsync(async db =>
        {
            string userId = _userManager.UserId;
            for (int i = 0; i < folderIds.Count; i++)
            {
                var folderId = folderIds[i];
                // The folder's files are handled first, in the same context, so the single
                // SaveChangesAsync writes file and folder changes together.
                await InternalDeleteFolderAsync(folderId, userId, db, deleteFiles);

                // The folder is marked deleted rather than removed, so the push can tell the server;
                // the row goes once the server has it.
                var entity = await db.Folders.FindAsync(folderId);
                if (entity != null)
                {
                    // DeletedAtUpdatedAtUtc takes the same instant. IsDirty_DeletedAt makes
                    // ClearDataIfNothingToPushAsync treat the folder as pending until it is
                    // pushed.
                    entity.DeletedAtUtc = DateTime.UtcNow;
                    entity.DeletedAtUpdatedAtUtc = entity.DeletedAtUtc.Value;
                    entity.IsDirty_DeletedAt = true;
                }
            }

            await db.SaveChangesAsync();
            return true;
        });

        if (operationSucceeded)
        {
            // The event receives the full requested list, including ids that had no folder row.
            FoldersDeleted?.Invoke(folderIds);
            DebouncePush();
        }

        return operationSucceeded;
    }

    /// <summary>
    /// Files currently in the folder go back to the root with their folder metadata reset to
    /// Clean. Files whose last synced folder was this one but were moved locally only lose that
    /// base. If their current folder is the root, they are also marked Clean.
    /// </summary>
    private async Task InternalDeleteFolderAsync(string folderId, string userId, LocalDBContext db, bool deleteFiles = false)
    {
        // An empty id returns without changing anything.
        if (string.IsNullOrEmpty(folderId))
            return;

        // The matched rows are tracked, so the changes below are written by the caller's
        // SaveChangesAsync.
        var files = await db.Files
            .Where(f => f.UserId == userId && (f.FolderId == folderId || f.FolderId_Base == folderId))
            .ToListAsync()
            .ConfigureAwait(false);

        DateTime now = DateTime.UtcNow;
        foreach (var item in files)
        {
            if (item.FolderId == folderId)
            {
                item.FolderId = null;
                item.FolderId_Base = null;
                item.FolderId_Remote = null;
                item.FolderId_State = MetadataState.Clean;
            }
            else if (item.FolderId_Base == folderId)
            {
                // Example: base F with current folder G means only the base becomes null and the
                // state is left as it was, since G still differs.
                item.FolderId_Base = null;
                if (item.FolderId == null)
                {
                    item.FolderId_Remote = null;
                    item.FolderId_State = MetadataState.Clean;
                }
            }

            // This applies to every matched row, including files linked only through
            // FolderId_Base. Files already in the trash keep their original deletion times.
            if (deleteFiles && !item.DeletedAtUtc.HasValue)
            {
                item.DeletedAtUtc = now;
                item.DeletedAtUpdatedAtUtc = now;
                item.IsDirty_DeletedAt = true;
            }
        }
    }

    /// <summary>
    /// Copies each listed folder and its files into a new folder with a default name, and returns
    /// the new folders. It returns null if any file copy fails, in which case nothing is saved and
    /// the copies already on disk are removed.
    /// </summary>
    public async Task<List<ClientUserFolder>?> DuplicateFoldersAsync(List<string> ids)
    {
        List<ClientUserFile> copiedFiles = [];
        List<ClientUserFolder> duplicatedFolders = [];

        string userId = _userManager.UserId;

        try
        {
            await LocalDBContext.QueueAsync(async db =>
            {
                foreach (var id in ids)
                {
                    // The default name is fetched for each id before the original folder is even
                    // checked.
                    string newName = await db.Folders.AsNoTracking()
                        .GetDefaultFolderNameAsync(userId);

                    var originalFolder = await db.Folders.AsNoTracking()
                        .FirstOrDefaultAsync(c => c.UserId == userId && c.Id == id);

                    // An id that is missing or belongs to another user is skipped.
                    if (originalFolder is null)
                        continue;

                    var lastActivity = DateTime.UtcNow;

                    // create new and duplicated folder
                    var newFolder = ClientUserFolder.New(newName, userId);

                    // duplicate files of original folder into new folder
                    var originalFiles = await db.Files.AsNoTracking()
                        .Where(f => f.FolderId == originalFolder.Id)
                        .ToListAsync();

                    var newFiles = new List<ClientUserFile>();
                    foreach (var originalFile in originalFiles)
                    {
                        // Every copy keeps its source name, moves into the new folder and shares
                        // one lastActivity instant per folder.
                        ClientUserFile duplicatedFile = TryCopyFile(originalFile, originalFile.Name, newFolder.Id, lastActivity);
                        if (duplicatedFile is null)
                            throw new NullReferenceException();

                        newFiles.Add(duplicatedFile);
                        copiedFiles.Add(duplicatedFile);
                    }

                    // The copies of trashed files stay in the trash, so only the others count.
                    newFolder.FileCount = newFiles.Count(f => f.DeletedAtUtc == null);
                    // The key is the JSON form of the new folder id, the user id and the original
                    // folder's last activity. It is added to
                    // FolderDuplicatedFromOriginalLastActivity.
                    string originallastActivityKey = JsonHelpers.ToJson(new FileIndexEntry<string, string, DateTime>(newFolder.Id, userId, originalFolder.LastActivityUtc));

                    db.Folders.Add(newFolder);
                    db.FolderDuplicatedFromOriginalLastActivity.Add(originallastActivityKey);

                    foreach (var newFile in newFiles)
                        db.Files.Add(newFile);

                    duplicatedFolders.Add(newFolder);
                }

                await db.SaveChangesAsync();
                return duplicatedFolders;
            });

            // No FolderCreated event is raised here; the caller gets the list of new folders
            // instead.
            DebouncePush(false);

            return duplicatedFolders;
        }
        catch (Exception ex)
        {
            ex.Report();
            // TryCopyFile has already removed its own partial file on failure, so copiedFiles
            // holds only the copies that succeeded.
            foreach (var file in copiedFiles)
                DeleteFileFromDisk(file);

            return null;
        }
    }

    /// <summary>
    /// Pinning an already pinned folder, or unpinning an unpinned one, changes nothing. An existing
    /// PinnedAtUtc is kept and the dirty flag is not set.
    /// </summary>
    public async Task<bool> PinFolderAsync(string folderId, bool isPinned)
    {
        try
        {
            var now = DateTime.UtcNow;
            await LocalDBContext.QueueAsync(async db =>
            {
                var entity = await db.Folders.FirstOrDefaultAsync(c => c.Id == folderId);

                if (!entity.PinnedAtUtc.HasValue && isPinned)
                {
                    entity.PinnedAtUtc = now;
                    entity.IsDirty_PinnedAt = true;
                }

                // The two checks cannot both fire, because the first leaves PinnedAtUtc set only
                // when isPinned is true.
                if (entity.PinnedAtUtc.HasValue && !isPinned)
                {
                    entity.PinnedAtUtc = null;
                    entity.IsDirty_PinnedAt = true;
                }

                await db.SaveChangesAsync();
            });

            DebouncePush();
            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Reads straight from the file path for the current user and file id, without touching the
    /// database or creating any directory.
    /// </summary>
    public PanFileResult OpenFile(string localFileId)
    {
        string file_path = GetFilePath(_userManager.UserId, localFileId, createFolder: false);
        return PanFileReader.ReadFromPath(file_path);
    }

    public async Task UpdateLastActivityAsync(string localFileId)
    {
        // The instant is taken once, so the row, the event and the server post all carry the same
        // value.
        var now = DateTime.UtcNow;

        try
        {
            await LocalDBContext.QueueAsync(async db =>
            {
                // The row is loaded untracked; Update then attaches it and marks every column
                // modified, so the whole row is written back.
                var file = await db.Files.AsNoTracking().FirstAsync(f => f.Id == localFileId);
                file.LastActivityUtc = now;
                db.Files.Update(file);
                await db.SaveChangesAsync();
            });
        }
        catch  { /* so the activity is sent up to server even if the local database query fails */ }

        // The event fires even when the local update threw and was ignored.
        LastActivityChanged?.Invoke(localFileId, now);

        // The post is started without being awaited, so the method returns without waiting for the
        // server.
        _ = _apiClient.PostAsync("api/cloud/files/update-last-activity", new LastActivityUpdateDto() { Id = localFileId, LastActivityUtc = now});
    }

    /// <summary>
    /// Applies the same Name, Name_Base and Name_Remote rules as RenameFolderAsync, but only to a
    /// file of the current user.
    /// </summary>
    public async Task<bool> RenameFileAsync(string id, string newName)
    {
        try
        {
            await LocalDBContext.QueueAsync(async db =>
            {
                var file = await db.Files.FirstOrDefaultAsync(f => f.UserId == _userManager.UserId && f.Id == id);
                file.Name = newName;
                if (file.Name == file.Name_Base) // back to synced state
                {
                    file.Name_Remote = null;
                    file.Name_State = MetadataState.Clean;
                }
                else if (file.Name_State is MetadataState.Clean or MetadataState.Dirty)
                {
                    // start or keep track
                    file.Name_State = MetadataState.Dirty;
                }
                else if (file.Name_State is MetadataState.Conflict_KeepRemote or MetadataState.Conflict_PendingDecision) // could be solved
                {
                    // check against remote meanwhile the sync engine has not processed it
                    if (file.Name == file.Name_Remote)
                    {
                        file.Name_State = MetadataState.Dirty;
                        file.Name_Remote = null;
                    }
                }

                await db.SaveChangesAsync();
            });

            DebouncePush();

            FileRenamed?.Invoke(new ItemRenamedArgs { Id = id, NewName = newName });

            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Moves the listed files into the trash by marking them deleted, then schedules a push and
    /// updates the conflict count.
    /// </summary>
    public async Task<bool> MoveFilesToTrashAsync(List<string> fileIds)
    {
        try
        {
            await LocalDBContext.QueueAsync(async db =>
            {
                var userId = _userManager.UserId;
                // Files already in the trash are left out, so their deletion times are not moved
                // forward.
                var filesToDeleted = await db.Files.AsNoTracking()
                    .Where(c => c.DeletedAtUtc == null && fileIds.Contains(c.Id))
                    .ToListAsync();

                DateTime now = DateTime.UtcNow;
                foreach (var file in filesToDeleted)
                {
                    file.DeletedAtUtc = now;
                    file.DeletedAtUpdatedAtUtc = now;
                    file.IsDirty_DeletedAt = true;
                    // Update marks each untracked row modified so SaveChangesAsync writes the new
                    // deletion fields.
                    db.Files.Update(file);
                }

                await db.SaveChangesAsync();
            });

            DebouncePush();
            // The conflict count is refreshed only after the queued save has completed.
            await OnConflictsCountChangedAsync();

            // The event gets the full requested list, including ids that were skipped because they
            // were already trashed.
            OnFilesMovedToTrash?.Invoke(fileIds);

            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Folder moves follow the rename rules on FolderId, FolderId_Base and FolderId_Remote.
    /// </summary>
    public async Task<bool> MoveFilesAsync(List<string> ids, string toFolderId)
    {
        try
        {
            var userId = _userManager.UserId;

            // An empty id becomes null so a file moved back to the root compares equal to a null
            // FolderId_Base and returns to Clean.
            if (string.IsNullOrEmpty(toFolderId))
                toFolderId = null;

            await LocalDBContext.QueueAsync(async db =>
            {
                var filesToMove = await db.Files.AsNoTracking()
                    .Where(c => c.UserId == userId && ids.Contains(c.Id))
                    .ToListAsync();

                foreach (var file in filesToMove)
                {
                    file.FolderId = toFolderId;
                    // Example: base A, moved to B, becomes Dirty; moved back to A, it becomes
                    // Clean with Remote cleared. In a conflict with remote C, moving to C clears
                    // Remote and sets Dirty.
                    if (file.FolderId == file.FolderId_Base) // back to synced state
                    {
                        file.FolderId_Remote = null;
                        file.FolderId_State = MetadataState.Clean;
                    }
                    else if (file.FolderId_State is MetadataState.Clean or MetadataState.Dirty)
                    {
                        // start or keep track
                        file.FolderId_State = MetadataState.Dirty;
                    }
                    else if (file.FolderId_State is MetadataState.Conflict_KeepRemote or MetadataState.Conflict_PendingDecision) // could be solved
                    {
                        // check against remote meanwhile the sync engine has not processed it
                        if (file.FolderId == file.FolderId_Remote)
                        {
                            file.FolderId_Remote = null;
                            file.FolderId_State = MetadataState.Dirty;
                        }
                    }
                    db.Files.Update(file);
                }

                await db.SaveChangesAsync();
            });

            DebouncePush();

            // A move to the root reports NewFolderId as null.
            FilesMoved?.Invoke(new FilesMovedArgs { FileIds = ids, NewFolderId = toFolderId });

            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Copies each listed file and returns the copies. It returns null if any copy fails, in which
    /// case nothing is saved and the copies already on disk are removed.
    /// </summary>
    public async Task<List<ClientUserFile>?> DuplicateFilesAsync(IEnumerable<string> ids, bool keepSameFolder, string destinationFolderId = null)
    {
        List<ClientUserFile> copiedFiles = [];
        try
        {
            var userId = _userManager.UserId;

            await LocalDBContext.QueueAsync(async db =>
            {
                foreach (var id in ids)
                {
                    // The source is found by id alone, and a missing id is skipped.
                    var file = await db.Files.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
                    if (file is null)
                        continue;

                    string finalFolderId;
                    // destinationFolderId is used only when keepSameFolder is false; null there
                    // places the copy at the root.
                    if (keepSameFolder)
                        finalFolderId = file.FolderId;
                    else
                        finalFolderId = destinationFolderId;

                    var thisLastActivity = DateTime.UtcNow;
                    ClientUserFile duplicatedFile = TryCopyFile(file, file.Name, finalFolderId, thisLastActivity);
                    if (duplicatedFile is null)
                        throw new NullReferenceException();

                    // The key is the JSON form of the copy's id, the user id and the source file's
                    // last activity.
                    string originallastActivityKey = JsonHelpers.ToJson(new FileIndexEntry<string, string, DateTime>(duplicatedFile.Id, userId, file.LastActivityUtc));
                    db.FilesDuplicatedFromOriginalLastActivity.Add(originallastActivityKey);

                    db.Files.Add(duplicatedFile);
                    copiedFiles.Add(duplicatedFile);
                }

                // FolderName is filled only after the save, with one lookup for each copy that has
                // a folder.
                await db.SaveChangesAsync();

                // folder name isn't an actual db column and is populated via join only
                foreach (var copy in copiedFiles.Where(f => !string.IsNullOrEmpty(f.FolderId)))
                    copy.FolderName = await db.Folders.AsNoTracking()
                        .Where(f => f.Id == copy.FolderId)
                        .Select(f => f.Name)
                        .FirstOrDefaultAsync() ?? "";
                return copiedFiles;
            });

            DebouncePush();

            return copiedFiles;
        }
        catch (Exception ex)
        {
            ex.Report();

            foreach (var file in copiedFiles)
                DeleteFileFromDisk(file);

            return null;
        }
    }

    /// <summary>
    /// Builds a copy's metadata and copies its file on disk. It returns null if the disk copy
    /// fails; the row is not added here, as callers add it.
    /// </summary>
    private ClientUserFile? TryCopyFile(ClientUserFile file, string? newName, string? newFolderId, DateTime lastActivity)
    {
        var newFile = ClientUserFile.Copy(file, newName, newFolderId);
        newFile.LastActivityUtc = lastActivity;

        var orig_file_path = GetFilePath(file, createFolder: false);
        var dest_file_path = GetFilePath(newFile, createFolder: true);
        // While a file already exists at the destination, the copy gets a fresh Guid id, so an
        // existing file is never overwritten by a clash.
        while (File.Exists(dest_file_path))
        {
            newFile.Id = Guid.NewGuid().ToString();
            dest_file_path = GetFilePath(newFile, createFolder: false);
        }

        try
        {
            File.Copy(orig_file_path, dest_file_path, overwrite: true);
            return newFile;
        }
        catch
        {
            // A partial destination file is removed before null is returned.
            DeleteFileFromDisk_BestEffort(dest_file_path);
            return null;
        }
    }

    /// <summary>
    /// Copies the current user's file to toPath, overwriting any file there. A failure is reported
    /// and returned as a localized error.
    /// </summary>
    public EmptyResult ExportFile(string fileId, string toPath)
    {
        try
        {
            string filePath = GetFilePath(_userManager.UserId, fileId, createFolder: false);
            File.Copy(filePath, toPath, overwrite: true);
            return EmptyResult.Success();
        }
        catch (Exception ex)
        {
            ex.Report();
            return EmptyResult.Failure(MyTabs.FileExplorer_Error_Export);
        }
    }

    public async Task<List<ClientUserFile>?> ImportFilesAsync(List<string> paths, string? folderId)
    {
        // A null or empty list returns an empty list without touching disk or database.
        if (paths is null || paths.Count == 0)
            return [];

        // An empty folder id becomes null, so imports land at the root.
        if (string.IsNullOrEmpty(folderId))
            folderId = null;

        try
        {
            List<ClientUserFile> imported = [];

            var tablaturesFolder = Paths.UserTablaturesFolder(_userManager.UserId);
            if (!Directory.Exists(tablaturesFolder))
                Directory.CreateDirectory(tablaturesFolder);

            await LocalDBContext.QueueAsync(async db =>
            {
                foreach (var path in paths)
                {
                    try
                    {
                        // The row is named after the file name without extension. For example,
                        // "tabs/Riff.pan" gives "Riff".
                        var name = Path.GetFileNameWithoutExtension(path);
                        var newFile = ClientUserFile.New(name, folderId, _userManager.UserId);
                        var fileResult = PanFileReader.ReadFromPath(path);
                        if (!fileResult.IsSuccess)
                        {
                            // An unreadable file is reported and skipped; the rest of the batch
                            // goes on.
                            fileResult.Report();
                            continue;
                        }

                        await InternalSaveFileAsync(fileResult.Value, newFile, db);
                        imported.Add(newFile);
                    }
                    catch (Exception ex)
                    {
                        ex.Report();
                    }
                }
            });

            // The push is scheduled only when at least one file was imported. No FileSaved event
            // is raised for imports.
            if (imported.Count > 0)
                DebouncePush(false);

            return imported;
        }
        catch (Exception ex)
        {
            ex.Report();
            // null means setup or the queued call failed, while an empty list means nothing was
            // imported.
            return null;
        }
    }

    private void DeleteFileFromDisk(ClientUserFile file)
    {
        // The path is computed without creating any directory, then deleted on a best-effort
        // basis.
        var filePath = GetFilePath(file, createFolder: false);
        DeleteFileFromDisk_BestEffort(filePath);
    }

    private string GetFilePath(ClientUserFile file, bool createFolder)
    {
        return GetFilePath(file.UserId, file.Id, createFolder);
    }

    /// <summary>
    /// The path depends only on the user id and file id. With createFolder, a missing parent
    /// directory is created first.
    /// </summary>
    private string GetFilePath(string userId, string fileId, bool createFolder)
    {
        var file_path = Paths.UserTablatureFilePath(userId, fileId);

        if (createFolder)
        {
            var folder = Path.GetDirectoryName(file_path);
            if (folder != null && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        return file_path;
    }

    /// <summary>
    /// Creates a new file row with the given name and folder and saves its content. folderId is
    /// passed on as given, not turned into null when empty.
    /// </summary>
    public async Task<ClientUserFile?> SaveNewFileAsync(PanFile content, string fileName, string folderId)
    {
        try
        {
            var userId = _userManager.UserId;
            var newFile = await LocalDBContext.QueueAsync(async db =>
            {
                var metadata = ClientUserFile.New(fileName, folderId, userId);
               return await InternalSaveFileAsync(content, metadata, db);
            });

            DebouncePush();

            // FileSaved carries the row returned by InternalSaveFileAsync.
            FileSaved?.Invoke(newFile);

            return newFile;
        }
        catch (Exception ex)
        {
            ex.Report();
            return null;
        }
    }

    public async Task<ClientUserFile?> SaveFileAsync(PanFile content, string fileId)
    {
        try
        {
            var newFile = await LocalDBContext.QueueAsync(async db =>
            {
                var userId = _userManager.UserId;
                // An unknown id falls back to a new row named after content.Content.Name at the
                // root, so saving an unknown id creates a file instead of failing.
                var metadata = (await db.Files.FindAsync(fileId)) ?? ClientUserFile.New(content.Content.Name, null, userId);
                return await InternalSaveFileAsync(content, metadata, db);
            });

            DebouncePush();

            FileSaved?.Invoke(newFile);

            return newFile;
        }
        catch (Exception ex)
        {
            ex.Report();
            return null;
        }
    }
}

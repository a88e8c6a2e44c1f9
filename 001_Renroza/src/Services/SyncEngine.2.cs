using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.Sync;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Renroza.Services;

public partial class SyncEngine : BackgroundSync
{
    #region Internal ------------------------------------------------------------------------------

    /// <summary>
    /// File saving is where the metadata state machine should kick in and 
    /// change metadata states appropriately based on user actions. 
    /// </summary>
    private async Task<ClientUserFile> InternalSaveFileAsync(PanFile content, ClientUserFile file, LocalDBContext db)
    {
        // 1. Persist
        string filePath = GetFilePath(file, createDir: true);
        // The note is first written to a ".save" file beside the real one and only moved over it
        // once the write succeeds. A failed or interrupted write therefore never leaves a
        // half-written note at the real path.
        string savePath = Path.ChangeExtension(filePath, ".save");
        
        // write .save file to disk
        EmptyResult result = await PanFileWriter.WriteToFileAsync(savePath, content);
        if (!result.IsSuccess)
        {
            // Removes the partial ".save" file before rethrowing, so a failed save leaves only the
            // previous content on disk.
            DeleteFileFromDisk_BestEffort(savePath);
            throw result.Exception 
                ?? new Exception($"{nameof(SyncEngine)}.{nameof(SaveFileOnDiskAsync)}.{nameof(PanFileWriter.WriteToFileAsync)} " +
                                 $"returned an unsuccessful result");
        }

        // copy temp file over actual file and delete temp file
        File.Move(savePath, destFileName: filePath, overwrite: true); 

        // 2. Update metadata
        DateTime saveTime = DateTime.UtcNow;
        // The hash is read back from the file now at the real path, so Sha256 describes the bytes
        // actually on disk rather than the in-memory content.
        string sha256 = CryptographyService.ComputeSHA256FromFile(filePath);
        file.Sha256 = sha256;
        file.FileUpdatedAtUtc = saveTime;
        file.LastActivityUtc = saveTime;
        file.Scale = content.GetScales();
        file.IsBundle = content.IsBundle();

        // For untracked files, the first version becomes the base. At this point we have a single
        // known content for the file, and we assume it was created on this device, so we leave its
        // state at whatever it was set to at creation time (New or Dirty depending on context).
        if (string.IsNullOrEmpty(file.Sha256_Base))
        {
            // With no base yet, the first saved content becomes the base. The comparison below
            // then marks the file Synced.
            file.Sha256_Base = sha256;
        }

        // Saving content identical to the base, such as an edit that was undone, returns the file
        // to Synced and drops any remote copy it was holding.
        if (file.Sha256 == file.Sha256_Base)
        {
            file.Sha256_Remote = null;
            file.Sha256_State = MetadataState.Synced;
            file.FileUpdatedAtUtc_Remote = null;
        }
        else
        {
            // New, Conflict and the two resolved states keep their state unless the saved content
            // equals the remote copy. Synced and Dirty always become Dirty, so the change is
            // pushed.
            switch (file.Sha256_State)
            {
                case MetadataState.Synced:
                case MetadataState.Dirty:
                    file.Sha256_State = MetadataState.Dirty;
                    break;

                case MetadataState.New:
                case MetadataState.Conflict:
                case MetadataState.Conflict_Resolved:
                case MetadataState.Conflict_Resolved_Remote:
                    // Local version now matches remote → clear the remote copy
                    if (file.Sha256 == file.Sha256_Remote)
                    {
                        file.Sha256_Remote = null;
                        // The state becomes Dirty rather than Synced because local content still
                        // differs from the base.
                        file.Sha256_State = MetadataState.Dirty;
                        file.FileUpdatedAtUtc_Remote = null;
                    }
                    break;
            }
        }

        // 3. Save to database immediately.
        ClientUserFile? entry = await db.Files.FindAsync(file.Id);
        if (entry is null)
        {
            await db.Files.AddAsync(file);
        }
        else
        {
            db.Entry(entry).CurrentValues.SetValues(file);
        }

        await db.SaveChangesAsync();

        // folder name isn't an actual db column and is populated via join only
        if (!string.IsNullOrEmpty(file.FolderId))
        {
            // When FolderId is empty, FolderName keeps whatever value it already had. When the
            // folder row is missing, it becomes "".
            file.FolderName = await db.Folders
                .AsNoTracking()
                .Where(f => f.Id == file.FolderId)
                .Select(f => f.Name)
                .FirstOrDefaultAsync() ?? "";
        }

        return file;
    }

    #endregion
    #region Public Interface ----------------------------------------------------------------------

    /// <summary>
    /// An empty list restores every trashed file of the user. Trashed folders are always restored
    /// in full, whatever the list holds.
    /// </summary>
    public async Task<bool> RestoreAsync(List<string> fileIds)
    {
        try
        {
            var userId = _userManager.UserId;
            var now = DateTime.UtcNow;
            DateTime? notDeleted = null;

            await LocalDBContext.QueueAsync(async db =>
            {
                if (fileIds.Count == 0)
                {
                    // ExecuteUpdateAsync runs straight against SQLite and bypasses the change
                    // tracker, so no SaveChanges is needed. Entities already tracked elsewhere do
                    // not see these values.
                    await db.Files
                        .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                        .ExecuteUpdateAsync(s => s
                            .SetProperty(f => f.DeletedAtUtc, notDeleted)
                            .SetProperty(f => f.IsDirty_DeletedAt, true)
                            .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
                }
                else
                {
                    await db.Files
                        .Where(f => f.UserId == userId && fileIds.Contains(f.Id))
                        .ExecuteUpdateAsync(s => s
                            .SetProperty(f => f.DeletedAtUtc, notDeleted)
                            .SetProperty(f => f.IsDirty_DeletedAt, true)
                            .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
                }

                await db.Folders
                    .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                    .ExecuteUpdateAsync(s => s
                        .SetProperty(f => f.DeletedAtUtc, notDeleted)
                        .SetProperty(f => f.IsDirty_DeletedAt, true)
                        .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
            });

            // The push is triggered only after the queued update has completed.
            DebouncePush();
            await OnConflictsCountChangedAsync();
            return true;
        }
        catch (Exception ex)
        {
            // Errors are reported and turned into a false result instead of propagating to the
            // caller.
            ex.Report();
        }

        return false;
    }

    public async Task<bool> RestoreAllAsync()
    {
        try
        {
            var userId = _userManager.UserId;
            var now = DateTime.UtcNow;
            DateTime? notDeleted = null;

            await LocalDBContext.QueueAsync(async db =>
            {
                await db.Files
                    .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                    .ExecuteUpdateAsync(s => s
                        .SetProperty(f => f.DeletedAtUtc, notDeleted)
                        .SetProperty(f => f.IsDirty_DeletedAt, true)
                        .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));

                await db.Folders
                    .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                    .ExecuteUpdateAsync(s => s
                        .SetProperty(f => f.DeletedAtUtc, notDeleted)
                        .SetProperty(f => f.IsDirty_DeletedAt, true)
                        .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
            });

            DebouncePush();
            await OnConflictsCountChangedAsync();
            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
        }

        return false;
    }

    public async Task<bool> DeleteDefinitivelyAsync(List<string> fileIds)
    {
        try
        {
            var userId = _userManager.UserId;
            const int reqDeleteTimeLimit_Days = 31;
            var deletePermanently = DateTime.UtcNow.AddDays(-reqDeleteTimeLimit_Days);
            var now = DateTime.UtcNow;

            await LocalDBContext.QueueAsync(async db =>
            {
                // An empty list takes the same path as EmptyTrashAsync.
                if (fileIds.Count == 0)
                {
                    await db.Files
                        .Where(f => f.UserId == userId)
                        .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));

                    // Only folders trashed more than 31 days ago qualify. A folder trashed 40 days
                    // ago is stamped, while one trashed 10 days ago is not.
                    await db.Folders
                        .Where(f => f.UserId == userId && f.DeletedAtUtc != null && f.DeletedAtUtc < deletePermanently)
                        .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));
                }
                else
                {
                    // These updates set only PermanentlyDeletedAtUtc and leave DeletedAtUtc and
                    // the dirty flags untouched.
                    await db.Files
                        .Where(f => f.UserId == userId && fileIds.Contains(f.Id))
                        .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));
                }
            });

            DebouncePush();
            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
        }

        return false;
    }

    public async Task<bool> EmptyTrashAsync()
    {
        try
        {
            var userId = _userManager.UserId;
            const int reqDeleteTimeLimit_Days = 31;
            var deletePermanently = DateTime.UtcNow.AddDays(-reqDeleteTimeLimit_Days);
            var now = DateTime.UtcNow;

            await LocalDBContext.QueueAsync(async db =>
            {
                await db.Files
                    .Where(f => f.UserId == userId)
                    .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));

                await db.Folders
                    .Where(f => f.UserId == userId && f.DeletedAtUtc != null && f.DeletedAtUtc < deletePermanently)
                    .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));
            });

            DebouncePush();
            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
        }

        return false;
    }

    protected override async Task<PullResult> PullAsync(CancellationToken token)
    {
        if (!_userManager.HasLoggedInUser)
            return PullResult.Fail();

        var userId = _userManager.UserId;
        var request = await BuildPullRequestAsync(token, userId).ConfigureAwait(false);
        // Cancellation is checked between steps, so a cancelled sync stops before any network call
        // or local change that follows.
        token.ThrowIfCancellationRequested();

        // Rep.Content is strictly the PullResponse DTO!
        var response = await _apiClient.PostAsync(
            "api/cloud/files/pull",
            JsonContext.Default.PullResponse, // Strictly PullResponse
            request,
            token
        ).ConfigureAwait(false);
        token.ThrowIfCancellationRequested();

        if (!response.IsSuccess)
            return PullResult.Fail();

        // Catch empty server payloads (e.g. if the server threw a 500 internally but returned 200 OK with null).
        // We must advance our local sync timestamp so we don't trap the client in an infinite retry loop.
        if (response.Content.IsEmpty())
        {
            var key = KeyValueStore.Key_SyncEngine_LastSync(_userManager.UserId);
            // The timestamp saved here is the server time carried by the empty payload.
            await _keyValueStore.SaveAsync(key, response.Content.ServerTimeUtc, JsonContext.Default.DateTime)
                .ConfigureAwait(false);
            return PullResult.Success(hasChanges: false);
        }

        // Process it off the main thread
        var success = await Task.Run(async () =>
        {
            // Returns false after a failure that has already been reported. Cancellation still
            // propagates as an exception.
            return await HandlePullResponseAsync(response.Content, userId, token).ConfigureAwait(false);

        }).ConfigureAwait(false);

        return success
            ? PullResult.Success(hasChanges: true)
            : PullResult.Fail();
    }

    private async Task<PullRequest> BuildPullRequestAsync(CancellationToken token, string userId)
    {
        var request = new PullRequest();
        var key = KeyValueStore.Key_SyncEngine_LastSync(userId);

        await LocalDBContext.ReadAsync(async db =>
        {
            if (await _keyValueStore.ExistsAsync(key, db))
            {
                request.LastSyncedUtc = await _keyValueStore.GetAsync(key, JsonContext.Default.DateTime, db)
                    .ConfigureAwait(false);
            }
            else
            {
                // If no entry exists, first sync. Use DateTime.MinValue to signal first sync,
                // so Pull never needs to fake it with a magic year value.
                request.LastSyncedUtc = DateTime.MinValue;
            }

            // Ids with locally resolved conflicts go out with every pull. Folders count only
            // Name_State. Files count folder, name and content states, and
            // Conflict_Resolved_Remote applies to content only.
            request.ResolvedFolderConflicts = await db.Folders
               .Where(f => f.UserId == userId && f.Name_State == MetadataState.Conflict_Resolved)
               .Select(c => c.Id)
               .ToListAsync(token)
               .ConfigureAwait(false);

            request.ResolvedFileConflicts = await db.Files
                .Where(f => f.UserId == userId)
                .Where(f => f.FolderId_State == MetadataState.Conflict_Resolved
                    || f.Name_State == MetadataState.Conflict_Resolved
                    || f.Sha256_State == MetadataState.Conflict_Resolved
                    || f.Sha256_State == MetadataState.Conflict_Resolved_Remote)
                .Select(c => c.Id)
                .ToListAsync(token)
                .ConfigureAwait(false);
        }).ConfigureAwait(false);

        return request;
    }

    private async Task<bool> HandlePullResponseAsync(PullResponse response, string userId, CancellationToken token)
    {
        var pathsToPromote = new List<(string tempPath, string finalPath)>();

        try
        {
            // Order matters here. Downloads land in temp files first, then the database changes
            // commit, then the temp files replace the real ones. A failed download or rollback
            // therefore leaves both disk and database as they were.
            await Pull_DownloadFilesAsync(response.FileChanges, pathsToPromote, userId, token);
            await Pull_UpdateDatabaseAsync(response, userId);

            // The sync clock stays at its old value unless promotion succeeds, so the next pull
            // asks for the same changes again.
            var success = Pull_PromoteTempFiles(pathsToPromote);

            // Advance the clock ONLY if cloud updates were successfully applied to disk and DB.
            if (success)
            {
                var key = KeyValueStore.Key_SyncEngine_LastSync(userId);
                await _keyValueStore.SaveAsync(key, response.ServerTimeUtc, JsonContext.Default.DateTime)
                    .ConfigureAwait(false);
            }

            return success;
        }
        catch (OperationCanceledException)
        {
            // Temp files from this attempt are removed whether the pull was cancelled or failed,
            // and the sync clock is not advanced.
            DeleteTempFiles(pathsToPromote);
            throw; // Bubble up to SyncEngine to trigger Retry
        }
        catch (Exception ex)
        {
            DeleteTempFiles(pathsToPromote);
            ex.Report();
            return false;
        }
    }

    private async Task Pull_DownloadFilesAsync(
        List<FilePullResult> remoteFiles,
        List<(string tempPath, string finalPath)> pathsToPromote,
        string userId,
        CancellationToken token)
    {
        if (remoteFiles.Count == 0) return;

        var fileIds = remoteFiles.Select(f => f.Id).ToList();
        var localFiles = await LocalDBContext.ReadAsync(async db =>
        {
            return await db.Files
                .AsNoTracking()
                .Where(c => c.UserId == userId && fileIds.Contains(c.Id))
                .ToListAsync(token)
                .ConfigureAwait(false);
        }).ConfigureAwait(false);

        var pullActions = new List<FileDownloadAction>();

        // A remote file unknown locally is fetched only if it is not deleted, or was deleted
        // within the last 30 days. Deleted 10 days ago it is downloaded; deleted 45 days ago it is
        // skipped.
        var reqServerPeriod = DateTime.UtcNow.AddDays(-30);
        foreach (var remote in remoteFiles)
        {
            var id = remote.Id;
            var local = localFiles.FirstOrDefault(f => f.Id == id);

            if (local is null)
            {
                // We'll only add a non situated file locally if it's not permanently deleted by the server, in order to
                // prevent ghost entrances endlessly requesting downloads for a lost file on server.
                bool isOldNonTrackedFile = (remote.DeletedAtUtc is not null && remote.DeletedAtUtc > reqServerPeriod)
                    || remote.DeletedAtUtc is null;
                if (isOldNonTrackedFile)
                {
                    pullActions.Add(new FileDownloadAction
                    {
                        Remote = remote,
                        Action = EPullDownloadAction.DownloadAsConflict
                    });
                }

                continue;
            }

            // Nothing is downloaded when the remote hash equals either the local content or the
            // local base, since that content is already known.
            bool isBaseDifferent = local.Sha256 != remote.Sha256 && local.Sha256_Base != remote.Sha256;
            if (!isBaseDifferent)
                continue;

            switch (local.Sha256_State)
            {
                case MetadataState.Synced:
                case MetadataState.Conflict_Resolved:
                case MetadataState.Conflict_Resolved_Remote:
                    {
                        pullActions.Add(new FileDownloadAction
                        {
                            Remote = remote,
                            Action = EPullDownloadAction.DownloadAsConflict
                        });
                    }
                    break;
                // Dirty, Conflict and New files are not downloaded here, so their local content on
                // disk is left in place.
                default: continue;
            }
        }

        if (pullActions.Count > 0)
        {
            await InternalDownloadFilesAsync(pullActions, pathsToPromote, token);
        }
    }

    /// <summary>
    /// Downloads files from the cloud. Each remote copy is stored in a temp file and promoted
    /// to the real path later, after the DB transaction commits. A still valid temp file left
    /// by a previously cancelled pull is promoted right away instead of being downloaded again.
    /// </summary>
    /// <param name="pullActions">List of file pull download actions</param>
    /// <param name="pathsToPromote">List of paths to promote from temp</param>
    /// <param name="token">Operation Cancelation Token</param>
    /// <returns>A Task</returns>
    private async Task InternalDownloadFilesAsync(
        List<FileDownloadAction> pullActions,
        List<(string tempPath, string finalPath)> pathsToPromote,
        CancellationToken token)
    {
        // At most six permits are available, and the semaphore is handed to every download task.
        var semaphore = new SemaphoreSlim(6, 6);
        var tasks = new List<Task>();

        foreach (var action in pullActions)
        {
            // Cancellation is checked before each file is queued, so a cancel stops new downloads
            // from starting.
            token.ThrowIfCancellationRequested();
            var remote = action.Remote;
            switch (action.Action)
            {
                case EPullDownloadAction.DownloadAsConflict:
                case EPullDownloadAction.DownloadAsNew:
                    {
                        var finalPath = GetFilePath(_userManager.UserId, remote.Id, createDir: false);
                        var tempPath = Path.ChangeExtension(finalPath, ".tmp");

                        // Integrity Verification
                        // Check if the temp file from a previously cancelled pull is still perfectly valid
                        if (action.Action == EPullDownloadAction.DownloadAsNew
                            && File.Exists(tempPath)
                            && CryptographyService.ComputeSHA256FromFile(tempPath) == remote.Sha256)
                        {
                            try
                            {
                                // Save the network bandwidth! Promote the temp file immediately.
                                File.Move(tempPath, finalPath, overwrite: true);
                                continue; // Skip adding this to tasks and pathsToPromote list
                            }
                            catch (Exception ex)
                            {
                                // If the OS locks it or moving fails, fall back to downloading it fresh below
                                ex.Report();
                            }
                        }

                        // If it doesn't exist, is corrupted, or failed to be promoted: Download to Temp Path
                        pathsToPromote.Add((tempPath, finalPath));
                        tasks.Add(DownloadWithRetriesAsync(remote.SasDownloadUrl, tempPath, remote.Sha256, token, semaphore));
                        break;
                    }
            }
        }

        await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    private async Task Pull_UpdateDatabaseAsync(PullResponse response, string userId)
    {
        await LocalDBContext.QueueAsync(async (db) =>
        {
            await using var transaction = await db.Database.BeginTransactionAsync().ConfigureAwait(false);

            try
            {
                // Folders are applied before files, so folder rows added by this pull are already
                // tracked when the files referring to them are added.
                await Pull_UpdateDatabaseAsync_Folders(response.FolderChanges, userId, db).ConfigureAwait(false);
                await Pull_UpdateDatabaseAsync_Files(response.FileChanges, response.LastActivities, userId, db).ConfigureAwait(false);

                await db.SaveChangesAsync().ConfigureAwait(false);
                await transaction.CommitAsync().ConfigureAwait(false);
            }
            catch
            {
                // Rolling back and rethrowing leaves the database untouched and lets
                // HandlePullResponseAsync discard the temp files without advancing the clock.
                await transaction.RollbackAsync().ConfigureAwait(false);
                throw;
            }

        }).ConfigureAwait(false);
    }

    private async Task Pull_UpdateDatabaseAsync_Folders(
        List<FolderPullResult> remoteFolders, string userId, LocalDBContext db)
    {
        if (remoteFolders.Count == 0) return;

        var folderIds = remoteFolders.Select(f => f.Id).ToList();
        var localFolders = await db.Folders
            .Where(f => f.UserId == userId && folderIds.Contains(f.Id))
            .ToListAsync();

        foreach (var remoteFolder in remoteFolders)
        {
            var folderId = remoteFolder.Id;
            var localFolder = localFolders.FirstOrDefault(f => f.Id == folderId);

            if (remoteFolder.DeleteFolder)
            {
                if (localFolder != null) db.Folders.Remove(localFolder);
                // markAsDelete_InCloud is false because this deletion arrives from the pull
                // itself.
                await InternalDeleteFolderAsync(folderId, userId, db, markAsDelete_InCloud: false);
                continue;
            }

            // FOLDER STATE MACHINE
            if (localFolder is null)
            {
                localFolder = ClientUserFolder.FromRemoteFolder(remoteFolder, userId);
                await db.Folders.AddAsync(localFolder);
            }
            else
            {
                // PIN (Client-Priority)
                localFolder.PinnedAtUtc = remoteFolder.PinnedAtUtc;
                localFolder.IsDirty_PinnedAt = false;

                // NAME
                if (localFolder.Name == remoteFolder.Name)
                {
                    localFolder.Name_Base = remoteFolder.Name;
                    localFolder.Name_Remote = null;
                    localFolder.Name_State = MetadataState.Synced;
                    continue;
                }

                // Folder names in New, Conflict_Resolved_Remote or any other unhandled state are
                // left unchanged.
                switch (localFolder.Name_State)
                {
                    // Case 1: We had no pending changes. Just take the remote data.
                    case MetadataState.Synced:
                    case MetadataState.Conflict_Resolved:
                        localFolder.Name = remoteFolder.Name;
                        localFolder.Name_Base = remoteFolder.Name;
                        localFolder.Name_Remote = null;
                        localFolder.Name_State = MetadataState.Synced;
                        continue;

                    // Case 2: We have local changes, but the remote changed too! Remote wins.
                    case MetadataState.Dirty:
                        {
                            // Unlike files, a dirty folder name never becomes a conflict. With
                            // base "A" and local "B", a remote "A" keeps "B" pending push, while a
                            // remote "C" replaces it with "C".
                            if (remoteFolder.Name != localFolder.Name_Base)
                            {
                                localFolder.Name = remoteFolder.Name;
                                localFolder.Name_Base = remoteFolder.Name;
                                localFolder.Name_Remote = null;
                                localFolder.Name_State = MetadataState.Synced;
                            }

                            continue;
                        }

                    case MetadataState.Conflict:
                        localFolder.Name_Remote = remoteFolder.Name;
                        break;

                    case MetadataState.New:
                        break;
                }
            }
        }
    }

    private async Task Pull_UpdateDatabaseAsync_Files(
        List<FilePullResult> remoteFiles, List<LastActivityUpdateDto> lastActivities, string userId, LocalDBContext db)
    {
        if (remoteFiles.Count == 0 && lastActivities.Count == 0)
            return;

        var fileIds = remoteFiles.Select(f => f.Id).ToList();
        // Ids from activity updates join the query even for files that did not otherwise change.
        // Duplicate ids are harmless in Contains.
        foreach (var item in lastActivities) { fileIds.Add(item.Id); }
        var localFolders = await db.Files
            .Where(f => f.UserId == userId && fileIds.Contains(f.Id))
            .ToListAsync();

        // handle file activity history from other devices. (bundle files specifically)
        foreach (var activity in lastActivities)
        {
            var localFile = localFolders.FirstOrDefault(f => f.Id == activity.Id);
            // Activity only moves forward. An older timestamp from another device never overwrites
            // a newer local one.
            if (localFile is not null && activity.LastActivityUtc > localFile.LastActivityUtc)
            {
                localFile.LastActivityUtc = activity.LastActivityUtc;
            }
        }

        var now = DateTime.UtcNow;
        var binPeriod = now.AddDays(-30);

        foreach (var remoteFile in remoteFiles)
        {
            var fileId = remoteFile.Id;
            var localFile = localFolders.FirstOrDefault(f => f.Id == fileId);

            // Explicit New File arrival
            if (localFile is null)
            {
                // A null DeletedAtUtc makes the > comparison false, so the explicit null check is
                // what admits undeleted files. This uses the same 30-day window as the download
                // step.
                if (remoteFile.DeletedAtUtc > binPeriod || remoteFile.DeletedAtUtc is null)
                {
                    localFile = ClientUserFile.New(remoteFile, userId);
                    await db.Files.AddAsync(localFile);
                }
                continue;
            }

            // Content activity bumps local replica one if server value is newer.
            if (remoteFile.LastActivityUtc > localFile.LastActivityUtc)
            {
                localFile.LastActivityUtc = remoteFile.LastActivityUtc;
            }

            // Sync end-user remote deletion
            if (localFile.DeletedAtUtc is not null && remoteFile.DeletedAtUtc is not null)
            {
                // When both sides are deleted, the later change stamp and the earlier deletion
                // time are kept. For example, take a local deletion at 10 stamped 10:05 and a
                // remote deletion at 9 stamped 9:30. The result keeps deletion 9 with stamp 10:05,
                // and the file is dirty because the stamp is local. Ties count as local and set
                // dirty.
                var maxDeletedAt = localFile.DeletedAtUpdatedAtUtc > remoteFile.DeletedAtUpdatedAtUtc
                                    ? localFile.DeletedAtUpdatedAtUtc
                                    : remoteFile.DeletedAtUpdatedAtUtc;

                var maxDeletedTime = localFile.DeletedAtUtc < remoteFile.DeletedAtUtc
                                    ? localFile.DeletedAtUtc 
                                    : remoteFile.DeletedAtUtc;

                bool isDirty_DeletedAtUtc = maxDeletedAt == localFile.DeletedAtUpdatedAtUtc
                        || maxDeletedTime == localFile.DeletedAtUtc;

                // cache it
                localFile.DeletedAtUpdatedAtUtc = maxDeletedAt;
                localFile.DeletedAtUtc = maxDeletedTime;
                localFile.IsDirty_DeletedAt = isDirty_DeletedAtUtc;
            }
            else
            {
                // Otherwise the side with the later change stamp wins, and a tie goes to the
                // remote. That covers restores, where DeletedAtUtc is null. A losing remote leaves
                // local values in place and marks them dirty for push.
                if (remoteFile.DeletedAtUpdatedAtUtc >= localFile.DeletedAtUpdatedAtUtc)
                {
                    localFile.DeletedAtUtc = remoteFile.DeletedAtUtc;
                    localFile.DeletedAtUpdatedAtUtc = remoteFile.DeletedAtUpdatedAtUtc;
                    localFile.IsDirty_DeletedAt = false;
                }
                else
                {
                    localFile.IsDirty_DeletedAt = true;
                }
            }

            // NAME STATE MACHINE
            if (localFile.Name == remoteFile.Name)
            {
                localFile.Name_Base = remoteFile.Name;
                localFile.Name_Remote = null;
                localFile.Name_State = MetadataState.Synced;
            }
            else
            {
                // New and Conflict_Resolved_Remote names are left unchanged.
                switch (localFile.Name_State)
                {
                    case MetadataState.Synced:
                    case MetadataState.Conflict_Resolved:
                        // No local changes, take remote explicitly
                        localFile.Name = remoteFile.Name;
                        localFile.Name_Base = remoteFile.Name;
                        localFile.Name_Remote = null;
                        localFile.Name_State = MetadataState.Synced;
                        break;

                    case MetadataState.Dirty:
                        // Both changed, trigger Name conflict
                        if (remoteFile.Name != localFile.Name_Base)
                        {
                            localFile.Name_Remote = remoteFile.Name;
                            localFile.Name_State = MetadataState.Conflict;
                        }
                        break;

                    case MetadataState.Conflict:
                        // Update the remote view specifically
                        localFile.Name_Remote = remoteFile.Name;
                        break;
                }
            }

            // FOLDER STATE MACHINE
            if (localFile.FolderId == remoteFile.FolderId)
            {
                localFile.FolderId_Base = remoteFile.FolderId;
                localFile.FolderId_Remote = null;
                localFile.FolderId_State = MetadataState.Synced;
            }
            else
            {
                // Folder ids follow the same rules as names, including leaving New and
                // Conflict_Resolved_Remote untouched.
                switch (localFile.FolderId_State)
                {
                    case MetadataState.Synced:
                    case MetadataState.Conflict_Resolved:
                        localFile.FolderId = remoteFile.FolderId;
                        localFile.FolderId_Base = remoteFile.FolderId;
                        localFile.FolderId_Remote = null;
                        localFile.FolderId_State = MetadataState.Synced;
                        break;

                    case MetadataState.Dirty:
                        if (remoteFile.FolderId != localFile.FolderId_Base)
                        {
                            localFile.FolderId_Remote = remoteFile.FolderId;
                            localFile.FolderId_State = MetadataState.Conflict;
                        }
                        break;

                    case MetadataState.Conflict:
                        localFile.FolderId_Remote = remoteFile.FolderId;
                        break;
                }
            }

            // FILE CONTENT STATE MACHINE
            if (localFile.Sha256 == remoteFile.Sha256)
            {
                localFile.Sha256_Base = remoteFile.Sha256;
                localFile.Sha256_Remote = null;
                localFile.FileUpdatedAtUtc_Remote = null;
                localFile.Sha256_State = MetadataState.Synced;
            }
            else
            {
                // New content states are left unchanged.
                switch (localFile.Sha256_State)
                {
                    case MetadataState.Synced:
                    case MetadataState.Conflict_Resolved:
                    case MetadataState.Conflict_Resolved_Remote:
                        // No conflict: blindly advance local file state
                        localFile.Sha256 = remoteFile.Sha256;
                        localFile.Sha256_Base = remoteFile.Sha256;
                        localFile.Sha256_State = MetadataState.Synced;
                        localFile.Scale = remoteFile.Scale;
                        localFile.IsBundle = remoteFile.IsBundle;
                        localFile.FileUpdatedAtUtc = remoteFile.FileUpdatedAtUtc;
                        localFile.Sha256_Remote = null;
                        localFile.FileUpdatedAtUtc_Remote = null;
                        break;

                    case MetadataState.Dirty:
                        {
                            // Remote advanced but local also changed. Trigger SHA conflict state.
                            if (remoteFile.Sha256 != localFile.Sha256_Base)
                            {
                                // The local file on disk is kept as it is. The remote hash and
                                // time are stored so the conflict can be shown and resolved.
                                localFile.Sha256_Remote = remoteFile.Sha256;
                                localFile.FileUpdatedAtUtc_Remote = remoteFile.FileUpdatedAtUtc;
                                localFile.Sha256_State = MetadataState.Conflict;
                            }
                            break;
                        }

                    case MetadataState.Conflict:
                        localFile.Sha256_Remote = remoteFile.Sha256;
                        localFile.FileUpdatedAtUtc_Remote = remoteFile.FileUpdatedAtUtc;
                        break;
                }
            }
        }
    }

    #endregion
}

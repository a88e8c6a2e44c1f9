/*
 * Keeps a local database of a user's files and folders in step with a cloud service through a
 * three-way state machine: each synced field (name, folder id, content hash) holds a current
 * value, a base last agreed with the server, an optional remote value and a MetadataState. Saves
 * and trash actions change rows and then call DebouncePush. PullAsync sends the last sync time
 * plus ids of resolved conflicts, downloads changed contents to temp files, applies folder and
 * file changes in one transaction, then promotes the temp files and advances the stored sync time.
 * PushAsync sends dirty rows, uploads and commits the contents the server asks for, and writes the
 * server's verdicts back in a finally block. Writes go through LocalDBContext.QueueAsync and reads
 * through LocalDBContext.ReadAsync.
 */
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.Services;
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
        string filePath = GetFilePath(file, createFolder: true);
        // If writing throws, the exception leaves this method before any metadata changes, so the
        // row is neither modified nor saved to the database.
        await SaveFileOnDiskAsync(content, filePath);

        // 2. Update metadata
        DateTime saveTime = DateTime.UtcNow;
        // The hash is read back from the file on disk rather than computed from the in-memory
        // content. That makes Sha256 describe the bytes pull compares against remote.Sha256 and
        // the bytes a later upload copies.
        string sha256 = CryptographyService.ComputeSHA256FromFile(filePath);
        file.Sha256 = sha256;
        // Both timestamps take the same saveTime. During a pull, LastActivityUtc only moves
        // forward when a server value is later than it.
        file.FileUpdatedAtUtc = saveTime;
        file.LastActivityUtc = saveTime;
        // Scale and IsBundle are derived from the content and are sent with the hash in
        // BuildPushRequestAsync.
        file.Scale = content.GetScales();
        file.IsBundle = content.IsBundle();

        // For untracked files, the first version becomes the base. At this point we have a single
        // known content for the file, and we assume it was created on this device, so we leave its
        // state at whatever it was set to at creation time (New or Dirty depending on context).
        if (string.IsNullOrEmpty(file.Sha256_Base))
        {
            // With no base yet, the first saved content becomes the base. The comparison below
            // then marks the file Clean.
            file.Sha256_Base = sha256;
        }

        // Saving content identical to the base, such as an edit that was undone, returns the file
        // to Clean and drops any remote copy it was holding.
        if (file.Sha256 == file.Sha256_Base)
        {
            // Clearing the remote fields here also ends any pending conflict, because the local
            // content is back to the agreed base. Example: base A, edit to B (Dirty), edit back to
            // A gives Clean with no remote copy, so the next push has no content to send for this
            // file.
            file.Sha256_Remote = null;
            file.Sha256_State = MetadataState.Clean;
            file.FileUpdatedAtUtc_Remote = null;
        }
        else
        {
            // A pending conflict and the three decisions keep their state unless the saved content
            // equals the remote copy. Clean and Dirty always become Dirty, so the change is
            // pushed.
            switch (file.Sha256_State)
            {
                // Example: base A with state Clean, and a save produces hash B. The file becomes
                // Dirty, so BuildPushRequestAsync sends B with BaseSha256 A.
                case MetadataState.Clean:
                case MetadataState.Dirty:
                    file.Sha256_State = MetadataState.Dirty;
                    break;

                // Example: base A, Sha256_Remote R, state Conflict_PendingDecision. Saving content
                // whose hash is R clears the remote fields and leaves the file Dirty, so the next
                // push sends R against base A. Saving any other hash keeps both the conflict state
                // and R.
                case MetadataState.Conflict_KeepLocal:
                case MetadataState.Conflict_PendingDecision:
                case MetadataState.Conflict_KeepRemote:
                case MetadataState.Conflict_KeepBoth:
                    // Local version now matches remote → clear the remote copy
                    if (file.Sha256 == file.Sha256_Remote)
                    {
                        file.Sha256_Remote = null;
                        // The state becomes Dirty rather than Clean because local content still
                        // differs from the base.
                        file.Sha256_State = MetadataState.Dirty;
                        file.FileUpdatedAtUtc_Remote = null;
                    }
                    break;
            }
        }

        // 3. Save to database immediately.
        ClientUserFile? entry = await db.Files.FindAsync(file.Id);
        // FindAsync looks in the change tracker first and then in the database. A new file is
        // added. For an existing row, SetValues copies the scalar values of file onto the tracked
        // entry instead of attaching file itself.
        if (entry is null)
        {
            await db.Files.AddAsync(file);
        }
        else
        {
            db.Entry(entry).CurrentValues.SetValues(file);
        }

        // The row is committed before returning, so a push built after this call reads the new
        // hash and state.
        await db.SaveChangesAsync();

        // folder name isn't an actual db column and is populated via join only
        if (!string.IsNullOrEmpty(file.FolderId))
        {
            // A folder id with no matching folder row gives an empty FolderName rather than null.
            file.FolderName = await db.Folders
                .AsNoTracking()
                .Where(f => f.Id == file.FolderId)
                .Select(f => f.Name)
                .FirstOrDefaultAsync() ?? "";
        }

        // Returns the same instance that was passed in, now carrying the new hash, states and
        // folder name.
        return file;
    }

    /// <summary>
    /// Writes the content at filePath.
    /// </summary>
    private async Task SaveFileOnDiskAsync(PanFile content, string filePath)
    {
        // Path.ChangeExtension replaces only the last extension, so the .save file sits in the
        // same folder as the target and the final move stays within one directory.
        string savePath = Path.ChangeExtension(filePath, ".save");
        
        // write .save file to disk
        EmptyResult result = await PanFileWriter.WriteToFileAsync(savePath, content);
        // On failure the partial .save file is removed and the writer's own exception is thrown,
        // or a generic one if it supplied none. The target file is left as it was.
        if (!result.IsSuccess)
        {
            DeleteFileFromDisk_BestEffort(savePath);
            throw result.Exception 
                ?? new Exception($"{nameof(SyncEngine)}.{nameof(SaveFileOnDiskAsync)}.{nameof(PanFileWriter.WriteToFileAsync)} " +
                                 $"returned an unsuccessful result");
        }

        // copy temp file over actual file and delete temp file
        File.Move(savePath, destFileName: filePath, overwrite: true);
    }

    #endregion
    #region Public Interface ----------------------------------------------------------------------

    /// <summary>
    /// An empty list restores every trashed file of the user, and every trashed folder with them.
    /// </summary>
    public async Task<bool> RestoreAsync(List<string> fileIds)
    {
        // A restore clears DeletedAtUtc, sets IsDirty_DeletedAt and stamps DeletedAtUpdatedAtUtc
        // with now, the stamp pull and push compare to decide which deletion state wins. Folders
        // are restored only on the empty-list path; a list of ids touches files only. Any
        // exception is reported and the method returns false.
        try
        {
            var userId = _userManager.UserId;
            var now = DateTime.UtcNow;
            // notDeleted is a typed null, so SetProperty binds to a DateTime? value rather than
            // trying to infer a type from a bare null.
            DateTime? notDeleted = null;

            // Both updates run inside one queued database callback. ExecuteUpdateAsync writes
            // straight to the database without loading rows, so no entity is tracked or changed in
            // memory.
            await LocalDBContext.QueueAsync(async db =>
            {
                if (fileIds.Count == 0)
                {
                    await db.Files
                        .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                        .ExecuteUpdateAsync(s => s
                            .SetProperty(f => f.DeletedAtUtc, notDeleted)
                            .SetProperty(f => f.IsDirty_DeletedAt, true)
                            .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
                }
                else
                {
                    // Ids that belong to another user or match no row are ignored by the filter.
                    // Listed files are updated whether or not they were in the trash.
                    await db.Files
                        .Where(f => f.UserId == userId && fileIds.Contains(f.Id))
                        .ExecuteUpdateAsync(s => s
                            .SetProperty(f => f.DeletedAtUtc, notDeleted)
                            .SetProperty(f => f.IsDirty_DeletedAt, true)
                            .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
                }

                // This second check on the list shares the empty-list condition of the file update
                // above, so folders follow only the restore-everything path.
                if (fileIds.Count == 0)
                {
                    await db.Folders
                        .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                        .ExecuteUpdateAsync(s => s
                            .SetProperty(f => f.DeletedAtUtc, notDeleted)
                            .SetProperty(f => f.IsDirty_DeletedAt, true)
                            .SetProperty(f => f.DeletedAtUpdatedAtUtc, now));
                }
            });

            // DebouncePush schedules a push of the newly flagged rows. The conflict count is
            // refreshed because GetConflitsCountAsync ignores trashed files, and restored files
            // can bring pending conflicts back into the count.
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

    /// <summary>
    /// Does the same work as RestoreAsync with an empty list: every trashed file and folder of the
    /// user is restored and flagged for the next push.
    /// </summary>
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

    /// <summary>
    /// Sets PermanentlyDeletedAtUtc instead of removing rows. BuildPushRequestAsync picks up every
    /// row where it is set, and Push_UpdateDatabaseAsync removes the row and its disk file once the
    /// server answers. An empty list marks every trashed file plus trashed folders deleted before
    /// the 31-day cutoff. A list marks only those files, with no check that they are in the trash.
    /// </summary>
    public async Task<bool> DeleteDefinitivelyAsync(List<string> fileIds)
    {
        try
        {
            var userId = _userManager.UserId;
            const int reqDeleteTimeLimit_Days = 31;
            // Example: with now on day 100, the cutoff is day 69. A folder trashed on day 60 is
            // before the cutoff and is marked; one trashed on day 90 is not.
            var deletePermanently = DateTime.UtcNow.AddDays(-reqDeleteTimeLimit_Days);
            var now = DateTime.UtcNow;

            await LocalDBContext.QueueAsync(async db =>
            {
                if (fileIds.Count == 0)
                {
                    await db.Files
                        .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
                        .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));

                    await db.Folders
                        .Where(f => f.UserId == userId && f.DeletedAtUtc != null && f.DeletedAtUtc < deletePermanently)
                        .ExecuteUpdateAsync(s => s.SetProperty(f => f.PermanentlyDeletedAtUtc, now));
                }
                else
                {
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

    /// <summary>
    /// Does the same work as DeleteDefinitivelyAsync with an empty list.
    /// </summary>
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
                    .Where(f => f.UserId == userId && f.DeletedAtUtc != null)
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

    /// <summary>
    /// Returns Fail without contacting the server when no user is logged in. Cancellation is
    /// checked after building the request and again after the post, so a cancelled token surfaces
    /// as an OperationCanceledException rather than as a result.
    /// </summary>
    protected override async Task<PullResult> PullAsync(CancellationToken token)
    {
        if (!_userManager.HasLoggedInUser)
            return PullResult.Fail();

        var userId = _userManager.UserId;
        // The request carries the stored last-sync time and the ids of locally resolved conflicts.
        // See BuildPullRequestAsync.
        var request = await BuildPullRequestAsync(token, userId).ConfigureAwait(false);
        token.ThrowIfCancellationRequested();

        // Rep.Content is strictly the PullResponse DTO!
        var response = await _apiClient.PostAsync(
            "api/cloud/files/pull",
            JsonContext.Default.PullResponse, // Strictly PullResponse
            request,
            token
        ).ConfigureAwait(false);
        token.ThrowIfCancellationRequested();

        // A failed call returns Fail without touching the stored sync time, so the next pull asks
        // again from the same point.
        if (!response.IsSuccess)
            return PullResult.Fail();

        // Catch empty server payloads (e.g. if the server threw a 500 internally but returned 200 OK with null).
        // We must advance our local sync timestamp so we don't trap the client in an infinite retry loop.
        if (response.Content.IsEmpty())
        {
            // The server's ServerTimeUtc becomes the new last-sync mark under a per-user key, and
            // no download or database change takes place.
            var key = KeyValueStore.Key_SyncEngine_LastSync(_userManager.UserId);
            await _keyValueStore.SaveAsync(key, response.Content.ServerTimeUtc, JsonContext.Default.DateTime)
                .ConfigureAwait(false);
            return PullResult.Success(hasChanged: false);
        }

        // Process it off the main thread
        var success = await Task.Run(async () =>
        {
            return await HandlePullResponseAsync(response.Content, userId, token).ConfigureAwait(false);

        }).ConfigureAwait(false);

        return success
            ? PullResult.Success(hasChanged: true)
            : PullResult.Fail();
    }

    /// <summary>
    /// Reads the per-user last-sync time and the resolved-conflict ids in one ReadAsync callback.
    /// </summary>
    private async Task<PullRequest> BuildPullRequestAsync(CancellationToken token, string userId)
    {
        var request = new PullRequest();
        var key = KeyValueStore.Key_SyncEngine_LastSync(userId);

        await LocalDBContext.ReadAsync(async db =>
        {
            // Example: the first pull for a user finds no key and sends DateTime.MinValue. After a
            // successful pull the key holds the server time returned with that response.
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
            // Conflict_KeepBoth applies to content only.
            request.ResolvedFolderConflicts = await db.Folders
               .Where(f => f.UserId == userId && f.Name_State == MetadataState.Conflict_KeepRemote)
               .Select(c => c.Id)
               .ToListAsync(token)
               .ConfigureAwait(false);

            // A file is listed once even when several of its fields are resolved, because the
            // filter is a single Where over the row. When the response comes back,
            // Pull_UpdateDatabaseAsync_Files gives Conflict_KeepRemote fields the remote value and
            // marks them Clean.
            request.ResolvedFileConflicts = await db.Files
                .Where(f => f.UserId == userId)
                .Where(f => f.FolderId_State == MetadataState.Conflict_KeepRemote
                    || f.Name_State == MetadataState.Conflict_KeepRemote
                    || f.Sha256_State == MetadataState.Conflict_KeepRemote
                    || f.Sha256_State == MetadataState.Conflict_KeepBoth)
                .Select(c => c.Id)
                .ToListAsync(token)
                .ConfigureAwait(false);
        }).ConfigureAwait(false);

        return request;
    }

    /// <summary>
    /// Downloads go first, then the database, then promotion. New content stays in .tmp files until
    /// the transaction has committed, so a failure before that leaves the real files untouched. The
    /// stored sync time advances only when promotion succeeds; otherwise the same changes are
    /// pulled again next time.
    /// </summary>
    private async Task<bool> HandlePullResponseAsync(PullResponse response, string userId, CancellationToken token)
    {
        var pathsToPromote = new List<(string tempPath, string finalPath)>();

        try
        {
            // Each download appends its temp and final path to pathsToPromote before it starts, so
            // every catch below knows which temp files to pass to DeleteTempFiles.
            await Pull_DownloadFilesAsync(response.FileChanges, pathsToPromote, userId, token);
            await Pull_UpdateDatabaseAsync(response, userId);

            // Promotion runs only after Pull_UpdateDatabaseAsync has returned, which means after
            // its commit.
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
            // Cancellation is rethrown after cleanup, unlike other exceptions, which are reported
            // and turned into false.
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

    /// <summary>
    /// Reads the local rows for the pulled ids without tracking, decides for each remote file
    /// whether its content must be fetched, and hands the list to InternalDownloadFilesAsync.
    /// </summary>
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

        // reqServerPeriod marks the start of the bin window, BinPeriodDays before now. The same
        // window decides which unknown files Pull_UpdateDatabaseAsync_Files creates.
        var reqServerPeriod = DateTime.UtcNow.AddDays(-SyncExtensions.BinPeriodDays);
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
                        Action = EPullDownloadAction.Download
                    });
                }

                continue;
            }

            // This is true only when the remote hash matches neither the local content nor the
            // base. Example: local B, base A. Remote A means the server still holds the base, so
            // nothing is downloaded; remote B is already on disk; remote C is a candidate.
            bool isBaseDifferent = local.Sha256 != remote.Sha256 && local.Sha256_Base != remote.Sha256;
            if (!isBaseDifferent)
                continue;

            // Only Clean, Conflict_KeepRemote and Conflict_KeepBoth take the remote content. These
            // are the same states that Pull_UpdateDatabaseAsync_Files moves to the remote hash.
            switch (local.Sha256_State)
            {
                case MetadataState.Clean:
                case MetadataState.Conflict_KeepRemote:
                case MetadataState.Conflict_KeepBoth:
                    {
                        pullActions.Add(new FileDownloadAction
                        {
                            Remote = remote,
                            Action = EPullDownloadAction.Download
                        });
                    }
                    break;
                // Dirty, conflicted and kept-local files are not downloaded here, so their local content on
                // disk is left in place.
                default: continue;
            }
        }

        if (pullActions.Count > 0)
        {
            // No download task is started when every file was skipped.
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
        // A semaphore with six slots is shared by every download task. All tasks are started in
        // the loop and awaited together, so Task.WhenAll waits for every one to finish before it
        // throws the first failure.
        var semaphore = new SemaphoreSlim(6, 6);
        var tasks = new List<Task>();

        foreach (var action in pullActions)
        {
            token.ThrowIfCancellationRequested();
            var remote = action.Remote;
            switch (action.Action)
            {
                case EPullDownloadAction.Download:
                    {
                        // The temp path is the final path with its extension replaced by .tmp, so
                        // a temp file left by an earlier pull for the same id is found at the same
                        // place.
                        var finalPath = GetFilePath(_userManager.UserId, remote.Id, createFolder: false);
                        var tempPath = Path.ChangeExtension(finalPath, ".tmp");

                        // Integrity Verification
                        // Check if the temp file from a previously cancelled pull is still perfectly valid
                        if (action.Action == EPullDownloadAction.Download
                            && File.Exists(tempPath)
                            && CryptographyService.ComputeSHA256FromFile(tempPath) == remote.Sha256)
                        {
                            // This move happens immediately, before the database transaction. Such
                            // a file is not added to pathsToPromote, so no cleanup in
                            // HandlePullResponseAsync can remove it.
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
                        // The pair is recorded before the download starts, so a failed or
                        // cancelled download still leaves its temp path known to the cleanup in
                        // HandlePullResponseAsync.
                        tasks.Add(DownloadWithRetriesAsync(remote.SasDownloadUrl, tempPath, remote.Sha256, token, semaphore));
                        break;
                    }
            }
        }

        // The method returns only after every queued download has finished or failed.
        await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    /// <summary>
    /// Folders are applied before files inside one explicit transaction, and SaveChangesAsync runs
    /// before the commit. Any failure rolls back every folder and file change from this pull and is
    /// rethrown to HandlePullResponseAsync, which then deletes the temp files.
    /// </summary>
    private async Task Pull_UpdateDatabaseAsync(PullResponse response, string userId)
    {
        await LocalDBContext.QueueAsync(async (db) =>
        {
            await using var transaction = await db.Database.BeginTransactionAsync().ConfigureAwait(false);

            try
            {
                await Pull_UpdateDatabaseAsync_Folders(response.FolderChanges, userId, db).ConfigureAwait(false);
                await Pull_UpdateDatabaseAsync_Files(response.FileChanges, response.LastActivities, userId, db).ConfigureAwait(false);

                await db.SaveChangesAsync().ConfigureAwait(false);
                await transaction.CommitAsync().ConfigureAwait(false);
            }
            catch
            {
                await transaction.RollbackAsync().ConfigureAwait(false);
                throw;
            }

        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Loads the affected folder rows as tracked entities, so the changes below are written by the
    /// SaveChangesAsync call in Pull_UpdateDatabaseAsync.
    /// </summary>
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

            // A server-side deletion removes the local row, if there is one, and calls
            // InternalDeleteFolderAsync with deleteFiles set to false.
            if (remoteFolder.DeleteFolder)
            {
                if (localFolder != null) db.Folders.Remove(localFolder);
                await InternalDeleteFolderAsync(folderId, userId, db, deleteFiles: false);
                continue;
            }

            // FOLDER STATE MACHINE
            if (localFolder is null)
            {
                // A folder the server knows but this device does not is built from the remote
                // values and added.
                localFolder = ClientUserFolder.FromRemoteFolder(remoteFolder, userId);
                await db.Folders.AddAsync(localFolder);
            }
            else
            {
                // PIN (Client-Priority)
                localFolder.PinnedAtUtc = remoteFolder.PinnedAtUtc;
                // The remote pin replaces the local value and the dirty flag is cleared, so a
                // local pin change that was not yet pushed is not sent afterwards.
                localFolder.IsDirty_PinnedAt = false;

                // NAME
                if (localFolder.Name == remoteFolder.Name)
                {
                    // Equal names settle the field whatever its state, including a pending
                    // conflict, and the base moves to that name.
                    localFolder.Name_Base = remoteFolder.Name;
                    localFolder.Name_Remote = null;
                    localFolder.Name_State = MetadataState.Clean;
                    continue;
                }

                // Folder names kept local, or in any other unhandled state, are
                // left unchanged.
                switch (localFolder.Name_State)
                {
                    // Case 1: We had no pending changes. Just take the remote data.
                    case MetadataState.Clean:
                    // Conflict_KeepRemote is handled like Clean: a user's choice to keep the
                    // remote value is carried out by taking this remote name.
                    case MetadataState.Conflict_KeepRemote:
                        localFolder.Name = remoteFolder.Name;
                        localFolder.Name_Base = remoteFolder.Name;
                        localFolder.Name_Remote = null;
                        localFolder.Name_State = MetadataState.Clean;
                        continue;

                    // Case 2: We have local changes, but the remote changed too! Remote wins.
                    case MetadataState.Dirty:
                        {
                            // Example: base "Docs", local "Notes" (Dirty). A remote "Docs" keeps
                            // the local rename Dirty for the next push. A remote "Work" replaces
                            // it, and the folder becomes "Work" and Clean. Folder names never
                            // enter Conflict_PendingDecision here.
                            if (remoteFolder.Name != localFolder.Name_Base)
                            {
                                localFolder.Name = remoteFolder.Name;
                                localFolder.Name_Base = remoteFolder.Name;
                                localFolder.Name_Remote = null;
                                localFolder.Name_State = MetadataState.Clean;
                            }

                            continue;
                        }

                    case MetadataState.Conflict_PendingDecision:
                        // Only the remote view is refreshed; the local name and the pending state
                        // stay for the user to decide.
                        localFolder.Name_Remote = remoteFolder.Name;
                        break;

                    case MetadataState.Conflict_KeepLocal:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Loads tracked rows for the ids in both lists, applies activity times first, then runs the
    /// deletion, name, folder and content state machines for each pulled file.
    /// </summary>
    private async Task Pull_UpdateDatabaseAsync_Files(
        List<FilePullResult> remoteFiles, List<LastActivityUpdateDto> lastActivities, string userId, LocalDBContext db)
    {
        if (remoteFiles.Count == 0 && lastActivities.Count == 0)
            return;

        var fileIds = remoteFiles.Select(f => f.Id).ToList();
        // An id present in both lists is added twice; Contains in the query makes the duplicate
        // harmless.
        foreach (var item in lastActivities) { fileIds.Add(item.Id); }
        var localFiles = await db.Files
            .Where(f => f.UserId == userId && fileIds.Contains(f.Id))
            .ToListAsync();

        // handle file activity history from other devices. (bundle files specifically)
        foreach (var activity in lastActivities)
        {
            var localFile = localFiles.FirstOrDefault(f => f.Id == activity.Id);
            // LastActivityUtc only moves forward. An activity for a file with no local row is
            // ignored.
            if (localFile is not null && activity.LastActivityUtc > localFile.LastActivityUtc)
            {
                localFile.LastActivityUtc = activity.LastActivityUtc;
            }
        }

        var now = DateTime.UtcNow;
        var binPeriod = now.AddDays(-SyncExtensions.BinPeriodDays);

        foreach (var remoteFile in remoteFiles)
        {
            var fileId = remoteFile.Id;
            var localFile = localFiles.FirstOrDefault(f => f.Id == fileId);

            // Explicit New File arrival
            if (localFile is null)
            {
                // A lifted comparison with a null DeletedAtUtc is false, hence the separate null
                // test. The condition matches the one in Pull_DownloadFilesAsync, so rows are
                // created for the files that had a download queued.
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
                // When both sides are trashed, the later update stamp and the earlier deletion
                // time are kept. Example: local deleted 10:00 with stamp 10:00, remote deleted
                // 09:00 with stamp 11:00. The result is stamp 11:00 and time 09:00, and the dirty
                // flag is (11:00 == 10:00) or (09:00 == 10:00), which is false.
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
                // Otherwise the newer update stamp wins, and equal stamps go to the remote.
                // Example: a local restore stamped 12:00 against a remote deletion stamped 11:00
                // keeps the restore and stays dirty, so it is pushed.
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
                // Equal names settle the field whatever its state, including a pending conflict.
                localFile.Name_Base = remoteFile.Name;
                localFile.Name_Remote = null;
                localFile.Name_State = MetadataState.Clean;
            }
            else
            {
                // Names kept local are left unchanged.
                switch (localFile.Name_State)
                {
                    // Conflict_KeepRemote is treated like Clean, so a choice to keep the remote
                    // name is carried out here.
                    case MetadataState.Clean:
                    case MetadataState.Conflict_KeepRemote:
                        // No local changes, take remote explicitly
                        localFile.Name = remoteFile.Name;
                        localFile.Name_Base = remoteFile.Name;
                        localFile.Name_Remote = null;
                        localFile.Name_State = MetadataState.Clean;
                        break;

                    // Unlike folders, a file renamed on both sides keeps its local name and
                    // becomes Conflict_PendingDecision with the remote name stored. If the remote
                    // still equals the base, the local rename stays Dirty for the next push.
                    case MetadataState.Dirty:
                        // Both changed, trigger Name conflict
                        if (remoteFile.Name != localFile.Name_Base)
                        {
                            localFile.Name_Remote = remoteFile.Name;
                            localFile.Name_State = MetadataState.Conflict_PendingDecision;
                        }
                        break;

                    case MetadataState.Conflict_PendingDecision:
                        // Update the remote view specifically
                        localFile.Name_Remote = remoteFile.Name;
                        break;
                }
            }

            // FOLDER STATE MACHINE
            if (localFile.FolderId == remoteFile.FolderId)
            {
                // A matching folder id settles the field, including a pending conflict.
                localFile.FolderId_Base = remoteFile.FolderId;
                localFile.FolderId_Remote = null;
                localFile.FolderId_State = MetadataState.Clean;
            }
            else
            {
                // Folder ids follow the same rules as names, including leaving those kept local
                // untouched.
                switch (localFile.FolderId_State)
                {
                    // Conflict_KeepRemote takes the remote folder id and becomes Clean.
                    case MetadataState.Clean:
                    case MetadataState.Conflict_KeepRemote:
                        localFile.FolderId = remoteFile.FolderId;
                        localFile.FolderId_Base = remoteFile.FolderId;
                        localFile.FolderId_Remote = null;
                        localFile.FolderId_State = MetadataState.Clean;
                        break;

                    // Example: base folder F1, local F2 (Dirty). A remote F1 keeps the move
                    // pending for push; a remote F3 stores F3 as the remote value and raises a
                    // pending conflict.
                    case MetadataState.Dirty:
                        if (remoteFile.FolderId != localFile.FolderId_Base)
                        {
                            localFile.FolderId_Remote = remoteFile.FolderId;
                            localFile.FolderId_State = MetadataState.Conflict_PendingDecision;
                        }
                        break;

                    case MetadataState.Conflict_PendingDecision:
                        localFile.FolderId_Remote = remoteFile.FolderId;
                        break;
                }
            }

            // FILE CONTENT STATE MACHINE
            if (localFile.Sha256 == remoteFile.Sha256)
            {
                // Equal hashes mean both sides hold the same content, so any conflict ends and the
                // base advances. Scale, IsBundle and FileUpdatedAtUtc are not touched on this
                // path.
                localFile.Sha256_Base = remoteFile.Sha256;
                localFile.Sha256_Remote = null;
                localFile.FileUpdatedAtUtc_Remote = null;
                localFile.Sha256_State = MetadataState.Clean;
            }
            else
            {
                // Contents kept local are left unchanged.
                switch (localFile.Sha256_State)
                {
                    // Pull_DownloadFilesAsync queues a download for these same states. The row
                    // here takes the remote hash, scale, bundle flag and timestamp, and all
                    // remote-copy fields are cleared.
                    case MetadataState.Clean:
                    case MetadataState.Conflict_KeepRemote:
                    case MetadataState.Conflict_KeepBoth:
                        // No conflict: blindly advance local file state
                        localFile.Sha256 = remoteFile.Sha256;
                        localFile.Sha256_Base = remoteFile.Sha256;
                        localFile.Sha256_State = MetadataState.Clean;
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
                                localFile.Sha256_Remote = remoteFile.Sha256;
                                localFile.FileUpdatedAtUtc_Remote = remoteFile.FileUpdatedAtUtc;
                                localFile.Sha256_State = MetadataState.Conflict_PendingDecision;
                            }
                            break;
                        }

                    case MetadataState.Conflict_PendingDecision:
                        // Only the remote view is refreshed; local content and the pending state
                        // stay for the user to decide.
                        localFile.Sha256_Remote = remoteFile.Sha256;
                        localFile.FileUpdatedAtUtc_Remote = remoteFile.FileUpdatedAtUtc;
                        break;
                }
            }
        }
    }

    public async Task<bool> IsFileInConflictAsync(string fileId)
    {
        // Returns false without a database read when no user is logged in. Only
        // Conflict_PendingDecision counts, and trashed files are included here, unlike in
        // GetConflitsCountAsync.
        if (!_userManager.HasLoggedInUser) return false;
        string userId = _userManager.UserId;

        return await LocalDBContext.ReadAsync(async db =>
        {
            return await db.Files
                .AsNoTracking()
                .AnyAsync(f => f.UserId == userId && f.Id == fileId
                    && (f.Sha256_State == MetadataState.Conflict_PendingDecision
                    || f.Name_State == MetadataState.Conflict_PendingDecision
                    || f.FolderId_State == MetadataState.Conflict_PendingDecision));
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Counts the files outside the trash with a field waiting for a decision, as the conflict
    /// dialog lists them.
    /// </summary>
    protected override async Task<int> GetConflitsCountAsync()
    {
        // Returns 0 when no user is logged in. Fields already decided (KeepLocal, KeepRemote,
        // KeepBoth) are not counted.
        if (!_userManager.HasLoggedInUser) return 0;
        string userId = _userManager.UserId;

        return await LocalDBContext.ReadAsync(async db =>
        {
            return await db.Files
                .AsNoTracking()
                .CountAsync(f => f.UserId == userId && f.DeletedAtUtc == null
                    && (f.Sha256_State == MetadataState.Conflict_PendingDecision
                    || f.Name_State == MetadataState.Conflict_PendingDecision
                    || f.FolderId_State == MetadataState.Conflict_PendingDecision))
                .ConfigureAwait(false);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs after a push and refreshes the conflict count that RestoreAsync and RestoreAllAsync
    /// also refresh.
    /// </summary>
    protected override async Task PostPushAsync(CancellationToken token)
    {
        // A pull or a push may have found new conflicts.
        await OnConflictsCountChangedAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Adds the legacy tablature named fileName as a new file of the user, in the given folder; the
    /// next push sends it as a creation.
    /// </summary>
    private async Task CommitFileAsync(LocalDBContext db, string userId, string fileName, string? folderId)
    {
        // The legacy file sits in the old tablature folder under fileName with ".pan" appended. An
        // unreadable file is reported and skipped without adding a row.
        string legacyPath = Path.Combine(Paths.Legacy_OldTablatureFolder(), fileName + ".pan");
        var fileResult = PanFileReader.ReadFromPath(legacyPath);
        if (!fileResult.IsSuccess)
        {
            fileResult.Report();
            return;
        }

        var newFile = ClientUserFile.New(fileName, folderId, userId);
        // InternalSaveFileAsync makes the first content its base, so the content state ends Clean.
        // Sending the content then depends on the row's IsDirty_Creation, which
        // BuildPushRequestAsync turns into IsNew and ContentChanged.
        await InternalSaveFileAsync(fileResult.Value, newFile, db);
    }

    #endregion
    #region Push ----------------------------------------------------------------------------------

    /// <summary>
    /// Sends the local changes of folders and files. Contents the server asks for are uploaded,
    /// then committed; a content counts as pushed only once committed. The local rows take the
    /// server's answer even when an upload or the commit fails.
    /// </summary>
    protected override async Task<bool> PushAsync(string userId, ApiClient apiClient, CancellationToken token)
    {
        // Returns true without a request when no folder or file has anything to send.
        PushRequest request = await BuildPushRequestAsync(userId, token).ConfigureAwait(false);
        if (request.Files.Count == 0 && request.Folders.Count == 0) return true;

        var response = await apiClient.PostAsync(
            "api/cloud/files/push",
            JsonContext.Default.PushResponse,
            request,
            token).ConfigureAwait(false);

        // When the push call fails, no local row changes, and the same rows are gathered again by
        // the next push.
        if (!response.IsSuccess)
            return false;

        List<string> committedIds = [];
        try
        {
            // Only results marked RequiresUpload that carry an upload payload are uploaded, which
            // is why later code can dereference UploadPayload.
            var toUpload = response.Content.Files
                .Where(r => r.ContentResult == EMetadataPushResult.RequiresUpload && r.UploadPayload != null)
                .ToList();

            if (toUpload.Count > 0)
            {
                var uploaded = await Push_UploadFilesAsync(toUpload, userId, token).ConfigureAwait(false);
                // A commit is requested only when at least one upload succeeded; otherwise
                // committedIds stays empty.
                if (uploaded.Count > 0)
                    committedIds = await Push_CommitAsync(uploaded, apiClient, token).ConfigureAwait(false);
            }

            return true;
        }
        finally
        {
            // The finally block runs after success, after any exception and after cancellation
            // once the push response has arrived, so accepted names, folders and deletions are
            // recorded even if an upload threw. If this call throws, its exception replaces the
            // earlier one. StateChanged fires only when a shown value was replaced.
            bool stateChanged = await Push_UpdateDatabaseAsync(request, response.Content, committedIds, userId).ConfigureAwait(false);
            if (stateChanged) StateChanged?.Invoke();
        }
    }

    /// <summary>
    /// Collects every row with something to send, without tracking, and maps its states to the
    /// flags of the push DTOs.
    /// </summary>
    private async Task<PushRequest> BuildPushRequestAsync(string userId, CancellationToken token)
    {
        var request = new PushRequest();

        await LocalDBContext.ReadAsync(async db =>
        {
            var folders = await db.Folders
                .AsNoTracking()
                .Where(f => f.UserId == userId
                    && (f.IsDirty_Creation || f.IsDirty_DeletedAt || f.IsDirty_PinnedAt
                    || f.Name_State == MetadataState.Dirty || f.Name_State == MetadataState.Conflict_KeepLocal))
                .ToListAsync(token)
                .ConfigureAwait(false);

            // ForceName is set only for Conflict_KeepLocal. IsDeleted needs both the dirty flag
            // and a deletion time, so a restored folder with a dirty flag is sent with IsDeleted
            // false.
            request.Folders = folders.Select(f => new FolderPushDto
            {
                Id = f.Id,
                IsNew = f.IsDirty_Creation,
                CreatedAtUtc = f.CreatedAtUtc,
                Name = f.Name,
                BaseName = f.Name_Base,
                NameChanged = f.Name_State is MetadataState.Dirty or MetadataState.Conflict_KeepLocal,
                ForceName = f.Name_State == MetadataState.Conflict_KeepLocal,
                PinnedAtUtc = f.PinnedAtUtc,
                PinChanged = f.IsDirty_PinnedAt,
                IsDeleted = f.IsDirty_DeletedAt && f.DeletedAtUtc != null,
            }).ToList();

            // Rows with PermanentlyDeletedAtUtc set are always included, so a permanent delete is
            // sent on every push until the server's answer removes the row.
            var files = await db.Files
                .AsNoTracking()
                .Where(f => f.UserId == userId
                    && (f.IsDirty_Creation || f.IsDirty_DeletedAt || f.PermanentlyDeletedAtUtc != null
                    || f.Name_State == MetadataState.Dirty || f.Name_State == MetadataState.Conflict_KeepLocal
                    || f.FolderId_State == MetadataState.Dirty || f.FolderId_State == MetadataState.Conflict_KeepLocal
                    || f.Sha256_State == MetadataState.Dirty || f.Sha256_State == MetadataState.Conflict_KeepLocal))
                .ToListAsync(token)
                .ConfigureAwait(false);

            // ContentChanged is true for new files even when their content state is Clean, which
            // is how a file saved by InternalSaveFileAsync gets its content uploaded. The
            // is-pattern binds tighter than ||, so the Dirty/KeepLocal test applies only to
            // Sha256_State.
            request.Files = files.Select(f => new FilePushDto
            {
                Id = f.Id,
                IsNew = f.IsDirty_Creation,

                Name = f.Name,
                BaseName = f.Name_Base,
                NameChanged = f.Name_State is MetadataState.Dirty or MetadataState.Conflict_KeepLocal,
                ForceName = f.Name_State == MetadataState.Conflict_KeepLocal,

                FolderId = f.FolderId,
                BaseFolderId = f.FolderId_Base,
                FolderChanged = f.FolderId_State is MetadataState.Dirty or MetadataState.Conflict_KeepLocal,
                ForceFolder = f.FolderId_State == MetadataState.Conflict_KeepLocal,

                Sha256 = f.Sha256,
                BaseSha256 = f.Sha256_Base,
                ContentChanged = f.IsDirty_Creation || f.Sha256_State is MetadataState.Dirty or MetadataState.Conflict_KeepLocal,
                ForceContent = f.Sha256_State == MetadataState.Conflict_KeepLocal,
                FileUpdatedAtUtc = f.FileUpdatedAtUtc,
                Scale = f.Scale,
                IsBundle = f.IsBundle,

                LastActivityUtc = f.LastActivityUtc,

                DeletedAtUtc = f.DeletedAtUtc,
                DeletedAtUpdatedAtUtc = f.DeletedAtUpdatedAtUtc,
                DeletedChanged = f.IsDirty_DeletedAt,

                PermanentlyDeleted = f.PermanentlyDeletedAtUtc != null,
            }).ToList();
        }).ConfigureAwait(false);

        return request;
    }

    /// <summary>
    /// Uploads each content from a copy, so a save during a long upload cannot change the bytes
    /// being sent. A failed upload is reported and left for the next push.
    /// </summary>
    private async Task<List<FilePushResult>> Push_UploadFilesAsync(List<FilePushResult> results, string userId, CancellationToken token)
    {
        // Uploads run one after another. Cancellation is rethrown; any other error is reported and
        // the file is left out of the returned list, so it is not committed.
        List<FilePushResult> uploaded = [];

        foreach (var result in results)
        {
            token.ThrowIfCancellationRequested();

            string filePath = GetFilePath(userId, result.Id, createFolder: false);
            // The copy lives beside the file with extension .upload and is removed in the finally
            // block on every path, including failure and cancellation.
            string uploadFromPath = Path.ChangeExtension(filePath, ".upload");
            try
            {
                // A missing file is reported like any other upload failure and only skips this
                // entry.
                if (!File.Exists(filePath))
                    throw new Exception("Upload error: path " + filePath + " does not exist.");

                File.Copy(filePath, uploadFromPath, true);

                // UploadPayload is non-null here because PushAsync filtered out results without
                // one.
                await _sasClient.UploadWithRetriesAsync(result.UploadPayload!.UploadUrl, uploadFromPath, 3, token, 30).ConfigureAwait(false);
                uploaded.Add(result);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                ex.Report();
            }
            finally
            {
                DeleteFileFromDisk_BestEffort(uploadFromPath);
            }
        }

        return uploaded;
    }

    /// <summary>
    /// Returns the ids of the files whose uploaded content the server committed.
    /// </summary>
    private async Task<List<string>> Push_CommitAsync(List<FilePushResult> uploaded, ApiClient apiClient, CancellationToken token)
    {
        // Sends one commit for all uploaded files. The returned ids are matched against file ids
        // in Push_UpdateDatabaseAsync.
        var commitRequest = new CommitRequest
        {
            UploadSessionIds = uploaded.Select(r => r.UploadPayload!.UploadSessionId).ToList()
        };

        var commitResponse = await apiClient.PostAsync(
            "api/cloud/files/commit",
            JsonContext.Default.CommitResponse,
            commitRequest,
            token).ConfigureAwait(false);

        token.ThrowIfCancellationRequested();
        // A failed commit returns an empty list, so no RequiresUpload content counts as on the
        // server and those rows stay dirty for the next push.
        if (!commitResponse.IsSuccess)
            return [];

        return commitResponse.Content.SuccessfulCommitIds;
    }

    /// <summary>
    /// Applies the server's answer. An accepted field takes the pushed value as its base, and is
    /// Clean unless it changed again meanwhile; a rejected file field becomes a conflict holding
    /// the server value, while a rejected folder name takes the server name, as a pull does.
    /// Returns true when a shown value changed.
    /// </summary>
    private async Task<bool> Push_UpdateDatabaseAsync(PushRequest request, PushResponse response, List<string> committedIds, string userId)
    {
        // Matches each result to both the local row and the request entry, so a field is settled
        // only if it was actually sent. All changes are saved together at the end of the queued
        // callback.
        bool stateChanged = false;

        await LocalDBContext.QueueAsync(async db =>
        {
            var folderIds = response.Folders.Select(f => f.Id).ToList();
            var localFolders = await db.Folders
                .Where(f => f.UserId == userId && folderIds.Contains(f.Id))
                .ToListAsync().ConfigureAwait(false);

            foreach (var result in response.Folders)
            {
                var local = localFolders.FirstOrDefault(f => f.Id == result.Id);
                var pushed = request.Folders.FirstOrDefault(f => f.Id == result.Id);
                // Results whose row is gone, or that were not part of the request, are skipped.
                if (local is null || pushed is null) continue;

                // Folder rows are deleted here only for deletions that were actually pushed.
                if (pushed.IsDeleted)
                {
                    // The server has the deletion: the row can go, and its files are in no folder
                    // (as the server moved them).
                    await db.Files
                        .Where(f => f.UserId == userId && f.FolderId == local.Id)
                        .ExecuteUpdateAsync(s => s.SetProperty(f => f.FolderId, (string?)null)).ConfigureAwait(false);
                    db.Folders.Remove(local);
                    continue;
                }

                if (pushed.IsNew) local.IsDirty_Creation = false;
                // The pin flag is cleared only if the pin has not changed since the request was
                // built; a newer pin stays dirty.
                if (pushed.PinChanged && local.PinnedAtUtc == pushed.PinnedAtUtc) local.IsDirty_PinnedAt = false;
                // For a folder that is no longer deleted, the deletion flag is cleared.
                if (!local.DeletedAtUtc.HasValue) local.IsDirty_DeletedAt = false;

                if (pushed.NameChanged)
                {
                    if (result.NameResult == EMetadataPushResult.Accepted)
                    {
                        // Example: "A" was pushed and the local name is now "B". The base becomes
                        // "A", the state stays Dirty, and "B" goes out with the next push.
                        local.Name_Base = pushed.Name;
                        if (local.Name == pushed.Name)
                        {
                            local.Name_Remote = null;
                            local.Name_State = MetadataState.Clean;
                        }
                    }
                    else if (result.NameResult == EMetadataPushResult.Rejected_Conflict)
                    {
                        // A rejected folder name takes the server's name and becomes Clean, with
                        // no pending conflict.
                        local.Name = result.Name;
                        local.Name_Base = result.Name;
                        local.Name_Remote = null;
                        local.Name_State = MetadataState.Clean;
                        stateChanged = true;
                    }
                }
            }

            var fileIds = response.Files.Select(f => f.Id).ToList();
            var localFiles = await db.Files
                .Where(f => f.UserId == userId && fileIds.Contains(f.Id))
                .ToListAsync().ConfigureAwait(false);

            foreach (var result in response.Files)
            {
                var local = localFiles.FirstOrDefault(f => f.Id == result.Id);
                var pushed = request.Files.FirstOrDefault(f => f.Id == result.Id);
                if (local is null || pushed is null) continue;

                if (pushed.PermanentlyDeleted)
                {
                    // The row and its disk file are removed whatever the result fields say.
                    db.Files.Remove(local);
                    DeleteFileFromDisk(local);
                    continue;
                }

                // NAME
                if (pushed.NameChanged)
                {
                    if (result.NameResult == EMetadataPushResult.Accepted)
                    {
                        // The base takes the pushed name. The state becomes Clean only if the name
                        // was not changed again during the push.
                        local.Name_Base = pushed.Name;
                        if (local.Name == pushed.Name)
                        {
                            local.Name_Remote = null;
                            local.Name_State = MetadataState.Clean;
                        }
                    }
                    else if (result.NameResult == EMetadataPushResult.Rejected_Conflict)
                    {
                        // The local name is kept, and the server's name waits as the remote value
                        // for a decision.
                        local.Name_Remote = result.Name;
                        local.Name_State = MetadataState.Conflict_PendingDecision;
                    }
                }

                // FOLDER
                if (pushed.FolderChanged)
                {
                    if (result.FolderResult == EMetadataPushResult.Accepted)
                    {
                        // The same rule as names applies: the base takes the pushed folder id, and
                        // the field stays Dirty if the file moved again meanwhile.
                        local.FolderId_Base = pushed.FolderId;
                        if (local.FolderId == pushed.FolderId)
                        {
                            local.FolderId_Remote = null;
                            local.FolderId_State = MetadataState.Clean;
                        }
                    }
                    else if (result.FolderResult == EMetadataPushResult.Rejected_Conflict)
                    {
                        // The local folder id is kept, and the server's id waits as the remote
                        // value for a decision.
                        local.FolderId_Remote = result.FolderId;
                        local.FolderId_State = MetadataState.Conflict_PendingDecision;
                    }
                }

                // CONTENT
                bool contentOnServer = result.ContentResult is EMetadataPushResult.Accepted or EMetadataPushResult.NoOp
                    || (result.ContentResult == EMetadataPushResult.RequiresUpload && committedIds.Contains(result.Id));

                // Content counts as on the server when it was Accepted or NoOp, or when it needed
                // an upload that was committed. Example: a RequiresUpload whose upload failed is
                // not on the server, so the file stays Dirty and keeps IsDirty_Creation, and the
                // next push retries.
                if (pushed.ContentChanged && contentOnServer)
                {
                    // The base takes the pushed hash. The state becomes Clean only if no save
                    // changed the content during the push.
                    local.Sha256_Base = pushed.Sha256;
                    if (local.Sha256 == pushed.Sha256)
                    {
                        local.Sha256_Remote = null;
                        local.FileUpdatedAtUtc_Remote = null;
                        local.Sha256_State = MetadataState.Clean;
                    }
                }
                else if (result.ContentResult == EMetadataPushResult.Rejected_Conflict)
                {
                    // The server's hash and timestamp become the remote copy, and the local
                    // content is kept.
                    local.Sha256_Remote = result.Sha256;
                    local.FileUpdatedAtUtc_Remote = result.FileUpdatedAtUtc;
                    local.Sha256_State = MetadataState.Conflict_PendingDecision;
                }

                // A new file exists for the server once its content is there.
                if (pushed.IsNew && contentOnServer)
                    local.IsDirty_Creation = false;

                // DELETION (the later change wins on the server)
                if (pushed.DeletedChanged)
                {
                    // An accepted deletion clears the flag only when the stamp is unchanged since
                    // the request. A rejected one takes the server's deletion values and clears
                    // the flag.
                    if (result.DeletedResult == EMetadataPushResult.Accepted)
                    {
                        if (local.DeletedAtUpdatedAtUtc == pushed.DeletedAtUpdatedAtUtc)
                            local.IsDirty_DeletedAt = false;
                    }
                    else if (result.DeletedResult == EMetadataPushResult.Rejected_Conflict)
                    {
                        local.DeletedAtUtc = result.DeletedAtUtc;
                        local.DeletedAtUpdatedAtUtc = result.DeletedAtUpdatedAtUtc;
                        local.IsDirty_DeletedAt = false;
                        stateChanged = true;
                    }
                }
            }

            // One SaveChangesAsync writes all tracked changes. The ExecuteUpdateAsync calls for
            // files of deleted folders ran directly against the database earlier, not as part of
            // this save.
            await db.SaveChangesAsync().ConfigureAwait(false);
        }).ConfigureAwait(false);

        return stateChanged;
    }

    #endregion
}

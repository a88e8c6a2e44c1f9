/*
 * Keeps each user's course files on disk and their rows in the local database in step with the
 * cloud API. Each row tracks three hashes: the current file (Sha256), the last version agreed with
 * the server (Sha256_Base) and a differing server version seen in a conflict (Sha256_Remote).
 * Opening a course downloads it when the row or file is missing. Saving writes the file, rehashes
 * it, moves the row's state and asks for a debounced push. Pull downloads changed files to .tmp
 * files, applies state changes in one transaction, then promotes the temp files and records the
 * server time. Push sends Dirty and Conflict_KeepLocal rows, uploads and commits the files the
 * server asks for, then applies each result to its row.
 */
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.Services;
using Renroza.Core.Sync;
using Renroza.Localization;
using Renroza.Services.FileSync;
using System.Buffers;
using System.IO;
using System.Text.Json.Serialization.Metadata;

namespace Renroza.Services;

/// <summary>
/// Course sync on top of BackgroundSync, overriding its pull, push, pre-pull and post-push steps;
/// database writes go through LocalDBContext.QueueAsync and reads through ReadAsync.
/// </summary>
public class UserCourseSyncService : BackgroundSync, IUserCourseSyncService
{
    /// <summary>
    /// Holds the per-user last-sync time under Key_UserCourses_LastSync. Pull reads and advances
    /// it, and ClearDataIfNothingToPushAsync deletes it.
    /// </summary>
    private readonly KeyValueStore _keyValueStore;

    /// <summary>
    /// The shared API, SAS and user clients go to the base class; only the key-value store is kept
    /// here.
    /// </summary>
    public UserCourseSyncService(SasClient sasClient, ApiClient apiClient, UserManager userManager, KeyValueStore keyValueStore)
        : base(apiClient, userManager, sasClient, 20)
    {
        _keyValueStore = keyValueStore;
    }

    /// <summary>
    /// Due to the UI architecture, any dependency injected and used in it needs to have/need to be injected in the App.axaml.
    /// This method starts by migrating if necessary, and then starts a pull/push sync timer.<br/>
    /// Actual synchronization only occurs if the user is logged in.
    /// </summary>
    public void OnUserLoggedIn()
    {
        // Migrate is synchronous and swallows its own errors, so a failed legacy cleanup never
        // stops the background sync from starting.
        Migrate();
        StartBackgroundSync();
    }

    /// <summary>
    /// Returns true only when the user had no row in Dirty, Conflict_KeepLocal or
    /// Conflict_PendingDecision state; in that case every course row, the last-sync key and the
    /// course folder are removed. Rows in Conflict_KeepRemote or Conflict_KeepBoth do not block the
    /// clear. Returns false on pending work or on any exception.
    /// </summary>
    public async Task<bool> ClearDataIfNothingToPushAsync(string userId)
    {
        try
        {
            bool needsPush = false;
            // The pending check and the deletes run in one queued callback on one context, so the
            // decision and the delete use the same view of the table.
            await LocalDBContext.QueueAsync(async db =>
            {
                needsPush = await db.UserCourses
                .AsNoTracking()
                .Where(c => c.UserId == userId)
                .Where(c => c.Sha256_State == MetadataState.Conflict_PendingDecision || c.Sha256_State == MetadataState.Dirty || c.Sha256_State == MetadataState.Conflict_KeepLocal)
                .AnyAsync().ConfigureAwait(false);

                if (!needsPush)
                {
                    // ExecuteDeleteAsync issues a set-based DELETE straight to the database,
                    // without loading or tracking rows and without SaveChangesAsync.
                    await db.UserCourses
                        .Where(c => c.UserId == userId)
                        .ExecuteDeleteAsync().ConfigureAwait(false);

                    string lastSyncKey = KeyValueStore.Key_UserCourses_LastSync(userId);
                    // With the key gone, the next BuildPullRequestAsync sends DateTime.MinValue as
                    // the last sync time.
                    await _keyValueStore.DeleteAsync(lastSyncKey, db).ConfigureAwait(false);
                }
            }).ConfigureAwait(false);

            // The folder is deleted after the database callback has finished. If Directory.Delete
            // throws, the rows are already gone but the catch still returns false.
            if (!needsPush)
            {
                // delete the local files
                string folder = Paths.UserCoursesFolder(userId);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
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
    /// Deletes the legacy course folder if present; any I/O error is ignored.
    /// </summary>
    private void Migrate()
    {
        try
        {
            string oldCourseFolder = Paths.Legacy_OldCourseFolder();
            if (Directory.Exists(oldCourseFolder))
                Directory.Delete(oldCourseFolder, true);
        }
        catch { }
    }

    // User Course API
    //==========================================
    /// <summary>
    /// Opens the specified course, downloading the metadata and file from the server if necessary.<br/>
    /// If the metadata or file for the given course can't be retrieved, returns null.
    /// </summary>
    public async Task<PanFile?> OpenCourseAsync(string courseId)
    {
        try
        {
            string userId = _userManager.UserId;
            // Passing false leaves the folder alone: reading a course never creates its directory.
            string filePath = GetCoursePath(courseId, false);

            // FindAsync takes the composite key in the order (userId, courseId), the same order
            // used by every other lookup here.
            ClientUserCourse? metadata = await LocalDBContext.ReadAsync(async db =>
            {
                return await db.UserCourses.FindAsync(userId, courseId).ConfigureAwait(false);
            });

            // A row whose file is missing is also re-downloaded. CreateLocalCourseAsync then
            // overwrites that row with the server version and marks it Clean. For example, a Dirty
            // row with a deleted file comes back Clean with the server hash.
            if (metadata == null || !File.Exists(filePath)) // If metadata or file don't exist, this data isn't downloaded. Download it.
            {
                string pullString = ApiRoutes.CloudPullSingleCourseUrl(courseId);
                var remoteResult = await _apiClient.GetAsync(pullString, JsonContext.Default.CourseInitialPullResult);
                if (remoteResult.IsSuccess == false)
                {
                    // A failed single-course pull is shown to the user and the open returns null.
                    // No row or file is written.
                    NotificationHelpers.Notify(remoteResult, CustomAlerts.EAlertType.OpenCourseFailed);
                    return null;
                }

                // CreateLocalCourseAsync throws on any download or database failure, and the outer
                // catch turns that into a notification and a null result.
                metadata = await CreateLocalCourseAsync(remoteResult.Content, userId);
            }

            // Parsing the file runs on the thread pool, off the calling thread.
            var result = await Task.Run(() =>
            {
                return PanFileReader.ReadFromPath(filePath);
            });

            if (result.IsSuccess == false)
            {
                result.NotifyAndReport(CustomAlerts.EAlertType.OpenCourseFailed);
                return null;
            }

            return result.Value;
        }
        catch (Exception ex)
        {
            ex.NotifyAndReport();
            return null;
        }
    }

    /// <summary>
    /// Downloads one course straight to its final path and then inserts or overwrites its row as
    /// Clean. If anything fails, the file is removed and the exception is rethrown to the caller.
    /// </summary>
    private async Task<ClientUserCourse> CreateLocalCourseAsync(CourseInitialPullResult remote, string userId)
    {
        string courseId = remote.CourseId;
        string finalPath = GetCoursePath(courseId, false);

        try
        {
            // Unlike pull, this writes directly to the final course path rather than a .tmp file.
            // The server hash is passed along with the download.
            await _sasClient.DownloadWithRetriesAsync(remote.SasDownloadUrl, finalPath, remote.Sha256, 3).ConfigureAwait(false);

            // The new row starts Clean with Base equal to Sha256, because the file on disk is
            // exactly the server's copy. The null Remote fields mean there is no conflict.
            ClientUserCourse local = new()
            {
                UserId = userId,
                CourseId = remote.CourseId,
                CourseName = remote.CourseName,
                CourseAuthor = remote.CourseAuthor,

                Sha256 = remote.Sha256,
                Sha256_Base = remote.Sha256,
                Sha256_Remote = null,
                Sha256_State = MetadataState.Clean,

                FileUpdatedAtUtc = remote.FileUpdatedAtUtc,
                FileUpdatedAtUtc_Remote = null
            };

            await LocalDBContext.QueueAsync(async db =>
            {
                // The row is looked up again inside the queued context. When OpenCourseAsync found
                // a row but no file, that row exists and SetValues copies every field over it,
                // state included.
                ClientUserCourse? existing = await db.UserCourses
                    .Where(c => c.UserId == userId && c.CourseId == courseId)
                    .FirstOrDefaultAsync().ConfigureAwait(false);

                if (existing == null)
                {
                    await db.UserCourses.AddAsync(local).ConfigureAwait(false);
                }
                else
                {
                    db.Entry(existing).CurrentValues.SetValues(local);
                }

                await db.SaveChangesAsync().ConfigureAwait(false);
            });
            // Returns the detached object built above, not the tracked entity. The two hold the
            // same values after SetValues.
            return local;
        }
        catch
        {
            // Removing the file keeps a partial or unrecorded download from passing
            // OpenCourseAsync's File.Exists check on the next open.
            DeleteFileFromDisk_BestEffort(finalPath);
            throw;
        }
    }

    /// <summary>
    /// Saves the given UserCourse to the file system and applies the sync protocol against the remote and database versions of the given course.<br/>
    /// Upon saving the local file and updating the database, sends a debounced push to the cloud (if sync is enabled).
    /// </summary>
    public async Task<ClientUserCourse?> SaveCourseAsync(PanFile content, string courseId)
    {
        try
        {
            if (_userManager.HasLoggedInUser == false)
                return null;

            string userId = _userManager.UserId;

            ClientUserCourse? metadata = await LocalDBContext.ReadAsync(async db =>
            {
                return await db.UserCourses.FindAsync(userId, courseId).ConfigureAwait(false);
            });

            // Only courses that already have a row can be saved. An unknown course id returns null
            // before anything is written.
            if (metadata == null)
                return null;

            // 1. Save file to disk atomically
            string filePath = GetCoursePath(courseId, true);
            // The content goes to a .save sibling first and is then moved over the real file, so a
            // failed or partial write never replaces the existing course file.
            string savePath = Path.ChangeExtension(filePath, ".save");

            EmptyResult writeResult = await PanFileWriter.WriteToFileAsync(savePath, content);
            if (writeResult.IsSuccess == false)
            {
                // The partial .save file is removed, and the writer's exception is reported, or
                // one built from its Error text.
                DeleteFileFromDisk_BestEffort(savePath);
                (writeResult.Exception ?? new Exception($"SyncEngine.SaveCourseAsync.WriteToFileAsync returned an unsuccessful result:{Environment.NewLine}{writeResult.Error}")).Report();
                return null;
            }

            File.Move(savePath, filePath, overwrite: true);

            // 2. Compute new hash
            string newHash = CryptographyService.ComputeSHA256FromFile(filePath);

            // 3. Update entity state and 4. save to DB
            await LocalDBContext.QueueAsync(async db =>
            {
                // Re-reads the row inside the queued context and works the state out on it, so a
                // push or pull that changed the row after the first read is not overwritten.
                var local = await db.UserCourses.FindAsync(userId, courseId).ConfigureAwait(false);

                // If the row is gone by the time the queued work runs, nothing is saved. The push
                // is still requested and the row from the first read is returned.
                if (local != null)
                {
                    metadata = local;
                    metadata.Sha256 = newHash;
                    metadata.FileUpdatedAtUtc = DateTime.UtcNow;

                    // Saving content identical to the base clears any conflict and returns the row
                    // to Clean. Example: with base A, saving B gives Dirty; saving A again gives
                    // Clean with the Remote fields cleared, even from a conflict state.
                    if (metadata.Sha256 == metadata.Sha256_Base)
                    {
                        metadata.Sha256_Remote = null;
                        metadata.Sha256_State = MetadataState.Clean;
                        metadata.FileUpdatedAtUtc_Remote = null;
                    }
                    else
                    {
                        // Clean and Dirty both become Dirty. Any conflict state, including a
                        // choice the user already made, stays as it is unless the new hash equals
                        // the server's.
                        switch (metadata.Sha256_State)
                        {
                            case MetadataState.Clean:
                            case MetadataState.Dirty:
                                metadata.Sha256_State = MetadataState.Dirty;
                                break;
                            case MetadataState.Conflict_PendingDecision:
                            case MetadataState.Conflict_KeepLocal:
                            case MetadataState.Conflict_KeepRemote:
                            case MetadataState.Conflict_KeepBoth:
                                // If the user's save now matches the server's version, the
                                // conflict is over. Example: in a conflict with Remote C, saving
                                // content that hashes to C gives Dirty with Remote cleared, and
                                // the next push sends C against the old base.
                                if (metadata.Sha256 == metadata.Sha256_Remote)
                                {
                                    metadata.Sha256_Remote = null;
                                    metadata.Sha256_State = MetadataState.Dirty;
                                    metadata.FileUpdatedAtUtc_Remote = null;
                                }
                                break;
                        }
                    }

                    await db.SaveChangesAsync().ConfigureAwait(false);
                }
            });

            // 5. Trigger cloud push
            DebouncePush();

            // This is the tracked entity from the queued context when the row was found, otherwise
            // the row from the first read.
            return metadata;
        }
        catch (Exception ex)
        {
            ex.Report();
            return null;
        }
    }

    // Sync override
    //==========================================
    protected override async Task<PullResult> PullAsync(CancellationToken token)
    {
        if (_userManager.HasLoggedInUser == false)
            return PullResult.Fail();

        var request = await BuildPullRequestAsync().ConfigureAwait(false);

        token.ThrowIfCancellationRequested();

        // send the pull request to the api
        var response = await _apiClient.PostAsync(
            "api/cloud/courses/pull",
            JsonContext.Default.CoursePullResponse,
            request,
            token).ConfigureAwait(false);

        token.ThrowIfCancellationRequested();

        if (response.IsSuccess == false)
            return PullResult.Fail();

        // With no changes, only the last-sync time moves forward to the server's clock. A failed
        // save is ignored, so the next pull just resends the older time. The true/false passed to
        // PullResult.Success tells whether changes were applied.
        if (response.Content.Changes.Count == 0)
        {
            try
            {
                string lastSyncKey = KeyValueStore.Key_UserCourses_LastSync(_userManager.UserId);
                await _keyValueStore.SaveAsync(lastSyncKey, response.Content.ServerTimeUtc, JsonContext.Default.DateTime).ConfigureAwait(false);
            }
            catch { }

            return PullResult.Success(false);
        }

        // Applying changes hashes and moves files, so it runs on the thread pool.
        bool success = await Task.Run(async () =>
        {
            return await HandlePullResponseAsync(response.Content, token).ConfigureAwait(false);
        }).ConfigureAwait(false);

        return success
            ? PullResult.Success(true)
            : PullResult.Fail();
    }

    /// <summary>
    /// LastSyncedUtc is the stored time, or DateTime.MinValue when none is stored.
    /// ConflictsResolved lists the rows the user set to Conflict_KeepRemote. Those rows are
    /// downloaded and overwritten with the server copy later in this pull.
    /// </summary>
    private async Task<CoursePullRequest> BuildPullRequestAsync()
    {
        string userId = _userManager.UserId;
        CoursePullRequest request = new CoursePullRequest();
        string lastSyncKey = KeyValueStore.Key_UserCourses_LastSync(userId);

        await LocalDBContext.ReadAsync(async db =>
        {
            if (await _keyValueStore.ExistsAsync(lastSyncKey, db))
                request.LastSyncedUtc = await _keyValueStore.GetAsync(lastSyncKey, JsonContext.Default.DateTime, db).ConfigureAwait(false);
            else
                request.LastSyncedUtc = DateTime.MinValue;

            request.ConflictsResolved = await db.UserCourses.AsNoTracking()
                    .Where(c => c.UserId == userId && c.Sha256_State == MetadataState.Conflict_KeepRemote)
                    .Select(c => c.CourseId).ToListAsync().ConfigureAwait(false);
        }).ConfigureAwait(false);

        return request;
    }

    /// <summary>
    /// The order is download to temp files, apply database changes, then promote the temp files.
    /// The last-sync time advances only when promotion succeeds, so a failed promotion makes the
    /// same changes come back on the next pull.
    /// </summary>
    private async Task<bool> HandlePullResponseAsync(CoursePullResponse response, CancellationToken token)
    {
        string userId = _userManager.UserId;

        // start with the file downloads
        List<(string tempPath, string finalPath)> paths = [];
        try
        {
            await Pull_DownloadFilesAsync(response.Changes, paths, userId, token);
            // CancellationToken.None here: once the downloads have finished, the database update
            // is not cut short by the sync token.
            await Pull_ApplyDBChangesAsync(response.Changes, userId, CancellationToken.None);
            // Temp files left behind when promotion fails can be picked up by PrePullAsync on the
            // next run. It moves a .tmp into place when its hash matches the row.
            bool success = Pull_PromoteTempFiles(paths);

            if (success)
            {
                try
                {
                    string lastSyncKey = KeyValueStore.Key_UserCourses_LastSync(userId);
                    await _keyValueStore.SaveAsync(lastSyncKey, response.ServerTimeUtc, JsonContext.Default.DateTime).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ex.Report();
                }
            }
            
            return success;
        }
        catch (OperationCanceledException)
        {
            // On cancellation the temp downloads are deleted and the cancellation goes on to the
            // caller. Other errors delete them too, but return false.
            DeleteTempFiles(paths);
            throw;
        }
        catch (Exception ex)
        {
            DeleteTempFiles(paths);
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Chooses which changed courses need their file downloaded. Courses with no local row are
    /// skipped, because pull never creates rows; OpenCourseAsync does that.
    /// </summary>
    private async Task Pull_DownloadFilesAsync(List<CoursePullResult> remoteCourses, List<(string, string)> paths, string userId, CancellationToken token)
    {
        List<string> courseIds = remoteCourses.Select(f => f.CourseId).ToList();
        var localCourses = await LocalDBContext.ReadAsync(async db =>
        {
            return await db.UserCourses.AsNoTracking()
                .Where(c => c.UserId == userId && courseIds.Contains(c.CourseId))
                .ToListAsync().ConfigureAwait(false);
        }).ConfigureAwait(false);

        List<CourseDownloadAction> filesToDownload = [];
        foreach (var remote in remoteCourses)
        {
            string courseId = remote.CourseId;
            ClientUserCourse? local = localCourses.FirstOrDefault(f => f.CourseId == courseId);

            if (local == null)
                continue;

            // Equal hashes need no file, and a remote equal to the base means the server has not
            // moved since the last agreement, so any local edit is simply still waiting to be
            // pushed.
            if (local.Sha256 == remote.Sha256)
                continue;

            if (local.Sha256_Base == remote.Sha256)
                continue;

            // Example: base A, local A, remote B means the file is downloaded. Base A, local C,
            // remote B in Dirty state means no download, and Pull_ApplyDBChangesAsync marks the
            // row Conflict_PendingDecision.
            if (local.Sha256 == local.Sha256_Base) // local file was not changed. download
            {
                filesToDownload.Add(new() { Remote = remote, Action = EPullDownloadAction.Download });
                continue;
            }

            // files were different. for now, just check if it's a force overwrite
            if (local.Sha256_State == MetadataState.Conflict_KeepRemote)
            {
                filesToDownload.Add(new() { Remote = remote, Action = EPullDownloadAction.Download });
            }
        }

        if (filesToDownload.Count > 0)
        {
            await InternalDownloadFilesAsync(filesToDownload, paths, token);
        }
    }

    private async Task InternalDownloadFilesAsync(List<CourseDownloadAction> pullActions, List<(string, string)> paths, CancellationToken token)
    {
        // One SemaphoreSlim(6, 6) is shared by and handed to every download started below.
        SemaphoreSlim throttler = new SemaphoreSlim(6, 6);
        List<Task> tasks = [];
        foreach (var pullAction in pullActions)
        {
            token.ThrowIfCancellationRequested();
            var remote = pullAction.Remote;
            if (pullAction.Action == EPullDownloadAction.RepairFile || pullAction.Action == EPullDownloadAction.Download)
            {
                string finalPath = GetCoursePath(remote.CourseId, false);
                string tempPath = Path.ChangeExtension(finalPath, ".tmp");

                // For RepairFile, a .tmp that already holds the server hash is moved into place
                // and no download is queued. If that move throws, the error is reported and the
                // file is downloaded as usual.
                if (pullAction.Action == EPullDownloadAction.RepairFile)
                {
                    if (File.Exists(tempPath) && CryptographyService.ComputeSHA256FromFile(tempPath) == remote.Sha256)
                    {
                        try
                        {
                            File.Move(tempPath, finalPath, true);
                            continue; // file already exists where we need it to be
                        }
                        catch (Exception ex) { ex.Report(); }
                    }
                }

                // The pair is recorded before the download starts, so cleanup also covers partly
                // written temp files.
                paths.Add((tempPath, finalPath));
                tasks.Add(DownloadWithRetriesAsync(remote.SasDownloadUrl, tempPath, remote.Sha256, token, throttler));
            }
        }

        // WhenAll waits for every download and then rethrows a failure, and
        // HandlePullResponseAsync's catch deletes all the recorded temp files.
        await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    /// <summary>
    /// Applies the pulled hashes to the tracked rows in one transaction and rolls everything back
    /// on any exception. The cases mirror Pull_DownloadFilesAsync, which has already fetched a file
    /// for each row that takes the remote hash here.
    /// </summary>
    private async Task Pull_ApplyDBChangesAsync(List<CoursePullResult> remoteCourses, string userId, CancellationToken token)
    {
        await LocalDBContext.QueueAsync(async db =>
        {
            var tx = await db.Database.BeginTransactionAsync().ConfigureAwait(false);
            try
            {
                var courseIds = remoteCourses.Select(a => a.CourseId).ToList();
                var localCourses = await db.UserCourses
                    .Where(c => c.UserId == userId && courseIds.Contains(c.CourseId))
                    .ToListAsync(token).ConfigureAwait(false);

                foreach (var local in localCourses)
                {
                    token.ThrowIfCancellationRequested();

                    CoursePullResult? remote = remoteCourses.FirstOrDefault(a => a.CourseId == local.CourseId);
                    if (remote == null)
                        continue;

                    // The local file already equals the server's, so the row becomes Clean
                    // whatever state it was in, conflicts included.
                    if (local.Sha256 == remote.Sha256)
                    {
                        local.Sha256_Base = remote.Sha256;
                        local.Sha256_State = MetadataState.Clean;
                        local.Sha256_Remote = null;
                        local.FileUpdatedAtUtc_Remote = null;
                        continue;
                    }

                    switch (local.Sha256_State)
                    {
                        case MetadataState.Clean: // if the local was already synced with the remote, it's now regardless of the hash
                        case MetadataState.Conflict_KeepRemote: // what we know at this point is that the force-overwritten remote DOESN'T match local
                            local.Sha256 = remote.Sha256;
                            local.Sha256_Base = remote.Sha256;
                            local.Sha256_Remote = null;
                            local.Sha256_State = MetadataState.Clean;
                            local.FileUpdatedAtUtc_Remote = null;
                            break;
                        // Dirty with a remote equal to the base is left alone, because the local
                        // edit still needs to be pushed. A remote that moved as well records the
                        // server side and raises a conflict for the user.
                        case MetadataState.Dirty:
                            if (remote.Sha256 != local.Sha256_Base)
                            {
                                local.Sha256_Remote = remote.Sha256;
                                local.FileUpdatedAtUtc_Remote = remote.FileUpdatedAtUtc;
                                local.Sha256_State = MetadataState.Conflict_PendingDecision;
                            }
                            break;
                        case MetadataState.Conflict_PendingDecision: // we know server and local are both different, but the remote changed since the last pull. update conflicting values.
                            // Conflict_KeepLocal and Conflict_KeepBoth rows fall through the
                            // switch unchanged and keep the user's choice.
                            local.Sha256_Remote = remote.Sha256;
                            local.FileUpdatedAtUtc_Remote = remote.FileUpdatedAtUtc;
                            break;
                    }
                }

                token.ThrowIfCancellationRequested();
                await db.SaveChangesAsync().ConfigureAwait(false);
                await tx.CommitAsync().ConfigureAwait(false);
            }
            catch
            {
                await tx.RollbackAsync().ConfigureAwait(false);
                throw;
            }
            finally
            {
                tx?.Dispose();
            }
        });
    }

    /// <summary>
    /// Results that need no upload are applied right away. RequiresUpload results are applied only
    /// after both the upload and the commit succeed. Anything that failed stays Dirty or
    /// Conflict_KeepLocal and is sent again on the next push.
    /// </summary>
    protected override async Task<bool> PushAsync(string userId, ApiClient apiClient, CancellationToken token)
    {
        // Build request + populate local cache with pending push entries.
        CoursePushRequest request = await BuildPushRequestAsync(userId, token);
        // Returns true when there is nothing to push.
        if (request.LocalChanges.Count == 0) return true; // nothing to push, so not a failure but not a success either

        // Send request to the cloud API
        ApiResult<CoursePushResponse> response = await apiClient.PostAsync(
            "api/cloud/courses/push",
            JsonContext.Default.CoursePushResponse,
            request,
            token);

        if (response.IsSuccess == false)
            return false;

        var remoteCourses = response.Content.Results;
        if (remoteCourses.Count == 0) return true;

        // all metadata items that don't need a file upload are applied to the local database right away.
        List<CoursePushResult> toUpdateLocally = remoteCourses.Where(r => r.Result != EMetadataPushResult.RequiresUpload).ToList();

        try
        {
            // Process metadata items that were accepted and now require a file upload.
            List<CoursePushResult> toCommit = await Push_UploadFilesAsync(remoteCourses, userId, token).ConfigureAwait(false);

            // Confirm the successfully uploaded files with SAS commit endpoint
            if (toCommit.Count > 0)
            {
                var commitResult = await Push_CommitAsync(toCommit, apiClient, token).ConfigureAwait(false);
                // Each committed item has Accept() called on it before it joins the results
                // applied locally.
                toUpdateLocally.AddRange(commitResult);
            }

            return true;
        }
        finally
        {
            // Runs in finally, so results already decided are recorded even when an upload or
            // commit throws or is cancelled.
            await Push_UpdateDatabaseAsync(toUpdateLocally, userId).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Sends Dirty rows and Conflict_KeepLocal rows, the latter flagged ForcePush.
    /// Conflict_PendingDecision rows are held back until the user decides.
    /// </summary>
    private async Task<CoursePushRequest> BuildPushRequestAsync(string userId, CancellationToken token)
    {
        var request = new CoursePushRequest();

        await LocalDBContext.ReadAsync(async db =>
        {
            request.LocalChanges = await db.UserCourses
                .AsNoTracking()
                .Where(c => c.UserId == userId)
                .Where(c => c.Sha256_State == MetadataState.Dirty || c.Sha256_State == MetadataState.Conflict_KeepLocal)
                .Select(c => new CoursePushDto
                {
                    CourseId = c.CourseId,
                    CurrentSha256 = c.Sha256,
                    BaseSha256 = c.Sha256_Base,
                    FileUpdatedAtUtc = c.FileUpdatedAtUtc,
                    ForcePush = c.Sha256_State == MetadataState.Conflict_KeepLocal
                })
                .ToListAsync(token).ConfigureAwait(false);
        }).ConfigureAwait(false);

        return request;
    }

    private async Task<List<CoursePushResult>> Push_UploadFilesAsync(List<CoursePushResult> results, string userId, CancellationToken token)
    {
        List<CoursePushResult> toCommit = [];

        foreach (CoursePushResult result in results)
        {
            token.ThrowIfCancellationRequested();
            if (result.Result == EMetadataPushResult.RequiresUpload)
            {
                // Uses the userId passed in rather than the current user to build the path.
                string filePath = GetCoursePath(userId, result.CourseId, false);
                // The upload reads from a .upload copy, so a save that replaces the course file
                // mid-upload does not change the bytes being sent.
                string uploadFromPath = Path.ChangeExtension(filePath, ".upload");
                try
                {
                    // A missing file is reported and skipped like any other upload failure. The
                    // item is not committed.
                    if (!File.Exists(filePath))
                        throw new Exception("Upload error: path " + filePath + " does not exist.");

                    File.Copy(filePath, uploadFromPath, true);

                    await _sasClient.UploadWithRetriesAsync(result.UploadPayload!.UploadUrl, uploadFromPath, 3, token, 30).ConfigureAwait(false);
                    toCommit.Add(result);
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex)
                {
                    ex.Report();
                }
                finally
                {
                    // The .upload copy is deleted on success, failure and cancellation alike.
                    DeleteFileFromDisk_BestEffort(uploadFromPath);
                }
            }
        }

        return toCommit;
    }

    private async Task<List<CoursePushResult>> Push_CommitAsync(List<CoursePushResult> toCommit, ApiClient apiClient, CancellationToken token)
    {
        List<CoursePushResult> committed = [];
        // Upload session ids from the RequiresUpload items are committed in one request.
        CommitRequest cr = new CommitRequest { UploadSessionIds = toCommit.Where(item => item.Result == EMetadataPushResult.RequiresUpload).Select(item => item.UploadPayload!.UploadSessionId).ToList() };

        var commitResponse = await apiClient.PostAsync(
            "api/cloud/courses/commit",
            JsonContext.Default.CommitResponse,
            cr,
            token).ConfigureAwait(false);

        token.ThrowIfCancellationRequested();
        // A failed commit returns an empty list, so no uploaded course is marked as pushed.
        if (commitResponse.IsSuccess == false)
            return committed;

        // Only ids the server reports as committed, and that match an item sent here, are kept.
        foreach (string courseId in commitResponse.Content.SuccessfulCommitIds)
        {
            CoursePushResult? matchingMetadataItem = toCommit.FirstOrDefault(i => i.CourseId == courseId);
            if (matchingMetadataItem != null)
            {
                matchingMetadataItem.Accept();
                committed.Add(matchingMetadataItem);
            }
        }

        return committed;
    }

    /// <summary>
    /// Applies each push result in its own transaction. A failure on one course is reported and the
    /// loop goes on to the next. Results outside the cases below only reach SaveChangesAsync and
    /// leave the row as is.
    /// </summary>
    private async Task Push_UpdateDatabaseAsync(List<CoursePushResult> remoteCourses, string userId)
    {
        if (remoteCourses == null || remoteCourses.Count == 0)
            return;

        await LocalDBContext.QueueAsync(async db =>
        {
            foreach (var remote in remoteCourses)
            {
                try
                {
                    using var tx = await db.Database.BeginTransactionAsync().ConfigureAwait(false);

                    ClientUserCourse? local = await db.UserCourses.FindAsync(userId, remote.CourseId).ConfigureAwait(false);
                    // A row deleted meanwhile is skipped; the using declaration still disposes its
                    // transaction.
                    if (local == null)
                        continue;

                    switch (remote.Result)
                    {
                        case EMetadataPushResult.Accepted:
                        case EMetadataPushResult.NoOp:
                            local.Sha256_Base = remote.ServerSha256;
                            local.Sha256_Remote = null;
                            local.FileUpdatedAtUtc_Remote = null;

                            // Example: pushed B, server B gives Clean and takes the server's
                            // timestamp. If a save changed the file to C during the upload, the
                            // base becomes B and the row stays Dirty, so C goes out on the next
                            // push.
                            if (remote.ServerSha256 == local.Sha256) // Local content equals server (accepted or overwritten).
                            {
                                local.Sha256_State = MetadataState.Clean;
                                local.FileUpdatedAtUtc = remote.ServerFileUpdatedAt;
                            }
                            else // Meaning the server accepted a different upload (shouldn't normally happen).
                                local.Sha256_State = MetadataState.Dirty;
                            break;
                        case EMetadataPushResult.Rejected_Conflict:
                            if (remote.ServerSha256 == local.Sha256) // if the push rejection was due to a hash conflict because the sha matched (shouldn't ever happen, but whatever)
                            {
                                local.Sha256_Base = remote.ServerSha256;
                                local.FileUpdatedAtUtc = remote.ServerFileUpdatedAt;
                                local.Sha256_State = MetadataState.Clean;
                                local.Sha256_Remote = null;
                                local.FileUpdatedAtUtc_Remote = null;
                            }
                            else
                            {
                                // The server kept a different version, so the row waits for the
                                // user's decision, with the server hash and time recorded for
                                // display and comparison.
                                local.Sha256_State = MetadataState.Conflict_PendingDecision;
                                local.Sha256_Remote = remote.ServerSha256;
                                local.FileUpdatedAtUtc_Remote = remote.ServerFileUpdatedAt;
                            }

                            break;
                    }

                    await db.SaveChangesAsync().ConfigureAwait(false);
                    await tx.CommitAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ex.Report();
                }
            }
        }).ConfigureAwait(false);
    }

    // Pre-Pull and Post-Push Overrides
    //==================================================
    protected override async Task PrePullAsync(string userId, CancellationToken token)
    {
        // Cleans up .tmp files left over from an earlier pull. Each file name is taken as a course
        // id. A .tmp whose hash matches its row's Sha256 replaces the course file; otherwise it is
        // deleted.
        string courseFolder = Paths.UserCoursesFolder(userId);
        if (!Directory.Exists(courseFolder))
            return;

        var tempPaths = Directory.EnumerateFiles(courseFolder, "*.tmp").ToList();
        if (tempPaths.Count() == 0)
            return;

        List<string> courseIds = [];
        foreach (var path in tempPaths)
        {
            string courseId = Path.GetFileNameWithoutExtension(path);
            if (!string.IsNullOrEmpty(courseId))
                courseIds.Add(courseId);
        }

        if (courseIds.Count == 0) return;

        // Only the id and hash are read. .tmp files with no matching row are left where they are.
        var localCourses = await LocalDBContext.ReadAsync(async db =>
        {
            return await db.UserCourses.AsNoTracking()
                .Where(c => c.UserId == userId && courseIds.Contains(c.CourseId))
                .Select(c => new { c.CourseId, c.Sha256 })
                .ToListAsync(token).ConfigureAwait(false);
        }).ConfigureAwait(false);
        if (localCourses.Count == 0) return;

        await Task.Run(() =>
        {
            foreach (var path in tempPaths)
            {
                token.ThrowIfCancellationRequested();

                string courseId = Path.GetFileNameWithoutExtension(path);
                var local = localCourses.FirstOrDefault(c => c.CourseId == courseId);
                if (local != null)
                {
                    try
                    {
                        if (CryptographyService.ComputeSHA256FromFile(path) == local.Sha256)
                        {
                            string courseFilePath = GetCoursePath(local.CourseId, false);
                            File.Move(path, courseFilePath, true);
                        }
                        else
                        {
                            File.Delete(path);
                        }
                    }
                    catch { }
                }
            }
        }).ConfigureAwait(false);
    }

    protected override async Task PostPushAsync(CancellationToken token)
    {
        // After a push, conflict states may have changed, so the conflict count is refreshed.
        await OnConflictsCountChangedAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Only Conflict_PendingDecision counts as a conflict. Rows where the user already chose
    /// keep-local, keep-remote or keep-both do not.
    /// </summary>
    public async Task<bool> IsCourseInConflictAsync(string courseId)
    {
        if (_userManager.HasLoggedInUser == false) return false;
        string userId = _userManager.UserId;

        return await LocalDBContext.ReadAsync(async db =>
        {
            return await db.UserCourses
                .AsNoTracking()
                .AnyAsync(c => c.UserId == userId && c.CourseId == courseId && c.Sha256_State == MetadataState.Conflict_PendingDecision);
        });

    }

    /// <summary>
    /// Counts the current user's Conflict_PendingDecision rows, the same test as
    /// IsCourseInConflictAsync. Returns 0 when nobody is logged in.
    /// </summary>
    protected override async Task<int> GetConflitsCountAsync()
    {
        if (_userManager.HasLoggedInUser == false) return 0;
        string userId = _userManager.UserId;

        return await LocalDBContext.ReadAsync(async db =>
        {
            return await db.UserCourses
                .AsNoTracking()
                .CountAsync(c => c.UserId == userId && c.Sha256_State == MetadataState.Conflict_PendingDecision)
                .ConfigureAwait(false);
        }).ConfigureAwait(false);
    }

    // Helpers
    //==========================================
    private string GetCoursePath(string courseId, bool createFolder)
    {
        // Resolves the path for the currently logged-in user.
        return GetCoursePath(_userManager.UserId, courseId, createFolder);
    }

    private string GetCoursePath(string userId, string courseId, bool createFolder)
    {
        string filePath = Paths.UserCourseFilePath(userId, courseId);
        // Only callers that write, such as SaveCourseAsync, ask for the folder to be created.
        if (createFolder)
        {
            string courseFolder = Path.GetDirectoryName(filePath);
            if (courseFolder != null && !Directory.Exists(courseFolder))
                Directory.CreateDirectory(courseFolder);
        }

        return filePath;
    }
}

/*
 * Finds the logged-in user's courses and files that are waiting for a conflict decision, shows
 * them in a dialog, and records each choice the user makes. ResolveConflictsAsync reads everything
 * pending in one database read and fills in folder names for folder conflicts. It resets the
 * conflict count to zero for each kind with nothing pending, then opens the dialog with a view
 * model built around this resolver. A decision only moves a stored state from
 * Conflict_PendingDecision to a Conflict_Keep* value through the queued database context. Once the
 * dialog closes, if anything was resolved, both services recount their conflicts and start a sync.
 */
using Renroza.Core.Localization;
using Renroza.Core.Sync;
using Renroza.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace Renroza.Services;

public class SyncConflictResolver : ISyncConflictResolver
{
    private readonly UserManager _userManager;
    private readonly IDialogManager _dialogManager;
    private readonly IUserCourseSyncService _userCourseService;
    /// <summary>
    /// _fileSync covers files and _userCourseService covers courses; both expose the conflict-count
    /// hooks used below.
    /// </summary>
    private readonly SyncEngine _fileSync;

    public SyncConflictResolver(UserManager userManager, IDialogManager dialogManager, IUserCourseSyncService userCourseService, SyncEngine fileSync)
    {
        _userManager = userManager;
        _dialogManager = dialogManager;
        _userCourseService = userCourseService;
        _fileSync = fileSync;
    }

    public async Task ResolveConflictsAsync()
    {
        // Without a logged-in user, nothing is read and no dialog is shown.
        if (!_userManager.HasLoggedInUser)
        {
            return;
        }

        string userId = _userManager.UserId;

        // These lists are assigned before the lambda because the compiler cannot see that the read
        // delegate runs, and they stay empty if it does not.
        var courses = new List<ClientUserCourse>();
        var files = new List<ClientUserFile>();
        await LocalDBContext.ReadAsync(async db =>
        {
            // AsNoTracking fits here because these rows are only handed to the dialog, and the
            // resolve methods reload a row before changing it.
            courses = await db.UserCourses
                .AsNoTracking()
                .Where(c => c.UserId == userId
                         && c.Sha256_State == MetadataState.Conflict_PendingDecision)
                .ToListAsync().ConfigureAwait(false);

            // Deleted files are skipped, and a file is included if any one of its three tracked
            // metadata states is pending.
            files = await db.Files
                .AsNoTracking()
                .Where(f => f.UserId == userId 
                         && f.DeletedAtUtc == null
                         && (f.Sha256_State == MetadataState.Conflict_PendingDecision
                         || f.Name_State == MetadataState.Conflict_PendingDecision
                         || f.FolderId_State == MetadataState.Conflict_PendingDecision))
                .ToListAsync().ConfigureAwait(false);

            // Both the local and remote folder ids are gathered, for folder conflicts only, so
            // that one query fetches every name needed.
            var folderIds = new List<string>();
            foreach (var file in files)
            {
                if (file.FolderId_State == MetadataState.Conflict_PendingDecision)
                {
                    if (!string.IsNullOrEmpty(file.FolderId))
                        folderIds.Add(file.FolderId);

                    if (!string.IsNullOrEmpty(file.FolderId_Remote))
                        folderIds.Add(file.FolderId_Remote);
                }
            }
            // Folders are limited to the current user and projected to id and name.
            var folders = await db.Folders
                .AsNoTracking()
                .Where(f => f.UserId == userId
                         && folderIds.Contains(f.Id))
                .Select(f => new { f.Id, f.Name })
                .ToListAsync().ConfigureAwait(false);

            foreach (var file in files)
            {
                if (file.FolderId_State == MetadataState.Conflict_PendingDecision)
                {
                    // A folder id with no matching row gives an empty string rather than null.
                    file.FolderName = folders.FirstOrDefault(f => f.Id == file.FolderId)?.Name ?? "";
                    file.FolderName_Remote = folders.FirstOrDefault(f => f.Id == file.FolderId_Remote)?.Name ?? "";                    
                }
            }
        }).ConfigureAwait(false);

        // Counts are reset for each kind separately, so listeners see zero for a kind with nothing
        // pending even when the other kind still has conflicts.
        if (courses.Count == 0)
        {
            _userCourseService.ConflictsCountChanged?.Invoke(0);
        }
        if (files.Count == 0)
        {
            _fileSync.ConflictsCountChanged?.Invoke(0);
        }
        if (files.Count == 0 && courses.Count == 0)
        {
            return;
        }

        // The view model gets this resolver along with both lists, and its ConflictsResolvedCount
        // is read once the dialog closes.
        var vm = new ResolveConflictViewModel(this, courses, files);
        var dialog = new DialogViewModel
        {
            Content = vm,
            OkButtonText = Common.Close,
            HasCancelButton = false,
        };

        // This waits until the dialog is dismissed, which is done through its single Close button.
        await _dialogManager.ShowAsync(dialog);

        if (vm.ConflictsResolvedCount > 0)
        {
            // Counts are recomputed after the decisions have been stored.
            await _fileSync.OnConflictsCountChangedAsync();
            await _userCourseService.OnConflictsCountChangedAsync();

            // Both syncs are started without awaiting and their tasks are discarded, so this
            // method returns without waiting for them.
            _ = _fileSync.SyncNowAsync(20);
            _ = _userCourseService.SyncNowAsync(20);
        }
    }

    public async Task<bool> ResolveConflictAsync(IConflict conflict, SyncConflictDecision decision)
    {
        if (!_userManager.HasLoggedInUser)
        {
            // True means there was nothing to do, either because there is no user or because there
            // is no decision; false comes only from the catch below.
            return true;
        }
        if (decision == SyncConflictDecision.None)
        {
            return true;
        }

        string userId = _userManager.UserId;
        try
        {
            switch (conflict.Type)
            {
                case SyncEntityType.Course:
                    await ResolveCourseConflictAsync(conflict, decision, userId).ConfigureAwait(false);
                    break;
                case SyncEntityType.File:
                    await ResolveFileConflictAsync(conflict, decision, userId).ConfigureAwait(false);
                    break;
                // Folder and setlist conflicts are accepted without any change.
                case SyncEntityType.Folder:
                    break;
                case SyncEntityType.Setlist:
                    break;
            }
            return true;
        }
        catch (Exception ex)
        {
            // The exception is reported and turned into false rather than passed on to the caller.
            ex.NotifyAndReport();
            return false;
        }
    }

    private async Task ResolveFileConflictAsync(IConflict conflict, SyncConflictDecision decision, string userId)
    {
        string fileId = conflict.Id;

        if (decision == SyncConflictDecision.None)
        {
            return;
        }

        // The queued context tracks changes, so the row loaded here is modified and saved inside
        // the same delegate.
        await LocalDBContext.QueueAsync(async db =>
        {
            var existing = await db.Files.Where(f => f.UserId == userId && f.Id == fileId).FirstOrDefaultAsync();
            if (existing is null)
            {
                return;
            }

            // KeepLocal is the default, so KeepBoth on a name or folder conflict acts as
            // KeepLocal; KeepBoth only takes effect for Sha256 conflicts.
            MetadataState state = MetadataState.Conflict_KeepLocal;
            if (decision == SyncConflictDecision.KeepRemote)
            {
                state = MetadataState.Conflict_KeepRemote;
            }
            else if (decision == SyncConflictDecision.KeepBoth && conflict.Metadata == ConflictualMetadata.Sha256)
            {
                state = MetadataState.Conflict_KeepBoth;

                // The local content is duplicated into a new file record in the same folder, named
                // with the NameCopy_Local format applied to the current name.
                string name = string.Format(Common.NameCopy_Local, existing.Name);
                var copy = ClientUserFile.Copy(existing, name, existing.FolderId);
                string localFile = Paths.UserTablatureFilePath(userId, existing.Id);
                string newFile = Paths.UserTablatureFilePath(userId, copy.Id);
                // The copy's id is regenerated until its file path is free, so the copy never
                // lands on an existing file.
                while (File.Exists(newFile))
                {
                    copy.Id = System.Guid.NewGuid().ToString();
                    newFile = Paths.UserTablatureFilePath(userId, copy.Id);
                }
                File.Copy(localFile, newFile, overwrite: true);

                // The added copy is saved together with the state change by the SaveChangesAsync
                // in the Sha256 case below.
                await db.AddAsync(copy);
            }

            switch (conflict.Metadata)
            {
                case ConflictualMetadata.Name:
                    // Each case changes a state only while it is still pending, so repeating a
                    // decision leaves an already decided state untouched.
                    if (existing.Name_State == MetadataState.Conflict_PendingDecision)
                    {
                        existing.Name_State = state;
                        await db.SaveChangesAsync();
                    }
                    break;
                case ConflictualMetadata.FolderId:
                    if (existing.FolderId_State == MetadataState.Conflict_PendingDecision)
                    {
                        existing.FolderId_State = state;
                        await db.SaveChangesAsync();
                    }
                    break;
                case ConflictualMetadata.Sha256:
                    if (existing.Sha256_State == MetadataState.Conflict_PendingDecision)
                    {
                        existing.Sha256_State = state;
                        await db.SaveChangesAsync();
                    }
                    break;
            }
        }
        ).ConfigureAwait(false);
    }

    private async Task ResolveCourseConflictAsync(IConflict conflict, SyncConflictDecision decision, string userId)
    {
        string courseId = conflict.Id;

        if (decision == SyncConflictDecision.None)
        {
            return;
        }

        await LocalDBContext.QueueAsync(async db =>
        {
            // Courses are looked up by CourseId within the user, not by a row id.
            var existing = await db.UserCourses.Where(c => c.UserId == userId && c.CourseId == courseId).FirstOrDefaultAsync();
            if (existing is null)
            {
                return;
            }

            // Courses offer no KeepBoth, so every decision other than KeepRemote keeps the local
            // version, as for file names and folders.
            if (existing.Sha256_State == MetadataState.Conflict_PendingDecision)
            {
                existing.Sha256_State = decision == SyncConflictDecision.KeepRemote
                    ? MetadataState.Conflict_KeepRemote
                    : MetadataState.Conflict_KeepLocal;
                await db.SaveChangesAsync();
            }
        }).ConfigureAwait(false);
    }
}

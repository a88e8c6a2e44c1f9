/*
 * Reads and updates the sync engine's local database: it lists trashed files with an optional
 * case-insensitive name filter, counts trashed and live files for the tabs, creates folders with
 * unique names, and removes folders. Folder creation loads the current user's live folder names
 * before inserting. Folder deletion runs in one transaction: it marks contained files deleted, may
 * start a file sync, calls the folder-deleting hook, then saves and commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Renroza.Core.Sync;
using Renroza.Localization;
using Renroza.Services.Sync;

namespace Renroza.Services
{
    public partial class SyncEngine : BackgroundSync
    {
        private async Task<List<ClientUserFile>> GetTrashFilesAsync(LocalDBContext db, string? searchText)
        {
            var userId = _userManager.UserId;
            IQueryable<ClientUserFile> query = db.Files.AsNoTracking().InTrash(userId);

            if (!string.IsNullOrEmpty(searchText))
            {
                // Both sides are lowercased, so the match ignores case; null or empty text skips
                // filtering.
                var lower = searchText.ToLower();
                query = query.Where(f => f.Name.ToLower().Contains(lower));
            }

            return await query
                .Select(f => new ClientUserFile
                {
                    Id = f.Id,
                    Name = f.Name,
                    FolderId = f.FolderId,
                    FolderName = f.Folder == null ? "" : f.Folder.Name,
                    LastActivityUtc = f.LastActivityUtc,
                    DeletedAtUtc = f.DeletedAtUtc,
                    Scale = f.Scale,
                    IsBundle = f.IsBundle,
                })
                .ToListAsync()
                .ConfigureAwait(false);
        }

        private async Task GetCountsAsync(LocalDBContext db, TabsCount count, string userId)
        {
            // Deleted uses the InTrash filter, while NonDeleted counts the user's files whose
            // DeletedAtUtc is null.
            count.Deleted = await db.Files.AsNoTracking().InTrash(userId).CountAsync().ConfigureAwait(false);

            count.NonDeleted = await db.Files.AsNoTracking()
                .Where(f => f.UserId == userId && f.DeletedAtUtc == null)
                .CountAsync()
                .ConfigureAwait(false);
        }

        private async Task<ClientUserFolder> CreateFolderAsync2(LocalDBContext db, string? folderName)
        {
            var folderNames = await db.Folders
                .AsNoTracking()
                .Where(f => f.UserId == _userManager.UserId && f.DeletedAtUtc == null)
                .Select(f => f.Name)
                .ToListAsync();

            var defaultName = folderName ?? MyTabs.NewFolderName;
            var uniqueName = defaultName;

            // The match is exact and case-sensitive. For example, if "Docs" and "Docs (2)" exist,
            // the loop tries "Docs (2)", then "Docs (3)", and stops there.
            for (int n = 2; folderNames.Contains(uniqueName); n++)
            {
                uniqueName = $"{defaultName} ({n})";
            }

            var folder = ClientUserFolder.New(uniqueName, _userManager.UserId);
            await db.Folders.AddAsync(folder);
            await db.SaveChangesAsync();
            return folder;
        }

        private async Task<bool> DeleteFoldersAsync2(LocalDBContext db, List<string> folderIds, bool deleteFiles)
        {
            // On any exception the error is logged and false is returned; the transaction is
            // disposed uncommitted.
            using var tran = await db.Database.BeginTransactionAsync();
            try
            {
                var now = DateTime.UtcNow;
                var folders = await db.Folders.Where(t => folderIds.Contains(t.Id)).ToListAsync();
                var filesterd = false;

                foreach (var folder in folders)
                {
                    var files = await db.Files.Where(t => t.FolderId == folder.Id).ToListAsync();

                    // Files are soft-deleted only when deleteFiles is set; otherwise they keep
                    // their FolderId.
                    if (files.Count > 0 && deleteFiles)
                    {
                        foreach (var file in files)
                            file.DeletedAtUtc = now;

                        filesterd = true;
                    }

                    db.Folders.Remove(folder);
                }

                // SyncFiles runs before SaveChangesAsync, while the file changes are only tracked
                // in this context.
                if (filesterd)
                    await SyncFiles(false);

                // The hook receives every requested id, including ids that matched no folder.
                await OnFolderDeleting(folderIds);
                await db.SaveChangesAsync();
                await tran.CommitAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "");
                return false;
            }
        }
    }
}

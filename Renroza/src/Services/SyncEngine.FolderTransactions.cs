/*
 * Runs two folder operations for the current user, each inside its own local database transaction:
 * soft-deleting a set of folders, and duplicating folders together with their child folders and
 * file records. Both methods open the transaction on the given context, stage every change on it,
 * save once and commit. A failure at any step rolls everything back, reports the exception, and
 * gives the caller false or an empty list instead of a thrown exception.
 */
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;

namespace Renroza.Services;

public partial class SyncEngine : BackgroundSync
{
    /// <summary>
    /// The query skips ids of other users and folders already deleted, so unknown or repeated ids
    /// change nothing; an empty list still commits and returns true.
    /// </summary>
    async Task<bool> RollbackFoldersTransaction(List<string> folderIds, bool deleteFiles, LocalDBContext db)
    {
        using var tr = await db.Database.BeginTransactionAsync();
        try
        {
            var userId = _userManager.UserId;
            var now = DateTime.UtcNow;

            var allFolders = await db.Folders
                .Where(f => f.UserId == userId && folderIds.Contains(f.Id) && f.DeletedAtUtc == null)
                .ToListAsync();

            foreach (var folder in allFolders)
            {
                // Every folder in the batch gets the same timestamp and is flagged dirty; none of
                // these edits reach the database until the single SaveChangesAsync call below.
                folder.DeletedAtUtc = now;
                folder.IsDirty_DeletedAt = true;
                await this.InternalDeleteFolderAsync(folder.Id, userId, db, deleteFiles: deleteFiles);
            }
            await db.SaveChangesAsync();
            await tr.CommitAsync();
            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            await tr.RollbackAsync();
            return false;
        }
    }

    /// <summary>
    /// Returns all new folder copies, top-level and child; on any exception it returns an empty
    /// list, the same result as when no id matched.
    /// </summary>
    async Task<List<ClientUserFolder>> DuplicateFoldersTransaction(List<string> ids, LocalDBContext db)
    {
        using var tr = await db.Database.BeginTransactionAsync();
        try
        {
            var userId = _userManager.UserId;
            var duplicatedFolders = new List<ClientUserFolder>();
            var copiedFiles = new List<ClientUserFile>();
            // light full tree scan
            var allFolders = await db.Folders
                .Where(f => f.UserId == userId && f.DeletedAtUtc == null)
                .ToListAsync();

            // Each selected folder is visited once even if its id is repeated in ids, and the
            // child lookup reuses the already loaded list instead of querying again.
            foreach (var folder in allFolders.Where(f => ids.Contains(f.Id)))
            {
                var newFolder = folder.Clone();
                newFolder.Name = $"Copy of {newFolder.Name}";
                newFolder.CreatedAtUtc = DateTime.UtcNow;
                newFolder.Id = Guid.NewGuid().ToString();
                await db.AddAsync(newFolder);
                duplicatedFolders.Add(newFolder);
                // duplicate all child folders
                var childrenFolders = this.GetAllChildForders(usderId: userId, folder.Id, allFolders);
                // Maps each original child id to its copy's id, for example child A to copy A', so
                // the file loop below can place A's files into A'.
                var childCopyIds = new Dictionary<string, string>();
                foreach (var childFolder in childrenFolders)
                {
                    var newChildFolder = childFolder.Clone();
                    newChildFolder.CreatedAtUtc = DateTime.UtcNow;
                    newChildFolder.Id = Guid.NewGuid().ToString();
                    childCopyIds[childFolder.Id] = newChildFolder.Id;
                    // Every child copy gets the new top-level copy as its parent, whatever its
                    // depth was in the original tree.
                    newChildFolder.ParentId = newFolder.Id; // update parent id to the newly created folder
                    await db.AddAsync(newChildFolder);
                    duplicatedFolders.Add(newChildFolder);
                }
                //duplicate file references into newly duplicated folders
                var fileslist = await db.Files.Where(f => f.FolderId == folder.Id && f.IsSoftDeletedAt == null).ToListAsync();
                foreach (var file in fileslist)
                {
                    var newFile = file.Clone();
                    newFile.Id = Guid.NewGuid().ToString();
                    newFile.CreatedAtUtc = DateTime.UtcNow;
                    // File copies clear the modifying account and are marked dirty; only files
                    // whose IsSoftDeletedAt is null are copied.
                    newFile.ModifiedAccountId = null;
                    newFile.IsDirty = true;
                    newFile.FolderId = newFolder.Id;
                    await db.AddAsync(newFile);
                    copiedFiles.Add(newFile);
                }
                //duplicate file refrences of the child folders [if it has any]
                foreach (var childFolder in childrenFolders)
                {
                    var filesInChildList = await db.Files.Where(f => f.FolderId == childFolder.Id && f.IsSoftDeletedAt == null).ToListAsync();
                    foreach (var file in filesInChildList)
                    {
                        var newFile = file.Clone();
                        newFile.Id = Guid.NewGuid().ToString();
                        newFile.CreatedAtUtc = DateTime.UtcNow;
                        newFile.ModifiedAccountId = null;
                        newFile.IsDirty = true;
                        newFile.FolderId = childCopyIds[childFolder.Id];
                        await db.AddAsync(newFile);
                        copiedFiles.Add(newFile);
                    }
                }
            }

            // All folder and file inserts are written in this one call, so a failure anywhere
            // before the commit leaves the database unchanged after the rollback.
            await db.SaveChangesAsync();

            await tr.CommitAsync();
            return duplicatedFolders;
        }
        catch (Exception ex)
        {
            ex.Report();
            await tr.RollbackAsync();
            return [];
        }
    }
}

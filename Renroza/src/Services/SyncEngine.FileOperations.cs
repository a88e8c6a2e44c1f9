/*
 * Runs the sync engine's local-database file and folder operations: duplicating folders with their
 * files, stamping last-viewed times, moving files while keeping folder sync metadata consistent,
 * and copying files. Each method creates its own context from ior, passes it to a local sql
 * function, and scopes every query to the current userId. Moves and last-viewed updates write
 * directly, while copies come from TryCopyFile, which may decline a file by returning null.
 */
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.Sync;
using Renroza.Core.Sync.Futures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Renroza.Services;

public partial class SyncEngine : BackgroundSync
{
	/// <summary>
	/// Copies each live folder in ids, and its live files, into a new folder, all inside one
	/// transaction so that a failure leaves no partial copies.
	/// </summary>
	private async Task<List<ClientUserFolder>> DuplicateFolders(List<string> ids)
	{
		var duplicatedFolders = new List<ClientUserFolder>();
		var copiedFiles = new List<ClientUserFile>();

		async Task<List<ClientUserFolder>> sql(LocalDBContext db)
		{
			using var transaction = await db.Database.BeginTransactionAsync();
			try
			{
				// The query is projected and untracked, so the source rows are only read and never
				// modified.
				var listResult = await db.Folders.AsNoTracking()
					.Where(f => ids.Contains(f.Id) && f.UserId == userId && f.DeletedAtUtc == null)
					.Select(f => new ClientUserFolder
					{
						Name = f.Name,
						PinnedAtUtc = f.PinnedAtUtc,

						Files = f.Files
							.Where(f => f.UserId == userId && f.DeletedAtUtc == null)
							.ToList()
					})
					.ToListAsync();
				foreach (var entity in listResult)
				{
					var name = string.Format(Localization.Common.NameCopy, entity.Name);

					var folder = ClientUserFolder.New(name, userId, entity.PinnedAtUtc);
					// This is the count of source files loaded, taken before any copy is
					// attempted.
					folder.FileCount = entity.Files.Count;

					await db.Folders.AddAsync(folder);
					duplicatedFolders.Add(folder);

					var files = entity.Files.OrderBy(f => f.LastActivityUtc).ToList();

					var now = DateTime.UtcNow;
					// Copies get ascending timestamps in the original activity order. With three
					// files they get now-2000ms, now-1998ms and now-1996ms, all still in the past.
					var fileTime = now.AddMilliseconds(-2000); //Past
					foreach (var file in files)
					{
						var newFile = TryCopyFile(file, file.Name, folder.Id, fileTime);
						if (newFile != null)
						{
							folder.Files.Add(newFile);
							copiedFiles.Add(newFile);
							fileTime = fileTime.AddMilliseconds(2); //Save time
						}
					}
				}

				await db.SaveChangesAsync();

				await transaction.CommitAsync();

				return duplicatedFolders;
			}
			catch (Exception ex)
			{
				// Undoes any writes and rethrows, so the caller sees the original exception.
				await transaction.RollbackAsync();

				throw;
			}
		}

		using LocalDBContext db = await ior.CreateDbContextAsync();

		return await sql(db);
	}






	public async Task TryCloseFile(string localFileId)
	{
		var now = DateTime.UtcNow;

		async Task<int> sql(LocalDBContext db)
		{
			// A single bulk UPDATE with no entity loading. An unknown id or another user's id
			// matches no rows and fails silently.
			return await db.Files
				.Where(f => f.UserId == userId && f.Id == localFileId)
				.ExecuteUpdateAsync(s => s.SetProperty(p => p.LastViewedUtc, now));
		}

		await using var db = await ior.CreateDbContextAsync();

		await sql(db);
	}

	public async Task TryUpdateFileLastViewed(string localFileId)
	{
		var now = DateTime.UtcNow;

		async Task<int> sql(LocalDBContext db)
		{
			return await db.Files
				.Where(f => f.UserId == userId && f.Id == localFileId)
				.ExecuteUpdateAsync(s => s.SetProperty(p => p.LastViewedUtc, now));
		}

		await using var db = await ior.CreateDbContextAsync();

		await sql(db);
	}

	public async Task TryUpdateFileLastViewed(List<string> fileIds)
	{
		async Task<int> sql(LocalDBContext db)
		{
			// Read once, so every matched file gets the same timestamp.
			var now = DateTime.UtcNow;

			return await db.Files
				.Where(f => f.UserId == userId && fileIds.Contains(f.Id))
				.ExecuteUpdateAsync(s => s.SetProperty(p => p.LastViewedUtc, now));
		}

		await using var db = await ior.CreateDbContextAsync();

		await sql(db);
	}






	public async Task TryMoveFiles(List<string> ids, string? toFolderId)
	{
		async Task sql(LocalDBContext db)
		{
			// A null or empty destination skips the check. Otherwise the destination must be a
			// live folder of this user, or nothing is moved.
			if (string.IsNullOrEmpty(toFolderId)
			|| await db.Folders.AnyAsync(f => f.UserId == userId && f.Id == toFolderId && f.DeletedAtUtc == null))
			{
				var listResult = await db.Files.Where(f => f.UserId == userId && ids.Contains(f.Id) && f.DeletedAtUtc == null).ToListAsync();
				foreach (var entity in listResult)
				{
					entity.FolderId = toFolderId;
					// The move returned the file to its last synced folder, so the local change
					// cancels out.
					if (entity.FolderId == entity.FolderId_Base) //Sync wins
					{
						entity.FolderId_Remote = null;
						entity.FolderId_State = MetadataState.Synced;
					}
					else
					{
						switch (entity.FolderId_State)
						{
							case MetadataState.Synced:
								//No conflict, pending sync 
								entity.FolderId_State = MetadataState.Dirty;
								break;
							case MetadataState.Pending:
							case MetadataState.Failed:
							case MetadataState.RemoteChanged:
								// The local value now equals what the remote reported, so the
								// remote value is dropped and the change is queued as Dirty.
								// Otherwise the state is kept. A file already Dirty matches no
								// case and stays Dirty.
								if (entity.FolderId == entity.FolderId_Remote)
								{
									//Sync just move file back
									//No conflict, double-safe: remote is actually synced, but local is marked conflicted
									entity.FolderId_Remote = null;
									entity.FolderId_State = MetadataState.Dirty;
								}
								break;
						}
					}
				}

				await db.SaveChangesAsync();
			}
		}

		using var db = await ior.CreateDbContextAsync();

		await sql(db);
	}

	public async Task<List<ClientUserFile>> TryCopyFiles(List<string> fileIds, IEnumerable<(string, string?)> filePairs, bool keepSameFolder, string? destinationFolderId)
	{
		var copiedFiles = new List<ClientUserFile>();

		async Task<List<ClientUserFile>> sql(LocalDBContext db)
		{
			var ids = fileIds.ToList();

			var filesQ = db.Files.Where(f => f.UserId == userId && ids.Contains(f.Id)).AsNoTracking();
			// Keeping the folder only requires the file not to be deleted. Copying elsewhere
			// requires that it is in no transition.
			if (keepSameFolder)
			{
				filesQ = filesQ.Where(f => f.DeletedAtUtc == null);
			}
			else
			{
				filesQ = filesQ.Where(f => f.Transition == FsTransition.None);
			}
			var fileList = await filesQ.ToListAsync();

			// Maps file id to an optional new name. A repeated id throws here, before any copy is
			// made.
			var names = filePairs.ToDictionary();
			foreach (var freshFile in fileList)
			{
				// Files without an entry keep their own name.
				var name = names.GetValueOrDefault(freshFile.Id, freshFile.Name);

				var now = DateTime.UtcNow;
				var result = TryCopyFile(freshFile, name, keepSameFolder ? freshFile.FolderId : destinationFolderId, now);
				if (result != null)
				{
					copiedFiles.Add(result);
				}
			}

			return copiedFiles;
		}

		using var db = await ior.CreateDbContextAsync();

		return await sql(db);
	}
}

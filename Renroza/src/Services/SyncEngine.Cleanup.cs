/*
 * Purges a user's soft-deleted file rows from the local database once their deletion time has
 * passed a cutoff, and counts that user's live files and folders with locally updated fields. Each
 * method opens its own context from the service provider and disposes it on return.
 */
using Avalonia.Controls.Notifications;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Core.Configuration;
using Renroza.Core.Http;
using Renroza.Core.Http.Models;
using Notepan.Misc;
using Renroza.Services.Notification;
using Notepan.Utilities;
using Renroza.ViewModels.Scopes;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Threading;
using Renroza.Core.Localization;
using Notepan.Utilities.Maui;
using Renroza.ViewModels.Common;
using Renroza.ViewModels.GlobalScopes.Windows;
using Renroza.ViewModels.GlobalScopes.Dialogs;
using Notepan.Configuration;
using NotepanShared;
using NotepanShared.Http;
using NotepanShared.Http.Models;
using NotepanShared.Models;
using NotepanShared.Models.Results;
using Renroza.Services.ClientNoteFile;
using Renroza.ViewModels.Common.Scopes;
using Notepan.Navigation;

namespace Renroza.Services
{
	public partial class SyncEngine : BackgroundSync
	{
		public async Task Clear(string userId)
		{
			using var db = services.GetService<LocalDBContext>();

			// A file is removed only when DeletedAtUtc is at or before binPeriod and
			// IsDirty_DeletedAt is false; rows whose deletion is still flagged dirty are kept.
			var deletedFiles = await db.Files
				.Where(f => f.UserId == userId
				&& f.DeletedAtUtc != null
				&& f.DeletedAtUtc <= binPeriod
				&& !f.IsDirty_DeletedAt)
				.ToListAsync();

			// An empty list stages nothing, so SaveChangesAsync then writes no rows.
			db.Files.RemoveRange(deletedFiles);
			await db.SaveChangesAsync();
		}

		public async Task<int> HasLocalChanges(string userId)
		{
			using var db = services.GetService<LocalDBContext>();
			// A file counts once even when several of its three tracked fields are ContentUpdated,
			// and deleted files are excluded.
			var localFilesChangesCount = await db.Files.AsNoTracking().Where(f => f.UserId == userId && f.DeletedAtUtc == null).Where(f => f.Sha256_State == ClientFileFieldState.ContentUpdated || f.Name_State == ClientFileFieldState.ContentUpdated || f.FolderId_State == ClientFileFieldState.ContentUpdated).CountAsync();
			var localFoldersChangesCount = await db.Folders.AsNoTracking().Where(f => f.UserId == userId && f.DeletedAtUtc == null && f.Name_State == ClientFileFieldState.ContentUpdated).CountAsync();

			// The result is a count, not a flag. For example, 2 changed files plus 1 folder with
			// an updated name gives 3, and zero means no pending local edits.
			return localFilesChangesCount + localFoldersChangesCount;
		}
	}
}

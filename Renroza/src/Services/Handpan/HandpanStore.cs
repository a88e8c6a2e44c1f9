/*
 * Keeps a signed-in user's handpans in a local EF Core database, serves them to the app through a
 * cached in-memory list, and syncs them with the server through the BackgroundSync pull and push
 * hooks. Local saves, updates and deletes write rows with IsDirty_Creation, IsDirty_Metadata or
 * IsDirty_Notes set and then call DebouncePush. PushAsync sends only those flagged rows, and
 * PullAsync fetches server changes since a stored watermark. Every change, local or from sync,
 * passes through OnHandpanUpdated or OnHandpanDeleted, which patch the cache before raising the
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Core.Sync;
using Renroza.ViewModels;

namespace Renroza.Services.Handpan;

/// <summary>
/// Payload for HandpanUpdated. IsUserAction is true when the change came from SaveNewAsync or
/// UpdateAsync, and false when it was applied from a pull or push result.
/// </summary>
public class HandpanUpdatedArgs(UserHandpanItem item, bool isUserAction)
{
    public UserHandpanItem Item { get; } = item;
    public bool IsUserAction { get; } = isUserAction;
}

public class HandpanStore : BackgroundSync
{
    /// <summary>
    /// Lazily filled cache of the current user's non-deleted items. Null means it has not been
    /// loaded, so the next GetHandpanItemsAsync reads the database. The event helpers edit this
    /// same list in place, so callers holding the returned list see later changes.
    /// </summary>
    private List<UserHandpanItem>? _userHandpanItems;
    private readonly KeyValueStore _keyValueStore;

    /// <summary>
    /// Raised with the handpan id after a local delete, or when a sync result removes a row. The
    /// cache has already been updated when it fires.
    /// </summary>
    public Action<Guid>? HandpanDeleted { get; set; }

    /// <summary>
    /// Raised after the cache is patched, both for local edits and for rows changed by pull or push
    /// results.
    /// </summary>
    public Action<HandpanUpdatedArgs>? HandpanUpdated { get; set; }

    /// <summary>
    /// The base class is given a 20-minute sync interval. The logout handler drops the cache so the
    /// next user's first read reloads from the database.
    /// </summary>
    public HandpanStore(ApiClient apiClient, UserManager userManager, KeyValueStore keyValueStore)
        : base(apiClient, userManager, intervalMinutes: 20)
    {
        _keyValueStore = keyValueStore;

        // Subscribe to logout event
        _userManager.LoggedOut += () =>
        {
            // Setting the cache to null, rather than emptying it, forces a fresh database read for
            // whoever signs in next.
            _userHandpanItems = null;

            return Task.CompletedTask;
        };
    }

    public void OnUserLoggedIn()
    {
        // Periodic syncing starts only here; the constructor wires the logout handler but starts
        // nothing.
        StartBackgroundSync(); // Start periodic background sync
    }

    /// <summary>
    /// Deletes all of the user's local handpans and their sync watermark, but only when no row is
    /// flagged dirty, so unpushed local work is kept. Exceptions are reported and swallowed.
    /// </summary>
    public async Task ClearDataIfNothingToPushAsync(string userId)
    {
        try
        {
            await LocalDBContext.QueueAsync(async db =>
            {
                IQueryable<ClientUserHandpan> localItems = db.UserHandpans
                    .AsNoTracking()
                    .Where(h => h.UserId == userId)
                    .Where(h => h.IsDirty_Creation ||
                                h.IsDirty_Metadata ||
                                h.IsDirty_Notes);

                // A single dirty row blocks the whole clear, and nothing is deleted in that case.
                if (!await localItems.AnyAsync())
                {
                    // ExecuteDeleteAsync runs a set-based delete in the database without the
                    // change tracker. It includes soft-deleted rows, since IsDeleted is not
                    // filtered.
                    await db.UserHandpans.Where(h => h.UserId == userId).ExecuteDeleteAsync();

                    string key = KeyValueStore.Key_Handpans_LastSync(userId);

                    // With the watermark key removed, the next pull starts without a stored
                    // last-sync time.
                    await _keyValueStore.DeleteAsync(key, db);
                }
            });
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }

    /// <summary>
    /// Reads one handpan with its notes, scoped to the current user, and returns null when no row
    /// matches. Unlike the cached list, it can return soft-deleted rows.
    /// </summary>
    public async Task<ClientUserHandpan?> GetAsync(Guid handpanId)
    {
        string userId = _userManager.UserId;

        return await LocalDBContext.ReadAsync(async db =>
        {
            return await db.UserHandpans
                .AsNoTracking()
                .Where(h => h.Id == handpanId && h.UserId == userId)
                .Include(h => h.Notes)
                .FirstOrDefaultAsync();
        });
    }

    /// <summary>
    /// Returns the cached list, loading it once from the database with notes and without
    /// soft-deleted rows. With no user, or on an error, it returns a new empty list and leaves the
    /// cache unfilled, so a later call tries again.
    /// </summary>
    public async ValueTask<List<UserHandpanItem>> GetHandpanItemsAsync()
    {
        string userId = _userManager.UserId;

        if (string.IsNullOrEmpty(userId))
        {
            return [];
        }

        try
        {
            if (_userHandpanItems is null)
            {
                List<ClientUserHandpan> userHandpans = await LocalDBContext.ReadAsync(async db =>
                {
                    return await db.UserHandpans
                        .AsNoTracking()
                        .Where(h => h.UserId == userId && !h.IsDeleted)
                        .Include(h => h.Notes)
                        .ToListAsync();
                });

                _userHandpanItems = userHandpans
                    .Select(h => new UserHandpanItem(h))
                    .ToList();
            }

            // The same list instance is returned on every call until logout, so adds, updates and
            // removals made by the event helpers show up in it.
            return _userHandpanItems;
        }
        catch (Exception ex)
        {
            ex.Report();

            return [];
        }
    }

    /// <summary>
    /// Builds a throwaway entity only to get its NotesHash. It narrows candidates by user and hash
    /// in the database, then compares the remaining fields in memory. Nothing is added to the
    /// context, and soft-deleted rows can match because IsDeleted is not checked.
    /// </summary>
    public async Task<Guid?> GetIdIfExistsAsync(HandpanViewModel viewModel)
    {
        return await LocalDBContext.QueueAsync(async db =>
        {
            ClientUserHandpan handpan = MakeNewHandpan(viewModel, _userManager.UserId);

            IReadOnlyList<ClientUserHandpan> existing = await db.UserHandpans
                .Where(h => h.UserId == handpan.UserId && h.NotesHash == handpan.NotesHash)
                .ToListAsync();

            foreach (ClientUserHandpan item in existing)
            {
                // An equal hash plus these four fields counts as the same handpan. Id and
                // timestamps are not compared because the candidate always has fresh ones.
                if (item.Name == viewModel.Name &&
                    item.UseCustomNumbering == viewModel.UseCustomNumbering &&
                    item.MutantNotesLayoutId == viewModel.MutantNotesLayoutId &&
                    item.IsFirstNoteCentered == viewModel.IsFirstNoteCentered)
                {
                    // Exists
                    return item.Id;
                }
            }

            // Does not exist
            return (Guid?)null;
        });
    }

    /// <summary>
    /// Inserts a new handpan flagged IsDirty_Creation. When checkIfExists is set, it first skips
    /// the insert if an identical handpan exists, using the same check as GetIdIfExistsAsync. On
    /// success it schedules a push and raises HandpanUpdated as a user action; errors are reported
    /// and returned as HandpanSaveResult.Error.
    /// </summary>
    public async Task<HandpanSaveResult> SaveNewAsync(HandpanViewModel viewModel, bool checkIfExists = false)
    {
        try
        {
            // The entity is built before the queued work so that the same instance, with its
            // generated id and notes, is both saved and wrapped for the event.
            ClientUserHandpan handpan = MakeNewHandpan(viewModel, _userManager.UserId);

            bool alreadyExists = false;

            await LocalDBContext.QueueAsync(async db =>
            {
                if (checkIfExists)
                {
                    IReadOnlyList<ClientUserHandpan> existing = await db.UserHandpans
                        .Where(h => h.UserId == handpan.UserId && h.NotesHash == handpan.NotesHash)
                        .ToListAsync();

                    foreach (ClientUserHandpan item in existing)
                    {
                        if (item.Name == viewModel.Name &&
                            item.UseCustomNumbering == viewModel.UseCustomNumbering &&
                            item.MutantNotesLayoutId == viewModel.MutantNotesLayoutId &&
                            item.IsFirstNoteCentered == viewModel.IsFirstNoteCentered)
                        {
                            // The flag carries the outcome out of the queued lambda, which has no
                            // return value.
                            alreadyExists = true;

                            return;
                        }
                    }
                }

                await db.UserHandpans.AddAsync(handpan);
                await db.SaveChangesAsync();
            });

            // A match skips both the push and the event, because nothing was written.
            if (alreadyExists)
            {
                return HandpanSaveResult.AlreadyExists;
            }

            DebouncePush();
            OnHandpanUpdated(new UserHandpanItem(handpan), isUserAction: true);

            return HandpanSaveResult.Saved;
        }
        catch (Exception ex)
        {
            ex.Report();
            return HandpanSaveResult.Error;
        }
    }

    /// <summary>
    /// A row never pushed is removed outright. A row the server already knows becomes soft-deleted
    /// and metadata-dirty, so the next push sends IsDeleted and the accepted result removes the
    /// row. Returns false when an exception is reported.
    /// </summary>
    public async Task<bool> DeleteAsync(Guid handpanId)
    {
        try
        {
            _ = _userManager.UserId;

            await LocalDBContext.QueueAsync(async db =>
            {
                ClientUserHandpan? handpan = await db.UserHandpans.FindAsync(handpanId);

                if (handpan!.IsDirty_Creation)
                {
                    // Doesn't exist on server - just delete locally
                    db.UserHandpans.Remove(handpan);
                }
                else
                {
                    // The row stays in the table until HandlePushResultAsync gets an accepted
                    // result for it. Meanwhile the IsDeleted filter in GetHandpanItemsAsync hides
                    // it on reload.
                    handpan.IsDeleted = true;
                    // Metadata-dirty is what makes BuildPushRequestAsync pick the row up when its
                    // notes are unchanged.
                    handpan.IsDirty_Metadata = true;
                    // The fresh timestamp also makes pull and push results that carry an older
                    // server version skip this row.
                    handpan.UpdatedAtUtc = DateTime.UtcNow;
                }

                await db.SaveChangesAsync();
            });

            DebouncePush();
            OnHandpanDeleted(handpanId);

            return true;
        }
        catch (Exception ex)
        {
            ex.Report();
            return false;
        }
    }

    /// <summary>
    /// Applies an edit to a stored handpan, or inserts a new one when the id is not found locally.
    /// Only the parts that changed are marked dirty. An edit equal to the stored state writes
    /// nothing but still returns the item and raises HandpanUpdated. Returns null on a reported
    /// error.
    /// </summary>
    public async Task<UserHandpanItem?> UpdateAsync(Guid handpanId, HandpanViewModel viewModel)
    {
        try
        {
            // Notes and their hash are built before the queued work. The hash is the fingerprint
            // used below to detect note changes.
            List<HandpanNote> newNotes = MakeNewNotes(viewModel.Notes, handpanId);
            string notesHash = HandpanNotesHasher.HashNotes(newNotes);

            UserHandpanItem? updatedItem = await LocalDBContext.QueueAsync(async db =>
            {
                ClientUserHandpan? existing = await db.UserHandpans.FindAsync(handpanId);

                // The inserted row gets a fresh id from MakeNewHandpan rather than handpanId, and
                // it is flagged as a creation.
                if (existing is null)
                {
                    // Handpan doesn't exist locally - save as new
                    ClientUserHandpan newHandpan = MakeNewHandpan(viewModel, _userManager.UserId);

                    await db.UserHandpans.AddAsync(newHandpan);
                    await db.SaveChangesAsync();

                    return new UserHandpanItem(newHandpan);
                }

                else
                {
                    //
                    // Handpan exists locally, so figure out whether we need to push changes upstream
                    //

                    // Notes are loaded so the returned item carries them whether or not they change.
                    db.Entry(existing)
                        .Collection(h => h.Notes)
                        .Load();

                    // For example, renaming only sets metadataChanged, so only IsDirty_Metadata is
                    // raised and the push carries metadata without notes.
                    bool metadataChanged = existing.Name != viewModel.Name ||
                                            existing.UseCustomNumbering != viewModel.UseCustomNumbering ||
                                            existing.MutantNotesLayoutId != viewModel.MutantNotesLayoutId ||
                                            existing.IsFirstNoteCentered != viewModel.IsFirstNoteCentered;

                    // Notes are compared only through the hash of the list that MakeNewNotes
                    // builds and sorts.
                    bool notesChanged = !notesHash.SequenceEqual(existing.NotesHash);

                    if (metadataChanged || notesChanged)
                    {
                        existing.UpdatedAtUtc = DateTime.UtcNow;
                        // Using |= keeps flags set by earlier unpushed edits; an edit here never
                        // clears a pending dirty flag.
                        existing.IsDirty_Notes |= notesChanged;
                        existing.IsDirty_Metadata |= metadataChanged;
                        // Editing revives a soft-deleted row that a push result has not yet
                        // removed.
                        existing.IsDeleted = false;
                        existing.Name = viewModel.Name;
                        existing.MutantNotesLayoutId = viewModel.MutantNotesLayoutId;
                        existing.UseCustomNumbering = viewModel.UseCustomNumbering;
                        existing.IsFirstNoteCentered = viewModel.IsFirstNoteCentered;
                        existing.NotesHash = notesHash;

                        if (notesChanged)
                        {
                            // Notes - remove old ones and save
                            // Old note rows are deleted and new ones added with fresh ids, rather
                            // than edited in place, so the stored set always equals the hashed
                            // set.
                            db.UserHandpanNotes.RemoveRange(existing.Notes);
                            // Clearing the navigation drops the entity's references to the removed
                            // rows before the replacements are added.
                            existing.Notes.Clear();

                            // The new rows already carry handpanId from MakeNewNotes, which links
                            // them to this handpan.
                            db.UserHandpanNotes.AddRange(newNotes);
                        }

                        await db.SaveChangesAsync();
                    }

                    return new UserHandpanItem(existing);
                }
            });

            // A push is scheduled even when nothing changed; when no row is dirty, PushAsync
            // returns early.
            DebouncePush();

            // Notify change (from handpan UI)
            if (updatedItem is not null)
            {
                OnHandpanUpdated(updatedItem, isUserAction: true);
            }

            return updatedItem;
        }
        catch (Exception ex)
        {
            ex.Report();
            return null;
        }
    }

    #region Sync

    /// <summary>
    /// Always reports zero conflicts to the base class. Competing versions are settled by
    /// UpdatedAtUtc in HandlePullResponseAsync and HandlePushResultAsync.
    /// </summary>
    protected override Task<int> GetConflitsCountAsync()
        => Task.FromResult(0);

    /// <summary>
    /// Creates an unsaved entity with a fresh id, both timestamps set to now, only IsDirty_Creation
    /// set, and notes built for that id. The hash is computed from those same notes, so it matches
    /// what is stored.
    /// </summary>
    private ClientUserHandpan MakeNewHandpan(HandpanViewModel viewModel, string userId)
    {
        Guid handpanId = Guid.NewGuid();

        ClientUserHandpan handpan = new()
        {
            Id = handpanId,
            UserId = userId,
            Name = viewModel.Name,
            UseCustomNumbering = viewModel.UseCustomNumbering,
            IsFirstNoteCentered = viewModel.IsFirstNoteCentered,
            MutantNotesLayoutId = viewModel.MutantNotesLayoutId,

            CreatedAtUtc = DateTime.UtcNow,
            UpdatedAtUtc = DateTime.UtcNow,

            IsDeleted = false,
            IsDirty_Metadata = false,
            IsDirty_Notes = false,
            IsDirty_Creation = true, // Mark as new since it doesn't exist on server
            Notes = MakeNewNotes(viewModel.Notes, handpanId)
        };

        handpan.NotesHash = HandpanNotesHasher.HashNotes(handpan.Notes);

        return handpan;
    }

    /// <summary>
    /// Converts view-model notes to models, drops percussive sounds, and gives each note a new id
    /// linked to the handpan. Sorting by HandpanPart also gives the same hash input for the same
    /// notes whatever their input order, provided HandpanPart values differ.
    /// </summary>
    private List<HandpanNote> MakeNewNotes(IEnumerable<InteractiveHandpanNoteViewModel> notes, Guid handpanId)
    {
        List<HandpanNote> newNotes = notes
            .Where(n => !n.IsPercussiveSound())
            .Select(n => n.ToModel())
            .OrderBy(n => n.HandpanPart)   // important so that they appear consistently after revisions
            .ToList();

        foreach (HandpanNote note in newNotes)
        {
            note.Id = Guid.NewGuid();
            note.HandpanId = handpanId;
        }

        return newNotes;
    }

    /// <summary>
    /// Overwrites a tracked local row with a server version. Metadata and notes are each replaced
    /// only when the server sent them. The row then takes the server timestamp and is marked
    /// synced. Always returns true.
    /// </summary>
    private bool AcceptServerState(ClientUserHandpan local, HandpanPullResult remote, LocalDBContext db)
    {
        if (remote.Metadata is not null)
        {
            // Update name, numbering, etc.
            local.UpdateMetadata(remote.Metadata);
        }

        if (remote.Notes is not null)
        {
            // Remove the old ones
            db.UserHandpanNotes.RemoveRange(local.Notes);
            local.Notes.Clear();

            // And replace them with the server ones
            foreach (HandpanNote note in remote.Notes)
            {
                // Server note ids are replaced with new local ones, and each note is relinked to
                // the local handpan id.
                note.Id = Guid.NewGuid();
                note.HandpanId = local.Id;
            }

            db.UserHandpanNotes.AddRange(remote.Notes);

            // The hash is recomputed so that the next UpdateAsync compares edits against the
            // server's notes.
            local.NotesHash = HandpanNotesHasher.HashNotes(local.Notes);
        }

        // Mark them as synced so they don't get pushed
        local.UpdatedAtUtc = remote.UpdatedAtUtc;
        local.Synced();

        return true;
    }

    /// <summary>
    /// Keeps the cache in step with one changed item, updating an existing entry in place so
    /// references held by callers stay current, then raises HandpanUpdated. When the cache is not
    /// loaded, nothing is patched and the next read loads from the database.
    /// </summary>
    private void OnHandpanUpdated(UserHandpanItem updatedItem, bool isUserAction)
    {
        // If we already have in in memory array, then refresh it
        if (_userHandpanItems != null)
        {
            UserHandpanItem? existing = _userHandpanItems.FirstOrDefault(item => item.Id == updatedItem.Id);

            if (existing is null)
            {
                // New item - just add it
                _userHandpanItems.Add(updatedItem);
            }

            else
            {
                // Updated existing one
                existing.UpdateValues(updatedItem);
            }
        }

        HandpanUpdated?.Invoke(new HandpanUpdatedArgs(updatedItem, isUserAction));
    }

    /// <summary>
    /// Removes every cached entry with this id, duplicates included, before raising HandpanDeleted.
    /// </summary>
    private void OnHandpanDeleted(Guid handpanId)
    {
        // If we already have in in memory array, then remove the item
        if (_userHandpanItems != null)
        {
            // Traverse list backwards because we're removing items
            for (int i = _userHandpanItems.Count - 1; i >= 0; i--)
            {
                if (_userHandpanItems[i].Id == handpanId)
                {
                    _userHandpanItems.RemoveAt(i);
                }
            }
        }

        HandpanDeleted?.Invoke(handpanId);
    }

    #endregion

    #region Download

    /// <summary>
    /// Asks the server for changes since the stored watermark. With no changes, only the watermark
    /// moves to the server time. Otherwise HandlePullResponseAsync applies the changes and saves
    /// the watermark in one transaction. A missing user or a failed call returns a failed result
    /// without touching local data, and cancellation is checked before and after the request.
    /// </summary>
    protected override async Task<PullResult> PullAsync(CancellationToken token)
    {
        if (!_userManager.HasLoggedInUser)
        {
            return PullResult.Fail();
        }

        string userId = _userManager.UserId;
        HandpanPullRequest request = await BuildPullRequestAsync(userId);

        token.ThrowIfCancellationRequested();

        ApiResult<HandpanPullResponse> result = await _apiClient.PostAsync(
            "api/cloud/handpans/pull",
            JsonContext.Default.HandpanPullResponse,
            form: request,
            token
        );

        token.ThrowIfCancellationRequested();

        if (!result.IsSuccess)
        {
            return PullResult.Fail();
        }

        if (result.Content.Changes.Count == 0)
        {
            // Save server time as watermark so we don't download the same thing next time (no changes)
            string key = KeyValueStore.Key_Handpans_LastSync(userId);

            // The server's clock, not the local one, is stored, so the next LastSyncedUtc is on
            // the server's timeline.
            await _keyValueStore.SaveAsync(key, result.Content.ServerTimeUtc, JsonContext.Default.DateTime);

            return PullResult.Success(hasChanged: false);
        }

        // Server has HandpanChanges and a new pull high-water mark, so update the DB
        await HandlePullResponseAsync(result.Content, userId, token);

        return PullResult.Success(hasChanged: true);
    }

    private async Task<HandpanPullRequest> BuildPullRequestAsync(string userId)
    {
        // Get watermark last sync date time
        string key = KeyValueStore.Key_Handpans_LastSync(userId);

        DateTime lastSyncedUtc = await _keyValueStore.GetAsync(key, JsonContext.Default.DateTime);

        if (lastSyncedUtc == default)
        {
            // No watermark - need to get everything
            lastSyncedUtc = DateTime.MinValue;
        }

        // The request carries the stored last-sync time, or DateTime.MinValue when none is stored,
        // so a first pull asks for everything.
        return new HandpanPullRequest { LastSyncedUtc = lastSyncedUtc };
    }

    /// <summary>
    /// Applies pulled changes in one transaction together with the new watermark. On any exception,
    /// all of it rolls back and the exception propagates. Events are raised only after the queued
    /// work finishes.
    /// </summary>
    private async Task HandlePullResponseAsync(HandpanPullResponse response, string userId, CancellationToken token)
    {
        List<Guid> handpanIds = response.Changes.Select(c => c.Id).ToList();
        List<ClientUserHandpan> updated = [];
        List<Guid> deleted = [];

        await LocalDBContext.QueueAsync(async db =>
        {
            using IDbContextTransaction tx = await db.Database.BeginTransactionAsync().ConfigureAwait(false);

            try
            {
                // Loads, with notes, all local rows for the changed ids in one query scoped to the
                // user. They are tracked, so the edits below are written by SaveChangesAsync.
                List<ClientUserHandpan> localHandpans = await db.UserHandpans
                    .Where(h => h.UserId == userId && handpanIds.Contains(h.Id))
                    .Include(h => h.Notes)
                    .ToListAsync();

                foreach (HandpanPullResult remote in response.Changes)
                {
                    Guid id = remote.Id;
                    ClientUserHandpan? local = localHandpans.FirstOrDefault(h => h.Id == remote.Id);

                    // If local was edited after remote, ignore the remote one (conflict is handled manually)
                    if (local is not null && local.UpdatedAtUtc > remote.UpdatedAtUtc)
                        continue;

                    // For example, with a local edit at 10:05 and a server version from 10:00, the
                    // server entry is skipped and the local row stays dirty for the next push. A
                    // server delete for an id not stored locally is ignored.
                    if (remote.IsDeleted)
                    {
                        // Remote was deleted, local either deleted already or needs to be
                        if (local is not null)
                        {
                            deleted.Add(id);
                            db.UserHandpans.Remove(local);
                        }
                    }
                    else if (local is null)
                    {
                        // Handpan doesn't exist locally - add it
                        local = new ClientUserHandpan
                        {
                            Id = remote.Id,
                            UserId = userId,
                            Notes = remote.Notes!
                        };

                        // A row new to this device takes the server's metadata and notes as sent.
                        // Its notes keep their server ids, unlike in AcceptServerState, which
                        // gives them new ones.
                        local.UpdateMetadata(remote.Metadata);
                        // Marked as synced so that BuildPushRequestAsync does not send the row
                        // back.
                        local.Synced();
                        local.UpdatedAtUtc = remote.UpdatedAtUtc;
                        // The hash is taken from the server notes so that a later local edit is
                        // compared against them.
                        local.NotesHash = HandpanNotesHasher.HashNotes(local.Notes);

                        updated.Add(local);

                        await db.UserHandpans.AddAsync(local);
                    }
                    else
                    {
                        // Local exists - server is newer, accept server version
                        AcceptServerState(local, remote, db);

                        updated.Add(local);
                    }
                }

                // Save server time as watermark
                string keyLastSync = KeyValueStore.Key_Handpans_LastSync(userId);

                // The watermark is saved through this same db context before SaveChangesAsync and
                // the commit.
                await _keyValueStore.SaveAsync(
                    keyLastSync,
                    response.ServerTimeUtc,
                    JsonContext.Default.DateTime,
                    db
                ).ConfigureAwait(false);

                // SaveChangesAsync writes every tracked change above; tx.CommitAsync then makes
                // them permanent together.
                await db.SaveChangesAsync();
                await tx.CommitAsync();
            }
            catch
            {
                await tx.RollbackAsync();
                throw;
            }
        });

        // Now send events
        try
        {
            // A handler that throws is reported and stops the remaining notifications, but the
            // saved database changes stay.
            foreach (ClientUserHandpan item in updated)
            {
                UserHandpanItem updatedItem = new(item);

                OnHandpanUpdated(updatedItem, isUserAction: false);
            }

            foreach (Guid id in deleted)
            {
                OnHandpanDeleted(id);
            }
        }
        catch (Exception ex)
        {
            ex.Report();
        }
    }

    #endregion

    #region Upload

    /// <summary>
    /// Sends every dirty row in one request, then applies each per-item result in its own
    /// transaction. A result that fails is rolled back and reported without undoing the others.
    /// Returns false only when the request itself fails; cancellation is checked once, before
    /// sending.
    /// </summary>
    protected override async Task<bool> PushAsync(string userId, ApiClient apiClient, CancellationToken token)
    {
        HandpanPushRequest request = await BuildPushRequestAsync(userId);

        if (request.LocalChanges.Count == 0)
        {
            // No pending changes
            return true;
        }

        token.ThrowIfCancellationRequested();

        ApiResult<HandpanPushResponse> apiResult = await apiClient.PostAsync(
            "api/cloud/handpans/push",
            JsonContext.Default.HandpanPushResponse,
            form: request,
            token
        );

        if (!apiResult.IsSuccess)
        {
            return false; // Push failed. Mark as error.
        }

        HandpanPushResponse pushResponse = apiResult.Content;

        if (pushResponse.Results.Count == 0)
        {
            return true; // No changes to process. Server time tracking updated by the base class.
        }

        List<ClientUserHandpan> updated = [];
        List<Guid> deleted = [];

        await LocalDBContext.QueueAsync(async db =>
        {
            foreach (HandpanPushResult result in pushResponse.Results)
            {
                // Transaction per post result
                // If server accepted this but a later one failed, we don't want to roll it back
                using IDbContextTransaction tx = await db.Database.BeginTransactionAsync().ConfigureAwait(false);

                try
                {
                    // Matches the result back to what was sent. When nothing matches, the value is
                    // null and HandlePushResultAsync skips its timestamp check.
                    HandpanPushDto? change = request.LocalChanges.FirstOrDefault(c => c.Id == result.Id);

                    await HandlePushResultAsync(result, change, userId, db, deleted, updated);

                    await db.SaveChangesAsync().ConfigureAwait(false);
                    await tx.CommitAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await tx.RollbackAsync();

                    ex.Report();
                }
            }
        });

        // Now send events
        try
        {
            // Events for every result run after all the transactions; a throwing handler is
            // reported and stops the remaining notifications.
            foreach (ClientUserHandpan item in updated)
            {
                UserHandpanItem updatedItem = new(item);

                OnHandpanUpdated(updatedItem, isUserAction: false);
            }

            foreach (Guid id in deleted)
            {
                OnHandpanDeleted(id);
            }
        }
        catch (Exception ex)
        {
            ex.Report();
        }

        return true;
    }

    /// <summary>
    /// Collects every dirty row for the user in two queries. Rows that are new or have changed
    /// notes are loaded with notes; rows with only metadata changes are loaded without them. Each
    /// row becomes one HandpanPushDto, and a deleted row carries only its id, timestamp and
    /// IsDeleted.
    /// </summary>
    private async Task<HandpanPushRequest> BuildPushRequestAsync(string userId)
    {
        HandpanPushRequest request = new();

        List<ClientUserHandpan> handpans = [];

        await LocalDBContext.ReadAsync(async db =>
        {
            // New creations
            List<ClientUserHandpan> loaded = await db.UserHandpans
                .AsNoTracking()
                .Where(h => h.UserId == userId)
                .Where(h => h.IsDirty_Creation || h.IsDirty_Notes)
                .Include(o => o.Notes)
                .ToListAsync();

            handpans.AddRange(loaded);

            // Also include metadata without notes (already added ones already include it)
            List<Guid> loadedIds = loaded.Select(h => h.Id).ToList();

            // Excluding already-loaded ids keeps a row that is both notes-dirty and metadata-dirty
            // from being sent twice.
            List<ClientUserHandpan> onlyMetadata = await db.UserHandpans
                .AsNoTracking()
                .Where(h => h.UserId == userId && !loadedIds.Contains(h.Id))
                .Where(h => h.IsDirty_Metadata)
                .ToListAsync();

            handpans.AddRange(onlyMetadata);
        });

        foreach (ClientUserHandpan handpan in handpans)
        {
            HandpanPushDto change = new HandpanPushDto
            {
                Id = handpan.Id,
                UpdatedAtUtc = handpan.UpdatedAtUtc,
                IsDeleted = handpan.IsDeleted
            };

            request.LocalChanges.Add(change);

            // For example, a row with only IsDirty_Metadata gets Metadata and no Notes, while a
            // new row gets both.
            if (!handpan.IsDeleted)
            {
                if (handpan.IsDirty_Creation
                    || handpan.IsDirty_Notes)
                {
                    // Notes only sent on creation or when changed
                    change.Notes = handpan.Notes.ToList();
                }

                if (handpan.IsDirty_Creation
                    || handpan.IsDirty_Metadata)
                {
                    // Metadata only sent on creation or when changed
                    change.Metadata = handpan.GetMetadataDto();
                }
            }
        }

        return request;
    }

    /// <summary>
    /// Applies one push result to the local row. When the result is accepted or has no server
    /// value, the row is removed if soft-deleted, or else marked synced, unless it was edited after
    /// the pushed version. When it is rejected with a server value, the server version wins unless
    /// the local row is newer. Changes stay tracked for the caller to save.
    /// </summary>
    private async Task HandlePushResultAsync(
        HandpanPushResult result,
        HandpanPushDto? request,
        string userId,
        LocalDBContext db,
        List<Guid> deleted,
        List<ClientUserHandpan> updated)
    {
        IQueryable<ClientUserHandpan> query = db.UserHandpans
            .Where(h => h.Id == result.Id && h.UserId == userId);

        // Notes are loaded only when AcceptServerState might replace them.
        if (result.ServerValue?.Notes != null)
        {
            // We likely need their notes (on conflict to overwrite local data)
            query = query.Include(h => h.Notes);
        }

        ClientUserHandpan? local = await query.FirstOrDefaultAsync();

        // A missing row is still passed to OnHandpanDeleted so the cache and listeners drop it.
        if (local is null)
        {
            // Deleted locally while push in-flight?
            deleted.Add(result.Id);

            return;
        }

        // Server accepted our change, but...
        // Validate that it is the version we pushed (not newer edited while push was in-flight)
        if (result.Accepted || result.ServerValue is null)
        {
            // For example, if the push was sent at 10:00 and the row was edited again at 10:02, it
            // keeps its dirty flags and the newer version goes out on the next push.
            if (request is not null && local.UpdatedAtUtc > request.UpdatedAtUtc)
            {
                return; // Local changed after we pushed this
            }

            if (local.IsDeleted)
            {
                // Here the soft delete from DeleteAsync becomes a real removal. The id is not
                // added to the deleted list.
                db.UserHandpans.Remove(local);
            }

            else
            {
                local.Synced();
            }
        }

        // Server did not accept our change (conflict)
        else
        {
            HandpanPullResult serverValue = result.ServerValue;

            // Equal timestamps do not return here; they fall through, and the server version is
            // accepted.
            if (local.UpdatedAtUtc > serverValue.UpdatedAtUtc)
            {
                return;  // Local was updated, server has a outdated conflict
            }

            if (serverValue.IsDeleted)
            {
                deleted.Add(local.Id);
                db.UserHandpans.Remove(local);
            }
            else
            {
                AcceptServerState(local, serverValue, db);
                // A rejected change replaced by the server version is reported as updated, not as
                // a user action.
                updated.Add(local);
            }
        }
    }

    #endregion
}

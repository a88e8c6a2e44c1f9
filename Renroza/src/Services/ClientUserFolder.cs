/*
 * Extends UserFolder with a base, remote and state triple for the name, dirty flags for creation,
 * deletion and pinning, and a file list with a count. New builds a locally created folder under a
 * fresh Guid with IsDirty_Creation set. FromRemoteFolder builds one from a pull result with that
 * flag cleared. Both leave the name Clean and the deletion and pin flags cleared.
 */
using System;
using System.Collections.Generic;
using Renroza.Core.Sync;

namespace Renroza.Services
{
    public class ClientUserFolder : Renroza.Core.Sync.UserFolder
    {
        public string? Name_Base { get; set; }
        public string? Name_Remote { get; set; }
        public MetadataState Name_State { get; set; }

        /// <summary>
        /// Is this item about to be deleted on the client
        /// </summary>
        public bool IsDirty_DeletedAt { get; set; }

        // pinning
        public bool IsDirty_PinnedAt { get; set; }

        /// <summary>
        /// Is This Folder about to be created on the client side?
        /// Aka is this a New Folder
        /// </summary>
        public bool IsDirty_Creation { get; set; }

        /// <summary>
        /// Parameterless constructor that the object initializers in both factories rely on.
        /// </summary>
        public ClientUserFolder()
        {
        }

        /// <summary>
        /// A supplied pinnedAt is stored in PinnedAtUtc, but IsDirty_PinnedAt stays false, so
        /// IsDirty_Creation is the only flag set.
        /// </summary>
        public static ClientUserFolder New(string name, string userId, DateTime? pinnedAt = null)
        {
            return new ClientUserFolder
            {
                Id = Guid.NewGuid().ToString(),
                UserId = userId,
                CreatedAtUtc = DateTime.UtcNow,
                IsDirty_Creation = true,

                Name = name,
                Name_Base = name,
                Name_Remote = null,
                Name_State = MetadataState.Clean,

                DeletedAtUtc = null,
                IsDirty_DeletedAt = false,

                PinnedAtUtc = pinnedAt,
                IsDirty_PinnedAt = false,
            };
        }

        public static ClientUserFolder FromRemoteFolder(FolderPullResult remote, string userId)
        {

            // Copies the id, creation time, name and pin time from the pull result, and always
            // sets DeletedAtUtc to null.
            return new ClientUserFolder
            {
                Id = remote.Id,
                UserId = userId,
                CreatedAtUtc = remote.CreatedAtUtc,
                IsDirty_Creation = false,
                Name = remote.Name,
                Name_Base = remote.Name,
                Name_Remote = null,
                Name_State = MetadataState.Clean,

                DeletedAtUtc = null,
                IsDirty_DeletedAt = false,

                // pinning
                PinnedAtUtc = remote.PinnedAtUtc,
                IsDirty_PinnedAt = false
            };
        }

        /// <summary>
        /// Neither factory sets this or Files, so new folders start with a count of 0 and an empty
        /// list.
        /// </summary>
        public int FileCount { get; set; }

        public List<ClientUserFile> Files { get; set; } = new();

    }
}

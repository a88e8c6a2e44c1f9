/*
 * Extends UserFile with a base, remote and state triple for the name, folder id and hash, plus
 * dirty flags for creation and deletion. Each factory and reset method leaves the fields it sets
 * in one clean merge shape: the current value equals its _Base copy, the _Remote copy is null, and
 * the state is Clean. The local New overload and Copy create a fresh Guid id and set
 * IsDirty_Creation. The pull overload takes the server id and clears that flag.
 */
using System;
using Renroza.Core.Sync;

namespace Renroza.Services
{
    public class ClientUserFile : UserFile
    {
        // Base / Remote / State (classic three-way merge fields)
        public string? Name_Base { get; set; }
        /// <summary>
        /// Holds a server-side value next to Name and Name_Base; every method shown sets it to null
        /// together with a Clean state.
        /// </summary>
        public string? Name_Remote { get; set; }
        public MetadataState Name_State { get; set; }

        public string? FolderId_Base { get; set; }
        public string? FolderId_Remote { get; set; }
        public MetadataState FolderId_State { get; set; }

        public string? Sha256_Base { get; set; }
        public string? Sha256_Remote { get; set; }
        public MetadataState Sha256_State { get; set; }

        /// <summary>
        /// Set to null by every factory here, in the same way as the other _Remote fields.
        /// </summary>
        public DateTime? FileUpdatedAtUtc_Remote { get; set; }



        // Local dirty flags (high-level intent)
        public bool IsDirty_DeletedAt { get; set; }


        // Let's you know it needs to be pushed to server  
        public bool IsDirty_Creation { get; set; }
        /// <summary>
        /// Object reference to the owning folder, kept apart from FolderId; no method here sets it,
        /// FolderName or FolderName_Remote.
        /// </summary>
        public ClientUserFolder? Folder { get; set; }
        public string? FolderName { get; set; }
        public string? FolderName_Remote { get; set; }

        /// <summary>
        /// Puts the name triple into the synced shape, with Name equal to Name_Base and no remote
        /// value, so a three-way comparison finds no change on either side.
        /// </summary>
        public void ResetName(string? name)
        {
            Name = name;
            Name_Base = name;
            Name_Remote = null;
            Name_State = MetadataState.Clean;
        }

        /// <summary>
        /// Same synced shape as ResetName, applied to the folder id triple instead.
        /// </summary>
        public void ResetFolderId(string? folderId)
        {
            FolderId = folderId;
            FolderId_Base = folderId;
            FolderId_Remote = null;
            FolderId_State = MetadataState.Clean;
        }

        /// <summary>
        /// Builds a locally created file that the server does not have yet, so IsDirty_Creation is
        /// true while every field triple starts Clean. DateTime.UtcNow is read separately for each
        /// timestamp, so the values may differ by a few ticks.
        /// </summary>
        public static ClientUserFile New(string? fileName, string? folderId, string userId)
        {
            // Normalize "empty string" to null so SQLite FK doesn't choke
            if (string.IsNullOrEmpty(folderId))
            {
                // For example, New("a.png", "", uid) stores null in both FolderId and
                // FolderId_Base, not the empty string.
                folderId = null;
            }

            return new ClientUserFile
            {
                Id = Guid.NewGuid().ToString(),
                UserId = userId,

                IsDirty_Creation = true,

                LastActivityUtc = DateTime.UtcNow,
                FileUpdatedAtUtc = DateTime.UtcNow,
                FileUpdatedAtUtc_Remote = null,

                Name = fileName,
                Name_Base = fileName,
                Name_Remote = null,
                Name_State = MetadataState.Clean,

                Sha256 = "",
                Sha256_Base = "",
                Sha256_Remote = null,
                Sha256_State = MetadataState.Clean,

                FolderId = folderId,
                FolderId_Base = folderId,
                FolderId_Remote = null,
                FolderId_State = MetadataState.Clean,

                DeletedAtUtc = null,
                DeletedAtUpdatedAtUtc = DateTime.UtcNow,
                IsDirty_DeletedAt = false,
            };
        }

        /// <summary>
        /// Creates a clean ClientUserFile (for GET /files) representing the remote state,
        /// with no local dirty flags.
        /// </summary>
        public static ClientUserFile New(FilePullResult remote, string userId)
        {
            // Copies each server value into both the current field and its _Base, so the new
            // object starts with no local or remote difference, and DeletedAtUtc and its update
            // time come straight from the pull.
            return new ClientUserFile
            {
                // Core identity
                Id = remote.Id,
                UserId = userId,

                IsDirty_Creation = false,

                // Logical fields
                Name = remote.Name,
                Name_Base = remote.Name,
                Name_Remote = null,
                Name_State = MetadataState.Clean,

                Sha256 = remote.Sha256,
                Sha256_Base = remote.Sha256,
                Sha256_Remote = null,
                Sha256_State = MetadataState.Clean,

                FolderId = remote.FolderId,
                FolderId_Base = remote.FolderId,
                FolderId_Remote = null,
                FolderId_State = MetadataState.Clean,

                // Remote-snapshot semantics
                DeletedAtUtc = remote.DeletedAtUtc,
                DeletedAtUpdatedAtUtc = remote.DeletedAtUpdatedAtUtc,

                // LWW timestamps
                LastActivityUtc = remote.LastActivityUtc,

                // New FileUpdatedAtUtc timestamps
                FileUpdatedAtUtc = remote.FileUpdatedAtUtc,
                FileUpdatedAtUtc_Remote = null,


                // fields
                Scale = remote.Scale,
                IsBundle = remote.IsBundle,

                // All local dirty flags reset
                IsDirty_DeletedAt = false,
            };
        }

        /// <summary>
        /// Create a Copy of this File that we can go fetch from the server
        /// </summary>
        public static ClientUserFile Copy(ClientUserFile file, string nameOverride, string? folderIdOverride)
        {
            // Creates a separate record under a new Guid that keeps the source's Sha256, Scale,
            // IsBundle and DeletedAtUtc, takes its name and folder from the arguments, and
            // restarts all timestamps at the current time. It is flagged for creation like a new
            // local file.
            return new ClientUserFile
            {
                Id = Guid.NewGuid().ToString(),
                UserId = file.UserId,

                IsDirty_Creation = true,

                Name = nameOverride,
                Name_Base = nameOverride,
                Name_Remote = null,
                Name_State = MetadataState.Clean,

                Sha256 = file.Sha256,
                Sha256_Base = file.Sha256,
                Sha256_Remote = null,
                Sha256_State = MetadataState.Clean,

                FolderId = folderIdOverride,
                FolderId_Base = folderIdOverride,
                FolderId_Remote = null,
                FolderId_State = MetadataState.Clean,

                DeletedAtUtc = file.DeletedAtUtc,
                DeletedAtUpdatedAtUtc = DateTime.UtcNow,
                IsDirty_DeletedAt = false,

                LastActivityUtc = DateTime.UtcNow,
                FileUpdatedAtUtc = DateTime.UtcNow,
                FileUpdatedAtUtc_Remote = null,

                // fields
                Scale = file.Scale,
                IsBundle = file.IsBundle,
            };
        }
    }
}

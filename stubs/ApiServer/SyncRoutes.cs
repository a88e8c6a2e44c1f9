// Stand-in for the online service's cloud sync (api/cloud/...): the files and folders of each user,
// their own copies of courses, and their personal handpans. It keeps the metadata the clients push
// (names, folders, content hashes, deletion times, versions by change time), detects conflicts
// (a change made over a value the server no longer has), and keeps contents in the blob store
// (upload, then commit; download URLs for pulls). State lives in memory.
using System.Security.Cryptography;
using Renroza.Core.Handpans;
using Renroza.Core.Sync;

namespace Renroza.ApiServer;

public static class SyncRoutes
{
    private static readonly object _lock = new();
    private static DateTime _lastStamp = DateTime.MinValue;

    private static readonly Dictionary<string, ServerFile> _files = new();
    private static readonly Dictionary<string, ServerFolder> _folders = new();
    private static readonly Dictionary<Guid, UploadSession> _uploads = new();
    private static readonly Dictionary<(string UserId, string CourseId), ServerUserCourse> _userCourses = new();
    private static readonly Dictionary<string, CourseFile> _courseFiles = new();
    private static readonly Dictionary<Guid, ServerHandpan> _handpans = new();

    private class ServerFile
    {
        public string Id = "";
        public string UserId = "";
        public string? Name;
        public string? FolderId;
        public string Sha256 = "";
        public string? BlobKey;
        public bool HasContent;
        public DateTime FileUpdatedAtUtc;
        public DateTime LastActivityUtc;
        public DateTime LastActivityChangedAtUtc;
        public DateTime? DeletedAtUtc;
        public DateTime DeletedAtUpdatedAtUtc;
        public string? Scale;
        public bool IsBundle;
        public bool PermanentlyDeleted;
        public DateTime UpdatedAtUtc;
    }

    private class ServerFolder
    {
        public string Id = "";
        public string UserId = "";
        public string? Name;
        public DateTime CreatedAtUtc;
        public DateTime? PinnedAtUtc;
        public bool Deleted;
        public DateTime UpdatedAtUtc;
    }

    private class UploadSession
    {
        public Guid Id;
        public string UserId = "";
        public bool IsCourse;
        public string EntityId = "";
        public string ExpectedSha256 = "";
        public string BlobKey = "";
        public DateTime FileUpdatedAtUtc;
        public string? Scale;
        public bool IsBundle;
    }

    private class ServerUserCourse
    {
        public string CourseId = "";
        public string Sha256 = "";
        public string BlobKey = "";
        public DateTime FileUpdatedAtUtc;
        public DateTime UpdatedAtUtc;
    }

    private class CourseFile
    {
        public string Name = "";
        public string Author = "";
        public byte[] Content = [];
    }

    private class ServerHandpan
    {
        public Guid Id;
        public string UserId = "";
        public DateTime UpdatedAtUtc;
        public bool IsDeleted;
        public HandpanMetadataDto? Metadata;
        public List<HandpanNote>? Notes;
        public DateTime ChangedAtUtc;
    }

    /// <summary>
    /// The course file a user's copy starts from, as the course routes publish it.
    /// </summary>
    public static void RegisterCourseFile(string courseId, string name, string author, byte[] content)
    {
        lock (_lock)
            _courseFiles[courseId] = new CourseFile { Name = name, Author = author, Content = content };
    }

    /// <summary>
    /// A server clock that never gives the same time twice, so "changed after the last pull" is
    /// exact.
    /// </summary>
    private static DateTime Stamp()
    {
        var now = DateTime.UtcNow;
        _lastStamp = now > _lastStamp ? now : _lastStamp.AddTicks(1);
        return _lastStamp;
    }

    private static string Sha256Of(byte[] bytes) => Convert.ToHexStringLower(SHA256.HashData(bytes));

    public static void MapSync(this WebApplication app)
    {
        // FILES AND FOLDERS ===========================================================================

        app.MapPost("api/cloud/files/pull", (HttpContext http, PullRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                var since = request.LastSyncedUtc;
                var response = new PullResponse { ServerTimeUtc = Stamp() };

                foreach (var d in _folders.Values.Where(d => d.UserId == userId))
                {
                    if (d.UpdatedAtUtc <= since && !request.ResolvedFolderConflicts.Contains(d.Id)) continue;
                    response.FolderChanges.Add(new FolderPullResult
                    {
                        Id = d.Id,
                        Name = d.Name,
                        CreatedAtUtc = d.CreatedAtUtc,
                        PinnedAtUtc = d.PinnedAtUtc,
                        DeleteFolder = d.Deleted,
                    });
                }

                // A file appears once its content is committed; one deleted for good no more.
                foreach (var f in _files.Values.Where(f => f.UserId == userId && f.HasContent && !f.PermanentlyDeleted))
                {
                    if (f.UpdatedAtUtc > since || request.ResolvedFileConflicts.Contains(f.Id))
                        response.FileChanges.Add(ToPullResult(http, f));
                    else if (f.LastActivityChangedAtUtc > since)
                        response.LastActivities.Add(new LastActivityUpdateDto { Id = f.Id, LastActivityUtc = f.LastActivityUtc });
                }

                return Results.Ok(response);
            }
        });

        app.MapPost("api/cloud/files/push", (HttpContext http, PushRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                var response = new PushResponse();

                foreach (var dto in request.Folders)
                    response.Folders.Add(PushFolder(userId, dto));

                foreach (var dto in request.Files)
                    response.Files.Add(PushFile(http, userId, dto));

                return Results.Ok(response);
            }
        });

        app.MapPost("api/cloud/files/commit", (HttpContext http, CommitRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();
            return Results.Ok(Commit(http, userId, request, isCourse: false));
        });

        app.MapPost("api/cloud/files/update-last-activity", (HttpContext http, LastActivityUpdateDto dto) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                if (_files.TryGetValue(dto.Id, out var f) && f.UserId == userId && dto.LastActivityUtc > f.LastActivityUtc)
                {
                    f.LastActivityUtc = dto.LastActivityUtc;
                    f.LastActivityChangedAtUtc = Stamp();
                }
            }

            return Results.NoContent();
        });

        // COURSES =====================================================================================

        app.MapGet("api/cloud/courses/{id}/pull", (HttpContext http, string id) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                if (!_courseFiles.TryGetValue(id, out var course)) return Results.NotFound();

                // The user's copy starts from the course file the first time it is opened.
                if (!_userCourses.TryGetValue((userId, id), out var copy))
                {
                    string key = $"courses/{userId}/{id}/{Guid.NewGuid()}";
                    BlobPut(http, key, course.Content);
                    copy = new ServerUserCourse
                    {
                        CourseId = id,
                        Sha256 = Sha256Of(course.Content),
                        BlobKey = key,
                        FileUpdatedAtUtc = DateTime.UtcNow,
                        UpdatedAtUtc = Stamp(),
                    };
                    _userCourses[(userId, id)] = copy;
                }

                return Results.Ok(new CourseInitialPullResult
                {
                    CourseId = id,
                    CourseName = course.Name,
                    CourseAuthor = course.Author,
                    Sha256 = copy.Sha256,
                    SasDownloadUrl = DownloadUrl(http, copy.BlobKey),
                    FileUpdatedAtUtc = copy.FileUpdatedAtUtc,
                });
            }
        });

        app.MapPost("api/cloud/courses/pull", (HttpContext http, CoursePullRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                var response = new CoursePullResponse { ServerTimeUtc = Stamp() };
                foreach (var ((owner, courseId), c) in _userCourses)
                {
                    if (owner != userId) continue;
                    if (c.UpdatedAtUtc <= request.LastSyncedUtc && !request.ConflictsResolved.Contains(courseId)) continue;
                    response.Changes.Add(new CoursePullResult
                    {
                        CourseId = courseId,
                        Sha256 = c.Sha256,
                        SasDownloadUrl = DownloadUrl(http, c.BlobKey),
                        FileUpdatedAtUtc = c.FileUpdatedAtUtc,
                    });
                }
                return Results.Ok(response);
            }
        });

        app.MapPost("api/cloud/courses/push", (HttpContext http, CoursePushRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                var response = new CoursePushResponse();
                foreach (var dto in request.LocalChanges)
                {
                    if (!_userCourses.TryGetValue((userId, dto.CourseId), out var c)) continue;

                    var result = new CoursePushResult { CourseId = dto.CourseId };
                    if (c.Sha256 == dto.CurrentSha256)
                    {
                        // The server already holds this version.
                        result.Result = EMetadataPushResult.NoOp;
                        result.ServerSha256 = c.Sha256;
                        result.ServerFileUpdatedAt = c.FileUpdatedAtUtc;
                    }
                    else if (dto.ForcePush || c.Sha256 == dto.BaseSha256)
                    {
                        // The values the server will hold once the upload is committed.
                        result.Result = EMetadataPushResult.RequiresUpload;
                        result.UploadPayload = NewUpload(http, userId, isCourse: true, dto.CourseId, dto.CurrentSha256, dto.FileUpdatedAtUtc, null, false);
                        result.ServerSha256 = dto.CurrentSha256;
                        result.ServerFileUpdatedAt = dto.FileUpdatedAtUtc;
                    }
                    else
                    {
                        // Changed over a version the server no longer has.
                        result.Result = EMetadataPushResult.Rejected_Conflict;
                        result.ServerSha256 = c.Sha256;
                        result.ServerFileUpdatedAt = c.FileUpdatedAtUtc;
                    }
                    response.Results.Add(result);
                }
                return Results.Ok(response);
            }
        });

        app.MapPost("api/cloud/courses/commit", (HttpContext http, CommitRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();
            return Results.Ok(Commit(http, userId, request, isCourse: true));
        });

        // HANDPANS ====================================================================================

        app.MapPost("api/cloud/handpans/pull", (HttpContext http, HandpanPullRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                var response = new HandpanPullResponse { ServerTimeUtc = Stamp() };
                foreach (var h in _handpans.Values.Where(h => h.UserId == userId && h.ChangedAtUtc > request.LastSyncedUtc))
                    response.Changes.Add(ToPullResult(h));
                return Results.Ok(response);
            }
        });

        app.MapPost("api/cloud/handpans/push", (HttpContext http, HandpanPushRequest request) =>
        {
            if (UserIdOf(http) is not string userId) return Results.Unauthorized();

            lock (_lock)
            {
                var response = new HandpanPushResponse();
                foreach (var dto in request.LocalChanges)
                {
                    _handpans.TryGetValue(dto.Id, out var h);
                    if (h != null && h.UserId != userId) continue;

                    // The later change wins; an older one gets the server value back.
                    if (h != null && dto.UpdatedAtUtc < h.UpdatedAtUtc)
                    {
                        response.Results.Add(new HandpanPushResult { Id = dto.Id, Accepted = false, ServerValue = ToPullResult(h) });
                        continue;
                    }

                    h ??= _handpans[dto.Id] = new ServerHandpan { Id = dto.Id, UserId = userId };
                    h.UpdatedAtUtc = dto.UpdatedAtUtc;
                    h.IsDeleted = dto.IsDeleted;
                    if (dto.Metadata != null) h.Metadata = dto.Metadata;
                    if (dto.Notes != null) h.Notes = dto.Notes;
                    h.ChangedAtUtc = Stamp();

                    response.Results.Add(new HandpanPushResult { Id = dto.Id, Accepted = true });
                }
                return Results.Ok(response);
            }
        });
    }

    private static FolderPushResult PushFolder(string userId, FolderPushDto dto)
    {
        var result = new FolderPushResult { Id = dto.Id };
        _folders.TryGetValue(dto.Id, out var d);
        if (d != null && d.UserId != userId) return result;

        if (d == null)
        {
            d = _folders[dto.Id] = new ServerFolder
            {
                Id = dto.Id,
                UserId = userId,
                Name = dto.Name,
                CreatedAtUtc = dto.CreatedAtUtc,
                PinnedAtUtc = dto.PinnedAtUtc,
                Deleted = dto.IsDeleted,
                UpdatedAtUtc = Stamp(),
            };
            result.NameResult = dto.NameChanged ? EMetadataPushResult.Accepted : EMetadataPushResult.NoOp;
            result.Name = d.Name;
            return result;
        }

        bool changed = false;
        if (dto.IsDeleted)
        {
            // The files of a deleted folder go back to the root.
            d.Deleted = true;
            changed = true;
            foreach (var f in _files.Values.Where(f => f.FolderId == d.Id))
            {
                f.FolderId = null;
                f.UpdatedAtUtc = Stamp();
            }
        }

        if (dto.NameChanged)
        {
            if (dto.ForceName || d.Name == dto.BaseName || d.Name == dto.Name)
            {
                changed |= d.Name != dto.Name;
                d.Name = dto.Name;
                result.NameResult = EMetadataPushResult.Accepted;
            }
            else
            {
                result.NameResult = EMetadataPushResult.Rejected_Conflict;
            }
        }

        if (dto.PinChanged && d.PinnedAtUtc != dto.PinnedAtUtc)
        {
            d.PinnedAtUtc = dto.PinnedAtUtc;
            changed = true;
        }

        if (changed) d.UpdatedAtUtc = Stamp();
        result.Name = d.Name;
        return result;
    }

    private static FilePushResult PushFile(HttpContext http, string userId, FilePushDto dto)
    {
        var result = new FilePushResult { Id = dto.Id };
        _files.TryGetValue(dto.Id, out var f);
        if (f != null && f.UserId != userId) return result;

        if (dto.PermanentlyDeleted)
        {
            if (f != null && !f.PermanentlyDeleted)
            {
                f.PermanentlyDeleted = true;
                f.UpdatedAtUtc = Stamp();
            }
            return result;
        }

        // A file the server does not have (or deleted for good) is created from what is pushed.
        if (f == null || f.PermanentlyDeleted)
        {
            f = _files[dto.Id] = new ServerFile
            {
                Id = dto.Id,
                UserId = userId,
                Name = dto.Name,
                FolderId = dto.FolderId,
                FileUpdatedAtUtc = dto.FileUpdatedAtUtc,
                LastActivityUtc = dto.LastActivityUtc,
                DeletedAtUtc = dto.DeletedAtUtc,
                DeletedAtUpdatedAtUtc = dto.DeletedAtUpdatedAtUtc,
                Scale = dto.Scale,
                IsBundle = dto.IsBundle,
                UpdatedAtUtc = Stamp(),
            };
            result.NameResult = dto.NameChanged ? EMetadataPushResult.Accepted : EMetadataPushResult.NoOp;
            result.FolderResult = dto.FolderChanged ? EMetadataPushResult.Accepted : EMetadataPushResult.NoOp;
            result.DeletedResult = dto.DeletedChanged ? EMetadataPushResult.Accepted : EMetadataPushResult.NoOp;
            result.ContentResult = EMetadataPushResult.RequiresUpload;
            result.UploadPayload = NewUpload(http, userId, isCourse: false, dto.Id, dto.Sha256, dto.FileUpdatedAtUtc, dto.Scale, dto.IsBundle);
            SetServerValues(result, f);
            return result;
        }

        bool changed = false;

        if (dto.NameChanged)
        {
            if (dto.ForceName || f.Name == dto.BaseName || f.Name == dto.Name)
            {
                changed |= f.Name != dto.Name;
                f.Name = dto.Name;
                result.NameResult = EMetadataPushResult.Accepted;
            }
            else result.NameResult = EMetadataPushResult.Rejected_Conflict;
        }

        if (dto.FolderChanged)
        {
            if (dto.ForceFolder || f.FolderId == dto.BaseFolderId || f.FolderId == dto.FolderId)
            {
                changed |= f.FolderId != dto.FolderId;
                f.FolderId = dto.FolderId;
                result.FolderResult = EMetadataPushResult.Accepted;
            }
            else result.FolderResult = EMetadataPushResult.Rejected_Conflict;
        }

        if (dto.ContentChanged)
        {
            if (f.HasContent && f.Sha256 == dto.Sha256)
                result.ContentResult = EMetadataPushResult.Accepted;
            else if (dto.ForceContent || !f.HasContent || f.Sha256 == dto.BaseSha256)
            {
                result.ContentResult = EMetadataPushResult.RequiresUpload;
                result.UploadPayload = NewUpload(http, userId, isCourse: false, dto.Id, dto.Sha256, dto.FileUpdatedAtUtc, dto.Scale, dto.IsBundle);
            }
            else result.ContentResult = EMetadataPushResult.Rejected_Conflict;
        }

        if (dto.DeletedChanged)
        {
            // The later change of the deletion state wins.
            if (dto.DeletedAtUpdatedAtUtc >= f.DeletedAtUpdatedAtUtc)
            {
                changed |= f.DeletedAtUtc != dto.DeletedAtUtc;
                f.DeletedAtUtc = dto.DeletedAtUtc;
                f.DeletedAtUpdatedAtUtc = dto.DeletedAtUpdatedAtUtc;
                result.DeletedResult = EMetadataPushResult.Accepted;
            }
            else result.DeletedResult = EMetadataPushResult.Rejected_Conflict;
        }

        if (dto.LastActivityUtc > f.LastActivityUtc)
        {
            f.LastActivityUtc = dto.LastActivityUtc;
            f.LastActivityChangedAtUtc = Stamp();
        }

        if (changed) f.UpdatedAtUtc = Stamp();
        SetServerValues(result, f);
        return result;
    }

    private static void SetServerValues(FilePushResult result, ServerFile f)
    {
        result.Name = f.Name;
        result.FolderId = f.FolderId;
        result.Sha256 = f.Sha256;
        result.FileUpdatedAtUtc = f.FileUpdatedAtUtc;
        result.DeletedAtUtc = f.DeletedAtUtc;
        result.DeletedAtUpdatedAtUtc = f.DeletedAtUpdatedAtUtc;
    }

    private static UploadPayload NewUpload(HttpContext http, string userId, bool isCourse, string entityId, string sha256, DateTime fileUpdatedAtUtc, string? scale, bool isBundle)
    {
        var session = new UploadSession
        {
            Id = Guid.NewGuid(),
            UserId = userId,
            IsCourse = isCourse,
            EntityId = entityId,
            ExpectedSha256 = sha256,
            FileUpdatedAtUtc = fileUpdatedAtUtc,
            Scale = scale,
            IsBundle = isBundle,
        };
        // Each upload goes to its own blob, so the committed content stays readable meanwhile.
        session.BlobKey = $"{(isCourse ? "courses" : "files")}/{userId}/{entityId}/{session.Id}";
        _uploads[session.Id] = session;
        return new UploadPayload { UploadSessionId = session.Id, UploadUrl = UploadUrl(http, session.BlobKey) };
    }

    /// <summary>
    /// An upload counts once its blob is there with the announced hash; it then becomes the
    /// content of its file or course.
    /// </summary>
    private static CommitResponse Commit(HttpContext http, string userId, CommitRequest request, bool isCourse)
    {
        var response = new CommitResponse();
        lock (_lock)
        {
            foreach (var sessionId in request.UploadSessionIds)
            {
                if (!_uploads.TryGetValue(sessionId, out var s) || s.UserId != userId || s.IsCourse != isCourse) continue;
                if (BlobGet(http, s.BlobKey) is not byte[] bytes || Sha256Of(bytes) != s.ExpectedSha256) continue;
                _uploads.Remove(sessionId);

                if (isCourse)
                {
                    if (!_userCourses.TryGetValue((userId, s.EntityId), out var c)) continue;
                    c.Sha256 = s.ExpectedSha256;
                    c.BlobKey = s.BlobKey;
                    c.FileUpdatedAtUtc = s.FileUpdatedAtUtc;
                    c.UpdatedAtUtc = Stamp();
                }
                else
                {
                    if (!_files.TryGetValue(s.EntityId, out var f) || f.PermanentlyDeleted) continue;
                    f.Sha256 = s.ExpectedSha256;
                    f.BlobKey = s.BlobKey;
                    f.HasContent = true;
                    f.FileUpdatedAtUtc = s.FileUpdatedAtUtc;
                    f.Scale = s.Scale;
                    f.IsBundle = s.IsBundle;
                    f.UpdatedAtUtc = Stamp();
                }

                response.SuccessfulCommitIds.Add(s.EntityId);
            }
        }
        return response;
    }

    private static FilePullResult ToPullResult(HttpContext http, ServerFile f) => new()
    {
        Id = f.Id,
        Name = f.Name,
        FolderId = f.FolderId,
        Sha256 = f.Sha256,
        SasDownloadUrl = DownloadUrl(http, f.BlobKey!),
        FileUpdatedAtUtc = f.FileUpdatedAtUtc,
        LastActivityUtc = f.LastActivityUtc,
        DeletedAtUtc = f.DeletedAtUtc,
        DeletedAtUpdatedAtUtc = f.DeletedAtUpdatedAtUtc,
        Scale = f.Scale,
        IsBundle = f.IsBundle,
    };

    private static HandpanPullResult ToPullResult(ServerHandpan h) => new()
    {
        Id = h.Id,
        UpdatedAtUtc = h.UpdatedAtUtc,
        IsDeleted = h.IsDeleted,
        Metadata = h.IsDeleted ? null : h.Metadata,
        Notes = h.IsDeleted ? null : h.Notes,
    };

    // SESSION AND BLOB STORE (AuthRoutes.cs, BlobRoutes.cs) =========================================

    private static string? UserIdOf(HttpContext http) => http.RequestServices.GetRequiredService<Accounts>().GetUser(http)?.Id;
    private static string UploadUrl(HttpContext http, string key) => http.RequestServices.GetRequiredService<BlobStore>().GetUploadUrl(http, key);
    private static string DownloadUrl(HttpContext http, string key) => http.RequestServices.GetRequiredService<BlobStore>().GetDownloadUrl(http, key);
    private static void BlobPut(HttpContext http, string key, byte[] content) => http.RequestServices.GetRequiredService<BlobStore>().Put(key, content);
    private static byte[]? BlobGet(HttpContext http, string key) => http.RequestServices.GetRequiredService<BlobStore>().TryGet(key, out var content) ? content : null;
}

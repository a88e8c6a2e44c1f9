// Stand-in for the online service's course library (api/courses/...): the list of courses and of
// their authors, the admin's upload, update and delete (multipart "metadata" with the CourseModel
// JSON and "file" with the bundle), and the download of a course's original file. A course's id
// is its token: the uploaded file is stamped with it, so only users whose course tokens hold it
// open the file; GrantCourseToken gives a user a token (for tests). The users' own copies of the
// courses are synced by SyncRoutes. State lives in memory.
using System.Security.Cryptography;
using System.Text.Json;
using Renroza.Core;

namespace Renroza.ApiServer;

public static class CourseRoutes
{
    private static readonly object _lock = new();
    private static readonly Dictionary<string, ServerCourse> _courses = new();

    private class ServerCourse
    {
        public CourseModel Model = new();
        public string BlobKey = "";
    }

    /// <summary>
    /// Adds the course's token to the user's course tokens, as a purchase would (for tests).
    /// </summary>
    public static void GrantCourseToken(this Accounts accounts, string email, string courseId)
    {
        var user = accounts.FindUserByEmail(email) ?? throw new KeyNotFoundException(email);
        lock (_lock)
        {
            user.SetCourseTokens();
            if (user.CourseTokens.Contains(courseId))
                return;
            user.CourseTokensString = string.IsNullOrEmpty(user.CourseTokensString) ? courseId : user.CourseTokensString + "," + courseId;
            user.SetCourseTokens();
        }
    }

    public static void MapCourses(this WebApplication app)
    {
        var accounts = app.Services.GetRequiredService<Accounts>();
        var blobs = app.Services.GetRequiredService<BlobStore>();

        // Who is not signed in gets 401, a signed-in user who is not an admin 403.
        IResult? RefuseUnlessAdmin(HttpContext context)
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            return user.Role == UserRole.Admin ? null : Results.StatusCode(StatusCodes.Status403Forbidden);
        }

        // Every course, released or not: the client shows unreleased ones to admins only.
        app.MapGet(ApiRoutes.GetAllCourses, () =>
        {
            lock (_lock)
                return Results.Ok(_courses.Values.Select(c => c.Model).OrderBy(c => c.ReleaseDateUtc).ToList());
        });

        app.MapGet(ApiRoutes.GetCourseAuthors, () =>
        {
            lock (_lock)
                return Results.Ok(_courses.Values.Select(c => c.Model.Author).Distinct().OrderBy(a => a).ToList());
        });

        app.MapPost(ApiRoutes.UploadCourse, async (HttpContext http) =>
        {
            if (RefuseUnlessAdmin(http) is { } refused)
                return refused;

            var (course, file) = await LibraryStore.ReadFormAsync<CourseModel>(http);
            if (course is null || file is null || string.IsNullOrWhiteSpace(course.Id)
                || string.IsNullOrWhiteSpace(course.Author) || string.IsNullOrWhiteSpace(course.Name))
                return Results.BadRequest();

            lock (_lock)
            {
                if (_courses.ContainsKey(course.Id))
                    return Results.BadRequest();

                var stored = new ServerCourse { Model = course };
                if (!SetFile(stored, file))
                    return Results.BadRequest();

                _courses[course.Id] = stored;
                return Results.Ok(course);
            }
        });

        // Metadata always; the file only when one is sent, else the course keeps its file.
        app.MapPost(ApiRoutes.UpdateCourse, async (HttpContext http) =>
        {
            if (RefuseUnlessAdmin(http) is { } refused)
                return refused;

            var (course, file) = await LibraryStore.ReadFormAsync<CourseModel>(http);
            if (course is null || string.IsNullOrWhiteSpace(course.Author) || string.IsNullOrWhiteSpace(course.Name))
                return Results.BadRequest();

            lock (_lock)
            {
                if (!_courses.TryGetValue(course.Id, out var stored))
                    return Results.NotFound();

                var previous = stored.Model;
                stored.Model = course;
                if (file is null)
                {
                    course.Hash = previous.Hash;
                    course.LessonsCount = previous.LessonsCount;
                    course.LastUpdatedUtc = previous.LastUpdatedUtc;
                    blobs.TryGet(stored.BlobKey, out var content);
                    SyncRoutes.RegisterCourseFile(course.Id, course.Name, course.Author, content);
                }
                else if (!SetFile(stored, file))
                {
                    stored.Model = previous;
                    return Results.BadRequest();
                }

                return Results.Ok(course);
            }
        });

        app.MapDelete(ApiRoutes.DeleteCourse, (HttpContext http, string id) =>
        {
            if (RefuseUnlessAdmin(http) is { } refused)
                return refused;

            lock (_lock)
            {
                if (!_courses.Remove(id, out var stored))
                    return Results.NotFound();
                blobs.Delete(stored.BlobKey);
                return Results.NoContent();
            }
        });

        // The original course file (a course reset), for the holders of its token and admins.
        app.MapGet(ApiRoutes.DownloadOriginalCourse, (HttpContext http, string id) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();

            user.SetCourseTokens();
            if (user.Role != UserRole.Admin && !user.CourseTokens.Contains(id))
                return Results.StatusCode(StatusCodes.Status403Forbidden);

            lock (_lock)
            {
                if (!_courses.TryGetValue(id, out var stored))
                    return Results.NotFound();
                return Results.Ok(blobs.GetDownloadUrl(http, stored.BlobKey));
            }
        });

        // The file a course is stored with: the uploaded bundle with the course's token, its hash,
        // lesson count and update time; the users' copies start from it.
        bool SetFile(ServerCourse stored, byte[] file)
        {
            var read = PanFileReader.ReadFromBytes(file);
            if (!read.IsSuccess || read.Value.Content is not BundleModel bundle)
                return false;

            var written = PanFileWriter.WriteBytes(bundle, stored.Model.Id);
            if (!written.IsSuccess)
                return false;

            int lessons = 0;
            bundle.ForEachLesson(_ => lessons++);

            var course = stored.Model;
            course.Hash = Convert.ToHexStringLower(SHA256.HashData(written.Value));
            course.LessonsCount = lessons;
            course.LastUpdatedUtc = DateTime.UtcNow;

            if (stored.BlobKey.Length > 0)
                blobs.Delete(stored.BlobKey);
            stored.BlobKey = $"courses/{course.Id}/{Guid.NewGuid()}";
            blobs.Put(stored.BlobKey, written.Value);
            SyncRoutes.RegisterCourseFile(course.Id, course.Name, course.Author, written.Value);
            return true;
        }
    }
}

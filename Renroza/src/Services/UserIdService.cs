/*
 * Supplies the current user id and builds per-user tablature and course file paths from it via
 * Paths.
 */
namespace Renroza.Services;

public interface IUserIdService
{
    public string GetUserId();

    public string GetTablaturePath(string tablatureId) => Paths.UserTablatureFilePath(GetUserId(), tablatureId);

    public string GetCoursePath(string courseId) => Paths.UserCourseFilePath(GetUserId(), courseId);
}

public class UserIdService : IUserIdService
{
    private readonly UserManager _userManager;

    public UserIdService(UserManager userManager) => _userManager = userManager;

    public string GetUserId() => _userManager.UserId;
}

public class DummyUserIdService : IUserIdService
{
    /// <summary>
    /// Returns a fixed empty id; the default path methods still run with it.
    /// </summary>
    public string GetUserId() => "";
}

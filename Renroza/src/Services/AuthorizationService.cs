/*
 * Answers permission checks from the UserManager's current user.
 */
using Renroza.Core;

namespace Renroza.Services;

public class AuthorizationService : IAuthorizationService
{
    private readonly UserManager _userManager;

    public bool UseAsAdmin { get; set; } = true;

    public AuthorizationService(UserManager userManager) => _userManager = userManager;

    /// <summary>
    /// Requires both the Admin role and the UseAsAdmin switch; IsAdmin_TrueValue checks the role
    /// alone.
    /// </summary>
    public bool IsAdmin() => _userManager.User.Role == UserRole.Admin && UseAsAdmin;

    public bool IsAdmin_TrueValue() => _userManager.User.Role == UserRole.Admin;

    public string GetUserId() => _userManager.User?.Id ?? "";

    public bool HasPremium() => _userManager.IsAccountActive;

    public bool CanAccessFile(string fileToken)
    {
        // Any active account opens the shared default token; every other token needs a matching
        // course token.
        if (string.Equals(fileToken, "DefaultAccessToken")) return HasPremium();
        return _userManager.User.CourseTokens.Contains(fileToken);
    }
}

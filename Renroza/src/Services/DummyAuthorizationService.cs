/*
 * Grants every check unconditionally and reports an empty user id, whatever user is signed in;
 * UseAsAdmin is never read.
 */
namespace Renroza.Services;

public class DummyAuthorizationService : IAuthorizationService
{
    public bool UseAsAdmin { get; set; } = false;

    public bool CanAccessFile(string fileToken) => true;

    public string GetUserId() => "";

    public bool HasPremium() => true;

    public bool IsAdmin() => true;

    public bool IsAdmin_TrueValue() => true;
}

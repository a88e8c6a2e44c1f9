namespace Renroza.Services;

/// <summary>
/// The rights of the signed-in user: premium access, admin role and course file tokens.
/// </summary>
public interface IAuthorizationService
{
    bool UseAsAdmin { get; set; }

    bool IsAdmin();

    bool IsAdmin_TrueValue();

    string GetUserId();

    bool HasPremium();

    bool CanAccessFile(string fileToken);
}

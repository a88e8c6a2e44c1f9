using Renroza.Core;

namespace Renroza.Services;

/// <summary>
/// Raised with the user data that replaced the previous one.
/// </summary>
public class UserUpdatedArgs : EventArgs
{
    public required UserModel User { get; init; }
}

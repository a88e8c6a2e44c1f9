namespace Renroza.Core;

/// <summary>
/// The outcome of an account change (email, username, password): a status and, on failure, the
/// message to show beside the field. A default instance is a success.
/// </summary>
public class UserResult
{
    public UserResultStatus Status { get; set; }

    public string? Error { get; set; }

    public bool Success => Status == UserResultStatus.Success;

    public UserResult() { }

    public UserResult(string? error)
    {
        Status = UserResultStatus.Error;
        Error = error;
    }
}

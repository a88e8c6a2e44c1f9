namespace Renroza.Services;

/// <summary>
/// The registered IAppStateService; it has no members because no caller uses any.
/// </summary>
public class AppStateService : IAppStateService
{
}

namespace Renroza.Services;

/// <summary>
/// The app-wide state service registered in the container; nothing in the app reads it yet.
/// </summary>
public interface IAppStateService
{
}

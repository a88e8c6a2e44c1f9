namespace Renroza.Services;

/// <summary>
/// The application-wide busy indicator: Loading is true while any scope returned by Load is alive.
/// </summary>
public interface ILoadingService
{
    bool Loading { get; }

    IDisposable Load();
}

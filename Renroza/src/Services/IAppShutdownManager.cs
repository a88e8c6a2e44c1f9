using System.Threading.Tasks;

namespace Renroza.Services;

/// <summary>
/// The app's exit: whether it may close now (open files), then the orderly shutdown.
/// </summary>
public interface IAppShutdownManager
{
    Task<bool> CanCloseAsync();

    Task ShutdownAsync();
}

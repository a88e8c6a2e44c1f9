using System.Threading.Tasks;
using Renroza.ViewModels;

namespace Renroza.Services;

/// <summary>
/// Looks for a newer version of the app at start and installs it, showing the progress in the
/// loading window.
/// </summary>
public interface IAppUpdater
{
    Task CheckForUpdateAsync(LoadingWindowViewModel loadingViewModel);
}

using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Renroza.Localization;
using Renroza.ViewModels;
using Velopack;

namespace Renroza.Services;

/// <summary>
/// Updates the installed app through Velopack from the feed at "UpdateAddress" (appsettings.json).
/// A copy that is not installed (run from a build) is never updated.
/// </summary>
public class DesktopUpdater : IAppUpdater
{
    private readonly IConfiguration _configuration;

    public DesktopUpdater(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public async Task CheckForUpdateAsync(LoadingWindowViewModel loadingViewModel)
    {
        try
        {
            var manager = new UpdateManager(_configuration["UpdateAddress"]!);
            if (!manager.IsInstalled)
                return;

            var update = await manager.CheckForUpdatesAsync();
            if (update == null)
                return;

            loadingViewModel.Status = Shared.LoadingWindow_DownloadingUpdate;
            loadingViewModel.ShowDownloadProgress = true;
            loadingViewModel.StartRandomStatus();
            try
            {
                await manager.DownloadUpdatesAsync(update, progress => loadingViewModel.DownloadProgress = progress);
            }
            finally
            {
                loadingViewModel.StopScrollStatus();
                loadingViewModel.ShowDownloadProgress = false;
            }

            // The new version starts with the version it replaces, for the "what's new" toast.
            manager.ApplyUpdatesAndRestart(update, ["--updated-from=" + AppVersion.GetVersionString(withPatch: true)]);
        }
        catch (Exception e)
        {
            // An update that cannot be fetched or applied leaves this version running.
            e.Report();
        }
    }
}

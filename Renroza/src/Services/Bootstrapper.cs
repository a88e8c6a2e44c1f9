using System;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Renroza.Services.DAL;
using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Services.Notification;
using Renroza.Services.TabLibrary;
using Renroza.ViewModels;
using Renroza.Views;

namespace Renroza.Services;

public class Bootstrapper
{
    private ServiceProvider _serviceProvider = null!;

    /// <summary>
    /// Runs startup on a thread-pool thread so the loading window stays responsive; the main window
    /// and services it needs are resolved after that work, back on the caller's context.
    /// </summary>
    public async Task BootstrapAsync(IClassicDesktopStyleApplicationLifetime lifetime, LoadingWindowViewModel loadingViewModel)
    {
        await Task.Run(async () =>
        {
            // Configuration des services
            _serviceProvider = DependencyInjection.AddDesktopServices(lifetime);
            // IoC must be initialised before any later step that may resolve services through it
            // instead of through _serviceProvider.
            IoC.Init(_serviceProvider);
            
            // Gestion de la mise à jour
            var appUpdater = _serviceProvider.GetRequiredService<IAppUpdater>();
            // The update check runs before settings, language and database work, so a pending
            // update can be handled before anything else is touched.
            await appUpdater.CheckForUpdateAsync(loadingViewModel);
            loadingViewModel.StartScrollingStatus();

            // Load application settings
            var appSettings = _serviceProvider.GetRequiredService<ApplicationSettings>();
            // Settings must be loaded before SetLanguage, which reads the Language value from
            // them.
            await appSettings.LoadSettingsAsync();

            // On applique la langue une fois les settings disponibles
            SetLanguage();

            // The local database is upgraded before any service that reads it is resolved below.
            await new DatabaseUpdater().UpdateAsync();

            // Init l'audio
            try
            {
                BASSInitializer init = new();
                await init.InitializeAsync();
            }
            catch (Exception)
            {
                var dialogManager = _serviceProvider.GetRequiredService<IDialogManager>();

                var yes = new DialogViewModel()
                {
                    Title = Localization.Shared.Error_AudioInitialization_Title,
                    Content = new MessageViewModel(Localization.Shared.Error_AudioInitialization_Message, 600),
                    HasCancelButton = false,
                };

                await dialogManager.ShowAsync(yes);

                // Rethrows after the dialog, so a failed audio start ends the bootstrap and the
                // main window is never created.
                throw;
            }
        });

        // Main app windows init
        var mainWindow = _serviceProvider.GetRequiredService<MainWindow>();

        // Important services
        _ = _serviceProvider.GetRequiredService<INotificationService>(); // Besoin de l'injection du "root dialog", donc du MainWindow
        // These services are resolved only to force singleton creation now, so they start their
        // work before the main view model starts.
        _ = _serviceProvider.GetRequiredService<INewTablaturesStore>();
        _ = _serviceProvider.GetRequiredService<ILibraryUploadService>();
        _ = _serviceProvider.GetRequiredService<SubmissionRecentHistoryStore>(); // Important le singleton maintient l'état de l'historique personnel à jour.

        // UriService and StorageProvider need the main window, so they can only be initialised
        // after it is resolved.
        UriService.Init(mainWindow);
        StorageProvider.Init(mainWindow);

        var mainViewModel = _serviceProvider.GetRequiredService<MainViewModel>();
        await mainViewModel.StartAppAsync();

        // Runs last, once the main view model has started, so the toast has a window to appear in.
        NotifyIfUpdate();
    }

    private async Task BackgroundWorkAsync()
    {
        // à rien pour l'instant
    }

    private void NotifyIfUpdate()
    {
        // Premiere utilisation de la version 2.0 depuis un installateur / MAJ automatique
        if (Program.Is20Update)
        {
            NotifyUpdate();
            return;
        }

        // On teste si l'app a bien redémarré après update
        // les dev ne devrait pas être notifiés

        try
        {
            var envVar = Environment.GetEnvironmentVariable("VELOPACK_RESTART");

            var wasRestarted = Program.Restarted;

            // Either the VELOPACK_RESTART variable or Program.Restarted marks a restart after an
            // update; without either no notification is shown.
            var isUpdateReStart = envVar == "true" || wasRestarted == true;

            // Ce n'est pas un redémarrage suite à une MAJ
            if (!isUpdateReStart) return;

            var args = Environment.GetCommandLineArgs();

            Version? lastVersion = null;

            // Takes the first argument that yields a version, either "--updated-from=X" or a bare
            // version string; an unparsable "--updated-from=" value is skipped and the search goes
            // on.
            foreach (var arg in args)
            {
                if (arg.StartsWith("--updated-from="))
                {
                    if (!Version.TryParse(arg.Split('=')[1], out var version))
                        continue;

                    lastVersion = version;
                    break;
                }

                if (!Version.TryParse(arg, out var version2))
                    continue;

                lastVersion = version2;
                break;
            }

            // On ne trouve pas d'info sur l'ancienne version, donc pas de notif.
            if (lastVersion == null) return;

            var newVersion = AppVersion.Version;

            // Si la version a au moin changé de majeur ou mineur, on notifie l'utilisateur
            if (lastVersion.Major != newVersion.Major || lastVersion.Minor != newVersion.Minor)
                NotifyUpdate();
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

    private void NotifyUpdate()
    {
        var text = string.Format(Core.Localization.Notifications.AppUpdated_Message, AppVersion.GetVersionString(withPatch: true));

        var toast = new NotificationToast(Core.NotificationCardType.Information, text)
        .WithPrimaryAction(Core.Localization.Notifications.AppUpdated_CTA, () =>
        {   
            UriService.LaunchUri(Localization.Link.NewFeatures);
        });

        var toastManager = _serviceProvider.GetRequiredService<ToastManager>();
        toastManager.Show(toast);
    }
    
    private void SetLanguage()
    {
        ApplicationSettings appSettings = _serviceProvider.GetRequiredService<ApplicationSettings>();

        // On cherche le code de langue dans les settings; sinon on prend system
        string? language = appSettings.Get(s => s.Language);
        if (string.IsNullOrEmpty(language))
        {
            // Langue système
            var isFr = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr";
            language = isFr ? "fr" : "en";
            // Stores the chosen language so later starts keep it even if the system language
            // changes.
            appSettings.Set(s => s.Language, language);
        }
        
        CultureInfo culture = Core.CultureManager_Core.GetCultureFromName(language);
        CultureManager.Instance.SetCurrentCulture(culture);
    }

}

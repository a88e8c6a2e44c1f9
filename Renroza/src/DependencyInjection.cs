/*
 * Builds the desktop application's service container. AddDesktopServices creates one
 * ServiceCollection and registers the shell, editor, audio, handpan, view-model and user-session
 * types. It adds configuration, error reporting, updating, HTTP clients, notifications and the tab
 * library through the extension methods below, then builds and returns the provider. Every factory
 * lambda runs at resolution time, after the provider is built, so registration order only matters
 * if a type were registered twice. Several registrations are Func delegates or enum-keyed
 * factories that resolve from the root provider on each call: transient targets come back new each
 * time, and singleton targets are shared.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Renroza.ViewModels;
using Renroza.Views;
using Renroza.Services.Notification;
using System.Net.Http.Json;
using Renroza.Services;
using Renroza.Core;
using System.Net.Http;
using Renroza.Services.Handpan;
using Avalonia.Controls.ApplicationLifetimes;
using Renroza.Services.FileSync;
using Renroza.Services.Audio;
using Renroza.Services.Playback;

namespace Renroza;

/// <summary>
/// Static holder of the registration extension methods; only AddDesktopServices builds a provider,
/// and the others add to the collection passed in and return it for chaining.
/// </summary>
internal static class DependencyInjection
{
    private static void TriggerServiceConstruction(this ServiceProvider provider)
    {
    }

    #region Desktop
    /// <summary>
    /// Registers the given desktop lifetime as a singleton instance. The caller owns the returned
    /// provider: disposing it disposes the disposable services the provider created itself, but not
    /// instances handed in ready-made, such as desktop or the configuration.
    /// </summary>
    public static ServiceProvider AddDesktopServices(
        IClassicDesktopStyleApplicationLifetime desktop)
    {
        var services = new ServiceCollection();

        // IOpenFileService is forwarded to the MainViewModel singleton, so both resolve to one
        // object. The Func<IAppShutdownManager> is a single shared delegate, but
        // AppShutdownManager is transient, so each call of the delegate builds a new manager.
        // IClipboard is transient only as a forwarder: every resolve returns the same
        // AvaloniaClipboard singleton registered further down.
        services
        .AddSingleton<SasClient>()
        .AddSingleton<SyncEngine>()
        .AddSingleton<IUserCourseSyncService, UserCourseSyncService>()
        .AddTransient<ISyncConflictResolver, SyncConflictResolver>()
        .AddSingleton<IOpenFileService>(provider => provider.GetRequiredService<MainViewModel>())
        .AddSingleton<Func<IAppShutdownManager>>(provider =>
            () => provider.GetRequiredService<IAppShutdownManager>())
        .AddTransient<IAppShutdownManager, AppShutdownManager>()
        .AddSingleton<IAppStateService, AppStateService>()
        .AddTransient<IPremiumService, PremiumService>()
        .AddSingleton<IDialogManager, DesktopDialogManager>()
        .AddTransient<IClipboard>(provider => provider.GetRequiredService<AvaloniaClipboard>())
        .AddSingleton<AutoSaveService>()
        .AddSingleton<DismissService>()
        ;

        // These helpers add to the same collection. AddConfiguration reads appsettings.json
        // immediately, so a missing or malformed file throws here rather than on first resolve.
        AddConfiguration(services);
        AddExceptionHandler(services);
        AddAppUpdater(services);
        AddApiClient(services);
        AddNotificationServices(services);
        AddTabLibraryServices(services);

        // The MainContent factory resolves a new transient view model on each call; for example,
        // MainContent.Home yields a fresh HomeViewModel, and any unlisted enum value throws.
        // HomeViewModel and AuthenticationViewModel are registered after the factory, which works
        // because lookup happens only when the delegate is invoked.
        services
        .AddSingleton(desktop)
        .AddSingleton<ApplicationSettings>()
        .AddSingleton<KeyValueStore>()
        .AddSingleton<IPlaybackAnimationManager, PlaybackAnimationManager>()
        .AddSingleton<IPlaybackEngine, BASSPlaybackEngine>()
        .AddSingleton<IEncodingService, BASSEncodingService>()
        .AddSingleton<IAudioEngine, BASSAudioEngine>()
        .AddTransient<FilePickerViewModel>()
        .AddTransient<ChordChartViewModel>()
        .AddTransient<HandpanEditorViewModel>()
        .AddTransient<HandpanCatalogService>()
        .AddSingleton<HandpanCatalogCache>()
        .AddSingleton<HandpanStore>()
        .AddTransient<EditorModule_BundleManager>()
        .AddTransient<EditorModule_SectionManager>()
        .AddTransient<EditorModule_Navigation>()
        .AddTransient<EditorModule_Track>()
        .AddTransient<EditorModule_Playback>()
        .AddTransient<EditorModule_File>()
        .AddTransient<EditorModule_OnlineTab>()
        .AddTransient<EditorModule_Edition>()
        .AddSingleton<EditorClipboard>()
        .AddSingleton<EditorSettingsViewModel>()
        .AddTransient<TablatureEditorViewModel>()
        .AddTransient<PublishedTabsViewModel>()
        .AddTransient<FileExplorerViewModel>()
        .AddTransient<TrashViewModel>()
        .AddTransient<MyTabsPageFactory>()
        .AddTransient<HomeHomeViewModel>()
        .AddTransient<TabLibraryViewModel>()
        .AddTransient<CoursePresenterViewModel>()
        .AddTransient<HandpanCollectionViewModel>()
        .AddTransient<MyTabsViewModel>()
        .AddTransient<UserAccountViewModel>()
        .AddTransient<HomePageFactory>()
        .AddTransient<ConfirmEmailViewModel>()
        .AddTransient<ForgotPasswordViewModel>()
        .AddTransient<SignUpViewModel>()
        .AddTransient<LoginViewModel>()
        .AddTransient<IAuthentificationPageFactory, AuthenticationPageFactory>()
        .AddSingleton<Func<MainContent, MainContentViewModel>>(
            provider => type => type switch {
                MainContent.Authentication => provider.GetRequiredService<AuthenticationViewModel>(),
                MainContent.Home => provider.GetRequiredService<HomeViewModel>(),
                MainContent.TablatureEditor => provider.GetRequiredService<TablatureEditorViewModel>(),
                _ => throw new Exception($"No content for {type}."),
            })
        .AddTransient<HomeViewModel>() 
        .AddTransient<AuthenticationViewModel>()
        .AddSingleton<MainWindow>()
        .AddSingleton<MainViewModel>()
        ;

        // SessionLifetimeCoordinator is transient behind a singleton Func. Every call of that
        // delegate, including the one held by the logout header handler in AddApiClient, yields a
        // new coordinator, whereas UserManager is one shared instance.
        services
        .AddTransient<IUserIdService, UserIdService>()
        .AddSingleton<Func<SessionLifetimeCoordinator>>(provider =>
            () => provider.GetRequiredService<SessionLifetimeCoordinator>())
        .AddTransient<SessionLifetimeCoordinator>()
        .AddSingleton<IAuthorizationService, AuthorizationService>()
        .AddSingleton<Services.User.ISessionDataStore, Services.User.KeyValueSessionTokenStore>()
        .AddSingleton<Services.User.IUserStore, Services.User.KeyValueUserStore>()
        .AddSingleton<UserManager>()
        ;

        // Constructing the clipboard resolves MainWindow, so the first IClipboard or
        // AvaloniaClipboard request also builds the MainWindow singleton if it does not exist yet.
        services.AddSingleton(provider => new AvaloniaClipboard(provider.GetRequiredService<MainWindow>()));

        var provider = services.BuildServiceProvider();
        provider.TriggerServiceConstruction();
        return provider;
    }
    #endregion

    #region Notification_Services
    /// <summary>
    /// Registers shared singletons for loading state, the notification bus, the toast manager and
    /// recent submission history. It then registers transient toast providers and notification
    /// handlers, which are looked up through two enum-keyed factories.
    /// </summary>
    public static IServiceCollection AddNotificationServices(this IServiceCollection services)
    {
        services
        .AddSingleton<ILoadingService, LoadingService>()
        .AddSingleton<NotificationBus>()
        .AddSingleton<INotificationService, AuthenticationNotificationService>()
        .AddSingleton<ToastManager>()
        .AddSingleton<SubmissionRecentHistoryStore>()
        ;

        // Toast providers are transient, so each lookup through the factory below creates a new
        // provider instance.
        services
        .AddTransient<ToastProvider_NeedPremium_Feature>()
        .AddTransient<ToastProvider_NeedPremium_Transposition>()
        .AddTransient<ToastProvider_NeedPremium_PersonalFile>()
        .AddTransient<ToastProvider_NeedPremium_TabLibraryFile>()
        .AddTransient<ToastProvider_SaveConflict>()
        .AddTransient<ToastProvider_GenericSyncConflict>()
        .AddTransient<ToastProvider_CourseSyncConflict>()
        .AddTransient<ToastProvider_AutomaticErrorReport>()
        ;
        // Maps a ToastProviderType to its provider; for example, AutomaticReport yields a new
        // ToastProvider_AutomaticErrorReport. Any value not listed returns null instead of
        // throwing, so the caller receives null and has to handle it.
        services.AddSingleton<Func<ToastProviderType, IToastNotificationProvider>>(
            p => type => type switch
            {
                ToastProviderType.NeedPremium_Feature => p.GetRequiredService<ToastProvider_NeedPremium_Feature>(),
                ToastProviderType.NeedPremium_TabLibraryFile => p.GetRequiredService<ToastProvider_NeedPremium_TabLibraryFile>(),
                ToastProviderType.NeedPremium_Transposition => p.GetRequiredService<ToastProvider_NeedPremium_Transposition>(),
                ToastProviderType.NeedPremium_PersonalFile => p.GetRequiredService<ToastProvider_NeedPremium_PersonalFile>(),
                ToastProviderType.AutomaticReport => p.GetRequiredService<ToastProvider_AutomaticErrorReport>(),
                ToastProviderType.SaveSyncConflict => p.GetRequiredService<ToastProvider_SaveConflict>(),
                ToastProviderType.FileSyncConflict => p.GetRequiredService<ToastProvider_GenericSyncConflict>(),
                ToastProviderType.CourseSyncConflict => p.GetRequiredService<ToastProvider_CourseSyncConflict>(),
                _ => null
            }
        );

        // Handlers are transient, so each factory call below gets a new handler object, even when
        // two notification types map to the same handler class.
        services
        .AddTransient<NH_TablatureSubmissionStatusChanged>()
        .AddTransient<NH_TablatureUpdated>()
        .AddTransient<NH_TablatureSubmitted>()
        .AddTransient<NH_OneTimePaymentFailed>()
        .AddTransient<NH_PendingPaymentMethodUpdate>()
        .AddTransient<NH_SubscriptionCancelled>()
        .AddTransient<NH_SubscriptionEnded>()
        .AddTransient<NH_TrialEnded>()
        .AddTransient<NH_TrialAvailable>();

        // Unlisted notification types return null. Rejected and accepted submissions share one
        // handler type, and tab updates and tab deletions share another.
        services.AddSingleton<Func<ENotificationType, INotificationHandler>>(
            p => type => type switch
            {
                ENotificationType.User_TablatureSubmitted => p.GetRequiredService<NH_TablatureSubmitted>(),
                ENotificationType.User_TablatureSubmissionRejected => p.GetRequiredService<NH_TablatureSubmissionStatusChanged>(),
                ENotificationType.User_TablatureSubmissionAccepted => p.GetRequiredService<NH_TablatureSubmissionStatusChanged>(),
                ENotificationType.User_TablatureDeleted => p.GetRequiredService<NH_TablatureUpdated>(),
                ENotificationType.User_TablatureUpdated => p.GetRequiredService<NH_TablatureUpdated>(),
                ENotificationType.User_TrialAvailable => p.GetRequiredService<NH_TrialAvailable>(),
                ENotificationType.User_TrialEnded => p.GetRequiredService<NH_TrialEnded>(),
                ENotificationType.User_SubscriptionEnded => p.GetRequiredService<NH_SubscriptionEnded>(),
                ENotificationType.User_PaymentFailed_PendingPaymentMethodUpdate => p.GetRequiredService<NH_PendingPaymentMethodUpdate>(),
                ENotificationType.User_PaymentFailed_SubscriptionCancelled => p.GetRequiredService<NH_SubscriptionCancelled>(),
                ENotificationType.User_PaymentFailed_OneTimePayment => p.GetRequiredService<NH_OneTimePaymentFailed>(),
                _ => null,
            });

        return services;
    }

    /// <summary>
    /// Every tab library service is a singleton, so each interface, the transposer included,
    /// resolves to one instance for the provider's lifetime.
    /// </summary>
    public static IServiceCollection AddTabLibraryServices(this IServiceCollection services)=>
        services.AddSingleton<Services.TabLibrary.ILibraryService, Services.TabLibrary.LibraryService>()
        .AddSingleton<Services.TabLibrary.ILibraryUploadService, Services.TabLibrary.LibraryUploadService>()
        .AddSingleton<Services.TabLibrary.LibraryTransposer>()
        .AddSingleton<Services.TabLibrary.INewTablaturesStore, Services.TabLibrary.NewTablatureStore>()
        .AddSingleton<Services.TabLibrary.ILibraryCache, Services.TabLibrary.InMemoryLibraryCache>()
        ;
    #endregion

    /// <summary>
    /// Registers two API clients, each ending its handler chain in its own HttpClientHandler, which
    /// does the actual sending. The base address is the ServerAddress setting plus a slash: a value
    /// X becomes "X/". If the key is absent, the configuration indexer returns null and the result
    /// is just "/".
    /// </summary>
    public static IServiceCollection AddApiClient(this IServiceCollection services)
    {
        // UserManager is passed as a delegate and resolved only when the header handler calls it,
        // while ApplicationSettings is resolved as soon as the ApiClient singleton is created.
        services
        .AddSingleton(p => new ApiClient(
            p.GetRequiredService<IConfiguration>()["ServerAddress"] + "/",
            new ApiHeaderHandler(
                () => p.GetRequiredService<UserManager>(),
                p.GetRequiredService<ApplicationSettings>())
            {
                InnerHandler = new HttpClientHandler(),
            }
        ))
        .AddSingleton(p => new Services.LogoutApiClient(
            p.GetRequiredService<IConfiguration>()["ServerAddress"] + "/",
            new ApiLogoutHeaderHandler(() => p.GetRequiredService<SessionLifetimeCoordinator>())
            {
                InnerHandler = new HttpClientHandler(),
            }
        ))
        ;


        return services;
    }

    public static IServiceCollection AddConfiguration(this IServiceCollection services)
    {
        IConfiguration configuration = null!;

        // AddJsonFile with only a path treats the file as required. It is read once when Build
        // runs and is not reloaded when the file changes.
        configuration = new ConfigurationBuilder()
            .AddJsonFile("appsettings.json")
            .Build();

        // Registered as a ready instance typed IConfiguration, so every consumer sees the same
        // loaded settings and the provider never disposes it.
        return services.AddSingleton(configuration);
    }

    public static IServiceCollection AddExceptionHandler(this IServiceCollection services)
    {
        // A single reporter instance serves the whole application for the provider's lifetime.
        return services.AddSingleton<IExceptionReporter, BacktraceExceptionReporter>();
    }

    public static IServiceCollection AddAppUpdater(this IServiceCollection services)
    {
        // Transient, so each resolve of IAppUpdater constructs a new DesktopUpdater.
        return services.AddTransient<IAppUpdater, DesktopUpdater>();
    }
}

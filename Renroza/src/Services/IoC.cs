/*
 * Static service locator. Init stores the built ServiceProvider, and each property resolves its
 * service again on every access. Properties that use GetRequiredService throw if the service is
 * not registered, and they fail before Init because the provider is null. ExceptionReporter
 * instead uses ?. and GetService, so it returns null before Init or when unregistered. Init must
 * therefore run before any other member is used.
 */
using Microsoft.Extensions.DependencyInjection;
using Renroza.Services.Notification;
using Renroza.Services.Playback;

namespace Renroza.Services;

public static class IoC
{
    private static ServiceProvider _serviceProvider;

    public static IAuthorizationService Authorization => _serviceProvider.GetRequiredService<IAuthorizationService>();
    public static ApplicationSettings AppSettings => _serviceProvider.GetRequiredService<ApplicationSettings>();
    public static IDialogManager Dialog => _serviceProvider.GetRequiredService<IDialogManager>();
    public static IExceptionReporter ExceptionReporter => _serviceProvider?.GetService<IExceptionReporter>();
    public static ToastManager ToastManager => _serviceProvider.GetRequiredService<ToastManager>();
    public static ILoadingService LoadingService => _serviceProvider.GetRequiredService<ILoadingService>();
    public static IPlaybackAnimationManager PlaybackAnimation => _serviceProvider.GetRequiredService<IPlaybackAnimationManager>();
    public static IClipboard Clipboard => _serviceProvider.GetRequiredService<IClipboard>();


    public static T Get<T>() => _serviceProvider.GetRequiredService<T>();
    public static void Init(ServiceProvider services)
    {
        _serviceProvider = services;
    }
}

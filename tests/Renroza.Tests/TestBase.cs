using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Services;
using Renroza.Services.Audio;
using Renroza.Services.DAL;
using Renroza.Services.FileSync;
using Renroza.Services.User;
using Renroza.Services.Handpan;
using Renroza.ViewModels;

namespace Renroza.Tests;

/// <summary>
/// What the program keeps process-wide, set up for each test (xunit makes a new instance per test):
/// a new empty data folder (Paths.AppDataFolder), deleted after the test; IoC on what the view
/// models read from it; BASS, which starts once for the process and stays.
/// </summary>
public abstract class TestBase : IDisposable
{
    private static readonly Lazy<Task> Audio = new(() => new BASSInitializer().InitializeAsync());
    private readonly List<string> _folders = [];
    private readonly List<ServiceProvider> _clients = [];

    /// <summary>The test's first data folder.</summary>
    protected readonly string DataFolder;

    protected TestBase()
    {
        DataFolder = NewDataFolder();
        InitIoC();
    }

    /// <summary>
    /// A new empty folder, made the program's data folder (a second client of a test gets its own).
    /// </summary>
    protected string NewDataFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), $"renroza-{GetType().Name}-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        _folders.Add(folder);
        return Paths.AppDataFolder = folder;
    }

    /// <summary>
    /// A client's services, made IoC's. A sign-in starts its background syncs: they stop (and the
    /// services go) after the test, or they would go on in the next tests' folders.
    /// </summary>
    /// <summary>
    /// Signs up through the client's own sign-up screen (the username is the email's first part).
    /// </summary>
    protected static async Task SignUpAsync(ServiceProvider client, string email, string password = "password1")
    {
        var signUp = client.GetRequiredService<SignUpViewModel>();
        signUp.Email = email;
        signUp.Username = email.Split('@')[0];
        signUp.Password = password;
        signUp.ConfirmPassword = password;
        await ((AsyncCommand)signUp.RegisterCommand).ExecuteAsync(null);
    }

    protected static async Task WaitUntilAsync(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++)
            await Task.Delay(50);
        Assert.True(done());
    }

    protected ServiceProvider Client(ServiceProvider services)
    {
        _clients.Add(services);
        IoC.Init(services);
        return services;
    }

    /// <summary>
    /// The client side as the app registers it (DependencyInjection), pointed at the stand-in
    /// server at the address: settings, stores, sync, the session, the API client and the
    /// notifications. Each test adds the screens and services it drives.
    /// </summary>
    protected static ServiceCollection OnlineClientServices(string address, IDialogManager dialogs)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ServerAddress"] = address,
            ["ConnectivityCheckAddress"] = address + "/generate_204",
        }).Build());
        services
            .AddSingleton<ApplicationSettings>()
            .AddSingleton<KeyValueStore>()
            .AddSingleton<SasClient>()
            .AddSingleton<SyncEngine>()
            .AddSingleton<IUserCourseSyncService, UserCourseSyncService>()
            .AddSingleton<HandpanStore>()
            .AddSingleton(dialogs)
            .AddSingleton<ISessionDataStore, KeyValueSessionTokenStore>()
            .AddSingleton<IUserStore, KeyValueUserStore>()
            .AddSingleton<UserManager>()
            .AddTransient<SessionLifetimeCoordinator>()
            .AddSingleton<Func<SessionLifetimeCoordinator>>(p => () => p.GetRequiredService<SessionLifetimeCoordinator>());
        DependencyInjection.AddApiClient(services);
        DependencyInjection.AddNotificationServices(services);
        return services;
    }

    /// <summary>BASS for the whole process, started by the first test that needs it.</summary>
    public static Task InitAudioAsync() => Audio.Value;

    /// <summary>
    /// IoC on the editor settings (on settings and an audio engine of their own), which the view
    /// models read, and on the given services.
    /// </summary>
    public static ServiceProvider InitIoC(Action<IServiceCollection>? add = null)
    {
        var services = new ServiceCollection()
            .AddSingleton<ApplicationSettings>()
            .AddSingleton<IAudioEngine, BASSAudioEngine>()
            .AddSingleton<EditorSettingsViewModel>();
        add?.Invoke(services);
        var provider = services.BuildServiceProvider();
        IoC.Init(provider);
        return provider;
    }

    /// <summary>
    /// The program's own services (DependencyInjection) in IoC, with the settings loaded, the
    /// database made and BASS started, as at start.
    /// </summary>
    public static async Task<ServiceProvider> DesktopServicesAsync()
    {
        var services = DependencyInjection.AddDesktopServices(new ClassicDesktopStyleApplicationLifetime());
        IoC.Init(services);
        await services.GetRequiredService<ApplicationSettings>().LoadSettingsAsync();
        await new DatabaseUpdater().UpdateAsync();
        await InitAudioAsync();
        return services;
    }

    /// <summary>
    /// A D Kurd 9: the ding D3 and eight tonefields in a circle (A3 Bb3 C3 D4 E4 F4 G4 A4).
    /// </summary>
    public static TrackHandpan Kurd9()
    {
        var handpan = new TrackHandpan { Name = "D Kurd 9", IsFirstNoteCentered = true };
        handpan.Notes.Add(new HandpanNote(EHandpanPart.DingDome, 175, 175, 90, 90) { NoteName = ENote.D, Octave = 3, IsDingPitch = true });
        var notes = new[] { ENote.A, ENote.Bflat, ENote.C, ENote.D, ENote.E, ENote.F, ENote.G, ENote.A };
        for (int i = 0; i < notes.Length; i++)
        {
            var angle = i * Math.PI * 2 / notes.Length;
            handpan.Notes.Add(new HandpanNote((EHandpanPart)((int)EHandpanPart.Tonefield1 + i), 175 + 110 * Math.Sin(angle), 175 + 110 * Math.Cos(angle), 60, 70)
            {
                NoteName = notes[i],
                Octave = i < 3 ? 3 : 4,
            });
        }
        return handpan;
    }

    /// <summary>
    /// The folders go, once the database's pooled connections are closed and a file still being
    /// written (a save finishing in the background) is done.
    /// </summary>
    public virtual void Dispose()
    {
        foreach (var client in _clients)
        {
            Task.WhenAll(client.GetService<SyncEngine>()?.StopAllSyncAsync() ?? Task.CompletedTask,
                client.GetService<IUserCourseSyncService>()?.StopAllSyncAsync() ?? Task.CompletedTask,
                client.GetService<HandpanStore>()?.StopAllSyncAsync() ?? Task.CompletedTask).GetAwaiter().GetResult();
            client.Dispose();
        }
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        foreach (var folder in _folders)
            for (int attempt = 1; Directory.Exists(folder); attempt++)
                try { Directory.Delete(folder, true); }
                catch (IOException) when (attempt < 50) { Thread.Sleep(100); }
    }
}

using System;
using Avalonia;
using Avalonia.ReactiveUI;
using Velopack;

namespace Renroza;

public class Program
{
    /// <summary>
    /// The first start of this version after its installer or an automatic update installed it;
    /// the start then tells the user what is new.
    /// </summary>
    public static bool Is20Update { get; private set; }

    /// <summary>
    /// The app was restarted by the updater after an update was applied.
    /// </summary>
    public static bool Restarted { get; private set; }

    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack first: an install, update or uninstall hook runs here and may exit the process
        // before any window exists.
        VelopackApp.Build()
            .OnFirstRun(_ => Is20Update = true)
            .OnRestarted(_ => Restarted = true)
            .Run();

        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    // Avalonia configuration, also used by the visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace()
            .UseReactiveUI();
}

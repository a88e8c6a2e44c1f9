using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using CompiledAvaloniaXaml;

// The app's controls are written without a prefix in its .axaml, like Avalonia's own.
[assembly: Avalonia.Metadata.XmlnsDefinition("https://github.com/avaloniaui", "Renroza.Views")]

namespace Renroza;

public partial class App : Application
{
    public override void Initialize()
    {
        LoadTheme();
        DataTemplates.Add(new ViewLocator());
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The loading window is shown by the lifetime as the main window until the start is done.
            var loadingViewModel = new ViewModels.LoadingWindowViewModel();
            var loadingWindow = new Views.LoadingWindow { DataContext = loadingViewModel };
            desktop.MainWindow = loadingWindow;
            StartAsync(desktop, loadingWindow, loadingViewModel);
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Runs the start (services, update, settings, database, audio, session), then swaps the
    /// loading window for the main window. A start that fails ends the app.
    /// </summary>
    private static async void StartAsync(IClassicDesktopStyleApplicationLifetime desktop,
        Views.LoadingWindow loadingWindow, ViewModels.LoadingWindowViewModel loadingViewModel)
    {
        try
        {
            await new Services.Bootstrapper().BootstrapAsync(desktop, loadingViewModel);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            e.Report();
            desktop.Shutdown(1);
            return;
        }

        var mainWindow = Services.IoC.Get<Views.MainWindow>();
        desktop.MainWindow = mainWindow;
        mainWindow.Show();
        loadingViewModel.StopScrollStatus();
        loadingWindow.Close();
    }

    /// <summary>
    /// Fluent first (the app's templates use its control themes and keys), then the theme
    /// dictionary merged into Resources ahead of everything, because the compiled styles resolve
    /// their StaticResources when they are built; then the styles, and last the templates that no
    /// style refers to.
    /// </summary>
    private void LoadTheme()
    {
        Styles.Add(new FluentTheme());

        // Lookups that find nothing on the styles' own parents go on to this application.
        var serviceProvider = XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null);

        var theme = new ResourceDictionary();
        AppStyles.PopulateTheme(serviceProvider, theme);
        Resources.MergedDictionaries.Insert(0, theme);

        AddStyles(serviceProvider, AppStyles.PopulateStyles);                                  // Styles/Styles.axaml
        AddStyles(serviceProvider, AppStyles.PopulateMenus);                                  // Styles/Menus.axaml
        AddStyles(serviceProvider, AppStyles.PopulateSideMenuStyles);                                  // Styles/SideMenuStyles.axaml
        AddStyles(serviceProvider, AppStyles.PopulateComboBox);                                  // Styles/ComboBox.axaml
        AddStyles(serviceProvider, AppStyles.PopulateDifficultyTag);                                  // DifficultyTag, DifficultyFilter
        AddStyles(serviceProvider, AvaloniaResources.PopulateBundleStyles);   // bundle tree and menus
        AddStyles(serviceProvider, CompiledXaml.PopulateNotificationBanner);  // NotificationBanner

        IncludeStyles("Styles/Widgets.axaml");
        IncludeStyles("Styles/TextBox.axaml");
        IncludeStyles("Styles/Expander.axaml");
        IncludeStyles("Views/Tag.axaml");
        IncludeStyles("Views/EditableName.axaml");
        IncludeStyles("Views/NotificationToastView.axaml");
        IncludeStyles("Controls/SearchHandpan.axaml");
        IncludeStyles("Views/LocalFileView.axaml");

        AddStyles(serviceProvider, AppStyles.PopulateTemplates);
        AddStyles(serviceProvider, AvaloniaResources.PopulateTemplates);
        AddStyles(serviceProvider, PricingPlanTemplates.PopulateTemplates);
    }

    private void AddStyles(IServiceProvider serviceProvider, Action<IServiceProvider, Styles> populate)
    {
        var styles = new Styles();
        populate(serviceProvider, styles);
        Styles.Add(styles);
    }

    private void IncludeStyles(string path)
    {
        var baseUri = new Uri("avares://Notepan/");
        Styles.Add(new StyleInclude(baseUri) { Source = new Uri(baseUri, path) });
    }
}

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Renroza.ViewModels;
using Renroza.Views;

// Headless tests run in the program's own App: its theme dictionary, styles and templates.
[assembly: AvaloniaTestApplication(typeof(Renroza.Tests.TestAppBuilder))]
// The tests share process-wide state (the app data folder, IoC, cultures): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renroza.Tests;

public class TestAppBuilder
{
    // Skia draws text with the fonts of the machine (the app's font files fall back to them).
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}

/// <summary>
/// The compiled theme, styles and templates as App loads them (needs the app referenced).
/// </summary>
public class XamlTests
{
    private static Window Show(Control content)
    {
        var window = new Window { Width = 800, Height = 600, Content = content };
        window.Show();
        window.UpdateLayout();
        return window;
    }

    [AvaloniaFact]
    public void Theme_PaletteColourAndSemanticBrush_ResolveFromApplicationResources()
    {
        var app = Application.Current!;

        // A palette tone: its colour, and the brush built from that colour.
        Assert.True(app.TryFindResource("Blue500Color", out var color));
        Assert.Equal(Color.FromUInt32(0xFF6985B8), Assert.IsType<Color>(color));
        Assert.True(app.TryFindResource("Blue500", out var paletteBrush));
        Assert.Equal(Color.FromUInt32(0xFF6985B8), Assert.IsAssignableFrom<ISolidColorBrush>(paletteBrush).Color);

        // A role brush takes its colour from the palette.
        Assert.True(app.TryFindResource("ControlForeground", out var foreground));
        Assert.True(app.TryFindResource("Raven900Color", out var raven900));
        Assert.Equal(Assert.IsType<Color>(raven900), Assert.IsAssignableFrom<ISolidColorBrush>(foreground).Color);
    }

    [AvaloniaFact]
    public void MenuItem_GetsItsTemplateFromTheMenuStyles()
    {
        var item = new MenuItem { Header = "Open", Tag = "Ctrl O" };
        var menu = new Menu();
        menu.Items.Add(item);
        Show(menu);

        var parts = item.GetVisualDescendants().OfType<Control>().ToList();
        Assert.Contains(parts, c => c is Border { Name: "PART_LayoutRoot" });
        // The shortcut column of the menu styles' template shows the item's Tag.
        var shortcut = Assert.Single(parts.OfType<KeyboardShortcut>());
        Assert.Equal("PART_InputGesture", shortcut.Name);
        Assert.Equal("Ctrl O", shortcut.Input);
        Assert.Equal(8, item.CornerRadius.TopLeft);
    }

    [AvaloniaFact]
    public void ComboBox_WithSortOptionsClass_GetsItsTemplate()
    {
        var combo = new ComboBox
        {
            ItemsSource = new[] { new MyTabsSortOptionItem { Name = "Name A-Z" }, new MyTabsSortOptionItem { Name = "Name Z-A" } },
            SelectedIndex = 0,
        };
        combo.Classes.Add("sortOptions");
        Show(combo);

        // The sortOptions styles give the list rows and the chosen value their templates.
        Assert.IsAssignableFrom<IDataTemplate>(combo.ItemTemplate);
        Assert.IsAssignableFrom<IDataTemplate>(combo.Tag);
        var parts = combo.GetVisualDescendants().OfType<Control>().ToList();
        Assert.Contains(parts, c => c is TextBlock { Name: "Placeholder" });
        Assert.Contains(parts, c => c is ContentControl { Name: "ContentPresenter" });
        Assert.Contains(parts, c => c is TextBlock { Text: "Name A-Z" });
    }

    [AvaloniaFact]
    public void ResponsiveGrid_FollowsItsWidth_AfterBeingShownAgain()
    {
        var grid = new ResponsiveUniformGrid { ItemWidth = 200 };
        Window window = Show(grid);
        Assert.Equal(4, grid.Columns);

        window.Content = null;
        window.Content = grid;
        window.Width = 620;
        window.UpdateLayout();
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(3, grid.Columns);
    }

    [AvaloniaFact]
    public void Tag_ShowsItsLabel()
    {
        var tag = new Tag { Text = "Pygmy", Color = Renroza.Core.RenrozaColor.Blue };
        Show(tag);

        var presenter = tag.GetVisualDescendants().OfType<ContentPresenter>().Single(p => p.Name == "PART_ContentPresenter");
        Assert.Equal("Pygmy", presenter.Content);
        Assert.Contains(tag.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Pygmy");
        Assert.True(Application.Current!.TryFindResource("Blue500", out var blue));
        Assert.Equal(((ISolidColorBrush)blue!).Color, Assert.IsAssignableFrom<ISolidColorBrush>(tag.Background).Color);
    }
}

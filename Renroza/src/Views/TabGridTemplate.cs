/*
 * Builds a tab row's control template in code rather than markup. The row is a transparent border
 * around a six-column grid holding a number, a title block, a scale, a difficulty tag, a social
 * widget and a more-options button with a flyout menu. Most content comes from bindings on the
 * data context (Number, Title, Subtitle, Scale, Difficulty, IsFree, IsOwner). Menu commands bind
 * to its Actions object. Parts that other code looks up are registered in the template's name
 * scope under fixed names such as PART_Scale, titlePanel and tagsPanel. Brushes are resolved from
 * application resources once, each time the template is built.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Library = Renroza.Core.Localization.Library;

namespace Renroza.Views;

public static class TabGridTemplate
{
    /// <summary>
    /// The templated-parent argument is ignored; each application of the template builds a fresh
    /// tree registered in the scope it is given.
    /// </summary>
    public static readonly FuncControlTemplate Template = new((_, scope) => Build(scope));

    /// <summary>
    /// Yields null when there is no application, no such key, or a non-brush resource, so the
    /// property gets a null brush.
    /// </summary>
    static IBrush? Resource(string key) => Application.Current?.FindResource(key) as IBrush;

    /// <summary>
    /// Returns the same control, which lets naming and registration happen inline inside object
    /// initializers.
    /// </summary>
    static T Named<T>(T control, string name, INameScope scope) where T : StyledElement
    {
        control.Name = name;
        scope.Register(name, control);
        return control;
    }

    public static Control Build(INameScope scope)
    {
        // With no column set it lands in column 0, the fixed 60-wide column, and hides when
        // ShowNumber is false.
        var numberTb = Named(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Number"),
            Foreground = Resource("ControlForegroundLighter"),
            Margin = new Thickness(0, 0, 2, 0),
            TextTrimming = TextTrimming.None,
            VerticalAlignment = VerticalAlignment.Center,
            [!Visual.IsVisibleProperty] = new Binding("ShowNumber"),
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
        }, "numberTb", scope);

        // The star column lets the title shrink while the Auto column keeps the badge right next
        // to it.
        var titleGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        // The title wraps to at most two lines, then ends in an ellipsis.
        titleGrid.Children.Add(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Title"),
            Classes = { "bold" },
            Margin = new Thickness(0, 0, 12, 0),
            MaxLines = 2,
            TextWrapping = TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Left,
            Foreground = Resource("ControlForeground"),
            TextTrimming = TextTrimming.CharacterEllipsis,
        });
        // Shown only when IsFree is true; its label is a fixed localized string, not a binding.
        titleGrid.Children.Add(new Border
        {
            Background = Resource("FreeBadgeBrush"),
            [Grid.RowSpanProperty] = 2,
            [Grid.ColumnProperty] = 1,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Left,
            CornerRadius = new CornerRadius(6),
            Margin = new Thickness(0, -2, 12, 0),
            [!Visual.IsVisibleProperty] = new Binding("IsFree"),
            Padding = new Thickness(6, 2, 6, 2),
            Child = new TextBlock
            {
                Text = Library.Free,
                Foreground = Brushes.White,
                FontSize = 14,
            },
        });

        // Sits in column 1, the 4.5* column, stacking the title grid, the subtitle and the tags
        // panel vertically.
        var titlePanel = Named(new StackPanel
        {
            ClipToBounds = false,
            [Grid.ColumnProperty] = 1,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        }, "titlePanel", scope);
        titlePanel.Children.Add(titleGrid);
        titlePanel.Children.Add(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Subtitle"),
            Foreground = Resource("ControlForegroundLight"),
        });
        // Starts hidden and empty.
        titlePanel.Children.Add(Named(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            IsVisible = false,
        }, "tagsPanel", scope));

        // The negative margin cancels the padding, so the transparent, hit-testable area grows by
        // 2 on each side without moving the text.
        var scale = Named(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Scale"),
            Margin = new Thickness(-2),
            Padding = new Thickness(2),
            HorizontalAlignment = HorizontalAlignment.Left,
            Background = Brushes.Transparent,
            [Grid.ColumnProperty] = 2,
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = Resource("ControlForegroundLight"),
        }, "PART_Scale", scope);

        var difficultyTag = Named(new DifficultyTag
        {
            [!DifficultyTag.DifficultyProperty] = new Binding("Difficulty"),
            [Grid.ColumnProperty] = 3,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        }, "difficultyTag", scope);

        var social = new TabSocial
        {
            [Grid.ColumnProperty] = 4,
            VerticalAlignment = VerticalAlignment.Center,
        };

        var menu = new MenuFlyout
        {
            ShowMode = FlyoutShowMode.Transient,
            Placement = PlacementMode.BottomEdgeAlignedRight,
        };
        // An empty Binding passes the data context itself as the command parameter; every item
        // with a command does the same.
        menu.Items.Add(new MenuItem
        {
            Header = Library.TabOptions_Open,
            [!MenuItem.CommandProperty] = new Binding("Actions.OpenCommand"),
            [!MenuItem.CommandParameterProperty] = new Binding(),
        });
        menu.Items.Add(new MenuItem
        {
            Header = Library.TabOptions_Download,
            [!MenuItem.CommandProperty] = new Binding("Actions.DownloadCommand"),
            [!MenuItem.CommandParameterProperty] = new Binding(),
        });
        // The header is converted from Like, so the label follows the current like state.
        menu.Items.Add(new MenuItem
        {
            [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding("Like") { Converter = TabLibraryConverters.LikeToActionName },
            [!MenuItem.CommandProperty] = new Binding("Actions.LikeCommand"),
            [!MenuItem.CommandParameterProperty] = new Binding(),
        });
        // A header of "-" makes this item a separator; it and the next two items appear only when
        // IsOwner is true.
        menu.Items.Add(new MenuItem
        {
            Header = "-",
            [!Visual.IsVisibleProperty] = new Binding("IsOwner"),
        });
        menu.Items.Add(new MenuItem
        {
            Header = Library.TabOptions_Update,
            [!MenuItem.CommandProperty] = new Binding("Actions.UpdateCommand"),
            [!MenuItem.CommandParameterProperty] = new Binding(),
            [!Visual.IsVisibleProperty] = new Binding("IsOwner"),
        });
        menu.Items.Add(new MenuItem
        {
            Header = Library.TabOptions_Unpublish,
            [!MenuItem.CommandProperty] = new Binding("Actions.UnpublishCommand"),
            [!MenuItem.CommandParameterProperty] = new Binding(),
            Classes = { "red" },
            [!Visual.IsVisibleProperty] = new Binding("IsOwner"),
        });

        // Starting at column 0 and spanning past all six columns, the right alignment puts the
        // button at the row's far right over the 40-wide column.
        var moreOptionsButton = Named(new Button
        {
            Classes = { "moreOptions" },
            [Grid.ColumnSpanProperty] = 10,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Flyout = menu,
        }, "moreOptionsButton", scope);
        // Binding to its own Flyout.IsOpen adds the dropdownOpen class only while the menu is
        // open.
        moreOptionsButton.BindClass("dropdownOpen",
            new Binding("Flyout.IsOpen") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) }, null!);

        // Fixed columns take 60+140+40=240; the rest splits 4.5:3:3. For a 1000-wide grid,
        // 760/10.5≈72.4 per unit, giving the title ≈326 and the scale and difficulty ≈217 each.
        var mainGrid = Named(new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("60,4.5*,3*,3*,140,40"),
        }, "mainGrid", scope);
        mainGrid.Children.Add(numberTb);
        mainGrid.Children.Add(titlePanel);
        mainGrid.Children.Add(scale);
        mainGrid.Children.Add(difficultyTag);
        mainGrid.Children.Add(social);
        mainGrid.Children.Add(moreOptionsButton);

        // The transparent background makes the whole row hit-testable, and the border brush and
        // thickness follow the templated control.
        return Named(new Border
        {
            Background = Brushes.Transparent,
            Padding = new Thickness(0, 20, 16, 20),
            [!Border.BorderBrushProperty] = new TemplateBinding(TemplatedControl.BorderBrushProperty),
            [!Border.BorderThicknessProperty] = new TemplateBinding(TemplatedControl.BorderThicknessProperty),
            CornerRadius = new CornerRadius(0),
            Child = mainGrid,
        }, "BackgroundBorder", scope);
    }
}

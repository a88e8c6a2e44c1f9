/*
 * Builds in code the visual tree for one file row: a padded border holding a five-column grid with
 * a selection check box, a name and folder line, a scale preview, a last-activity time and an
 * options button with a command menu. The border's look comes from the templated control through
 * template bindings. The rest binds by path to the row's data context, so it shows data only once
 * a context is set. The named parts are registered in the given scope so the control can find them
 * after the template is applied.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Renroza.Core.Localization;
using Renroza.Localization;

namespace Renroza.Views;

public partial class LocalFileView
{
    /// <summary>
    /// Creates a fresh tree on every call and returns its root border. The check box, options
    /// button and border are registered under fixed names, so nameScope must be the scope the
    /// control looks its parts up in.
    /// </summary>
    internal static Control BuildTemplate(INameScope nameScope)
    {
        var backgroundBorder = new Border { Name = "backgroundBorder" }.RegisterInNameScope(nameScope);
        // These template bindings make CornerRadius, Background, BorderThickness, BorderBrush and
        // Padding set on the control restyle the row's border.
        backgroundBorder.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
        backgroundBorder.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
        backgroundBorder.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
        backgroundBorder.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
        backgroundBorder.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

        // The check box column is 46 px and the options button column is 34 px; name, preview and
        // date share the remaining width 5:3:2. At 1080 px wide, 1000 px remain, giving 500, 300
        // and 200.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("46,5*,3*,2*,34"),
            VerticalAlignment = VerticalAlignment.Center
        };
        backgroundBorder.Child = grid;

        // It sets no column, so it sits in column 0.
        var checkbox = new CheckBox { Name = "checkbox" }.RegisterInNameScope(nameScope);
        checkbox.Classes.Add("item");
        checkbox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));
        grid.Children.Add(checkbox);

        var nameGrid = new Grid
        {
            VerticalAlignment = VerticalAlignment.Center,
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            Margin = new Thickness(0, 0, 10, 0)
        };
        Grid.SetColumn(nameGrid, 1);
        grid.Children.Add(nameGrid);

        // Both the display foreground and the text box foreground follow the control's Foreground.
        // With no row set, the name sits in row 0 above the folder line.
        var editableName = new EditableName { ZIndex = 2 };
        editableName.Bind(TemplatedControl.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
        editableName.Bind(EditableName.TextBoxForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
        editableName.FontWeight = FontWeight.Bold;
        nameGrid.Children.Add(editableName);

        var folderText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        Grid.SetRow(folderText, 1);
        folderText.Bind(TextBlock.ForegroundProperty, new TemplateBinding(SecondaryForegroundProperty).ProvideValue());
        // The folder line shows only when ShowFolderName is true and FolderName is not null or empty;
        // either alone hides it.
        folderText.Bind(Visual.IsVisibleProperty, new MultiBinding
        {
            Converter = BoolConverters.And,
            Bindings =
            {
                new Binding("ShowFolderName"),
                new Binding("FolderName") { Converter = StringConverters.IsNotNullOrEmpty }
            }
        });

        var folderIcon = new Run { Text = "folder", FontSize = 14 };
        // The icon run switches to the FaLight font only when an application exists and defines
        // that resource as a FontFamily; otherwise it keeps the inherited font.
        if (Application.Current?.TryFindResource("FaLight", out var faLight) == true && faLight is FontFamily iconFont)
        {
            folderIcon.FontFamily = iconFont;
        }

        var folderName = new Run();
        folderName.Bind(Run.TextProperty, new Binding("FolderName"));

        // Inline order is the icon, a space, an empty run, a space, then the bound folder name.
        folderText.Inlines = new InlineCollection
        {
            folderIcon,
            " ",
            new Run { Text = "" },
            " ",
            folderName
        };
        nameGrid.Children.Add(folderText);

        var previewText = new TextBlock();
        previewText.Bind(TextBlock.TextProperty, new Binding("ScaleShort"));
        previewText.Bind(TextBlock.ForegroundProperty, new TemplateBinding(SecondaryForegroundProperty).ProvideValue());
        previewText.Bind(ToolTip.ServiceEnabledProperty, new Binding("ShowScaleTooltip"));
        ToolTip.SetPlacement(previewText, PlacementMode.AnchorAndGravity);
        ToolTip.SetShowDelay(previewText, 200);
        // The tooltip opens after 200 ms, anchored to the text and pushed 32 px down.
        ToolTip.SetVerticalOffset(previewText, 32);
        previewText.TextTrimming = TextTrimming.CharacterEllipsis;
        // A fully transparent brush still takes pointer hits, so hovering the padded area can open
        // the tooltip and not only the glyphs. The −6 left margin offsets the 6 px padding,
        // keeping the text at the column edge.
        previewText.Background = new ImmutableSolidColorBrush(0x00FFFFFF);
        previewText.HorizontalAlignment = HorizontalAlignment.Left;
        previewText.Margin = new Thickness(-6, 0, 4, 0);
        previewText.Padding = new Thickness(6);
        previewText.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetColumn(previewText, 2);

        var previewToolTip = new TextBlock();
        previewToolTip.Bind(TextBlock.TextProperty, new Binding("Scale"));
        previewToolTip.TextWrapping = TextWrapping.Wrap;
        previewToolTip.MaxWidth = 500;
        // The tooltip shows Scale wrapped to at most 500 px, while the row shows the trimmed
        // ScaleShort; ShowScaleTooltip can turn it off.
        ToolTip.SetTip(previewText, previewToolTip);
        grid.Children.Add(previewText);

        var dateText = new TextBlock();
        dateText.Bind(TextBlock.ForegroundProperty, new TemplateBinding(SecondaryForegroundProperty).ProvideValue());
        dateText.TextTrimming = TextTrimming.CharacterEllipsis;
        dateText.Margin = new Thickness(0, 0, 10, 0);
        // Converters.DateToAgo turns LastActivity into the shown text; the right margin keeps it
        // 10 px from the options column.
        dateText.Bind(TextBlock.TextProperty, new Binding("LastActivity") { Converter = Converters.DateToAgo });
        dateText.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetColumn(dateText, 3);
        grid.Children.Add(dateText);

        var optionsButton = new Button { Name = "optionsButton" }.RegisterInNameScope(nameScope);
        optionsButton.Classes.Add("moreOptions");
        // The self-relative binding reads the button's own Flyout, so the "dropdownOpen" class is
        // on only while the menu set below is open.
        optionsButton.BindClass(
            "dropdownOpen",
            new Binding("Flyout.IsOpen") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) },
            null);
        Grid.SetColumn(optionsButton, 4);

        // Transient mode with bottom-edge, right-aligned placement drops the menu below the
        // button, lined up with its right edge.
        var optionsFlyout = new MenuFlyout
        {
            ShowMode = FlyoutShowMode.Transient,
            Placement = PlacementMode.BottomEdgeAlignedRight
        };
        optionsFlyout.Items.Add(CreateMenuItem(Common.Open, "FileActions.OpenFileCommand", true));
        // Rename binds to the item's own command and takes no parameter; the others bind to FileActions
        // commands and get the item as their parameter.
        optionsFlyout.Items.Add(CreateMenuItem(Common.Rename, "RenameCommand", false));
        optionsFlyout.Items.Add(CreateMenuItem(Common.Duplicate, "FileActions.DuplicateFileCommand", true));
        optionsFlyout.Items.Add(CreateMenuItem(Common.MoveToFolder, "FileActions.MoveFileCommand", true));
        // Menu items with a "-" header serve as separators between the command groups.
        optionsFlyout.Items.Add(new MenuItem { Header = "-" });
        optionsFlyout.Items.Add(CreateMenuItem(MyTabs.MoreOptions_Publish, "FileActions.PublishFileCommand", true));
        optionsFlyout.Items.Add(CreateMenuItem(MyTabs.MoreOptions_Export, "FileActions.ExportFileCommand", true));
        optionsFlyout.Items.Add(new MenuItem { Header = "-" });
        var deleteItem = CreateMenuItem(Common.Delete, "FileActions.DeleteFileCommand", true);
        // The "red" class lets styles mark Delete apart from the other commands.
        deleteItem.Classes.Add("red");
        optionsFlyout.Items.Add(deleteItem);

        optionsButton.Flyout = optionsFlyout;
        grid.Children.Add(optionsButton);

        return backgroundBorder;
    }

    /// <summary>
    /// commandPath is resolved against the menu item's data context, e.g.
    /// "FileActions.DeleteFileCommand". When passItemAsParameter is true, the path-less Binding
    /// passes that data context itself as the command parameter, so the FileActions command
    /// receives the file item the row shows.
    /// </summary>
    private static MenuItem CreateMenuItem(object header, string commandPath, bool passItemAsParameter)
    {
        var menuItem = new MenuItem { Header = header };
        menuItem.Bind(MenuItem.CommandProperty, new Binding(commandPath));
        if (passItemAsParameter)
        {
            menuItem.Bind(MenuItem.CommandParameterProperty, new Binding());
        }

        return menuItem;
    }
}

/*
 * Builds the visual tree for a templated folder entry: a named outer border, whose padding,
 * background and corner radius follow the templated control, holds a four-column, two-row grid.
 * The grid holds a large icon, an editable name, a pin marker, a converted count and an options
 * button that opens a menu flyout. Data-bound parts read the data context through compiled
 * property paths. Most menu commands are reached through a second object exposed by the data
 * context, and each menu item passes the data context itself as its parameter. The border and the
 * options button are registered by name when a name scope is available.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_50
        {
            /// <summary>
            /// The service provider may be null, and then nothing is registered by name; the
            /// returned object is the outer border, through which every other element created here
            /// is reachable.
            /// </summary>
            public static object Build_1(IServiceProvider _)
            {
                // Chains the given property infos into one path, so a two-step call reads the
                // second property on the object returned by the first; every step uses an INPC
                // accessor, so later property change notifications refresh the target.
                static CompiledBindingExtension PathBinding(params IPropertyInfo[] steps)
                {
                    var builder = new CompiledBindingPathBuilder(1);
                    foreach (var step in steps)
                        builder = builder.Property(step, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                    return new CompiledBindingExtension(builder.Build());
                }

                // The as cast yields null when the provider has no name scope, and each Register
                // call below is skipped through the null-conditional operator.
                var nameScope = _?.GetService(typeof(INameScope)) as INameScope;

                var backgroundBorder = new Border();
                // Template bindings take their values from the control this template is applied
                // to, so padding, background and corner radius stay in step with it.
                AvaloniaObjectExtensions.Bind(backgroundBorder, Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty), null);
                AvaloniaObjectExtensions.Bind(backgroundBorder, Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty), null);
                AvaloniaObjectExtensions.Bind(backgroundBorder, Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty), null);
                backgroundBorder.Name = "BackgroundBorder";
                nameScope?.Register("BackgroundBorder", backgroundBorder);

                var grid = new Grid();
                backgroundBorder.Child = grid;
                // Column 0 holds the icon, column 1 the pin, the star column 2 takes the spare
                // width for the count, and column 3 holds the options; the top row carries the
                // name and the bottom row carries the pin and count.
                grid.ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto");
                grid.RowDefinitions = new RowDefinitions("Auto,Auto");

                var icon = new TextBlock();
                grid.Children.Add(icon);
                icon.Classes.Add("icon");
                AvaloniaObjectExtensions.Bind(icon, TextBlock.TextProperty, PathBinding(XamlIlHelpers.FolderIconPropertyInfo()), null);
                AvaloniaObjectExtensions.Bind(icon, TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty), null);
                // Values set at template priority are replaced by any local value set later on the
                // same element.
                icon.SetValue(TextBlock.FontSizeProperty, 24d, BindingPriority.Template);
                // Spanning both rows centres the icon against the name and the count together; the
                // column stays at its default of 0.
                icon.SetValue(Grid.RowSpanProperty, 2, BindingPriority.Template);
                // The right margin of 16 keeps the icon clear of the text columns.
                icon.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 16, 1), BindingPriority.Template);
                icon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                var editableName = new global::Renroza.Views.EditableName();
                grid.Children.Add(editableName);
                AvaloniaObjectExtensions.Bind(editableName, TemplatedControl.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty), null);
                // The control's own foreground and its text box foreground both follow the
                // templated foreground, so editing and display use one colour.
                AvaloniaObjectExtensions.Bind(editableName, global::Renroza.Views.EditableName.TextBoxForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty), null);
                editableName.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                // Starting at column 1 and spanning 3 gives the name columns 1 to 3 of row 0,
                // which overlap the options border placed in column 3.
                editableName.SetValue(Grid.ColumnSpanProperty, 3, BindingPriority.Template);
                editableName.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                var pinIcon = new TextBlock();
                grid.Children.Add(pinIcon);
                pinIcon.Classes.Add("icon");
                pinIcon.Classes.Add("solidicon");
                // The pin marker is visible only while the item's pinned flag is true.
                AvaloniaObjectExtensions.Bind(pinIcon, Visual.IsVisibleProperty, PathBinding(XamlIlHelpers.FolderIsPinnedPropertyInfo()), null);
                pinIcon.SetValue(TextBlock.TextProperty, "thumbtack-angle", BindingPriority.Template);
                pinIcon.SetValue(TextBlock.FontSizeProperty, 13d, BindingPriority.Template);
                pinIcon.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 6, 0), BindingPriority.Template);
                pinIcon.SetValue(TextBlock.FontWeightProperty, FontWeight.Normal, BindingPriority.Template);
                pinIcon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // The accent colour comes from a resource observable, so the foreground changes
                // whenever the resource lookup result changes.
                pinIcon.Bind(TextBlock.ForegroundProperty, pinIcon.GetResourceObservable("SideMenuAccent"), BindingPriority.Template);
                pinIcon.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                pinIcon.SetValue(Grid.RowProperty, 1, BindingPriority.Template);

                var countText = new TextBlock();
                grid.Children.Add(countText);
                var countBinding = PathBinding(XamlIlHelpers.FolderTablaturesCountPropertyInfo());
                // The converter is set before the binding is applied, so the raw count is always
                // shown as converted text.
                countBinding.Converter = global::Renroza.Views.Converters.TablaturesCount;
                AvaloniaObjectExtensions.Bind(countText, TextBlock.TextProperty, countBinding, null);
                countText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                countText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                countText.SetValue(TextBlock.FontWeightProperty, FontWeight.Normal, BindingPriority.Template);
                countText.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                countText.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                // The count uses a separate light foreground property of the templated control
                // instead of the main foreground.
                AvaloniaObjectExtensions.Bind(countText, TextBlock.ForegroundProperty, new TemplateBinding(global::Renroza.Views.FolderView.ForegroundLightProperty), null);

                var optionsBorder = new Border();
                grid.Children.Add(optionsBorder);
                optionsBorder.SetValue(Grid.ColumnProperty, 3, BindingPriority.Template);
                // The options are visible only while the flag read through the second object of
                // the data context is true.
                AvaloniaObjectExtensions.Bind(optionsBorder, Visual.IsVisibleProperty, PathBinding(XamlIlHelpers.FolderHostPropertyInfo(), XamlIlHelpers.FolderActionsShowFolderActionsPropertyInfo()), null);
                optionsBorder.SetValue(Grid.RowSpanProperty, 2, BindingPriority.Template);
                optionsBorder.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // The negative vertical margins subtract 40 from the button's desired height, so a
                // button up to 40 high adds nothing to the Auto rows; the right margin of -8 pulls
                // it outward.
                optionsBorder.SetValue(Layoutable.MarginProperty, new Thickness(0, -20, -8, -20), BindingPriority.Template);

                var moreOptions = new Button();
                optionsBorder.Child = moreOptions;
                moreOptions.Classes.Add("moreOptions");
                moreOptions.Classes.Add("withBorder");
                // The path starts at the button itself and goes Flyout then IsOpen through
                // Avalonia property accessors, so it follows the flyout assigned further down.
                var dropdownOpenBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Self()
                    .Property(Button.FlyoutProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Property(FlyoutBase.IsOpenProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Build());
                // Toggles the dropdownOpen class while the flyout is open, which lets styles mark
                // the button during that time.
                moreOptions.BindClass("dropdownOpen", dropdownOpenBinding, null);
                moreOptions.Name = "moreOptions";
                nameScope?.Register("moreOptions", moreOptions);

                var flyout = new MenuFlyout();
                // Transient mode with bottom edge, right aligned placement opens the menu under
                // the button, aligned to its right edge.
                flyout.SetValue(PopupFlyoutBase.ShowModeProperty, FlyoutShowMode.Transient, BindingPriority.Template);
                flyout.SetValue(PopupFlyoutBase.PlacementProperty, PlacementMode.BottomEdgeAlignedRight, BindingPriority.Template);

                var renameItem = new MenuItem();
                flyout.Items.Add(renameItem);
                renameItem.SetValue(HeaderedSelectingItemsControl.HeaderProperty, (object)global::Renroza.Core.Localization.Common.Rename, BindingPriority.Template);
                // Rename binds a command on the data context itself, while the other commands are
                // read from the second object.
                AvaloniaObjectExtensions.Bind(renameItem, MenuItem.CommandProperty, PathBinding(XamlIlHelpers.FolderRenameCommandPropertyInfo()), null);
                // An empty compiled binding resolves to the data context itself, so the command
                // receives the folder item as its parameter.
                AvaloniaObjectExtensions.Bind(renameItem, MenuItem.CommandParameterProperty, new CompiledBindingExtension(), null);

                var duplicateItem = new MenuItem();
                flyout.Items.Add(duplicateItem);
                duplicateItem.SetValue(HeaderedSelectingItemsControl.HeaderProperty, (object)global::Renroza.Core.Localization.Common.Duplicate, BindingPriority.Template);
                AvaloniaObjectExtensions.Bind(duplicateItem, MenuItem.CommandProperty, PathBinding(XamlIlHelpers.FolderHostPropertyInfo(), XamlIlHelpers.FolderActionsDuplicateFolderCommandPropertyInfo()), null);
                AvaloniaObjectExtensions.Bind(duplicateItem, MenuItem.CommandParameterProperty, new CompiledBindingExtension(), null);

                var pinItem = new MenuItem();
                flyout.Items.Add(pinItem);
                // The header comes from the pinned flag through a converter, so the same item
                // offers the opposite action as the flag changes.
                var pinHeaderBinding = PathBinding(XamlIlHelpers.FolderIsPinnedPropertyInfo());
                pinHeaderBinding.Converter = global::Renroza.Views.Converters.PinToText;
                AvaloniaObjectExtensions.Bind(pinItem, HeaderedSelectingItemsControl.HeaderProperty, pinHeaderBinding, null);
                AvaloniaObjectExtensions.Bind(pinItem, MenuItem.CommandProperty, PathBinding(XamlIlHelpers.FolderHostPropertyInfo(), XamlIlHelpers.FolderActionsPinFolderCommandPropertyInfo()), null);
                AvaloniaObjectExtensions.Bind(pinItem, MenuItem.CommandParameterProperty, new CompiledBindingExtension(), null);

                var separatorItem = new MenuItem();
                flyout.Items.Add(separatorItem);
                // A menu item whose header is a single dash is shown by Avalonia as a separator.
                separatorItem.SetValue(HeaderedSelectingItemsControl.HeaderProperty, (object)"-", BindingPriority.Template);

                var deleteItem = new MenuItem();
                flyout.Items.Add(deleteItem);
                deleteItem.SetValue(HeaderedSelectingItemsControl.HeaderProperty, (object)global::Renroza.Core.Localization.Common.Delete, BindingPriority.Template);
                AvaloniaObjectExtensions.Bind(deleteItem, MenuItem.CommandProperty, PathBinding(XamlIlHelpers.FolderHostPropertyInfo(), XamlIlHelpers.FolderActionsDeleteFolderCommandPropertyInfo()), null);
                // The red class lets styles mark the destructive item.
                deleteItem.Classes.Add("red");
                AvaloniaObjectExtensions.Bind(deleteItem, MenuItem.CommandParameterProperty, new CompiledBindingExtension(), null);

                // The flyout is attached only after all five items are added.
                moreOptions.SetValue(Button.FlyoutProperty, flyout, BindingPriority.Template);

                return backgroundBorder;
            }
        }
    }
}

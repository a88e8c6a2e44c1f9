using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_49
        {
            /// <summary>
            /// Builds one trash row: a border holding a five-column grid with the check box, the
            /// name over the folder name, the short scale, the deletion date and the options
            /// button. Every PushParent below is matched by a PopParent, in reverse order, before
            /// that control's EndInit.
            /// </summary>
            public static object Build_1(System.IServiceProvider prov)
            {
                var context = CreateContext(prov);
                var border = new Border();
                context.IntermediateRoot = border;
                ((ISupportInitialize)border).BeginInit();
                context.PushParent(border);
                border.Name = "backgroundBorder";
                context.AvaloniaNameScope.Register("backgroundBorder", border);
                // The border takes its corner radius, background, border and padding from the
                // templated control, so row styles set these on the control, not here.
                BindToTemplate(border, Border.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
                BindToTemplate(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                BindToTemplate(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                BindToTemplate(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                BindToTemplate(border, Decorator.PaddingProperty, TemplatedControl.PaddingProperty);

                var grid = new Grid();
                ((ISupportInitialize)grid).BeginInit();
                border.Child = grid;
                context.PushParent(grid);
                // Fixed edges, proportional middle. With a 400 px grid, 400 − 46 − 34 = 320 px is
                // split 5:3:2 into 160, 96 and 64 px for the name, the scale and the date.
                grid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(46, GridUnitType.Pixel)),
                    new ColumnDefinition(new GridLength(5, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(34, GridUnitType.Pixel)),
                };
                // Template priority: a local value or a style trigger on the grid still wins over
                // this value.
                grid.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                var checkBox = new CheckBox();
                ((ISupportInitialize)checkBox).BeginInit();
                // No Grid.Column is set, so the check box sits in column 0, the 46 px column.
                grid.Children.Add(checkBox);
                context.PushParent(checkBox);
                checkBox.Name = "checkbox";
                context.AvaloniaNameScope.Register("checkbox", checkBox);
                checkBox.Classes.Add("item");
                // The property info has a setter, so ticking the box can write IsSelected back to
                // the row's item.
                BindCompiled(context, checkBox, ToggleButton.IsCheckedProperty, InpcBinding(XamlIlHelpers.DeletedItemIsSelectedPropertyInfo()));
                context.PopParent();
                ((ISupportInitialize)checkBox).EndInit();

                var titleGrid = new Grid();
                ((ISupportInitialize)titleGrid).BeginInit();
                grid.Children.Add(titleGrid);
                context.PushParent(titleGrid);
                titleGrid.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // Two Auto rows: the name stays in row 0 and the folder name goes to row 1 below
                // it.
                titleGrid.RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                    new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                };
                // The 10 px right margin keeps the name off the scale column. Column 1 is the 5*
                // column.
                titleGrid.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 10, 0), BindingPriority.Template);
                titleGrid.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);

                var titleText = new TextBlock();
                ((ISupportInitialize)titleText).BeginInit();
                titleGrid.Children.Add(titleText);
                context.PushParent(titleText);
                BindCompiled(context, titleText, TextBlock.TextProperty, InpcBinding(XamlIlHelpers.DeletedItemNamePropertyInfo()));
                BindToTemplate(titleText, TextBlock.ForegroundProperty, TemplatedControl.ForegroundProperty);
                // Character ellipsis cuts a long name inside its column instead of letting it run
                // into the scale.
                titleText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                titleText.SetValue(TextBlock.FontWeightProperty, FontWeight.Bold, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)titleText).EndInit();

                var subtitleText = new TextBlock();
                ((ISupportInitialize)subtitleText).BeginInit();
                titleGrid.Children.Add(subtitleText);
                context.PushParent(subtitleText);
                BindCompiled(context, subtitleText, TextBlock.TextProperty, InpcBinding(XamlIlHelpers.DeletedItemFolderNamePropertyInfo()));
                subtitleText.Classes.Add("discrete");
                subtitleText.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                subtitleText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                BindToTemplate(subtitleText, TextBlock.ForegroundProperty, global::Renroza.Views.LocalFileView.SecondaryForegroundProperty);
                context.PopParent();
                ((ISupportInitialize)subtitleText).EndInit();
                context.PopParent();
                ((ISupportInitialize)titleGrid).EndInit();

                var locationText = new TextBlock();
                ((ISupportInitialize)locationText).BeginInit();
                grid.Children.Add(locationText);
                context.PushParent(locationText);
                BindCompiled(context, locationText, TextBlock.TextProperty, InpcBinding(XamlIlHelpers.DeletedItemScaleShortPropertyInfo()));
                BindToTemplate(locationText, TextBlock.ForegroundProperty, global::Renroza.Views.LocalFileView.SecondaryForegroundProperty);
                // The tooltip is enabled only while ShowScaleTooltip is true. The column shows
                // ScaleShort, and the tooltip shows the full Scale.
                BindCompiled(context, locationText, ToolTip.ServiceEnabledProperty, InpcBinding(XamlIlHelpers.DeletedItemShowScaleTooltipPropertyInfo()));
                locationText.SetValue(ToolTip.PlacementProperty, PlacementMode.AnchorAndGravity, BindingPriority.Template);
                locationText.SetValue(ToolTip.ShowDelayProperty, 200, BindingPriority.Template);
                locationText.SetValue(ToolTip.VerticalOffsetProperty, 32d, BindingPriority.Template);
                locationText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                // Any non-null background makes the padded box hit-testable, so the tooltip opens
                // over the whole box and not only over the glyphs.
                locationText.SetValue(TextBlock.BackgroundProperty, (IBrush)new ImmutableSolidColorBrush(16777215u), BindingPriority.Template);
                locationText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                // The −6 left margin cancels the 6 px left padding, so the text lines up with the
                // column edge while the hover area reaches 6 px past it. On the right, 4 + 6 = 10
                // px separate it from the date.
                locationText.SetValue(Layoutable.MarginProperty, new Thickness(-6, 0, 4, 0), BindingPriority.Template);
                locationText.SetValue(TextBlock.PaddingProperty, new Thickness(6, 6, 6, 6), BindingPriority.Template);
                locationText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                locationText.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);

                // This text is never added to the grid; it becomes the content of locationText's
                // tooltip.
                var tipText = new TextBlock();
                ((ISupportInitialize)tipText).BeginInit();
                locationText.SetValue(ToolTip.TipProperty, (object)tipText, BindingPriority.Template);
                context.PushParent(tipText);
                BindCompiled(context, tipText, TextBlock.TextProperty, InpcBinding(XamlIlHelpers.DeletedItemScalePropertyInfo()));
                tipText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
                // Wrapping at 600 px keeps a long scale from making the tooltip wider than that.
                tipText.SetValue(Layoutable.MaxWidthProperty, 600d, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)tipText).EndInit();
                context.PopParent();
                ((ISupportInitialize)locationText).EndInit();

                var dateText = new TextBlock();
                ((ISupportInitialize)dateText).BeginInit();
                grid.Children.Add(dateText);
                context.PushParent(dateText);
                BindToTemplate(dateText, TextBlock.ForegroundProperty, global::Renroza.Views.LocalFileView.SecondaryForegroundProperty);
                dateText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                dateText.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 10, 0), BindingPriority.Template);
                // The converter has to be on the extension before BindCompiled provides it.
                // DateToAgo turns the DateTime into the shown text.
                var dateBinding = InpcBinding(XamlIlHelpers.DeletedItemDeletedAtPropertyInfo());
                dateBinding.Converter = global::Renroza.Views.Converters.DateToAgo;
                BindCompiled(context, dateText, TextBlock.TextProperty, dateBinding);
                dateText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                dateText.SetValue(Grid.ColumnProperty, 3, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)dateText).EndInit();

                var optionsButton = new Button();
                ((ISupportInitialize)optionsButton).BeginInit();
                grid.Children.Add(optionsButton);
                context.PushParent(optionsButton);
                optionsButton.Name = "optionsButton";
                context.AvaloniaNameScope.Register("optionsButton", optionsButton);
                optionsButton.Classes.Add("moreOptions");
                // The path starts at the button itself, not at the data context:
                // Self.Flyout.IsOpen. The flyout is assigned further down. Flyout is read as an
                // Avalonia property, so the binding follows that assignment.
                var dropdownOpenBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Self()
                    .Property(Button.FlyoutProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Property(FlyoutBase.IsOpenProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Build());
                // The class "dropdownOpen" is on the button exactly while its flyout is open.
                StyledElementExtensions.BindClass(optionsButton, "dropdownOpen", Provide(context, dropdownOpenBinding, "class:dropdownOpen"), null);
                optionsButton.SetValue(Grid.ColumnProperty, 4, BindingPriority.Template);

                // The MenuFlyout gets no BeginInit/EndInit pair here, unlike the controls around
                // it, but it is pushed and popped like them.
                var flyout = new MenuFlyout();
                context.PushParent(flyout);
                flyout.SetValue(PopupFlyoutBase.ShowModeProperty, FlyoutShowMode.Transient, BindingPriority.Template);
                flyout.SetValue(PopupFlyoutBase.PlacementProperty, PlacementMode.BottomEdgeAlignedRight, BindingPriority.Template);

                var restoreItem = new MenuItem();
                ((ISupportInitialize)restoreItem).BeginInit();
                flyout.Items.Add(restoreItem);
                context.PushParent(restoreItem);
                // The header is read once, as a plain value, when the row is built. It is not a
                // binding and does not follow a later change of the localized text.
                restoreItem.SetValue(HeaderedSelectingItemsControl.HeaderProperty, (object)global::Renroza.Localization.MyTabs.MoreOptions_Restore, BindingPriority.Template);
                // Command path: DataContext.Host.RestoreItemCommand. The parameter binding has no
                // path, so the command receives the row's data context itself.
                BindCompiled(context, restoreItem, MenuItem.CommandProperty, InpcBinding(XamlIlHelpers.DeletedItemHostPropertyInfo(), XamlIlHelpers.DeletedItemHostRestoreItemCommandPropertyInfo()));
                BindCompiled(context, restoreItem, MenuItem.CommandParameterProperty, new CompiledBindingExtension());
                context.PopParent();
                ((ISupportInitialize)restoreItem).EndInit();

                var deleteItem = new MenuItem();
                ((ISupportInitialize)deleteItem).BeginInit();
                flyout.Items.Add(deleteItem);
                context.PushParent(deleteItem);
                deleteItem.SetValue(HeaderedSelectingItemsControl.HeaderProperty, (object)global::Renroza.Localization.MyTabs.MoreOptions_DeletedDefinitively, BindingPriority.Template);
                // Same shape as the restore item: Host.DeleteItemCommand, with the row's data
                // context as the parameter.
                BindCompiled(context, deleteItem, MenuItem.CommandProperty, InpcBinding(XamlIlHelpers.DeletedItemHostPropertyInfo(), XamlIlHelpers.DeletedItemHostDeleteItemCommandPropertyInfo()));
                BindCompiled(context, deleteItem, MenuItem.CommandParameterProperty, new CompiledBindingExtension());
                deleteItem.Classes.Add("red");
                context.PopParent();
                ((ISupportInitialize)deleteItem).EndInit();
                // The flyout is popped off the parent stack before it is attached to the button.
                context.PopParent();
                optionsButton.SetValue(Button.FlyoutProperty, (FlyoutBase)flyout, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)optionsButton).EndInit();

                context.PopParent();
                ((ISupportInitialize)grid).EndInit();
                context.PopParent();
                ((ISupportInitialize)border).EndInit();
                return border;
            }

            /// <summary>
            /// Chains the given properties from the data context, each read through
            /// INotifyPropertyChanged, so a change at any step updates the target. Example: (Host,
            /// RestoreItemCommand) reads DataContext.Host.RestoreItemCommand.
            /// </summary>
            private static CompiledBindingExtension InpcBinding(params IPropertyInfo[] properties)
            {
                var builder = new CompiledBindingPathBuilder(1);
                foreach (var property in properties)
                {
                    builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                }
                return new CompiledBindingExtension(builder.Build());
            }

            /// <summary>
            /// The target property is set only for this one ProvideValue and cleared afterwards, so
            /// a later extension never sees a stale target.
            /// </summary>
            private static IBinding Provide(XamlIlContext.Context<Styles> context, CompiledBindingExtension binding, object targetProperty)
            {
                context.ProvideTargetProperty = targetProperty;
                var value = binding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                return value;
            }

            private static void BindCompiled(XamlIlContext.Context<Styles> context, AvaloniaObject target, AvaloniaProperty property, CompiledBindingExtension binding)
            {
                AvaloniaObjectExtensions.Bind(target, property, Provide(context, binding, property), null);
            }

            /// <summary>
            /// Binds to the templated parent's property; the row's data context plays no part.
            /// </summary>
            private static void BindToTemplate(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty templateProperty)
            {
                AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(templateProperty).ProvideValue(), null);
            }
        }
    }
}

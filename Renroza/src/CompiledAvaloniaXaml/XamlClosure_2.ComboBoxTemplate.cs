/*
 * Builds, in code, the control template for a combo box: an outer border holding a grid with
 * placeholder text, the selected-item presenter, two chevron glyphs and a drop-down popup, whose
 * scrollable border hosts the items presenter. Build creates each element and registers the named
 * ones in the supplied name scope so the templated control can find its parts. Properties are
 * wired through two helpers: SetTemplateValue stores fixed values at template priority, and
 * TemplateBind attaches TemplateBindings to the templated parent's properties.
 * BuildScrollBarBackground supplies a brush resource taken from the owner's resources. Build
 * returns the outer border as the template root.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
#nullable disable
namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_2
        {
            /// <summary>
            /// The owner is used only for resource lookups, here and in BuildScrollBarBackground,
            /// and the scope receives every named element. Each element is created and attached to
            /// its parent before its properties are set.
            /// </summary>
            public static Control Build(IResourceHost owner, INameScope scope)
            {
                var background = new Border();
                background.Name = "Background";
                scope.Register("Background", background);
                // Values set at template priority are overridden by local values set directly on
                // the element.
                SetTemplateValue(background, Visual.ClipToBoundsProperty, false);
                TemplateBind(background, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                TemplateBind(background, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                TemplateBind(background, Border.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
                TemplateBind(background, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);

                var grid = new Grid();
                background.Child = grid;
                SetTemplateValue(grid, Visual.ClipToBoundsProperty, false);
                // The columns are Auto, Star, Auto and a fixed 12-pixel gap. The placeholder and
                // content share column 1, and both chevrons share column 2. Column 0 holds nothing
                // in this template, and the popup spans columns 0 to 2.
                grid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(0d, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0d, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(12d, GridUnitType.Pixel)),
                };
                TemplateBind(grid, Layoutable.MinWidthProperty, Layoutable.MinWidthProperty);

                var placeholder = new TextBlock();
                grid.Children.Add(placeholder);
                placeholder.Name = "Placeholder";
                scope.Register("Placeholder", placeholder);
                SetTemplateValue(placeholder, Grid.ColumnProperty, 1);
                SetTemplateValue(placeholder, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);
                // The combo box's Padding becomes this text's Margin, so the placeholder lines up
                // with the selected content, which gets the same margin.
                TemplateBind(placeholder, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
                TemplateBind(placeholder, TextBlock.ForegroundProperty, ComboBox.PlaceholderForegroundProperty);
                TemplateBind(placeholder, TextBlock.FontSizeProperty, TemplatedControl.FontSizeProperty);
                TemplateBind(placeholder, Layoutable.HorizontalAlignmentProperty, ComboBox.HorizontalContentAlignmentProperty);
                // ObjectConverters.IsNull makes the placeholder visible only while SelectedItem is
                // null; once an item is selected, it hides.
                TemplateBind(placeholder, Visual.IsVisibleProperty, SelectingItemsControl.SelectedItemProperty, ObjectConverters.IsNull);
                TemplateBind(placeholder, TextBlock.TextProperty, ComboBox.PlaceholderTextProperty);

                var contentPresenter = new ContentControl();
                grid.Children.Add(contentPresenter);
                contentPresenter.Name = "ContentPresenter";
                scope.Register("ContentPresenter", contentPresenter);
                SetTemplateValue(contentPresenter, Grid.ColumnProperty, 1);
                SetTemplateValue(contentPresenter, Visual.ClipToBoundsProperty, false);
                // SelectionBoxItem is shown through the combo box's ItemTemplate, so the closed
                // box renders the selection the same way as the list does.
                TemplateBind(contentPresenter, ContentControl.ContentProperty, ComboBox.SelectionBoxItemProperty);
                TemplateBind(contentPresenter, ContentControl.ContentTemplateProperty, ItemsControl.ItemTemplateProperty);
                TemplateBind(contentPresenter, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
                TemplateBind(contentPresenter, TemplatedControl.FontSizeProperty, TemplatedControl.FontSizeProperty);
                TemplateBind(contentPresenter, TemplatedControl.ForegroundProperty, TemplatedControl.ForegroundProperty);
                TemplateBind(contentPresenter, ContentControl.HorizontalContentAlignmentProperty, ComboBox.HorizontalContentAlignmentProperty);
                TemplateBind(contentPresenter, ContentControl.VerticalContentAlignmentProperty, ComboBox.VerticalContentAlignmentProperty);

                var chevronDown = new TextBlock();
                grid.Children.Add(chevronDown);
                chevronDown.Classes.Add("icon");
                chevronDown.Classes.Add("lighticon");
                SetTemplateValue(chevronDown, Grid.ColumnProperty, 2);
                SetTemplateValue(chevronDown, TextBlock.FontSizeProperty, 15d);
                // BoolConverters.Not makes this glyph visible only while the drop-down is closed.
                // The matching up glyph below uses the plain value, so exactly one of the two
                // shows in column 2.
                TemplateBind(chevronDown, Visual.IsVisibleProperty, ComboBox.IsDropDownOpenProperty, BoolConverters.Not);
                SetTemplateValue(chevronDown, TextBlock.TextProperty, "chevron-down");
                SetTemplateValue(chevronDown, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);

                var chevronUp = new TextBlock();
                grid.Children.Add(chevronUp);
                chevronUp.Classes.Add("icon");
                chevronUp.Classes.Add("lighticon");
                TemplateBind(chevronUp, Visual.IsVisibleProperty, ComboBox.IsDropDownOpenProperty);
                SetTemplateValue(chevronUp, TextBlock.TextProperty, "chevron-up");
                SetTemplateValue(chevronUp, TextBlock.FontSizeProperty, 15d);
                SetTemplateValue(chevronUp, Grid.ColumnProperty, 2);
                SetTemplateValue(chevronUp, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);

                var popup = new Popup();
                grid.Children.Add(popup);
                popup.Name = "PART_Popup";
                scope.Register("PART_Popup", popup);
                SetTemplateValue(popup, Grid.ColumnSpanProperty, 3);
                SetTemplateValue(popup, Popup.WindowManagerAddShadowHintProperty, false);
                // The binding is two-way so that a light dismiss closing the popup writes false
                // back to IsDropDownOpen, which also swaps the chevrons.
                TemplateBind(popup, Popup.IsOpenProperty, ComboBox.IsDropDownOpenProperty, null, BindingMode.TwoWay);
                // Bounds is read through a normal binding on the templated parent, so the popup is
                // at least as wide as the combo box. For example, a combo box 200 pixels wide
                // gives the popup a MinWidth of 200.
                popup.Bind(Layoutable.MinWidthProperty, new Binding("Bounds.Width")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
                });
                TemplateBind(popup, Layoutable.MaxWidthProperty, Layoutable.MaxWidthProperty);
                // The list height is capped by MaxDropDownHeight; beyond that, the ScrollViewer
                // inside scrolls.
                TemplateBind(popup, Layoutable.MaxHeightProperty, ComboBox.MaxDropDownHeightProperty);
                // Anchoring to the outer border places the popup relative to the whole visible
                // box.
                SetTemplateValue(popup, Popup.PlacementTargetProperty, background);
                SetTemplateValue(popup, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                SetTemplateValue(popup, Layoutable.MinHeightProperty, 24d);
                SetTemplateValue(popup, Popup.IsLightDismissEnabledProperty, true);

                var popupBorder = new Border();
                popup.Child = popupBorder;
                popupBorder.Name = "PopupBorder";
                scope.Register("PopupBorder", popupBorder);
                // The 6-pixel top and bottom margin leaves a gap between the box and the list.
                SetTemplateValue(popupBorder, Layoutable.MarginProperty, new Thickness(0d, 6d, 0d, 6d));
                SetTemplateValue(popupBorder, Border.CornerRadiusProperty, new CornerRadius(10d, 10d, 10d, 10d));
                SetTemplateValue<IBrush>(popupBorder, Border.BackgroundProperty, new ImmutableSolidColorBrush(Colors.White));
                // The "as" cast yields null if the resource is missing or is not a brush, so the
                // border then has no brush.
                SetTemplateValue(popupBorder, Border.BorderBrushProperty, owner.FindResource("ControlBorderBrush") as IBrush);
                SetTemplateValue(popupBorder, Border.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d));
                SetTemplateValue(popupBorder, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                // These resources sit on the popup border so that scroll bars inside it resolve
                // them first.
                popupBorder.Resources.Add("ScrollBarBackground", BuildScrollBarBackground(owner));
                popupBorder.Resources.Add("ScrollBarThickness", 8d);
                popupBorder.Resources.Add("VerticalScrollBarPadding", new Thickness(2d, 0d, 2d, 0d));
                popupBorder.Resources.Add("HorizontalScrollBarPadding", new Thickness(0d, 2d, 0d, 2d));

                var scrollViewer = new ScrollViewer();
                popupBorder.Child = scrollViewer;
                // The ScrollViewer visibility properties set on the combo box flow down to this
                // viewer.
                TemplateBind(scrollViewer, ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollViewer.HorizontalScrollBarVisibilityProperty);
                TemplateBind(scrollViewer, ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollViewer.VerticalScrollBarVisibilityProperty);

                var itemsPresenter = new ItemsPresenter();
                scrollViewer.Content = itemsPresenter;
                itemsPresenter.Name = "PART_ItemsPresenter";
                scope.Register("PART_ItemsPresenter", itemsPresenter);
                SetTemplateValue(itemsPresenter, Layoutable.MarginProperty, new Thickness(6d, 6d, 6d, 6d));
                // The items panel follows the combo box's ItemsPanel, so changing the panel there
                // changes the list layout.
                TemplateBind(itemsPresenter, ItemsPresenter.ItemsPanelProperty, ItemsControl.ItemsPanelProperty);

                return background;
            }

            /// <summary>
            /// A new brush is made for each call, so each template instance owns its own brush. If
            /// Raven300Color is missing or is not a Color, the brush keeps its default color.
            /// </summary>
            public static IBrush BuildScrollBarBackground(IResourceHost owner)
            {
                var brush = new SolidColorBrush();
                if (owner.FindResource("Raven300Color") is Color color)
                {
                    brush.Color = color;
                }
                return brush;
            }

            /// <summary>
            /// Because the property is generic, the compiler checks that the value's type matches
            /// the property's type.
            /// </summary>
            private static void SetTemplateValue<T>(AvaloniaObject target, StyledProperty<T> property, T value)
            {
                target.SetValue(property, value, BindingPriority.Template);
            }

            private static void TemplateBind(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source, IValueConverter converter = null, BindingMode mode = BindingMode.Default)
            {
                // The cast to IBinding picks the Bind overload that takes a binding. A null
                // converter means values pass through unchanged, and the Default mode uses the
                // target property's own default binding mode.
                target.Bind(property, (IBinding)new TemplateBinding(source) { Converter = converter, Mode = mode });
            }
        }
    }
}

/*
 * Builds the visual tree for a menu item's control template. A root Panel holds a bordered
 * five-column Grid for the item row: toggle icon, icon, header, shortcut text and chevron. Beside
 * it sits a Popup that shows the item's child items. Template bindings forward the templated
 * MenuItem's properties into these parts, and each part is registered under its PART_ name in the
 * context's name scope. Every element is opened with BeginInit and pushed as the context parent,
 * then popped and given EndInit in reverse order, and SetResource resolves resource keys against
 * that parent stack.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Path = Avalonia.Controls.Shapes.Path;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_5
        {
            /// <summary>
            /// Returns the root Panel. Each element is attached to its parent before it is pushed
            /// on the context, so resource lookups made while it is on top of the stack run from
            /// its position in the tree. Every PushParent has a matching PopParent. If they were
            /// unbalanced, later SetResource calls would resolve from the wrong element.
            /// </summary>
            public static object Build_1(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var root = new Panel();
                context.IntermediateRoot = root;
                root.BeginInit();
                context.PushParent(root);

                var layoutRoot = new Border();
                layoutRoot.BeginInit();
                root.Children.Add(layoutRoot);
                context.PushParent(layoutRoot);
                layoutRoot.Name = "PART_LayoutRoot";
                // The registered key matches the Name set on the line above, so a lookup of
                // PART_LayoutRoot in the template's name scope finds this Border.
                context.AvaloniaNameScope.Register("PART_LayoutRoot", layoutRoot);
                // These five template bindings forward the MenuItem's own padding, background,
                // border brush, border thickness and corner radius to this Border. Setting them on
                // the item therefore restyles the row's frame.
                layoutRoot.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());
                layoutRoot.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                layoutRoot.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                layoutRoot.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                layoutRoot.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());

                var grid = new Grid();
                grid.BeginInit();
                layoutRoot.Child = grid;
                context.PushParent(grid);
                // The five columns get indexes 0 to 4, which the children below use. The Auto
                // columns carry shared size groups, so they line up across items whose container
                // is a shared size scope, as the ItemsPresenter further down is. The star column
                // passes null and gets no group.
                AddColumn(grid, GridLength.Auto, "ToggleIcon");
                AddColumn(grid, GridLength.Auto, "MenuItemIcon");
                AddColumn(grid, new GridLength(1d, GridUnitType.Star), null);
                AddColumn(grid, GridLength.Auto, "MenuItemIGT");
                AddColumn(grid, GridLength.Auto, "MenuItemArrow");

                var toggleIconPresenter = new ContentControl();
                toggleIconPresenter.BeginInit();
                grid.Children.Add(toggleIconPresenter);
                context.PushParent(toggleIconPresenter);
                toggleIconPresenter.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
                toggleIconPresenter.Name = "PART_ToggleIconPresenter";
                context.AvaloniaNameScope.Register("PART_ToggleIconPresenter", toggleIconPresenter);
                // The part starts hidden. The value is set at Template priority, so a value with
                // higher priority, such as a local value, can make it visible.
                toggleIconPresenter.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                SetResource(context, toggleIconPresenter, StyledElement.ThemeProperty, "FluentMenuItemIconTheme");
                SetResource(context, toggleIconPresenter, Layoutable.MarginProperty, "MenuIconPresenterMargin");
                context.PopParent();
                toggleIconPresenter.EndInit();

                var iconPresenter = new ContentControl();
                iconPresenter.BeginInit();
                grid.Children.Add(iconPresenter);
                context.PushParent(iconPresenter);
                iconPresenter.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                iconPresenter.Name = "PART_IconPresenter";
                context.AvaloniaNameScope.Register("PART_IconPresenter", iconPresenter);
                iconPresenter.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                SetResource(context, iconPresenter, StyledElement.ThemeProperty, "FluentMenuItemIconTheme");
                iconPresenter.SetValue(Visual.ClipToBoundsProperty, false, BindingPriority.Template);
                // The content comes from MenuItem.Icon, but the presenter is still hidden by the
                // IsVisible setting above.
                iconPresenter.Bind(ContentControl.ContentProperty, new TemplateBinding(MenuItem.IconProperty).ProvideValue());
                SetResource(context, iconPresenter, Layoutable.MarginProperty, "MenuIconPresenterMargin");
                context.PopParent();
                iconPresenter.EndInit();

                // This presenter is never pushed as the context parent, because none of its
                // properties are resolved from resources.
                var headerPresenter = new ContentPresenter();
                headerPresenter.BeginInit();
                grid.Children.Add(headerPresenter);
                headerPresenter.Name = "PART_HeaderPresenter";
                context.AvaloniaNameScope.Register("PART_HeaderPresenter", headerPresenter);
                headerPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(HeaderedSelectingItemsControl.HeaderProperty).ProvideValue());
                headerPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(HeaderedSelectingItemsControl.HeaderTemplateProperty).ProvideValue());
                headerPresenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                headerPresenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                // This lets access-key markers in the header text be recognised by the presenter.
                headerPresenter.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true, BindingPriority.Template);
                // Column 2 is the star column, so the header takes whatever width the four Auto
                // columns leave.
                headerPresenter.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                headerPresenter.EndInit();

                var inputGesture = new Renroza.Views.KeyboardShortcut();
                inputGesture.BeginInit();
                grid.Children.Add(inputGesture);
                context.PushParent(inputGesture);
                // The shortcut text is taken from the item's Tag, passed through the
                // ObjectToString converter, and bound to the control's Input property.
                inputGesture.Bind(Renroza.Views.KeyboardShortcut.InputProperty, new TemplateBinding(Control.TagProperty) { Converter = Renroza.Views.Converters.ObjectToString }.ProvideValue());
                inputGesture.SetValue(Grid.ColumnProperty, 3, BindingPriority.Template);
                // The shortcut spans columns 3 and 4, so it shares space with the chevron column.
                // The margin below adds a 40-unit gap on the left, and its -4 top and bottom
                // values reduce the height the control adds to the row by 8.
                inputGesture.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
                SetResource(context, inputGesture, TemplatedControl.ForegroundProperty, "ControlForegroundLighter");
                SetResource(context, inputGesture, TemplatedControl.FontSizeProperty, "M");
                inputGesture.SetValue(Layoutable.MarginProperty, new Thickness(40d, -4d, 0d, -4d), BindingPriority.Template);
                inputGesture.Name = "PART_InputGesture";
                context.AvaloniaNameScope.Register("PART_InputGesture", inputGesture);
                inputGesture.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                context.PopParent();
                inputGesture.EndInit();

                var chevronPath = new Path();
                chevronPath.BeginInit();
                grid.Children.Add(chevronPath);
                context.PushParent(chevronPath);
                chevronPath.Name = "PART_ChevronPath";
                context.AvaloniaNameScope.Register("PART_ChevronPath", chevronPath);
                chevronPath.SetValue(Shape.StretchProperty, Stretch.Uniform, BindingPriority.Template);
                // The path is drawn in a fixed 8 by 14 box. Uniform stretch scales the resource
                // path data to fit that box while keeping its aspect ratio.
                chevronPath.SetValue(Layoutable.WidthProperty, 8d, BindingPriority.Template);
                chevronPath.SetValue(Layoutable.HeightProperty, 14d, BindingPriority.Template);
                SetResource(context, chevronPath, Path.DataProperty, "MenuItemChevronPathData");
                SetResource(context, chevronPath, Shape.FillProperty, "ControlForeground");
                SetResource(context, chevronPath, Layoutable.MarginProperty, "MenuFlyoutItemChevronMargin");
                chevronPath.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                chevronPath.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
                // Column 4 is the last Auto column. Right alignment keeps the chevron at the row's
                // far edge.
                chevronPath.SetValue(Grid.ColumnProperty, 4, BindingPriority.Template);
                context.PopParent();
                chevronPath.EndInit();

                // Pops the grid and then the layout Border, so the context parent is the root
                // Panel again before the popup is built.
                context.PopParent();
                grid.EndInit();
                context.PopParent();
                layoutRoot.EndInit();

                var popup = new Popup();
                popup.BeginInit();
                // The popup is the root Panel's second child, a sibling of the row Border, so it
                // does not take part in the grid layout.
                root.Children.Add(popup);
                context.PushParent(popup);
                popup.Name = "PART_Popup";
                context.AvaloniaNameScope.Register("PART_Popup", popup);
                popup.SetValue(Popup.WindowManagerAddShadowHintProperty, false, BindingPriority.Template);
                // The popup opens beside the item's right edge, with its top aligned to the item's
                // top.
                popup.SetValue(Popup.PlacementProperty, PlacementMode.RightEdgeAlignedTop, BindingPriority.Template);
                popup.SetValue(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d), BindingPriority.Template);
                popup.SetValue(Popup.HorizontalOffsetProperty, 0d, BindingPriority.Template);
                // Light dismiss is off, so clicking outside does not close the popup by itself.
                // Opening and closing follow the binding below.
                popup.SetValue(Popup.IsLightDismissEnabledProperty, false, BindingPriority.Template);
                // The binding is TwoWay. Setting IsSubMenuOpen opens or closes the popup, and when
                // the popup's IsOpen changes, the new value is written back to the MenuItem.
                popup.Bind(Popup.IsOpenProperty, new TemplateBinding(MenuItem.IsSubMenuOpenProperty) { Mode = BindingMode.TwoWay }.ProvideValue());

                var popupBorder = new Border();
                popupBorder.BeginInit();
                popup.Child = popupBorder;
                context.PushParent(popupBorder);
                // The background is a fixed brush built from uint.MaxValue rather than a resource
                // key. Resource changes therefore do not affect it, unlike the border brush.
                popupBorder.SetValue(Border.BackgroundProperty, (IBrush)new ImmutableSolidColorBrush(uint.MaxValue), BindingPriority.Template);
                SetResource(context, popupBorder, Border.BorderBrushProperty, "ControlBorderBrush");
                popupBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d), BindingPriority.Template);
                popupBorder.SetValue(Decorator.PaddingProperty, new Thickness(0d, 0d, 0d, 0d), BindingPriority.Template);
                SetResource(context, popupBorder, Layoutable.MaxWidthProperty, "FlyoutThemeMaxWidth");
                SetResource(context, popupBorder, Layoutable.MinHeightProperty, "MenuFlyoutThemeMinHeight");
                popupBorder.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                SetResource(context, popupBorder, Border.CornerRadiusProperty, "ControlCornerRadius");

                var scrollViewer = new ScrollViewer();
                scrollViewer.BeginInit();
                popupBorder.Child = scrollViewer;
                context.PushParent(scrollViewer);
                // The scroll viewer's theme comes from a resource, so the child item list can
                // scroll when the popup is height-limited.
                SetResource(context, scrollViewer, StyledElement.ThemeProperty, "FluentMenuScrollViewer");

                var itemsPresenter = new ItemsPresenter();
                itemsPresenter.BeginInit();
                scrollViewer.Content = itemsPresenter;
                context.PushParent(itemsPresenter);
                itemsPresenter.Name = "PART_ItemsPresenter";
                context.AvaloniaNameScope.Register("PART_ItemsPresenter", itemsPresenter);
                // The panel used to lay out the child items comes from the MenuItem's ItemsPanel.
                itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty).ProvideValue());
                SetResource(context, itemsPresenter, Layoutable.MarginProperty, "MenuFlyoutScrollerMargin");
                // Child items placed under this presenter share the column widths of their
                // SharedSizeGroup columns, so the icon, shortcut and chevron columns align down
                // the popup.
                itemsPresenter.SetValue(Grid.IsSharedSizeScopeProperty, true, BindingPriority.Template);
                context.PopParent();
                itemsPresenter.EndInit();

                // Pops in reverse order: items presenter, scroll viewer, popup Border, then the
                // Popup.
                context.PopParent();
                scrollViewer.EndInit();
                context.PopParent();
                popupBorder.EndInit();
                context.PopParent();
                popup.EndInit();

                // This last pop pairs with the root push, which leaves the context's parent stack
                // balanced before the Panel is returned.
                context.PopParent();
                root.EndInit();
                return root;
            }

            /// <summary>
            /// Adds one column with its width set at Template priority. A null group leaves
            /// SharedSizeGroup unset. For example, the call with a star width of 1 and null yields
            /// a proportional column that is not shared.
            /// </summary>
            private static void AddColumn(Grid grid, GridLength width, string sharedSizeGroup)
            {
                var column = new ColumnDefinition();
                column.SetValue(ColumnDefinition.WidthProperty, width, BindingPriority.Template);
                if (sharedSizeGroup != null)
                    column.SetValue(DefinitionBase.SharedSizeGroupProperty, sharedSizeGroup, BindingPriority.Template);
                grid.ColumnDefinitions.Add(column);
            }

            /// <summary>
            /// Resolves a static resource for one property of target. ProvideTargetProperty tells
            /// the extension which property it is filling. It is reset to null afterwards so the
            /// next lookup does not see a stale target. The key is resolved through the context,
            /// and callers push the target first so the lookup starts from it.
            /// </summary>
            private static void SetResource(XamlIlContext.Context<Styles> context, AvaloniaObject target, AvaloniaProperty property, string key)
            {
                context.ProvideTargetProperty = property;
                var value = new StaticResourceExtension(key).ProvideValue(context);
                context.ProvideTargetProperty = null;
                // A resolved value that is itself a binding is bound rather than stored. Any other
                // value is set at the same Template priority the rest of the template uses.
                if (value is IBinding binding)
                    target.Bind(property, binding);
                else
                    target.SetValue(property, value, BindingPriority.Template);
            }
        }
    }
}

/*
 * Builds a new visual tree for a tree-view item on each call, and registers its named parts in the
 * template's name scope so the templated item can find them by name. The build is bracketed: the
 * root becomes the context's intermediate root, its initialisation begins and it is pushed as
 * parent before any child is made, and these steps are undone in reverse order at the end. Every
 * value the parts show comes from the templated item through template bindings, so the template
 * holds no state of its own.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace CompiledAvaloniaXaml
{
    public partial class AvaloniaResources
    {
        private partial class XamlClosure_70
        {
            /// <summary>
            /// The template of an item of a "bundle" tree: the header row (the SelectionBorder the
            /// bundle styles colour, the expand chevron hidden on ":empty" items, the header) above
            /// the children, shown while the item is expanded. The rows indent themselves
            /// (Converters.BundleTreeViewIndent), so the template adds no indent.
            /// </summary>
            public static object Build_1(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var root = new StackPanel();
                context.IntermediateRoot = root;
                root.BeginInit();
                context.PushParent(root);

                var selectionBorder = new Border();
                root.Children.Add(selectionBorder);
                selectionBorder.Name = "SelectionBorder";
                // Setting Name alone is not enough: registering in the template's name scope is
                // what lets a lookup by name from the templated item find this border.
                context.AvaloniaNameScope.Register("SelectionBorder", selectionBorder);
                // The border is the one focusable part and the template's focus target, while the
                // chevron and header presenter are made unfocusable, so keyboard focus lands on
                // one element per row.
                selectionBorder.Focusable = true;
                selectionBorder.SetValue(TemplatedControl.IsTemplateFocusTargetProperty, true);
                // These bindings copy the item's background, border and corner radius, so styles
                // that set them on the item colour this border. MinHeight is copied too, so the
                // row keeps the item's minimum height.
                selectionBorder.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                selectionBorder.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                selectionBorder.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                selectionBorder.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                selectionBorder.Bind(Layoutable.MinHeightProperty, new TemplateBinding(Layoutable.MinHeightProperty).ProvideValue());

                // With "Auto,*", the chevron in column 0 takes only its own width, and the header
                // presenter in column 1 gets the rest of the row.
                var header = new Grid { Name = "PART_Header", ColumnDefinitions = new ColumnDefinitions("Auto,*") };
                selectionBorder.Child = header;
                context.AvaloniaNameScope.Register("PART_Header", header);

                var chevron = new ToggleButton();
                header.Children.Add(chevron);
                chevron.Name = "PART_ExpandCollapseChevron";
                context.AvaloniaNameScope.Register("PART_ExpandCollapseChevron", chevron);
                chevron.Focusable = false;
                chevron.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // The target property is set only for this lookup and cleared right after, so
                // later lookups do not see a stale target.
                context.ProvideTargetProperty = StyledElement.ThemeProperty;
                var chevronTheme = new StaticResourceExtension("FluentTreeViewExpandCollapseChevron").ProvideValue(context);
                context.ProvideTargetProperty = null;
                // If the resource is not a ControlTheme, the chevron keeps its default theme.
                if (chevronTheme is Avalonia.Styling.ControlTheme theme)
                    chevron.Theme = theme;
                // TwoWay binding: clicking the chevron sets the item's IsExpanded, and expanding
                // the item by any other means checks the chevron.
                chevron.Bind(ToggleButton.IsCheckedProperty, new TemplateBinding(TreeViewItem.IsExpandedProperty) { Mode = BindingMode.TwoWay }.ProvideValue());

                var headerPresenter = new ContentPresenter();
                header.Children.Add(headerPresenter);
                headerPresenter.Name = "PART_HeaderPresenter";
                context.AvaloniaNameScope.Register("PART_HeaderPresenter", headerPresenter);
                headerPresenter.Focusable = false;
                headerPresenter.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                headerPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(HeaderedItemsControl.HeaderProperty).ProvideValue());
                headerPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(HeaderedItemsControl.HeaderTemplateProperty).ProvideValue());
                headerPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty).ProvideValue());
                headerPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty).ProvideValue());
                headerPresenter.Bind(ContentPresenter.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

                var items = new ItemsPresenter();
                root.Children.Add(items);
                items.Name = "PART_ItemsPresenter";
                context.AvaloniaNameScope.Register("PART_ItemsPresenter", items);
                // Collapsing hides the children's presenter through IsVisible rather than removing
                // it from the tree.
                items.Bind(Visual.IsVisibleProperty, new TemplateBinding(TreeViewItem.IsExpandedProperty).ProvideValue());
                items.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty).ProvideValue());

                // Undoes the opening steps in reverse order: pop the parent first, then end
                // initialisation.
                context.PopParent();
                root.EndInit();
                return root;
            }
        }
    }
}

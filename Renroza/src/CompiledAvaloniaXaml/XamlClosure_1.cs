/*
 * Builds the visual tree of one side-menu check box each time its template is applied: a Border
 * root holding a three-column grid of icon, caption presenter and count. Template bindings pass
 * the check box's own properties down, and the named parts are registered so they can be found by
 * name.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_1
        {
            /// <summary>
            /// The template of the side-menu check box (Build_3): the rounded background border,
            /// the check icon whose glyph and font the theme's state styles set, the caption and
            /// the entry's count.
            /// </summary>
            public static object Build_4(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var background = new Border();
                context.IntermediateRoot = background;
                // Defers the border's initialization until EndInit below, after all children and
                // bindings are set.
                background.BeginInit();
                // Pushed so the compiled binding's ProvideValue sees the border as the current
                // parent; popped before EndInit.
                context.PushParent(background);
                background.Name = "PART_BackgroundBorder";
                context.AvaloniaNameScope.Register("PART_BackgroundBorder", background);
                // Background, corner radius, border brush and thickness, and padding set on the
                // check box flow to this border, so the padding falls inside the rounded
                // background.
                background.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                background.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                background.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                background.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                background.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

                // Columns 0 (the icon, with no Grid.Column set) and 2 (the count) size to their
                // content, and the caption takes what is left. For example, if the icon plus its
                // margin takes 28 and the count plus its margin takes 26 in a 200-wide grid, the
                // caption gets 146.
                var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto") };
                background.Child = grid;

                var icon = new TextBlock();
                grid.Children.Add(icon);
                icon.Name = "PART_Icon";
                context.AvaloniaNameScope.Register("PART_Icon", icon);
                icon.Classes.Add("icon");
                // At Template priority, local values and triggered styles such as state selectors
                // outrank these values, so the theme's state styles can change the icon.
                icon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                icon.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 12, 0), BindingPriority.Template);

                var content = new ContentPresenter();
                grid.Children.Add(content);
                content.Name = "PART_ContentPresenter";
                context.AvaloniaNameScope.Register("PART_ContentPresenter", content);
                content.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                content.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                content.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                content.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty).ProvideValue());
                content.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty).ProvideValue());

                var count = new TextBlock();
                grid.Children.Add(count);
                count.Name = "countTb";
                context.AvaloniaNameScope.Register("countTb", count);
                count.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                count.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                count.SetValue(Layoutable.MarginProperty, new Thickness(12, 0, 0, 0), BindingPriority.Template);
                // Reads Count from a DataContext that must be a SideMenuItem, through an accessor
                // that listens for PropertyChanged, so the text follows changes. The int is shown
                // as text, so 7 displays as "7".
                var countBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                    .Property(new ClrPropertyInfo(nameof(Renroza.ViewModels.SideMenuItem.Count), o => ((Renroza.ViewModels.SideMenuItem)o!).Count, null, typeof(int)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build());
                // The target property is set only for this ProvideValue and cleared afterwards.
                context.ProvideTargetProperty = TextBlock.TextProperty;
                count.Bind(TextBlock.TextProperty, countBinding.ProvideValue(context));
                context.ProvideTargetProperty = null;

                context.PopParent();
                // Ends initialization once the tree is whole; the border is returned as the
                // template's root.
                background.EndInit();
                return background;
            }
        }
    }
}

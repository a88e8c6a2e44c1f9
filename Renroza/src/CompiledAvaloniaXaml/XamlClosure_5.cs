using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_5
        {
            /// <summary>
            /// The template of a ":separator" menu item: the 1-pixel line the separator rule sizes
            /// the item to, in the border colour of the menus.
            /// </summary>
            public static object Build_2(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var line = new Border();
                context.IntermediateRoot = line;
                line.BeginInit();
                context.PushParent(line);
                line.SetValue(Layoutable.HeightProperty, 1d, BindingPriority.Template);
                line.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                line.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                SetResource(context, line, Border.BackgroundProperty, "ControlBorderBrush");
                context.PopParent();
                line.EndInit();
                return line;
            }

            /// <summary>
            /// The header of a flagged row of a view-model menu (a section title such as "Transpose
            /// to"): the item's text, smaller and lighter than the entries below it.
            /// </summary>
            public static object Build_3(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var title = new TextBlock();
                context.IntermediateRoot = title;
                title.BeginInit();
                context.PushParent(title);
                title.Bind(TextBlock.TextProperty, new Binding(nameof(Renroza.ViewModels.MenuItemViewModel.Text)));
                title.SetValue(TextBlock.FontWeightProperty, FontWeight.SemiBold, BindingPriority.Template);
                SetResource(context, title, TextBlock.FontSizeProperty, "S");
                SetResource(context, title, TextBlock.ForegroundProperty, "ControlForegroundLighter");
                context.PopParent();
                title.EndInit();
                return title;
            }
        }

        /// <summary>The deferred resource of Styles/SideMenuStyles.axaml (AppStyles.PopulateSideMenuStyles).</summary>
        private partial class XamlClosure_8
        {
            // ScrollBarBackground inside a side menu: the thumb colour of its thin scroll bars.
            public static object Build_1(IServiceProvider serviceProvider)
            {
                var brush = new SolidColorBrush();
                brush.SetValue(SolidColorBrush.ColorProperty, new StaticResourceExtension("Raven300Color").ProvideValue(serviceProvider));
                return brush;
            }
        }
    }
}

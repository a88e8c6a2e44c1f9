/*
 * Builds control templates for two difficulty controls on a shared chrome. Each starts from a
 * border that takes the control's background, border, corner radius and padding, then places text
 * inside it that uses the control's foreground. One template turns a Difficulty into its display
 * name through a shared converter. The other shows text values the control already holds and hides
 * its sub text when that text is empty.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Renroza.Core;
using Renroza.Views;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>The templates of Views/TabLibrary/Filters/DifficultyTag.axaml (AppStyles.PopulateDifficultyTag).</summary>
        private partial class XamlClosure_99
        {
            /// <summary>
            /// Created once and shared by every tag these templates build.
            /// </summary>
            private static readonly IValueConverter DifficultyName = new FuncValueConverter<Difficulty, string>(d => TabLibraryHelpers.GetDisplayName(d, false));

            // DifficultyTag: the pill with the difficulty's name, in the colours the difficulty
            // styles set.
            public static object Build_1(IServiceProvider serviceProvider)
            {
                // The chrome is built first, so its named border is registered before any text is
                // added to it.
                var border = Chrome(serviceProvider);
                var text = new TextBlock();
                border.Child = text;
                text.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // The converter runs each time Difficulty changes, so the shown name follows the
                // property.
                text.Bind(TextBlock.TextProperty, new TemplateBinding(DifficultyTag.DifficultyProperty) { Converter = DifficultyName }.ProvideValue());
                // Foreground and font size are copied from the control, so difficulty styles that
                // set them on the tag reach the text.
                text.Bind(TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                text.Bind(TextBlock.FontSizeProperty, new TemplateBinding(TemplatedControl.FontSizeProperty).ProvideValue());
                return border;
            }

            // DifficultyFilter: the difficulty's name over its sub text.
            public static object Build_2(IServiceProvider serviceProvider)
            {
                var border = Chrome(serviceProvider);
                var panel = new StackPanel { Spacing = 2 };
                border.Child = panel;
                var text = new TextBlock { FontWeight = FontWeight.SemiBold };
                text.Bind(TextBlock.TextProperty, new TemplateBinding(DifficultyFilter.TextProperty).ProvideValue());
                text.Bind(TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                panel.Children.Add(text);
                // The sub text uses the same foreground as the title, dimmed only by its opacity.
                var subText = new TextBlock { TextWrapping = TextWrapping.Wrap, Opacity = 0.8 };
                subText.Bind(TextBlock.TextProperty, new TemplateBinding(DifficultyFilter.SubTextProperty).ProvideValue());
                subText.Bind(TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                // A null or empty sub text makes the block invisible, so no blank line is left
                // under the title.
                subText.Bind(Visual.IsVisibleProperty, new TemplateBinding(DifficultyFilter.SubTextProperty) { Converter = StringConverters.IsNotNullOrEmpty }.ProvideValue());
                panel.Children.Add(subText);
                return border;
            }

            /// <summary>
            /// Shared chrome for both templates. If the provider supplies no name scope, the border
            /// is still built but is not registered.
            /// </summary>
            private static Border Chrome(IServiceProvider serviceProvider)
            {
                var border = new Border { Name = "PART_BackgroundBorder" };
                (serviceProvider.GetService(typeof(INameScope)) as INameScope)?.Register(border.Name, border);
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                // The control's Padding becomes the border's padding, which insets the text placed
                // inside it.
                border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());
                return border;
            }
        }
    }
}

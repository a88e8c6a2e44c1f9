/*
 * Builds the control template of NotificationBanner in code: a Border named PART_BackgroundBorder
 * holding a three-column grid with the icon or spinner, the title over the message, and the action
 * button named PART_CommandButton. Most visual properties are template bindings to the banner, so
 * its Background, Foreground, Icon, Title, Message, CommandText and Command flow straight into the
 * parts. The builder keeps the XAML runtime's order: create the root, make it the intermediate
 * root and current parent, fill it, then pop the parent and end its init.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Renroza.Views;

namespace CompiledAvaloniaXaml
{
    public partial class CompiledXaml
    {
        /// <summary>
        /// Holds the builder as a static method with no state of its own; each call makes a new
        /// context and a new tree.
        /// </summary>
        private class NotificationBannerClosure
        {
            /// <summary>
            /// The banner: its icon (a spinner while IsSpinning), the title over the message, and
            /// the action button when the banner has a caption for it. The colour styles of the
            /// banner reach the button through "/template/ Button".
            /// </summary>
            public static object BuildTemplate(IServiceProvider serviceProvider)
            {
                // The context wraps the provider the template is applied with and carries the name
                // scope the parts are registered in.
                var context = CreateContext(serviceProvider);
                var border = new Border();
                // The border is the root and the current parent before any child is made, so the
                // StaticResource lookup in SetResource can search it.
                context.IntermediateRoot = border;
                border.BeginInit();
                context.PushParent(border);
                border.Name = "PART_BackgroundBorder";
                // Registering the name puts the part in the template's name scope, where it can be
                // found by that name.
                context.AvaloniaNameScope.Register("PART_BackgroundBorder", border);
                // ProvideValue turns each TemplateBinding into a binding to the banner this
                // template is applied to.
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

                // Column 0 (the default, as neither the icon nor the spinner sets Grid.Column)
                // holds the icon or spinner, column 1 takes the remaining width for the texts, and
                // column 2 holds the button.
                var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto") };
                border.Child = grid;

                var icon = new TextBlock();
                grid.Children.Add(icon);
                icon.Classes.Add("icon");
                icon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                icon.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 16, 0), BindingPriority.Template);
                icon.Bind(TextBlock.TextProperty, new TemplateBinding(NotificationBanner.IconProperty).ProvideValue());
                icon.Bind(TextBlock.FontSizeProperty, new TemplateBinding(NotificationBanner.IconFontSizeProperty).ProvideValue());
                icon.Bind(TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                // The icon and the spinner share column 0 and the same margin with opposite
                // visibility: when IsSpinning is true the spinner shows and Not hides the icon,
                // and when it is false only the icon shows.
                icon.Bind(Visual.IsVisibleProperty, new TemplateBinding(NotificationBanner.IsSpinningProperty) { Converter = BoolConverters.Not }.ProvideValue());

                var spinner = new SpinnerWidget();
                grid.Children.Add(spinner);
                spinner.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                spinner.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 16, 0), BindingPriority.Template);
                spinner.Bind(TemplatedControl.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                spinner.Bind(SpinnerWidget.IsSpinningProperty, new TemplateBinding(NotificationBanner.IsSpinningProperty).ProvideValue());
                spinner.Bind(Visual.IsVisibleProperty, new TemplateBinding(NotificationBanner.IsSpinningProperty).ProvideValue());

                var texts = new StackPanel { Spacing = 4 };
                grid.Children.Add(texts);
                texts.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                texts.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                var title = new TextBlock { FontWeight = FontWeight.Bold, TextWrapping = TextWrapping.Wrap };
                texts.Children.Add(title);
                title.Bind(TextBlock.TextProperty, new TemplateBinding(NotificationBanner.TitleProperty).ProvideValue());
                title.Bind(TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                var message = new TextBlock { TextWrapping = TextWrapping.Wrap };
                texts.Children.Add(message);
                message.Bind(TextBlock.TextProperty, new TemplateBinding(NotificationBanner.MessageProperty).ProvideValue());
                // An empty or null message is hidden rather than left as a blank line under the
                // title.
                message.Bind(Visual.IsVisibleProperty, new TemplateBinding(NotificationBanner.MessageProperty) { Converter = StringConverters.IsNotNullOrEmpty }.ProvideValue());
                // Unlike the title, which follows the banner's Foreground, the message takes its
                // colour from the ControlForeground resource.
                SetResource(context, message, TextBlock.ForegroundProperty, "ControlForeground");

                var button = new Button();
                grid.Children.Add(button);
                button.Name = "PART_CommandButton";
                context.AvaloniaNameScope.Register("PART_CommandButton", button);
                button.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                button.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                button.SetValue(Layoutable.MarginProperty, new Thickness(16, 0, 0, 0), BindingPriority.Template);
                button.SetValue(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF), BindingPriority.Template);
                button.SetValue(TemplatedControl.BorderThicknessProperty, new Thickness(1), BindingPriority.Template);
                // The outline is bound to the banner's Foreground, so it matches the text colour
                // whatever style sets it.
                button.Bind(TemplatedControl.BorderBrushProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                button.Bind(TemplatedControl.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty).ProvideValue());
                button.Bind(ContentControl.ContentProperty, new TemplateBinding(NotificationBanner.CommandTextProperty).ProvideValue());
                button.Bind(Button.CommandProperty, new TemplateBinding(NotificationBanner.CommandProperty).ProvideValue());
                // The button shows only when CommandText is non-empty; a Command without a caption
                // leaves it hidden.
                button.Bind(Visual.IsVisibleProperty, new TemplateBinding(NotificationBanner.CommandTextProperty) { Converter = StringConverters.IsNotNullOrEmpty }.ProvideValue());

                context.PopParent();
                // EndInit closes the BeginInit on the border once the whole tree is in place.
                border.EndInit();
                return border;
            }

            /// <summary>
            /// The target property is set on the context only for the lookup and cleared
            /// afterwards, so it does not carry over to later lookups. The lookup can return a
            /// ready value or a binding, and each is applied in its own way.
            /// </summary>
            private static void SetResource(XamlIlContext.Context<Avalonia.Styling.Styles> context, AvaloniaObject target, AvaloniaProperty property, string key)
            {
                context.ProvideTargetProperty = property;
                var value = new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(key).ProvideValue(context);
                context.ProvideTargetProperty = null;
                if (value is IBinding binding)
                    target.Bind(property, binding);
                else
                    target.SetValue(property, value, BindingPriority.Template);
            }
        }
    }
}

/*
 * Builds the visual tree for one row of a templated control. The root is a named border whose
 * thickness, brush, alignment, background and padding follow the templated parent, and it holds a
 * four-column grid. BuildBorderTemplate creates each child and places it with Grid.Column. It
 * binds each child's text, classes or visibility to properties of the row's data context. Colors
 * come from resources through FindResource and FindBrush, which share the service provider that
 * also supplies the name scope.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class PricingPlanTemplates
    {
        private partial class TemplateBuildClosure
        {
            /// <summary>
            /// Each call builds a new tree and returns its root Border, so no control is shared
            /// between rows.
            /// </summary>
            public static object BuildBorderTemplate(IServiceProvider serviceProvider)
            {
                // Registering the border as "BackgroundBorder" lets styles or code find it by
                // name; if there is no provider or no name scope, registration is skipped.
                var border = new Border { Name = "BackgroundBorder" };
                (serviceProvider?.GetService(typeof(INameScope)) as INameScope)?.Register("BackgroundBorder", border);
                // Each TemplateBinding follows the same property on the templated parent, so
                // setting Padding or Background on the control changes this border.
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                border.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(Layoutable.HorizontalAlignmentProperty).ProvideValue());
                border.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(Layoutable.VerticalAlignmentProperty).ProvideValue());
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

                // The fixed 15-pixel column is taken first, and the three star columns split what
                // is left 2:2:1. With 515 pixels available, 500 remain, giving 200, 200 and 100
                // pixels.
                var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("2*,2*,*,15") };
                border.Child = grid;

                // This panel has no Grid.Column set, so it sits in column 0.
                var titlePanel = new StackPanel();
                grid.Children.Add(titlePanel);
                // These values use Template priority, so a local value set later on the same
                // control overrides them.
                titlePanel.SetValue(Layoutable.MarginProperty, new Thickness(0d, 0d, 20d, 0d), BindingPriority.Template);
                titlePanel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                var titleText = new TextBlock();
                titlePanel.Children.Add(titleText);
                // A Binding with only a path resolves against the inherited data context, so
                // "Text" and "Version" come from the row's item.
                titleText.Bind(TextBlock.TextProperty, new Binding("Text"));
                titleText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                titleText.SetValue(TextBlock.ForegroundProperty, FindBrush(serviceProvider, "Blue700"), BindingPriority.Template);
                // Casting 600 to FontWeight gives the SemiBold weight.
                titleText.SetValue(TextBlock.FontWeightProperty, (FontWeight)600, BindingPriority.Template);

                var versionText = new TextBlock();
                titlePanel.Children.Add(versionText);
                versionText.Bind(TextBlock.TextProperty, new Binding("Version"));
                versionText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                versionText.SetValue(TextBlock.ForegroundProperty, FindBrush(serviceProvider, "Blue500"), BindingPriority.Template);

                var publisherPanel = new StackPanel();
                grid.Children.Add(publisherPanel);
                publisherPanel.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                publisherPanel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                // SelectableTextBlock lets the user select and copy the publisher and rights
                // lines.
                var authorText = new SelectableTextBlock();
                publisherPanel.Children.Add(authorText);
                // StringFormat wraps the value, so an AuthorName of "docs team" shows as
                // "Published by docs team".
                authorText.Bind(TextBlock.TextProperty, new Binding("AuthorName") { StringFormat = "Published by {0}" });
                authorText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);

                var rightsText = new SelectableTextBlock();
                publisherPanel.Children.Add(rightsText);
                rightsText.Bind(TextBlock.TextProperty, new Binding("RightsText"));
                rightsText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);

                var statusPanel = new StackPanel();
                grid.Children.Add(statusPanel);
                statusPanel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                statusPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
                statusPanel.SetValue(StackPanel.SpacingProperty, 10d, BindingPriority.Template);
                statusPanel.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);

                var statusText = new TextBlock();
                statusPanel.Children.Add(statusText);
                statusText.Bind(TextBlock.TextProperty, new Binding("LicenseStatus"));
                // BindClass adds a class while its bound flag is true and removes it when the flag
                // is false, which switches the color styles below.
                statusText.BindClass("deleted", new Binding("IsDelete"), null);
                statusText.BindClass("submitted", new Binding("IsSubmitted"), null);
                statusText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                // These styles belong to statusText itself. The unclassed style sets the default
                // color, and a class style overrides it while its class is present. If both
                // classes are set, "submitted" wins because it is added last.
                statusText.Styles.Add(new Style(x => x.OfType<TextBlock>())
                {
                    Setters = { new Setter(TextBlock.ForegroundProperty, FindResource(serviceProvider, "ControlForeground")) }
                });
                statusText.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("deleted"))
                {
                    Setters = { new Setter(TextBlock.ForegroundProperty, FindResource(serviceProvider, "Red500")) }
                });
                statusText.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("submitted"))
                {
                    Setters = { new Setter(TextBlock.ForegroundProperty, FindResource(serviceProvider, "Green500")) }
                });

                var fileText = new TextBlock();
                statusPanel.Children.Add(fileText);
                // The fixed "(+ file)" marker is shown only while HasFile is true.
                fileText.Bind(Visual.IsVisibleProperty, new Binding("HasFile"));
                fileText.SetValue(TextBlock.FontWeightProperty, (FontWeight)600, BindingPriority.Template);
                fileText.SetValue(TextBlock.TextProperty, "(+ file)", BindingPriority.Template);

                var indicator = new Border();
                grid.Children.Add(indicator);
                indicator.SetValue(Grid.ColumnProperty, 3, BindingPriority.Template);
                indicator.SetValue(Border.BackgroundProperty, FindBrush(serviceProvider, "ControlForeground"), BindingPriority.Template);
                indicator.SetValue(Border.CornerRadiusProperty, new CornerRadius(30d, 30d, 30d, 30d), BindingPriority.Template);
                // The "!" negates the bound value, so the dot is shown only when IsVersionEmpty is
                // false. A corner radius above half the 12-pixel side turns the square into a
                // circle.
                indicator.Bind(Visual.IsVisibleProperty, new Binding("!IsVersionEmpty"));
                indicator.SetValue(Layoutable.WidthProperty, 12d, BindingPriority.Template);
                indicator.SetValue(Layoutable.HeightProperty, 12d, BindingPriority.Template);

                return border;
            }

            /// <summary>
            /// The key is looked up with StaticResourceExtension in the context of the provider;
            /// the result may be any resource type.
            /// </summary>
            private static object? FindResource(IServiceProvider serviceProvider, string key)
            {
                return new StaticResourceExtension(key).ProvideValue(serviceProvider);
            }

            private static IBrush? FindBrush(IServiceProvider serviceProvider, string key)
            {
                var resource = FindResource(serviceProvider, key);
                // A Color is wrapped in a new immutable solid brush and an IBrush is returned
                // unchanged; any other value gives null.
                return resource is Color color ? new ImmutableSolidColorBrush(color) : resource as IBrush;
            }
        }
    }
}

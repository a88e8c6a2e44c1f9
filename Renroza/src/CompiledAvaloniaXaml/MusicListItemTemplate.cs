/*
 * Builds in code, without XAML, the visual tree for one row of a music list: a Border that holds a
 * six-column Grid. BuildItemTemplate is the entry point and creates the one name scope, either
 * from the service provider or new, that every helper registers its controls in. Each Build helper
 * creates the control for one column, sets its layout at template priority, binds its content to
 * the row's DataContext and returns it to be added to the grid. The scale popup finds its anchor
 * through that shared scope, by the name PART_Scale, which BuildScaleBorder registers just before
 * the popup is built.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Renroza.Views;

namespace CompiledAvaloniaXaml {
    public partial class AvaloniaResources {
        private partial class MusicListItemTemplate {
            /// <summary>
            /// Template priority outranks plain style setters but yields to local values and style
            /// triggers, so these defaults can still be overridden. The Bind calls pass no
            /// priority, so they use the default.
            /// </summary>
            const BindingPriority priority = BindingPriority.Template;

            /// <summary>
            /// Returns the root Border as object. The controls named below can be found through the
            /// name scope by those names.
            /// </summary>
            public static object BuildItemTemplate(IServiceProvider serviceProvider)
            {
                // A null provider, or one without an INameScope, falls back to a fresh NameScope,
                // so the Register calls always have a target.
                var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();

                var root = new Border { Name = "BackgroundBorder" };
                nameScope.Register("BackgroundBorder", root);
                // The alpha byte is zero, so the brush is transparent. Unlike a null background, a
                // transparent one still lets the whole row area receive pointer input.
                root.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), priority);
                root.SetValue(Decorator.PaddingProperty, new Thickness(0, 20, 16, 20), priority);
                // TemplateBindings make the row's border follow the BorderBrush and
                // BorderThickness of the templated parent, rather than fixed values.
                root.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                root.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                root.SetValue(Border.CornerRadiusProperty, new CornerRadius(0, 0, 0, 0), priority);

                var mainGrid = new Grid { Name = "mainGrid" };
                root.Child = mainGrid;
                nameScope.Register("mainGrid", mainGrid);
                // Columns: number (60 px), title (4.5*), scale (3*), difficulty (2*), author (2*),
                // social (120 px). Example: a 1000 px row loses its 16 px right padding, leaving
                // 984; minus the 180 fixed px gives 804 for 11.5 stars. That is about 69.9 px per
                // star, so the title gets about 314.6, scale 209.7, and difficulty and author
                // 139.8 each.
                mainGrid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(60, GridUnitType.Pixel)),
                    new ColumnDefinition(new GridLength(4.5, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(120, GridUnitType.Pixel)),
                };

                // The number text and the eye icon set no Grid.Column, so both sit in column 0;
                // their IsVisible and !IsVisible bindings keep exactly one of them visible.
                mainGrid.Children.Add(BuildNumberText(serviceProvider, nameScope));
                mainGrid.Children.Add(BuildEyeIcon(nameScope));
                mainGrid.Children.Add(BuildTitlePanel(serviceProvider, nameScope));
                mainGrid.Children.Add(BuildScaleBorder(serviceProvider, nameScope));
                mainGrid.Children.Add(BuildScalePopup(nameScope));
                mainGrid.Children.Add(BuildDifficultyTag(nameScope));
                mainGrid.Children.Add(BuildAuthorButton(serviceProvider, nameScope));

                // TabSocial is neither named nor bound here. It just fills the fixed 120 px last
                // column, centred vertically.
                var tabSocial = new TabSocial();
                mainGrid.Children.Add(tabSocial);
                tabSocial.SetValue(Grid.ColumnProperty, 5, priority);
                tabSocial.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);

                return root;
            }

            /// <summary>
            /// Resolves a resource key through StaticResourceExtension with the given provider, so
            /// the brush is looked up once while the template is built rather than tracked
            /// afterwards.
            /// </summary>
            static object StaticResource(IServiceProvider serviceProvider, string key)
            {
                return new StaticResourceExtension(key).ProvideValue(serviceProvider);
            }

            static TextBlock BuildNumberText(IServiceProvider serviceProvider, INameScope nameScope)
            {
                var numberTb = new TextBlock();
                // Binding paths here resolve against the row's DataContext; no converter is used,
                // so Number is shown with its plain string form.
                numberTb.Bind(TextBlock.TextProperty, new Binding("Number"));
                numberTb.Name = "numberTb";
                nameScope.Register("numberTb", numberTb);
                numberTb.SetValue(TextBlock.ForegroundProperty, StaticResource(serviceProvider, "ControlForegroundLighter"), priority);
                numberTb.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 2, 0), priority);
                numberTb.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.None, priority);
                numberTb.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                // Visibility follows the data item's IsVisible property. This is the positive half
                // of the pair that BuildEyeIcon negates.
                numberTb.Bind(Visual.IsVisibleProperty, new Binding("IsVisible"));
                numberTb.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, priority);
                numberTb.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center, priority);
                return numberTb;
            }

            static TextBlock BuildEyeIcon(INameScope nameScope)
            {
                var eyeIcon = new TextBlock();
                eyeIcon.Classes.Add("icon");
                eyeIcon.Classes.Add("solidicon");
                eyeIcon.Classes.Add("lighter");
                eyeIcon.Name = "eyeIcon";
                nameScope.Register("eyeIcon", eyeIcon);
                // The "!" prefix negates IsVisible, so this icon is the opposite of numberTb and
                // takes its place in column 0.
                eyeIcon.Bind(Visual.IsVisibleProperty, new Binding("!IsVisible"));
                eyeIcon.SetValue(TextBlock.TextProperty, "eye-slash", priority);
                eyeIcon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                eyeIcon.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, priority);
                // A fully opaque white background, unlike the transparent brushes elsewhere, so
                // the icon's box is painted over whatever lies beneath it.
                eyeIcon.SetValue(TextBlock.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFFu), priority);
                return eyeIcon;
            }

            static StackPanel BuildTitlePanel(IServiceProvider serviceProvider, INameScope nameScope)
            {
                var titlePanel = new StackPanel();
                // With clipping off, content such as the badge's negative top margin can draw past
                // the panel's bounds.
                titlePanel.SetValue(Visual.ClipToBoundsProperty, false, priority);
                titlePanel.SetValue(Grid.ColumnProperty, 1, priority);
                titlePanel.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
                titlePanel.Name = "titlePanel";
                nameScope.Register("titlePanel", titlePanel);
                titlePanel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);

                var titleGrid = new Grid();
                titlePanel.Children.Add(titleGrid);
                // The star column holds the title and the auto column holds the Free badge.
                // Because the grid is left-aligned, it sizes to its content, so the badge sits
                // right after the title text instead of at the far edge.
                titleGrid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                };
                titleGrid.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);

                var nameTb = new TextBlock();
                titleGrid.Children.Add(nameTb);
                nameTb.Bind(TextBlock.TextProperty, new Binding("Title"));
                nameTb.SetValue(TextBlock.FontWeightProperty, FontWeight.Bold, priority);
                nameTb.SetValue(TextBlock.ForegroundProperty, StaticResource(serviceProvider, "ControlForeground"), priority);
                nameTb.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
                // Wrap plus MaxLines 2 plus CharacterEllipsis means a long title uses up to two
                // lines and then ends in an ellipsis.
                nameTb.SetValue(TextBlock.MaxLinesProperty, 2, priority);
                nameTb.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, priority);
                nameTb.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 12, 0), priority);
                nameTb.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, priority);

                var freeBadge = new Border();
                titleGrid.Children.Add(freeBadge);
                freeBadge.SetValue(Border.BackgroundProperty, StaticResource(serviceProvider, "FreeBadgeBrush"), priority);
                freeBadge.SetValue(Grid.RowSpanProperty, 2, priority);
                freeBadge.SetValue(Grid.ColumnProperty, 1, priority);
                freeBadge.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, priority);
                freeBadge.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
                freeBadge.SetValue(Border.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6), priority);
                // The -2 top margin raises the badge slightly against the title's first line; the
                // right margin spaces it from what follows.
                freeBadge.SetValue(Layoutable.MarginProperty, new Thickness(0, -2, 12, 0), priority);
                // The badge is shown only while the item's IsFree value is true.
                freeBadge.Bind(Visual.IsVisibleProperty, new Binding("IsFree"));
                freeBadge.SetValue(Decorator.PaddingProperty, new Thickness(6, 2, 6, 2), priority);

                var freeTb = new TextBlock();
                freeBadge.Child = freeTb;
                // The badge text comes from the localization class, not from the data item, so it
                // is the same for every row.
                freeTb.SetValue(TextBlock.TextProperty, global::Renroza.Core.Localization.Library.Free, priority);
                freeTb.SetValue(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFFu), priority);
                freeTb.SetValue(TextBlock.FontSizeProperty, 14d, priority);

                var artistButton = new Button();
                titlePanel.Children.Add(artistButton);
                artistButton.Bind(Button.CommandProperty, new Binding("Host.ArtistClickedCommand"));
                // A Binding with no path binds to the DataContext itself, so ArtistClickedCommand
                // receives the whole row item, not just the artist text.
                artistButton.Bind(Button.CommandParameterProperty, new Binding());
                artistButton.Classes.Add("clickableText");
                artistButton.Bind(ContentControl.ContentProperty, new Binding("Artist"));

                var tagsPanel = new StackPanel();
                titlePanel.Children.Add(tagsPanel);
                tagsPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, priority);
                tagsPanel.SetValue(StackPanel.SpacingProperty, 8d, priority);
                tagsPanel.SetValue(TextElement.FontSizeProperty, 14d, priority);
                // The panel starts hidden and the template adds no children. It is registered as
                // tagsPanel so it can be looked up by that name.
                tagsPanel.SetValue(Visual.ClipToBoundsProperty, true, priority);
                tagsPanel.SetValue(Visual.IsVisibleProperty, false, priority);
                tagsPanel.SetValue(Layoutable.MarginProperty, new Thickness(0, 12, 0, 0), priority);
                tagsPanel.Name = "tagsPanel";
                nameScope.Register("tagsPanel", tagsPanel);

                return titlePanel;
            }

            static Border BuildScaleBorder(IServiceProvider serviceProvider, INameScope nameScope)
            {
                // Registered under PART_Scale so the popup's ElementName binding can find it as
                // its placement target.
                var scaleBorder = new Border { Name = "PART_Scale" };
                nameScope.Register("PART_Scale", scaleBorder);
                scaleBorder.SetValue(Grid.ColumnProperty, 2, priority);
                scaleBorder.SetValue(Decorator.PaddingProperty, new Thickness(0, 0, 0, 0), priority);
                // With thickness zero, the Raven250 border brush set below is not drawn unless the
                // thickness is raised.
                scaleBorder.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 0), priority);
                scaleBorder.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), priority);
                // A radius of 50 rounds the ends fully for any height up to 100 px, giving a pill
                // shape.
                scaleBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(50, 50, 50, 50), priority);
                scaleBorder.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                scaleBorder.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
                scaleBorder.SetValue(Border.BorderBrushProperty, StaticResource(serviceProvider, "Raven250"), priority);

                var scalePanel = new StackPanel();
                scaleBorder.Child = scalePanel;
                scalePanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, priority);
                // Turning off hit testing on the inner panel sends pointer input to scaleBorder,
                // whose transparent background receives it.
                scalePanel.SetValue(InputElement.IsHitTestVisibleProperty, false, priority);

                var abbreviationTb = new TextBlock();
                scalePanel.Children.Add(abbreviationTb);
                abbreviationTb.Bind(TextBlock.TextProperty, new Binding("ScaleShort"));
                abbreviationTb.SetValue(TextBlock.ForegroundProperty, StaticResource(serviceProvider, "ControlForegroundLight"), priority);
                abbreviationTb.SetValue(TextBlock.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), priority);

                var dot = new Border();
                scalePanel.Children.Add(dot);
                dot.SetValue(Layoutable.WidthProperty, 4d, priority);
                dot.SetValue(Layoutable.HeightProperty, 4d, priority);
                // Opacity 0 keeps the dot invisible even when shown. It then only takes 4 px plus
                // 8 px margins on each side, acting as a gap between abbreviation and result.
                dot.SetValue(Visual.OpacityProperty, 0d, priority);
                dot.SetValue(Border.BackgroundProperty, StaticResource(serviceProvider, "ControlForegroundLight"), priority);
                dot.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                // The dot and resultTb use the same converter on TranspositionResult, so the gap
                // and the percentage appear or disappear together.
                dot.Bind(Visual.IsVisibleProperty, new Binding("TranspositionResult") { Converter = TabLibraryConverters.ShowTranspositionResult });
                dot.SetValue(Border.CornerRadiusProperty, new CornerRadius(5, 5, 5, 5), priority);
                // The -4 top and bottom margins cancel the 4 px height, so the dot adds no height
                // to the panel.
                dot.SetValue(Layoutable.MarginProperty, new Thickness(8, -4, 8, -4), priority);

                var resultTb = new TextBlock();
                scalePanel.Children.Add(resultTb);
                // StringFormat appends a percent sign: a TranspositionResult of 85 shows as "85%".
                resultTb.Bind(TextBlock.TextProperty, new Binding("TranspositionResult") { StringFormat = "{0}%" });
                resultTb.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                resultTb.Bind(Visual.IsVisibleProperty, new Binding("TranspositionResult") { Converter = TabLibraryConverters.ShowTranspositionResult });
                resultTb.SetValue(TextBlock.ForegroundProperty, StaticResource(serviceProvider, "ControlForegroundLight"), priority);

                return scaleBorder;
            }

            /// <summary>
            /// Builds an empty popup anchored under the scale border. Nothing here gives it content
            /// or opens it.
            /// </summary>
            static Popup BuildScalePopup(INameScope nameScope)
            {
                var scalePopup = new Popup();
                scalePopup.SetValue(Popup.PlacementProperty, PlacementMode.BottomEdgeAlignedLeft, priority);
                // The binding resolves PART_Scale in this row's name scope. The WeakReference
                // keeps the binding from holding the scope alive.
                scalePopup.Bind(Popup.PlacementTargetProperty, new Binding
                {
                    ElementName = "PART_Scale",
                    NameScope = new WeakReference<INameScope?>(nameScope),
                });
                // BottomEdgeAlignedLeft puts the popup under the anchor's left edge; the -1
                // vertical offset overlaps it with the anchor by one pixel.
                scalePopup.SetValue(Popup.VerticalOffsetProperty, -1d, priority);
                scalePopup.SetValue(Popup.HorizontalOffsetProperty, 0d, priority);
                scalePopup.SetValue(InputElement.CursorProperty, new Cursor(StandardCursorType.Arrow), priority);
                // With light dismiss off, a click outside does not close the popup; it stays open
                // until IsOpen is cleared.
                scalePopup.SetValue(Popup.IsLightDismissEnabledProperty, false, priority);
                scalePopup.Name = "ScalePopup";
                nameScope.Register("ScalePopup", scalePopup);
                return scalePopup;
            }

            static DifficultyTag BuildDifficultyTag(INameScope nameScope)
            {
                var difficultyTag = new DifficultyTag();
                // The item's Difficulty value is passed to DifficultyTag's own styled property,
                // which decides how it is drawn.
                difficultyTag.Bind(DifficultyTag.DifficultyProperty, new Binding("Difficulty"));
                difficultyTag.Name = "difficultyTag";
                nameScope.Register("difficultyTag", difficultyTag);
                difficultyTag.SetValue(Grid.ColumnProperty, 3, priority);
                difficultyTag.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
                difficultyTag.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                return difficultyTag;
            }

            static IconButton BuildAuthorButton(IServiceProvider serviceProvider, INameScope nameScope)
            {
                var authorButton = new IconButton { Name = "authorButton" };
                nameScope.Register("authorButton", authorButton);
                authorButton.Classes.Add("author");
                authorButton.Bind(ContentControl.ContentProperty, new Binding("Author"));
                authorButton.Bind(Button.CommandProperty, new Binding("Host.AuthorClickedCommand"));
                // As with the artist button, the empty-path binding passes the whole row item to
                // AuthorClickedCommand.
                authorButton.Bind(Button.CommandParameterProperty, new Binding());
                authorButton.SetValue(TemplatedControl.ForegroundProperty, StaticResource(serviceProvider, "ControlForegroundLighter"), priority);
                // The -6 left margin pulls the button 6 px past the left edge of its column.
                authorButton.SetValue(Layoutable.MarginProperty, new Thickness(-6, 0, 0, 0), priority);
                authorButton.SetValue(Grid.ColumnProperty, 4, priority);
                authorButton.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                return authorButton;
            }
        }
    }
}

/*
 * Builds a rounded card as a control tree and returns its root Border. Inside is a six-row,
 * two-column grid: a header with a gradient behind the title and the artist button, a badge shown
 * only for free items, a difficulty tag beside a pill with the scale and transposition, the author
 * button and a social control, and a popup anchored to the pill. Data comes from compiled paths
 * that follow property change notifications on the data context. Fixed values use Template
 * priority, and the shared context supplies the name scope and the parent stack that every element
 * pushes onto and pops from in nesting order.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Renroza.Core.Localization;
using Renroza.Views;

namespace CompiledAvaloniaXaml {
    public partial class AppStyles {
        private partial class XamlClosure_104 {
            /// <summary>
            /// Each call builds a new, separate tree, so every host of this template gets its own
            /// controls and its own registered names.
            /// </summary>
            public static object Build_3(IServiceProvider serviceProvider)
            {
                // The closures below capture this context, so the property set on it in Bind and
                // SetResource only applies during their own ProvideValue call.
                var context = CreateContext(serviceProvider);
                // Template ranks below local values, so code that sets one of these properties
                // directly on a control overrides the value set here.
                const BindingPriority priority = BindingPriority.Template;

                // Chains the given properties into one path, each read from the result of the one
                // before it. For example, Host and then ArtistClickedCommand resolve to
                // DataContext.Host.ArtistClickedCommand. Any link in the chain that raises a
                // change notification updates the target.
                CompiledBindingExtension PathBinding(params IPropertyInfo[] properties)
                {
                    var builder = new CompiledBindingPathBuilder(1);
                    foreach (var property in properties)
                        builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                    return new CompiledBindingExtension(builder.Build());
                }

                // ProvideTargetProperty tells the extension which property it is feeding during
                // ProvideValue. It is cleared straight after, so a later lookup does not see a
                // stale target.
                void Bind(AvaloniaObject target, AvaloniaProperty property, CompiledBindingExtension binding)
                {
                    context.ProvideTargetProperty = property;
                    var provided = binding.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    target.Bind(property, provided);
                }

                // Looks the key up once, at build time, through the context. A StaticResource does
                // not follow later changes to the resource.
                void SetResource(AvaloniaObject target, AvaloniaProperty property, string key)
                {
                    context.ProvideTargetProperty = property;
                    var value = new StaticResourceExtension(key).ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // If the lookup returns a binding instead of a plain value, the binding is
                    // attached rather than stored as the property value.
                    if (value is IBinding binding)
                        target.Bind(property, binding);
                    else
                        target.SetValue(property, value, priority);
                }

                // Each element follows the same order: BeginInit, attach to the parent, push it as
                // the context parent, set its values, pop, then EndInit. This defers
                // initialization until all its values and children are in place.
                var root = new Border();
                context.IntermediateRoot = root;
                ((ISupportInitialize)root).BeginInit();
                context.PushParent(root);
                root.Name = "BackgroundBorder";
                // The name is set on the control and also registered in the scope, so lookups by
                // name in this template find this border.
                context.AvaloniaNameScope.Register("BackgroundBorder", root);
                root.SetValue(Border.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10), priority);
                root.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF), priority);
                // The shadow string is parsed once here into a BoxShadows value rather than
                // converted at layout time.
                root.SetValue(Border.BoxShadowProperty, BoxShadows.Parse("0 2 4 0 #448893b1"), priority);
                SetResource(root, Border.BorderBrushProperty, "Raven200");
                root.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1), priority);

                var layoutGrid = new Grid();
                ((ISupportInitialize)layoutGrid).BeginInit();
                root.Child = layoutGrid;
                context.PushParent(layoutGrid);
                var rows = new RowDefinitions();
                // The six rows are, in order: title, artist, a 16px gap, difficulty and scale,
                // another 16px gap, then author and social. Rows with no element in them, such as
                // the two gaps, still take their fixed height.
                rows.Capacity = 6;
                rows.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
                rows.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
                rows.Add(new RowDefinition(new GridLength(16, GridUnitType.Pixel)));
                rows.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
                rows.Add(new RowDefinition(new GridLength(16, GridUnitType.Pixel)));
                rows.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
                layoutGrid.RowDefinitions = rows;
                var columns = new ColumnDefinitions();
                // Column 0 sizes to the difficulty tag. Column 1 takes the rest of the width and
                // holds the scale pill.
                columns.Capacity = 2;
                columns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                columns.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                layoutGrid.ColumnDefinitions = columns;
                // Content sits 24px in from the card's left and right inner edges. Elements that
                // reach the edges must use negative margins to cancel this.
                layoutGrid.SetValue(Layoutable.MarginProperty, new Thickness(24, 0, 24, 0), priority);

                // Added first among the grid's children, so it draws beneath the title, artist and
                // badge that share its cells.
                var headerBackground = new Border();
                ((ISupportInitialize)headerBackground).BeginInit();
                layoutGrid.Children.Add(headerBackground);
                context.PushParent(headerBackground);
                headerBackground.SetValue(Grid.ColumnSpanProperty, 2, priority);
                headerBackground.SetValue(Grid.RowSpanProperty, 2, priority);
                // Only the top corners are rounded, matching the 10px top radius of the outer
                // border so the gradient follows the card's top edge.
                headerBackground.SetValue(Border.CornerRadiusProperty, new CornerRadius(10, 10, 0, 0), priority);
                // A margin of -25 cancels the grid's 24px inset plus 1 more pixel. With the 1px
                // outer border thickness, this lets the gradient reach the card's edges.
                headerBackground.SetValue(Layoutable.MarginProperty, new Thickness(-25, 0, -25, 0), priority);
                SetResource(headerBackground, Border.BackgroundProperty, "GreyBlueGradient");
                context.PopParent();
                ((ISupportInitialize)headerBackground).EndInit();

                // No row is set, so the title takes row 0 and spans both columns.
                var titleText = new TextBlock();
                ((ISupportInitialize)titleText).BeginInit();
                layoutGrid.Children.Add(titleText);
                context.PushParent(titleText);
                Bind(titleText, TextBlock.TextProperty, PathBinding(XamlIlHelpers.PublishedTablatureTitlePropertyInfo()));
                titleText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, priority);
                titleText.SetValue(Grid.ColumnSpanProperty, 2, priority);
                titleText.SetValue(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF), priority);
                titleText.SetValue(Layoutable.MarginProperty, new Thickness(0, 20, 0, 0), priority);
                // Long titles wrap to at most 2 lines, and any text past the second line ends in
                // an ellipsis.
                titleText.SetValue(TextBlock.MaxLinesProperty, 2, priority);
                titleText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, priority);
                titleText.SetValue(TextBlock.FontWeightProperty, FontWeight.Bold, priority);
                titleText.SetValue(TextBlock.FontSizeProperty, 16.5, priority);
                context.PopParent();
                ((ISupportInitialize)titleText).EndInit();

                var subtitleButton = new Button();
                ((ISupportInitialize)subtitleButton).BeginInit();
                layoutGrid.Children.Add(subtitleButton);
                context.PushParent(subtitleButton);
                subtitleButton.Classes.Add("clickableText");
                subtitleButton.Classes.Add("white");
                // The command is read two levels deep, from Host and then from its
                // ArtistClickedCommand. If Host is null the path cannot resolve and the button has
                // no command.
                Bind(subtitleButton, Button.CommandProperty, PathBinding(XamlIlHelpers.PublishedTablatureHostPropertyInfo(), XamlIlHelpers.PublishedTablatureHostArtistClickedCommandPropertyInfo()));
                // A binding with no path yields the data context itself, so the command receives
                // the whole item as its parameter.
                Bind(subtitleButton, Button.CommandParameterProperty, new CompiledBindingExtension());
                subtitleButton.SetValue(TemplatedControl.FontSizeProperty, 16d, priority);
                subtitleButton.SetValue(Grid.ColumnSpanProperty, 2, priority);
                subtitleButton.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 0, 20), priority);
                subtitleButton.SetValue(Grid.RowProperty, 1, priority);
                Bind(subtitleButton, ContentControl.ContentProperty, PathBinding(XamlIlHelpers.PublishedTablatureArtistPropertyInfo()));
                context.PopParent();
                ((ISupportInitialize)subtitleButton).EndInit();

                // Placed over rows 0 and 1 and aligned to the bottom right, the badge sits in the
                // header's lower right corner. Because it is added after the title and artist, it
                // draws on top of them.
                var freeBadge = new Border();
                ((ISupportInitialize)freeBadge).BeginInit();
                layoutGrid.Children.Add(freeBadge);
                context.PushParent(freeBadge);
                freeBadge.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF), priority);
                freeBadge.SetValue(Grid.RowSpanProperty, 2, priority);
                freeBadge.SetValue(Grid.ColumnSpanProperty, 2, priority);
                freeBadge.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, priority);
                freeBadge.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, priority);
                freeBadge.SetValue(Border.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6), priority);
                // Shown only while the bound IsFree value is true, so the badge never takes space
                // when it is hidden.
                Bind(freeBadge, Visual.IsVisibleProperty, PathBinding(XamlIlHelpers.PublishedTablatureIsFreePropertyInfo()));
                freeBadge.SetValue(Decorator.PaddingProperty, new Thickness(6, 3, 6, 3), priority);
                // A right margin of -16 pushes the badge 16px into the grid's 24px side inset,
                // leaving it 8px from the card's inner edge.
                freeBadge.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, -16, 8), priority);

                var freeText = new TextBlock();
                ((ISupportInitialize)freeText).BeginInit();
                freeBadge.Child = freeText;
                context.PushParent(freeText);
                // The text comes from Library.Free once at build time and is not a binding, so it
                // does not update while this tree is alive.
                freeText.SetValue(TextBlock.TextProperty, Library.Free, priority);
                SetResource(freeText, TextBlock.ForegroundProperty, "ControlForegroundLight");
                freeText.SetValue(TextBlock.FontSizeProperty, 14d, priority);
                context.PopParent();
                ((ISupportInitialize)freeText).EndInit();
                context.PopParent();
                ((ISupportInitialize)freeBadge).EndInit();

                // Row 3, column 0. That auto-sized column takes its width from this tag.
                var difficultyTag = new DifficultyTag();
                ((ISupportInitialize)difficultyTag).BeginInit();
                layoutGrid.Children.Add(difficultyTag);
                context.PushParent(difficultyTag);
                Bind(difficultyTag, DifficultyTag.DifficultyProperty, PathBinding(XamlIlHelpers.PublishedTablatureDifficultyPropertyInfo()));
                difficultyTag.SetValue(Grid.RowProperty, 3, priority);
                context.PopParent();
                ((ISupportInitialize)difficultyTag).EndInit();

                // Registered as PART_Scale so the popup further down can find this border as its
                // placement target by name.
                var scaleBorder = new Border();
                ((ISupportInitialize)scaleBorder).BeginInit();
                layoutGrid.Children.Add(scaleBorder);
                context.PushParent(scaleBorder);
                scaleBorder.Name = "PART_Scale";
                context.AvaloniaNameScope.Register("PART_Scale", scaleBorder);
                // A 30px radius turns the bordered box into a pill shape for normal text heights.
                scaleBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(30, 30, 30, 30), priority);
                scaleBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1), priority);
                scaleBorder.SetValue(Grid.RowProperty, 3, priority);
                scaleBorder.SetValue(Grid.ColumnProperty, 1, priority);
                scaleBorder.SetValue(Layoutable.MarginProperty, new Thickness(8, 0, 0, 0), priority);
                // The alpha is zero, so the pill shows no fill, but it still has a background set.
                scaleBorder.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF), priority);
                scaleBorder.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
                scaleBorder.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                SetResource(scaleBorder, Border.BorderBrushProperty, "Raven250");
                scaleBorder.SetValue(Decorator.PaddingProperty, new Thickness(12, 4, 12, 4), priority);

                // Three columns: the scale text takes the star width, and the dot and percentage
                // take only the width they need.
                var scaleGrid = new Grid();
                ((ISupportInitialize)scaleGrid).BeginInit();
                scaleBorder.Child = scaleGrid;
                context.PushParent(scaleGrid);
                var scaleColumns = new ColumnDefinitions();
                scaleColumns.Capacity = 3;
                scaleColumns.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                scaleColumns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                scaleColumns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                scaleGrid.ColumnDefinitions = scaleColumns;
                // Hit testing is turned off for the grid and its children, so pointer input inside
                // the pill stops at scaleBorder, not at the texts or the dot.
                scaleGrid.SetValue(InputElement.IsHitTestVisibleProperty, false, priority);

                var scaleText = new TextBlock();
                ((ISupportInitialize)scaleText).BeginInit();
                scaleGrid.Children.Add(scaleText);
                context.PushParent(scaleText);
                Bind(scaleText, TextBlock.TextProperty, PathBinding(XamlIlHelpers.PublishedTablatureScaleShortPropertyInfo()));
                scaleText.SetValue(TextBlock.FontSizeProperty, 14d, priority);
                SetResource(scaleText, TextBlock.ForegroundProperty, "ControlForegroundLight");
                // When the pill is narrower than the scale text, the text is cut with an ellipsis
                // and the dot and percentage keep their full width.
                scaleText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, priority);
                scaleText.SetValue(TextBlock.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF), priority);
                context.PopParent();
                ((ISupportInitialize)scaleText).EndInit();

                var separatorDot = new Border();
                ((ISupportInitialize)separatorDot).BeginInit();
                scaleGrid.Children.Add(separatorDot);
                context.PushParent(separatorDot);
                // A 4 by 4 box with a corner radius of 5, which is more than half its size, so it
                // is drawn as a circle.
                separatorDot.SetValue(Layoutable.WidthProperty, 4d, priority);
                separatorDot.SetValue(Layoutable.HeightProperty, 4d, priority);
                separatorDot.SetValue(Grid.ColumnProperty, 1, priority);
                SetResource(separatorDot, Border.BackgroundProperty, "ControlForegroundLight");
                separatorDot.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                var dotVisibility = PathBinding(XamlIlHelpers.PublishedTablatureTranspositionResultPropertyInfo());
                // The dot and the percentage text run the same TranspositionResult value through
                // the same ShowTranspositionResult converter, so they always appear and disappear
                // together.
                dotVisibility.Converter = TabLibraryConverters.ShowTranspositionResult;
                Bind(separatorDot, Visual.IsVisibleProperty, dotVisibility);
                separatorDot.SetValue(Border.CornerRadiusProperty, new CornerRadius(5, 5, 5, 5), priority);
                separatorDot.SetValue(Layoutable.MarginProperty, new Thickness(8, 0, 8, 0), priority);
                context.PopParent();
                ((ISupportInitialize)separatorDot).EndInit();

                var transpositionText = new TextBlock();
                ((ISupportInitialize)transpositionText).BeginInit();
                scaleGrid.Children.Add(transpositionText);
                context.PushParent(transpositionText);
                // This is a separate binding from the one for visibility below, because each one
                // carries its own formatter or converter.
                var transpositionBinding = PathBinding(XamlIlHelpers.PublishedTablatureTranspositionResultPropertyInfo());
                // The value is formatted into the text with a percent sign. For example, a value
                // of 80 shows as "80%".
                transpositionBinding.StringFormat = "{0}%";
                Bind(transpositionText, TextBlock.TextProperty, transpositionBinding);
                var transpositionVisibility = PathBinding(XamlIlHelpers.PublishedTablatureTranspositionResultPropertyInfo());
                transpositionVisibility.Converter = TabLibraryConverters.ShowTranspositionResult;
                Bind(transpositionText, Visual.IsVisibleProperty, transpositionVisibility);
                transpositionText.SetValue(Grid.ColumnProperty, 2, priority);
                SetResource(transpositionText, TextBlock.ForegroundProperty, "ControlForegroundLight");
                transpositionText.SetValue(TextBlock.FontSizeProperty, 14d, priority);
                transpositionText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                context.PopParent();
                ((ISupportInitialize)transpositionText).EndInit();

                // The pops here close, in reverse order, the pushes made for the inner grid and
                // then the pill border.
                context.PopParent();
                ((ISupportInitialize)scaleGrid).EndInit();
                context.PopParent();
                ((ISupportInitialize)scaleBorder).EndInit();

                var authorButton = new IconButton();
                ((ISupportInitialize)authorButton).BeginInit();
                layoutGrid.Children.Add(authorButton);
                context.PushParent(authorButton);
                authorButton.Classes.Add("author");
                // Same two-level command path as the artist button, but it ends in
                // AuthorClickedCommand. The parameter is again the whole data context item.
                Bind(authorButton, Button.CommandProperty, PathBinding(XamlIlHelpers.PublishedTablatureHostPropertyInfo(), XamlIlHelpers.PublishedTablatureHostAuthorClickedCommandPropertyInfo()));
                Bind(authorButton, Button.CommandParameterProperty, new CompiledBindingExtension());
                authorButton.SetValue(Grid.ColumnSpanProperty, 2, priority);
                authorButton.SetValue(Grid.RowProperty, 5, priority);
                Bind(authorButton, ContentControl.ContentProperty, PathBinding(XamlIlHelpers.PublishedTablatureAuthorPropertyInfo()));
                authorButton.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                // A left margin of -6 moves the button 6px into the grid's side inset.
                authorButton.SetValue(Layoutable.MarginProperty, new Thickness(-6, 8, 0, 8), priority);
                context.PopParent();
                ((ISupportInitialize)authorButton).EndInit();

                // It shares row 5 with the author button, on the right side, so the two sit at
                // opposite ends of the last row.
                var social = new TabSocial();
                ((ISupportInitialize)social).BeginInit();
                layoutGrid.Children.Add(social);
                social.SetValue(Grid.ColumnSpanProperty, 2, priority);
                social.SetValue(Grid.RowProperty, 5, priority);
                social.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, priority);
                social.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, priority);
                ((ISupportInitialize)social).EndInit();

                // Added to the grid's children but placed relative to its target when open, so it
                // takes no room in the layout.
                var scalePopup = new Popup();
                ((ISupportInitialize)scalePopup).BeginInit();
                layoutGrid.Children.Add(scalePopup);
                context.PushParent(scalePopup);
                scalePopup.SetValue(Popup.PlacementProperty, PlacementMode.BottomEdgeAlignedLeft, priority);
                // The target is resolved by name in this context's name scope, so it points to the
                // PART_Scale border registered above in the same tree.
                Bind(scalePopup, Popup.PlacementTargetProperty,
                    new CompiledBindingExtension(new CompiledBindingPathBuilder(1).ElementName(context.AvaloniaNameScope, "PART_Scale").Build()));
                // A vertical offset of -1 moves the popup up by 1px, overlapping the pill's 1px
                // bottom border.
                scalePopup.SetValue(Popup.VerticalOffsetProperty, -1d, priority);
                scalePopup.SetValue(Popup.HorizontalOffsetProperty, 0d, priority);
                scalePopup.SetValue(InputElement.CursorProperty, new Cursor(StandardCursorType.Arrow), priority);
                // With light dismiss off, clicking outside does not close the popup. It stays open
                // until its IsOpen state is changed.
                scalePopup.SetValue(Popup.IsLightDismissEnabledProperty, false, priority);
                scalePopup.Name = "ScalePopup";
                // Registered under the name ScalePopup, so it can be looked up by that name in
                // this tree's scope.
                context.AvaloniaNameScope.Register("ScalePopup", scalePopup);
                context.PopParent();
                ((ISupportInitialize)scalePopup).EndInit();

                // The grid's EndInit comes only after all its children have finished initializing.
                // The root then closes last.
                context.PopParent();
                ((ISupportInitialize)layoutGrid).EndInit();
                context.PopParent();
                ((ISupportInitialize)root).EndInit();
                // The tree is returned with every parent popped, so the context's parent stack is
                // back to where it was before the call.
                return root;
            }
        }
    }
}

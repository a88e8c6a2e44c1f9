/*
 * Builds, in code, the visual tree of a control template that shows one pricing plan as a row. An
 * outer border follows the templated control's brush, thickness, corner radius, background and
 * padding, and holds a one-row, five-column grid. The grid holds a round indicator, a stack with
 * the plan name, the description and a current-plan badge, a crossed-out earlier price, and the
 * price with its interval. BuildTemplate opens ISupportInitialize on each element before setting
 * its values and closes it only after its children are finished. It pushes each element onto the
 * context's parent stack on entry and pops it on exit. Text comes from compiled bindings against
 * the data context, colours from static resources, and the badge label from a localized string.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Renroza.Core.Localization;

namespace CompiledAvaloniaXaml
{
    public partial class PricingPlanTemplates
    {
        private class TemplateBuilder
        {
            /// <summary>
            /// Returns the root Border with the whole tree attached. Two parts,
            /// PART_BackgroundBorder and PART_RadioBorder, are registered in the context's name
            /// scope, so name lookups against this template find them. Every other element is
            /// reachable only through the tree.
            /// </summary>
            public static object BuildTemplate(IServiceProvider serviceProvider)
            {
                // The new Border is stored as the context's IntermediateRoot before anything else
                // is built, so the context already holds the root while the children are being set
                // up.
                var context = CreateContext(serviceProvider);
                context.IntermediateRoot = new Border();
                object root = context.IntermediateRoot;
                ((ISupportInitialize)root).BeginInit();
                var backgroundBorder = (Border)root;
                // Each PushParent here and below is matched by a PopParent once that element's
                // values are set. Resource lookups made while an element is current then start
                // from that element and its ancestors. An unbalanced push or pop would leave later
                // lookups starting from the wrong element.
                context.PushParent(backgroundBorder);
                backgroundBorder.Name = "PART_BackgroundBorder";
                context.AvaloniaNameScope.Register("PART_BackgroundBorder", backgroundBorder);
                // Template bindings tie these five border properties to the templated control, so
                // a later change on the control also changes the border.
                backgroundBorder.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                backgroundBorder.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                backgroundBorder.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                backgroundBorder.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                backgroundBorder.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

                var layoutGrid = new Grid();
                ((ISupportInitialize)layoutGrid).BeginInit();
                backgroundBorder.Child = layoutGrid;
                context.PushParent(layoutGrid);
                // The grid has a single Auto row, so the row's height follows its tallest child,
                // whether that is the details stack or the 18-pixel indicator.
                layoutGrid.RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                };
                // The columns are: 0 Auto for the indicator, 1 Star for the details, 2 a fixed
                // 24-pixel gap, 3 Auto for the crossed-out price and 4 a fixed 100 pixels for the
                // price. For example, in a 500-pixel grid with the 18-pixel indicator plus its
                // 16-pixel margin (34) and a crossed-out price 40 pixels wide, the details column
                // gets 500 - 34 - 24 - 40 - 100 = 302 pixels.
                layoutGrid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(24, GridUnitType.Pixel)),
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(100, GridUnitType.Pixel)),
                };

                // The indicator sets no column, so it stays in column 0.
                var radioBorder = new Border();
                ((ISupportInitialize)radioBorder).BeginInit();
                layoutGrid.Children.Add(radioBorder);
                context.PushParent(radioBorder);
                // Values set at Template priority sit below local values, so a value set directly
                // on the element replaces them. A corner radius of 20 on an 18-pixel square is
                // more than half the side, which draws the square as a circle.
                radioBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(20, 20, 20, 20), BindingPriority.Template);
                radioBorder.SetValue(Layoutable.WidthProperty, 18d, BindingPriority.Template);
                radioBorder.SetValue(Layoutable.HeightProperty, 18d, BindingPriority.Template);
                radioBorder.SetValue(Grid.RowSpanProperty, 2, BindingPriority.Template);
                radioBorder.Name = "PART_RadioBorder";
                context.AvaloniaNameScope.Register("PART_RadioBorder", radioBorder);
                radioBorder.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                // The 16-pixel right margin keeps the indicator apart from the plan details. It
                // counts toward the width of the Auto column 0.
                radioBorder.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 16, 0), BindingPriority.Template);
                radioBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1), BindingPriority.Template);
                // ProvideTargetProperty tells the extension which property it is resolving for. It
                // is cleared right afterwards so that no later ProvideValue call sees a stale
                // target.
                context.ProvideTargetProperty = Border.BorderBrushProperty;
                // A static resource is resolved once, here at build time, so a later replacement
                // of GreyBlue300 does not repaint this border.
                var radioBorderBrush = new StaticResourceExtension("GreyBlue300").ProvideValue(context);
                context.ProvideTargetProperty = null;
                radioBorder.SetValue(Border.BorderBrushProperty, radioBorderBrush, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)radioBorder).EndInit();

                // The stack fills the Star column but is left-aligned and vertically centred, so a
                // short name and description do not stretch across the row.
                var detailsPanel = new StackPanel();
                ((ISupportInitialize)detailsPanel).BeginInit();
                layoutGrid.Children.Add(detailsPanel);
                context.PushParent(detailsPanel);
                detailsPanel.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                detailsPanel.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                detailsPanel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                var headerText = new TextBlock();
                ((ISupportInitialize)headerText).BeginInit();
                detailsPanel.Children.Add(headerText);
                context.PushParent(headerText);
                headerText.Classes.Add("dark");
                headerText.SetValue(TextBlock.FontWeightProperty, FontWeight.SemiBold, BindingPriority.Template);
                // The binding reads the plan name from the data context through a
                // property-changed-aware accessor. The header text therefore updates whenever the
                // source raises PropertyChanged for that property.
                var headerBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(XamlIlHelpers.PricingPlanNamePropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var providedHeaderBinding = headerBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                headerText.Bind(TextBlock.TextProperty, providedHeaderBinding);
                headerText.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)headerText).EndInit();

                // Inside the stack this block sits below the header. Wrapping lets a long
                // description grow downward within the Star column instead of pushing the price
                // columns aside.
                var descriptionText = new TextBlock();
                ((ISupportInitialize)descriptionText).BeginInit();
                detailsPanel.Children.Add(descriptionText);
                context.PushParent(descriptionText);
                // The classes "lighter" and "discrete" have no effect on their own; they only let
                // styles select this block.
                descriptionText.Classes.Add("lighter");
                descriptionText.Classes.Add("discrete");
                var descriptionBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(XamlIlHelpers.PricingPlanDescriptionPropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var providedDescriptionBinding = descriptionBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                descriptionText.Bind(TextBlock.TextProperty, providedDescriptionBinding);
                descriptionText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
                descriptionText.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                descriptionText.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)descriptionText).EndInit();

                // The badge is shown only while the bound IsCurrentPlan value is true. A hidden
                // element takes no space in the stack, so the description then sits at the bottom.
                var currentPlanBadge = new Border();
                ((ISupportInitialize)currentPlanBadge).BeginInit();
                detailsPanel.Children.Add(currentPlanBadge);
                context.PushParent(currentPlanBadge);
                currentPlanBadge.SetValue(Grid.RowProperty, 2, BindingPriority.Template);
                currentPlanBadge.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                currentPlanBadge.SetValue(Layoutable.MarginProperty, new Thickness(0, 12, 0, 0), BindingPriority.Template);
                var badgeVisibilityBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(XamlIlHelpers.PricingPlanIsCurrentPlanPropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = Visual.IsVisibleProperty;
                var providedBadgeVisibilityBinding = badgeVisibilityBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                currentPlanBadge.Bind(Visual.IsVisibleProperty, providedBadgeVisibilityBinding);
                // A radius of 100 is far larger than the badge's height, so both ends are fully
                // rounded into a pill. The 12-pixel top margin separates it from the description.
                currentPlanBadge.SetValue(Border.CornerRadiusProperty, new CornerRadius(100, 100, 100, 100), BindingPriority.Template);
                currentPlanBadge.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 0), BindingPriority.Template);
                currentPlanBadge.SetValue(Decorator.PaddingProperty, new Thickness(12, 4, 12, 4), BindingPriority.Template);
                currentPlanBadge.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                context.ProvideTargetProperty = Border.BackgroundProperty;
                var badgeBackground = new StaticResourceExtension("Orange100").ProvideValue(context);
                context.ProvideTargetProperty = null;
                currentPlanBadge.SetValue(Border.BackgroundProperty, badgeBackground, BindingPriority.Template);

                var currentPlanText = new TextBlock();
                ((ISupportInitialize)currentPlanText).BeginInit();
                currentPlanBadge.Child = currentPlanText;
                context.PushParent(currentPlanText);
                context.ProvideTargetProperty = TextBlock.ForegroundProperty;
                var badgeForeground = new StaticResourceExtension("Orange700").ProvideValue(context);
                context.ProvideTargetProperty = null;
                currentPlanText.SetValue(TextBlock.ForegroundProperty, badgeForeground, BindingPriority.Template);
                currentPlanText.SetValue(TextBlock.FontSizeProperty, 14d, BindingPriority.Template);
                // The localized label is read once when the template is built and set as a plain
                // value, not bound. A later change to Pricing.CurrentPlan does not update this
                // text unless the template is built again.
                currentPlanText.SetValue(TextBlock.TextProperty, Pricing.CurrentPlan, BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)currentPlanText).EndInit();
                // Pops close the badge and then the details stack in reverse order of their
                // pushes, and EndInit runs only after each element's children are complete.
                context.PopParent();
                ((ISupportInitialize)currentPlanBadge).EndInit();
                context.PopParent();
                ((ISupportInitialize)detailsPanel).EndInit();

                // The price stack sits in the fixed 100-pixel column 4 and lays its two texts out
                // side by side.
                var pricePanel = new StackPanel();
                ((ISupportInitialize)pricePanel).BeginInit();
                layoutGrid.Children.Add(pricePanel);
                context.PushParent(pricePanel);
                pricePanel.SetValue(Grid.ColumnProperty, 4, BindingPriority.Template);
                pricePanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
                pricePanel.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                // Unlike the other elements, its vertical alignment follows the templated
                // control's VerticalContentAlignment, so the control decides where the price sits
                // in the row.
                pricePanel.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty).ProvideValue());

                var priceText = new TextBlock();
                ((ISupportInitialize)priceText).BeginInit();
                pricePanel.Children.Add(priceText);
                context.PushParent(priceText);
                var priceBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(XamlIlHelpers.PricingPlanPricePropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var providedPriceBinding = priceBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                priceText.Bind(TextBlock.TextProperty, providedPriceBinding);
                // The price uses an 18.5 size and semi-bold weight, which makes it the largest
                // text in the row.
                priceText.SetValue(TextBlock.FontSizeProperty, 18.5, BindingPriority.Template);
                priceText.SetValue(TextBlock.FontWeightProperty, FontWeight.SemiBold, BindingPriority.Template);
                priceText.Classes.Add("dark");
                context.PopParent();
                ((ISupportInitialize)priceText).EndInit();

                var periodText = new TextBlock();
                ((ISupportInitialize)periodText).BeginInit();
                pricePanel.Children.Add(periodText);
                context.PushParent(periodText);
                var periodBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(XamlIlHelpers.PricingPlanIntervalPropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var providedPeriodBinding = periodBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                periodText.Bind(TextBlock.TextProperty, providedPeriodBinding);
                // Bottom alignment with a 2-pixel bottom margin and a 3-pixel left gap puts the
                // smaller interval text low, beside the foot of the larger price.
                periodText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);
                periodText.Classes.Add("dark");
                periodText.SetValue(Layoutable.MarginProperty, new Thickness(3, 0, 0, 2), BindingPriority.Template);
                context.PopParent();
                ((ISupportInitialize)periodText).EndInit();
                context.PopParent();
                ((ISupportInitialize)pricePanel).EndInit();

                // The crossed-out earlier price goes in Auto column 3, directly left of the price
                // column. Its width follows the text, and the 6-pixel right margin separates it
                // from the price.
                var strikethroughText = new TextBlock();
                ((ISupportInitialize)strikethroughText).BeginInit();
                layoutGrid.Children.Add(strikethroughText);
                context.PushParent(strikethroughText);
                var strikethroughBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(XamlIlHelpers.PricingPlanPriceBeforeDiscountPropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                context.ProvideTargetProperty = TextBlock.TextProperty;
                var providedStrikethroughBinding = strikethroughBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                strikethroughText.Bind(TextBlock.TextProperty, providedStrikethroughBinding);
                strikethroughText.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Strikethrough, BindingPriority.Template);
                strikethroughText.SetValue(Layoutable.MarginProperty, new Thickness(0, 2, 6, 0), BindingPriority.Template);
                strikethroughText.SetValue(Grid.ColumnProperty, 3, BindingPriority.Template);
                // Top alignment with a 2-pixel top margin places it near the top of the row,
                // independent of the price stack's alignment.
                strikethroughText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, BindingPriority.Template);
                strikethroughText.SetValue(TextBlock.FontSizeProperty, 16d, BindingPriority.Template);
                strikethroughText.Classes.Add("lighter");
                strikethroughText.Classes.Add("discrete");
                context.PopParent();
                ((ISupportInitialize)strikethroughText).EndInit();
                // The last pops close the grid and then the root, which returns the context's
                // parent stack to its starting depth before the Border is returned.
                context.PopParent();
                ((ISupportInitialize)layoutGrid).EndInit();
                context.PopParent();
                ((ISupportInitialize)root).EndInit();
                return root;
            }
        }
    }
}

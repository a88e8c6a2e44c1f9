/*
 * Builds the visual tree of a pricing card's template. The tree is a named border holding a
 * three-row grid: a header stack (title, struck-through price and a two-part current price), then
 * a bottom row holding either a buy button or a current-plan badge. Build_1 takes the context from
 * CreateContext and walks the tree depth-first: for each element it calls BeginInit, attaches it
 * to its parent, pushes it, sets its properties and bindings, then pops it and calls EndInit, so
 * inner elements finish before their containers. Every compiled binding reads from the templated
 * parent, which must be a PricingCard because each getter casts to that type. SetStyleValue is the
 * shared helper for values that may arrive either as a binding or as a plain object.
 */
using System;
using Avalonia;

namespace CompiledAvaloniaXaml
{
    using System;
    using System.ComponentModel;

    public partial class AppStyles
    {
        private partial class XamlClosure_64
        {
            /// <summary>
            /// Returns the finished root Border typed as object. The service provider is only
            /// handed to CreateContext, and the returned pRoot is used for the rest of the build:
            /// IntermediateRoot, the PushParent and PopParent pairs, AvaloniaNameScope and
            /// ProvideTargetProperty.
            /// </summary>
            public static object Build_1(IServiceProvider serviceProvider)
            {
                var pRoot = CreateContext(serviceProvider);
                // The root is stored on the context before anything else, so it is in place for
                // every later ProvideValue(pRoot) call; root and backgroundBorder below are the
                // same object under two static types.
                pRoot.IntermediateRoot = new global::Avalonia.Controls.Border();
                var root = pRoot.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)root).BeginInit();
                var backgroundBorder = (global::Avalonia.Controls.Border)root;
                // Each PushParent in this method is paired with exactly one later PopParent,
                // nested the same way as the element tree, so the pairs must stay balanced when
                // elements are added or removed.
                pRoot.PushParent(backgroundBorder);
                backgroundBorder.Name = "PART_BackgroundBorder";
                // Setting Name alone does not put the element in the name scope; this Register
                // call is what makes it findable there as PART_BackgroundBorder, so the string
                // must match in both lines.
                pRoot.AvaloniaNameScope.Register("PART_BackgroundBorder", backgroundBorder);
                // These five TemplateBindings forward the card's own Padding, BorderBrush,
                // BorderThickness, Background and CornerRadius to this border, so setting them on
                // the card restyles the outer frame; ProvideValue turns each TemplateBinding into
                // the object that Bind accepts.
                backgroundBorder.Bind(global::Avalonia.Controls.Decorator.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                backgroundBorder.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                backgroundBorder.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                backgroundBorder.Bind(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                backgroundBorder.Bind(global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue(), null);
                var grid = new global::Avalonia.Controls.Grid();
                ((global::System.ComponentModel.ISupportInitialize)grid).BeginInit();
                // The grid is attached as the border's Child before it is pushed; every control
                // below follows the same order, attach, then push, then configure, while the two
                // Runs are the exception.
                backgroundBorder.Child = grid;
                pRoot.PushParent(grid);
                var rowDefinitions = new global::Avalonia.Controls.RowDefinitions();
                // Capacity matches the three rows added next, so the list does not need to grow
                // while it is filled.
                rowDefinitions.Capacity = 3;
                // Rows are Auto, a fixed zero-pixel row and a one-star row: row 0 sizes to the
                // header, row 1 takes no height, and row 2 takes all remaining height and holds
                // the button and the badge. The header sets no Grid.Row, so it stays in row 0.
                rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Pixel)));
                rowDefinitions.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                grid.RowDefinitions = rowDefinitions;
                var gridChildren = grid.Children;
                var headerPanel = new global::Avalonia.Controls.StackPanel();
                ((global::System.ComponentModel.ISupportInitialize)headerPanel).BeginInit();
                gridChildren.Add(headerPanel);
                pRoot.PushParent(headerPanel);
                var headerChildren = headerPanel.Children;
                var titleText = new global::Avalonia.Controls.TextBlock();
                ((global::System.ComponentModel.ISupportInitialize)titleText).BeginInit();
                headerChildren.Add(titleText);
                pRoot.PushParent(titleText);
                // Title is read from the templated parent through a property-changed accessor and
                // passed through ToUppercase before it reaches Text; the null setter in
                // ClrPropertyInfo means the binding only reads and never writes back to the card.
                var titleBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Title", o => ((global::Renroza.Views.PricingCard)o).Title, null, typeof(string)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build()) { Converter = global::Renroza.Views.Converters.ToUppercase };
                // ProvideTargetProperty is set just for this ProvideValue call and reset to null
                // right after; the same set, provide and reset steps surround every markup
                // extension in this method, so no extension sees the target of a previous element.
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
                var titleValue = titleBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                titleText.Bind(global::Avalonia.Controls.TextBlock.TextProperty, titleValue, null);
                // The title color comes from the card's own TitleForegroundProperty, not from the
                // general Foreground that the price runs use.
                titleText.Bind(global::Avalonia.Controls.TextBlock.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Renroza.Views.PricingCard.TitleForegroundProperty).ProvideValue(), null);
                // Fixed values in this tree are set at Style priority rather than as local values,
                // so a local value set on these elements elsewhere still takes precedence over
                // them.
                titleText.SetValue(global::Avalonia.Controls.TextBlock.TextWrappingProperty, global::Avalonia.Media.TextWrapping.Wrap, global::Avalonia.Data.BindingPriority.Style);
                titleText.SetValue(global::Avalonia.Controls.TextBlock.LetterSpacingProperty, 1d, global::Avalonia.Data.BindingPriority.Style);
                titleText.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                titleText.SetValue(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                // The title uses size 16 with one unit of letter spacing and wraps. It is centered
                // both as a block and line by line, so a long title breaks onto several centered
                // lines.
                titleText.SetValue(global::Avalonia.Controls.TextBlock.FontSizeProperty, 16d, global::Avalonia.Data.BindingPriority.Style);
                // Popping before EndInit keeps each element's EndInit after all of its own
                // settings and children are in place.
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)titleText).EndInit();
                // A horizontal stack that places the struck-through price and the current price
                // side by side in the header.
                var pricePanel = new global::Avalonia.Controls.StackPanel();
                ((global::System.ComponentModel.ISupportInitialize)pricePanel).BeginInit();
                headerChildren.Add(pricePanel);
                pRoot.PushParent(pricePanel);
                // Thickness runs left, top, right, bottom: 24 units above and 28 below separate
                // the price row from the title and from whatever follows in the grid.
                pricePanel.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0, 24, 0, 28), global::Avalonia.Data.BindingPriority.Style);
                pricePanel.SetValue(global::Avalonia.Controls.StackPanel.OrientationProperty, global::Avalonia.Layout.Orientation.Horizontal, global::Avalonia.Data.BindingPriority.Style);
                pricePanel.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                var priceChildren = pricePanel.Children;
                var originalPriceText = new global::Avalonia.Controls.TextBlock();
                ((global::System.ComponentModel.ISupportInitialize)originalPriceText).BeginInit();
                priceChildren.Add(originalPriceText);
                pRoot.PushParent(originalPriceText);
                // The previous price is struck through and colored by the card's
                // DiscountedForegroundProperty. It also carries the discrete and lighter classes,
                // so styles can target it by class.
                originalPriceText.SetValue(global::Avalonia.Controls.TextBlock.TextDecorationsProperty, global::Avalonia.Media.TextDecorations.Strikethrough, global::Avalonia.Data.BindingPriority.Style);
                originalPriceText.Bind(global::Avalonia.Controls.TextBlock.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Renroza.Views.PricingCard.DiscountedForegroundProperty).ProvideValue(), null);
                originalPriceText.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                originalPriceText.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                originalPriceText.SetValue(global::Avalonia.Controls.TextBlock.FontSizeProperty, 18d, global::Avalonia.Data.BindingPriority.Style);
                originalPriceText.Classes.Add("discrete");
                originalPriceText.Classes.Add("lighter");
                // Margin 0,4,6,0 moves this 18-unit text 4 units down and leaves a 6-unit gap
                // before the 25-unit currency run of the current price.
                originalPriceText.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0, 4, 6, 0), global::Avalonia.Data.BindingPriority.Style);
                // The struck-through text is bound to the card's Price property as is, with no
                // converter, unlike the title.
                var priceBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Price", o => ((global::Renroza.Views.PricingCard)o).Price, null, typeof(string)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
                var priceValue = priceBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                originalPriceText.Bind(global::Avalonia.Controls.TextBlock.TextProperty, priceValue, null);
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)originalPriceText).EndInit();
                // The current price is built from inlines instead of a single Text value, so its
                // parts can differ in size and weight.
                var currentPriceText = new global::Avalonia.Controls.TextBlock();
                ((global::System.ComponentModel.ISupportInitialize)currentPriceText).BeginInit();
                priceChildren.Add(currentPriceText);
                pRoot.PushParent(currentPriceText);
                currentPriceText.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                // currencyInlines and numberInlines both refer to the same Inlines collection, so
                // the order of the Add calls sets the reading order: currency run, a literal
                // space, then number run. With CurrencyPrice "A" and NumberPrice "12", the block
                // reads "A 12".
                var currencyInlines = currentPriceText.Inlines;
                var currencyRun = new global::Avalonia.Controls.Documents.Run();
                ((global::System.ComponentModel.ISupportInitialize)currencyRun).BeginInit();
                // Unlike the controls above, each Run is configured while detached and is only
                // added to the inlines after its own EndInit.
                pRoot.PushParent(currencyRun);
                var currencyBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("CurrencyPrice", o => ((global::Renroza.Views.PricingCard)o).CurrencyPrice, null, typeof(string)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.Documents.Run.TextProperty;
                var currencyValue = currencyBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                currencyRun.Bind(global::Avalonia.Controls.Documents.Run.TextProperty, currencyValue, null);
                // Both runs take their color from the card's Foreground through a TemplateBinding.
                // The currency run is larger and DemiBold at 25 units, while the number run stays
                // at 17 units with normal weight.
                currencyRun.Bind(global::Avalonia.Controls.Documents.TextElement.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue(), null);
                currencyRun.SetValue(global::Avalonia.Controls.Documents.TextElement.FontSizeProperty, 25d, global::Avalonia.Data.BindingPriority.Style);
                currencyRun.SetValue(global::Avalonia.Controls.Documents.TextElement.FontWeightProperty, global::Avalonia.Media.FontWeight.DemiBold, global::Avalonia.Data.BindingPriority.Style);
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)currencyRun).EndInit();
                currencyInlines.Add(currencyRun);
                // The string overload adds a plain space between the two bound runs, so their
                // values never touch.
                currentPriceText.Inlines.Add(" ");
                var numberInlines = currentPriceText.Inlines;
                var numberRun = new global::Avalonia.Controls.Documents.Run();
                ((global::System.ComponentModel.ISupportInitialize)numberRun).BeginInit();
                pRoot.PushParent(numberRun);
                var numberBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("NumberPrice", o => ((global::Renroza.Views.PricingCard)o).NumberPrice, null, typeof(string)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.Documents.Run.TextProperty;
                var numberValue = numberBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                numberRun.Bind(global::Avalonia.Controls.Documents.Run.TextProperty, numberValue, null);
                // Baseline alignment keeps the 17-unit number on the same text baseline as the
                // 25-unit currency run beside it.
                numberRun.SetValue(global::Avalonia.Controls.Documents.Inline.BaselineAlignmentProperty, global::Avalonia.Media.BaselineAlignment.Baseline, global::Avalonia.Data.BindingPriority.Style);
                numberRun.Bind(global::Avalonia.Controls.Documents.TextElement.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue(), null);
                numberRun.SetValue(global::Avalonia.Controls.Documents.TextElement.FontSizeProperty, 17d, global::Avalonia.Data.BindingPriority.Style);
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)numberRun).EndInit();
                numberInlines.Add(numberRun);
                // These three pops close the current price, the price panel and the header, from
                // inner to outer, and each is followed by that element's EndInit.
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)currentPriceText).EndInit();
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)pricePanel).EndInit();
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)headerPanel).EndInit();
                var buyButton = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)buyButton).BeginInit();
                gridChildren.Add(buyButton);
                pRoot.PushParent(buyButton);
                // Content is typed object, so the card can supply text or any other content for
                // the button. It goes through SetStyleValue, which binds when ProvideValue returns
                // a binding and otherwise stores the value at Style priority.
                var contentBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("BuyButtonText", o => ((global::Renroza.Views.PricingCard)o).BuyButtonText, null, typeof(object)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                var contentValue = contentBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                SetStyleValue(buyButton, global::Avalonia.Controls.ContentControl.ContentProperty, contentValue);
                // Not() inverts ShowAsCurrent, so the button is visible only while the card is not
                // marked current. The badge below binds the same property without Not, so with
                // ShowAsCurrent true the button hides and the badge shows, and with false the
                // reverse.
                var buyVisibleBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).Not().TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("ShowAsCurrent", o => ((global::Renroza.Views.PricingCard)o).ShowAsCurrent, null, typeof(bool)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Visual.IsVisibleProperty;
                var buyVisibleValue = buyVisibleBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                buyButton.Bind(global::Avalonia.Visual.IsVisibleProperty, buyVisibleValue, null);
                // In the star row, the button is pinned to the bottom and centered, at least 120
                // units wide, and carries the pill and solid classes for styles to match.
                buyButton.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Bottom, global::Avalonia.Data.BindingPriority.Style);
                buyButton.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                buyButton.Classes.Add("pill");
                buyButton.Classes.Add("solid");
                buyButton.SetValue(global::Avalonia.Controls.Grid.RowProperty, 2, global::Avalonia.Data.BindingPriority.Style);
                buyButton.SetValue(global::Avalonia.Layout.Layoutable.MinWidthProperty, 120d, global::Avalonia.Data.BindingPriority.Style);
                // The command is the card's own Command, so the page that lists the cards decides
                // what buying a plan does.
                var commandBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Command", o => ((global::Renroza.Views.PricingCard)o).Command, null, typeof(global::System.Windows.Input.ICommand)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandProperty;
                var commandValue = commandBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                buyButton.Bind(global::Avalonia.Controls.Button.CommandProperty, commandValue, null);
                // CommandParameter is the card's Product, typed object, so the shared Command
                // receives the specific card's Product when its button is pressed. The result may
                // be a binding or a plain value, which is why it goes through SetStyleValue.
                var productBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Product", o => ((global::Renroza.Views.PricingCard)o).Product, null, typeof(object)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandParameterProperty;
                var productValue = productBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                SetStyleValue(buyButton, global::Avalonia.Controls.Button.CommandParameterProperty, productValue);
                // This style sits in the button's own Styles and matches Button elements with
                // class solid, which this button has. Its padding of 24,7,24,7 equals the badge's
                // padding set below, so both row-2 items have the same inner spacing.
                var buyButtonStyles = buyButton.Styles;
                var solidStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Button)), "solid"), };
                solidStyle.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = new global::Avalonia.Thickness(24, 7, 24, 7), });
                buyButtonStyles.Add(solidStyle);
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)buyButton).EndInit();
                // The badge shares grid row 2 with the button; only its visibility binding, the
                // opposite of the button's, decides which of the two appears.
                var currentPlanBorder = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)currentPlanBorder).BeginInit();
                gridChildren.Add(currentPlanBorder);
                pRoot.PushParent(currentPlanBorder);
                // The badge background is the resource stored under Orange100. As a static
                // resource, it is looked up once while this template is built and is not tracked
                // afterwards.
                var backgroundResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Orange100");
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.Border.BackgroundProperty;
                var backgroundValue = backgroundResource.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                SetStyleValue(currentPlanBorder, global::Avalonia.Controls.Border.BackgroundProperty, backgroundValue);
                // The corner radius is 100 on every corner with a zero border thickness. The
                // badge's height, 7 units of padding above and below plus one line of text, is far
                // below 200, so the radius exceeds half its height.
                currentPlanBorder.SetValue(global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.CornerRadius(100, 100, 100, 100), global::Avalonia.Data.BindingPriority.Style);
                currentPlanBorder.SetValue(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Style);
                var borderBrushResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Orange200");
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.Border.BorderBrushProperty;
                var borderBrushValue = borderBrushResource.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                SetStyleValue(currentPlanBorder, global::Avalonia.Controls.Border.BorderBrushProperty, borderBrushValue);
                currentPlanBorder.SetValue(global::Avalonia.Controls.Decorator.PaddingProperty, new global::Avalonia.Thickness(24, 7, 24, 7), global::Avalonia.Data.BindingPriority.Style);
                // The badge is placed in row 2 with no vertical alignment set, unlike the button,
                // which is pinned to Bottom in the same cell.
                currentPlanBorder.SetValue(global::Avalonia.Controls.Grid.RowProperty, 2, global::Avalonia.Data.BindingPriority.Style);
                var currentVisibleBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1).TemplatedParent().Property(new global::Avalonia.Data.Core.ClrPropertyInfo("ShowAsCurrent", o => ((global::Renroza.Views.PricingCard)o).ShowAsCurrent, null, typeof(bool)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                pRoot.ProvideTargetProperty = global::Avalonia.Visual.IsVisibleProperty;
                var currentVisibleValue = currentVisibleBinding.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                currentPlanBorder.Bind(global::Avalonia.Visual.IsVisibleProperty, currentVisibleValue, null);
                currentPlanBorder.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                var currentPlanText = new global::Avalonia.Controls.TextBlock();
                ((global::System.ComponentModel.ISupportInitialize)currentPlanText).BeginInit();
                currentPlanBorder.Child = currentPlanText;
                pRoot.PushParent(currentPlanText);
                // Text is read once from Pricing.CurrentPlan and set at Style priority rather than
                // bound, so later changes to that value do not reach this badge.
                currentPlanText.SetValue(global::Avalonia.Controls.TextBlock.TextProperty, global::Renroza.Core.Localization.Pricing.CurrentPlan, global::Avalonia.Data.BindingPriority.Style);
                // Orange700 colors the badge text, resolved once like the two other static
                // resources. Vertical centering keeps the text in the middle of the symmetric
                // 7-unit padding.
                var foregroundResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Orange700");
                pRoot.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                var foregroundValue = foregroundResource.ProvideValue(pRoot);
                pRoot.ProvideTargetProperty = null;
                SetStyleValue(currentPlanText, global::Avalonia.Controls.TextBlock.ForegroundProperty, foregroundValue);
                currentPlanText.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Style);
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)currentPlanText).EndInit();
                // The closing pops run badge, grid, then the root border, each followed by its
                // EndInit; after the last one, the whole tree is initialized and is returned.
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)currentPlanBorder).EndInit();
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)grid).EndInit();
                pRoot.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)root).EndInit();
                return root;
            }

            /// <summary>
            /// Chooses between a binding and a plain assignment. An IBinding result from a markup
            /// extension is attached with Bind and no anchor. Anything else, such as a resolved
            /// resource, is set at Style priority to match the other fixed values in the tree.
            /// </summary>
            private static void SetStyleValue(global::Avalonia.AvaloniaObject target, global::Avalonia.AvaloniaProperty property, object value)
            {
                // A null value is not an IBinding, so it falls through to SetValue and is stored
                // as null at Style priority.
                if (value is global::Avalonia.Data.IBinding binding)
                {
                    target.Bind(property, binding, null);
                }
                else
                {
                    target.SetValue(property, value, global::Avalonia.Data.BindingPriority.Style);
                }
            }
        }
    }
}

/*
 * Builds a set of Avalonia styles in code and appends them to the `Styles` collection passed in,
 * resolving named resources such as brushes and sizes as it goes. It adds eight top-level styles,
 * for tooltips, `item` check boxes, `lasso` rectangles, `moreOptions` buttons, `card` borders,
 * `noStyle`/`nostyle` list boxes, `discrete` scroll viewers and `auto` progress bars. Several of
 * these contain nested styles for template parts or interaction states. A shared parent stack on
 * the context is pushed before each object whose values are resolved through the context and
 * popped before that object is attached. After the last style is added, the method finishes the
 * context's name scope.
 */
namespace CompiledAvaloniaXaml
{
    using System;

    public partial class AppStyles
    {
        /// <summary>
        /// Only calls `Add` on `obj` and never clears it, so any styles already in the collection
        /// stay ahead of these eight. `serviceProvider` is handed to the context, which every
        /// `ProvideValue` and converter call below receives. This gives static resource lookups the
        /// surroundings of the styles being built.
        /// </summary>
        public static void PopulateStyles(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles obj) {
            // The context carries the `avares` URI as its base location and the extra namespace
            // info object, and it is passed to every resource lookup and type conversion in this
            // method.
            var xamlIlContext = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { StylesNamespaceInfo.Singleton }, "avares://Notepan/Styles/Styles.axaml");
            // Both the root and the intermediate root are the collection being filled, so any
            // lookup that walks up to the root stops at this `Styles` instance.
            xamlIlContext.RootObject = obj;
            xamlIlContext.IntermediateRoot = obj;
            var styles = obj;
            // The collection is the bottom of the parent stack. Every later push sits above it,
            // each push is matched by a pop before its object is added to its own parent, and this
            // entry is the last to be popped, just before the name scope is finished.
            xamlIlContext.PushParent(styles);
            {
                // Tooltip style: it matches every `ToolTip` by type alone, with no class needed.
                var toolTipStyle = new global::Avalonia.Styling.Style();
                // Pushed because three setters below resolve static resources, and those lookups
                // see the chain of objects currently on the stack.
                xamlIlContext.PushParent(toolTipStyle);
                {
                    toolTipStyle.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ToolTip));
                    // The brush takes a packed ARGB value. `0xFFFFFFFF` has alpha 0xFF and all
                    // colour channels at 0xFF, so the tooltip background is fully opaque white.
                    toolTipStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFFFF) });
                    // Thickness order is left, top, right, bottom: 12 units of horizontal padding
                    // and 6 units of vertical padding inside the tooltip.
                    toolTipStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = new global::Avalonia.Thickness(12, 6, 12, 6) });
                    toolTipStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.MarginProperty, Value = new global::Avalonia.Thickness(0, 0, 0, 0) });
                    // Caps tooltip width at 2000 device-independent units, so a tooltip only stops
                    // growing sideways once its content passes that width.
                    toolTipStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.MaxWidthProperty, Value = 2000d });
                    {
                        // A setter whose value comes from a resource follows a fixed order: create
                        // it, push it, set its property, resolve the value, pop it, then add it to
                        // its style. Adding it before popping would leave the stack unbalanced for
                        // the next lookup.
                        var borderBrushSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(borderBrushSetter);
                        borderBrushSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                        // `ProvideValue` resolves the `ControlBorderBrush` key at population time
                        // and stores the resulting object in the setter. The setter therefore
                        // holds whatever the key maps to when this method runs, and an
                        // unresolvable key surfaces here rather than when the style applies.
                        borderBrushSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlBorderBrush").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        toolTipStyle.Add(borderBrushSetter);
                    }
                    {
                        var foregroundSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(foregroundSetter);
                        foregroundSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                        foregroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        toolTipStyle.Add(foregroundSetter);
                    }
                    {
                        var fontSizeSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(fontSizeSetter);
                        fontSizeSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty;
                        // The font size comes from the resource keyed `M`, so changing that one
                        // resource resizes tooltip text along with anything else that uses the
                        // key.
                        fontSizeSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("M").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        toolTipStyle.Add(fontSizeSetter);
                    }
                    toolTipStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, Value = new global::Avalonia.CornerRadius(8, 8, 8, 8) });
                    toolTipStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, Value = new global::Avalonia.Thickness(1, 1, 1, 1) });
                }
                xamlIlContext.PopParent();
                styles.Add(toolTipStyle);
            }
            {
                // Style for check boxes carrying the `item` class. Plain `CheckBox` controls
                // without the class are not affected.
                var itemCheckBoxStyle = new global::Avalonia.Styling.Style();
                xamlIlContext.PushParent(itemCheckBoxStyle);
                {
                    // `Class` wraps `OfType`, so the selector requires both the `CheckBox` type
                    // and the `item` class.
                    itemCheckBoxStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.CheckBox)), "item");
                    {
                        var foregroundSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(foregroundSetter);
                        foregroundSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                        // The `item` check boxes use `ControlForegroundLighter` instead of the
                        // tooltip's `ControlForeground`, so the two keys can be tuned separately.
                        foregroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForegroundLighter").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        itemCheckBoxStyle.Add(foregroundSetter);
                    }
                    itemCheckBoxStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = new global::Avalonia.Thickness(10, 10, 10, 10) });
                    // With a corner radius of 20 on every corner, any box up to 40 units tall gets
                    // fully rounded ends.
                    itemCheckBoxStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, Value = new global::Avalonia.CornerRadius(20, 20, 20, 20) });
                    // Clearing `Content` and hiding the template's named content presenter just
                    // below work together. The check box renders only its box and background, even
                    // if content was assigned elsewhere, because a local value outranks this style
                    // setter.
                    itemCheckBoxStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.ContentControl.ContentProperty, Value = null });
                    {
                        // This nested style resolves no resources, so it is never pushed onto the
                        // parent stack. Its selector is `^ /template/
                        // ContentPresenter#PART_ContentPresenter`: the presenter with that name
                        // inside the template of a check box matched by the enclosing style.
                        var contentPresenterStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Name(
                            global::Avalonia.Styling.Selectors.OfType(
                                global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)),
                                typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                            "PART_ContentPresenter")
                            };
                        // Hiding the presenter removes it from layout and rendering. This holds
                        // even when `Content` is set locally, which would override the null from
                        // the setter above.
                        contentPresenterStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.IsVisibleProperty, Value = false });
                        itemCheckBoxStyle.Add(contentPresenterStyle);
                    }
                    {
                        var hoverStyle = new global::Avalonia.Styling.Style();
                        xamlIlContext.PushParent(hoverStyle);
                        {
                            // Two alternatives joined by `Or`: the `Border` named
                            // `PART_BackgroundBorder` in the template, when the check box has
                            // either the `:pointerover` or the `:pressed` pseudo-class. Both
                            // states therefore share one background.
                            hoverStyle.Selector = global::Avalonia.Styling.Selectors.Or(
                                global::Avalonia.Styling.Selectors.Name(
                                    global::Avalonia.Styling.Selectors.OfType(
                                        global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")),
                                        typeof(global::Avalonia.Controls.Border)),
                                    "PART_BackgroundBorder"),
                                global::Avalonia.Styling.Selectors.Name(
                                    global::Avalonia.Styling.Selectors.OfType(
                                        global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed")),
                                        typeof(global::Avalonia.Controls.Border)),
                                    "PART_BackgroundBorder"));
                            {
                                var backgroundSetter = new global::Avalonia.Styling.Setter();
                                xamlIlContext.PushParent(backgroundSetter);
                                // The setter uses `Border.BackgroundProperty` because the target
                                // of this nested selector is the template's `Border`, not the
                                // check box itself.
                                backgroundSetter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                backgroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ItemCheckBoxPointerover").ProvideValue(xamlIlContext);
                                xamlIlContext.PopParent();
                                hoverStyle.Add(backgroundSetter);
                            }
                        }
                        xamlIlContext.PopParent();
                        itemCheckBoxStyle.Add(hoverStyle);
                    }
                }
                xamlIlContext.PopParent();
                styles.Add(itemCheckBoxStyle);
            }
            {
                // Style for `Rectangle` shapes with the `lasso` class. Its outline and fill both
                // come from accent resources.
                var lassoStyle = new global::Avalonia.Styling.Style();
                xamlIlContext.PushParent(lassoStyle);
                {
                    lassoStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Shapes.Rectangle)), "lasso");
                    {
                        var strokeSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(strokeSetter);
                        strokeSetter.Property = global::Avalonia.Controls.Shapes.Shape.StrokeProperty;
                        strokeSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Accent").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        lassoStyle.Add(strokeSetter);
                    }
                    // A stroke thickness of 1 gives a one-unit outline around the semi-transparent
                    // fill set below.
                    lassoStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Shapes.Shape.StrokeThicknessProperty, Value = 1d });
                    // With left and top alignment the rectangle is placed from its container's
                    // top-left corner at its own size, instead of stretching to fill or being
                    // centred.
                    lassoStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, Value = global::Avalonia.Layout.HorizontalAlignment.Left });
                    lassoStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Top });
                    // The rectangle starts hidden, so something outside these styles has to make
                    // it visible before it shows.
                    lassoStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.IsVisibleProperty, Value = false });
                    // Turning off hit testing lets pointer input pass through the rectangle to
                    // whatever lies under it, even while it is visible.
                    lassoStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Input.InputElement.IsHitTestVisibleProperty, Value = false });
                    {
                        var fillSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(fillSetter);
                        fillSetter.Property = global::Avalonia.Controls.Shapes.Shape.FillProperty;
                        fillSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("AccentSemiTransparent").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        lassoStyle.Add(fillSetter);
                    }
                }
                xamlIlContext.PopParent();
                styles.Add(lassoStyle);
            }
            {
                // Style for `Button` controls with the `moreOptions` class. It fixes their size,
                // look, content and font, and adds nested rules for an extra border class, active
                // states and a press effect.
                var moreOptionsStyle = new global::Avalonia.Styling.Style();
                xamlIlContext.PushParent(moreOptionsStyle);
                {
                    moreOptionsStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Button)), "moreOptions");
                    // `Cursor.Parse` maps the standard cursor name `Hand` to a cursor object when
                    // the style is built.
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Input.InputElement.CursorProperty, Value = global::Avalonia.Input.Cursor.Parse("Hand") });
                    // Together with the height below, this gives a fixed 36 by 28 button whatever
                    // its content measures.
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.WidthProperty, Value = 36d });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.HeightProperty, Value = 28d });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, Value = 24d });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = new global::Avalonia.Thickness(0, 0, 0, 0) });
                    // The margins of -20 above and below take 40 units off the layout size. The
                    // desired height is 28 - 20 - 20 = -12, which layout clamps to 0, so the
                    // button adds no height to its row. `ClipToBounds` is turned off further down
                    // so the part outside that slot still draws.
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.MarginProperty, Value = new global::Avalonia.Thickness(0, -20, 0, -20) });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, Value = new global::Avalonia.Thickness(1, 1, 1, 1) });
                    {
                        var foregroundSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(foregroundSetter);
                        foregroundSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                        foregroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        moreOptionsStyle.Add(foregroundSetter);
                    }
                    {
                        var cornerRadiusSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(cornerRadiusSetter);
                        cornerRadiusSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                        cornerRadiusSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlCornerRadius").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        moreOptionsStyle.Add(cornerRadiusSetter);
                    }
                    // `0xFFFFFF` packs alpha 0x00, so this border brush is fully transparent. The
                    // 1-unit border thickness set above still takes up space but is invisible
                    // until the `withBorder` nested style supplies a visible brush.
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFF) });
                    // The content is the literal string `ellipsis`, drawn with the font family
                    // resolved from the `FaLight` resource a few lines below.
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.ContentControl.ContentProperty, Value = "ellipsis" });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.ClipToBoundsProperty, Value = false });
                    {
                        var fontFamilySetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(fontFamilySetter);
                        fontFamilySetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty;
                        // The font family is looked up by resource key like the other shared
                        // values, so the button text follows that resource and not a font named
                        // here.
                        fontFamilySetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("FaLight").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        moreOptionsStyle.Add(fontFamilySetter);
                    }
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Center });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty, Value = global::Avalonia.Layout.HorizontalAlignment.Center });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Center });
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFFFF) });
                    // Only transitions already assigned by the style need to be present when
                    // `RenderTransform` changes. The duration is 1,000,000 ticks; at 100 ns per
                    // tick that is 0.1 s, so the `scale(0.9)` press effect below animates in and
                    // out over a tenth of a second.
                    moreOptionsStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Animation.Animatable.TransitionsProperty, Value = new global::Avalonia.Animation.Transitions { new global::Avalonia.Animation.TransformOperationsTransition() { Property = global::Avalonia.Visual.RenderTransformProperty, Duration = global::System.TimeSpan.FromTicks(1000000) } } });
                    {
                        var withBorderStyle = new global::Avalonia.Styling.Style();
                        xamlIlContext.PushParent(withBorderStyle);
                        {
                            // `^.withBorder` matches a `moreOptions` button that also has the
                            // `withBorder` class. It replaces the transparent border brush with
                            // `ControlBorderBrush`.
                            withBorderStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), "withBorder");
                            {
                                var borderBrushSetter = new global::Avalonia.Styling.Setter();
                                xamlIlContext.PushParent(borderBrushSetter);
                                borderBrushSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                                borderBrushSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlBorderBrush").ProvideValue(xamlIlContext);
                                xamlIlContext.PopParent();
                                withBorderStyle.Add(borderBrushSetter);
                            }
                        }
                        xamlIlContext.PopParent();
                        moreOptionsStyle.Add(withBorderStyle);
                    }
                    {
                        var activeStyle = new global::Avalonia.Styling.Style();
                        xamlIlContext.PushParent(activeStyle);
                        {
                            // Targets the `ContentPresenter` inside the button's template, in any
                            // of three cases: the `:pointerover` pseudo-class, the `:pressed`
                            // pseudo-class, or the plain style class `dropdownOpen`. That last
                            // name has no colon, so it only matches when the class is added to the
                            // button's `Classes` collection.
                            activeStyle.Selector = global::Avalonia.Styling.Selectors.Or(
                                global::Avalonia.Styling.Selectors.OfType(
                                    global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")),
                                    typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                                global::Avalonia.Styling.Selectors.OfType(
                                    global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed")),
                                    typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                                global::Avalonia.Styling.Selectors.OfType(
                                    global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), "dropdownOpen")),
                                    typeof(global::Avalonia.Controls.Presenters.ContentPresenter)));
                            {
                                var backgroundSetter = new global::Avalonia.Styling.Setter();
                                xamlIlContext.PushParent(backgroundSetter);
                                // The setters use `ContentPresenter` properties because the
                                // selector targets the presenter. Background and border brush both
                                // use `Raven300`, so the border blends into the fill in these
                                // states.
                                backgroundSetter.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
                                backgroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Raven300").ProvideValue(xamlIlContext);
                                xamlIlContext.PopParent();
                                activeStyle.Add(backgroundSetter);
                            }
                            {
                                var borderBrushSetter = new global::Avalonia.Styling.Setter();
                                xamlIlContext.PushParent(borderBrushSetter);
                                borderBrushSetter.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty;
                                borderBrushSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Raven300").ProvideValue(xamlIlContext);
                                xamlIlContext.PopParent();
                                activeStyle.Add(borderBrushSetter);
                            }
                            {
                                var foregroundSetter = new global::Avalonia.Styling.Setter();
                                xamlIlContext.PushParent(foregroundSetter);
                                foregroundSetter.Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty;
                                // Foreground is set again to `ControlForeground` on the presenter,
                                // so the active states keep the same text colour as the button's
                                // resting setter.
                                foregroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(xamlIlContext);
                                xamlIlContext.PopParent();
                                activeStyle.Add(foregroundSetter);
                            }
                        }
                        xamlIlContext.PopParent();
                        moreOptionsStyle.Add(activeStyle);
                    }
                    {
                        var pressedStyle = new global::Avalonia.Styling.Style();
                        xamlIlContext.PushParent(pressedStyle);
                        {
                            // `^:pressed` applies to the button itself, not to a template part, so
                            // the transform below scales the whole button.
                            pressedStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed");
                            // `TransformConverter` parses the CSS-like text `scale(0.9)` with the
                            // invariant culture, so the decimal point reads the same on every
                            // locale. Visually the 36 by 28 button shrinks to 32.4 by 25.2 around
                            // its render origin. Render transforms do not change layout, so
                            // neighbouring elements do not move.
                            pressedStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.RenderTransformProperty, Value = new global::Avalonia.Media.TransformConverter().ConvertFrom(xamlIlContext, global::System.Globalization.CultureInfo.InvariantCulture, "scale(0.9)") });
                        }
                        xamlIlContext.PopParent();
                        moreOptionsStyle.Add(pressedStyle);
                    }
                }
                xamlIlContext.PopParent();
                styles.Add(moreOptionsStyle);
            }
            {
                // Style for `Border` elements with the `card` class: rounded corners, a one-unit
                // border taken from `ControlBorderBrush`, and an opaque white background.
                var cardStyle = new global::Avalonia.Styling.Style();
                xamlIlContext.PushParent(cardStyle);
                {
                    cardStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Border)), "card");
                    // A radius of 12 on all four corners. The border thickness of 1 on the next
                    // line keeps the outline thin against that curve.
                    cardStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Border.CornerRadiusProperty, Value = new global::Avalonia.CornerRadius(12, 12, 12, 12) });
                    cardStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Border.BorderThicknessProperty, Value = new global::Avalonia.Thickness(1, 1, 1, 1) });
                    {
                        var borderBrushSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(borderBrushSetter);
                        borderBrushSetter.Property = global::Avalonia.Controls.Border.BorderBrushProperty;
                        borderBrushSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlBorderBrush").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        cardStyle.Add(borderBrushSetter);
                    }
                    cardStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Border.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFFFF) });
                }
                xamlIlContext.PopParent();
                styles.Add(cardStyle);
            }
            {
                // List-box style with no resource lookups, so neither it nor its nested styles are
                // pushed onto the parent stack.
                var noStyleListStyle = new global::Avalonia.Styling.Style();
                {
                    // Two alternatives joined by `Or`, so either spelling of the class, `noStyle`
                    // or `nostyle`, applies the same rules.
                    noStyleListStyle.Selector = global::Avalonia.Styling.Selectors.Or(
                        global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ListBox)), "noStyle"),
                        global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ListBox)), "nostyle"));
                    // Zero-alpha white, so the list box draws no background of its own.
                    noStyleListStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFF) });
                    {
                        // `^ ListBoxItem` matches items at any depth below the list box, not only
                        // direct children, so items in nested panels are covered too.
                        var listBoxItemStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.OfType(
                            global::Avalonia.Styling.Selectors.Descendant(global::Avalonia.Styling.Selectors.Nesting(null)),
                            typeof(global::Avalonia.Controls.ListBoxItem))
                            };
                        listBoxItemStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFF) });
                        // Zero padding lets item content reach the edges of each row.
                        listBoxItemStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = new global::Avalonia.Thickness(0, 0, 0, 0) });
                        noStyleListStyle.Add(listBoxItemStyle);
                    }
                    {
                        // Four alternatives, all pointing at the `ContentPresenter` in the
                        // template of a descendant `ListBoxItem`: when the item is `:pointerover`,
                        // `:selected`, `:pressed`, or both `:pressed` and `:pointerover`. Each one
                        // sets a transparent background, so none of these states shows a
                        // highlight.
                        var itemPresenterStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Or(
                            global::Avalonia.Styling.Selectors.OfType(
                                global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(
                                    global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Descendant(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ListBoxItem)),
                                    ":pointerover")),
                                typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                            global::Avalonia.Styling.Selectors.OfType(
                                global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(
                                    global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Descendant(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ListBoxItem)),
                                    ":selected")),
                                typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                            global::Avalonia.Styling.Selectors.OfType(
                                global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(
                                    global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Descendant(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ListBoxItem)),
                                    ":pressed")),
                                typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                            global::Avalonia.Styling.Selectors.OfType(
                                global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Class(
                                    global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Descendant(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ListBoxItem)),
                                    ":pressed"), ":pointerover")),
                                typeof(global::Avalonia.Controls.Presenters.ContentPresenter)))
                            };
                        // `ContentPresenter.BackgroundProperty` is the right target because the
                        // selector ends at the presenter inside each item's template.
                        itemPresenterStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFF) });
                        noStyleListStyle.Add(itemPresenterStyle);
                    }
                }
                styles.Add(noStyleListStyle);
            }
            {
                // Style for scroll viewers that hides their scroll bars until the pointer is over
                // them. It resolves no resources and is never pushed.
                var discreteStyle = new global::Avalonia.Styling.Style();
                {
                    // Matches either a `ScrollViewer` with the `discrete` class, or any
                    // `ScrollViewer` inside the template of a `ListBox` that has the `discrete`
                    // class. The second path lets the class sit on the list box instead of its
                    // internal viewer.
                    discreteStyle.Selector = global::Avalonia.Styling.Selectors.Or(
                        global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ScrollViewer)), "discrete"),
                        global::Avalonia.Styling.Selectors.OfType(
                            global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ListBox)), "discrete")),
                            typeof(global::Avalonia.Controls.ScrollViewer)));
                    {
                        // `^ /template/ ScrollBar` targets the scroll bars inside the template of
                        // each matched scroll viewer.
                        var scrollBarStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.OfType(
                            global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)),
                            typeof(global::Avalonia.Controls.Primitives.ScrollBar))
                            };
                        // The scroll bars start fully transparent. They still take part in layout
                        // and hit testing, since only opacity changes here.
                        scrollBarStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.OpacityProperty, Value = 0d });
                        // The opacity transition lasts 2,000,000 ticks, which at 100 ns each is
                        // 0.2 s. Moving from 0 to 1 on hover, and back, fades over a fifth of a
                        // second.
                        scrollBarStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Animation.Animatable.TransitionsProperty, Value = new global::Avalonia.Animation.Transitions { new global::Avalonia.Animation.DoubleTransition() { Property = global::Avalonia.Visual.OpacityProperty, Duration = global::System.TimeSpan.FromTicks(2000000)
                        } } });
                        discreteStyle.Add(scrollBarStyle);
                    }
                    {
                        // `^:pointerover /template/ ScrollBar` applies when the pointer is
                        // anywhere over the scroll viewer, not just over a scroll bar, so both
                        // bars appear together.
                        var scrollBarHoverStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.OfType(
                            global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")),
                            typeof(global::Avalonia.Controls.Primitives.ScrollBar))
                            };
                        scrollBarHoverStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.OpacityProperty, Value = 1d });
                        discreteStyle.Add(scrollBarHoverStyle);
                    }
                }
                styles.Add(discreteStyle);
            }
            {
                // Style for `ProgressBar` controls with the `auto` class: a hidden, determinate
                // 0–100 bar. The nested `loading` class makes it visible and runs a repeating
                // value animation.
                var autoProgressStyle = new global::Avalonia.Styling.Style();
                xamlIlContext.PushParent(autoProgressStyle);
                {
                    // The selector requires both the `ProgressBar` type and the `auto` class.
                    autoProgressStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ProgressBar)), "auto");
                    // The bar is kept determinate so the animated `Value` below decides how far it
                    // fills, instead of the indeterminate pattern.
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.ProgressBar.IsIndeterminateProperty, Value = false });
                    // The range is 0 to 100, which matches the keyframe values of the loading
                    // animation, so 75 means three-quarters full.
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.MinimumProperty, Value = 0d });
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.MaximumProperty, Value = 100d });
                    // Hidden by default. Only the `loading` class below turns it on, so adding or
                    // removing that class shows or hides the bar.
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.IsVisibleProperty, Value = false });
                    // `MinHeight` of 2 keeps the bar at least two units tall even when no other
                    // height is given.
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.MinHeightProperty, Value = 2d });
                    // Zero-alpha white makes the track transparent, so only the accent-coloured
                    // fill is visible.
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(0xFFFFFF) });
                    {
                        var foregroundSetter = new global::Avalonia.Styling.Setter();
                        xamlIlContext.PushParent(foregroundSetter);
                        foregroundSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                        foregroundSetter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Accent").ProvideValue(xamlIlContext);
                        xamlIlContext.PopParent();
                        autoProgressStyle.Add(foregroundSetter);
                    }
                    // Top alignment pins the bar to the top edge of its container instead of
                    // stretching or centring it vertically.
                    autoProgressStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Top });
                    {
                        // `^.loading` matches an `auto` progress bar that also has the `loading`
                        // class.
                        var loadingStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), "loading")
                            };
                        // The cycle lasts 50,000,000 ticks, which is 5 s, and repeats with no
                        // limit. Cues are fractions of the cycle. `Value` rises 0→75 by 0.15 (0.75
                        // s), holds at 75 until 0.2 (1 s), climbs to 100 by 0.8 (4 s), holds at
                        // 100 until 1.0 (5 s), then restarts at 0.
                        loadingStyle.Animations.Add(new global::Avalonia.Animation.Animation { Duration = global::System.TimeSpan.FromTicks(50000000), IterationCount = new global::Avalonia.Animation.IterationCount(0, global::Avalonia.Animation.IterationType.Infinite), Children = { new global::Avalonia.Animation.KeyFrame { Setters = { new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.ValueProperty, Value = 0d } }, Cue = new global::Avalonia.Animation.Cue(0) }, new global::Avalonia.Animation.KeyFrame { Setters = { new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.ValueProperty, Value = 75d } }, Cue = new global::Avalonia.Animation.Cue(0.15) }, new global::Avalonia.Animation.KeyFrame { Setters = { new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.ValueProperty, Value = 75d } }, Cue = new global::Avalonia.Animation.Cue(0.2) }, new global::Avalonia.Animation.KeyFrame { Setters = { new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.ValueProperty, Value = 100d } }, Cue = new global::Avalonia.Animation.Cue(0.8) }, new global::Avalonia.Animation.KeyFrame { Setters = { new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.ValueProperty, Value = 100d } }, Cue = new global::Avalonia.Animation.Cue(1) } } });
                        // Makes the bar visible only while the `loading` class is present,
                        // overriding the hidden default from the parent style.
                        loadingStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.IsVisibleProperty, Value = true });
                        // `Value` is set to 0 as the style's base value. While the animation runs,
                        // its keyframe values take precedence over this setter.
                        loadingStyle.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.RangeBase.ValueProperty, Value = 0d });
                        autoProgressStyle.Add(loadingStyle);
                    }
                }
                xamlIlContext.PopParent();
                styles.Add(autoProgressStyle);
            }
            // Pops the `Styles` collection pushed at the start, leaving the parent stack empty
            // once every nested push has been matched.
            xamlIlContext.PopParent();
            // The context's name scope is attached only when the root object is a `StyledElement`.
            // For any other root this step is skipped, and the scope is still completed below.
            if ((object)obj is global::Avalonia.StyledElement styleRoot) {
                global::Avalonia.Controls.NameScope.SetNameScope(styleRoot, xamlIlContext.AvaloniaNameScope);
            }
            
            // Completing the name scope marks that no more names will be registered in it. It runs
            // after all styles are built and after any attachment above.
            xamlIlContext.AvaloniaNameScope.Complete();
        }
    }
}

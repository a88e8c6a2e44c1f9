/*
 * Builds the menu, context menu and flyout styling as Avalonia `Style` objects and appends them,
 * in order, to the `Styles` collection passed in. One XAML context object is shared by every step.
 * Its parent stack is pushed and popped around each style that resolves a static resource, a
 * template or a binding, so lookups can walk from the style being built back up to the root
 * collection. Later styles can override earlier ones for the same property, so the order of the
 * `styles.Add` calls and of the child styles inside each style affects what appears on screen.
 * Templates are only referenced here through function pointers into `XamlClosure_5`.
 */
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>
        /// Fills `styles` in place and returns nothing. Styles are only appended, never cleared or
        /// de-duplicated, so running this twice on the same collection adds every style a second
        /// time. The method is `unsafe` because the `ControlTemplate` setters take the address of
        /// static `Build_*` methods as `delegate*` function pointers. Every static resource key
        /// used below is resolved while this method runs. Its parent stack must be balanced, with
        /// one `PopParent` for each `PushParent`, or later lookups search the wrong chain.
        /// </summary>
        public static unsafe void PopulateMenus(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // The context is built around the service provider, a namespace info singleton and a
            // base resource URI. `ProvideValue` calls for static resources and compiled bindings
            // read from it, and the deferred template factories receive it as well, so this one
            // instance has to stay alive for every step below.
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { MenusNamespaceInfo.Singleton }, "avares://Notepan/Styles/Menus.axaml");
            // The caller's collection is used as both the root object and the intermediate root.
            // Lookups that reach the top of the parent chain end at this collection, so resources
            // placed in it or above it can be found.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            {
                // This is the outermost push, and the `PopParent` at the end of the method
                // balances it. Every style pushed later sits above the root collection on the
                // stack.
                context.PushParent(styles);
                {
                    // Styles `Border` elements that carry the `menuItem` class so they get the
                    // same metrics as real menu items. Margin, padding and corner radius match the
                    // `MenuItem` style below, so changing one style without the other makes the
                    // two kinds of row look different.
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // The selector needs both the `Border` type and the `menuItem` class. A
                        // `Border` without the class, or another control with the class, is left
                        // alone.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.Border)).Class("menuItem");
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                            // `Thickness` takes its values in left, top, right, bottom order. This
                            // one gives 6 units on each side and none above or below, so stacked
                            // rows touch vertically but are inset from the menu's edges.
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Decorator.PaddingProperty;
                            // The padding is 12 horizontal and 8 vertical. A 20-unit-high text
                            // line therefore produces a row 36 units tall before any margin is
                            // added.
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(12.0), (global::System.Double)(8.0), (global::System.Double)(12.0), (global::System.Double)(8.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                            // The background is a fixed packed color rather than a resource, so it
                            // does not follow a theme resource change. The hover child style below
                            // swaps it for a resource brush.
                            setter.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((uint)(4294967295));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
                            setter.Value = global::Avalonia.Layout.HorizontalAlignment.Stretch;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Border.CornerRadiusProperty;
                            // Rounds all four corners by 8 units. With the 8-unit vertical
                            // padding, the corner curve stays inside the padding area and does not
                            // clip the text.
                            setter.Value = new global::Avalonia.CornerRadius((global::System.Double)(8.0), (global::System.Double)(8.0), (global::System.Double)(8.0), (global::System.Double)(8.0));
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // `Nesting().Child()` reaches only direct `TextBlock` children of
                                // the matched `Border`. A `TextBlock` wrapped in a panel inside
                                // the border gets neither the font size nor the foreground set
                                // here.
                                childStyle.Selector = default(Selector).Nesting().Child().OfType(typeof(global::Avalonia.Controls.TextBlock));
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.TextBlock.FontSizeProperty;
                                    // `ProvideValue` resolves the resource key at this point,
                                    // while the child style is on top of the parent stack, and
                                    // stores the resulting value in the setter. Replacing the
                                    // resource later does not update this setter.
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("M").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // Applies only while the pointer is over the bordered row. Leaving
                                // the row removes the match, and the fixed background set above
                                // shows again.
                                childStyle.Selector = default(Selector).Nesting().Class(":pointerover");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                    // The hover brush is the same resource key that the `MenuItem`
                                    // hover style uses further down, so bordered rows and real
                                    // menu items highlight alike.
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlItemPointerover").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        // Pops the `menuItem` style before the style is added to the collection.
                        // The next top-level style then pushes onto a stack that holds only the
                        // root collection.
                        context.PopParent();
                    }
                    // Appended first. Any later style in this collection that targets the same
                    // `Border` and property takes precedence over these setters.
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // Matches every `MenuItem` with no class condition. The `staysopen`,
                        // `header` and `container` styles further down add to this style or
                        // override it for items that carry those classes.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.MenuItem));
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // The `TemplatedControl` variants of the properties are used here
                            // because `MenuItem` is templated. The template has to read these
                            // values for them to show, and that template is supplied by the
                            // `Template` setter below.
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                            setter.Value = new global::Avalonia.CornerRadius((global::System.Double)(8.0), (global::System.Double)(8.0), (global::System.Double)(8.0), (global::System.Double)(8.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty;
                            // Font size, foreground and font family come from resource keys, so
                            // all menu items share them with the `Border` rows above. The bordered
                            // rows set only size and foreground, not family.
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("M").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                            // The same packed background as the bordered rows. Hover color is not
                            // set on the item itself; it is set on the `PART_LayoutRoot` border
                            // inside the template by a later child style.
                            setter.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((uint)(4294967295));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Regular").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                            // The padding matches the `menuItem` border padding, 12 horizontal and
                            // 8 vertical. Those two sets of values need to change together.
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(12.0), (global::System.Double)(8.0), (global::System.Double)(12.0), (global::System.Double)(8.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                            // Replaces the item's control template. The function pointer to
                            // `XamlClosure_5.Build_1` and the shared context are passed to the
                            // factory, so the template's controls come from that method. The
                            // `PART_*` names that the child styles below select must exist in
                            // whatever that method builds.
                            setter.Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                            {
                                Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::Avalonia.Controls.Control>((nint)(delegate*<global::System.IServiceProvider, object>)(&XamlClosure_5.Build_1), context),
                            };
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // `Template()` reaches controls inside the `MenuItem`'s template, here
                            // a `KeyboardShortcut`. This style does not push the parent stack
                            // because none of its setters resolves a resource.
                            childStyle.Selector = default(Selector).Nesting().Template().OfType(typeof(global::Renroza.Views.KeyboardShortcut));
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
                                setter.Value = global::Avalonia.Layout.HorizontalAlignment.Left;
                                childStyle.Add(setter);
                            }
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                // Inside a menu item, the shortcut is switched to text-only. The
                                // flyout presenter style further down sets the same property to
                                // false on the presenter itself, not on shortcuts inside an item
                                // template.
                                setter.Property = global::Renroza.Views.KeyboardShortcut.IsTextOnlyProperty;
                                setter.Value = true;
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // All three alternatives end at the `PART_HeaderPresenter` in the
                                // template. Any one of them matching applies the same foreground,
                                // so hover and focus do not change the header text color by
                                // themselves.
                                childStyle.Selector = Selectors.Or(
                                    default(Selector).Nesting().Template().OfType(typeof(global::Avalonia.Controls.Presenters.ContentPresenter)).Name("PART_HeaderPresenter"),
                                    default(Selector).Nesting().Class(":pointerover").Template().OfType(typeof(global::Avalonia.Controls.Presenters.ContentPresenter)).Name("PART_HeaderPresenter"),
                                    default(Selector).Nesting().Class(":focus").Descendant().OfType(typeof(global::Avalonia.Controls.TextBlock)).Template().OfType(typeof(global::Avalonia.Controls.Presenters.ContentPresenter)).Name("PART_HeaderPresenter"));
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    // Sets the header presenter's foreground to the shared
                                    // foreground resource. Later child styles for the `red` class
                                    // and for disabled items set the presenter's foreground again.
                                    setter.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // Every alternative requires the template's `PART_LayoutRoot`
                                // border to be under the pointer. An open submenu or
                                // `IsSubMenuOpen` set to true alone does not keep the highlight
                                // once the pointer leaves the row.
                                childStyle.Selector = Selectors.Or(
                                    default(Selector).Nesting().Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"),
                                    default(Selector).Nesting().Class(":open").Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"),
                                    default(Selector).Nesting().PropertyEquals(global::Avalonia.Controls.MenuItem.IsSubMenuOpenProperty, (global::System.Object)true).Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"));
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    // The hover background goes on the template's root border, not
                                    // on the `MenuItem`. The item-level background set earlier
                                    // therefore stays in place underneath.
                                    setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlItemPointerover").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // For items with the `beige` class, only the first alternative
                                // needs hover. The `:open` and `IsSubMenuOpen` alternatives have
                                // no `:pointerover` step, so a beige item whose submenu is open
                                // keeps its tint while the pointer is inside the submenu.
                                childStyle.Selector = Selectors.Or(
                                    default(Selector).Nesting().Class("beige").Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"),
                                    default(Selector).Nesting().Class("beige").Class(":open").Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot"),
                                    default(Selector).Nesting().Class("beige").PropertyEquals(global::Avalonia.Controls.MenuItem.IsSubMenuOpenProperty, (global::System.Object)true).Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot"));
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                    // This child style is added after the general hover style, so
                                    // on a beige item that matches both, the later-added
                                    // `Beige100` value is the one that takes effect.
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Beige100").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // Groups the `red` overrides under one child style. The selectors
                                // of the nested styles are built from this one through
                                // `Nesting()`, so they only match items that have the `red` class.
                                childStyle.Selector = default(Selector).Nesting().Class("red");
                                {
                                    var nestedStyle = new global::Avalonia.Styling.Style();
                                    {
                                        context.PushParent(nestedStyle);
                                        // This has the same three-way shape as the beige selector.
                                        // Hover, an `:open` item, or an open submenu each paints
                                        // `PART_LayoutRoot` with the red resource, and the last
                                        // two do not require the pointer to be over the row.
                                        nestedStyle.Selector = Selectors.Or(
                                            default(Selector).Nesting().Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"),
                                            default(Selector).Nesting().Class(":open").Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot"),
                                            default(Selector).Nesting().PropertyEquals(global::Avalonia.Controls.MenuItem.IsSubMenuOpenProperty, (global::System.Object)true).Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot"));
                                        {
                                            var setter = new global::Avalonia.Styling.Setter();
                                            setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Red100").ProvideValue(context);
                                            nestedStyle.Add(setter);
                                        }
                                        context.PopParent();
                                    }
                                    childStyle.Add(nestedStyle);
                                }
                                {
                                    var nestedStyle = new global::Avalonia.Styling.Style();
                                    {
                                        context.PushParent(nestedStyle);
                                        // Colors the header presenter of a red item. This is the
                                        // same target as the general foreground style above, and
                                        // that style was added earlier.
                                        nestedStyle.Selector = default(Selector).Nesting().Template().OfType(typeof(global::Avalonia.Controls.Presenters.ContentPresenter)).Name("PART_HeaderPresenter");
                                        {
                                            var setter = new global::Avalonia.Styling.Setter();
                                            setter.Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty;
                                            // The red foreground reaches the header only through
                                            // the presenter, so content that sets its own
                                            // foreground is not changed by this setter.
                                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Red600").ProvideValue(context);
                                            nestedStyle.Add(setter);
                                        }
                                        context.PopParent();
                                    }
                                    childStyle.Add(nestedStyle);
                                }
                                // Pops the `red` child style after both nested styles have been
                                // added. The stack top is the `MenuItem` style again.
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // When the item is disabled, the template's shortcut keeps opacity 1.
                            // Opacity multiplies down the visual tree, so with the item at 0.6 the
                            // shortcut still renders at 0.6 × 1.0 = 0.6. This setter only
                            // overrides an opacity the shortcut would otherwise get from
                            // elsewhere.
                            childStyle.Selector = default(Selector).Nesting().Class(":disabled").Template().OfType(typeof(global::Renroza.Views.KeyboardShortcut));
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Visual.OpacityProperty;
                                setter.Value = (global::System.Double)(1.0);
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // The `:disabled` pseudo-class follows the item's effective enabled
                            // state. Items disabled through an ancestor, or through the
                            // `IsEnabled` setters further down, get these setters as well.
                            childStyle.Selector = default(Selector).Nesting().Class(":disabled");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Visual.OpacityProperty;
                                // Dims the whole item, including its template, to 60% opacity.
                                setter.Value = (global::System.Double)(0.6);
                                childStyle.Add(setter);
                            }
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Input.InputElement.CursorProperty;
                                // Shows the standard no-entry cursor over a disabled item. The
                                // flyout presenter style sets an arrow cursor on the presenter,
                                // and a disabled item's own value applies over its own area.
                                setter.Value = new global::Avalonia.Input.Cursor(global::Avalonia.Input.StandardCursorType.No);
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // This is added after the `red` child style. A disabled red item
                                // matches both rules, and the header presenter takes this later
                                // grey foreground instead of the red one.
                                childStyle.Selector = default(Selector).Nesting().Class(":disabled").Template().OfType(typeof(global::Avalonia.Controls.Presenters.ContentPresenter)).Name("PART_HeaderPresenter");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("GreyBlue600").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // `:separator` is a pseudo-class, so this depends on the control
                                // setting it, not on any class written in markup. The setters turn
                                // the item into a thin, inert line.
                                childStyle.Selector = default(Selector).Nesting().Class(":separator");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                    setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0));
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Layout.Layoutable.HeightProperty;
                                    // A fixed height of 1, plus 6 units of margin above and below,
                                    // gives each separator 13 units of vertical space.
                                    setter.Value = (global::System.Double)(1.0);
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                                    // Zero border thickness stops any border from adding to the
                                    // 1-unit height.
                                    setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0));
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                                    // The packed background here differs from the constant used
                                    // for normal items. It replaces that value for separator items
                                    // only.
                                    setter.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((uint)(16777215));
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Input.InputElement.IsEnabledProperty;
                                    // Disabling the separator also makes the `:disabled` styles
                                    // above match it, so it gets opacity 0.6 and the no-entry
                                    // cursor too. The next two setters remove it from focus and
                                    // hit testing.
                                    setter.Value = false;
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Input.InputElement.FocusableProperty;
                                    setter.Value = false;
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Input.InputElement.IsHitTestVisibleProperty;
                                    // With hit testing off, the pointer passes through the
                                    // separator, so hover styles on its template root are not
                                    // reached through it.
                                    setter.Value = false;
                                    childStyle.Add(setter);
                                }
                                {
                                    // Separators use their own template, built through
                                    // `XamlClosure_5.Build_2`. The `PART_HeaderPresenter` and
                                    // `PART_LayoutRoot` selectors above only match if that
                                    // template contains controls with those names.
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                                    {
                                        Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::Avalonia.Controls.Control>((nint)(delegate*<global::System.IServiceProvider, object>)(&XamlClosure_5.Build_2), context),
                                    };
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        // Pops the `MenuItem` style. Everything between its push and this line
                        // resolved resources with that style on top of the stack.
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // Adds to the base `MenuItem` style for items with the `staysopen` class.
                        // It is added after the base style, so its `Focusable` and
                        // `StaysOpenOnClick` values win for those items.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.MenuItem)).Class("staysopen");
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.FocusableProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.IsTabStopProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.MenuItem.StaysOpenOnClickProperty;
                            setter.Value = true;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Visual.RenderTransformProperty;
                            // The type converter parses the string into a transform value.
                            // Starting from `none` gives the transition below a defined starting
                            // transform to animate from.
                            setter.Value = (((global::System.ComponentModel.TypeConverter)new global::Avalonia.Media.TransformConverter()).ConvertFromInvariantString("none"));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Animation.Animatable.TransitionsProperty;
                            // A `TimeSpan` tick is 100 ns, so 500000 ticks is 50 ms. The
                            // transition runs in both directions between `none` and the pressed
                            // scale.
                            setter.Value = new global::Avalonia.Animation.Transitions
                            {
                                // This transition only handles changes to `RenderTransform`. Other
                                // properties that change on press, such as background, switch
                                // instantly.
                                new global::Avalonia.Animation.TransformOperationsTransition
                                {
                                    Property = global::Avalonia.Visual.RenderTransformProperty,
                                    Duration = global::System.TimeSpan.FromTicks(500000),
                                },
                            };
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // `:pressed` lasts only while the pointer is held. On release the
                                // match ends and the transform animates back to `none`.
                                childStyle.Selector = default(Selector).Nesting().Class(":pressed");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Visual.RenderTransformProperty;
                                    // Scaling to 0.98 shrinks the item by 2%. A 200-unit-wide item
                                    // renders 196 units wide while pressed; layout size does not
                                    // change because this is a render transform.
                                    setter.Value = (((global::System.ComponentModel.TypeConverter)new global::Avalonia.Media.TransformConverter()).ConvertFromInvariantString("scale(0.98)"));
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        // The `header` style never pushes the parent stack because none of its
                        // setters uses the context.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.MenuItem)).Class("header");
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.FocusableProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.IsTabStopProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.MenuItem.StaysOpenOnClickProperty;
                            setter.Value = true;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // Items with this class take no pointer input. Clicks and hover fall
                            // through to whatever lies beneath, and the hover highlight, which
                            // requires `:pointerover` on the template root, never appears.
                            setter.Property = global::Avalonia.Input.InputElement.IsHitTestVisibleProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        // `container` items stay hit-testable, unlike `header` items. They still
                        // cannot take focus or tab and do not close the menu when clicked.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.MenuItem)).Class("container");
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.FocusableProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.IsTabStopProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.MenuItem.StaysOpenOnClickProperty;
                            setter.Value = true;
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style
                            {
                                // These are the same three alternatives as the base hover rule.
                                // This style comes later in the collection, so for container items
                                // its packed background replaces the hover resource brush.
                                Selector = Selectors.Or(
                                    default(Selector).Nesting().Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"),
                                    default(Selector).Nesting().Class(":open").Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover"),
                                    default(Selector).Nesting().PropertyEquals(global::Avalonia.Controls.MenuItem.IsSubMenuOpenProperty, (global::System.Object)true).Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover")),
                            };
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                // This packed color replaces the hover brush on container items.
                                // It is the same constant the separator uses for its background.
                                setter.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((uint)(16777215));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // Styles `TextBlock` glyphs that carry the `menuIcon` class. The font
                        // family comes from a resource key, and the size is a fixed 20 units.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.TextBlock)).Class("menuIcon");
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.TextBlock.FontFamilyProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("FaLight").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.TextBlock.FontSizeProperty;
                            setter.Value = (global::System.Double)(20.0);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlForeground").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // Clipping is turned off so glyphs drawn outside the text block's
                            // bounds are not cut off. The child style below applies the same value
                            // to inner access text.
                            setter.Property = global::Avalonia.Visual.ClipToBoundsProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // Covers `AccessText` both inside the text block's template and
                            // anywhere below it, so clipping is off however the glyph text is
                            // hosted.
                            childStyle.Selector = Selectors.Or(
                                default(Selector).Nesting().Template().OfType(typeof(global::Avalonia.Controls.Primitives.AccessText)),
                                default(Selector).Nesting().Descendant().OfType(typeof(global::Avalonia.Controls.Primitives.AccessText)));
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Visual.ClipToBoundsProperty;
                                setter.Value = false;
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // The `red` class turns the icon red with the same resource used
                                // for red item headers. Add the class to both the item and its
                                // icon for a consistent look.
                                childStyle.Selector = default(Selector).Nesting().Class("red");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Red600").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // Context menus get a minimum width of 120 units. A narrow menu with one
                        // short item still renders 120 units wide.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.ContextMenu));
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MinWidthProperty;
                            setter.Value = (global::System.Double)(120.0);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                            // The corner radius comes from a resource here, while menu items use a
                            // fixed 8. The two are independent.
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlCornerRadius").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlBorderBrush").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                            // The background is the same packed constant used by menu items, so
                            // item rows blend into the menu until hovered.
                            setter.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((uint)(4294967295));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(1.0), (global::System.Double)(1.0), (global::System.Double)(1.0), (global::System.Double)(1.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                            // 2 units of padding above and below give the first and last items
                            // space from the rounded border. Horizontal space comes from the
                            // items' own 6-unit margins.
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(2.0), (global::System.Double)(0.0), (global::System.Double)(2.0));
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // `mfull` gives 6 units of margin on all sides. The `mx` and `my`
                            // styles set the same property, and only the last one that matches
                            // takes effect.
                            childStyle.Selector = default(Selector).Nesting().Class("mfull");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(6.0), (global::System.Double)(6.0), (global::System.Double)(6.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // `mx` sets 6 units on the left and right only.
                            childStyle.Selector = default(Selector).Nesting().Class("mx");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // `my` sets 6 units on the top and bottom only.
                            childStyle.Selector = default(Selector).Nesting().Class("my");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // Within a `beige` context menu, any descendant `MenuItem`
                                // highlights its template root in beige on hover. Unlike the
                                // item-level beige rule, an open submenu alone does not trigger
                                // it.
                                childStyle.Selector = default(Selector).Nesting().Class("beige").Descendant().OfType(typeof(global::Avalonia.Controls.MenuItem)).Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Beige100").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // Either flyout presenter type matches. The values largely repeat the
                        // context menu style, so a change meant for both kinds of popup has to be
                        // made in both styles.
                        style.Selector = Selectors.Or(
                            default(Selector).OfType(typeof(global::Avalonia.Controls.FlyoutPresenter)),
                            default(Selector).OfType(typeof(global::Avalonia.Controls.MenuFlyoutPresenter)));
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MinWidthProperty;
                            setter.Value = (global::System.Double)(120.0);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlCornerRadius").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlBorderBrush").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // Sets `IsTextOnly` to false on the presenter itself. Shortcuts inside
                            // menu item templates are set to true by the earlier `MenuItem` child
                            // style.
                            setter.Property = global::Renroza.Views.KeyboardShortcut.IsTextOnlyProperty;
                            setter.Value = false;
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Input.InputElement.CursorProperty;
                            // An arrow cursor over the presenter. Disabled items inside it set the
                            // no-entry cursor on themselves.
                            setter.Value = new global::Avalonia.Input.Cursor(global::Avalonia.Input.StandardCursorType.Arrow);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                            setter.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((uint)(4294967295));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(1.0), (global::System.Double)(1.0), (global::System.Double)(1.0), (global::System.Double)(1.0));
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // `NthChild(0, 1)` with a step of 0 matches only position 1, the first
                            // child. In a three-item flyout, the first item gets a margin of 6, 2,
                            // 6, 0.
                            childStyle.Selector = default(Selector).Nesting().Descendant().OfType(typeof(global::Avalonia.Controls.MenuItem)).NthChild(0, 1);
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(2.0), (global::System.Double)(6.0), (global::System.Double)(0.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // `NthLastChild(0, 1)` matches only the last child, which gets a
                            // margin of 6, 0, 6, 2. A single-item flyout matches both selectors,
                            // and this later style's margin wins, so that item gets 2 units below
                            // and none above.
                            childStyle.Selector = default(Selector).Nesting().Descendant().OfType(typeof(global::Avalonia.Controls.MenuItem)).NthLastChild(0, 1);
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(2.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            // The flyout repeats the context menu's `mfull`, `mx` and `my` margin
                            // classes with the same values.
                            childStyle.Selector = default(Selector).Nesting().Class("mfull");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(6.0), (global::System.Double)(6.0), (global::System.Double)(6.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            childStyle.Selector = default(Selector).Nesting().Class("mx");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            childStyle.Selector = default(Selector).Nesting().Class("my");
                            {
                                var setter = new global::Avalonia.Styling.Setter();
                                setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0));
                                childStyle.Add(setter);
                            }
                            style.Add(childStyle);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // Beige hover highlighting for items inside a `beige` flyout,
                                // mirroring the context menu rule.
                                childStyle.Selector = default(Selector).Nesting().Class("beige").Descendant().OfType(typeof(global::Avalonia.Controls.MenuItem)).Template().OfType(typeof(global::Avalonia.Controls.Border)).Name("PART_LayoutRoot").Class(":pointerover");
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                    setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Beige100").ProvideValue(context);
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        // Pops the flyout presenter style.
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // These bindings assume each MenuItem's DataContext is a
                        // Renroza.ViewModels.MenuItemViewModel. Every accessor casts the
                        // source directly, so an item bound to any other type throws instead of
                        // showing an empty header.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.MenuFlyoutPresenter)).Class("viewmodel").Descendant().OfType(typeof(global::Avalonia.Controls.MenuItem));
                        {
                            // Each setter value is a compiled binding resolved through the
                            // context. The property info for `Text` has a null setter, so values
                            // flow only from the view model into `Header`.
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.HeaderedSelectingItemsControl.HeaderProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Text", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).Text, null, typeof(string)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // Binding `IsEnabled` lets the view model disable an item. A false
                            // value also triggers the `:disabled` opacity, cursor and header color
                            // from the base `MenuItem` style.
                            setter.Property = global::Avalonia.Input.InputElement.IsEnabledProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("IsEnabled", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).IsEnabled, null, typeof(bool)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // Command and command parameter are bound separately. The parameter
                            // comes from the same view model as the command.
                            setter.Property = global::Avalonia.Controls.MenuItem.CommandProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Command", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).Command, null, typeof(global::System.Windows.Input.ICommand)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.MenuItem.CommandParameterProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("CommandParameter", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).CommandParameter, null, typeof(object)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // A binding here overrides the fixed `StaysOpenOnClick` values that
                            // class-based styles set, but only for items inside a `viewmodel`
                            // flyout.
                            setter.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.MenuItem.StaysOpenOnClickProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("StaysOpenOnClick", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).StaysOpenOnClick, null, typeof(bool)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // `Tag` is bound through so code handling the item can read a value
                            // from the view model without casting `DataContext`.
                            setter.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Control.TagProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Tag", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).Tag, null, typeof(object)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            // `IsChecked` is routed into an attached boolean property rather than
                            // a checked state. The child style below selects on that attached
                            // value.
                            setter.Property = global::Renroza.Views.AttachedProperties.AttachedBooleanProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                            {
                                Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                                    .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("IsChecked", static (object? o) => ((global::Renroza.ViewModels.MenuItemViewModel)o!).IsChecked, null, typeof(bool)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                                    .Build(),
                            }.ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var childStyle = new global::Avalonia.Styling.Style();
                            {
                                context.PushParent(childStyle);
                                // Matches only while the attached boolean is exactly `true`. False
                                // and unset values leave the item as a normal bound command item.
                                childStyle.Selector = default(Selector).Nesting().PropertyEquals(global::Renroza.Views.AttachedProperties.AttachedBooleanProperty, (global::System.Object)true);
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    // These four setters make the item inert, the same way the
                                    // `header` class does: it cannot take focus or tab, clicks do
                                    // not close the menu, and pointer input passes through.
                                    setter.Property = global::Avalonia.Input.InputElement.FocusableProperty;
                                    setter.Value = false;
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Input.InputElement.IsTabStopProperty;
                                    setter.Value = false;
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.MenuItem.StaysOpenOnClickProperty;
                                    setter.Value = true;
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Input.InputElement.IsHitTestVisibleProperty;
                                    setter.Value = false;
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                                    // Bottom padding is 6 instead of the usual 8, so the matching
                                    // item is 2 units shorter than a normal row.
                                    setter.Value = new global::Avalonia.Thickness((global::System.Double)(12.0), (global::System.Double)(8.0), (global::System.Double)(12.0), (global::System.Double)(6.0));
                                    childStyle.Add(setter);
                                }
                                {
                                    var setter = new global::Avalonia.Styling.Setter();
                                    setter.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.HeaderedSelectingItemsControl.HeaderProperty;
                                    // While this child style matches, a template built through
                                    // `XamlClosure_5.Build_3` takes over `Header` from the `Text`
                                    // binding. When the attached value turns false, the bound
                                    // `Text` shows again.
                                    setter.Value = new global::Avalonia.Markup.Xaml.Templates.Template
                                    {
                                        Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::Avalonia.Controls.Control>((nint)(delegate*<global::System.IServiceProvider, object>)(&XamlClosure_5.Build_3), context),
                                    };
                                    childStyle.Add(setter);
                                }
                                context.PopParent();
                            }
                            style.Add(childStyle);
                        }
                        // Pops the view-model item style.
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                {
                    var style = new global::Avalonia.Styling.Style();
                    {
                        context.PushParent(style);
                        // `Separator` controls, unlike `MenuItem` separators, are styled here as a
                        // bottom border.
                        style.Selector = default(Selector).OfType(typeof(global::Avalonia.Controls.Separator));
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                            setter.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ControlBorderBrush").ProvideValue(context);
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(6.0), (global::System.Double)(0.0), (global::System.Double)(6.0));
                            style.Add(setter);
                        }
                        {
                            var setter = new global::Avalonia.Styling.Setter();
                            setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                            // Only the bottom edge is 1 unit thick, so the separator draws as a
                            // single 1-unit line. With 6 units of margin above and below, it takes
                            // 13 units of vertical space.
                            setter.Value = new global::Avalonia.Thickness((global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(0.0), (global::System.Double)(1.0));
                            style.Add(setter);
                        }
                        context.PopParent();
                    }
                    styles.Add(style);
                }
                // Completes the name scope after every style has been added and while the root
                // collection is still on the parent stack.
                context.AvaloniaNameScope.Complete();
                // Balances the first push of the root collection. After this, the parent stack is
                // back to where it was when the context was created.
                context.PopParent();
            }
        }
    }
}

/*
 * Fills an Avalonia Styles collection with the side-menu look: six top-level styles for
 * Border.sidemenu, TextBlock.sidemenu-h1, TextBlock.sidemenu-h2, ScrollViewer.sidemenu,
 * ListBox.sidemenu and IconButton.expander, each with its own nested styles for template parts and
 * pointer states. PopulateSideMenuStyles builds every Style and Setter in place and appends each
 * finished top-level style to target in that order. A single XamlIlContext carries a stack of
 * parent objects: before a StaticResource value is resolved, the style and setter being built are
 * pushed so the lookup can search outward from them, and they are popped afterwards. Those pushes
 * and pops must stay balanced, and the name scope is completed only after every style has been
 * added.
 */
namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>
        /// Expects target to be an existing Styles collection; styles are appended with Add rather
        /// than replacing anything, so calling this twice on the same target adds each of the six
        /// styles twice.
        /// </summary>
        public static unsafe void PopulateSideMenuStyles(global::System.IServiceProvider avaloniaNameScopeProvider, global::Avalonia.Styling.Styles target)
        {
            // The context wraps the caller's service provider, the namespace information singleton
            // and a base URI, and is the service provider passed to every markup extension and
            // converter below.
            var __context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(avaloniaNameScopeProvider, new global::System.Object[] { AppStyles.SideMenuStylesNamespaceInfo.Singleton }, "avares://Notepan/Styles/SideMenuStyles.axaml");
            // Both RootObject and IntermediateRoot point at target, so any extension that asks the
            // context for the root object gets the Styles being filled.
            __context.RootObject = target;
            __context.IntermediateRoot = target;
            var __root = target;
            var __parent0 = target;
            // The target sits at the bottom of the parent stack for the whole method; the matching
            // PopParent is the one just before the name scope is attached.
            __context.PushParent(__parent0);
            {
                // Border.sidemenu style, pushed because three of its setters resolve static
                // resources while it is being built.
                var __parent1 = new global::Avalonia.Styling.Style();
                __context.PushParent(__parent1);
                // Resources is read with "as", so a dictionary of another type gives null and the
                // capacity hint is skipped; the three entries below are still added through casts.
                var __resources = __parent1.Resources as global::Avalonia.Controls.ResourceDictionary;
                if (__resources != null)
                {
                    // Room for the three entries added next, e.g. a Count of 0 asks for capacity
                    // 3, so they go in without the dictionary growing part way.
                    __resources.EnsureCapacity(__resources.Count + 3);
                }
                // OfType with a null previous selector matches any Border in the tree, and Class
                // then narrows it to those carrying the sidemenu class; ScrollBarBackground is
                // stored below as a deferred entry built by XamlClosure_8.Build_1 with this
                // context only when first requested, while the thickness and padding entries are
                // plain values.
                __parent1.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Border)), "sidemenu");
                ((global::Avalonia.Controls.ResourceDictionary) __parent1.Resources).AddDeferred("ScrollBarBackground", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)&AppStyles.XamlClosure_8.Build_1, (global::System.IServiceProvider)__context));
                ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>) __parent1.Resources).Add("ScrollBarThickness", 6.0d);
                ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>) __parent1.Resources).Add("VerticalScrollBarPadding", new global::Avalonia.Thickness(0, 0, 2, 0));
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // A ZIndex of 2 draws this Border above siblings in the same panel that keep a
                    // lower ZIndex.
                    Property = global::Avalonia.Visual.ZIndexProperty,
                    Value = 2,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Square corners on all four sides.
                    Property = global::Avalonia.Controls.Border.CornerRadiusProperty,
                    Value = new global::Avalonia.CornerRadius(0, 0, 0, 0),
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                    Value = new global::Avalonia.Thickness(0, 0, 0, 0),
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Thickness takes left, top, right, bottom, so (0, 0, 1, 0) gives the Border
                    // only a 1-pixel edge on its right side.
                    Property = global::Avalonia.Controls.Border.BorderThicknessProperty,
                    Value = new global::Avalonia.Thickness(0, 0, 1, 0),
                });
                {
                    // Setter whose value comes from a static resource; the setter itself is pushed
                    // so the resource lookup starts from it and then the enclosing style.
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                    // Tells the extension it is producing a value for Setter.Value, so it knows
                    // the target property it is resolving for.
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    // SideMenuWidth is looked up once, now, and the resolved value is stored in
                    // the setter; later replacing that resource entry does not change widths
                    // already set by this style.
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuWidth").ProvideValue((global::System.IServiceProvider)__context);
                    // Cleared right after use so the next value on this context is not resolved as
                    // though it were also for Setter.Value.
                    __context.ProvideTargetProperty = null;
                    // Pops the setter before it is added to the style, keeping the stack back at
                    // the style level for the next setter.
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Controls.Border.BorderBrushProperty;
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    // Same resolve-and-store sequence, for the brush of the 1-pixel right edge.
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuBorderBrush").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    // The Border background comes from SideMenuBackground, resolved once like the
                    // other static resources here.
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuBackground").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                // Popped before the style is appended, so the stack holds only target again when
                // the next top-level style starts.
                __context.PopParent();
                // Appended first of the six; order in target decides which style wins when two of
                // equal specificity set the same property.
                __parent0.Add(__parent1);
            }
            {
                var __parent1 = new global::Avalonia.Styling.Style();
                __context.PushParent(__parent1);
                // Matches TextBlocks carrying the sidemenu-h1 class anywhere in the tree.
                __parent1.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TextBlock)), "sidemenu-h1");
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Fixed 22-unit heading size, not taken from a resource.
                    Property = global::Avalonia.Controls.TextBlock.FontSizeProperty,
                    Value = 22.0d,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.TextBlock.FontWeightProperty,
                    Value = global::Avalonia.Media.FontWeight.Bold,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Letter spacing of 1.0 widens the heading's characters apart.
                    Property = global::Avalonia.Controls.TextBlock.LetterSpacingProperty,
                    Value = 1.0d,
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    // Heading colour from SideMenuForeground, the same key later used for the
                    // border brush of items flagged by the attached boolean property.
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuForeground").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                __context.PopParent();
                __parent0.Add(__parent1);
            }
            {
                var __parent1 = new global::Avalonia.Styling.Style();
                __context.PushParent(__parent1);
                // Matches TextBlocks carrying the sidemenu-h2 class.
                __parent1.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TextBlock)), "sidemenu-h2");
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.TextBlock.FontWeightProperty,
                    Value = global::Avalonia.Media.FontWeight.SemiBold,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Left 12, top 40, right 0, bottom 8: a large gap above the subheading and a
                    // small one below it.
                    Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                    Value = new global::Avalonia.Thickness(12, 40, 0, 8),
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    // Subheadings share SideMenuHeaderForeground with the expander button's text.
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuHeaderForeground").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                __context.PopParent();
                __parent0.Add(__parent1);
            }
            {
                // Built with an initializer and never pushed, because nothing inside this style
                // resolves a static resource and so the parent stack is not consulted.
                var __parent1 = new global::Avalonia.Styling.Style
                {
                    Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ScrollViewer)), "sidemenu"),
                };
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Zero padding on all sides of the scroll viewer.
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                    Value = new global::Avalonia.Thickness(0, 0, 0, 0),
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Horizontal scrolling is switched off, so content is given the viewer's
                    // width; vertical scroll bars appear only when content is taller than the
                    // viewer.
                    Property = global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty,
                    Value = global::Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty,
                    Value = global::Avalonia.Controls.Primitives.ScrollBarVisibility.Auto,
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Style
                    {
                        // Nesting stands for the enclosing ScrollViewer.sidemenu selector, so this
                        // matches ScrollBars inside that viewer's template.
                        Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Primitives.ScrollBar)),
                    };
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // Scroll bars start fully transparent and are revealed by the style that
                        // follows.
                        Property = global::Avalonia.Visual.OpacityProperty,
                        Value = 0.0d,
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // The transition lives in the base nested style rather than the reveal
                        // style, so it stays attached in both states and the opacity change
                        // animates both when the bars appear and when they fade out again.
                        Property = global::Avalonia.Animation.Animatable.TransitionsProperty,
                        Value = new global::Avalonia.Animation.Transitions
                        {
                            new global::Avalonia.Animation.DoubleTransition
                            {
                                Property = global::Avalonia.Visual.OpacityProperty,
                                Duration = global::System.TimeSpan.FromTicks(2000000),
                            },
                        },
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Style
                    {
                        // Either branch of the Or is enough to match.
                        Selector = global::Avalonia.Styling.Selectors.Or(new global::System.Collections.Generic.List<global::Avalonia.Styling.Selector>
                        {
                            // The :pointerover and :pressed pseudo-classes are tested on the
                            // ScrollViewer itself, not on the ScrollBar, so hovering anywhere over
                            // the viewer raises its scroll bars to full opacity.
                            global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")), typeof(global::Avalonia.Controls.Primitives.ScrollBar)),
                            global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed")), typeof(global::Avalonia.Controls.Primitives.ScrollBar)),
                        }),
                    };
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // Overrides the 0.0 from the sibling style while either pseudo-class
                        // holds; the 0.2-second transition animates the change.
                        Property = global::Avalonia.Visual.OpacityProperty,
                        Value = 1.0d,
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                // Appended without a PopParent because this style was never pushed.
                __parent0.Add(__parent1);
            }
            {
                var __parent1 = new global::Avalonia.Styling.Style();
                __context.PushParent(__parent1);
                // Matches ListBoxes carrying the sidemenu class.
                __parent1.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ListBox)), "sidemenu");
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // A fixed brush built from a literal colour value rather than a resource.
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                    Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215),
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty,
                    Value = global::Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Both directions are Disabled, so the ListBox's own ScrollViewer does not
                    // scroll its items either way.
                    Property = global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty,
                    Value = global::Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // At most one item can be selected at a time.
                    Property = global::Avalonia.Controls.ListBox.SelectionModeProperty,
                    Value = global::Avalonia.Controls.SelectionMode.Single,
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Style
                    {
                        // Two template hops: the ScrollViewer inside the ListBox's template, then
                        // the ScrollBars inside that viewer's template.
                        Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ScrollViewer))), typeof(global::Avalonia.Controls.Primitives.ScrollBar)),
                    };
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // These scroll bars get the same 0.0 starting opacity and 0.2-second
                        // transition as the ScrollViewer.sidemenu ones, but no style in this
                        // method raises their opacity again.
                        Property = global::Avalonia.Visual.OpacityProperty,
                        Value = 0.0d,
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        Property = global::Avalonia.Animation.Animatable.TransitionsProperty,
                        Value = new global::Avalonia.Animation.Transitions
                        {
                            new global::Avalonia.Animation.DoubleTransition
                            {
                                Property = global::Avalonia.Visual.OpacityProperty,
                                Duration = global::System.TimeSpan.FromTicks(2000000),
                            },
                        },
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Style();
                    __context.PushParent(__parent2);
                    // Descendant rather than child, so every ListBoxItem anywhere below the
                    // ListBox matches, not only direct children.
                    __parent2.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Descendant(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ListBoxItem));
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // Rounded corners of 10 on all four corners of each item.
                        Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty,
                        Value = new global::Avalonia.CornerRadius(10, 10, 10, 10),
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // Left and right 16, top and bottom 12.
                        Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                        Value = new global::Avalonia.Thickness(16, 12, 16, 12),
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // The hand cursor shows while the pointer is over an item.
                        Property = global::Avalonia.Input.InputElement.CursorProperty,
                        Value = new global::Avalonia.Input.Cursor(global::Avalonia.Input.StandardCursorType.Hand),
                    });
                    {
                        var __parent3 = new global::Avalonia.Styling.Style();
                        __context.PushParent(__parent3);
                        // Three alternatives on the item: pointer over it, pressed, or both
                        // pseudo-classes at once.
                        __parent3.Selector = global::Avalonia.Styling.Selectors.Or(new global::System.Collections.Generic.List<global::Avalonia.Styling.Selector>
                        {
                            // The background goes on the ContentPresenter inside the item's
                            // template, not on the ListBoxItem itself.
                            global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                            global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                            global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed"), ":pointerover")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),
                        });
                        {
                            var __parent4 = new global::Avalonia.Styling.Setter();
                            __context.PushParent(__parent4);
                            __parent4.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
                            __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                            // Hover and press colour from SideMenuBackgroundPointerover, resolved
                            // with this nested style and its setter on the stack.
                            __parent4.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuBackgroundPointerover").ProvideValue((global::System.IServiceProvider)__context);
                            __context.ProvideTargetProperty = null;
                            __context.PopParent();
                            ((global::Avalonia.Styling.StyleBase) __parent3).Add(__parent4);
                        }
                        // Each nested style is popped before it is added to its parent, keeping
                        // the stack in step with the nesting depth.
                        __context.PopParent();
                        ((global::Avalonia.Styling.StyleBase) __parent2).Add(__parent3);
                    }
                    {
                        var __parent3 = new global::Avalonia.Styling.Style();
                        __context.PushParent(__parent3);
                        // Selected items are matched by the :selected pseudo-class on the
                        // ListBoxItem.
                        __parent3.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":selected")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
                        {
                            var __parent4 = new global::Avalonia.Styling.Setter();
                            __context.PushParent(__parent4);
                            __parent4.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
                            __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                            // This style is added after the hover style, so a selected item under
                            // the pointer shows SideMenuBackgroundSelected, since both match with
                            // equal specificity.
                            __parent4.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuBackgroundSelected").ProvideValue((global::System.IServiceProvider)__context);
                            __context.ProvideTargetProperty = null;
                            __context.PopParent();
                            ((global::Avalonia.Styling.StyleBase) __parent3).Add(__parent4);
                        }
                        __context.PopParent();
                        ((global::Avalonia.Styling.StyleBase) __parent2).Add(__parent3);
                    }
                    {
                        var __parent3 = new global::Avalonia.Styling.Style();
                        __context.PushParent(__parent3);
                        // PropertyEquals matches items whose AttachedBooleanProperty value is
                        // true.
                        __parent3.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.PropertyEquals(global::Avalonia.Styling.Selectors.Nesting(null), global::Renroza.Views.AttachedProperties.AttachedBooleanProperty, true)), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
                        ((global::Avalonia.Styling.StyleBase) __parent3).Add(new global::Avalonia.Styling.Setter
                        {
                            // A fixed brush from a literal colour value, like the ListBox
                            // background.
                            Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215),
                        });
                        ((global::Avalonia.Styling.StyleBase) __parent3).Add(new global::Avalonia.Styling.Setter
                        {
                            // A 1-pixel border on every side of the presenter.
                            Property = global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty,
                            Value = new global::Avalonia.Thickness(1, 1, 1, 1),
                        });
                        {
                            var __parent4 = new global::Avalonia.Styling.Setter();
                            __context.PushParent(__parent4);
                            __parent4.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty;
                            __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                            // Border colour reuses SideMenuForeground.
                            __parent4.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuForeground").ProvideValue((global::System.IServiceProvider)__context);
                            __context.ProvideTargetProperty = null;
                            __context.PopParent();
                            ((global::Avalonia.Styling.StyleBase) __parent3).Add(__parent4);
                        }
                        // Added last of the three item-state styles, so when it matches it
                        // overrides the hover and selected backgrounds for the same presenter.
                        __context.PopParent();
                        ((global::Avalonia.Styling.StyleBase) __parent2).Add(__parent3);
                    }
                    // Closes the ListBoxItem level of the stack.
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                // Closes the ListBox.sidemenu level, leaving only target on the stack.
                __context.PopParent();
                __parent0.Add(__parent1);
            }
            {
                var __parent1 = new global::Avalonia.Styling.Style();
                __context.PushParent(__parent1);
                // Matches IconButtons carrying the expander class.
                __parent1.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Renroza.Views.IconButton)), "expander");
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // The default icon name; the nested .expanded style further down swaps it for
                    // "chevron-down", so toggling that class on the button is what flips the
                    // chevron.
                    Property = global::Renroza.Views.IconButton.IconProperty,
                    Value = "chevron-right",
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // Left 28, top 10, right 0, bottom 10.
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                    Value = new global::Avalonia.Thickness(28, 10, 0, 10),
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Renroza.Views.IconButton.IconTypeProperty,
                    Value = global::Renroza.Views.IconType.Light,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // The icon is placed at the end of the button.
                    Property = global::Renroza.Views.IconButton.IconPositionProperty,
                    Value = global::Renroza.Views.IconPosition.End,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty,
                    Value = new global::Avalonia.CornerRadius(0, 0, 0, 0),
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // SemiBold button text.
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontWeightProperty,
                    Value = global::Avalonia.Media.FontWeight.SemiBold,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                    Value = new global::Avalonia.Thickness(0, 0, 0, 0),
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty;
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    // Text size is taken from the resource keyed "M", resolved once at this point.
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("M").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // The icon size is fixed at 16 and does not follow the text size set just
                    // above.
                    Property = global::Renroza.Views.IconButton.IconFontSizeProperty,
                    Value = 16.0d,
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Setter();
                    __context.PushParent(__parent2);
                    __parent2.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                    __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    __parent2.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuHeaderForeground").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // The button stretches across its container while its content stays
                    // left-aligned.
                    Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty,
                    Value = global::Avalonia.Layout.HorizontalAlignment.Stretch,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty,
                    Value = global::Avalonia.Layout.HorizontalAlignment.Left,
                });
                ((global::Avalonia.Styling.StyleBase) __parent1).Add(new global::Avalonia.Styling.Setter
                {
                    // A fixed brush from a literal colour value, the same value used for the
                    // ListBox background.
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                    Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215),
                });
                {
                    var __parent2 = new global::Avalonia.Styling.Style
                    {
                        // Matches the TextBlock named IconTextBlock inside the button's template.
                        Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.TextBlock)), "IconTextBlock"),
                    };
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        // Only a 2-unit bottom margin on that TextBlock.
                        Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                        Value = new global::Avalonia.Thickness(0, 0, 0, 2),
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Style
                    {
                        // Nesting plus a class with no template hop, so this targets the same
                        // IconButton when it also has the expanded class.
                        Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), "expanded"),
                    };
                    ((global::Avalonia.Styling.StyleBase) __parent2).Add(new global::Avalonia.Styling.Setter
                    {
                        Property = global::Renroza.Views.IconButton.IconProperty,
                        Value = "chevron-down",
                    });
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Style();
                    __context.PushParent(__parent2);
                    __parent2.Selector = global::Avalonia.Styling.Selectors.Or(new global::System.Collections.Generic.List<global::Avalonia.Styling.Selector>
                    {
                        // Either the pointer being over the button or the button being pressed
                        // applies the two nested styles below.
                        global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover"),
                        global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed"),
                    });
                    {
                        var __parent3 = new global::Avalonia.Styling.Style();
                        __context.PushParent(__parent3);
                        // Matches the Border named BackgroundBorder inside the button's template.
                        __parent3.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "BackgroundBorder");
                        {
                            var __parent4 = new global::Avalonia.Styling.Setter();
                            __context.PushParent(__parent4);
                            __parent4.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                            __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                            // The hover and press background is the resource keyed Raven150.
                            __parent4.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("Raven150").ProvideValue((global::System.IServiceProvider)__context);
                            __context.ProvideTargetProperty = null;
                            __context.PopParent();
                            ((global::Avalonia.Styling.StyleBase) __parent3).Add(__parent4);
                        }
                        __context.PopParent();
                        ((global::Avalonia.Styling.StyleBase) __parent2).Add(__parent3);
                    }
                    {
                        var __parent3 = new global::Avalonia.Styling.Style();
                        __context.PushParent(__parent3);
                        // Matches every TextBlock in the button's template, so IconTextBlock is
                        // included as well.
                        __parent3.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.TextBlock));
                        {
                            var __parent4 = new global::Avalonia.Styling.Setter();
                            __context.PushParent(__parent4);
                            __parent4.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                            __context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                            // Keeps the template's text on SideMenuHeaderForeground during hover
                            // and press, the same key as the button's base Foreground.
                            __parent4.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SideMenuHeaderForeground").ProvideValue((global::System.IServiceProvider)__context);
                            __context.ProvideTargetProperty = null;
                            __context.PopParent();
                            ((global::Avalonia.Styling.StyleBase) __parent3).Add(__parent4);
                        }
                        __context.PopParent();
                        ((global::Avalonia.Styling.StyleBase) __parent2).Add(__parent3);
                    }
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                {
                    var __parent2 = new global::Avalonia.Styling.Style();
                    __context.PushParent(__parent2);
                    // Applies only while the button is pressed.
                    __parent2.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed");
                    {
                        var __parent3 = new global::Avalonia.Styling.Setter();
                        __context.PushParent(__parent3);
                        __parent3.Property = global::Avalonia.Visual.RenderTransformProperty;
                        // The text "none" is converted by TransformConverter using the invariant
                        // culture, so the parsed transform does not depend on the user's locale;
                        // this setter has no static resource and so never sets
                        // ProvideTargetProperty.
                        __parent3.Value = (global::Avalonia.Media.ITransform) (new global::Avalonia.Media.TransformConverter().ConvertFrom((global::System.ComponentModel.ITypeDescriptorContext)__context, global::System.Globalization.CultureInfo.InvariantCulture, "none"));
                        __context.PopParent();
                        ((global::Avalonia.Styling.StyleBase) __parent2).Add(__parent3);
                    }
                    __context.PopParent();
                    ((global::Avalonia.Styling.StyleBase) __parent1).Add(__parent2);
                }
                // Closes the IconButton.expander level before the last top-level style is
                // appended.
                __context.PopParent();
                __parent0.Add(__parent1);
            }
            // Balances the push of target at the start; the parent stack is now empty.
            __context.PopParent();
            {
                // The name scope is attached only when the root is a StyledElement; for any other
                // root type this block does nothing.
                var __node = __root;
                if ((global::System.Object)__node is global::Avalonia.StyledElement ___styledElement)
                {
                    global::Avalonia.Controls.NameScope.SetNameScope(___styledElement, __context.AvaloniaNameScope);
                }
            }
            // Marks the name scope complete; it must run last, after every element that could
            // register a name has been created.
            __context.AvaloniaNameScope.Complete();
        }
    }
}

/*
 * Builds an Avalonia Styles collection in code. PopulateBundleStyles wraps the target collection
 * in a XAML context and appends six styles from helper factories in a fixed order. It then
 * attaches and completes the context's name scope. The helpers share that context as a parent
 * stack: each pushes the object it is building before resolving bindings, static resources or
 * converters, and pops it afterward, so markup extensions see the right parent chain.
 * CreateProvidedSetter handles setters whose value comes from a markup extension, and
 * CreateBinding builds one-step compiled bindings read through property-change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class AvaloniaResources
    {
        /// <summary>
        /// Entry point that fills an existing Styles collection. serviceProvider supplies the
        /// ambient XAML services that the context forwards to markup extensions. The Add calls
        /// append the styles in the order written, and every helper's push/pop pairs nest inside
        /// the single push and pop around them.
        /// </summary>
        public static unsafe void PopulateBundleStyles(IServiceProvider serviceProvider, Styles styles)
        {
            // The context carries the service provider, the namespace info provider and the
            // resource URI of the source markup, which relative resource and type lookups resolve
            // against.
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { NamespaceInfoProvider.Singleton }, "avares://Notepan/Views/TablatureEditor/Bundle/BundleStyles.axaml");
            // Root and intermediate root are both the collection itself, so extensions that walk
            // up to the root object reach it rather than a control.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // Source: Views/TablatureEditor/Bundle/BundleStyles.axaml
            context.PushParent(styles);
            styles.Add(CreateMenuItemStyle(context));
            styles.Add(CreateDiscreteScrollViewerStyle());
            styles.Add(CreateTreeViewItemStyle(context));
            styles.Add(CreateBundleSectionStyle(context));
            styles.Add(CreateSectionStyle(context));
            styles.Add(CreateTablatureBorderStyle(context));
            context.PopParent();
            // The name scope is attached only when the collection is itself a styled element;
            // otherwise this step is skipped and the scope lives only in the context.
            if ((object)styles is StyledElement styledElement)
            {
                NameScope.SetNameScope(styledElement, context.AvaloniaNameScope);
            }
            // Marks the name scope completed once every style has been built; this runs whether or
            // not an element received the scope.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Builds a compiled binding with a single property step. The accessor factory reads that
        /// property through INotifyPropertyChanged, so the target refreshes when the source raises
        /// a change notification for it. No source is set here, so the binding resolves against the
        /// target's data context.
        /// </summary>
        private static CompiledBindingExtension CreateBinding(IPropertyInfo sourceProperty)
        {
            return new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(sourceProperty, new Func<WeakReference<object>, IPropertyInfo, Avalonia.Data.Core.Plugins.IPropertyAccessor>(PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
        }

        /// <summary>
        /// Shared pattern for a setter whose value comes from a markup extension. The setter is
        /// pushed as parent and the target property is set to Setter.Value before provideValue
        /// runs, so an extension such as a binding sees it is being provided to a setter and can
        /// return a binding object instead of a resolved value.
        /// </summary>
        private static Setter CreateProvidedSetter(XamlIlContext.Context<Styles> context, AvaloniaProperty property, Func<object> provideValue)
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
            var value = provideValue();
            // Cleared before the setter is popped so a later extension evaluated on the same
            // context does not see this setter's target property.
            context.ProvideTargetProperty = null;
            setter.Value = value;
            context.PopParent();
            return setter;
        }

        /// <summary>
        /// Style for MenuItem elements inside a flyout presenter with the "bundle" class. Header,
        /// enabled state and command are each bound to a source property given by a XamlIlHelpers
        /// property info, so menu contents come from the item's data context instead of fixed
        /// values.
        /// </summary>
        private static Style CreateMenuItemStyle(XamlIlContext.Context<Styles> context)
        {
            var style = new Style();
            context.PushParent(style);
            // Selectors compose inside-out: MenuFlyoutPresenter, then class "bundle", then any
            // descendant, then MenuItem, giving "MenuFlyoutPresenter.bundle MenuItem".
            style.Selector = Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.OfType(null, typeof(MenuFlyoutPresenter)), "bundle")), typeof(MenuItem));
            style.Add(CreateProvidedSetter(context, HeaderedSelectingItemsControl.HeaderProperty, () => CreateBinding(XamlIlHelpers.HeaderPropertyInfo()).ProvideValue(context)));
            style.Add(CreateProvidedSetter(context, InputElement.IsEnabledProperty, () => CreateBinding(XamlIlHelpers.IsEnabledPropertyInfo()).ProvideValue(context)));
            style.Add(CreateProvidedSetter(context, MenuItem.CommandProperty, () => CreateBinding(XamlIlHelpers.CommandPropertyInfo()).ProvideValue(context)));
            context.PopParent();
            return style;
        }

        /// <summary>
        /// Needs no context because every value is a literal. The outer selector is
        /// "TreeView.discrete /template/ ScrollViewer"; the nested styles reach the ScrollBars
        /// inside that viewer's own template, hiding them until the pointer is over the viewer.
        /// </summary>
        private static Style CreateDiscreteScrollViewerStyle()
        {
            return new Style
            {
                Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(TreeView)), "discrete")), typeof(ScrollViewer)),
                Children =
                {
                    new Style
                    {
                        // Nesting(null) stands for the parent selector's match. The transition
                        // sits on the always-matching base style, so opacity changes animate in
                        // both directions: 2,000,000 ticks of 100 ns each is a 0.2 second fade.
                        Selector = Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ScrollBar)),
                        Setters =
                        {
                            new Setter { Property = Visual.OpacityProperty, Value = 0d },
                            new Setter { Property = Animatable.TransitionsProperty, Value = new Transitions { new DoubleTransition { Property = Visual.OpacityProperty, Duration = TimeSpan.FromTicks(2000000L) } } },
                        },
                    },
                    new Style
                    {
                        Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ScrollBar)),
                        Setters =
                        {
                            new Setter { Property = Visual.OpacityProperty, Value = 1d },
                        },
                    },
                },
            };
        }

        /// <summary>
        /// Style for every TreeViewItem under a TreeView with class "bundle". It binds expansion
        /// state, removes padding, margin, minimum height and border, and sets a hand cursor. It
        /// replaces the control template and overrides the SelectionBorder background for selected
        /// and hovered states. Marked unsafe because the template content is created through a
        /// function pointer.
        /// </summary>
        private static unsafe Style CreateTreeViewItemStyle(XamlIlContext.Context<Styles> context)
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.OfType(null, typeof(TreeView)), "bundle")), typeof(TreeViewItem));
            // IsExpanded comes from the data context through a compiled binding, so expansion
            // follows the bound source property rather than only user clicks.
            style.Add(CreateProvidedSetter(context, TreeViewItem.IsExpandedProperty, () => CreateBinding(XamlIlHelpers.IsExpandedPropertyInfo()).ProvideValue(context)));
            style.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0, 0, 0, 0) });
            style.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
            style.Add(new Setter { Property = Layoutable.MinHeightProperty, Value = 0d });
            style.Add(new Setter { Property = InputElement.CursorProperty, Value = new Cursor(StandardCursorType.Hand) });
            style.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) });
            style.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0, 0, 0, 0) });

            // The template setter is built by hand, not through CreateProvidedSetter, because its
            // value is a ControlTemplate that must be created while the setter and the template
            // are both on the parent stack.
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // Content is deferred: the factory keeps a pointer to the static builder plus the
            // context and calls the builder when the template is applied, so the visual tree is
            // not created here.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&XamlClosure_70.Build_1, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Add(templateSetter);

            // This and the next three styles cover :selected alone and combined with :focus,
            // :pointerover, or both. Each sets the same brush on the template part named
            // SelectionBorder, so every selected combination gets this background.
            style.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":selected")), typeof(Border)), "SelectionBorder"),
                Setters = { new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) } },
            });
            style.Add(new Style
            {
                Selector = Selectors.Class(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":selected")), typeof(Border)), "SelectionBorder"), ":focus"),
                Setters = { new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) } },
            });
            style.Add(new Style
            {
                Selector = Selectors.Class(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":selected")), typeof(Border)), "SelectionBorder"), ":pointerover"),
                Setters = { new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) } },
            });
            style.Add(new Style
            {
                Selector = Selectors.Class(Selectors.Class(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":selected")), typeof(Border)), "SelectionBorder"), ":pointerover"), ":focus"),
                Setters = { new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) } },
            });
            // Hides the expand/collapse toggle in the template while the item has the :empty
            // pseudo-class, so leaf items show no chevron.
            style.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":empty")), typeof(ToggleButton)), "PART_ExpandCollapseChevron"),
                Setters = { new Setter { Property = Visual.IsVisibleProperty, Value = false } },
            });
            // No :selected in this selector, so it matches SelectionBorder under the pointer
            // whether or not the item is selected.
            style.Add(new Style
            {
                Selector = Selectors.Class(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Border)), "SelectionBorder"), ":pointerover"),
                Setters = { new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(4294046451u) } },
            });
            context.PopParent();
            return style;
        }

        /// <summary>
        /// Base style for ToggleButtons with class "bundleSection": square corners, stretched in
        /// both directions, horizontal padding of 16 and no border. Nested styles swap the
        /// TextBlock text of PART_ArrowIcon and PART_SectionIcon by check state:
        /// "chevron-right"/"folder" when unchecked or indeterminate, "chevron-down"/"folder-open"
        /// when checked.
        /// </summary>
        private static Style CreateBundleSectionStyle(XamlIlContext.Context<Styles> context)
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = Selectors.Class(Selectors.OfType(null, typeof(ToggleButton)), "bundleSection");
            style.Add(new Setter { Property = TemplatedControl.CornerRadiusProperty, Value = new CornerRadius(0, 0, 0, 0) });
            style.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) });
            style.Add(new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Stretch });
            style.Add(new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Stretch });
            style.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
            style.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(16, 0, 16, 0) });
            style.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0, 0, 0, 0) });
            // Clicks then cycle only between checked and unchecked. The :indeterminate selectors
            // still cover a null IsChecked set from code or a binding.
            style.Add(new Setter { Property = ToggleButton.IsThreeStateProperty, Value = false });

            // An Or selector applies one setter list to two alternatives: the named TextBlock
            // under an unchecked button or under an indeterminate one. The width of 24 is repeated
            // in the checked style so the arrow keeps the same width in every state.
            style.Add(new Style
            {
                Selector = Selectors.Or(new List<Selector>
                {
                    Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":unchecked")), typeof(TextBlock)), "PART_ArrowIcon"),
                    Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":indeterminate")), typeof(TextBlock)), "PART_ArrowIcon"),
                }),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 24d },
                    new Setter { Property = TextBlock.TextProperty, Value = "chevron-right" },
                },
            });
            style.Add(new Style
            {
                Selector = Selectors.Or(new List<Selector>
                {
                    Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":unchecked")), typeof(TextBlock)), "PART_SectionIcon"),
                    Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":indeterminate")), typeof(TextBlock)), "PART_SectionIcon"),
                }),
                Setters =
                {
                    new Setter { Property = TextBlock.TextProperty, Value = "folder" },
                },
            });
            // When checked, the template's ContentPresenter takes its background and border
            // thickness from the toggle's own properties through template bindings.
            style.Add(new Style
            {
                Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":checked")), typeof(ContentPresenter)),
                Setters =
                {
                    new Setter { Property = ContentPresenter.BackgroundProperty, Value = new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue() },
                    new Setter { Property = ContentPresenter.BorderThicknessProperty, Value = new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue() },
                },
            });
            style.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":checked")), typeof(TextBlock)), "PART_ArrowIcon"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 24d },
                    new Setter { Property = TextBlock.TextProperty, Value = "chevron-down" },
                },
            });
            style.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":checked")), typeof(TextBlock)), "PART_SectionIcon"),
                Setters =
                {
                    new Setter { Property = TextBlock.TextProperty, Value = "folder-open" },
                },
            });
            // On hover only the background changes; border thickness stays bound to the toggle's
            // own value.
            style.Add(new Style
            {
                Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ContentPresenter)),
                Setters =
                {
                    new Setter { Property = ContentPresenter.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) },
                    new Setter { Property = ContentPresenter.BorderThicknessProperty, Value = new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue() },
                },
            });

            // Built with context pushes because the TransformConverter call below receives the
            // context as its type descriptor context.
            var pressedStyle = new Style();
            context.PushParent(pressedStyle);
            pressedStyle.Selector = Selectors.Class(Selectors.Nesting(null), ":pressed");
            var renderTransformSetter = new Setter();
            context.PushParent(renderTransformSetter);
            renderTransformSetter.Property = Visual.RenderTransformProperty;
            // The string "none" is parsed by the converter and cast to ITransform, so a pressed
            // toggle gets that parsed transform.
            renderTransformSetter.Value = (ITransform)new TransformConverter().ConvertFrom((ITypeDescriptorContext)context, CultureInfo.InvariantCulture, "none");
            context.PopParent();
            pressedStyle.Add(renderTransformSetter);
            context.PopParent();
            style.Add(pressedStyle);

            style.Add(new Style
            {
                Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pressed")), typeof(ContentPresenter)),
                Setters =
                {
                    new Setter { Property = ContentPresenter.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) },
                },
            });
            context.PopParent();
            return style;
        }

        /// <summary>
        /// Matches only toggles carrying both "bundleSection" and "section", so it adds to the
        /// previous style for those buttons. It narrows padding to 15, adds a top and bottom border
        /// of 2, and takes backgrounds from the "Beige100" and "Beige200" resources.
        /// </summary>
        private static Style CreateSectionStyle(XamlIlContext.Context<Styles> context)
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(ToggleButton)), "bundleSection"), "section");
            style.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(15, 0, 15, 0) });
            // The static resource is looked up through the context's parent stack when the style
            // is built, not when it is applied.
            style.Add(CreateProvidedSetter(context, TemplatedControl.BackgroundProperty, () => new StaticResourceExtension("Beige100").ProvideValue(context)));
            style.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0, 2, 0, 2) });
            style.Add(new Setter { Property = TemplatedControl.BorderBrushProperty, Value = new ImmutableSolidColorBrush(4294967295u) });

            var checkedStyle = new Style();
            context.PushParent(checkedStyle);
            // When checked, the ContentPresenter repeats the same border and resource background
            // as the unchecked button.
            checkedStyle.Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":checked")), typeof(ContentPresenter));
            checkedStyle.Add(new Setter { Property = ContentPresenter.BorderThicknessProperty, Value = new Thickness(0, 2, 0, 2) });
            checkedStyle.Add(new Setter { Property = ContentPresenter.BorderBrushProperty, Value = new ImmutableSolidColorBrush(4294967295u) });
            checkedStyle.Add(CreateProvidedSetter(context, ContentPresenter.BackgroundProperty, () => new StaticResourceExtension("Beige100").ProvideValue(context)));
            context.PopParent();
            style.Add(checkedStyle);

            var hoverStyle = new Style();
            context.PushParent(hoverStyle);
            // Hover and pressed share one setter list through an Or selector, both using the
            // "Beige200" resource.
            hoverStyle.Selector = Selectors.Or(new List<Selector>
            {
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ContentPresenter)),
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pressed")), typeof(ContentPresenter)),
            });
            hoverStyle.Add(CreateProvidedSetter(context, ContentPresenter.BackgroundProperty, () => new StaticResourceExtension("Beige200").ProvideValue(context)));
            hoverStyle.Add(new Setter { Property = ContentPresenter.BorderThicknessProperty, Value = new Thickness(0, 2, 0, 2) });
            hoverStyle.Add(new Setter { Property = ContentPresenter.BorderBrushProperty, Value = new ImmutableSolidColorBrush(4294967295u) });
            context.PopParent();
            style.Add(hoverStyle);
            context.PopParent();
            return style;
        }

        /// <summary>
        /// Style for Border elements with class "bundleTablatureBorder". Its margin comes from a
        /// converter, its foreground and selected background from static resources, and it has
        /// rounded corners and horizontal padding of 8. A nested "selected" style swaps the
        /// background and foregrounds and removes the icon border.
        /// </summary>
        private static Style CreateTablatureBorderStyle(XamlIlContext.Context<Styles> context)
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = Selectors.Class(Selectors.OfType(null, typeof(Border)), "bundleTablatureBorder");
            style.Add(CreateProvidedSetter(context, Layoutable.MarginProperty, () =>
            {
                // The binding has no path, so the converter receives the data context object
                // itself and its output becomes the margin.
                var binding = new CompiledBindingExtension();
                binding.Converter = Renroza.Views.Converters.BundleTreeViewIndent;
                return binding.ProvideValue(context);
            }));
            style.Add(new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(8, 8, 8, 8) });
            style.Add(CreateProvidedSetter(context, TextElement.ForegroundProperty, () => new StaticResourceExtension("ControlForeground").ProvideValue(context)));
            style.Add(new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(16777215u) });
            style.Add(new Setter { Property = Decorator.PaddingProperty, Value = new Thickness(8, 0, 8, 0) });
            // Any descendant Border named "iconBorder" gets a 1-pixel border while the container
            // is not selected.
            style.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(Border)), "iconBorder"),
                Setters = { new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(1, 1, 1, 1) } },
            });

            var selectedStyle = new Style();
            context.PushParent(selectedStyle);
            // "selected" has no leading colon, so it is an ordinary style class that code or
            // bindings must add, not a pseudo-class the control sets.
            selectedStyle.Selector = Selectors.Class(Selectors.Nesting(null), "selected");
            selectedStyle.Add(CreateProvidedSetter(context, Border.BackgroundProperty, () => new StaticResourceExtension("GreyBlue600").ProvideValue(context)));
            // Sets the foreground of EditableName descendants of a selected border.
            selectedStyle.Add(new Style
            {
                Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(Renroza.Views.EditableName)),
                Setters = { new Setter { Property = TemplatedControl.ForegroundProperty, Value = new ImmutableSolidColorBrush(4294967295u) } },
            });
            // Sets the icon border thickness to 0 in the selected state, against the 1 from the
            // earlier nested style.
            selectedStyle.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(Border)), "iconBorder"),
                Setters = { new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(0, 0, 0, 0) } },
            });
            selectedStyle.Add(new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(TextBlock)), "nameTB"),
                Setters = { new Setter { Property = TextBlock.ForegroundProperty, Value = new ImmutableSolidColorBrush(4294967295u) } },
            });
            context.PopParent();
            style.Add(selectedStyle);
            // Balances the push of the border style; every helper must leave the parent stack as
            // it found it.
            context.PopParent();
            return style;
        }
    }
}

/*
 * Builds and returns a ControlTheme for CheckBox controls that look like menu rows: plain setters
 * for cursor, background, padding, alignment and corner radius, resource-backed setters for
 * foreground, font size and font families, and a two-way binding of IsChecked. The control's
 * template is attached as a deferred factory that calls Build_4. Nested styles then restyle
 * template parts by state: the icon's text and font switch between unchecked and checked, and the
 * background border changes on pointer-over, press and check. All steps share one context whose
 * parent stack must be pushed and popped in matched pairs.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_1
        {
            public static unsafe object Build_3(IServiceProvider serviceProvider)
            {
                // The context carries the parent stack and the current target property for every
                // ProvideValue call below, so each PushParent must be matched by a PopParent
                // before the next sibling is built.
                var context = CreateContext(serviceProvider);

                // Local helper that wraps the push, resolve, clear and pop sequence for a setter
                // whose value is a StaticResource lookup. The resource is resolved once, here,
                // when the theme is built.
                Setter ResourceSetter(AvaloniaProperty property, string resourceKey)
                {
                    var setter = new Setter { Property = property };
                    context.PushParent(setter);
                    // Every resource and binding lookup here uses the same target property from
                    // XamlIlHelpers.SetterValuePropertyInfo().
                    context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                    setter.Value = new StaticResourceExtension(resourceKey).ProvideValue(context);
                    // Cleared so that the next ProvideValue call does not see the target property
                    // left over from this setter.
                    context.ProvideTargetProperty = null;
                    context.PopParent();
                    return setter;
                }

                var theme = new ControlTheme();
                // The theme stays on the parent stack for the whole build and is popped just
                // before it is returned.
                context.PushParent(theme);
                theme.TargetType = typeof(CheckBox);

                theme.Add(new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
                // The alpha byte is zero, so the background is transparent.
                theme.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)));
                // Thickness arguments are left, top, right and bottom, so this gives 12
                // horizontally and 10 vertically.
                theme.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 10, 12, 10)));

                var isCheckedSetter = new Setter { Property = ToggleButton.IsCheckedProperty };
                context.PushParent(isCheckedSetter);
                // The path has one step, read through an INotifyPropertyChanged accessor so
                // changes on the source reach the checkbox. TwoWay also writes user toggles back
                // to that property.
                var isCheckedBinding = new CompiledBindingExtension(
                    new CompiledBindingPathBuilder(1)
                        .Property(XamlIlHelpers.SideMenuItemIsSelectedPropertyInfo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build())
                {
                    Mode = BindingMode.TwoWay
                };
                context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                isCheckedSetter.Value = isCheckedBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                context.PopParent();
                theme.Add(isCheckedSetter);

                theme.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                theme.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
                theme.Add(ResourceSetter(TemplatedControl.ForegroundProperty, "SideMenuForeground"));
                theme.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8, 8, 8, 8)));
                theme.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                theme.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top));
                theme.Add(new Setter(Layoutable.MinHeightProperty, 0d));
                // With three-state off, clicking only moves between checked and unchecked, which
                // the :checked and :unchecked styles below handle.
                theme.Add(new Setter(ToggleButton.IsThreeStateProperty, false));
                theme.Add(ResourceSetter(TemplatedControl.FontSizeProperty, "M"));

                var templateSetter = new Setter { Property = TemplatedControl.TemplateProperty };
                context.PushParent(templateSetter);
                var template = new ControlTemplate();
                context.PushParent(template);
                // The template tree is not built here. The factory stores a pointer to Build_4 and
                // the current context, and builds the tree from them when the template is
                // instantiated.
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(
                    (nint)(delegate*<IServiceProvider, object>)&Build_4, context);
                context.PopParent();
                templateSetter.Value = template;
                context.PopParent();
                theme.Add(templateSetter);

                var countStyle = new Style();
                context.PushParent(countStyle);
                // Nesting(null) stands for the checkbox this theme styles. Template() steps into
                // its template to reach the TextBlock named countTb.
                countStyle.Selector = Selectors.Nesting(null).Template().OfType(typeof(TextBlock)).Name("countTb");
                countStyle.Add(ResourceSetter(TextBlock.ForegroundProperty, "SideMenuForegroundLight"));
                context.PopParent();
                theme.Add(countStyle);

                var uncheckedIconStyle = new Style();
                context.PushParent(uncheckedIconStyle);
                // The same PART_Icon TextBlock gets its glyph text and font family from whichever
                // of this style and the :checked icon style matches.
                uncheckedIconStyle.Selector = Selectors.Nesting(null).Class(":unchecked").Template().OfType(typeof(TextBlock)).Name("PART_Icon");
                uncheckedIconStyle.Add(new Setter(TextBlock.TextProperty, "square"));
                uncheckedIconStyle.Add(ResourceSetter(TextBlock.FontFamilyProperty, "FaLight"));
                context.PopParent();
                theme.Add(uncheckedIconStyle);

                var hoverStyle = new Style();
                context.PushParent(hoverStyle);
                // Or joins the pointer-over and pressed selectors, so both states give the
                // background border the same brush.
                hoverStyle.Selector = Selectors.Or(new List<Selector>
                {
                    Selectors.Nesting(null).Class(":pointerover").Template().OfType(typeof(Border)).Name("PART_BackgroundBorder"),
                    Selectors.Nesting(null).Class(":pressed").Template().OfType(typeof(Border)).Name("PART_BackgroundBorder")
                });
                hoverStyle.Add(ResourceSetter(Border.BackgroundProperty, "SideMenuBackgroundPointerover"));
                context.PopParent();
                theme.Add(hoverStyle);

                var checkedIconStyle = new Style();
                context.PushParent(checkedIconStyle);
                checkedIconStyle.Selector = Selectors.Nesting(null).Class(":checked").Template().OfType(typeof(TextBlock)).Name("PART_Icon");
                checkedIconStyle.Add(new Setter(TextBlock.TextProperty, "square-check"));
                checkedIconStyle.Add(ResourceSetter(TextBlock.FontFamilyProperty, "FaSolid"));
                checkedIconStyle.Add(new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFFu)));
                context.PopParent();
                theme.Add(checkedIconStyle);

                // This style and the next have only literal brush values, so they are built
                // without pushing onto the context.
                var checkedStyle = new Style { Selector = Selectors.Nesting(null).Class(":checked") };
                checkedStyle.Add(new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFFu)));
                theme.Add(checkedStyle);

                var checkedCountStyle = new Style
                {
                    Selector = Selectors.Nesting(null).Class(":checked").Template().OfType(typeof(TextBlock)).Name("countTb")
                };
                checkedCountStyle.Add(new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFFu)));
                theme.Add(checkedCountStyle);

                var checkedBackgroundStyle = new Style();
                context.PushParent(checkedBackgroundStyle);
                // Sets the background border's brush while checked, next to the white foreground,
                // count and icon set by the styles above.
                checkedBackgroundStyle.Selector = Selectors.Nesting(null).Class(":checked").Template().OfType(typeof(Border)).Name("PART_BackgroundBorder");
                checkedBackgroundStyle.Add(ResourceSetter(Border.BackgroundProperty, "GreyBlue600"));
                context.PopParent();
                theme.Add(checkedBackgroundStyle);

                // Pops the theme pushed at the start, which leaves the context's parent stack as
                // it was on entry.
                context.PopParent();
                return theme;
            }
        }
    }
}

/*
 * Fills a Styles collection with two styles: one for DifficultyTag controls and one for
 * DifficultyFilter controls. Each style sets layout values, a control template and green resource
 * brushes by default. Nested styles swap in orange, red or blue brushes when the control's
 * Difficulty property is Intermediate, Hard or Expert. Two local helpers build these pieces, and
 * each pushes its new object onto the shared context's parent stack and pops it before returning,
 * so resource lookups see the right parent chain.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;
using Renroza.Core;
using Renroza.Views;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>
        /// The given styles instance becomes both root and intermediate root of the context. The
        /// tag style is appended to it first, then the filter style.
        /// </summary>
        public static unsafe void PopulateDifficultyTag(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { AppStyles.DifficultyTagNamespaceInfo.Singleton }, "avares://Notepan/Views/TabLibrary/Filters/DifficultyTag.axaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;

            // Builds a setter whose value is a StaticResource lookup of key, resolved when
            // ProvideValue runs. ProvideTargetProperty points at the setter's Value only during
            // that call and is cleared afterwards, so later lookups don't inherit it.
            Setter ResourceSetter(AvaloniaProperty property, object key)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
                var value = new StaticResourceExtension(key).ProvideValue(context);
                context.ProvideTargetProperty = null;
                setter.Value = value;
                context.PopParent();
                return setter;
            }

            // The selector is the nesting selector, meaning the enclosing style's target, plus a
            // property-equals test. For example, Hard with "Red50", "Red200", "Red700" gives
            // background Red50, border Red200 and foreground Red700.
            Style DifficultyStyle(AvaloniaProperty difficultyProperty, Difficulty difficulty, string background, string borderBrush, string foreground)
            {
                var style = new Style();
                context.PushParent(style);
                style.Selector = Selectors.PropertyEquals(Selectors.Nesting(null), difficultyProperty, difficulty);
                style.Add(ResourceSetter(TemplatedControl.BackgroundProperty, background));
                style.Add(ResourceSetter(TemplatedControl.BorderBrushProperty, borderBrush));
                style.Add(ResourceSetter(TemplatedControl.ForegroundProperty, foreground));
                context.PopParent();
                return style;
            }

            // The outer styles object stays on the parent stack until the final PopParent, so
            // every push below must be popped before that.
            context.PushParent(styles);

            // DifficultyTag
            var tagStyle = new Style();
            context.PushParent(tagStyle);
            tagStyle.Selector = Selectors.OfType(null, typeof(DifficultyTag));
            tagStyle.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 4, 12, 4)));
            tagStyle.Add(new Setter(TemplatedControl.FontSizeProperty, 14d));
            tagStyle.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(40, 40, 40, 40)));
            // Easy is the default and has no nested style, so an Easy tag shows the green setters
            // below.
            tagStyle.Add(new Setter(DifficultyTag.DifficultyProperty, Difficulty.Easy));
            tagStyle.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            tagStyle.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            tagStyle.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
            tagStyle.Add(ResourceSetter(TemplatedControl.ForegroundProperty, "Green600"));
            tagStyle.Add(ResourceSetter(TemplatedControl.BorderBrushProperty, "Green200"));
            tagStyle.Add(ResourceSetter(TemplatedControl.BackgroundProperty, "Green50"));
            // The template content is not built here; the factory keeps a pointer to Build_1
            // together with the context for later use.
            tagStyle.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&AppStyles.XamlClosure_99.Build_1, context)
            }));
            // The three nested selectors test one property for different values, so at most one
            // matches and their order does not change the result.
            tagStyle.Add(DifficultyStyle(DifficultyTag.DifficultyProperty, Difficulty.Intermediate, "Orange50", "Orange200", "Orange600"));
            tagStyle.Add(DifficultyStyle(DifficultyTag.DifficultyProperty, Difficulty.Hard, "Red50", "Red200", "Red700"));
            tagStyle.Add(DifficultyStyle(DifficultyTag.DifficultyProperty, Difficulty.Expert, "Blue50", "Blue200", "Blue600"));
            context.PopParent();
            styles.Add(tagStyle);

            // DifficultyFilter
            var filterStyle = new Style();
            context.PushParent(filterStyle);
            filterStyle.Selector = Selectors.OfType(null, typeof(DifficultyFilter));
            filterStyle.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
            filterStyle.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(20, 16, 20, 16)));
            // FontSize comes from the resource key M here, while the tag uses a fixed 14.
            filterStyle.Add(ResourceSetter(TemplatedControl.FontSizeProperty, "M"));
            filterStyle.Add(ResourceSetter(TemplatedControl.BackgroundProperty, "Green50"));
            filterStyle.Add(ResourceSetter(TemplatedControl.BorderBrushProperty, "Green200"));
            filterStyle.Add(ResourceSetter(TemplatedControl.ForegroundProperty, "Green600"));
            filterStyle.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            filterStyle.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&AppStyles.XamlClosure_99.Build_2, context)
            }));
            // These are the same overrides as the tag's, but they match on DifficultyFilter's own
            // DifficultyProperty, and this style sets no default difficulty.
            filterStyle.Add(DifficultyStyle(DifficultyFilter.DifficultyProperty, Difficulty.Intermediate, "Orange50", "Orange200", "Orange600"));
            filterStyle.Add(DifficultyStyle(DifficultyFilter.DifficultyProperty, Difficulty.Hard, "Red50", "Red200", "Red700"));
            filterStyle.Add(DifficultyStyle(DifficultyFilter.DifficultyProperty, Difficulty.Expert, "Blue50", "Blue200", "Blue600"));
            context.PopParent();
            styles.Add(filterStyle);

            context.PopParent();
            // Runs only after the parent stack has been fully unwound and both styles are added.
            context.AvaloniaNameScope.Complete();
        }
    }
}

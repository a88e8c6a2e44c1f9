#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Renroza.Views;

namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class CompiledXaml
    {
        /// <summary>
        /// Every PushParent on context must be matched by one PopParent. StaticResource lookups
        /// walk the pushed parents, so an unbalanced stack makes them search the wrong objects.
        /// </summary>
        public static unsafe void PopulateNotificationBanner(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { NotificationBannerNamespaceInfo.Singleton }, "avares://Notepan/Views/Notification/NotificationBanner.axaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            // The banner style stays pushed until the end of the method. Every nested style is
            // pushed on top of it and popped before being added to it.
            var banner = BeginStyle(context, Selectors.OfType(null, typeof(NotificationBanner)));
            banner.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            banner.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(20, 20, 20, 20)));
            banner.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF)));
            banner.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
            // Resource setters read the key once, here, through the parents pushed on context.
            // Later changes to that resource are not followed.
            banner.Add(ResourceSetter(context, TemplatedControl.BorderBrushProperty, "Accent200"));
            banner.Add(ResourceSetter(context, TemplatedControl.ForegroundProperty, "Accent"));
            banner.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(12, 12, 12, 12)));
            banner.Add(new Setter(NotificationBanner.IconFontSizeProperty, 25.0));
            banner.Add(new Setter(NotificationBanner.IconProperty, "triangle-exclamation"));
            banner.Add(new Setter(NotificationBanner.TitleProperty, "Title"));
            banner.Add(new Setter(NotificationBanner.MessageProperty, "Some message"));
            banner.Add(new Setter(NotificationBanner.CommandTextProperty, "Button"));

            // A nested "^" style, matching the banner itself, holds the template setter.
            var templateStyle = BeginStyle(context, Selectors.Nesting(null));
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // The template content is not built here. BuildTemplate runs each time the template is
            // applied, and it is passed as a function pointer cast to nint.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&NotificationBannerClosure.BuildTemplate, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            templateStyle.Add(templateSetter);
            // Order matters. A later style wins over an earlier one at the same priority, so the
            // colour variants below must stay after these default states and this fill.
            EndStyle(context, banner, templateStyle);

            AddButtonStates(context, banner, "AccentPointerover");

            var fill = BeginStyle(context, Selectors.Class(Selectors.Nesting(null), "fill"));
            fill.Add(ResourceSetter(context, TemplatedControl.BackgroundProperty, "Accent50"));
            EndStyle(context, banner, fill);

            AddColorClass(banner, "blue", BannerColor.Blue);
            AddColorClass(banner, "orange", BannerColor.Orange);
            AddColorClass(banner, "red", BannerColor.Red);
            AddColorClass(banner, "green", BannerColor.Green);
            AddColorClass(banner, "beige", BannerColor.Beige);
            AddColorClass(banner, "lightbeige", BannerColor.LightBeige);

            AddColorVariant(context, banner, BannerColor.Blue, "Blue500", "Blue600", "Blue50", "Blue200");
            AddColorVariant(context, banner, BannerColor.Orange, "Orange400", "Orange500", "Orange50", "Orange200");
            AddColorVariant(context, banner, BannerColor.Red, "Red500", "Red600", "Red50", "Red200");
            AddColorVariant(context, banner, BannerColor.Green, "Green500", "Green600", "Green50", "Green200");
            // LightBeige and Beige share the foreground and pointer-over keys. They differ only in
            // their fill and border keys.
            AddColorVariant(context, banner, BannerColor.LightBeige, "Beige800", "Beige900", "Beige50", "Beige200");
            AddColorVariant(context, banner, BannerColor.Beige, "Beige800", "Beige900", "Beige100", "Beige300");

            context.PopParent();
            styles.Add(banner);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Pushes the style as the current parent so setters inside it resolve resources through
        /// it. Each call must be closed by EndStyle, which pops the style and only then adds it to
        /// parent.
        /// </summary>
        private static Style BeginStyle(XamlIlContext.Context<Styles> context, Selector selector)
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = selector;
            return style;
        }

        private static void EndStyle(XamlIlContext.Context<Styles> context, StyleBase parent, Style style)
        {
            context.PopParent();
            parent.Add(style);
        }

        private static Setter ResourceSetter(XamlIlContext.Context<Styles> context, AvaloniaProperty property, string key)
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            // The target is set only for this ProvideValue call and cleared afterwards, so no
            // later extension sees a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.SetterValuePropertyInfo();
            setter.Value = new StaticResourceExtension(key).ProvideValue((IServiceProvider)context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            return setter;
        }

        private static Selector PresenterOf(string pseudoClass)
        {
            // Matches, for example, "^ /template/ Button:pointerover /template/ ContentPresenter":
            // the presenter inside the banner's template button while that button has the
            // pseudo-class.
            return Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Button)), pseudoClass)), typeof(ContentPresenter));
        }

        private static void AddButtonStates(XamlIlContext.Context<Styles> context, Style parent, string backgroundKey)
        {
            // Pointer-over and pressed share one look.
            var states = BeginStyle(context, Selectors.Or((IReadOnlyList<Selector>)new List<Selector> { PresenterOf(":pointerover"), PresenterOf(":pressed") }));
            states.Add(ResourceSetter(context, ContentPresenter.BackgroundProperty, backgroundKey));
            states.Add(new Setter(ContentPresenter.ForegroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF)));
            EndStyle(context, parent, states);
        }

        private static void AddColorClass(Style banner, string className, BannerColor color)
        {
            // Nothing is pushed on context here, because the only setter has a literal value and
            // needs no resource lookup.
            var style = new Style { Selector = Selectors.Class(Selectors.Nesting(null), className) };
            style.Add(new Setter(NotificationBanner.ColorProperty, color));
            banner.Add(style);
        }

        /// <summary>
        /// foregroundKey sets the text colour. pointerOverKey sets the hovered or pressed button
        /// background. fillKey and borderKey apply only while the banner also has the "fill" class.
        /// </summary>
        private static void AddColorVariant(XamlIlContext.Context<Styles> context, Style banner, BannerColor color, string foregroundKey, string pointerOverKey, string fillKey, string borderKey)
        {
            var variant = BeginStyle(context, Selectors.PropertyEquals(Selectors.Nesting(null), NotificationBanner.ColorProperty, color));
            variant.Add(ResourceSetter(context, TemplatedControl.ForegroundProperty, foregroundKey));
            AddButtonStates(context, variant, pointerOverKey);

            var fill = BeginStyle(context, Selectors.Class(Selectors.Nesting(null), "fill"));
            fill.Add(ResourceSetter(context, TemplatedControl.BackgroundProperty, fillKey));
            fill.Add(ResourceSetter(context, TemplatedControl.BorderBrushProperty, borderKey));
            EndStyle(context, variant, fill);

            EndStyle(context, banner, variant);
        }
    }
}
#pragma warning restore 1591

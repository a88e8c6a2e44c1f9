/*
 * Supplies one factory per palette shade for the app styles. Each public Build method takes the
 * service provider for the current XAML load, passes a fixed colour resource key to CreateBrush,
 * and returns the result typed as object. CreateBrush does the shared work: it resolves the key as
 * a static resource through that provider and stores the resolved value as the Color of a new
 * SolidColorBrush. The methods keep no state between calls, so they can be called in any order,
 * and every call yields a separate brush.
 */
using System;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        private partial class XamlClosure_11
        {
            /// <summary>
            /// The brush name and the colour key line up by name, so BuildBlue800Brush asks for
            /// Blue800Color. If a colour resource is renamed, the string here must change with it,
            /// because the literal is checked only when the lookup runs.
            /// </summary>
            public static object BuildBlue800Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Blue800Color");
            }

            public static object BuildBlue900Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Blue900Color");
            }

            public static object BuildBlue950Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Blue950Color");
            }

            /// <summary>
            /// The Orange, Green and Red series follow the same pattern as Blue. A new shade needs
            /// a method with the matching key string, as with Orange300Color for
            /// BuildOrange300Brush.
            /// </summary>
            public static object BuildOrange50Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange50Color");
            }

            public static object BuildOrange100Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange100Color");
            }

            public static object BuildOrange200Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange200Color");
            }

            public static object BuildOrange300Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange300Color");
            }

            public static object BuildOrange400Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange400Color");
            }

            public static object BuildOrange500Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange500Color");
            }

            public static object BuildOrange600Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange600Color");
            }

            public static object BuildOrange700Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange700Color");
            }

            public static object BuildOrange800Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange800Color");
            }

            public static object BuildOrange900Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange900Color");
            }

            public static object BuildOrange950Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Orange950Color");
            }

            /// <summary>
            /// The declared return type is object, so callers get the brush without its static type
            /// and must cast it to SolidColorBrush or IBrush to use it as one.
            /// </summary>
            public static object BuildGreen50Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green50Color");
            }

            public static object BuildGreen100Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green100Color");
            }

            public static object BuildGreen200Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green200Color");
            }

            public static object BuildGreen300Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green300Color");
            }

            public static object BuildGreen400Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green400Color");
            }

            public static object BuildGreen500Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green500Color");
            }

            public static object BuildGreen600Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green600Color");
            }

            public static object BuildGreen700Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green700Color");
            }

            public static object BuildGreen800Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green800Color");
            }

            public static object BuildGreen900Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green900Color");
            }

            public static object BuildGreen950Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Green950Color");
            }

            public static object BuildRed50Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red50Color");
            }

            public static object BuildRed100Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red100Color");
            }

            public static object BuildRed200Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red200Color");
            }

            public static object BuildRed300Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red300Color");
            }

            public static object BuildRed400Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red400Color");
            }

            public static object BuildRed500Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red500Color");
            }

            public static object BuildRed600Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red600Color");
            }

            public static object BuildRed700Brush(IServiceProvider serviceProvider)
            {
                return CreateBrush(serviceProvider, "Red700Color");
            }

            // Builds a brush whose colour is the static resource with the given key.
            private static SolidColorBrush CreateBrush(IServiceProvider serviceProvider, string colorKey)
            {
                // A new brush is made on every call, so brushes from two builders, or from two
                // calls of one builder, never share an instance. Changing one brush's Color later
                // leaves the others as they were.
                SolidColorBrush brush = new SolidColorBrush();
                // ProvideValue resolves the key against the resource context that serviceProvider
                // exposes at this moment, so the result depends on which provider the caller
                // passes. If the lookup throws, the exception leaves CreateBrush here and the new
                // brush is discarded unreturned.
                object color = new StaticResourceExtension(colorKey).ProvideValue(serviceProvider);
                // The resolved value is typed object, and SetValue accepts object, so the colour
                // is assigned through the property system with no cast to Color. For
                // Orange300Color, the brush paints whatever value that resource holds.
                brush.SetValue(SolidColorBrush.ColorProperty, color);
                // The method returns SolidColorBrush, which the public builders widen to object.
                return brush;
            }
        }
    }
}

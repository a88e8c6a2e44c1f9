/*
 * Gives each compiled style document a provider of the XML namespace prefixes it declared. The
 * base class stores the (prefix, URI) pairs and, on the first read of XmlNamespaces, turns each
 * URI into the CLR namespaces behind it: a "using:" URI maps to one namespace of this assembly,
 * and any other URI is looked up in the XmlnsDefinition attributes of the loaded assemblies. Each
 * subclass is a single instance whose private constructor lists its document's declarations; the
 * context factories pass one of them to the XAML runtime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Metadata;

namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// The XML namespaces a compiled document declared, by prefix ("" is the default namespace),
    /// each with the CLR namespaces it stands for. Markup extensions that resolve a type name at
    /// run time (x:Type written as "prefix:Name") read this.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class XmlNamespaceInfoProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
    {
        /// <summary>
        /// Besides Avalonia's own namespaces, this URI also resolves to Renroza.Views, which the
        /// app's assembly maps to it, so the default prefix finds the app's controls too.
        /// </summary>
        public const string AvaloniaXmlns = "https://github.com/avaloniaui";
        private readonly (string Prefix, string Uri)[] _declarations;
        /// <summary>
        /// Built on first read and then kept, so the assembly scan reflects only the assemblies
        /// loaded at that moment.
        /// </summary>
        private IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>? _xmlNamespaces;

        protected XmlNamespaceInfoProvider(params (string Prefix, string Uri)[] declarations)
        {
            _declarations = declarations;
        }

        /// <summary>
        /// ToDictionary throws on a repeated prefix; every declaration list below uses distinct
        /// prefixes.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            => _xmlNamespaces ??= _declarations.ToDictionary(d => d.Prefix, d => Resolve(d.Uri));

        // "using:X" names one CLR namespace of this assembly; an xmlns URI stands for every CLR
        // namespace an assembly maps to it with [XmlnsDefinition].
        private static IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo> Resolve(string uri)
        {
            // The check is ordinal and case-sensitive, so "Using:X" goes on to the attribute scan.
            if (uri.StartsWith("using:", StringComparison.Ordinal))
            {
                return new[]
                {
                    new AvaloniaXamlIlXmlNamespaceInfo
                    {
                        // "using:Renroza.Views" gives ClrNamespace "Renroza.Views" in this
                        // assembly.
                        ClrNamespace = uri.Substring("using:".Length),
                        ClrAssemblyName = typeof(XmlNamespaceInfoProvider).Assembly.GetName().Name
                    }
                };
            }

            var infos = new List<AvaloniaXamlIlXmlNamespaceInfo>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                foreach (var definition in assembly.GetCustomAttributes<XmlnsDefinitionAttribute>())
                {
                    // String == is an exact ordinal match; a URI that differs only by a trailing
                    // slash finds nothing.
                    if (definition.XmlNamespace == uri)
                    {
                        infos.Add(new AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = definition.ClrNamespace,
                            ClrAssemblyName = assembly.GetName().Name
                        });
                    }
                }
            }
            // A URI that no assembly declares gives an empty list, not an error.
            return infos;
        }
    }

    /// <summary>Styles/Menus.axaml.</summary>
    public sealed class MenusNamespaceInfo : XmlNamespaceInfoProvider
    {
        /// <summary>
        /// The private constructor and static instance mean that one instance, and one cached
        /// dictionary, serve every context built for this document.
        /// </summary>
        public static MenusNamespaceInfo Singleton { get; } = new();
        private MenusNamespaceInfo() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views"), ("vm", "using:Renroza.ViewModels")) { }
    }

    /// <summary>Styles/Styles.axaml.</summary>
    public sealed class StylesNamespaceInfo : XmlNamespaceInfoProvider
    {
        public static StylesNamespaceInfo Singleton { get; } = new();
        private StylesNamespaceInfo() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views")) { }
    }

    /// <summary>Styles/ComboBox.axaml.</summary>
    public sealed class ComboBoxNamespaceInfo : XmlNamespaceInfoProvider
    {
        public static ComboBoxNamespaceInfo Singleton { get; } = new();
        private ComboBoxNamespaceInfo() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views"), ("vm", "using:Renroza.ViewModels")) { }
    }

    public partial class AppStyles
    {
        /// <summary>Styles/SideMenuStyles.axaml.</summary>
        public sealed class SideMenuStylesNamespaceInfo : XmlNamespaceInfoProvider
        {
            public static SideMenuStylesNamespaceInfo Singleton { get; } = new();
            private SideMenuStylesNamespaceInfo() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views")) { }
        }

        /// <summary>Styles/Theme.axaml.</summary>
        public sealed class ThemeNamespaceInfo : XmlNamespaceInfoProvider
        {
            public static ThemeNamespaceInfo Singleton { get; } = new();
            /// <summary>
            /// The theme document declares only the default namespace.
            /// </summary>
            private ThemeNamespaceInfo() : base(("", AvaloniaXmlns)) { }
        }

        /// <summary>Views/TabLibrary/Filters/DifficultyTag.axaml.</summary>
        public sealed class DifficultyTagNamespaceInfo : XmlNamespaceInfoProvider
        {
            public static DifficultyTagNamespaceInfo Singleton { get; } = new();
            private DifficultyTagNamespaceInfo() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views")) { }
        }
    }

    /// <summary>Views/TablatureEditor/Bundle/BundleStyles.axaml.</summary>
    public sealed class NamespaceInfoProvider : XmlNamespaceInfoProvider
    {
        public static NamespaceInfoProvider Singleton { get; } = new();
        private NamespaceInfoProvider() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views"), ("vm", "using:Renroza.ViewModels")) { }
    }

    /// <summary>Views/Notification/NotificationBanner.axaml.</summary>
    public sealed class NotificationBannerNamespaceInfo : XmlNamespaceInfoProvider
    {
        public static NotificationBannerNamespaceInfo Singleton { get; } = new();
        private NotificationBannerNamespaceInfo() : base(("", AvaloniaXmlns), ("views", "using:Renroza.Views")) { }
    }
}

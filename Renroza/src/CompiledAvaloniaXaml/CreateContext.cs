using System;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    // Deferred content (templates, deferred resources) builds with the service provider it is
    // given when it is applied; each closure class wraps that provider in a context of its own.
    public partial class AppStyles
    {
        internal static XamlIlContext.Context<Styles> CreateContext(IServiceProvider serviceProvider)
            => new(serviceProvider, new object[] { StylesNamespaceInfo.Singleton }, "avares://Notepan/");
    }

    public partial class PricingPlanTemplates
    {
        internal static XamlIlContext.Context<Styles> CreateContext(IServiceProvider serviceProvider)
            => new(serviceProvider, new object[] { ComboBoxNamespaceInfo.Singleton }, "avares://Notepan/");
    }

    public partial class AvaloniaResources
    {
        internal static XamlIlContext.Context<Styles> CreateContext(IServiceProvider serviceProvider)
            => new(serviceProvider, new object[] { NamespaceInfoProvider.Singleton }, "avares://Notepan/");
    }

    public partial class CompiledXaml
    {
        internal static XamlIlContext.Context<Styles> CreateContext(IServiceProvider serviceProvider)
            => new(serviceProvider, new object[] { NotificationBannerNamespaceInfo.Singleton }, "avares://Notepan/");
    }
}

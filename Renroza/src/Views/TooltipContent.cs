using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Renroza.Core;

namespace Renroza.Views;

/// <summary>
/// Templated content for tooltips: header, details, optional divider and an input text, arranged
/// per Layout.
/// </summary>
public class TooltipContent : TemplatedControl
{
    public static readonly StyledProperty<string> HeaderProperty =
        AvaloniaProperty.Register<TooltipContent, string>(nameof(Header));

    public static readonly StyledProperty<string> DetailsProperty =
        AvaloniaProperty.Register<TooltipContent, string>(nameof(Details));

    public static readonly StyledProperty<bool> ShowDividerProperty =
        AvaloniaProperty.Register<TooltipContent, bool>(nameof(ShowDivider));

    public static readonly StyledProperty<string> InputProperty =
        AvaloniaProperty.Register<TooltipContent, string>(nameof(Input));

    public static readonly StyledProperty<TooltipLayout> LayoutProperty =
        AvaloniaProperty.Register<TooltipContent, TooltipLayout>(nameof(Layout), TooltipLayout.Full);

    public TooltipLayout Layout
    {
        get => GetValue<TooltipLayout>(LayoutProperty);
        set => SetValue(LayoutProperty, value);
    }

    public string Input
    {
        get => GetValue<string>(InputProperty);
        set => SetValue(InputProperty, value);
    }

    public bool ShowDivider
    {
        get => GetValue<bool>(ShowDividerProperty);
        set => SetValue(ShowDividerProperty, value);
    }

    public string Details
    {
        get => GetValue<string>(DetailsProperty);
        set => SetValue(DetailsProperty, value);
    }

    public string Header
    {
        get => GetValue<string>(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }
}

/*
 * Defines a templated tag control whose label, tooltip, color, outline and close flag are Avalonia
 * styled properties, so styles, bindings and the control template can set them.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Renroza.Core;
using System.Diagnostics.CodeAnalysis;

namespace Renroza.Views;

public class Tag : TemplatedControl
{
    /// <summary>
    /// Each registration keys the value by owner Tag and the property name; an unset value falls
    /// back to the default given here.
    /// </summary>
    public static readonly StyledProperty<string?> LabelProperty =
        AvaloniaProperty.Register<Tag, string?>(nameof(Label), defaultValue: null);

    public static readonly StyledProperty<string?> TooltipProperty =
        AvaloniaProperty.Register<Tag, string?>(nameof(Tooltip), defaultValue: null);

    /// <summary>
    /// Unset tags are Grey700, unoutlined and not closable.
    /// </summary>
    public static readonly StyledProperty<RenrozaColor> ColorProperty =
        AvaloniaProperty.Register<Tag, RenrozaColor>(nameof(Color), defaultValue: RenrozaColor.Grey700);

    public static readonly StyledProperty<bool> OutlineProperty =
        AvaloniaProperty.Register<Tag, bool>(nameof(Outline), defaultValue: false);

    public static readonly StyledProperty<bool> CanCloseProperty =
        AvaloniaProperty.Register<Tag, bool>(nameof(CanClose), defaultValue: false);

    /// <summary>
    /// The wrappers forward to GetValue and SetValue, so values from styles or bindings are what
    /// these return.
    /// </summary>
    [NotNull]
    public string? Label
    {
        get => GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    /// <summary>
    /// [NotNull] lets nullable analysis treat the returned string as non-null.
    /// </summary>
    [NotNull]
    public string? Tooltip
    {
        get => GetValue(TooltipProperty);
        set => SetValue(TooltipProperty, value);
    }

    public RenrozaColor Color
    {
        get => GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public bool Outline
    {
        get => GetValue(OutlineProperty);
        set => SetValue(OutlineProperty, value);
    }

    public bool CanClose
    {
        get => GetValue(CanCloseProperty);
        set => SetValue(CanCloseProperty, value);
    }
}

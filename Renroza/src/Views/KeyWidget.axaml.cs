/*
 * Templated control that holds a styled bool PressTwice for styles and bindings to set; it has no
 * logic of its own.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Controls.Primitives;

namespace Renroza.Views;

public class KeyWidget : TemplatedControl
{
    public static readonly StyledProperty<bool> PressTwiceProperty =
        AvaloniaProperty.Register<KeyWidget, bool>(nameof(PressTwice));

    public bool PressTwice
    {
        get => GetValue<bool>(PressTwiceProperty);
        set => SetValue(PressTwiceProperty, value);
    }
}

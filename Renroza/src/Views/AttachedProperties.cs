using Avalonia;
using Avalonia.Controls;

namespace Renroza.Views;

/// <summary>
/// General-purpose attached values that styles set from view-model data and then select on
/// (the menu styles keep a MenuItemViewModel's IsChecked here).
/// </summary>
public class AttachedProperties : AvaloniaObject
{
    public static readonly AttachedProperty<bool> AttachedBooleanProperty =
        AvaloniaProperty.RegisterAttached<AttachedProperties, Control, bool>("AttachedBoolean");

    public static bool GetAttachedBoolean(Control element) => element.GetValue(AttachedBooleanProperty);

    public static void SetAttachedBoolean(Control element, bool value) => element.SetValue(AttachedBooleanProperty, value);
}

/*
 * A list box that drops all key presses while DisableNavigation is true, yet still uses the plain
 * list box styling.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace Renroza.Views;

public class NotepanListBox : ListBox
{
    public static readonly StyledProperty<bool> DisableNavigationProperty = AvaloniaProperty.Register<NotepanListBox, bool>(nameof(DisableNavigation));
    
    /// <summary>
    /// Returning ListBox as the style key makes this control use the existing ListBox styles and
    /// template.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(ListBox);

    public bool DisableNavigation
    {
        get => GetValue(DisableNavigationProperty);
        set => SetValue(DisableNavigationProperty, value);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Returning before the base call skips all keyboard handling, not only arrow-key
        // navigation.
        if(DisableNavigation) return;

        base.OnKeyDown(e);
    }
}

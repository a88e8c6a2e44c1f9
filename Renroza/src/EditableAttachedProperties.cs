/*
 * Lets markup bind commands to an input element's Enter, Tab, Escape and mouse-press input. When
 * any of the three attached properties changes, a handler unhooks and then rehooks a static event
 * handler on the element. Those event handlers read the property again when the event fires to get
 * the command to run. The Enter and Escape handlers share the KeyDown event and coordinate through
 * the Escape property: Escape goes to the Enter command only when no Escape command is attached.
 */
using System;
using Avalonia;
using Avalonia.Input;
using Key = Avalonia.Input.Key;

namespace Renroza;

public class EditableAttachedProperties : AvaloniaObject
{
    /// <summary>
    /// Command run on Enter, Return or Tab, and on Escape when no Escape command is set; registered
    /// for InputElement owners.
    /// </summary>
    public static readonly AttachedProperty<System.Windows.Input.ICommand> CommandOnEnterKeyProperty =
        AvaloniaProperty.RegisterAttached<EditableAttachedProperties, InputElement, System.Windows.Input.ICommand>(
            "CommandOnEnterKey");

    /// <summary>
    /// Command run when the left or right mouse button is pressed on the element.
    /// </summary>
    public static readonly AttachedProperty<System.Windows.Input.ICommand> EditOnClickCommandProperty =
        AvaloniaProperty.RegisterAttached<EditableAttachedProperties, InputElement, System.Windows.Input.ICommand>(
            "EditOnClickCommand");

    public static readonly AttachedProperty<System.Windows.Input.ICommand> CommandOnEscapeKeyProperty =
        AvaloniaProperty.RegisterAttached<EditableAttachedProperties, InputElement, System.Windows.Input.ICommand>(
            "CommandOnEscapeKey");

    /// <summary>
    /// Hooks each property's Changed stream once, the first time the class is used, so every later
    /// set of a property on any element reaches the matching Changed method; GetValueOrDefault
    /// yields null when the value is cleared.
    /// </summary>
    static EditableAttachedProperties()
    {
        CommandOnEnterKeyProperty.Changed.Subscribe(x =>
            CommandOnEnterKeyChanged(x.Sender, x.NewValue.GetValueOrDefault()));
        CommandOnEscapeKeyProperty.Changed.Subscribe(x =>
            CommandOnEscapeKeyChanged(x.Sender, x.NewValue.GetValueOrDefault()));
        EditOnClickCommandProperty.Changed.Subscribe(x =>
            EditOnClickCommandChanged(x.Sender, x.NewValue.GetValueOrDefault()));
    }

    private static void CommandOnEnterKeyChanged(AvaloniaObject element, System.Windows.Input.ICommand value)
    {
        // A value set on an object that is not an InputElement is stored but attaches no handler.
        if (element is not InputElement control) return;
        
        // Removing first keeps the handler attached at most once, so setting a second command on
        // the same element does not run it twice; setting null leaves it detached.
        control.KeyDown -= Ctrl_KeyDown;
        if (value != null) control.KeyDown += Ctrl_KeyDown;
    }

    private static void Ctrl_KeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not InputElement control) return;
        
        // Tab, and Escape when no Escape command is attached, also run this command, so one binding
        // covers confirming and leaving a field from the keyboard.
        if (e.Key==Key.Enter || e.Key == Key.Return || e.Key == Key.Tab ||
            (e.Key == Key.Escape && GetCommandOnEscapeKey(control) == null))
        {
            // The command is read at key time, so it reflects the current property value rather
            // than the one present when the handler was attached.
            var command = GetCommandOnEnterKey(control);
            if (command != null)
            {
                command.Execute(null);
                // The event is marked handled only when a command ran, so keys on elements with no
                // command pass through untouched.
                e.Handled = true;
            }
        }
    }

    public static void SetCommandOnEnterKey(AvaloniaObject element, System.Windows.Input.ICommand value)
    {
        element.SetValue(CommandOnEnterKeyProperty, value);
    }

    public static System.Windows.Input.ICommand GetCommandOnEnterKey(AvaloniaObject element)
    {
        return element.GetValue(CommandOnEnterKeyProperty);
    }

    private static void EditOnClickCommandChanged(AvaloniaObject element, System.Windows.Input.ICommand value)
    {
        if (element is not InputElement control) return;
        
        control.PointerPressed -= Ctrl_PointerPressed;
        if (value != null) control.PointerPressed += Ctrl_PointerPressed;
    }

    private static void Ctrl_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (sender is not InputElement control) return;
        
        // Either button starts the action; a middle-button press falls through with the event left
        // unhandled.
        if (e.GetCurrentPoint(control).Properties.IsLeftButtonPressed ||
            e.GetCurrentPoint(control).Properties.IsRightButtonPressed)
        {
            var command = GetEditOnClickCommand(control);
            if (command != null)
            {
                command.Execute(null);
                e.Handled = true;
            }
        }
    }

    public static void SetEditOnClickCommand(AvaloniaObject element, System.Windows.Input.ICommand value)
    {
        element.SetValue(EditOnClickCommandProperty, value);
    }
    public static System.Windows.Input.ICommand GetEditOnClickCommand(AvaloniaObject element)
    {
        return element.GetValue(EditOnClickCommandProperty);
    }

    private static void CommandOnEscapeKeyChanged(AvaloniaObject element, System.Windows.Input.ICommand value)
    {
        if (element is not InputElement control) return;
        
        // Same detach-then-attach pattern as the Enter property, keeping one subscription per
        // element.
        control.KeyDown -= CommandOnEscapeKey_KeyDown;
        if (value != null)
            control.KeyDown += CommandOnEscapeKey_KeyDown;
    }

    private static void CommandOnEscapeKey_KeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not InputElement control) return;
        
        if (e.Key == Key.Escape)
        {
            // Because Ctrl_KeyDown skips Escape whenever this property is set, an Escape press
            // runs only this command even when both properties are set.
            var command = EditableAttachedProperties.GetCommandOnEscapeKey(control);
            if (command != null)
            {
                command.Execute(null);
                e.Handled = true;
            }
        }
    }

    public static void SetCommandOnEscapeKey(AvaloniaObject element, System.Windows.Input.ICommand value)
    {
        element.SetValue(CommandOnEscapeKeyProperty, value);
    }

    /// <summary>
    /// Also queried by Ctrl_KeyDown on every Escape press to decide which handler owns the key.
    /// </summary>
    public static System.Windows.Input.ICommand GetCommandOnEscapeKey(AvaloniaObject element)
    {
        return element.GetValue(CommandOnEscapeKeyProperty);
    }

}

/*
 * Turns a space-separated Input string into the list of KeyboardKey objects held in Keys, and
 * hides the control when Input is null or empty. The static constructor hooks Input changes, so
 * every new Input is parsed again. ParseInput maps each token to a key, using different glyphs or
 * keys on macOS. IsTextOnly is an inheritable attached property that any ancestor control can set.
 */
using Renroza.Localization;
using Avalonia;
using Avalonia.Media;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renroza.Views;

public class KeyboardShortcut : TemplatedControl
{
    public static readonly StyledProperty<IEnumerable<KeyboardKey>> KeysProperty =
        AvaloniaProperty.Register<KeyboardShortcut, IEnumerable<KeyboardKey>>(nameof(Keys));

    public static readonly StyledProperty<bool> PressTwiceProperty =
        AvaloniaProperty.Register<KeyboardShortcut, bool>(nameof(PressTwice));

    public static readonly StyledProperty<string> InputProperty =
        AvaloniaProperty.Register<KeyboardShortcut, string>(nameof(Input));

    /// <summary>
    /// Because inherits is true, setting this on an ancestor applies to every descendant shortcut
    /// that does not set its own value.
    /// </summary>
    public static readonly AttachedProperty<bool> IsTextOnlyProperty =
        AvaloniaProperty.RegisterAttached<KeyboardShortcut, Control, bool>("IsTextOnly", inherits: true);

    public static void SetIsTextOnly(AvaloniaObject element, bool value)
    {
        element.SetValue(IsTextOnlyProperty, value);
    }

    public static bool GetIsTextOnly(AvaloniaObject element)
    {
        return element.GetValue(IsTextOnlyProperty);
    }

    public IEnumerable<KeyboardKey> Keys
    {
        get => GetValue(KeysProperty);
        set => SetValue(KeysProperty, value);
    }

    public bool PressTwice
    {
        get => GetValue(PressTwiceProperty);
        set => SetValue(PressTwiceProperty, value);
    }

    public string Input
    {
        get => GetValue(InputProperty);
        set => SetValue(InputProperty, value);
    }

    public bool IsTextOnly
    {
        get => GetValue(IsTextOnlyProperty);
        set => SetValue(IsTextOnlyProperty, value);
    }

    static KeyboardShortcut()
    {
        // The class handler runs for every instance, so a value assigned to Keys directly is
        // replaced on the next Input change.
        InputProperty.Changed.AddClassHandler<KeyboardShortcut>((x, e) => x.InputChanged());
    }

    private void InputChanged()
    {
        // An empty Input only hides the control; Keys keeps its previous list.
        if (string.IsNullOrEmpty(Input))
        {
            IsVisible = false;
            return;
        }

        IsVisible = true;

        // For example, "Ctrl  Shift S" yields "Ctrl", "Shift" and "S"; the double space leaves no
        // empty token because of RemoveEmptyEntries.
        var split = Input.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        Keys = split.Select(ParseInput).ToList();
    }

    private KeyboardKey ParseInput(string input)
    {
        var isMacOS = OperatingSystem.IsMacOS();
        switch (input)
        {
            // "DD" becomes a single "D" key with the extra true argument, not two separate keys.
            case "DD":
                return new KeyboardKey("D", 14, FontWeight.Normal, true);
            case "Ctrl":
                return isMacOS ? new KeyboardKey("⌘", 15, FontWeight.Normal) : new KeyboardKey(Shared.Key_Ctrl);
            case "Shift":
                return isMacOS ? new KeyboardKey("⇧", 15) : new KeyboardKey(Shared.Key_Shift);
            case "F2":
                // On macOS the "F2" token is shown as the Enter key; on other systems it shows the
                // literal text "F2".
                return isMacOS ? new KeyboardKey(Shared.Key_Enter) : new KeyboardKey(input);
            case "Enter":
                return new KeyboardKey(Shared.Key_Enter);
            case "Delete":
                return new KeyboardKey(Shared.Key_Delete);
            case "Space":
                return new KeyboardKey(Shared.Key_Space);
            case "+":
            case "-":
                return new KeyboardKey(input, 19);
            case "/":
                return new KeyboardKey(input, 17);
        }

        // Any token not matched above, such as "S", shows its own text with the constructor's
        // defaults.
        return new KeyboardKey(input);
    }
}

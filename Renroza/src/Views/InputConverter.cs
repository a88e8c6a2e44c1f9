/*
 * Turns a space-separated shortcut string such as "Ctrl S" into display text, mapping each token
 * to a localized key name or a macOS symbol, and exposes this as a binding converter.
 */
using System;
using System.Linq;
using Avalonia.Data.Converters;
using Renroza.Localization;

namespace Renroza.Views;

public static class InputConverter
{
    public static string FormatPlatformInput(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }

        // Empty entries are dropped, so "Ctrl  S" still gives two tokens.
        var parsedInput =
            (from x in text.Split(' ', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                select ParseInput(x)).ToArray();

        // On macOS, "Ctrl S" becomes "⌘ S"; elsewhere it becomes the localized Ctrl name, then " +
        // S".
        if (OperatingSystem.IsMacOS())
        {
            return string.Join(" ", parsedInput);
        }

        return string.Join(" + ", parsedInput);
    }

    private static string ParseInput(string input)
    {
        var macOs = OperatingSystem.IsMacOS();

        switch (input)
        {
            case "Ctrl":
                return macOs ? "⌘" : Shared.Key_Ctrl;

            case "Shift":
                return macOs ? "⇧" : Shared.Key_Shift;

            // On macOS, F2 is shown as Enter; other platforms keep "F2".
            case "F2":
                return macOs ? Shared.Key_Enter : input;

            case "Enter":
                return Shared.Key_Enter;

            case "Delete":
                return Shared.Key_Delete;

            case "Space":
                return Shared.Key_Space;

            // Unmatched tokens, such as letter keys, pass through unchanged.
            default:
                return input;
        }
    }

    public static readonly IValueConverter FormatInputString = new FuncValueConverter<string, string>(FormatPlatformInput);
}

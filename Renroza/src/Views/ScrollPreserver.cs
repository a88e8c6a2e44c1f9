/*
 * Remembers ScrollViewer offsets in a process-wide dictionary keyed by the attached SaveKey
 * string. Setting a non-empty key hooks the viewer's scroll and detach events, each scroll stores
 * the current offset under that key, and detaching unhooks both handlers. Callers read a saved
 * offset with GetOffset, which returns zero when none exists, and drop it with Reset.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;

namespace Renroza.Views;

public static class ScrollPreserver
{
    /// <summary>
    /// Entries outlive their viewers until Reset removes them, and viewers sharing a key overwrite
    /// one another's offset.
    /// </summary>
    private static readonly Dictionary<string, Vector> _scrollOffsets = new();

    public static readonly AttachedProperty<string> SaveKeyProperty =
        AvaloniaProperty.RegisterAttached<ScrollViewer, string>(
            "SaveKey", typeof(ScrollPreserver), (string)null);

    public static string GetSaveKey(ScrollViewer sv) => sv.GetValue(SaveKeyProperty);
    public static void SetSaveKey(ScrollViewer sv, string value) => sv.SetValue(SaveKeyProperty, value);

    static ScrollPreserver()
    {
        // The class handler runs whenever any ScrollViewer's SaveKey changes.
        SaveKeyProperty.Changed.AddClassHandler<ScrollViewer>(OnSaveKeyChanged);
    }

    private static void OnSaveKeyChanged(ScrollViewer sv, AvaloniaPropertyChangedEventArgs e)
    {
        // A null or empty key returns without touching existing subscriptions.
        if (string.IsNullOrEmpty(e.NewValue as string)) return;

        // Unsubscribe first to avoid double-subscribing on re-renders
        sv.ScrollChanged -= ScrollViewer_ScrollChanged;
        sv.DetachedFromVisualTree -= ScrollViewer_DetachedFromVisualTree;

        sv.ScrollChanged += ScrollViewer_ScrollChanged;
        sv.DetachedFromVisualTree += ScrollViewer_DetachedFromVisualTree;
    }

    private static void ScrollViewer_DetachedFromVisualTree(object sender, Avalonia.VisualTreeAttachmentEventArgs e)
    {
        // Clean up to prevent handler leaking once the viewer is detached
        if (sender is ScrollViewer sv)
        {
            sv.ScrollChanged -= ScrollViewer_ScrollChanged;
            sv.DetachedFromVisualTree -= ScrollViewer_DetachedFromVisualTree;
        }
    }

    private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer sv)
        {
            var key = GetSaveKey(sv);
            // The key is read on every scroll, so changing SaveKey sends later offsets to the new
            // entry.
            if (key == null) return;
            _scrollOffsets[key] = sv.Offset;
        }
    }

    public static Vector GetOffset(string key)
        => _scrollOffsets.TryGetValue(key, out var offset) ? offset : Vector.Zero;

    public static void Reset(string key) => _scrollOffsets.Remove(key);
}

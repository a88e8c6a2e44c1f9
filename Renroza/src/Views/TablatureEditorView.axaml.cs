using System.Linq;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

public partial class TablatureEditorView : UserControl
{
    /// <summary>
    /// True when the selected side menu entry is the one given as parameter (its Item is a field,
    /// which bindings cannot read).
    /// </summary>
    public static readonly IValueConverter IsSideMenuItem =
        new FuncValueConverter<SideMenuItem?, ESideMenuItem, bool>((item, kind) => item != null && item.Item == kind);

    public TablatureEditorView()
    {
        AvaloniaXamlLoader.Load(this);

        var renderer = this.FindControl<TablatureRenderer>("Renderer")!;
        this.FindControl<Button>("ResumeAutoScrollButton")!.Click += (_, _) => renderer.IsAutoScrollEnabled = true;

        // What is typed in a text box of the editor (a bundle item's or a section's name) goes to
        // the box: the shortcuts without Ctrl (Space, C, Delete, +, -) are set aside while it has focus.
        var typingKeys = KeyBindings.Where(b => !b.Gesture.KeyModifiers.HasFlag(KeyModifiers.Control)).ToList();
        GotFocus += (_, e) =>
        {
            KeyBindings.RemoveAll(typingKeys.Contains);
            if (e.Source is not TextBox)
                KeyBindings.AddRange(typingKeys);
        };
    }
}

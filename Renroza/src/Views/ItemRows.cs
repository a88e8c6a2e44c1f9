using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// What the file rows (a Border of class "row") of the plain My Tabs views do with the pointer and
/// keyboard: a click goes to the row's IClickableItem, its check box to ISelectableItem, and the
/// rename box (a TextBox of class "rename") confirms or cancels a rename.
/// </summary>
internal static class ItemRows
{
    static ItemRows()
    {
        // The rename box appears when renaming starts: it shows the name, selected, with the focus.
        Visual.IsVisibleProperty.Changed.AddClassHandler<TextBox>((box, _) =>
        {
            if (box.IsVisible && box.Classes.Contains("rename") && box.DataContext is EditableNameViewModel item)
            {
                box.Text = item.Name;
                box.Focus();
                box.SelectAll();
            }
        });
    }

    /// <summary>
    /// Listens on the view for the routed events its rows raise.
    /// </summary>
    public static void Attach(Control view)
    {
        view.AddHandler(InputElement.TappedEvent, Tapped);
        view.AddHandler(Button.ClickEvent, Clicked);
        view.AddHandler(InputElement.KeyDownEvent, KeyDown, RoutingStrategies.Tunnel);
        view.AddHandler(InputElement.LostFocusEvent, LostFocus);
    }

    private static void Tapped(object? sender, TappedEventArgs e)
    {
        if (e.Source is not Visual source) return;

        // The check box and the rename box handle their own input.
        if (source.FindAncestorOfType<CheckBox>(true) != null || source.FindAncestorOfType<TextBox>(true) != null)
            return;

        var row = source.GetSelfAndVisualAncestors().OfType<Border>().FirstOrDefault(b => b.Classes.Contains("row"));
        if (row?.DataContext is IClickableItem item)
        {
            item.Click(e.KeyModifiers.HasFlag(KeyModifiers.Shift),
                e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta));
        }
    }

    private static void Clicked(object? sender, RoutedEventArgs e)
    {
        if (e.Source is CheckBox { DataContext: ISelectableItem item } checkBox)
            item.Select(checkBox.IsChecked == true, false, false);
    }

    private static void KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Source is not TextBox { DataContext: EditableNameViewModel item } box || !box.Classes.Contains("rename"))
            return;

        if (e.Key == Key.Enter)
        {
            item.ConfirmRenameCommand.Execute(box.Text ?? "");
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            item.CancelRenameCommand.Execute(null);
            e.Handled = true;
        }
    }

    private static void LostFocus(object? sender, RoutedEventArgs e)
    {
        if (e.Source is TextBox { DataContext: EditableNameViewModel { IsRenaming: true } item } box && box.Classes.Contains("rename"))
            item.ConfirmRenameCommand.Execute(box.Text ?? "");
    }
}

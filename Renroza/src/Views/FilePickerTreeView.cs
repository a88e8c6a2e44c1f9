/*
 * A tree view with the stock TreeView style where pressing an item flips its IsSelected flag; base
 * press handling is skipped entirely.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Renroza.ViewModels;

namespace Renroza.Views;

public class FilePickerTreeView : TreeView
{
    protected override Type StyleKeyOverride => typeof(TreeView);

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        if (e.Source is Visual v
            && v.DataContext is BundleItemViewModel bundleItemViewModel)
        {
            bundleItemViewModel.IsSelected = !bundleItemViewModel.IsSelected;
        }
    }
}

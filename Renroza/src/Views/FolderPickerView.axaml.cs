using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// Picks the folder files move to, or creates it. The dialog has no buttons of its own: choosing
/// closes it (RequestClose).
/// </summary>
public partial class FolderPickerView : UserControl
{
    public FolderPickerView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void Select_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is FolderPickerViewModel { SelectedFolder: not null } picker)
            picker.RequestClose = true;
    }
}

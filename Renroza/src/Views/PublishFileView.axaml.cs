using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

public partial class PublishFileView : UserControl
{
    public PublishFileView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void RemoveTag_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is ITagsHost host && (sender as Control)?.DataContext is string tag)
            host.RemoveTag(tag);
    }
}

using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Renroza.Views;

/// <summary>
/// My Tabs: the tabs and folders beside the page of the selected one. Files are dragged from the
/// page onto a folder or a tab (the view model is the IDragDropHost).
/// </summary>
public partial class MyTabsView : UserControl
{
    public static readonly IValueConverter BoldWhenTrue =
        new FuncValueConverter<bool, FontWeight>(b => b ? FontWeight.Bold : FontWeight.Normal);

    private readonly DragAndDropComponent _dragAndDrop;

    public MyTabsView()
    {
        AvaloniaXamlLoader.Load(this);
        _dragAndDrop = new DragAndDropComponent(this, this.FindControl<Border>("GhostItem"));
    }
}

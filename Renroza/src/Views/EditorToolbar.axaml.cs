using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;

namespace Renroza.Views;

/// <summary>
/// The editor's toolbar: file menu, save, undo and redo, playback, tempo, fill colour and the
/// edition tools of a TablatureEditorViewModel.
/// </summary>
public partial class EditorToolbar : UserControl
{
    private readonly Grid _root;
    private readonly EditionTools _expandedEditionTools;
    private readonly EditionToolsCompact _collapsedEditionTools;
    private double _expandedWidth;

    public EditorToolbar()
    {
        AvaloniaXamlLoader.Load(this);
        _root = this.FindControl<Grid>("root")!;
        _expandedEditionTools = this.FindControl<EditionTools>("expandedEditionTools")!;
        _collapsedEditionTools = this.FindControl<EditionToolsCompact>("collapsedEditionTools")!;
        _collapsedEditionTools.IsVisible = false;
        LayoutUpdated += (_, _) => UpdateEditionTools();
    }

    /// <summary>
    /// The edition tools show whole when the toolbar has room for them beside its other controls,
    /// else gathered in their dropdown.
    /// </summary>
    private void UpdateEditionTools()
    {
        if (_expandedEditionTools.IsVisible)
            _expandedWidth = _expandedEditionTools.DesiredSize.Width;

        var othersWidth = _root.Children.Where(c => c.IsVisible && Grid.GetColumn(c) != 10).Sum(c => c.DesiredSize.Width)
            + _root.ColumnDefinitions.Where(c => c.Width.IsAbsolute).Sum(c => c.Width.Value);
        var available = this.FindAncestorOfType<ScrollViewer>()?.Viewport.Width ?? _root.Bounds.Width;
        var showExpanded = othersWidth + _expandedWidth <= available;
        _expandedEditionTools.IsVisible = showExpanded;
        _collapsedEditionTools.IsVisible = !showExpanded;
    }
}

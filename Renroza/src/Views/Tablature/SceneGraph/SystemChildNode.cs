using Avalonia;
using Avalonia.Media;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph;

/// <summary>
/// One layer of a system (row): it spans the row and draws the geometry it added to its drawing
/// group, rebuilt from the row's columns when dirty.
/// </summary>
public abstract class SystemChildNode : SceneGraphNode
{
    protected readonly SystemNode _row;
    protected readonly DrawingGroup _geometry = new DrawingGroup();

    protected List<SplitSubdivision> Columns => _row.Columns;
    protected double ColumnWidth => _row.ColumnWidth;

    protected SystemChildNode(SystemNode row)
    {
        _row = row;
    }

    public override void Render(DrawingContext context, Rect viewport)
    {
        if (GeometryDirty)
            CalculateGeometry();

        RenderInternal(context);
    }

    protected virtual void RenderInternal(DrawingContext context)
    {
        _geometry.Draw(context);
    }

    public override void CalculateGeometry()
    {
        Bounds = _row.Bounds;
        _geometry.Children.Clear();
        base.CalculateGeometry();
    }
}

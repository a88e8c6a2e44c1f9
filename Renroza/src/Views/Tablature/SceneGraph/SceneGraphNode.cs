using Avalonia;
using Avalonia.Media;

namespace Renroza.Views.Tablature.SceneGraph;

/// <summary>
/// A part of the drawn tablature: it keeps its bounds, in unzoomed tablature coordinates, and
/// rebuilds its geometry only when marked dirty.
/// </summary>
public abstract class SceneGraphNode
{
    public Rect Bounds { get; set; }

    public bool GeometryDirty = true;

    public virtual void Render(DrawingContext context, Rect viewport)
    {
    }

    public virtual void CalculateGeometry()
    {
        GeometryDirty = false;
        CalculateGeometryInternal();
    }

    protected abstract void CalculateGeometryInternal();
}

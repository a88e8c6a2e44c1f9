namespace Renroza;

/// <summary>
/// An element that can be dragged: a <see cref="DragAndDropComponent"/> starts a drag from a
/// visual whose data context implements it, and passes it to the host and the targets.
/// </summary>
public interface IDragDropSource
{
}

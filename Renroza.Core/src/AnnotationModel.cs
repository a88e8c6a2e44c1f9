/*
 * A text annotation placed at a column index of a track.
 */
namespace Renroza.Core;

public class AnnotationModel
{
    public short ColumnIndex { get; set; }
    public string Text { get; set; }
}

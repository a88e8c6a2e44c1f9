/*
 * Byte-sized enum for where a dragged item lands relative to a target, or None.
 */
namespace Renroza.ViewModels;

public enum DragDropEffect : byte { None, DropInside, DropAbove, DropBelow }

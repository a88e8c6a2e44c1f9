/*
 * Byte-sized anchor points: center, four corners, four edges and a baseline.
 */
namespace Renroza.Views;

public enum Anchor : byte { Center, TopLeft, Top, TopRight, Right, BottomRight, Bottom, BottomLeft, Left, Baseline }

/*
 * Start or end icon placement, and four tooltip layout variants.
 */
using Avalonia.Controls;
using Avalonia.Media;

namespace Renroza.Views;

public enum IconPosition { Start, End }

public enum TooltipLayout { Full, SingleLine, CompactVertical, CompactHorizontal }

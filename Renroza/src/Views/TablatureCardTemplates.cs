/*
 * Tablature layout as a list or cards, and a choice among the scale, author and difficulty fields.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza.Views;

public enum TablatureLayout { List, Card }
public enum TablatureField { Scale, Author, Difficulty }

/*
 * Holds the shared drawing resources for rendering: brushes, pens, typefaces, layout metrics and
 * font sizes, all as static members so every renderer reads the same values. Most are fixed at
 * type initialisation, but some are properties that resolve their value on each access, and two
 * brushes depend on application resources.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Utilities;
using System;

namespace Renroza;
public static class RR {
	public static class Brushes {
		public readonly static SolidColorBrush Black = SolidColorBrush.Parse("#000000");
		public readonly static SolidColorBrush White = SolidColorBrush.Parse("#ffffff");
		public readonly static SolidColorBrush Grey500 = SolidColorBrush.Parse("#808080");
		/// <summary>
		/// A property, not a field, so each read parses and returns a new brush instance.
		/// </summary>
		public static SolidColorBrush NotePlaceholder => SolidColorBrush.Parse("#8a8a8a");
		/// <summary>
		/// Returns the same instance as Grey500.
		/// </summary>
		public static SolidColorBrush BarNumber => Grey500;
		/// <summary>
		/// Runs once when Brushes is first used, so Application.Current must exist by then and hold
		/// a "RightHandBrush" resource; a resource of another brush type throws on the cast.
		/// </summary>
		public static SolidColorBrush RightHandBrush = (SolidColorBrush)Application.Current!.FindResource("RightHandBrush")!;
		/// <summary>
		/// Unlike RightHandBrush, this looks the resource up again on every read.
		/// </summary>
		public static SolidColorBrush LeftHandBrush => (SolidColorBrush)Application.Current!.FindResource("LeftHandBrush")!;
		public static SolidColorBrush NoteBlack = SolidColorBrush.Parse("#000000");
	}

	public static class Pens {
		public readonly static Pen Black = new Pen(Avalonia.Media.Brushes.Black);
		public readonly static Pen StaffLines = new Pen(Brushes.Grey500, 0.5);
		public static Pen BarSeparator = new Pen(Avalonia.Media.Brushes.Black, 2);
	}

	public static class Fonts {
		// The font files are not shipped with the sources: the family falls back to the default font.
		public readonly static Typeface Default = new Typeface(new("avares://Notepan/Assets/Fonts#Nunito, $Default"));
		public readonly static Typeface TablatureNote = new Typeface(new("avares://Notepan/Assets/Fonts#Nunito, $Default"), weight: FontWeight.Medium);
	}

	public static class Metrics {
		public const double Tab_HeaderHeight = 140;         // Height of rhythm / effects header 
		public const double Tab_hMargin = 65;
		public const double Header_Top = 0;
		public const double DefaultHeaderHeight = 50;
		/// <summary>
		/// Static but not const, so it can be changed at run time.
		/// </summary>
		public static double RowHeight = 176;
		public const double FooterHeight = 30;
		public const double CellHeight = 24;
		public const double LineBreakHeight = 30;
		/// <summary>
		/// Content_Top is 0 + 50 = 50, ContentHeight is 4 × 24 = 96 and Content_Bottom is 146.
		/// </summary>
		public const double Content_Top = Header_Top + DefaultHeaderHeight;
		public const double ContentHeight = 4 * CellHeight;
		public const double Content_Bottom = Content_Top + ContentHeight;
		public const double Spacing_HeaderToStaff = 6;
		public const double SpacingUnit = 5;
		public const double SectionHeight = 29;
		public const double SectionHorizontalPadding = 6;
		public const double NoteHorizontalSpacing = 1;
		public const double GhostNoteRadius = 2.5;
		public const double Offset_Effect_Y = 1.0;
		public const double Offset_Effect_X = 1.0;
		public const double Offset_GraceNote_Y = 3;
		public const double BarNumber_Bottom = 47;
		public const double Tempo_Radius_X = 4;
		public const double Tempo_Radius_Y = 3;
		public const double Tempo_LineHeight = 18;
		public const double Tempo_Value_Top = 5;
		public const double Tempo_PivotMargin = 10;
		public const double Tempo_TransitionLineMargin = 6;
		public const double Tempo_TransitionLine_Y = 10;
		public const double Cursor_Height = 116;
		public const double Cursor_TopMargin = 34;
		public const double Cursor_BottomPadding = 10;
		public const double CursorWidth = 3;
		public const double Cursor_BottomHeight = 126;
		public const double Cursor_TopHeight = 150;
		/// <summary>
		/// The index is clamped to 0–4 and may be fractional. For example, 2 gives 50 + 48 = 98,
		/// 1.5 gives 86, and 7 gives 146, which is Content_Bottom.
		/// </summary>
		public static double CellY(double cellIndex) {
			return Content_Top + Math.Clamp(cellIndex, 0, 4) * CellHeight;
		}
		public static double GetAnnotationLeftMargin(SplitSubdivision subdivision) {
			// Only the first subdivision of a bar gets a margin. BarIndex 98 gives 18 and BarIndex
			// 99 gives 23.
			return subdivision.IsBarFirstSubdivision ? subdivision.BarIndex >= 99 ? 23 : 18 : 0;
		}
		public static double GetAnnotationRightMargin(SplitSubdivision subdivision) {
			// Applies to every subdivision. The test uses BarIndex + 1, so BarIndex 98 already
			// gives 22.
			return subdivision.BarIndex + 1 >= 99 ? 22 : 15;
		}
	}

	public static class FontSizes {
		public const double Section = 18;
		public const double Annotation = 14.5;
		public const double BarNumber = 13;
		public const double Tempo = 14;
		public const double Tempo_Rall = 12;
		public const double Note = 17;
		public const double NoteSubscript = 13.5;
		/// <summary>
		/// Grace notes use the same size as regular notes, 17.
		/// </summary>
		public const double GraceNote = Note;
		public const double NoteEffect = 12;
	}
}

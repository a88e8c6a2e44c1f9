/*
 * Supplies shared binding converters for Avalonia views, each held in a static readonly field so
 * every binding that references it reuses one instance. Most map view-model values to layout
 * values, visibility flags or display text. The text converters read localized strings from Common
 * and the culture from CultureManager_Core each time they convert, so a culture change shows up on
 * the next conversion. The handpan converters classify notes through NotationStatics and look up
 * brushes in application resources.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Views;
public static class Converters
{
	public static readonly IValueConverter ObjectToString = new FuncValueConverter<object?, string>(x => x?.ToString() ?? "");
	/// <summary>
	/// Converting back takes only GridLength.Value and drops the unit type, so a star length of 2
	/// comes back as 2.0.
	/// </summary>
	public static readonly IValueConverter DoubleToGridLength = new TwoWayValueConverter<double, GridLength>(x => new GridLength(x), y => y.Value);
	/// <summary>
	/// Any non-null value, including an empty string, gives 1; only null gives 0.
	/// </summary>
	public static readonly IValueConverter OneIfNotNull = new FuncValueConverter<object?, double>(x => x != null ? 1 : 0);
	public static readonly IValueConverter TooltipShowDelay = new FuncValueConverter<bool, int>(x => x ? 100_000 : 600); // At 100s, it's technically disabled, you just need to hover for 100s with the cursor in place to see the tooltip, which i consider as "disabled" :P
	public static readonly IValueConverter AboveOne = new FuncValueConverter<int, bool>(x => x > 1);
	
	public static readonly IValueConverter Any = new FuncValueConverter<int, bool>(x => x > 0);
	/// <summary>
	/// True for a count of exactly 0 or 1, false for negatives and anything above 1.
	/// </summary>
	public static readonly IValueConverter OneOrZero = new FuncValueConverter<int, bool>(x => x == 0 || x == 1);
	public static readonly IValueConverter ThicknessToDouble = new FuncValueConverter<Thickness, double>(x => x.Left);
	public static readonly IValueConverter HeightToTopMargin = new FuncValueConverter<double, Thickness>(x => new Thickness(0,x,0,0));
	/// <summary>
	/// NaN is Avalonia's unset size, so true forces 0 and false or null leaves sizing to layout;
	/// Expanded below is the inverse.
	/// </summary>
	public static readonly IValueConverter Collapsed = new FuncValueConverter<bool?, double>(x => x.HasValue && x.Value ? 0d : double.NaN);
	public static readonly IValueConverter Expanded = new FuncValueConverter<bool?, double>(x => x.HasValue && x.Value ? double.NaN : 0d);
	public static readonly IValueConverter ToUppercase = new FuncValueConverter<string, string>(x => x.ToUpper());
	public static readonly IValueConverter Loaded = new FuncValueConverter<PageLoadStatus, bool>(x => x == PageLoadStatus.Loaded);
	public static readonly IValueConverter LoadedOrLoading = new FuncValueConverter<PageLoadStatus, bool>(x => x == PageLoadStatus.Loaded || x == PageLoadStatus.Loading);
	/// <summary>
	/// Maps a 0–100 percentage onto 0–1, for example 75 to 0.75.
	/// </summary>
	public static readonly IValueConverter Normalize = new FuncValueConverter<int, double>(x => x/100d);
	public static readonly IValueConverter DurationFormat = new FuncValueConverter<int, string>(x => 
	{
		// Minutes come from the truncated TotalMinutes rather than the Minutes component, so hours
		// fold into minutes: 3725 seconds gives 62:05.
		TimeSpan timeSpan = TimeSpan.FromSeconds(x);
		return $"{(int)timeSpan.TotalMinutes:D2}:{timeSpan.Seconds:D2}";
	});
	/// <summary>
	/// The lambda reads _fmt only when it converts, so declaring the field afterwards is fine. With
	/// zero decimals and a narrow no-break grouping separator, 1234567 renders as 1 234 567 using
	/// narrow spaces.
	/// </summary>
	public static readonly IValueConverter ThousandsSeparator = new FuncValueConverter<int, string>(n => n.ToString("N", _fmt));
	private static readonly NumberFormatInfo _fmt = new NumberFormatInfo
	{
		NumberGroupSeparator = "\u202F",  // replace space character with narrow non-breaking space
		NumberDecimalDigits  = 0
	};
	public static readonly IValueConverter PinToIcon = new FuncValueConverter<bool, string>(isPinned => isPinned ? "thumbtack-angle-slash" : "thumbtack-angle");
	public static readonly IValueConverter PinToText = new FuncValueConverter<bool, string>(isPinned => isPinned ? Common.UnpinFolder : Common.PinFolder);
	/// <summary>
	/// The top offset depends on the content type: 56 for the tablature editor, 46 for
	/// authentication and 0 otherwise, always with a right margin of 12.
	/// </summary>
	public static readonly IValueConverter ContentToToastMargin = new FuncValueConverter<MainContentViewModel, Thickness>(content
		=> content is TablatureEditorViewModel ?  new Thickness(0,56,12,0) : content is AuthenticationViewModel ? new Thickness(0,46,12,0) : new Thickness(0,0,12,0));
	
	public static readonly IValueConverter BundleTreeViewIndent = new FuncValueConverter<BundleTablatureViewModel?, Thickness>(item =>
	{
		if (item?.Parent == null)
			return new Thickness(8, 5);
		// Depth is the parent's ItemType enum value, and anything outside 0–2 counts as 0. A
		// parent of type 2 gives a left margin of 2*24+8 = 56, with 5, 8 and 5 on the other sides.
		int depth = (int)item.Parent.ItemType;
		if (depth < 0 || depth > 2)
			depth = 0;
		return new Thickness(depth * 24 + 8, 5, 8, 5);
	});
	
	/// <summary>
	/// This uses the same depth rule as above but returns only the left offset, with no base
	/// padding, and 0 for items without a parent.
	/// </summary>
	public static readonly IValueConverter BundleTreeViewIndent2 = new FuncValueConverter<BundleTablatureViewModel?, Thickness>(item =>
	{
		if (item?.Parent == null)
			return new Thickness(0);
		int depth = (int)item.Parent.ItemType;
		if (depth < 0 || depth > 2)
			depth = 0;
		return new Thickness(depth * 24, 0, 0, 0);
	});

	/// <summary>
	/// Only counts above 1 use the plural string, so 0 and 1 both use the singular format.
	/// </summary>
	public static readonly IValueConverter TablaturesCount = new FuncValueConverter<int, string>(count => count > 1 ? string.Format(Common.Count_Tablatures_Plural, count): string.Format(Common.Count_Tablatures_Singular, count));
	public static readonly IValueConverter SelectedItemsCount = new FuncValueConverter<int, string>(count => count > 1 ? string.Format(Common.Count_SelectedItems_Plural, count): string.Format(Common.Count_SelectedItems_Singular, count));
	public static readonly IValueConverter ResultsCount = new FuncValueConverter<int, string>(count => count > 1 ? string.Format(Common.Count_Results_Plural, count): string.Format(Common.Count_Results_Singular, count));
	
	public static readonly IValueConverter DateFormat = new FuncValueConverter<DateTime?, string>(date =>
	{
		if (!date.HasValue)
			return "";
		// Culture names containing "en" get month-day-year order, and all others get
		// day-month-year. Month names come from the current culture either way.
		return CultureManager_Core.CurrentCulture.Name.Contains("en")
			? date.Value.ToString("MMMM d, yyyy", CultureManager_Core.CurrentCulture)
			: date.Value.ToString("d MMMM yyyy", CultureManager_Core.CurrentCulture);
	});
	
	public static readonly IValueConverter DateOffsetFormat = new FuncValueConverter<DateTimeOffset?, string>(date =>
	{
		if (!date.HasValue)
			return "";
		return CultureManager_Core.CurrentCulture.Name.Contains("en")
			? date.Value.ToString("MMMM d, yyyy", CultureManager_Core.CurrentCulture)
			: date.Value.ToString("d MMMM yyyy", CultureManager_Core.CurrentCulture);
	});
	
	/// <summary>
	/// Accepts object so that DateTime and DateTimeOffset properties can share one converter. Other
	/// types give an empty string.
	/// </summary>
	public static readonly IValueConverter DateToAgo = new FuncValueConverter<object?, string>(date =>
	{
		if (date == null)
			return "";

		if (date is DateTimeOffset offset)
		{
			return offset.Ago();
		}
		if (date is DateTime time)
		{
			return time.Ago();
		}

		return "";
	});
}

// Handpan Specific
public static class HandpanConverters
{
	public static readonly IValueConverter DoubleToHorizontalGuideTopMargin = new FuncValueConverter<double, Thickness>(x => new Thickness(0,x,0,0));
	public static readonly IValueConverter FalseForDingNoteType = new FuncValueConverter<EHandpanNoteType, bool>(x => !NotationStatics.IsDingDome(x));
	public static readonly IValueConverter TopLayoutY = new FuncValueConverter<double, Thickness>(x => new Thickness(0,x,0,0));
	
	public static readonly IValueConverter VisualNotationForeground = new FuncValueConverter<NoteSampleViewModel?, IBrush>(sample =>
	{
		// A null sample gets GreyBlue900 and any sample gets Raven500. Both keys are expected to
		// resolve to SolidColorBrush resources.
		string resource = sample == null ? "GreyBlue900" : "Raven500";
		
		return (SolidColorBrush)Application.Current!.FindResource(resource)!;
	});

	public static readonly IValueConverter IsDingPitch = new FuncValueConverter<NoteSampleViewModel?, bool>(sample =>
	{
		return sample is { IsDingPitch: true };
	});
	
	public static readonly IMultiValueConverter VariableFontSize = new MultiValueConverter<double>(values =>
	{
		// A null first value gives 12. Otherwise a second value below 30 gives 10.5, for example
		// [sample, 24.0], and everything else gives 11.
		if (values[0] == null)
			return 12;
		if (values[1] is double d)
		{
			if (d < 30)
				return 10.5;
		}

		return 11;
	});
	
	public static readonly IValueConverter VariablePadding = new FuncValueConverter<double, Thickness>(height =>
	{
		if (height >= 32)
			return new Thickness(0);
		
		return new Thickness(0,0, 0,0);
	});
	
	
}

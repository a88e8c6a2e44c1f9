namespace Renroza.ViewModels;

/// <summary> Filter shown in the floating activity bar. </summary>
public class ActiveFilter
{
	/// <summary> True if this entry resets the search. </summary>
	public bool IsResetButton { get; set; }

	/// <summary> Text displayed for the filter. </summary>
	public string Display { get; set; } = string.Empty;
}

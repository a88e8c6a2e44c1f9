namespace Renroza.ViewModels;

/// <summary> Preview of how well a tablature transposes to a given handpan. </summary>
public class TranspositionPreviewItem
{
	/// <summary> Name of the handpan the tablature is transposed to. </summary>
	public string HandpanName { get; set; } = string.Empty;

	/// <summary> Percentage of the tablature that matches the handpan. </summary>
	public int Percentage { get; set; }
}

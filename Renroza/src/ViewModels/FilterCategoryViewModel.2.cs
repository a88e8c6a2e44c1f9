using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary> Category of selectable filters shown in the right-sided tree view. </summary>
public class FilterCategoryViewModel
{
	/// <summary> Name of the category. </summary>
	public string Name { get; set; } = string.Empty;

	/// <summary> Filters that belong to the category. </summary>
	public ObservableCollection<SelectableFilter> Filters { get; set; } = [];

	/// <summary> True if more filters can be shown for the category. </summary>
	public bool CanShowMore { get; set; }

	/// <summary> True if the category is expanded. </summary>
	public bool IsExpanded { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? ShowMoreCommand { get; set; }
}

using Renroza.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Renroza.ViewModels;

/// <summary>
/// Holds the result contents of searching something handpan-based like filters or tablature.
/// </summary>
public class TablatureResultsViewModel : ObservableBase
{
	#region Properties

	/// <summary>Indicates if the current service request should still display a dropdown for the result contents sorter</summary>
	public bool ShowSortOptionDropdown { get; set; }

	/// <summary>Contains the current descriptor of the search for display inside the result header</summary>
	public string? HeaderText { get; set; }

	/// <summary>Sort options available for the current tablature result.</summary>
	public List<TablatureSortOptionItem> TablatureSortOptions { get; set; } = [];

	TablatureSortOptionItem? _selectedTablatureSortOption;
	/// <summary> Currently selected (or next to be selected) sort option by the user for the current tablature result.</summary>
	public TablatureSortOptionItem? SelectedTablatureSortOption 
	{ 
		get => _selectedTablatureSortOption;
		// The setter only stores the value and raises no change notification, and it does not
		// re-sort the results.
		set => _selectedTablatureSortOption = value;
	}

	/// <inheritdoc cref="PublishedTablatureViewModel" />
	public ObservableCollection<PublishedTablatureViewModel> Tablatures { get; set; } = [];


	/// <inheritdoc cref="ViewModels.PaginationManager" />
	public PaginationManager PaginationManager { get; set; }

	#endregion
}

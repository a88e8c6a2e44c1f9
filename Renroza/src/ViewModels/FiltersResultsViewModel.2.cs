using Renroza.Core;
using Notepan.DataAccess.Web;
using Renroza.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renroza.ViewModels;

/// <summary>
/// ViewModel that manages all filtering functionality in the explore window.
/// It also provides a matching FiltersViewer to view the filters.
/// </summary>
public class FiltersResultsViewModel : ViewModelBase
{
	#region Properties

	/// <inheritdoc cref="List{T}" />
	public List<Filter> Items
	{
		get => PaginationManager.Items;
		internal set => PaginationManager.Items = value;
	}

	/// <summary>The pagination manager for the filter ViewModel.</summary>
	public PaginationManager PaginationManager { get; set; }


	FilterSortOptionItem? _selectedFilterSortOption;
	/// <summary>The selected filter sort option, will refresh the filters upon being set.</summary>
	public FilterSortOptionItem? SelectedFilterSortOption
	{
		get => _selectedFilterSortOption;
		set
		{
			// The comparison runs before the field is assigned; re-selecting the same option
			// stores it but never starts a refresh.
			bool changed = _selectedFilterSortOption != value;
			_selectedFilterSortOption = value;
			if (changed)
			{
				// The refresh runs on a thread-pool task and is not awaited, so the setter returns
				// at once and any exception from the refresh is not observed here.
				Task.Run(async () => { await RefreshFiltersAsync(); });
			}
		}
	}
	#endregion

	#region Methods

	/// <summary> Searches the selected filters against the filter sort option. </summary>
	public async Task RefreshFiltersAsync()
	{
		var filters = await PaginationManager.LoadFiltersAsync();
		// Each filter's position in the loaded order is recorded before sorting, giving a
		// tie-breaker for the comparison.
		var indexMap = new Dictionary<Filter, int>();
		for (int i = 0; i < filters.Count; i++)
		{
			indexMap[filters[i]] = i;
		}

		// With no selected option, or an option without a comparison, the loaded order is kept
		// unchanged.
		Comparison<Filter>? comp = SelectedFilterSortOption?.Comparison;
		if (comp != null)
		{
			// List.Sort is not stable, so ties under the chosen comparison fall back to the loaded
			// order; for example, two filters at 0 and 3 that compare equal keep 0 before 3.
			filters.Sort((a, b) =>
			{
				int result = comp(a, b);
				if (result == 0)
					result = indexMap[a].CompareTo(indexMap[b]); // Stable sort fallback
				return result;
			});
		}

		// Items is assigned only after sorting finishes, so the pagination manager never holds a
		// half-sorted list.
		Items = filters;
	}

	#endregion

}

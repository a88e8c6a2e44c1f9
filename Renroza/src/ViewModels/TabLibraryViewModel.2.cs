using Avalonia.Threading;
using Renroza.Core;
using Notepan.DataAccess.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// ViewModel for the Tablature Library ViewModel found at the center.
/// Contains a way to report active filters for the floating activity bar.
/// Exzpands and resorts filters for the right-sided tree view.
/// </summary>
public class TabLibraryViewModel : INotifyPropertyChanged
{
	#region Properties

	/// <summary> Filters that are active and were searched for manually by the user. </summary>
	public List<ActiveFilter> ActiveFilters { get; set; } = [];

	/// <summary> Filters that are shown and can be changed with. </summary>
	public List<FilterCategoryViewModel> Filters { get; set; } = [];

	/// <summary> Text the tablatures are searched with. </summary>
	public string? SearchText { get; set; }

	#endregion

	#region INotifyPropertyChanged

	/// <inheritdoc cref="PropertyChangedEventHandler" />
	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// Raises the <see cref="PropertyChanged"/> event for the specified property.
	/// </summary>
	/// <param name="propertyName">
	/// The name of the property that changed. Automatically supplied via <see cref="CallerMemberNameAttribute"/>.
	/// </param>
	protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	#region Commands

	/// <inheritdoc cref="ICommand" />
	public ICommand? ResetSearchCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? UnpublishTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? UpdateTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? DownloadTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? LikeTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? ManageHandpansCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? ArtistClickedCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? AuthorClickedCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand? OpenTablatureCommand { get; set; }

	#endregion

	#region Methods

	/// <summary>Resets search text and requests search of tablatures to refresh current results.</summary>
	public async Task ResetSearchAsync()
	{
		// While a search is still running the text reads "Searching...", so the reset waits 777 ms
		// before checking the text again.
		if (SearchText is "Searching...")
		{
			await Task.Delay(777);
		}

		// An empty or whitespace search text returns without changing the active filters and
		// without raising any notification.
		if (!string.IsNullOrWhiteSpace(SearchText))
		{
			List<ActiveFilter> list = [];
			// After a reset the activity bar shows the single "All Tabs" entry, which is not the
			// reset button because IsResetButton stays false.
			list.Add(new() { Display = "All Tabs" });

			// The empty string is stored so a second reset sees whitespace-or-empty text and does
			// nothing.
			SearchText = "";
			ActiveFilters = [.. list];

			// The properties are plain auto-properties, so the bar and the search box update only
			// through these explicit notifications.
			OnPropertyChanged(nameof(ActiveFilters));
			OnPropertyChanged(nameof(SearchText));
		}
	}

	#endregion

}

/*
 * When the window loads, it asks its FiltersResultsViewModel data context to reload and re-sort
 * the filters, unless that view model is navigating.
 */
using Avalonia.Interactivity;
using Renroza.Core;
using Renroza.Services;
using Renroza.ViewModels;
using System.Threading.Tasks;

namespace Renroza.Dialogs.Filters;

public partial class FiltersResultsWindow : BaseWindow
{

	public FiltersResultsWindow()
	{
		InitializeComponent();
	}

	private protected override async Task BaseWindow_LoadedAsync(object? sender, RoutedEventArgs e)
	{
		// Does nothing if the DataContext is another type or null.
		if (DataContext is FiltersResultsViewModel vm && !vm.Navigating)
		{
			await vm.RefreshFiltersAsync();
		}
	}

}

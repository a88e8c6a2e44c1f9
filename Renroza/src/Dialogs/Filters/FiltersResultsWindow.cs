using Renroza.Views;

namespace Renroza.Dialogs.Filters;

public partial class FiltersResultsWindow
{
	/// <summary>The window shows the artists or community list of its FiltersResultsViewModel.</summary>
	private void InitializeComponent()
	{
		Content = new FiltersResultsView();
	}
}

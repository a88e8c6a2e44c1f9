using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// Host of published tablature previews that provides the commands
/// invoked from the results context menu.
/// </summary>
public interface IPublishedTablatureHost
{
	/// <inheritdoc cref="ICommand" />
	ICommand? ArtistClickedCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	ICommand? AuthorClickedCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	ICommand? OpenTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	ICommand? DownloadTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	ICommand? LikeTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	ICommand? UpdateTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	ICommand? UnpublishTablatureCommand { get; set; }
}

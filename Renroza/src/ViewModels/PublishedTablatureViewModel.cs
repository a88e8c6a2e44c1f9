using Renroza.Core;
using Notepan.DataAccess.Web;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// ViewModel for a published tablature preview displayed inside
/// the results container. Contains data for the tablature with the
/// commands for the results context menu button.
/// </summary>
public class PublishedTablatureViewModel : INotifyPropertyChanged
{
	#region Properties

	/// <summary> Host that interacts with the results and any outside interactions. </summary>
	public IPublishedTablatureHost? Host { get; set; }

	/// <summary> Title of the tablature at the time of creation. </summary>
	public string Title { get; set; }

	/// <summary> Is the tablature free (would not be free if patreon donations are turned on by the owner). </summary>
	public bool IsFree { get; set; }

	/// <summary> Matching number with index inside the result itself. </summary>
	public int Number { get; set; }

	/// <summary> Artist of the tablature at the time of creation. </summary>
	public string Artist { get; set; }

	/// <summary> Is the tablature currently visible inside the center panel. </summary>
	public bool IsVisible { get; set; }

	/// <summary>Short scale of the tablature at the time of creation (top, min, maj, etc.).</summary>
	public string? ScaleShort { get; set; }

	/// <summary> Potential transposition of the tablature, 1 indicated a transposition up 1 note. </summary>
	public int TranspositionResult { get; set; }

	/// <inheritdoc cref="Core.Difficulty" />
	public Core.Difficulty Difficulty { get; set; }

	/// <summary> Date the tablature was last updated to Haven. </summary>
	public string Date { get; set; }

	/// <summary> Author name that published the tablature. </summary>
	public string Author { get; set; }

	/// <summary> Q: How many times has it been downloaded. A: Count of instances of this tablature in all users' Favorites folders. </summary>
	public int Downloads { get; set; }
	
	/// <summary> How many times the users have liked this tablature. </summary>
	public int Likes { get; set; }

	/// <summary> Notes of the tablature section. </summary>
	public string Notes { get; set; }

	/// <summary> Scale per spec of the tablature at the time of creation (major, minor, top, etc.). </summary>
	public string Scale { get; set; }

	/// <summary> List of transposition previews for potential source handpans. </summary>
	public List<TranspositionPreviewItem> TranspositionPreview { get; set; }

	/// <summary> True if LoggedInUserId.HasValue && (Author_User_Id == LoggedInUserId || Artist_User_Id == LoggedInUserId) </summary>
	public bool CanUpdate { get; set; }

	/// <summary> True if container result comes from LoggedInUser Favorites. </summary>
	public bool IsFavorite { get; set; }

	/// <summary> True if logged-in user already liked this tablature. </summary>
	public bool LikedByMe { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand ManageHandpansCommand { get; set; }

	#endregion

	#region INotifyPropertyChanged

	/// <inheritdoc cref="PropertyChangedEventHandler" />
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Raises the <see cref="PropertyChanged"/> event for the specified property.
	/// </summary>
	/// <param name="propertyName">
	/// The name of the property that changed. Automatically supplied via <see cref="CallerMemberNameAttribute"/>.
	/// </param>
	protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
	{
		// Nothing in this class calls this method, so changes to its settable properties raise no
		// notification unless a subclass or caller raises one.
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	#region Commands

	/// <inheritdoc cref="ICommand" />
	public ICommand ArtistClickedCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand AuthorClickedCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand OpenTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand DownloadTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand LikeTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand UpdateTablatureCommand { get; set; }

	/// <inheritdoc cref="ICommand" />
	public ICommand UnpublishTablatureCommand { get; set; }

	#endregion
}

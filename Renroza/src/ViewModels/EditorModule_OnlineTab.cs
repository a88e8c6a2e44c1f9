/*
 * Shows and manages the online side of a published tablature in the editor: its details, the
 * viewer's permissions, and the actions on it. Init must run before binding, because it creates
 * every command. SetTablature then copies a PublishedTablatureDto into the bindable properties and
 * works out the Can* permissions from the authorization service. The commands either open the
 * library with a search filter or call the upload and library services, and a successful update
 * feeds the returned tablature back through SetTablature. Like counts stay in step through a
 * library-service event that the constructor subscribes to and Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.Notification;
using Renroza.Services.TabLibrary;

namespace Renroza.ViewModels;

public class EditorModule_OnlineTab : TablatureEditorModule
{
	private readonly IAuthorizationService _authorizationService;
	private readonly ILibraryService _libraryService;
	private readonly NotificationBus _notificationBus;
	private readonly ILibraryUploadService _uploadService;

	/// <summary>
	/// Holds the tablature last passed to SetTablature; while it is null, every command returns
	/// without doing anything.
	/// </summary>
	private PublishedTablatureDto _tablature;
	/// <summary>
	/// Like every property below, the setter raises PropertyChanged only when the new value differs
	/// from the stored one.
	/// </summary>
	public string Title
	{
		get => field;
		set
		{
			if (string.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public string Artist
	{
		get => field;
		set
		{
			if (string.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public string Author
	{
		get => field;
		set
		{
			if (string.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public int Views
	{
		get => field;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public int Likes
	{
		get => field;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public bool LikedByMe
	{
		get => field;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public DateTime CreatedAt
	{
		get;
		set
		{
			if (DateTime.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Equals on a List compares references, so assigning a new list with the same tags still
	/// raises a change.
	/// </summary>
	public List<string> Tags
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public string Comment
	{
		get;
		set
		{
			if (string.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public string Scale
	{
		get;
		set
		{
			if (string.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public Difficulty Difficulty
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public bool CanUpdate
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public bool CanReview
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public bool CanUnpublish
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	// Command properties

	public ICommand AuthorClickedCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand ArtistClickedCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand TagClickedCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand LikeCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand UpdateInfoCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand UpdateTablatureCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand ReviewCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand UnpublishCommand
	{
		get;
		set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Leaves all four services unset; the design subclass uses this constructor and fills in the
	/// properties itself.
	/// </summary>
	public EditorModule_OnlineTab()
	{
	}

	public EditorModule_OnlineTab(
		IAuthorizationService authorizationService,
		ILibraryService libraryService,
		NotificationBus notificationBus,
		ILibraryUploadService uploadService)
	{
		_authorizationService = authorizationService;
		this._libraryService = libraryService;
		_notificationBus = notificationBus;
		_uploadService = uploadService;

		// Dispose removes this subscription; until then the library service keeps a reference to
		// this module.
		_libraryService.TablatureLikedChanged += _libraryService_TablatureLikedChanged;
	}

	public override void Dispose()
	{
		this._libraryService.TablatureLikedChanged -= _libraryService_TablatureLikedChanged;
	}

	/// <summary>
	/// Creates the commands; they stay null until this runs.
	/// </summary>
	public override void Init(TablatureEditorViewModel editor)
	{
		Editor = editor;

		AuthorClickedCommand = new AsyncCommand(AuthorClickedAsync);
		ArtistClickedCommand = new AsyncCommand(ArtistClickedAsync);
		LikeCommand = new AsyncCommand(LikeAsync);
		UpdateInfoCommand = new AsyncCommand(UpdateInfoAsync);
		UpdateTablatureCommand = new AsyncCommand(UpdateTablatureAsync);
		TagClickedCommand = new AsyncCommand(TagClickedAsync);
		ReviewCommand = new AsyncCommand(ReviewAsync);
		UnpublishCommand = new AsyncCommand(UnpublishAsync);
	}

	public void SetTablature(PublishedTablatureDto tablature)
	{
		this._tablature = tablature;

		// Clears CanUpdate and CanReview, but leaves CanUnpublish at its previous value.
		if (tablature == null)
		{
			CanUpdate = false;
			CanReview = false;
			return;
		}

		// A view model is built only to get the Scale text it derives from the DTO.
		PublishedTablatureViewModel publishedTablature = new();
		publishedTablature.SetValues(tablature);

		Title = tablature.Title;
		Artist = tablature.Artist;
		Author = tablature.Author;
		CreatedAt = tablature.CreatedAt;
		Views = tablature.Views;
		Likes = tablature.Likes;
		LikedByMe = tablature.LikedByMe;
		Tags = tablature.Tags;
		Comment = tablature.Comment ?? "";
		Difficulty = tablature.Difficulty;
		Scale = publishedTablature.Scale;

		// For an admin, review is possible only for a tablature awaiting validation whose file
		// carries review data, and update and unpublish are then the opposite. Example: pending
		// with review data gives CanReview true, CanUpdate false and CanUnpublish false; not
		// pending gives false, true and true.
		if (_authorizationService.IsAdmin())
		{
			CanReview = tablature.IsPendingValidation && FileInfo.ReviewData != null;
			CanUpdate = !CanReview;
			CanUnpublish = CanUpdate;
		}
		else
		{
			// For anyone else, only updating is possible, and only when the current user id
			// matches the author id stored in FileInfo's published tablature.
			CanUpdate = _authorizationService.GetUserId() == FileInfo.PublishedTablature.AuthorId;
			CanReview = false;
			CanUnpublish = false;
		}
	}

	private async Task AuthorClickedAsync()
	{
		if (_tablature == null)
			return;

		// Stops if navigation does not produce the library view model.
		if (await NavigationService.NavigateAsync(AppPage.TabLibrary) is not TabLibraryViewModel library)
			return;

		TablatureSearchParams searchParams = new()
		{
			SortOption = TablatureSortOption.MostPopular,
			Filters =
			[
				new Filter(FilterType.Author, _tablature.AuthorId, Author)
			]
		};

		await library.NewSearchAsync(searchParams, TablatureSearchOrigin.Editor);
	}

	private async Task ArtistClickedAsync()
	{
		if (_tablature == null)
			return;

		if (await NavigationService.NavigateAsync(AppPage.TabLibrary) is not TabLibraryViewModel library)
			return;

		TablatureSearchParams searchParams = new()
		{
			SortOption = TablatureSortOption.MostPopular,
			Filters =
			[
				new Filter(FilterType.Artist, Artist, Artist)
			]
		};

		await library.NewSearchAsync(searchParams, TablatureSearchOrigin.Editor);
	}

	/// <summary>
	/// The command parameter must be the tag string; it becomes both arguments of a Category
	/// filter.
	/// </summary>
	private async Task TagClickedAsync(object parameter)
	{
		if (_tablature == null || parameter is not string tag)
			return;

		if (await NavigationService.NavigateAsync(AppPage.TabLibrary) is not TabLibraryViewModel library)
			return;

		TablatureSearchParams searchParams = new()
		{
			SortOption = TablatureSortOption.MostPopular,
			Filters =
			[
				new Filter(FilterType.Category, tag, tag)
			]
		};

		await library.NewSearchAsync(searchParams, TablatureSearchOrigin.Editor);
	}

	private async Task UpdateInfoAsync()
	{
		if (_tablature == null || !CanUpdate)
			return;

		// A null result leaves the tab as it was; otherwise SetTablature refreshes both the fields
		// and the permissions.
		PublishedTablatureDto? updatedTablature = await _uploadService.UpdateAsync(_tablature);
		if (updatedTablature != null)
			SetTablature(updatedTablature);
	}

	private async Task UpdateTablatureAsync()
	{
		if (_tablature == null || !CanUpdate)
			return;

		DialogViewModel dialog = new()
		{
			Content = new MessageViewModel(
				Core.Localization.Library.UpdateTablature_Message,
				Core.Localization.Library.UpdateTablature_Title,
				500
			),
			OkButtonText = Core.Localization.Common.Update
		};

		// Returning false from the dialog, such as on cancel, uploads nothing.
		if (!await IoC.Dialog.ShowAsync(dialog))
			return;

		// The editor's current content is exported and sent as the new file.
		PanFile panFile = await Editor.GetPanFileAsync();
		PublishedTablatureDto? updatedTablature = await _uploadService.UpdateTablatureAsync(_tablature, panFile);
		if (updatedTablature != null)
			SetTablature(updatedTablature);
	}

	private async Task ReviewAsync()
	{
		if (_tablature == null || FileInfo.ReviewData == null || !CanReview)
			return;

		PendingReviewData reviewData = FileInfo.ReviewData;

		ReviewFileViewModel form = new(_tablature, reviewData.Notification);

		// The scale filters load in the background without holding up the dialog; the form
		// receives them only if the task completes successfully.
		_uploadService.GetScaleFiltersAsync().ContinueWith(t =>
		{
			if (t.IsCompletedSuccessfully)
				form.ExistingScaleFilters = t.Result;
		});

		DialogViewModel dialog = new()
		{
			Content = form,
			OkButtonText = "Confirm decision"
		};

		if (!await IoC.Dialog.ShowAsync(dialog))
			return;

		// The loading indicator stays up until the method returns.
		using var loading = IoC.LoadingService.Load();

		string? filePath = null;
		PanFile? panFile = null;
		// A replacement file is sent only on request. With no file selected in the form, the
		// editor's current content is used; otherwise a file path is built from the form and the
		// user id. If no replacement is requested, both stay null.
		if (form.WantsToUpdateFile)
		{
			if (form.SelectedFile == null)
				panFile = await Editor.GetPanFileAsync();
			else
				filePath = form.GetFilePath(_authorizationService.GetUserId());
		}

		// Accepting sends the form's upload data, the file and the message. Rejecting sends only
		// the tablature id, read from the notification cast to TablatureChangeNotification, and
		// the message.
		var apiResult = form.AcceptSubmission
			? await _uploadService.AcceptSubmissionAsync(
				form.GetTablatureUploadForm(),
				filePath,
				panFile,
				form.Message)
			: await _uploadService.RejectSubmissionAsync(((TablatureChangeNotification)reviewData.Notification).TablatureId, form.Message);

		// The review notification is marked seen only after a successful decision; a failure is
		// reported through the result's Notify.
		if (apiResult.IsSuccess)
		{
			var message = form.AcceptSubmission ? "Tablature accepted" : "Tablature rejected";
			IoC.ToastManager.Success(message);

			await _notificationBus.MarkUserNotificationSeenAsync(reviewData.NotificationId);
		}
		else
			apiResult.Notify();
	}

	private async Task UnpublishAsync()
	{
		if (_tablature == null || !CanUnpublish)
			return;

		// If unpublishing fails, the file and the editor stay unchanged.
		if (!await _uploadService.UnpublishAsync(_tablature.Id, _tablature.GetDefaultFileName()))
			return;

		// After unpublishing, the file counts as a new document with no related id.
		FileInfo.FileSource = OpenFileSource.New;
		FileInfo.RelevantId = string.Empty;

		Editor.RemoveOnlineTabInfo();
	}

	private async Task LikeAsync()
	{
		if (_tablature == null)
			return;

		// The like state flips at once, before the request, so the view responds immediately; if
		// the service returns false, it flips back. Example: with 33 likes and LikedByMe true, the
		// tab shows 32 and false, the request sends false and 32, and a failure restores 33 and
		// true.
		ToggleLike();
		if (!await _libraryService.LikeTablatureAsync(_tablature.Id, LikedByMe, Likes))
			ToggleLike(); // Like failed, toggle back
	}

	/// <summary>
	/// Toggles the like boolean and increments or decrements the <see cref="Likes"/> count
	/// </summary>
	private void ToggleLike()
	{
		// The count never goes below zero; with 0 likes and LikedByMe true, unliking keeps 0.
		if (LikedByMe)
			Likes = Math.Max(0, Likes - 1);
		else
			Likes += 1;

		LikedByMe = !LikedByMe;
	}

	private void _libraryService_TablatureLikedChanged(object sender, TablatureLikedChangedEventArgs e)
	{
		// Events for other tablatures are ignored. The DTO is updated along with the properties,
		// so the stored tablature and the view stay in step when a like changes elsewhere.
		if (_tablature == null || _tablature.Id != e.TablatureId)
			return;

		_tablature.LikedByMe = e.LikedByMe;
		_tablature.Likes = e.Likes;

		LikedByMe = e.LikedByMe;
		Likes = e.Likes;
	}
}

/// <summary>
/// Fills the view with fixed sample values and commands that do nothing, without any services, for
/// the designer.
/// </summary>
public class DesignEditorModule_OnlineTab : EditorModule_OnlineTab
{
	public DesignEditorModule_OnlineTab(TablatureEditorViewModel editor)
	{
		Editor = editor;

		AuthorClickedCommand = new DummyCommand();
		ArtistClickedCommand = new DummyCommand();
		LikeCommand = new DummyCommand();
		UpdateTablatureCommand = new DummyCommand();
		UpdateInfoCommand = new DummyCommand();
		TagClickedCommand = new DummyCommand();
		ReviewCommand = new DummyCommand();
		UnpublishCommand = new DummyCommand();

		CanUpdate = true;
		CanReview = true;
		CanUnpublish = true;
		Title = "Endless Annaziska";
		Artist = "Robin Oakfield";
		Author = "Renroza";
		LikedByMe = true;
		Views = 1289;
		Likes = 33;
		CreatedAt = DateTime.Now.AddDays(-34);
		Tags = ["Rock", "Arrangement", "Zen", "Another one"];
		Comment =
			"Lorem Ipsum is simply dummy text of https://www.youtube.com the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only http://www.youtube.com five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum.";
		Scale = "C# Annaziska 9 | F Low Pygmy 19 | D Ashakiran 20";
		Difficulty = Difficulty.Hard;
	}
}

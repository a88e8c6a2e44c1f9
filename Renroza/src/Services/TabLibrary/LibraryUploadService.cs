/*
 * Publishes, updates and unpublishes tablatures in the online library through ApiClient, and
 * handles admin acceptance or rejection of submissions, scale filters and the user's published-tab
 * data. UploadAsync and UpdateAsync open a PublishFileViewModel dialog through
 * ShowPublishFormAsync, which calls back into a lambda that fills a multipart form with
 * BuildUploadForm and posts it. The user's published-tab count is kept in _publishedTabsCount and
 * mirrored in the key-value store; uploads and unpublishes adjust it, and logout clears it.
 * Successful changes reset the library cache.
 */
using System.Net.Http.Headers;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Core.TabLibrary;
using Renroza.Services.Notification;
using Renroza.ViewModels;
using Renroza.Core.Services;

namespace Renroza.Services.TabLibrary
{
	public class LibraryUploadService : ILibraryUploadService
	{
		private readonly ILibraryCache _cache;
		private readonly ToastManager _notification;
		private readonly IAuthorizationService _authorizationService;
		private readonly IDialogManager _dialogManager;
		private readonly ApiClient _apiClient;
		private readonly UserManager _userManager;
		private readonly KeyValueStore _keyValueStore;
		/// <summary>
		/// -1 means the count has not been loaded for the current user; any other value matches
		/// what SetUserPublishedTabsCountAsync last saved to the key-value store.
		/// </summary>
		private int _publishedTabsCount = -1;

		/// <summary>
		/// Raised by SetUserPublishedTabsCountAsync with the new count, after it has been stored.
		/// </summary>
		public Action<int>? UserPublishedTabsCountChanged { get; set; }

		public LibraryUploadService(ILibraryCache cache, ToastManager notification, IAuthorizationService authorization, IDialogManager dialogManager, ApiClient apiClient,
			UserManager userManager, KeyValueStore keyValueStore)
		{
			_cache = cache;
			_notification = notification;
			_authorizationService = authorization;
			_dialogManager = dialogManager;
			_apiClient = apiClient;
			_userManager = userManager;
			_keyValueStore = keyValueStore;

			// Clearing both copies makes the next GetUserPublishedTabsCountAsync call ask the API
			// instead of returning the previous user's count.
			userManager.LoggedOut += async () =>
			{
				_publishedTabsCount = -1; //Cache in memory
				await _keyValueStore.DeleteAsync("user-published-tabs-count"); //Cache in local storage
			};
		}

		/// <summary>
		/// Only premium users may upload; admins without premium are refused here, unlike in the
		/// update methods. Returns null when refused, when the dialog is cancelled or when the
		/// upload fails; response is set from inside the callback.
		/// </summary>
		public async Task<PublishedTablatureDto?> UploadAsync(LocalFileViewModel? localFile = null)
		{
			if (!_authorizationService.HasPremium())
			{
				_notification.NeedPremium_Feature();
				return null;
			}

			PublishedTablatureDto? response = null;
			var form = new PublishFileViewModel(localFile, _authorizationService.IsAdmin(), _dialogManager);
			// The callback can run more than once, because a bad request reopens the dialog; each
			// run builds its own multipart content and disposes it in finally.
			await ShowPublishFormAsync(form, async (tablatureUploadForm, filePath) =>
			{
				var httpForm = new MultipartFormDataContent();
				try
				{
					BuildUploadForm(httpForm, tablatureUploadForm, filePath);
					var result = await _apiClient.PostAsync("api/tablatures/upload", JsonContext.Default.TablatureUploadResponse, httpForm);
					if (result.IsSuccess)
					{
						response = result.Content!.Tablature;

						NotificationHelpers.Show(result.Content.Notification);

						// Incremented only if already loaded, e.g. 3 becomes 4, which is saved and
						// raised through UserPublishedTabsCountChanged.
						if (_publishedTabsCount != -1) //If -1, it was never loaded. Client will load it now when user views his library
						{
							await SetUserPublishedTabsCountAsync(_publishedTabsCount + 1);
						}
					}
					return result;
				}
				finally
				{
					httpForm?.Dispose();
				}
			});

			return response;
		}

		/// <summary>
		/// Allowed for premium users or admins; the dialog is prefilled from the existing
		/// tablature.
		/// </summary>
		public async Task<PublishedTablatureDto?> UpdateAsync(PublishedTablatureDto tablature)
		{
			if (!_authorizationService.HasPremium() && !_authorizationService.IsAdmin())
			{
				_notification.NeedPremium_Feature();
				return null;
			}

			PublishedTablatureDto? response = null;
			var form = new PublishFileViewModel(tablature, _authorizationService.IsAdmin(), _dialogManager);
			await ShowPublishFormAsync(form, async (updatedTablatureForm, filePath) =>
			{
				var httpForm = new MultipartFormDataContent();
				try
				{
					BuildUploadForm(httpForm, updatedTablatureForm, filePath);
					var result = await _apiClient.PostAsync("api/tablatures/update", JsonContext.Default.PublishedTablatureDto, httpForm);
					if (result.IsSuccess)
					{
						_notification.Success(Notifications.UploadSuccess_TablatureUpdated);
						response = result.Content!;
						response.LikedByMe = tablature.LikedByMe; //Api doesn't fill in 'LikedByMe'
					}
					return result;
				}
				finally
				{
					httpForm?.Dispose();
				}
			});

			return response;
		}

		/// <summary>
		/// Replaces the file of an existing tablature without showing a dialog, resending its
		/// current metadata with UpdateMetadata set to false.
		/// </summary>
		public async Task<PublishedTablatureDto?> UpdateTablatureAsync(PublishedTablatureDto tablature, PanFile panFile)
		{
			if (!_authorizationService.HasPremium() && !_authorizationService.IsAdmin())
			{
				_notification.NeedPremium_Feature();
				return null;
			}

			using var scope = IoC.LoadingService.Load();
			var form = new TablatureUploadForm()
			{
				UpdateMetadata = false,
				Id = tablature.Id,
				Title = tablature.Title,
				Artist = tablature.Artist,
				Scale = tablature.Scale,
				Difficulty = tablature.Difficulty,
				ScaleFilter = tablature.ScaleFilter,
				Tags = tablature.Tags,
				Comment = tablature.Comment,
				IsFree = tablature.IsFree,
				IsHiddenGem = tablature.IsHiddenGem,
				IsVisible = tablature.IsVisible,
			};

			using var httpForm = new MultipartFormDataContent();
			BuildUploadForm(httpForm, form, panFile);
			var result = await _apiClient.PostAsync("api/tablatures/update", JsonContext.Default.PublishedTablatureDto, httpForm);
			// The loading scope ends here so it is closed before the result is shown.
			scope.Dispose();
			if (result.IsSuccess)
			{
				_notification.Success(Notifications.UploadSuccess_TablatureUpdated);
				var updatedTablature = result.Content!;
				updatedTablature.LikedByMe = tablature.LikedByMe; //Api doesn't fill in 'LikedByMe'
				// The cache is reset here because this path does not go through
				// ShowPublishFormAsync, which resets it in the other update flow.
				_cache.ResetCache();
				return updatedTablature;
			}
			else
			{
				result.Notify();
				return null;
			}
		}

		/// <summary>
		/// Returns false when the user declines the confirmation or the delete fails; the failure
		/// is shown through Notify.
		/// </summary>
		public async Task<bool> UnpublishAsync(string tablatureId, string tablatureName)
		{
			var dialogTitle = string.Format(Library.UnpublishDialog_Title, tablatureName);
			var confirm = await _dialogManager.ConfirmDeleteAsync(dialogTitle, Library.UnpublishDialog_Message, 600, Library.UnpublishDialog_ButtonText);
			if (!confirm) return false;

			var url = ApiRoutes.GetTabLibraryDeleteUrl(tablatureId);
			var response = await _apiClient.DeleteAsync(url);
			if (response.IsSuccess)
			{
				_notification.Success(Library.UnpublishDialog_Success);
				_cache.ResetCache();

				if (_publishedTabsCount != -1) //If -1, it was never loaded. Client will load it now when user views his library
				{
					// Clamped at zero, so a loaded count of 0 stays 0 instead of becoming -1,
					// which would mark it as not loaded.
					var newPublishedTabsCount = Math.Max(0, _publishedTabsCount - 1);
					await SetUserPublishedTabsCountAsync(newPublishedTabsCount);
				}
			}
			else
			{
				response.Notify();
			}
			return response.IsSuccess;
		}

		/// <summary>
		/// A given panFile is sent in place of the file at filePath. Exceptions are reported and
		/// returned as a failed ApiResult instead of being thrown.
		/// </summary>
		public async Task<ApiResult<NoContent>> AcceptSubmissionAsync(TablatureUploadForm tablature, string filePath, PanFile? panFile, string? message)
		{
			try
			{
				using var httpForm = new MultipartFormDataContent();

				//Uses userfile
				if (panFile != null)
				{
					BuildUploadForm(httpForm, tablature, panFile);
				}

				//Uses form file
				else
				{
					BuildUploadForm(httpForm, tablature, filePath);
				}
				// The optional message becomes its own "message" part, sent only when non-empty.
				if (!string.IsNullOrEmpty(message))
				{
					var msgContent = new StringContent(message, System.Text.Encoding.UTF8, "text/plain");
					httpForm.Add(msgContent, "message");
				}
				var result = await _apiClient.PostAsync("api/tablatures/accept-submission", httpForm);
				if (result.IsSuccess)
					_cache.ResetCache();
				return result;
			}
			catch (Exception ex)
			{
				ex.Report();
				return new ApiResult<NoContent>(ex);
			}
		}

		/// <summary>
		/// Unlike AcceptSubmissionAsync, this does not reset the library cache.
		/// </summary>
		public async Task<ApiResult<NoContent>> RejectSubmissionAsync(string tablatureId, string reasonPhrase)
		{
			return await _apiClient.PostAsync("api/tablatures/reject-submission", new RejectTablatureSubmissionDto()
			{
				Message = reasonPhrase,
				TablatureId = tablatureId
			});
		}

		/// <summary>
		/// A failed request caches nothing, so the next call tries the API again; the caller gets
		/// an empty list in the meantime.
		/// </summary>
		public async Task<List<string>> GetScaleFiltersAsync()
		{
			var cachedValue = _cache.GetScaleFilters();
			if (cachedValue == null)
			{
				var result = await _apiClient.GetAsync("api/tablatures/get-scale-filters", JsonContext.Default.ListString);
				if (result.IsSuccess)
				{
					cachedValue = result.Content!;
					_cache.Cache(cachedValue);
				}
			}
			return cachedValue ?? new List<string>();
		}

		public async Task<ApiResult<UserPublishedTabsResponse>> GetUserPublishedDataAsync(TablatureSearchParams searchParams)
		{
			// Both requests share one six-second token. The search request is started before the
			// user-data request is awaited, so the two run at the same time.
			using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(6));
			var searchResultsTask = _apiClient.PostAsync("api/tablatures/user-published-tabs", JsonContext.Default.TablatureSearchResults, searchParams, cts.Token);
			var response = await _apiClient.GetAsync("api/tablatures/user-data", JsonContext.Default.UserPublishedTabsResponse, cts.Token);
			var searchResults = await searchResultsTask;
			// If the search fails, the user-data response is still returned, only without
			// PublishedTabs.
			if (response.IsSuccess && searchResults.IsSuccess)
			{
				response.Content.PublishedTabs = searchResults.Content;
			}
			return response;
		}

		public async Task<ApiResult<TablatureSearchResults>> GetUserPublishedTabsAsync(TablatureSearchParams? searchParams)
		{
			return await _apiClient.PostAsync("api/tablatures/user-published-tabs", JsonContext.Default.TablatureSearchResults, searchParams);
		}

		/// <summary>
		/// Returns 0 when no user is logged in. When the API call fails, the stored value is
		/// returned without being copied into memory, so the next call tries the API again.
		/// </summary>
		public async Task<int> GetUserPublishedTabsCountAsync()
		{
			if (string.IsNullOrEmpty(_userManager.UserId)) return 0;

			if (_publishedTabsCount == -1)
			{
				var url = ApiRoutes.GetTabLibraryUserTablaturesCountUrl(_userManager.UserId);
				var response = await _apiClient.GetAsync(url, JsonContext.Default.Int32);
				if (response.IsSuccess)
				{
					await SetUserPublishedTabsCountAsync(response.Content);
				}

				if (_publishedTabsCount == -1) //In case Api is unreachable
				{
					//Get from the device storage
					return await _keyValueStore.GetAsync("user-published-tabs-count", JsonContext.Default.Int32);
				}
			}
			return _publishedTabsCount;
		}

		/// <summary>
		/// Order matters: memory first, then storage, then the event, so handlers that read the
		/// count see the new value.
		/// </summary>
		private async Task SetUserPublishedTabsCountAsync(int count)
		{
			_publishedTabsCount = count;
			await _keyValueStore.SaveAsync("user-published-tabs-count", _publishedTabsCount, JsonContext.Default.Int32);
			UserPublishedTabsCountChanged?.Invoke(count);
		}

		/// <summary>
		/// Loops until the user cancels, the call succeeds, or it fails in a way other than a bad
		/// request. Only a bad request reopens the dialog, showing the server's errors on the form.
		/// </summary>
		private async Task ShowPublishFormAsync<T>(PublishFileViewModel form, Func<TablatureUploadForm, string, Task<ApiResult<T>>> apiCall)
		{
			//1) Ask user to fill in the form
			var dialog = new DialogViewModel()
			{
				Content = form,
				IsOkButtonDefault = false,
				OkButtonText = form.MustSelectFile ? Library.UploadDialog_Publish : Library.UploadDialog_Update
			};

			//Always load the latest scale filters in case an admin changes them
			if (_authorizationService.IsAdmin())
			{
				// Fetched before the dialog is shown, so an admin sees the current filters.
				form.ExistingScaleFilters = await GetScaleFiltersAsync();
			}

			var retry = true;
			while (retry)
			{
				retry = false;

				var okPressed = await _dialogManager.ShowAsync(dialog);
				if (!okPressed) return;

				//Ask user to change his username if needed
				if (string.IsNullOrEmpty(_userManager.User.Username))
				{
					// Shown on every pass while the username is empty; closing it without OK
					// cancels the whole publish.
					var updateUsernameForm = new UpdateUsernameViewModel(_apiClient, _userManager);
					var updateUsernameDialog = new DialogViewModel() { Content = updateUsernameForm, HideButtons = true, HasOkButton = false, HasCancelButton = false };
					okPressed = await _dialogManager.ShowAsync(updateUsernameDialog);
					if (!okPressed) return;
				}

				try
				{
					using var scope = IoC.LoadingService.Load();
					var uploadForm = form.GetTablatureUploadForm();

					//Call the api
					var filePath = form.GetFilePath(_userManager.UserId);
					var result = await apiCall(uploadForm, filePath);
					// The loading scope ends before any result or error is shown.
					scope.Dispose();

					//Show user result
					if (result.IsSuccess)
					{
						_cache.ResetCache();
						// retry is still false here, so continue leaves the loop.
						continue;
					}
					else if (result.IsBadRequest)
					{
						// A bad-request body is read as a list of upload errors, which are put on
						// the form before the dialog is shown again.
						var errors = System.Text.Json.JsonSerializer.Deserialize(result.RawStringResponse, JsonContext.Default.ListTablatureUploadError)!;
						form.SetErrors(errors);
						retry = true;
						continue;
					}
					// Any other failure is shown once and the loop ends.
					result.Notify();
				}
				catch (Exception ex)
				{
					// Exceptions, including failures in reading the error list, are shown and
					// reported, and the loop ends because retry is still false.
					ex.NotifyAndReport();
				}
			}
		}


		/// <summary>
		/// The file part is added only when filePath is non-empty, so a metadata-only update sends
		/// just the "metadata" part.
		/// </summary>
		private void BuildUploadForm(MultipartFormDataContent form, TablatureUploadForm tablature, string filePath)
		{
			if (!string.IsNullOrEmpty(filePath))
			{
				// The opened file stream belongs to the StreamContent and is closed when the
				// caller disposes the multipart form.
				var fileContent = new StreamContent(File.OpenRead(filePath));
				fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream"); //file type

				//First parameter of form.Add method must correspond to the first param of the api endpoint (Here: public async Task<IHttpResult> UploadAsync(IFormFile file, TablatureUploadForm form))
				form.Add(fileContent, "file", Path.GetFileName(filePath));
			}

			//Add metadata
			var metadataJson = System.Text.Json.JsonSerializer.Serialize(tablature, JsonContext.Default.TablatureUploadForm);
			var metadataContent = new StringContent(metadataJson, System.Text.Encoding.UTF8, "text/plain");
			form.Add(metadataContent, "metadata"); //Must correspond to second parameter(Here: TablatureUploadForm form)
		}

		private void BuildUploadForm(MultipartFormDataContent form, TablatureUploadForm tablature, PanFile panFile)
		{
			// The PanFile is written to bytes in memory, and the tablature title is used as the
			// uploaded file name.
			var fileContent = new StreamContent(new MemoryStream(PanFileWriter.WriteBytes(panFile).Value));
			fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream"); //file type

			//First parameter of form.Add method must correspond to the first param of the api endpoint (Here: public async Task<IHttpResult> UploadAsync(IFormFile file, TablatureUploadForm form))
			form.Add(fileContent, "file", tablature.Title);

			//Add metadata
			var metadataJson = System.Text.Json.JsonSerializer.Serialize(tablature, JsonContext.Default.TablatureUploadForm);
			var metadataContent = new StringContent(metadataJson, System.Text.Encoding.UTF8, "text/plain");
			form.Add(metadataContent, "metadata"); //Must correspond to second parameter(Here: TablatureUploadForm form)
		}
	}
}

/*
 * Reads the handpan catalog cache-first and lets admins upload, update and delete catalog entries
 * through dialog forms. Each getter asks HandpanCatalogCache first and calls the API only when the
 * cache returns null. A successful response is cached, while a failed fetch is not, so the next
 * call tries the API again. Upload and update check IsAdmin, show a form through
 * ShowUploadFormAsync, build a CatalogHandpan with GetHandpan and post it. They then push the
 * server's returned handpan into the cache, or show a notification when the request fails.
 */
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.ViewModels;

namespace Renroza.Services.Handpan;

public class HandpanCatalogService
{
    private readonly IDialogManager _dialogManager;
    private readonly ApiClient _apiClient;
    private readonly HandpanCatalogCache _cache;
    private readonly IAuthorizationService _authorizationService;
    
    public HandpanCatalogService(IDialogManager dialogManager, ApiClient apiClient, HandpanCatalogCache cache, IAuthorizationService authorizationService)
    {
        _dialogManager = dialogManager;
        _apiClient = apiClient;
        _cache = cache;
        _authorizationService = authorizationService;
    }
    
    public async Task<List<CatalogHandpanItem>> GetAllItemsAsync()
    {
        //check cache
        var items = _cache.GetItems();
        
        // Only a null from the cache triggers a fetch, so an empty cached list is returned as it
        // is.
        if (items is null)
        {
            //fetch items
            var res = await _apiClient.GetAsync("api/handpans/get-list", JsonContext.Default.ListCatalogHandpanItem);
            
            //set value & cache
            if (res.IsSuccess)
            {
                items = res.Content;
                _cache.Cache(items);
            }
        }
                
        // A failed request with nothing cached gives callers an empty list instead of null.
        return items ?? [];
    }
    
    public async Task<List<string>> GetScalesAsync()
    {
        //check cache
        var scales = _cache.GetScales();
        
        if (scales is null)
        {
            //fetch items
            var res = await _apiClient.GetAsync("api/handpans/get-scales", JsonContext.Default.ListString);
            
            //set value & cache
            if (res.IsSuccess)
            {
                scales = res.Content;
                _cache.Cache(scales);
            }
        }
                
        return scales ?? [];
    }

    public async Task<CatalogHandpan?> GetAsync(Guid handpanId)
    {
        //check cache
        var handpan = _cache.Get(handpanId);
        
        //fetch from api
        if (handpan is null)
        {
            var url = ApiRoutes.HandpanCatalogGetUrl(handpanId);
            var res = await _apiClient.GetAsync(url, JsonContext.Default.CatalogHandpan);
            
            if (res.IsSuccess)
            {
                handpan = res.Content;
                _cache.Cache(handpan); //cache
            }
        }

        // Null here means the handpan was neither cached nor fetched successfully.
        return handpan;
    }
    
    public async Task<CatalogHandpanItem?> UploadAsync()
    {
        // A non-admin gets null, the same as a cancelled dialog or a failed upload, so callers
        // cannot tell these cases apart.
        if (!_authorizationService.IsAdmin()) return null;
        
        var editor = IoC.Get<HandpanEditorViewModel>();
        editor.Initialize(null, true);
        editor.SaveButtonText = Renroza.Localization.Handpan.Collection_Admin_UploadCurrent;

        // Passing true hides the dialog's own buttons, which leaves the editor's save button to
        // close it; a false result means the dialog was dismissed without saving.
        if (!(await ShowUploadFormAsync(editor, true))) return null;

        return await InternalUploadAsync(editor.GetHandpan(), editor.Scale);
    }
    /// <summary>
    /// Uploads an existing handpan: the form only collects a scale, and the dialog keeps its
    /// standard buttons.
    /// </summary>
    public async Task<CatalogHandpanItem?> UploadAsync(HandpanViewModel viewModel)
    {
        if (!_authorizationService.IsAdmin()) return null;
        
        var form = new UploadHandpanFormViewModel();

        if (!(await ShowUploadFormAsync(form, false))) return null;

        return await InternalUploadAsync(viewModel, form.Scale);
    }
    
    private async Task<CatalogHandpanItem?> InternalUploadAsync(HandpanViewModel viewModel, string scale)
    {
        //fetch handpan
        var handpan = GetHandpan(viewModel, scale);
        
        //upload
        var uploadRes = await _apiClient.PostAsync("api/handpans/upload",
            JsonContext.Default.CatalogHandpan, handpan);

        if (!uploadRes.IsSuccess)
        {
            NotificationHelpers.Notify(uploadRes);
            return null;
        }
        
        //update cache
        _cache.UpdateCache(uploadRes.Content);
        
        // The returned item is built from the server's response, the same object just cached, not
        // from the locally built handpan.
        return new CatalogHandpanItem(uploadRes.Content);
    }

    public async Task<CatalogHandpanItem?> UpdateAsync(CatalogHandpanItemViewModel item, HandpanViewModel viewModel)
    {
        if (!_authorizationService.IsAdmin()) return null;
        
        var editor = IoC.Get<HandpanEditorViewModel>();
        editor.Initialize(viewModel, true);
        editor.SaveButtonText = Renroza.Localization.Handpan.Collection_Admin_Update;
        editor.Scale = item.Scale;

        if (!(await ShowUploadFormAsync(editor, true))) return null;

        //fetch handpan
        var handpan = GetHandpan(editor.GetHandpan(), editor.Scale);
        
        //update
        handpan.Id = item.Id;

        // The Id is copied from the catalog item because GetHandpan builds a new CatalogHandpan
        // without one.
        var updateRes = await _apiClient.PostAsync("api/handpans/update",
            JsonContext.Default.CatalogHandpan, handpan);

        if (!updateRes.IsSuccess)
        {
            NotificationHelpers.Notify(updateRes);
            return null;
        }
        
        //update cache
        _cache.UpdateCache(updateRes.Content);
        
        return new CatalogHandpanItem(updateRes.Content);
    }

    public async Task<bool> DeleteAsync(Guid handpanId)
    {
        if (!_authorizationService.IsAdmin()) return false;
        
        var url = ApiRoutes.HandpanCatalogDeleteUrl(handpanId);
        var res = await _apiClient.DeleteAsync(url);
        
        // The cache entry is removed only on success; on failure it stays and the user is
        // notified.
        if (res.IsSuccess)
            _cache.DeleteFromCache(handpanId);
        else 
            NotificationHelpers.Notify(res);
        
        return res.IsSuccess;
    }

    private async Task<bool> ShowUploadFormAsync(IDialogContent content, bool hideButtons)
    {
        //create dialog
        var dialog = new DialogViewModel()
        {
            Content = content,
            HideCloseButton = hideButtons,
            HideButtons = hideButtons,
        };
        
        //prepare fields
        var scalesTask = GetScalesAsync();
        // The scales fetch runs alongside the open dialog. If it finishes first, the form's Scales
        // list is filled while the dialog is still shown. If the dialog closes first, no scales
        // are assigned, though the fetch still runs to completion and caches its result.
        var dialogTask = _dialogManager.ShowAsync(dialog);

        await Task.WhenAny(scalesTask, dialogTask);
        
        //update fields
        if (scalesTask.IsCompleted && content is ICatalogHandpanForm upload)
            upload.Scales = scalesTask.Result;
        
        return await dialogTask;
    }

    /// <summary>
    /// The scale comes from the argument, not the view model, and notes whose IsPercussiveSound()
    /// is true are left out.
    /// </summary>
    private CatalogHandpan GetHandpan(HandpanViewModel viewModel, string? scale)
    {
        var handpan = new CatalogHandpan()
        {
            Name = viewModel.Name,
            IsFirstNoteCentered = viewModel.IsFirstNoteCentered,
            MutantNotesLayoutId = viewModel.MutantNotesLayoutId,
            Scale = scale,
            Notes = viewModel.Notes.Where(n => !n.IsPercussiveSound()).Select(n => n.ToModel())
                .ToList()
        };

        // Drop the notation because we will use a default value for the gallery
        foreach (var note in handpan.Notes)
            note.CustomNotation = null;
        
        return handpan;
    }
}

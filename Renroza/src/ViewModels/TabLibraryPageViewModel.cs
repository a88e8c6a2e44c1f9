/*
 * Base for library page view models, holding a NoContent state, a Library reference and a list of
 * disposables that Dispose releases. RefreshAsync sets a refresh flag, puts NoContent into its
 * loading state and awaits the subclass's InternalRefreshAsync. While that flag is set,
 * WrapApiRequestAsync keeps Library.Loading false. After each request it clears Library.Loading
 * and passes the result to NoContent.
 */
using Renroza.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renroza.ViewModels;

public abstract class TabLibraryPageViewModel : BaseViewModel, IDisposable
{
    bool _isRefreshContext;
    NoContentViewModel _noContent = new();
    TabLibraryViewModel _library;

    public NoContentViewModel NoContent { get => _noContent; set { if (!Equals(_noContent, value)) { _noContent = value; OnPropertyChanged(); } } }
    public TabLibraryViewModel Library { get => _library; set { if (!Equals(_library, value)) { _library = value; OnPropertyChanged(); } } }
    /// <summary>
    /// Subclasses add to this list; Dispose calls Dispose on each entry in list order.
    /// </summary>
    protected List<IDisposable> _disposables = [];

    protected TabLibraryPageViewModel() { }

    public virtual void Dispose()
    {
        foreach (var disposable in _disposables)
            disposable.Dispose();
    }
    public virtual Task InitializeAsync()
    {
        return Task.CompletedTask;
    }

    public async Task RefreshAsync()
    {
        _isRefreshContext = true;
        NoContent.Loading(38);
        await InternalRefreshAsync();
        _isRefreshContext = false;
    }

    protected abstract Task InternalRefreshAsync();

    protected async Task<ApiResult<T>> WrapApiRequestAsync<T>(Func<Task<ApiResult<T>>> apiCall, bool skipLoading = false)
    {
        // Without skipLoading, this is true for a normal call and false inside RefreshAsync, where
        // NoContent already shows loading.
        Library.Loading = !skipLoading && !_isRefreshContext;
        var result = await apiCall.Invoke();
        Library.Loading = false;
        // The third argument is the negation of skipLoading, so a call with skipLoading true
        // passes false here.
        NoContent.Set(result.Result, Library.RefreshCommand, !skipLoading);
        return result;
    }
}

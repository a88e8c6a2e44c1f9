/*
 * Base for a My Tabs page: it holds the search text, search tag and reset command, and lets
 * subclasses override InitializeAsync, ReactivateAsync and InternalSearchAsync. After
 * InitializeSearchText registers the change handler, each SearchText edit restarts a 500 ms wait,
 * so only the last edit in a quick burst runs the search. Disposing releases whatever subclasses
 * add to _disposables.
 */
using System.Reactive.Disposables;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class MyTabsPageViewModel : BaseViewModel, IDisposable
{
    protected CompositeDisposable _disposables= new();
    public MyTabsViewModel Parent
    {
        get;
        set => SetField(ref field, value);
    }
    public string? SearchText
    {
        get;
        set => SetField(ref field, value);
    }
    public bool IsSearchContext
    {
        get;
        set => SetField(ref field, value);
    }
    public string? SearchTag
    {
        get;
        set => SetField(ref field, value);
    }
    public ICommand ResetSearchCommand
    {
        get;
        protected set => SetField(ref field, value);
    }
    public NoContentViewModel NoContent
    {
        get;
        set => SetField(ref field, value);
    } = new();

    private CancellationTokenSource? _searchCts;

    public MyTabsPageViewModel()
    {
        ResetSearchCommand = new DummyCommand();
    }
    
    public virtual void Dispose()
    {
        _disposables.Dispose();
    }
    
    public virtual Task InitializeAsync()
    {
        return Task.CompletedTask;
    }

    public void InitializeSearchText(string? searchText)
    {
        // Replaces the placeholder command set in the constructor.
        ResetSearchCommand = new AsyncCommand(ResetSearchAsync);
        SearchText = searchText;
        IsSearchContext = !string.IsNullOrEmpty(SearchText);
        if (IsSearchContext)
        {
            SearchTag = string.Format(Renroza.Localization.MyTabs.Search_Tag, SearchText);
        }
        // Registered after the initial assignment, so setting SearchText above does not queue a
        // search.
        AddValueChangedHandler(nameof(SearchText), SearchTextChanged);
    }
    
    private void SearchTextChanged()
    {
        // Cancelling the earlier source makes its pending QueueSearchAsync skip the search once
        // its wait ends.
        _searchCts?.Cancel();
        _searchCts = new();

        // Not awaited, so the wait runs in the background and this handler returns at once.
        QueueSearchAsync(_searchCts.Token);
    }

    private async Task QueueSearchAsync(CancellationToken token)
    {
        // The delay itself is not cancelled; the token is checked only after the full 500 ms.
        await Task.Delay(500);
        if (token.IsCancellationRequested == false)
        {
            await DoSearchAsync();
        }
    }

    private async Task DoSearchAsync()
    {
        IsSearchContext = !string.IsNullOrEmpty(SearchText);
        if (IsSearchContext)
        {
            SearchTag = string.Format(Renroza.Localization.MyTabs.Search_Tag, SearchText);
        }
        await InternalSearchAsync();
    }
    
    private async Task ResetSearchAsync()
    {
           // When a tag is set, SearchText is cleared with its change handler skipped, so the
           // search runs once, directly below, instead of a second time through the delayed path.
           if (!string.IsNullOrEmpty(SearchTag))
           {
               SkipNextValueChanged(nameof(SearchText));
               SearchText = string.Empty;
           }
           await DoSearchAsync();
    }
    
    protected virtual Task InternalSearchAsync()
    {
        return Task.CompletedTask;
    }

    public virtual Task ReactivateAsync()
    {
        return Task.CompletedTask;
    }
}

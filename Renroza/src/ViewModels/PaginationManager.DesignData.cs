/*
 * Design-time pagination data: a manager preset to eight pages, over a host whose page selection
 * does nothing.
 */
namespace Renroza.ViewModels;

public class DesignPaginationManager_8 : PaginationManager
{
    public DesignPaginationManager_8() : base(new DummyPaginationHost())
    {
        InitPages(8);
    }
}

public class DummyPaginationHost : IPaginationHost
{
    public Task SelectPageAsync(int pageIndex) => Task.CompletedTask;
}

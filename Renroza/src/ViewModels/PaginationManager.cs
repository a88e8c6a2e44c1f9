/*
 * Keeps the paging state for a list and turns it into a bindable strip of page entries and
 * separators. InitPages sets the page count and returns to the first page. The select, previous
 * and next commands move SelectedPageIndex, then UpdateAsync rebuilds the strip through UpdateView
 * and only afterwards asks the IPaginationHost for that zero-based page. UpdateView is where the
 * index is clamped, the previous/next flags are refreshed and the selected entry is marked, so
 * every change of index has to pass through it.
 */
using Renroza.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class PaginationManager : BaseViewModel
    {
        /// <summary>
        /// Receives each page change after the strip has been rebuilt; the shown code loads no data
        /// itself.
        /// </summary>
        private readonly IPaginationHost _host;
        private ObservableCollection<PaginationItem> _pages = new();
        private int _totalPage;
        private int _selectedPageIndex;
        private bool _showNextButton;
        private bool _showPreviousButton;
        private ICommand? _selectPageCommand;
        private ICommand? _previousPageCommand;
        private ICommand? _nextPageCommand;

        /// <summary>
        /// 页
        /// </summary>
        public ObservableCollection<PaginationItem> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get => _totalPage;
            set => SetProperty(ref _totalPage, value);
        }

        /// <summary>
        /// 当前页码（从 0 开始）
        /// </summary>
        public int SelectedPageIndex
        {
            get => _selectedPageIndex;
            set => SetProperty(ref _selectedPageIndex, value);
        }

        /// <summary>
        /// 显示下一页按钮
        /// </summary>
        public bool ShowNextButton
        {
            get => _showNextButton;
            set => SetProperty(ref _showNextButton, value);
        }

        /// <summary>
        /// 显示上一页按钮
        /// </summary>
        public bool ShowPreviousButton
        {
            get => _showPreviousButton;
            set => SetProperty(ref _showPreviousButton, value);
        }

        public ICommand? SelectPageCommand
        {
            get => _selectPageCommand;
            set => SetProperty(ref _selectPageCommand, value);
        }

        public ICommand? PreviousPageCommand
        {
            get => _previousPageCommand;
            set => SetProperty(ref _previousPageCommand, value);
        }

        public ICommand? NextPageCommand
        {
            get => _nextPageCommand;
            set => SetProperty(ref _nextPageCommand, value);
        }

        public PaginationManager(IPaginationHost host)
        {
            _host = host;
            this.SelectPageCommand = new AsyncCommand(SelectPageAsync, false);
            this.PreviousPageCommand = new AsyncCommand(PreviousPageAsync, false);
            this.NextPageCommand = new AsyncCommand(NextPageAsync, false);
        }

        /// <summary>
        /// 初始化页码
        /// </summary>
        public void InitPages(int pageSize, int totalCount)
        {
            var pageCount = 1;
            if (pageSize > 0 && totalCount > 0)
            {
                // Rounds up, so 45 items at 20 per page gives ceil(2.25) = 3 pages; a non-positive
                // size or count keeps the single page set above.
                pageCount = Math.Max(1, (int)Math.Ceiling(totalCount / (float)pageSize));
            }
            this.InitPages(pageCount);
        }

        /// <summary>
        /// 初始化页码
        /// </summary>
        public void InitPages(int pageCount)
        {
            // At least one page even for a zero or negative count, which keeps TotalPage - 1 a
            // valid upper bound for the clamp in UpdateView.
            this.TotalPage = Math.Max(1, pageCount);
            this.SelectedPageIndex = 0;
            this.UpdateView();
        }

        /// <summary>
        /// 更新视图
        /// </summary>
        private void UpdateView()
        {
            // 确保当前页码不超出范围
            this.SelectedPageIndex = Math.Clamp(SelectedPageIndex, 0, TotalPage - 1);

            // The collection is emptied and rebuilt from scratch on every update rather than
            // edited in place.
            Pages.Clear();

            this.ShowNextButton = this.SelectedPageIndex < TotalPage - 1;
            this.ShowPreviousButton = this.SelectedPageIndex > 0;

            var totalPage = this.TotalPage;
            var currentIndex = this.SelectedPageIndex;
            // 如果总页码大于 10，则显示特定的页码范围
            if (totalPage > 10)
            {
                // The window starts up to five pages before the current one and spans eleven
                // indices. For 15 pages at index 7 it is 2..12, shown as 0, separator, 2..12,
                // separator, 14. Near the end it is cut at the last page, so at index 14 it is
                // only 9..14.
                int pageXX = Math.Max(currentIndex - 5, 0);
                int pageAA = Math.Min(pageXX + 10, totalPage - 1);

                // 添加第一页
                if (pageXX > 0)
                {
                    Pages.Add(new PaginationPage(0)); // 添加第一页
                }

                // 显示分隔号
                if (pageXX > 1)
                {
                    // Added only when at least one page lies hidden between page 0 and the window
                    // start.
                    Pages.Add(new PaginationSeparator());
                }

                // 显示页码
                for (int i = pageXX; i <= pageAA; i++)
                {
                    Pages.Add(new PaginationPage(i));
                }

                // 显示分隔号
                if (pageAA < totalPage - 2)
                {
                    Pages.Add(new PaginationSeparator());
                }

                // 添加最后一页
                if (pageAA < totalPage - 1)
                {
                    Pages.Add(new PaginationPage(totalPage - 1)); // 添加最后一页
                }

            }
            else
            {
                // 如果总页码小于等于 10，显示所有页码
                for (int i = 0; i <= totalPage - 1; i++)
                {
                    Pages.Add(new PaginationPage(i)); // 添加页码
                }
            }
            
            // 更新页码状态
            var current = this.SelectedPageIndex + 1;
            foreach (var page in Pages)
            {
                // Entries were built from zero-based indices, but the match is against the
                // one-based value SelectedPageIndex + 1.
                page.IsSelected = current == page.PageNumber;
            }
        }

        private async Task SelectPageAsync(object? parameter)
        {
            if (parameter is int pageNum)
            {
                // The command parameter is a one-based page number; any non-int parameter does
                // nothing.
                this.SelectedPageIndex = pageNum - 1;
                await UpdateAsync();
            }
        }

        private async Task PreviousPageAsync(object? parameter)
        {
            // There is no bounds check here. On the first page the index becomes -1, the clamp in
            // UpdateView brings it back to 0, and the host is still asked for that page.
            this.SelectedPageIndex--;
            await UpdateAsync();
        }

        private async Task NextPageAsync(object? parameter)
        {
            this.SelectedPageIndex++;
            await UpdateAsync();
        }

        private async Task UpdateAsync()
        {
            this.UpdateView();

            // Called after UpdateView so the host gets the already clamped zero-based index.
            await _host.SelectPageAsync(SelectedPageIndex);
        }
    }

    public class DesignPaginationManager : PaginationManager
    {
        public DesignPaginationManager() : base(new DummyPaginationHost())
        {
            // Fifteen pages exceed ten, so the designer shows the windowed layout: pages 0..10, a
            // separator, then page 14.
            this.InitPages(15);
        }
    }
}

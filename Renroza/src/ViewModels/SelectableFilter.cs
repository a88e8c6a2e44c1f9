/*
 * Wraps a Filter with a selection flag and a Count that starts at the filter's TablatureCount.
 * Count can be changed on its own and later restored with ResetCount. Sameness checks are
 * delegated to the wrapped Filter.
 */
using Renroza.Core;

namespace Renroza.ViewModels
{
    public class SelectableFilter : BaseViewModel
    {
        private Filter _filter;
        private bool _isSelected;
        private int _count;
        public Filter Filter { get => _filter; set { if (!Equals(_filter, value)) { _filter = value; OnPropertyChanged(); } } }
        public bool IsSelected { get => _isSelected; set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged(); } } }
        public int Count { get => _count; set { if (_count != value) { _count = value; OnPropertyChanged(); } } }

        public SelectableFilter(Filter filter)
        {
            Filter = filter;
            Count = filter.TablatureCount;
        }

        /// <summary>
        /// This reads TablatureCount again from the current Filter, so it restores the count of
        /// whatever filter is assigned at the time.
        /// </summary>
        public void ResetCount() => Count = Filter.TablatureCount;
        public bool IsSame(Filter other) => Filter.IsSame(other);
    }
    public class DesignSelectableFilter : SelectableFilter
    {
        public DesignSelectableFilter() : base(new Filter("C# Annaziska 9", 89, 30))
        { }
    }
}

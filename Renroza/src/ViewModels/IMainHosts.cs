/*
 * Host contracts through which items and views hand actions to the object hosting them: click and
 * selection handling with modifier keys, sync-conflict resolution, commands for courses, deleted
 * items, published tablatures, premium upgrades and tracks, tag editing, handpan note playback,
 * paging and a navigation stack.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public interface IClickableItemHost
    {
        /// <summary>
        /// Receives the clicked item together with whether shift and meta were held.
        /// </summary>
        void OnItemClicked(IClickableItem item, bool shiftPressed, bool metaPressed);
    }

    /// <summary>
    /// Three commands settle a sync conflict: keep the local copy, the remote copy or both.
    /// </summary>
    public interface IConflictHost
    {
        public ICommand KeepLocalCommand { get; set; }
        public ICommand KeepRemoteCommand { get; set; }
        public ICommand KeepBothCommand { get; set; }
    }

    public interface ICourseHost
    {
        public ICommand OpenCourseCommand { get; }
        public ICommand UpdateCourseCommand { get; }
        public ICommand DeleteCourseCommand { get; }
        public ICommand OpenCourseLinkCommand { get; }
    }

    public interface IDeletedItemHost
    {
        ICommand DeleteItemCommand { get; set; }
        ICommand RestoreItemCommand { get; set; }
    }

    public interface IHandpanHost
    {
        void PlayNote(HandpanNoteViewModel note);
    }

    /// <summary>
    /// Uses a Stack, so the most recently pushed navigation entry comes off first.
    /// </summary>
    public interface INavigation<T> where T : BaseViewModel
    {
        Stack<NavigationItem<T>> NavigationStack { get; }
    }

    public interface IPaginationHost
    {
        Task SelectPageAsync(int pageIndex);
    }

    public interface IPremiumPlanHost
    {
        ICommand UpgradeToPremiumPlanCommand { get; set; }
    }

    public interface IPublishedTablatureHost
    {
        public ICommand OpenTablatureCommand { get; set; }
        public ICommand DownloadTablatureCommand { get; set; }
        public ICommand UpdateTablatureCommand { get; set; }
        public ICommand UnpublishTablatureCommand { get; set; }
        public ICommand LikeTablatureCommand { get; set; }
        public ICommand AuthorClickedCommand { get; set; }
        public ICommand ArtistClickedCommand { get; set; }
        /// <summary>
        /// Opens a published tablature transposed for the chosen handpan preview item.
        /// </summary>
        public Task OpenAndTransposeAsync(PublishedTablatureViewModel tablature, TranspositionPreviewItem handpan);
    }

    public interface ISelectableItemHost
    {
        /// <summary>
        /// Takes the same modifier flags as click handling and is reported when an item's selection
        /// changes.
        /// </summary>
        void OnItemSelectedChanged(ISelectableItem item, bool shiftPressed, bool metaPressed);
    }

    public interface ITagsHost
    {
        /// <summary>
        /// Tags are an ObservableCollection, so bound views see additions and removals.
        /// </summary>
        public ObservableCollection<string> Tags { get; set; }
        public void AddTag(string tag);
        public void RemoveTag(string tag);
    }

    public interface ITrackHost
    {
        ICommand DeleteTrackCommand { get; set; }
    }
}

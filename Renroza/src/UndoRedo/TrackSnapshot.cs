/*
 * Snapshot types that each remember the object able to restore them. GenericSnapshot<T> takes its
 * own concrete type as T, so Restore hands itself back to that object with the right type.
 * TrackSnapshot records bars added or removed, PasteBarSnapshot the pieces a bar paste changed,
 * and ListSnapshot a list's previous length plus any removed items.
 */
using System.Collections.Generic;
using System.Linq;


namespace Renroza.UndoRedo
{

    public class GenericSnapshot<T> where T : GenericSnapshot<T>
    {
        public ISnapshot<T> Element;

        public GenericSnapshot(ISnapshot<T> element)
        {
            Element = element;
        }

        public void Restore()
        {
            Element.Restore(this as T);
        }
    }

    public class TrackSnapshot : GenericSnapshot<TrackSnapshot>
    {

        public List<Bar> RemovedBars;

        /// <summary>
        /// First throws on an empty list, so read this only when IsRemoveBarsOperation is true.
        /// </summary>
        public int RemovedBarsIndex => RemovedBars.First().BarIndex;

        public int AddedBarsIndex;

        public int AddedBarsCount;

        public TrackSnapshot(ISnapshot<TrackSnapshot> element) : base(element)
        {
            RemovedBars = new List<Bar>();
        }

        public TrackSnapshot(ISnapshot<TrackSnapshot> element, int addedBarsIndex, int addedBarsCount) : base(element)
        {
            AddedBarsIndex = addedBarsIndex;
            AddedBarsCount = addedBarsCount;
        }

        /// <summary>
        /// RemovedBars is null after the add-bars constructor, which this pattern treats as false.
        /// </summary>
        public bool IsRemoveBarsOperation() => RemovedBars is { Count: > 0 };



    }

    public  class PasteBarSnapshot : GenericSnapshot<PasteBarSnapshot>
    {
        public List<Bar> PastedOverBars;
        public Queue<ListSnapshot<Beat>> UpdateNumberOfBeatsSnapshot;
        public TrackSnapshot AddedBarsSnapshot;

        public PasteBarSnapshot(ISnapshot<PasteBarSnapshot> element) : base(element)
        {
        }

        /// <summary>
        /// A snapshot is worth keeping when it records overwritten bars, beat-count changes or
        /// added bars.
        /// </summary>
        public bool IsValid()
        {
            if (PastedOverBars is { Count: > 0 })
            {
                return true;
            }
            if (UpdateNumberOfBeatsSnapshot is { Count: > 0 })
            {
                return true;
            }
            return AddedBarsSnapshot != null;
        }
    }

    public class ListSnapshot<TItem> : GenericSnapshot<ListSnapshot<TItem>> where TItem : class
    {

        /// <summary>
        /// The list length before the change.
        /// </summary>
        public int Count;

        public List<TItem> RemovedItems;

        public ListSnapshot(ISnapshot<ListSnapshot<TItem>> element, int count) : base(element)
        {
            Count = count;
        }
    }

}

/*
 * Base for tree nodes whose children live in a list that commands grow or shrink. Each change is
 * recorded as a ListSnapshot that can later shrink the list back or re-append the removed
 * children. Subclasses supply only the factory for new children.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace Renroza.UndoRedo
{
    public abstract class ListSnapshotObject<T> : ISnapshot<ListSnapshot<T>> where T : class
    {
        [JsonInclude]
        public List<T> Children;

        /// <summary>
        /// A null list reads as zero, so Count works before Children exists.
        /// </summary>
        public int Count => Children?.Count ?? 0;

        public T this[int index]
        {
            get => Children[index];
            set => Children[index] = value;
        }

        /// <summary>
        /// Returns null when the size is unchanged, so callers can skip queuing. Example: shrinking
        /// 3 to 1 removes at index 1 twice, storing old items 1 and 2 in RemovedItems; growing 2 to
        /// 4 appends two NewChild results and stores only the old count 2.
        /// </summary>
        public ListSnapshot<T> Update(int newCount)
        {
            if (newCount == Count)
            {
                return null;
            }
            if (Children == null)
            {
                Children = new List<T>();
            }
            int lastCount = Count;
            ListSnapshot<T> result = new ListSnapshot<T>(this, lastCount);
            if (newCount < lastCount)
            {
                result.RemovedItems = new List<T>();
                for (int i = newCount; i < lastCount; i++)
                {
                    result.RemovedItems.Add(Children[newCount]);
                    Children.RemoveAt(newCount);
                }
                return result;
            }
            for (int j = lastCount; j < newCount; j++)
            {
                Children.Add(NewChild());
            }
            return result;
        }

        protected abstract T NewChild();

        /// <summary>
        /// Undo of a grow trims the list back to the stored count; undo of a shrink appends
        /// RemovedItems in their original order, since they were taken from the tail.
        /// </summary>
        public void Restore(ListSnapshot<T> snapshot)
        {
            if (snapshot.Count < Count)
            {
                Children.RemoveRange(snapshot.Count, Count - snapshot.Count);
                return;
            }
            if (snapshot.RemovedItems != null)
            {
                foreach (T removedItem in snapshot.RemovedItems)
                {
                    Children.Add(removedItem);
                }
            }
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Renroza;

public static class Helpers
{
    public static bool InRange<T>(this List<T> list, int index) 
        => index >= 0 && index < list.Count;
    
    public static bool InRange<T>(this ObservableCollection<T> list, int index)
        => index >= 0 && index < list.Count;

    /// <summary>
    /// Compares two double values to determine if they are equal within a specified tolerance
    /// </summary>
    public static bool Equals(this double inFirstValue, double valueToCompare, double tolerance)
        => Math.Abs(inFirstValue - valueToCompare) < tolerance;

    public static bool Equals(this float inFirstValue, float valueToCompare, float tolerance)
        => Math.Abs(inFirstValue - valueToCompare) < tolerance;

    public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
    {
        // OrderBy is stable, so items with equal keys keep their current relative order.
        var sorted = collection.OrderBy(keySelector).ToList();

        // Moves items one at a time instead of clearing and refilling, so bound views see Move
        // notifications and keep selection. Each IndexOf is linear, making the whole pass
        // quadratic in the item count.
        for (var i = 0; i < sorted.Count; i++)
        {
            var item = sorted[i];
            // IndexOf finds the first equal item, so duplicates that compare equal are treated as
            // one position; already-placed items before i are never disturbed because they match
            // earlier slots.
            var oldIndex = collection.IndexOf(item);
            if (oldIndex != i)
            {   
                collection.Move(oldIndex, i);
            }
        }
    }

    public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
    {
        var sorted = collection.ToList();
        // List.Sort is unstable, so items that compare equal may swap places.
        sorted.Sort(comparison);

        for (var i = 0; i < sorted.Count; i++)
        {
            var item = sorted[i];
            var oldIndex = collection.IndexOf(item);
            if (oldIndex != i)
                collection.Move(oldIndex, i);
        }
    }

    public static void Sort<T>(this ObservableCollection<T> collection, Func<IEnumerable<T>, IOrderedEnumerable<T>> sortFunc)
    {
        var sorted = sortFunc(collection).ToList();
        for (var i = 0; i < sorted.Count; i++)
        {
            var item = sorted[i];
            var oldIndex = collection.IndexOf(item);
            if (oldIndex != i)
                collection.Move(oldIndex, i);
        }
    }

    
    /// <summary>
    /// Performs binary search to find an item matching the specified predicates
    /// </summary>
    /// <typeparam name="T">Type of items in the list</typeparam>
    /// <param name="list">The sorted list to search through</param>
    /// <param name="leftPredicate">Predicate to determine whether to search left portion</param>
    /// <param name="rightPredicate">Predicate to determine whether to search right portion</param>
    /// <returns>The found item or default if not found</returns>
    public static T? BinarySearch<T>(this IList<T> list, Predicate<T> leftPredicate, Predicate<T> rightPredicate)
    {
        var left = 0;
        var right = list.Count - 1;

        // The list must be ordered consistently with both predicates; on an empty list right is -1
        // and the loop never runs.
        while (left <= right)
        {
            // With list counts bounded by int, left + right cannot overflow here.
            var middle = (left + right) / 2;
            var currentItem = list[middle];

            // leftPredicate is checked first, so an item matching both predicates is treated as
            // lying to the right of the target.
            if (leftPredicate(currentItem))
            {
                right = middle - 1;
            }
            else if (rightPredicate(currentItem))
            {
                left = middle + 1;
            }
            else
            {
                return currentItem;
            }
        }

        // For a value type the not-found result is indistinguishable from a found default value,
        // e.g. 0 for int.
        return default;
    }


    public static int BinarySearchIndex<T>(this IList<T> list, Predicate<T> leftPredicate, Predicate<T> rightPredicate)
    {
        var left = 0;
        var right = list.Count - 1;

        while (left <= right)
        {
            var middle = (left + right) / 2;
            var currentItem = list[middle];

            if (leftPredicate(currentItem))
            {
                right = middle - 1;
            }
            else if (rightPredicate(currentItem))
            {
                left = middle + 1;
            }
            else
            {
                return middle;
            }
        }

        return -1;
    }

    public static int BinarySearchIndex<T>(this IList<T> list, Func<T, int> comparer)
    {
        var left = 0;
        var right = list.Count - 1;

        while (left <= right)
        {
            var middle = (left + right) / 2;
            var currentItem = list[middle];
            // The comparer compares the target against the item: negative means the target lies
            // before the item, e.g. target 3 against item 7 gives a negative value and the search
            // goes left.
            var result = comparer(currentItem);

            if (result < 0)
            {
                right = middle - 1; // current item is bigger, search left
            }
            else if (result > 0)
            {
                left = middle + 1;  // current item is smaller, search right
            }
            else
            {
                return middle;
            }
        }

        // Returns -1 on a miss, not the insertion point that List.BinarySearch encodes.
        return -1;
    }

    /// <summary>
    /// Replaces the characters a file name may not hold (see Paths.InvalidCharactersMap) with '_'.
    /// </summary>
    public static string SanitizeFileName(this string fileName)
    {
        var invalid = Paths.InvalidCharactersMap;
        var chars = fileName.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (invalid.Contains(chars[i]))
                chars[i] = '_';
        }
        return new string(chars).Trim();
    }
}

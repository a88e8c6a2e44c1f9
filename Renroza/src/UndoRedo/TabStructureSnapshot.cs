/*
 * Records the structural changes made to a tab so they can be merged, restored and redrawn: bars
 * added, bars removed (kept as models) and per-bar beat counts changed, plus any tempo variations
 * added or removed. Each dictionary maps a bar index to what that bar held or gained, and Add
 * merges one snapshot into another, as PasteSubdivisionCommand does with each bar it adds.
 * TempoVariationSnapshot keeps the tempo side, and both types report the earliest bar index from
 * which the tab must be updated.
 */
using System.Collections.Generic;
using Renroza.Core;
using Renroza.ViewModels;


namespace Renroza.UndoRedo
{

    public class TabStructureSnapshot
    {
        public TabStructureChangeType ChangeType;

        public TempoVariationSnapshot TempoVariationSnapshot;

        public Dictionary<int, int> UpdatedNumberOfBeatsBars;

        public Dictionary<int, BarModel> RemovedBars;

        public Dictionary<int, int> AddedBars;
        

        /// <summary>
        /// Only the dictionaries for the given change type are created; the rest stay null until
        /// Add creates them.
        /// </summary>
        public TabStructureSnapshot(TabStructureChangeType change)
        {
            ChangeType = change;
            switch (ChangeType)
            {
                case TabStructureChangeType.UpdateNumberOfBeats:
                    UpdatedNumberOfBeatsBars = new Dictionary<int, int>();
                    break;
                case TabStructureChangeType.DeleteBar:
                    RemovedBars = new Dictionary<int, BarModel>();
                    break;
                case TabStructureChangeType.AddBar:
                    AddedBars = new Dictionary<int, int>();
                    break;
                // PasteBar gets both dictionaries, and First/LastModifiedBarIndex read both for
                // this type, since a paste can add bars and change beat counts at once.
                case TabStructureChangeType.PasteBar:
                    AddedBars = new Dictionary<int, int>();
                    UpdatedNumberOfBeatsBars = new Dictionary<int, int>();
                    break;
            }
        }

        /// <summary>
        /// Needs UpdatedNumberOfBeatsBars to exist, that is, the type UpdateNumberOfBeats or
        /// PasteBar, or an earlier Add that created it; otherwise the indexer set fails on null.
        /// </summary>
        public void AddNumberOfBeatsUpdate(TempoBar bar)
        {
            // Keyed by bar index, so recording the same bar again overwrites its earlier beat
            // count.
            UpdatedNumberOfBeatsBars[bar.Index] = bar.Count;
        }

        /// <summary>
        /// Stores the bar as a model under its index, so a later removal at the same index replaces
        /// the earlier entry; needs the DeleteBar dictionary or one created by Add.
        /// </summary>
        public void AddRemovedBar(TempoBar bar)
        {
           RemovedBars[bar.Index] = bar.ToModel();
        }

        /// <summary>
        /// Maps the insert position to its beat count, e.g. AddInsertBar(4, 3) records a three-beat
        /// bar at index 4; needs the AddBar or PasteBar dictionary.
        /// </summary>
        public void AddInsertBar(int insertAt, int numberOfBeats)
        {
            AddedBars[insertAt] = numberOfBeats;
        }

        /// <summary>
        /// A null snapshot is ignored, and each item goes through the single-item methods, so
        /// duplicates are skipped and no local tempo snapshot is created when both incoming lists
        /// are empty.
        /// </summary>
        public void AddTempoVariationSnapshot(TempoVariationSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }
            if (snapshot.RemovedVariations != null)
            {
                foreach (var t in snapshot.RemovedVariations)
                {
                    AddRemovedTempoVariation(t);
                }
            }
            if (snapshot.AddedVariations != null)
            {
                foreach (var t in snapshot.AddedVariations)
                {
                    AddAddedTempoVariation(t);
                }
            }
        }

        /// <summary>
        /// Created lazily, so ShouldRedrawTempo is true only once some variation has been recorded.
        /// </summary>
        public void AddRemovedTempoVariation(TempoVariation removedVariation)
        {
            TempoVariationSnapshot ??= new TempoVariationSnapshot();
            TempoVariationSnapshot.AddRemovedVariation(removedVariation);
        }

        public void AddAddedTempoVariation(TempoVariation addedVariation)
        {
            TempoVariationSnapshot ??= new TempoVariationSnapshot();
            TempoVariationSnapshot.AddAddedVariation(addedVariation);
        }

        /// <summary>
        /// Merges another snapshot's changes; on duplicate bar keys the other snapshot's value
        /// wins.
        /// </summary>
        public void Add(TabStructureSnapshot other)
        {
            if (other == null)
            {
                return;
            }
            // The Count check keeps an empty dictionary in the other snapshot from creating one
            // here, so this side stays null as before.
            if (other.AddedBars != null && other.AddedBars.Count > 0)
            {
                AddedBars ??= new Dictionary<int, int>();
                foreach (var addedBar in other.AddedBars)
                {
                    AddedBars[addedBar.Key] = addedBar.Value;
                }
            }
            if (other.RemovedBars != null && other.RemovedBars.Count > 0)
            {
                RemovedBars ??= new Dictionary<int, BarModel>();
                foreach (var removedBar in other.RemovedBars)
                {
                    RemovedBars[removedBar.Key] = removedBar.Value;
                }
            }
            if (other.UpdatedNumberOfBeatsBars != null && other.UpdatedNumberOfBeatsBars.Count > 0)
            {
                UpdatedNumberOfBeatsBars ??= new Dictionary<int, int>();
                foreach (var updatedNumberOfBeatsBar in other.UpdatedNumberOfBeatsBars)
                {
                    UpdatedNumberOfBeatsBars[updatedNumberOfBeatsBar.Key] = updatedNumberOfBeatsBar.Value;
                }
            }
            AddTempoVariationSnapshot(other.TempoVariationSnapshot);
        }

        /// <summary>
        /// Also turns true after Add merges in a snapshot that holds at least one tempo variation.
        /// </summary>
        public bool ShouldRedrawTempo()
        {
            return TempoVariationSnapshot != null;
        }

        /// <summary>
        /// Earliest bar needing an update, from either structural or tempo changes.
        /// </summary>
        public int UpdateFromBarIndex()
        {
            // Without tempo changes only the structural start counts; e.g. first modified bar 4
            // with a tempo variation at bar 2 gives 2. FirstModifiedBarIndex is evaluated in both
            // branches.
            if (TempoVariationSnapshot == null)
            {
                return FirstModifiedBarIndex();
            }
            return System.Math.Min(FirstModifiedBarIndex(), TempoVariationSnapshot.UpdateFromBarIndex());
        }

        /// <summary>
        /// Takes the key of the last entry the dictionary enumerates; for PasteBar with last added
        /// key 7 and last updated key 5 the result is 7, and for a type with no case it is
        /// int.MaxValue.
        /// </summary>
        public int LastModifiedBarIndex()
        {
            // Assumes the dictionary for the change type is not empty, since Last throws
            // otherwise; for PasteBar, one of the two must hold an entry.
            return ChangeType switch
            {
                TabStructureChangeType.UpdateNumberOfBeats => System.Linq.Enumerable.Last(UpdatedNumberOfBeatsBars).Key,
                TabStructureChangeType.DeleteBar => System.Linq.Enumerable.Last(RemovedBars).Key,
                TabStructureChangeType.AddBar => System.Linq.Enumerable.Last(AddedBars).Key,
                TabStructureChangeType.PasteBar => AddedBars.Count > 0
                    ? UpdatedNumberOfBeatsBars.Count > 0
                        ? System.Math.Max(
                            System.Linq.Enumerable.Last(AddedBars).Key, 
                            System.Linq.Enumerable.Last(UpdatedNumberOfBeatsBars).Key)
                        : System.Linq.Enumerable.Last(AddedBars).Key
                    : System.Linq.Enumerable.Last(UpdatedNumberOfBeatsBars).Key,
                _ => int.MaxValue
            };
        }

        /// <summary>
        /// Takes the key of the first entry enumerated; for PasteBar with first added key 3 and
        /// first updated key 6 the result is 3. FirstOrDefault behaves like First here because both
        /// branches using it check AddedBars.Count first.
        /// </summary>
        public int FirstModifiedBarIndex()
        {        
            // As above, but other change types start from bar 0.
            return ChangeType switch
            {
                TabStructureChangeType.UpdateNumberOfBeats => System.Linq.Enumerable.First(UpdatedNumberOfBeatsBars).Key,
                TabStructureChangeType.DeleteBar => System.Linq.Enumerable.First(RemovedBars).Key,
                TabStructureChangeType.AddBar => System.Linq.Enumerable.First(AddedBars).Key,
                TabStructureChangeType.PasteBar => AddedBars.Count > 0
                    ? UpdatedNumberOfBeatsBars.Count > 0
                        ? System.Math.Min(
                            System.Linq.Enumerable.FirstOrDefault(AddedBars).Key, 
                            System.Linq.Enumerable.First(UpdatedNumberOfBeatsBars).Key)
                        : System.Linq.Enumerable.FirstOrDefault(AddedBars).Key
                    : System.Linq.Enumerable.First(UpdatedNumberOfBeatsBars).Key,
                _ => 0
            };
        }
    }


    /// <summary>
    /// Both lists start empty and are filled only through the Add methods, so UpdateFromBarIndex
    /// sees every recorded variation.
    /// </summary>
    public class TempoVariationSnapshot
    {
        public List<TempoVariation> RemovedVariations = new List<TempoVariation>();

        public List<TempoVariation> AddedVariations = new List<TempoVariation>();

        /// <summary>
        /// Duplicates are skipped, so each variation is stored once.
        /// </summary>
        public void AddRemovedVariation(TempoVariation variation)
        {
            // Contains compares with TempoVariation's Equals, so what counts as a duplicate
            // depends on that type.
            if (!RemovedVariations.Contains(variation))
            {
                RemovedVariations.Add(variation);
            }
        }

        /// <summary>
        /// Same rule for the added list; the two lists are checked separately, so one variation may
        /// sit in both.
        /// </summary>
        public void AddAddedVariation(TempoVariation variation)
        {
            if (!AddedVariations.Contains(variation))
            {
                AddedVariations.Add(variation);
            }
        }

        /// <summary>
        /// Gives int.MaxValue when both lists are empty, so Math.Min against it keeps the other
        /// value.
        /// </summary>
        public int UpdateFromBarIndex()
        {
            // Takes the lowest bar index across both lists; e.g. a removal at bar 6 and an
            // addition at bar 3 give 3.
            int startIndex = int.MaxValue;
            foreach (var removedVariation in RemovedVariations)
            {
                startIndex = System.Math.Min(startIndex, removedVariation.BarIndex);
            }
            foreach (var addedVariation in AddedVariations)
            {
                startIndex = System.Math.Min(startIndex, addedVariation.BarIndex);
            }
            return startIndex;
        }
    }
}

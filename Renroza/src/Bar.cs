/*
 * Models a bar of tablature as a three-level tree. A Bar holds Beats, each Beat holds
 * BeatSubdivisions, and each of those holds SplitSubdivisions; every child keeps a link to its
 * parent and its own position index. Constructors build the tree from a list of subdivisions per
 * beat, falling back to the track's tablature defaults, and the NewChild overrides supply defaults
 * when the base list class adds children. Bar walks its leaf SplitSubdivisions in beat, then
 * subdivision, then split order. Selection stores a cursor and a range as indexes into the track's
 * flat subdivision list and resolves them back to SplitSubdivisions on demand.
 */
using Renroza.UndoRedo;
using Renroza.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Renroza
{
    public class Bar : ListSnapshotObject<Beat>
    {
        /// <summary>
        /// The parameterless constructor leaves Track unset, yet the other constructors,
        /// GetDefaultBarStructure and NewChild read the tablature defaults through it. BarIndex is
        /// this bar's position, and each Beat reports it through its own BarIndex property.
        /// </summary>
        public TrackViewModel Track;
        public int BarIndex;
        /// <summary>
        /// Both index properties fall back to 0 when Children is null or an edge beat or
        /// subdivision is empty, so an empty bar reports 0 just like a bar whose edge subdivision
        /// has index 0.
        /// </summary>
        public int FirstSubdivisionIndex => this.GetFirstSubdivision()?.Index ?? 0;
        public int LastSubdivisionIndex => this.GetLastSubdivision()?.Index ?? 0;
        
        [JsonConstructor]
        public Bar() 
        { 
        }

        public Bar(TrackViewModel track)
        {
            Track = track;
            // Reads Tablature through Track, so track must not be null. For example,
            // DefaultBeatsPerBar 4 and DefaultSubdivisionsPerBeat 2 build the structure [2, 2, 2,
            // 2].
            var barStructure = GetDefaultBarStructure(Track.Tablature.DefaultBeatsPerBar);
            Initialize(barStructure);
        }

        public Bar(TrackViewModel track, int numberOfBeats)
        {
            Track = track;
            var barStructure = GetDefaultBarStructure(numberOfBeats);
            Initialize(barStructure);
        }

        /// <summary>
        /// Each entry of barStructure is the subdivision count of one beat, so [4, 3] gives a first
        /// beat of four subdivisions and a second beat of three.
        /// </summary>
        public Bar(TrackViewModel track, List<int> barStructure)
        {
            Track = track;
            Initialize(barStructure);
        }

        /// <summary>
        /// Repeats the track's default subdivisions per beat once per beat; numberOfBeats 0 yields
        /// an empty list and so a bar with no beats.
        /// </summary>
        List<int> GetDefaultBarStructure(int numberOfBeats)
        {
            return Enumerable.Repeat(Track.Tablature.DefaultSubdivisionsPerBeat, numberOfBeats).ToList();
        }

        void Initialize(List<int> barStructure)
        {
            // Replaces any existing children rather than appending to them.
            Children = new();
            foreach (var bps in barStructure)
            {
                // Count is read before each Add, so each beat's index follows the number of beats
                // already added: 0, 1, 2 and so on, as long as Count tracks Children.
                Children.Add(new Beat(this, Count, bps));
            }
        }

        /// <summary>
        /// Called when the base list needs a new beat; the beat takes the current Count as its
        /// index and the tablature's default subdivision count.
        /// </summary>
        protected override Beat NewChild()
        {
            return new Beat(this, Count, Track.Tablature.DefaultSubdivisionsPerBeat);
        }

        /// <summary>
        /// Descends through the first beat and its first subdivision, returning null if Children is
        /// null or any level along the way is empty.
        /// </summary>
        public SplitSubdivision? GetFirstSubdivision()
        {
            if (Children == null) return null;

            var beat = Children.FirstOrDefault();

            if (beat == null) return null;

            var bs = beat.Children.FirstOrDefault();

            if (bs == null) return null;

            return bs.Children.FirstOrDefault();
        }

        /// <summary>
        /// Mirrors GetFirstSubdivision along the last elements, so a last beat whose last
        /// subdivision is empty yields null even when earlier subdivisions have splits.
        /// </summary>
        public SplitSubdivision? GetLastSubdivision()
        {
            if (Children == null) return null;

            var beat = Children.LastOrDefault();

            if (beat == null) return null;

            var bs = beat.Children.LastOrDefault();

            if (bs == null) return null;

            return bs.Children.LastOrDefault();
        }

        /// <summary>
        /// Searches leaves in the order SplitSubdivisions yields them and stops at the first match.
        /// </summary>
        public SplitSubdivision? FirstOrDefault(Func<SplitSubdivision, bool> predicate)
        {
            return SplitSubdivisions().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Enumerates every leaf of the bar before returning the last match.
        /// </summary>
        public SplitSubdivision? LastOrDefault(Func<SplitSubdivision, bool> predicate)
        {
            return SplitSubdivisions().LastOrDefault(predicate);
        }

        /// <summary>
        /// Counts leaves across all three levels, giving the number SplitSubdivisions would yield
        /// without building a sequence.
        /// </summary>
        public int SubdivisionsCount()
        {
            int count = 0;
            foreach (var beat in this.Children)
            {
                foreach(var bs in beat.Children)
                {
                    foreach(var ss in bs.Children)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until it is enumerated, and the tree is read as enumeration
        /// proceeds. The beat, subdivision, split order is what FirstOrDefault and LastOrDefault
        /// rely on.
        /// </summary>
        public IEnumerable<SplitSubdivision> SplitSubdivisions()
        {
            foreach (var beat in this.Children)
            {
                foreach (var bs in beat.Children)
                {
                    foreach (var ss in bs.Children)
                    {
                        yield return ss;
                    }
                }
            }
        }

        /// <summary>
        /// Runs action on each leaf in the same order as SplitSubdivisions; with no breakCondition
        /// it visits all of them.
        /// </summary>
        public void ForEachSplitSubdivision(Action<SplitSubdivision> action, Predicate<SplitSubdivision>? breakCondition = null)
        {
            foreach (var beat in this.Children)
            {
                foreach (var bs in beat.Children)
                {
                    foreach (var ss in bs.Children)
                    {
                        action(ss);

                        // The condition is checked after the action, so the leaf that meets it is
                        // still processed, and return leaves all three loops at once.
                        if (breakCondition != null && breakCondition(ss))
                        {
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One beat of a bar; its children are BeatSubdivisions, and BeatIndex is its position in the
    /// bar.
    /// </summary>
    public class Beat : ListSnapshotObject<BeatSubdivision>
    {
        /// <summary>
        /// BeatIndex is explicitly marked for JSON, while the Bar back link carries no such
        /// attribute.
        /// </summary>
        [JsonInclude]
        public int BeatIndex;

        public Bar Bar;

        /// <summary>
        /// Delegates to the parent, so it needs Bar assigned; the parameterless constructor leaves
        /// Bar null.
        /// </summary>
        public int BarIndex => Bar.BarIndex;
        
        [JsonConstructor]
        public Beat() { }

        public Beat(Bar bar, int beatIndex, int numberOfSubdivisions)
        {
            Bar = bar;
            BeatIndex = beatIndex;

            Children = new();
            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                // this.Count is read before each Add, so the indexes follow the number of
                // subdivisions already present.
                Children.Add(new BeatSubdivision(this, this.Count));
            }
        }

        protected override BeatSubdivision NewChild()
        {
            return new BeatSubdivision(this, Count);
        }

        /// <summary>
        /// Steps the subdivision count down the ladder 8, 6, 4, 3, 2, 1; for example, a beat of 6
        /// is updated to 4.
        /// </summary>
        public ListSnapshot<BeatSubdivision>? DecreaseBeatSubdivisions()
        {
            int newCount = Count;

            switch (Count)
            {
                // Already at the minimum: returns null without calling Update.
                case 1:  return null;
                case 2:  newCount = 1; break;
                case 3:  newCount = 2; break;
                case 4:  newCount = 3; break;
                case 6:  newCount = 4; break;
                case 8:  newCount = 6; break;

                // Counts off the ladder, such as 5 or 7, keep newCount equal to Count, so Update
                // is still called with the unchanged count.
                default: break;
            };

            return this.Update(newCount);
        }

        /// <summary>
        /// Steps up the same ladder, 1 to 2 to 3 to 4 to 6 to 8, so 4 becomes 6 and 5 is skipped.
        /// </summary>
        public ListSnapshot<BeatSubdivision>? IncreaseBeatSubdivisions()
        {
            int newCount = Count;

            switch (Count)
            {
                case 1:  newCount = 2;  break;
                case 2:  newCount = 3;  break;
                case 3:  newCount = 4;  break;
                case 4:  newCount = 6;  break;
                case 6:  newCount = 8;  break;

                // 8 is the ceiling: returns null without calling Update.
                case 8: return null;

                default: break;
            };

            return this.Update(newCount);
        }
    }

    /// <summary>
    /// A single subdivision of a beat that can hold several SplitSubdivisions; IsSplit becomes true
    /// once it holds more than one.
    /// </summary>
    public class BeatSubdivision : ListSnapshotObject<SplitSubdivision>
    {
        public Beat Beat;
        [JsonInclude]
        public int BeatSubdivisionIndex;

        public bool IsSplit => Count > 1;
        
        [JsonConstructor]
        public BeatSubdivision() { }

        public BeatSubdivision(Beat beat, int indexInBeat)
        {
            Beat = beat;
            BeatSubdivisionIndex = indexInBeat;
            // Starts the subdivision with one child through the base class's Update, so a new
            // subdivision is unsplit.
            this.Update(1);
        }

        protected override SplitSubdivision NewChild()
        {
            // New splits take the current Count as their index.
            return new SplitSubdivision(this, Count);
        }
    }

    /// <summary>
    /// An editor cursor plus a from/to range over a track, addressed by subdivision index into
    /// Track.Subdivisions and by note index. The index properties are init-only, so changing them
    /// means building a new Selection.
    /// </summary>
    public class Selection
    {
        /// <summary>
        /// The scroll behaviors are ordinary mutable fields, unlike the index properties, and
        /// WithTrack carries them over.
        /// </summary>
        public ScrollBehavior VerticalScrollBehavior = ScrollBehavior.Default;
        public ScrollBehavior HorizontalScrollBehavior = ScrollBehavior.Default;

        public TrackViewModel Track { get; init; }
        
        public int SelectedSubdivisionIndex { get; init; }
        public int SelectedNoteIndex { get; init; }

        public int FromSubdivisionIndex { get; init; }
        public int FromNoteIndex { get; init; }

        public int ToSubdivisionIndex { get; init; }
        public int ToNoteIndex { get; init; }

        public bool IsMultiSelection => !IsSingleCell;
        /// <summary>
        /// True only when the From and To subdivision and note indexes both match; the Selected
        /// indexes play no part.
        /// </summary>
        public bool IsSingleCell => FromSubdivisionIndex == ToSubdivisionIndex && FromNoteIndex == ToNoteIndex;

        /// <summary>
        /// Each of these returns null when its index is at or beyond Track.Subdivisions.Count and
        /// otherwise looks the index up directly.
        /// </summary>
        public SplitSubdivision? FromSubdivision => FromSubdivisionIndex >= Track.Subdivisions.Count ? null : Track.Subdivisions[FromSubdivisionIndex];
        public SplitSubdivision? ToSubdivision => ToSubdivisionIndex >= Track.Subdivisions.Count ? null : Track.Subdivisions[ToSubdivisionIndex];
        public SplitSubdivision? SelectedSubdivision => SelectedSubdivisionIndex >= Track.Subdivisions.Count ? null : Track.Subdivisions[SelectedSubdivisionIndex];

        /// <summary>
        /// These use the null-forgiving operator, so the index must lie within Track.Subdivisions;
        /// an out-of-range index dereferences null and throws.
        /// </summary>
        public int SelectedBarIndex => SelectedSubdivision!.BarIndex;
        public int FromBarIndex => FromSubdivision!.BarIndex;
        public int ToBarIndex => ToSubdivision!.BarIndex;
        
        /// <summary>
        /// Builds a single-cell selection: From and To both equal the given subdivision and note,
        /// so IsSingleCell is true.
        /// </summary>
        public Selection(TrackViewModel track, int subdivisionIndex, int noteIndex, ScrollBehavior verticalScrollBehavior = ScrollBehavior.Default, ScrollBehavior horizontalScrollBehavior = ScrollBehavior.Default)
            : this(track, subdivisionIndex, noteIndex, subdivisionIndex, subdivisionIndex, noteIndex, noteIndex, verticalScrollBehavior, horizontalScrollBehavior) { }

        /// <summary>
        /// Takes from and to subdivision first, then from and to note, an order that differs from
        /// the property declarations, so positional callers must follow this order.
        /// </summary>
        public Selection(TrackViewModel track, int selectedSubdivisionIndex, int selectedNoteIndex, int fromSubdivisionIndex, int toSubdivisionIndex, int fromNoteIndex, int toNoteIndex, ScrollBehavior verticalScrollBehavior = ScrollBehavior.Default, ScrollBehavior horizontalScrollBehavior = ScrollBehavior.Default)
        {
            VerticalScrollBehavior = verticalScrollBehavior;
            HorizontalScrollBehavior = horizontalScrollBehavior;
            Track = track;
            SelectedSubdivisionIndex = selectedSubdivisionIndex;
            SelectedNoteIndex = selectedNoteIndex;
            FromSubdivisionIndex = fromSubdivisionIndex;
            ToSubdivisionIndex = toSubdivisionIndex;
            FromNoteIndex = fromNoteIndex;
            ToNoteIndex = toNoteIndex;
        }

        /// <summary>
        /// Returns a separate Selection with the same track, indexes and scroll behaviors, so later
        /// changes to the copy's scroll fields leave this one unchanged.
        /// </summary>
        public Selection Copy() { return WithTrack(this.Track); }
        
        public Selection WithTrack(TrackViewModel track)
        {
            return new Selection(track, SelectedSubdivisionIndex, SelectedNoteIndex, FromSubdivisionIndex, ToSubdivisionIndex, FromNoteIndex, ToNoteIndex, VerticalScrollBehavior, HorizontalScrollBehavior);
        }
    }
}

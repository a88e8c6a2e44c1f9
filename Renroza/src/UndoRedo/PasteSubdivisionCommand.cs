/*
 * Pastes copied subdivisions in order from the selected subdivision, flowing across beats and
 * bars. When the rest of the track is too short, bars are first added to every track. Before each
 * target is overwritten, a JSON round-trip copies it. Undo pastes those copies back without
 * recording, detaches the pasted objects and restores the bar structure. Both directions end in
 * Update, which recomputes subdivisions from the selected bar, redraws up to the last bar touched
 * and selects the pasted span.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;


namespace Renroza.UndoRedo
{
    public class PasteSubdivisionCommand : UndoableCommand
    {
        public List<BeatSubdivision> SubdivisionsToPaste;

        private TabStructureSnapshot _structureSnapshot;

        /// <summary>
        /// Stays null when no bars were added, which RestoreTrack checks.
        /// </summary>
        private Queue<TrackSnapshot> _trackSnapshots;

        private int _fromSubdivisionIndex;

        private int _toSubdivisionIndex;

        /// <summary>
        /// Number of subdivisions from the start to the end of the track, capped at the paste
        /// count.
        /// </summary>
        private int _remainingBeatSubdivisions;
        /// <summary>
        /// Copies of the overwritten subdivisions, in paste order.
        /// </summary>
        private List<BeatSubdivision> _snapshots = new List<BeatSubdivision>();
        /// <summary>
        /// Last bar PasteCore reached, used as the redraw bound.
        /// </summary>
        private int _toBarIndex;

        public override TryExecuteResult TryExecute()
        {
            if (SubdivisionsToPaste == null || SubdivisionsToPaste.Count == 0)
            {
                // TryExecute done for nothing
                return new TryExecuteResult();
            }
            // Starting on a second split column steps back one index, so the paste begins at the
            // subdivision's first column.
            _fromSubdivisionIndex = SelectedSubdivisionIndex - (SelectedSubdivision.IsSecondSplitColumn ? 1 : 0);
            // The end index is the start minus one plus the sum of each pasted subdivision's
            // Count; for example, a start of 8 with Counts 2 and 1 gives 10.
            _toSubdivisionIndex = _fromSubdivisionIndex - 1;
            for (int subIndex = 0; subIndex < SubdivisionsToPaste.Count; subIndex++)
            {
                BeatSubdivision subdivision = SubdivisionsToPaste[subIndex];
                _toSubdivisionIndex += subdivision.Count;
            }
            // Counting stops as soon as the track holds enough subdivisions for the paste.
            foreach (BeatSubdivision subdivision2 in Track.IterateBeatSubdivisions(_fromSubdivisionIndex, Track.Subdivisions.Count))
            {
                _remainingBeatSubdivisions++;
                if (_remainingBeatSubdivisions >= SubdivisionsToPaste.Count)
                {
                    break;
                }
            }
            return new TryExecuteResult(success: true, Execute());
        }

        public override Selection Execute()
        {
            EnsureEnoughBars();
            DoPaste();
            return Update();
        }

        public override Selection Unexecute()
        {
            RestoreTrack();
            UndoPaste();
            return Update();
        }

        private Selection Update()
        {
            // Every track took the bars added for the paste.
            Tablature.UpdateSubdivisions(SelectedBarIndex);
            RedrawBars(SelectedBarIndex, _toBarIndex);
            RedrawTempo(_structureSnapshot);
            int lastSubdivisionIndex = System.Math.Min(_toSubdivisionIndex, Track.Subdivisions.Count - 1);
            return new Selection(Track, _fromSubdivisionIndex, SelectedNoteIndex, _fromSubdivisionIndex, lastSubdivisionIndex,0,3);
        }

        private void EnsureEnoughBars()
        {
            // Example: 10 subdivisions to paste, 6 remaining and 4 per new bar adds one bar,
            // reaching 10 and stopping.
            int totalSubdivisions = _remainingBeatSubdivisions;
            if (SubdivisionsToPaste.Count <= totalSubdivisions)
            {
                return;
            }
            _structureSnapshot = new TabStructureSnapshot(TabStructureChangeType.AddBar);
            // Adds bars while the paste count exceeds the total available; each bar adds the
            // default subdivision count per bar.
            while (SubdivisionsToPaste.Count > totalSubdivisions)
            {
                var snap = this.TempoTrack.AddBar();
                
                _structureSnapshot.Add(snap);
                totalSubdivisions += Tablature.DefaultSubdivisionCountPerBar;
            }
            // Each track adds the same bars the tempo track added, and its snapshot is kept for
            // undo.
            _trackSnapshots = new Queue<TrackSnapshot>();
            foreach (var track in Tablature.Tracks)
            {
                var snap = track.AddBars(_structureSnapshot.AddedBars);
                _trackSnapshots.Enqueue(snap);
            }
        }

        private void RestoreTrack()
        {
            // The tempo track is restored before the per-track snapshots, which are dequeued in
            // the order they were taken.
            this.TempoTrack.Restore(_structureSnapshot);
            if (_trackSnapshots != null)
            {
                for (int i = _trackSnapshots.Count - 1; i >= 0; i--)
                {
                    var snapshot = _trackSnapshots.Dequeue();
                    snapshot.Restore();
                }
            }
        }

        private void DoPaste()
        {
            _snapshots.Clear();
            _toBarIndex = PasteCore(SubdivisionsToPaste);
        }

        private void UndoPaste()
        {
            // Writes the saved copies back into the same positions; snapshot is false, so the
            // pasted objects are not copied in turn.
            PasteCore(_snapshots, snapshot: false);
            _snapshots.Clear();
            foreach (var beatSubdivision in SubdivisionsToPaste)
            {
                beatSubdivision.ClearParent();
            }
        }

        /// <summary>
        /// Walks positions from the selected beat and subdivision onward, replacing one beat child
        /// per source item and rewiring it with FinalizePasteOperation. Returns the bar where the
        /// source ran out, or the last bar when the source fills the track.
        /// </summary>
        private int PasteCore(List<BeatSubdivision> source, bool snapshot = true)
        {
            int pasteIndex = 0;
            // These options go through the generated JsonContext and skip read-only members; the
            // round-trip below uses them to produce a detached copy.
            JsonSerializerOptions serializerOptions = new JsonSerializerOptions
            {
                IgnoreReadOnlyProperties = true,
                IgnoreReadOnlyFields = true,
                IncludeFields = false,
                TypeInfoResolver = JsonContext.Default
            };
            for (int barIndex = SelectedBarIndex; barIndex < Track.Bars.Count; barIndex++)
            {
                Bar startBar = Track.Bars[barIndex];
                bool isStart = barIndex == SelectedBarIndex;
                for (int beatIndex = (isStart ? SelectedBeatIndex : 0); beatIndex < startBar.Count; beatIndex++)
                {
                    Beat startBeat = startBar[beatIndex];
                    // Only the first beat of the first bar starts mid-beat at the selected
                    // subdivision; all later beats start at zero.
                    for (int subIndex = ((isStart&&beatIndex==SelectedBeatIndex) ? SelectedSubdivision.BeatSubdivisionIndex : 0); subIndex < startBeat.Count; subIndex++)
                    {
                        if (pasteIndex >= source.Count)
                        {
                            return barIndex;
                        }
                        if (snapshot)
                        {
                            var serialized = JsonSerializer.SerializeToUtf8Bytes(startBeat.Children[subIndex], serializerOptions);
                            BeatSubdivision c = JsonSerializer.Deserialize<BeatSubdivision>(serialized, JsonContext.Default.BeatSubdivision);
                            _snapshots.Add(c);
                        }
                        startBeat.Children[subIndex] = source[pasteIndex];
                        startBeat.Children[subIndex].FinalizePasteOperation(startBeat, subIndex);
                        pasteIndex++;
                    }
                }
            }
            return Track.Bars.Count - 1;
        }
    }
}

/*
 * Pastes a list of copied bars at the selected bar across all tracks. The tempo track records the
 * structural change, each track records its own paste snapshot, and the active track's pasted bars
 * are then rewired to their new parents. Undo restores the tempo track first, then each track
 * snapshot, and detaches the pasted bars. Both directions finish in Update, which recomputes
 * subdivisions, redraws and selects the pasted range; PasteHelpers does the rewiring and
 * detaching.
 */
using System.Collections.Generic;
using System.Linq;
using Renroza.ViewModels;


namespace Renroza.UndoRedo
{
    public class PasteBarCommand : UndoableCommand
    {
        public List<Bar> BarsToPaste;

        /// <summary>
        /// Set by each Execute; Update reads it to find how far back subdivisions must be
        /// recomputed.
        /// </summary>
        private TabStructureSnapshot _structureSnapshot;

        private int _fromBarIndex;

        private int _toBarIndex;
        private Queue<PasteBarSnapshot> _snapshots = new Queue<PasteBarSnapshot>();

        public override TryExecuteResult TryExecute()
        {
            if (BarsToPaste == null || BarsToPaste.Count == 0)
            {
                // TryExecute done for nothing
                return new TryExecuteResult();
            }
            // Renumbers the pasted bars consecutively from the selection; for example, three bars
            // pasted at bar 5 get indices 5, 6 and 7, giving the range 5 to 7.
            for (int pasteIndex = 0; pasteIndex < BarsToPaste.Count; pasteIndex++)
            {
                Bar bar = BarsToPaste[pasteIndex];
                bar.BarIndex = SelectedBarIndex + pasteIndex;
            }
            _fromBarIndex = SelectedBarIndex;
            _toBarIndex = SelectedBarIndex + BarsToPaste.Count - 1;
            return new TryExecuteResult(success: true, Execute());
        }

        public override Selection Execute()
        {
            _structureSnapshot = TempoTrack.Paste(BarsToPaste);
            foreach (var trackViewModel in Tablature.Tracks)
            {
                // The flag tells each track whether it is the active one; tracks returning null
                // recorded nothing and are not queued.
                var snapshot = trackViewModel.PasteBar(BarsToPaste, trackViewModel == Track, _structureSnapshot);
                if(snapshot != null)
                    _snapshots.Enqueue(snapshot);
            }
            {
                int fromBarIndex = _fromBarIndex;
                // The range is clamped to the tempo track's bar count, so only bars that exist are
                // finalized.
                int toBarIndex = System.Math.Min(_toBarIndex, TempoTrack.Bars.Count - 1);
                for (int barIdx = fromBarIndex; barIdx <= toBarIndex; barIdx++)
                {
                    Bar bar = Track[barIdx];
                    bar.FinalizePasteOperation(Track, barIdx);
                }
               
            }
            return Update();
        }

        public override Selection Unexecute()
        {
            TempoTrack.Restore(_structureSnapshot);
            for (int i = _snapshots.Count - 1; i >= 0; i--)
            {
                var snapshot = _snapshots.Dequeue();
                snapshot.Restore();
            }
            foreach (var bar in BarsToPaste)
            {
                bar.ClearParent();
            }
            return Update();
        }

        private Selection Update()
        {
            // Takes the earlier of the paste start and the structure snapshot's own start, so
            // changes reaching before the pasted bars are recomputed too.
            int fromBarIndex = System.Math.Min(_fromBarIndex, _structureSnapshot?.UpdateFromBarIndex() ?? _fromBarIndex);
            int toBarIndex = System.Math.Min(_toBarIndex, TempoTrack.Bars.Count - 1);
            // Every track took the bars added and the beat counts changed by the paste.
            Tablature.UpdateSubdivisions(fromBarIndex);
            RedrawBars(_fromBarIndex, toBarIndex);
            RedrawTempo(_structureSnapshot);
            // The selection spans from the first subdivision of the first pasted bar to the last
            // subdivision of the last pasted bar still present.
            int firstSubdivision = Track.Bars[_fromBarIndex].FirstSubdivisionIndex;
            int lastSubdivision = Track.Bars[toBarIndex].LastSubdivisionIndex;
            return new Selection(Track, firstSubdivision, SelectedNoteIndex, firstSubdivision, lastSubdivision, 0, 3);
        }
    }

    public static class PasteHelpers
    {
        /// <summary>
        /// Sets the bar's track before walking its beats, because the subdivision overload reads
        /// the track through beat.Bar.Track.
        /// </summary>
        public static void FinalizePasteOperation(this Bar bar, TrackViewModel track, int index)
        {
            bar.Track = track;
            bar.BarIndex = index;
  
            foreach (Beat beat in bar.Children)
            {
                beat.Bar = bar;
                for (int subIndex = 0; subIndex < beat.Count; subIndex++)
                {
                    FinalizePasteOperation(beat[subIndex], beat, subIndex);
                }
            }
        }

        /// <summary>
        /// Rewires parent links down to each note and resets any note whose notation the target
        /// track rejects, so those cells arrive empty.
        /// </summary>
        public static void FinalizePasteOperation(this BeatSubdivision beatSubdivision, Beat beat, int beatSubdivisionIndex)
        {
            var track = beat.Bar.Track;
            beatSubdivision.Beat = beat;
            beatSubdivision.BeatSubdivisionIndex = beatSubdivisionIndex;

            foreach (var child in beatSubdivision.Children)
            {
                child.BeatSubdivision = beatSubdivision;
                foreach (var note in child.Notes)
                {
                    note.Subdivision = child;
                    if (note.HasNote() && !track.IsValidNotation(note.Note))
                    {
                        note.Reset(false);
                    }
                }
            }
        }

        /// <summary>
        /// Nulls the back-references from the bar down to every note, so bars taken out by undo no
        /// longer point into the tablature.
        /// </summary>
        public static void ClearParent(this Bar bar)
        {
            bar.Track = null;
            foreach (var beat in bar.Children)
            {
                beat.Bar = null;
                foreach (var beatSubdivision in beat.Children)
                {
                    beatSubdivision.ClearParent(); ;
                }
            }
        }

        public static void ClearParent(this BeatSubdivision beatSubdivision)
        {
            beatSubdivision.Beat = null;
            foreach (var split in beatSubdivision.Children)
            {
                split.BeatSubdivision = null;
                foreach (var tNote in split.Notes)
                {
                    tNote.Subdivision = null;
                }
            }
        }
    }
}

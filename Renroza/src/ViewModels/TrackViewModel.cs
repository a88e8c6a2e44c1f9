/*
 * Holds one handpan track's editing state: its bars, a flat list of split subdivisions rebuilt
 * from them, notation lookup tables, and mixer flags. Bars is the source list; UpdateSubdivisions
 * renumbers bars and subdivisions and gives them start times through the tablature's tempo track.
 * The range iterators and indexers read from those two lists. Bar insertion, deletion and paste
 * return snapshots that the matching Restore overload uses to undo the change, and PasteBar
 * returns null when its snapshot is not valid. Solo and mute are kept mutually exclusive through
 * their setters.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Avalonia;
using Renroza.Core;
using Renroza.Localization;
using Renroza.UndoRedo;
using ReactiveUI;

namespace Renroza.ViewModels;

public class TrackViewModel : BaseViewModel, ISnapshot<TrackSnapshot>, ISnapshot<PasteBarSnapshot>, IHandpanHost
{
    public bool IsInitialized = false;
    public bool UseNotepanNotation = false;
    public NoteNameConvention NoteNameConvention;
    public HandpanNumberingConvention NumberingConvention;

    /// <summary>
    /// Maps typed text to a notation, and a key may map to null.
    /// </summary>
    public Dictionary<string, ENotation?> TextInputToNotation;
    
    /// <summary>
    /// Its keys are what GetAllNotations reports, so a notation missing here is not listed for the
    /// track.
    /// </summary>
    public Dictionary<ENotation, string> NotationToSampleName;
    /// <summary>
    /// Its keys decide IsValidNotation, and GetVisualNotation reads it when note names are off.
    /// NotationToVisual_NoteName is read with the same key when they are on, so both maps need the
    /// same keys.
    /// </summary>
    public Dictionary<ENotation, VisualNotation> NotationToVisual_NoteNumber;
    public Dictionary<ENotation, NoteNameVisualNotation> NotationToVisual_NoteName;
    /// <summary>
    /// GetNoteAnimationId indexes this directly, so a part with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<EHandpanPart, int> AnimationIds;

    /// <returns>All notations that are valid for this track.</returns>
    public IEnumerable<ENotation> GetAllNotations()
    {
        // Returns the dictionary's live key collection, not a copy, so later changes to the map
        // show through.
        return NotationToSampleName.Keys;
    }

    private ITrackHost? TrackHost_backing;
    private TablatureViewModel? Tablature_backing;
    private EditableNameViewModel? Name_backing;
    private int Number_backing;
    private HandpanViewModel? Instrument_backing;
    private double InstrumentRotation_backing = 0;
    private int Volume_backing = 50;
    private bool IsSolo_backing = false;
    private bool IsMuted_backing = false;

    public ITrackHost? TrackHost
    {
        get => TrackHost_backing;
        set
        {
            if (Equals(TrackHost_backing, value)) return;
            TrackHost_backing = value;
            OnPropertyChanged(nameof(TrackHost));
        }
    }

    public TablatureViewModel? Tablature
    {
        get => Tablature_backing;
        set
        {
            if (Equals(Tablature_backing, value)) return;
            Tablature_backing = value;
            OnPropertyChanged(nameof(Tablature));
        }
    }

    public EditableNameViewModel? Name
    {
        get => Name_backing;
        set
        {
            if (Equals(Name_backing, value)) return;
            Name_backing = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    /// <summary>
    /// One-based position. Setting it also raises a change for Index, which is derived from it and
    /// has no setter of its own.
    /// </summary>
    public int Number
    {
        get => Number_backing;
        set
        {
            if (Number_backing == value) return;
            Number_backing = value;
            OnPropertyChanged(nameof(Index));
            OnPropertyChanged(nameof(Number));
        }
    }

    /// <summary>
    /// Number 1 gives Index 0.
    /// </summary>
    public int Index => Number - 1;

    public HandpanViewModel? Instrument
    {
        get => Instrument_backing;
        set
        {
            if (Equals(Instrument_backing, value)) return;
            Instrument_backing = value;
            OnPropertyChanged(nameof(Instrument));
        }
    }

    public double InstrumentRotation
    {
        get => InstrumentRotation_backing;
        set
        {
            if (InstrumentRotation_backing == value) return;
            InstrumentRotation_backing = value;
            OnPropertyChanged(nameof(InstrumentRotation));
        }
    }

    public int Volume
    {
        get => Volume_backing;
        set
        {
            if (Volume_backing == value) return;
            Volume_backing = value;
            OnPropertyChanged(nameof(Volume));
        }
    }

    public bool IsSolo
    {
        get => IsSolo_backing;
        set
        {
            if (IsSolo_backing == value) return;
            IsSolo_backing = value;
            // OnIsSoloChanged runs before this property's own notification, so an unmute it
            // triggers is announced first.
            OnIsSoloChanged();
            OnPropertyChanged(nameof(IsSolo));
        }
    }

    public bool IsMuted
    {
        get => IsMuted_backing;
        set
        {
            if (IsMuted_backing == value) return;
            IsMuted_backing = value;
            OnIsMutedChanged();
            OnPropertyChanged(nameof(IsMuted));
        }
    }

    public List<Bar> Bars = new();
    public List<SplitSubdivision> Subdivisions = new();

    public TrackViewModel()
    {
    }

    public TrackViewModel(TablatureViewModel tablature) : this()
    {
        Tablature = tablature;
    }

    public TrackViewModel(TablatureViewModel tablature, string name) : this(tablature)
    {
        SetName(name);
    }

    /// <summary>
    /// Setting IsMuted true clears IsSolo. That setter's call to OnIsSoloChanged then sees IsSolo
    /// false and does nothing, and the equality checks in both setters stop any back-and-forth.
    /// </summary>
    private void OnIsMutedChanged()
    {
        if (IsMuted)
        {
            IsSolo = false;
        }
    }

    private void OnIsSoloChanged()
    {
        if (IsSolo)
        {
            IsMuted = false;
        }
    }

    public void PlayNote(HandpanNoteViewModel note)
    {
        // The null-conditionals make this a no-op without a tablature or editor. The returned task
        // is not awaited.
        Tablature?.Editor?.Edition.WriteNoteAsync(note);
    }

    public bool IsValidNotation(Core.ENotation notation)
    {
        // None counts as valid even with no entry in the map.
        return notation == ENotation.None || NotationToVisual_NoteNumber.ContainsKey(notation);
    }

    public int GetNoteAnimationId(EHandpanPart part)
    {
        return AnimationIds[part];
    }

    public VisualNotation? GetVisualNotation(ENotation notation, bool showNoteNames)
    {
        if (!IsValidNotation(notation))
            return null;
        if (!showNoteNames)
            return NotationToVisual_NoteNumber[notation];
        else
            return NotationToVisual_NoteName[notation];
    }

    public void SetName(string name)
    {
        // The first call creates the name object wired to the tablature's InfoChanged, so
        // Tablature must be set by then. Later calls rename the same object in place.
        if (Name == null) Name = new(name, Tablature!.InfoChanged);
        else Name.Name = name;
    }

    /// <summary>
    /// Rebuilds Subdivisions from the bar before fromBarIndex onward and keeps everything earlier.
    /// Bars before that point must be unchanged, because their stored subdivision index and the
    /// tempo track's beat time seed the walk. Each later bar gets its BarIndex and each split
    /// subdivision gets its flat Index. Time advances through PrepareSubdivision, which may adjust
    /// it by reference, plus the subdivision's duration.
    /// </summary>
    public void UpdateSubdivisions(int fromBarIndex)
    {
        // Steps back one bar and clamps: fromBarIndex 3 restarts at bar 2, and 0 or 1 restart at
        // bar 0. With no bars the upper bound -1 is below the lower bound and Math.Clamp throws,
        // so at least one bar is required.
        fromBarIndex = Math.Clamp(fromBarIndex - 1, 0, Bars.Count - 1);

        TempoTrack tempoTrack = Tablature!.TempoTrack;

        double time = fromBarIndex == 0 ? 0.0 : tempoTrack.GetBeat(fromBarIndex, 0).PositionSeconds;
        // Bar 0 starts at time zero and subdivision zero. Otherwise the start comes from the bar's
        // first subdivision, whose Index was set by an earlier pass.
        int subdivisionIndex = fromBarIndex == 0 ? 0 : Bars[fromBarIndex].GetFirstSubdivision().Index;

        // Drops the tail that is about to be regenerated. The loop then inserts at increasing
        // indices, which amounts to appending.
        Subdivisions.RemoveRange(subdivisionIndex, Subdivisions.Count - subdivisionIndex);
        for (int barIndex = fromBarIndex; barIndex < Bars.Count; barIndex++)
        {
            Bar bar = Bars[barIndex];
            bar.BarIndex = barIndex;

            bar.ForEachSplitSubdivision(subdivision =>
            {
                subdivision.Index = subdivisionIndex;

                tempoTrack.PrepareSubdivision(subdivision, ref time);
                time += subdivision.DurationSeconds;

                Subdivisions.Insert(subdivisionIndex++, subdivision);
            });
        }
    }

    /// <summary>
    /// Each dictionary value builds one new Bar, and all of them are inserted together at the first
    /// entry's key. The entries are therefore treated as one contiguous run starting there. An
    /// empty dictionary makes First throw.
    /// </summary>
    public TrackSnapshot AddBars(Dictionary<int, int> bars)
    {
        List<Bar> list = new List<Bar>();

        foreach (var bar in bars)
        {
            Bar newBar = new Bar(this, bar.Value);
            list.Add(newBar);
        }

        TrackSnapshot snapshot = new TrackSnapshot(this, bars.First().Key, bars.Count);

        Bars.InsertRange(snapshot.AddedBarsIndex, list);

        return snapshot;
    }

    public TrackSnapshot DeleteBars(int fromBarIndex, int toBarIndex)
    {
        TrackSnapshot snapshot = new(this);

        // Removes the inclusive range by taking the bar at fromBarIndex repeatedly while the rest
        // shift down. For example, fromBarIndex 2 to toBarIndex 4 removes three bars, kept in
        // their original order for Restore.
        for (int i = fromBarIndex; i <= toBarIndex; i++)
        {
            snapshot.RemovedBars.Add(Bars[fromBarIndex]);
            Bars.RemoveAt(fromBarIndex);
        }

        return snapshot;
    }

    /// <summary>
    /// Undoes either kind of TrackSnapshot. Removed bars go back at the recorded index, and added
    /// bars are removed by index and count.
    /// </summary>
    public void Restore(TrackSnapshot snapshot)
    {
        if (snapshot.IsRemoveBarsOperation())
        {
            Bars.InsertRange(snapshot.RemovedBarsIndex, snapshot.RemovedBars);
        }
        else
        {
            Bars.RemoveRange(snapshot.AddedBarsIndex, snapshot.AddedBarsCount);
        }
    }

    /// <summary>
    /// Applies a paste in up to three steps, all recorded in one snapshot: bars added by the tempo
    /// structure change, per-bar beat count updates, then replacement of target bars.
    /// </summary>
    public PasteBarSnapshot? PasteBar(List<Bar> barsToPaste, bool isPasteTarget, TabStructureSnapshot? _tempoSnapshot)
    {
        PasteBarSnapshot snapshot = new PasteBarSnapshot(this);

        // Captured before AddBars so only bars that existed before the paste are saved as pasted
        // over. Newly added bars need no saving because undo removes them.
        int memBarCount = Bars.Count;

        if (_tempoSnapshot != null)
        {
            if (_tempoSnapshot.AddedBars != null && _tempoSnapshot.AddedBars.Count > 0)
            {
                snapshot.AddedBarsSnapshot = AddBars(_tempoSnapshot.AddedBars)!;
            }

            if (_tempoSnapshot.UpdatedNumberOfBeatsBars != null && _tempoSnapshot.UpdatedNumberOfBeatsBars.Count > 0)
            {
                snapshot.UpdateNumberOfBeatsSnapshot = new Queue<ListSnapshot<Beat>>();

                foreach (var bar in barsToPaste)
                {
                    // Resizes the destination bar at the pasted bar's index to the pasted bar's
                    // Count. A null result means nothing was recorded for that bar.
                    ListSnapshot<Beat>? destBarSnapshot = Bars[bar.BarIndex].Update(bar.Count);
                    if (destBarSnapshot != null)
                        snapshot.UpdateNumberOfBeatsSnapshot.Enqueue(destBarSnapshot);
                }
            }
        }

        if (isPasteTarget)
        {
            snapshot.PastedOverBars = new();
            // The pasted bars are written over a contiguous run that starts at the first one's
            // BarIndex, in list order.
            int firstBarIndex = barsToPaste.First().BarIndex;

            for (int i = 0; i < barsToPaste.Count; i++)
            {
                int index = firstBarIndex + i;
                if (index < memBarCount)
                {
                    snapshot.PastedOverBars.Add(Bars[index]);
                }
                Bars[index] = barsToPaste[i];
            }
        }

        // Returns null when the snapshot reports it is not valid.
        if (snapshot.IsValid())
            return snapshot;
        return null;
    }

    /// <summary>
    /// Undoes in this order: remove added bars, restore beat counts, then put back pasted-over
    /// bars.
    /// </summary>
    public void Restore(PasteBarSnapshot snapshot)
    {
        if (snapshot.AddedBarsSnapshot != null)
        {
            Restore(snapshot.AddedBarsSnapshot);
        }

        if (snapshot.UpdateNumberOfBeatsSnapshot != null)
        {
            // The counter only sets how many times to dequeue. Entries are restored in the order
            // they were queued, and the queue is empty afterwards, so a second Restore skips this
            // step.
            for (int i = snapshot.UpdateNumberOfBeatsSnapshot.Count - 1; i >= 0; i--)
            {
                snapshot.UpdateNumberOfBeatsSnapshot.Dequeue().Restore();
            }
        }

        if (snapshot.PastedOverBars != null && snapshot.PastedOverBars.Count > 0)
        {
            // The target position comes from the first saved bar's own BarIndex, which must still
            // hold the position it had when it was replaced.
            int firstBarIndex = snapshot.PastedOverBars.First().BarIndex;
            for (int i = 0; i < snapshot.PastedOverBars.Count; i++)
            {
                Bars[firstBarIndex + i] = snapshot.PastedOverBars[i];
            }
        }
    }

    /// <summary>
    /// Inclusive range, evaluated lazily. A start at or past the end yields nothing, and the end is
    /// clamped to the last subdivision.
    /// </summary>
    public IEnumerable<SplitSubdivision> IterateSplitSubdivisions(int fromAbsSubdivisionIndex, int toAbsSubdivisionIndex)
    {
        if (fromAbsSubdivisionIndex >= Subdivisions.Count)
            yield break;

        toAbsSubdivisionIndex = Math.Min(toAbsSubdivisionIndex, Subdivisions.Count - 1);
        for (int i = fromAbsSubdivisionIndex; i <= toAbsSubdivisionIndex; i++)
        {
            yield return Subdivisions[i];
        }
    }

    /// <summary>
    /// A split beat subdivision also appears as a second-column entry that shares it, so skipping
    /// second columns yields each BeatSubdivision once.
    /// </summary>
    public IEnumerable<BeatSubdivision> IterateBeatSubdivisions(int fromSubdivisionIndex, int toSubdivisionIndex)
    {
        if (fromSubdivisionIndex >= Subdivisions.Count)
            yield break;

        // If starting at second split column, then go back one column.
        if (Subdivisions[fromSubdivisionIndex].IsSecondSplitColumn)
            --fromSubdivisionIndex;

        toSubdivisionIndex = Math.Min(toSubdivisionIndex, Subdivisions.Count - 1);
        for (int i = fromSubdivisionIndex; i <= toSubdivisionIndex; i++)
        {
            SplitSubdivision subdivision = Subdivisions[i];
            if (!subdivision.IsSecondSplitColumn)
                yield return subdivision.BeatSubdivision;
        }
    }

    public IEnumerable<BeatSubdivision> AllBeatSubdivisions()
    {
        // Passing Count as the end works because the end is clamped to Count - 1.
        return IterateBeatSubdivisions(0, Subdivisions.Count);
    }

    /// <summary>
    /// Consecutive subdivisions of the same beat collapse into one result. For example,
    /// subdivisions in beats (bar 0, beat 0), (0, 0), (0, 1) yield two beats.
    /// </summary>
    public IEnumerable<Beat> IterateBeats(int fromAbsSubdivisionIndex, int toAbsSubdivisionIndex)
    {
        if (fromAbsSubdivisionIndex >= Subdivisions.Count)
            yield break;

        toAbsSubdivisionIndex = Math.Min(toAbsSubdivisionIndex, Subdivisions.Count - 1);

        // Starting both at -1 ensures the first subdivision's beat is returned.
        int beatIndex = -1;
        int barIndex = -1;
        for (int i = fromAbsSubdivisionIndex; i <= toAbsSubdivisionIndex; i++)
        {
            Beat beat = Subdivisions[i].BeatSubdivision.Beat;
            if (beat.BeatIndex != beatIndex || beat.BarIndex != barIndex)  // Do not return the same beat several times.
            {
                beatIndex = beat.BeatIndex;
                barIndex = beat.BarIndex;
                yield return beat;
            }
        }
    }

    /// <summary>
    /// Inclusive and lazy like the subdivision iterators: a start past the last bar yields nothing,
    /// and the end is clamped.
    /// </summary>
    public IEnumerable<Bar> IterateBars(int fromBarIndex, int toBarIndex)
    {
        if (fromBarIndex >= Bars.Count)
            yield break;

        toBarIndex = Math.Min(toBarIndex, Bars.Count - 1);
        for (int i = fromBarIndex; i <= toBarIndex; i++)
        {
            Bar bar = Bars[i];
            yield return bar;
        }
    }

    /// <summary>
    /// Chains the list, Bar and Beat indexers.
    /// </summary>
    public BeatSubdivision this[int barIndex, int beatIndex, int beatSubdivisionIndex]
    {
        get => Bars[barIndex][beatIndex][beatSubdivisionIndex];
    }

    public Beat this[int barIndex, int beatIndex]
    {
        get => Bars[barIndex][beatIndex];
    }

    public Bar this[int barIndex]
    {
        get => Bars[barIndex];
    }
}

/// <summary>
/// Design-time track built through the parameterless base constructor with one bar and a dummy
/// host. Subdivisions is filled straight from that bar without UpdateSubdivisions, so subdivision
/// indices and times are not assigned here.
/// </summary>
public class DesignTrackViewModel : TrackViewModel
{
    public DesignTrackViewModel(DesignTablatureViewModel tablature, string name)
    {
        Tablature = tablature;
        Instrument = new DesignHandpanViewModel_Adjusted();

        Name = new EditableNameViewModel(name);
        TrackHost = new DummyTrackHost();
        Bars = new List<Bar>()
        {
            new Bar(this)
        };

        Subdivisions = new List<SplitSubdivision>();
        foreach (Bar bar in Bars)
        {
            foreach (var subdivision in bar.SplitSubdivisions())
            {
                Subdivisions.Add(subdivision);
            }
        }
    }
}

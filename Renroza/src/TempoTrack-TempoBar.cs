using Renroza.Core;
using Renroza.UndoRedo;
using Renroza.ViewModels;

namespace Renroza;

/// <summary>
/// The bar structure and the tempo shared by every track of a tablature: bars with their beats,
/// line breaks and sections, and the tempo variations placed on beats. Every change recomputes the
/// tempo and start time of each beat, which the tracks then read to time their subdivisions.
/// </summary>
public class TempoTrack
{
    public const int DefaultBarsCount = 8;
    public const int DefaultNumberOfBeats = 4;
    public const float DefaultTempo = 120;

    public List<TempoBar> Bars = new List<TempoBar>();

    /// <summary>
    /// Ordered by bar and beat.
    /// </summary>
    public List<TempoVariation> Variations = new List<TempoVariation>();

    public int BarsCount => Bars.Count;

    /// <summary>
    /// Beats of a new bar added at the end: those of the last bar.
    /// </summary>
    public int DefaultBeatsPerBar => Bars.Count == 0 ? DefaultNumberOfBeats : Bars[^1].Count;

    /// <summary>
    /// A new tablature: a few empty bars at the default tempo.
    /// </summary>
    public TempoTrack()
    {
        for (int i = 0; i < DefaultBarsCount; i++)
        {
            Bars.Add(new TempoBar(DefaultNumberOfBeats));
        }
        Variations.Add(new TempoVariation(0, 0, DefaultTempo, DefaultTempo, 0));
        Update();
    }

    public void Initialize(List<BarModel> bars, List<TempoVariationModel> variations)
    {
        Bars = bars.Select(b => b.ToTempoBar()).ToList();
        Variations = variations.Select(v => v.ToTempoVariation()).ToList();
        SortVariations();
        // The first beat always carries the tempo the others start from.
        if (Bars.Count > 0 && FindVariation(0, 0) == null)
        {
            Variations.Insert(0, new TempoVariation(0, 0, DefaultTempo, DefaultTempo, 0));
        }
        Update();
    }

    public TempoBeat GetBeat(int barIndex, int beatIndex) => Bars[barIndex].Beats[beatIndex];

    public int GetNumberOfBeatsInBar(int barIndex) => Bars[barIndex].Count;

    public bool IsLineBreak(int barIndex) => Bars[barIndex].LineBreak;

    public double GetTrackDuration()
    {
        if (Bars.Count == 0 || Bars[^1].Count == 0)
        {
            return 0;
        }
        TempoBeat lastBeat = Bars[^1].Beats[^1];
        return lastBeat.PositionSeconds + lastBeat.GetDuration();
    }

    public List<TempoVariationModel> GetTempoVariationModels()
    {
        return Variations.Select(v => v.ToModel()).ToList();
    }

    #region Subdivisions

    /// <summary>
    /// Places the subdivision in its beat: its start time and duration follow the beat's tempo,
    /// or its tempo curve during a transition, and the tempo mark it shows is set.
    /// </summary>
    public void PrepareSubdivision(SplitSubdivision subdivision, ref double time)
    {
        TempoBeat beat = GetBeat(subdivision.BarIndex, subdivision.BeatIndex);

        // Share of the beat before the subdivision and share it covers, e.g. the second half of
        // the third of four beat subdivisions starts at 2.5 / 4 and covers 0.5 / 4.
        int splitCount = subdivision.BeatSubdivision.Count;
        double from = (subdivision.BeatSubdivisionIndex + (double)subdivision.SplitSubdivisionIndex / splitCount) / subdivision.BeatSubdivisionsCount;
        double to = from + 1.0 / (subdivision.BeatSubdivisionsCount * splitCount);

        double start = beat.PositionSeconds + GetTimeInBeat(beat, from);
        time = start;
        subdivision.PositionSeconds = start;
        subdivision.DurationSeconds = beat.PositionSeconds + GetTimeInBeat(beat, to) - start;

        SetTempoAnnotation(subdivision, beat);
    }

    private static double GetTimeInBeat(TempoBeat beat, double share)
    {
        if (beat.TempoTransitionCurve == null)
        {
            return share * beat.GetDuration();
        }

        // The curve holds the time elapsed at each of its steps; between two steps the time is
        // interpolated.
        double position = share * TempoBeat.TempoCurveStep;
        int step = Math.Clamp((int)Math.Floor(position), 0, TempoBeat.TempoCurveStep - 1);
        double rest = position - step;
        float[] curve = beat.TempoTransitionCurve;
        return curve[step] + rest * (curve[step + 1] - curve[step]);
    }

    private void SetTempoAnnotation(SplitSubdivision subdivision, TempoBeat beat)
    {
        TempoDrawing drawing = TempoDrawing.None;
        float value = 0;

        bool inTransition = beat.TempoVariationType == TempoVariationType.StartTransition ||
                            beat.TempoVariationType == TempoVariationType.EndTransitionToStartTransition ||
                            beat.TempoVariationType == TempoVariationType.Transition;

        if (subdivision.IsBeatFirstSubdivision)
        {
            switch (beat.TempoVariationType)
            {
                case TempoVariationType.ImmediateChange:
                case TempoVariationType.EndTransitionToImmediateChange:
                    drawing = TempoDrawing.Immediate;
                    value = beat.Tempo;
                    break;
                case TempoVariationType.StartTransition:
                case TempoVariationType.EndTransitionToStartTransition:
                    drawing = TempoDrawing.TransitionBegin;
                    value = beat.Tempo;
                    break;
                case TempoVariationType.EndTransition:
                    drawing = TempoDrawing.TransitionEnd;
                    value = beat.Tempo;
                    break;
                case TempoVariationType.Transition:
                    drawing = TempoDrawing.Transition;
                    break;
            }
        }
        else if (inTransition)
        {
            drawing = TempoDrawing.Transition;
        }

        // A column without a mark of its own can close the transition: the last column before a
        // beat that ends one variation and starts another shows the tempo reached, and the last
        // column of the tablature shows the tempo a running transition has reached there.
        if (drawing == TempoDrawing.None || drawing == TempoDrawing.Transition)
        {
            if (subdivision.IsBarLastSubdivision && subdivision.BarIndex == Bars.Count - 1)
            {
                if (inTransition)
                {
                    drawing = TempoDrawing.TransitionEnd_TablatureEnd;
                    value = beat.Variation.GetTempoAt(GetIndexInVariation(beat.Variation, subdivision.BarIndex, subdivision.BeatIndex) + 1);
                }
            }
            else if (subdivision.IsBeatLastSubdivision)
            {
                TempoBeat next = subdivision.BeatIndex + 1 < Bars[subdivision.BarIndex].Count
                    ? GetBeat(subdivision.BarIndex, subdivision.BeatIndex + 1)
                    : GetBeat(subdivision.BarIndex + 1, 0);
                if (next.IsPivotVariation())
                {
                    drawing = TempoDrawing.TransitionPivot;
                    value = next.PivotTempo;
                }
            }
        }

        subdivision.TempoAnnotation_Type = drawing;
        subdivision.TempoAnnotation_Value = (int)Math.Round(value);
    }

    #endregion

    #region Tempo variations

    public TempoVariationSnapshot? AddImmediateTempoVariation(int barIndex, int beatIndex, float tempo)
    {
        return AddTempoVariation(new TempoVariation(barIndex, beatIndex, tempo, tempo, 0));
    }

    public TempoVariationSnapshot? AddProgressiveTempoVariation(int barIndex, int beatIndex, float fromTempo, float toTempo, int duration)
    {
        return AddTempoVariation(new TempoVariation(barIndex, beatIndex, fromTempo, toTempo, duration));
    }

    /// <summary>
    /// The new variation replaces the one starting on the same beat and every transition it
    /// would overlap. Gives null when the same variation is already there.
    /// </summary>
    private TempoVariationSnapshot? AddTempoVariation(TempoVariation variation)
    {
        TempoVariation? existing = FindVariation(variation.BarIndex, variation.BeatIndex);
        if (existing != null && existing.IsSameAs(variation))
        {
            return null;
        }

        TempoVariationSnapshot snapshot = new TempoVariationSnapshot();
        int start = GetAbsoluteBeatIndex(variation.BarIndex, variation.BeatIndex);
        int end = start + variation.Duration;
        foreach (TempoVariation other in Variations.ToList())
        {
            int otherStart = GetAbsoluteBeatIndex(other.BarIndex, other.BeatIndex);
            int otherEnd = otherStart + other.Duration;
            // Transitions may only touch: one can start on the beat where another ends.
            if (otherStart == start || (otherStart > start && otherStart < end) || (start > otherStart && start < otherEnd))
            {
                Variations.Remove(other);
                snapshot.AddRemovedVariation(other);
            }
        }

        Variations.Add(variation);
        snapshot.AddAddedVariation(variation);
        SortVariations();
        Update();
        return snapshot;
    }

    /// <summary>
    /// Removes the variation that starts on the beat. Gives null when none starts there, and for
    /// the first beat, whose tempo every other beat starts from.
    /// </summary>
    public TempoVariationSnapshot? RemoveTempoVariation(int barIndex, int beatIndex)
    {
        TempoVariation? variation = FindVariation(barIndex, beatIndex);
        if (variation == null || (barIndex == 0 && beatIndex == 0))
        {
            return null;
        }

        TempoVariationSnapshot snapshot = new TempoVariationSnapshot();
        Variations.Remove(variation);
        snapshot.AddRemovedVariation(variation);
        Update();
        return snapshot;
    }

    public void Restore(TempoVariationSnapshot? snapshot)
    {
        if (snapshot == null)
        {
            return;
        }
        RestoreVariations(snapshot);
        Update();
    }

    private void RestoreVariations(TempoVariationSnapshot? snapshot)
    {
        if (snapshot == null)
        {
            return;
        }
        foreach (TempoVariation added in snapshot.AddedVariations)
        {
            Variations.Remove(added);
        }
        foreach (TempoVariation removed in snapshot.RemovedVariations)
        {
            Variations.Add(removed);
        }
        SortVariations();
    }

    public TempoVariation? FindVariation(int barIndex, int beatIndex)
    {
        return Variations.FirstOrDefault(v => v.BarIndex == barIndex && v.BeatIndex == beatIndex);
    }

    #endregion

    #region Bar structure

    public TabStructureSnapshot AddBar()
    {
        TabStructureSnapshot snapshot = new TabStructureSnapshot(TabStructureChangeType.AddBar);
        int numberOfBeats = DefaultBeatsPerBar;
        snapshot.AddInsertBar(Bars.Count, numberOfBeats);
        Bars.Add(new TempoBar(numberOfBeats));
        Update();
        return snapshot;
    }

    /// <summary>
    /// The new bar takes the place and the number of beats of the bar at that index, which moves
    /// right with the tempo variations after it. The tempo of the first beat stays on the first
    /// beat.
    /// </summary>
    public TabStructureSnapshot InsertBar(int barIndex)
    {
        TabStructureSnapshot snapshot = new TabStructureSnapshot(TabStructureChangeType.AddBar);
        int numberOfBeats = Bars[barIndex].Count;

        snapshot.AddInsertBar(barIndex, numberOfBeats);
        Bars.Insert(barIndex, new TempoBar(numberOfBeats));
        foreach (TempoVariation variation in Variations)
        {
            if (variation.BarIndex >= barIndex && (variation.BarIndex != 0 || variation.BeatIndex != 0))
            {
                variation.BarIndex++;
            }
        }
        Update();
        return snapshot;
    }

    /// <summary>
    /// Gives null when the range holds no bar or every bar, since a tablature keeps one bar at
    /// least.
    /// </summary>
    public TabStructureSnapshot? DeleteBars(int fromBarIndex, int toBarIndex)
    {
        toBarIndex = Math.Min(toBarIndex, Bars.Count - 1);
        int count = toBarIndex - fromBarIndex + 1;
        if (fromBarIndex < 0 || count <= 0 || count >= Bars.Count)
        {
            return null;
        }

        TabStructureSnapshot snapshot = new TabStructureSnapshot(TabStructureChangeType.DeleteBar);
        float firstTempo = GetBeat(fromBarIndex == 0 ? toBarIndex + 1 : 0, 0).Tempo;

        foreach (TempoVariation variation in Variations.Where(v => v.BarIndex >= fromBarIndex && v.BarIndex <= toBarIndex).ToList())
        {
            Variations.Remove(variation);
            snapshot.AddRemovedTempoVariation(variation);
        }
        for (int i = fromBarIndex; i <= toBarIndex; i++)
        {
            snapshot.AddRemovedBar(Bars[i]);
        }
        Bars.RemoveRange(fromBarIndex, count);
        ShiftVariations(toBarIndex + 1, -count);
        KeepFirstTempo(firstTempo, snapshot);
        Update();
        return snapshot;
    }

    /// <summary>
    /// Gives null when every bar of the range already has that many beats. Tempo variations on
    /// beats that no longer exist are removed.
    /// </summary>
    public TabStructureSnapshot? UpdateNumberOfBeats(int fromBarIndex, int toBarIndex, int numberOfBeats)
    {
        TabStructureSnapshot snapshot = new TabStructureSnapshot(TabStructureChangeType.UpdateNumberOfBeats);
        for (int i = fromBarIndex; i <= toBarIndex && i < Bars.Count; i++)
        {
            SetNumberOfBeats(Bars[i], numberOfBeats, snapshot);
        }

        if (snapshot.UpdatedNumberOfBeatsBars.Count == 0)
        {
            return null;
        }
        Update();
        return snapshot;
    }

    /// <summary>
    /// The pasted bars already carry the indexes they are pasted at: bars past the end are added,
    /// existing ones take the pasted number of beats. Gives null when the structure is unchanged.
    /// </summary>
    public TabStructureSnapshot? Paste(List<Bar> bars)
    {
        TabStructureSnapshot snapshot = new TabStructureSnapshot(TabStructureChangeType.PasteBar);
        foreach (Bar bar in bars)
        {
            if (bar.BarIndex >= Bars.Count)
            {
                snapshot.AddInsertBar(Bars.Count, bar.Count);
                Bars.Add(new TempoBar(bar.Count));
            }
            else
            {
                SetNumberOfBeats(Bars[bar.BarIndex], bar.Count, snapshot);
            }
        }

        if (snapshot.AddedBars.Count == 0 && snapshot.UpdatedNumberOfBeatsBars.Count == 0)
        {
            return null;
        }
        Update();
        return snapshot;
    }

    /// <summary>
    /// Undoes a structure change: added tempo variations go, added bars go, beat counts come back,
    /// removed bars come back in place, then removed variations come back.
    /// </summary>
    public void Restore(TabStructureSnapshot? snapshot)
    {
        if (snapshot == null)
        {
            return;
        }

        if (snapshot.TempoVariationSnapshot != null)
        {
            foreach (TempoVariation added in snapshot.TempoVariationSnapshot.AddedVariations)
            {
                Variations.Remove(added);
            }
        }

        if (snapshot.AddedBars != null)
        {
            foreach (int barIndex in snapshot.AddedBars.Keys.OrderByDescending(k => k))
            {
                Bars.RemoveAt(barIndex);
                ShiftVariations(barIndex + 1, -1);
            }
        }

        if (snapshot.UpdatedNumberOfBeatsBars != null)
        {
            foreach (var updated in snapshot.UpdatedNumberOfBeatsBars)
            {
                Bars[updated.Key].Update(updated.Value);
            }
        }

        if (snapshot.RemovedBars != null)
        {
            foreach (var removed in snapshot.RemovedBars.OrderBy(r => r.Key))
            {
                ShiftVariations(removed.Key, 1);
                Bars.Insert(removed.Key, removed.Value.ToTempoBar());
            }
        }

        if (snapshot.TempoVariationSnapshot != null)
        {
            foreach (TempoVariation removed in snapshot.TempoVariationSnapshot.RemovedVariations)
            {
                Variations.Add(removed);
            }
        }

        SortVariations();
        Update();
    }

    private void SetNumberOfBeats(TempoBar bar, int numberOfBeats, TabStructureSnapshot snapshot)
    {
        if (bar.Count == numberOfBeats)
        {
            return;
        }
        // The count before the change is what undo puts back.
        snapshot.AddNumberOfBeatsUpdate(bar);
        foreach (TempoVariation variation in Variations.Where(v => v.BarIndex == bar.Index && v.BeatIndex >= numberOfBeats).ToList())
        {
            Variations.Remove(variation);
            snapshot.AddRemovedTempoVariation(variation);
        }
        bar.Update(numberOfBeats);
    }

    private void ShiftVariations(int fromBarIndex, int offset)
    {
        foreach (TempoVariation variation in Variations)
        {
            if (variation.BarIndex >= fromBarIndex)
            {
                variation.BarIndex += offset;
            }
        }
    }

    /// <summary>
    /// When the first beat lost its variation, it gets the tempo it played at before.
    /// </summary>
    private void KeepFirstTempo(float tempo, TabStructureSnapshot snapshot)
    {
        if (FindVariation(0, 0) != null)
        {
            return;
        }
        TempoVariation variation = new TempoVariation(0, 0, tempo, tempo, 0);
        Variations.Insert(0, variation);
        snapshot.AddAddedTempoVariation(variation);
    }

    #endregion

    #region Tempo and time

    private int GetAbsoluteBeatIndex(int barIndex, int beatIndex)
    {
        int index = beatIndex;
        for (int i = 0; i < barIndex && i < Bars.Count; i++)
        {
            index += Bars[i].Count;
        }
        return index;
    }

    private int GetIndexInVariation(TempoVariation variation, int barIndex, int beatIndex)
    {
        return GetAbsoluteBeatIndex(barIndex, beatIndex) - GetAbsoluteBeatIndex(variation.BarIndex, variation.BeatIndex);
    }

    private void SortVariations()
    {
        Variations.Sort((a, b) => a.BarIndex != b.BarIndex ? a.BarIndex.CompareTo(b.BarIndex) : a.BeatIndex.CompareTo(b.BeatIndex));
    }

    /// <summary>
    /// Numbers the bars, puts every variation on the beats it covers, then gives each beat its
    /// tempo and start time.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < Bars.Count; i++)
        {
            Bars[i].Index = i;
        }

        // Every beat back to no variation.
        foreach (TempoBar bar in Bars)
        {
            foreach (TempoBeat beat in bar.Beats)
            {
                if (beat.PivotVariation != null)
                {
                    beat.RemoveTempoVariation(beat.PivotVariation);
                }
                if (beat.Variation != null)
                {
                    beat.RemoveTempoVariation(beat.Variation);
                }
            }
        }

        foreach (TempoVariation variation in Variations)
        {
            ApplyVariation(variation);
        }

        double time = 0;
        float tempo = DefaultTempo;
        foreach (TempoBar bar in Bars)
        {
            foreach (TempoBeat beat in bar.Beats)
            {
                beat.SyncTempoAndTime(ref time, ref tempo);
            }
        }
    }

    /// <summary>
    /// Sets the variation on its first beat and, for a transition, on the beats up to the one
    /// where it ends. A transition ending on the first beat stays there as the pivot.
    /// </summary>
    private void ApplyVariation(TempoVariation variation)
    {
        int index = 0;
        int barIndex = variation.BarIndex;
        int beatIndex = variation.BeatIndex;
        while (index <= variation.Duration && barIndex < Bars.Count)
        {
            if (beatIndex >= Bars[barIndex].Count)
            {
                barIndex++;
                beatIndex = 0;
                continue;
            }

            TempoBeat beat = Bars[barIndex].Beats[beatIndex];
            if (index == 0 && beat.IsTransitionEnd())
            {
                TempoVariation ending = beat.Variation;
                beat.RemoveTempoVariation(ending);
                beat.AddTempoVariation(variation, 0);
                beat.AddTempoVariation(ending, ending.Duration);
            }
            else
            {
                beat.AddTempoVariation(variation, index);
            }

            index++;
            beatIndex++;
        }
    }

    #endregion
}

/// <summary>
/// A tempo change starting on a beat: immediate, or a transition from Tempo to FinalTempo over
/// Duration beats, the beat at Duration being the one that reaches FinalTempo.
/// </summary>
public class TempoVariation
{
    public int BarIndex;
    public int BeatIndex;
    public float Tempo;
    public float FinalTempo;
    public int Duration;

    public bool IsTransition => Duration > 0;

    /// <summary>
    /// Tempo gained per beat of the transition, e.g. 60 to 90 over 3 beats gives 10.
    /// </summary>
    public float TransitionTempoDelta => IsTransition ? (FinalTempo - Tempo) / Duration : 0;

    public TempoVariation(int barIndex, int beatIndex, float tempo, float finalTempo, int duration)
    {
        BarIndex = barIndex;
        BeatIndex = beatIndex;
        Tempo = tempo;
        FinalTempo = finalTempo;
        Duration = duration;
    }

    public bool IsRallentendo() => FinalTempo < Tempo;

    public bool IsVariationEnd(int index) => IsTransition && index == Duration;

    public float GetTempoAt(int index) => Tempo + Math.Min(index, Duration) * TransitionTempoDelta;

    public bool IsSameAs(TempoVariation other)
    {
        return BarIndex == other.BarIndex && BeatIndex == other.BeatIndex && Tempo == other.Tempo &&
               FinalTempo == other.FinalTempo && Duration == other.Duration;
    }
}

public enum TempoVariationType : byte
{
    None,
    ImmediateChange,
    StartTransition,
    Transition,
    EndTransition,
    EndTransitionToStartTransition,
    EndTransitionToImmediateChange
}

/// <summary>
/// The tempo mark a column shows above the staff.
/// </summary>
public enum TempoDrawing : byte
{
    None,
    Immediate,
    TransitionBegin,
    Transition,
    TransitionPivot,
    TransitionEnd,
    TransitionEnd_TablatureEnd
}


public class TempoBar
{
    public int Count => Beats.Count;

    public int Index;
    public bool LineBreak;

    public string Section;
    public string Subsection;

    public List<TempoBeat> Beats = new List<TempoBeat>();

    /// <summary>
    /// Starts with nbBeats fresh beats; a count of zero or less leaves the bar empty.
    /// </summary>
    public TempoBar(int nbBeats) 
    { 
        this.Beats = new List<TempoBeat>();
        this.Update(nbBeats);
    }

    public TempoBar(int nbBeats, bool isLineBreak, string section, string subsection) : this(nbBeats)
    {
        this.LineBreak = isLineBreak;
        this.Section = section;
        this.Subsection = subsection;
    }

    public bool HasSection()
    {
        return !string.IsNullOrEmpty(Section) || !string.IsNullOrEmpty(Subsection);
    }

    public void Update(int newNumberOfBeats)
    {
        int oldNumberOfBeats = this.Count;
        // Removes from the tail each time, so beats past the new count go and earlier beats keep
        // their tempo data.
        for (int i = newNumberOfBeats; i < oldNumberOfBeats; i++)
        {
            this.Beats.RemoveAt(newNumberOfBeats);
        }

        for (int i = oldNumberOfBeats; i < newNumberOfBeats; i++)
        {
            this.Beats.Add(new TempoBeat());
        }
    }
}

public struct BeatAddress
{
    public int BarIndex;
    public int BeatIndex;

    public BeatAddress(int barIndex, int beatIndex)
    {
        this.BeatIndex = beatIndex;
        this.BarIndex = barIndex;
    }

    public bool IsValid()
    {
        // int.MaxValue in BarIndex marks an address that points at no beat.
        return BarIndex != int.MaxValue;
    }
}

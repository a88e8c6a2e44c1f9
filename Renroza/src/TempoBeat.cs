/*
 * One beat of the tempo track: its tempo, the time it starts at and the tempo variation covering
 * it. TempoTrack clears every beat, applies each variation through AddTempoVariation in bar and
 * beat order, then calls SyncTempoAndTime on every beat in turn so start times accumulate. A beat
 * can hold two variations at once, the one ending there as the pivot and the one starting there,
 * and the variation type records which combination applies.
 */
namespace Renroza;

public class TempoBeat
{
    /// <summary>
    /// Steps a transition beat is divided into; the curve holds one entry more, for the start at 0.
    /// </summary>
    public const int TempoCurveStep = 48;
    public double PositionSeconds;

    public TempoVariationType TempoVariationType = TempoVariationType.None;

    // Current tempo for this beat.
    // Can change when a variation is applied
    public float Tempo = 0;

    /// <summary>
    /// Cumulative seconds at each step of a transition beat, from 0 at index 0 to the beat's
    /// duration at index 48; null while the beat plays at a steady tempo.
    /// </summary>
    public float[] TempoTransitionCurve;

    public TempoVariation Variation;

    // Beat bpm right before transition starts
    public float PivotTempo = 0;
    /// <summary>
    /// The transition ending on this beat while Variation starts a new one here.
    /// </summary>
    public TempoVariation PivotVariation = null;

    public bool HasTempoVariation()
    {
        return Variation != null;
    }

    public bool IsPivotVariation()
    {
        return PivotVariation != null;
    }

    public bool IsTransitionEnd()
    {
        return TempoVariationType == TempoVariationType.EndTransition;
    }

    public bool IsTransitioning()
    {
        return TempoVariationType == TempoVariationType.Transition;
    }

    public bool IsTransitionStart()
    {
        // Also covers a beat that ends one transition and starts another.
        return TempoVariationType == TempoVariationType.StartTransition ||
               TempoVariationType == TempoVariationType.EndTransitionToStartTransition;
    }

    public bool IsVariationStartOrImmediate()
    {
        return TempoVariationType == TempoVariationType.StartTransition ||
               TempoVariationType == TempoVariationType.ImmediateChange;
    }

    public float GetDuration()
    {
        if (TempoTransitionCurve == null)
        {
            // A steady beat lasts one minute divided by the tempo, e.g. 0.5 s at 120 bpm.
            return 60 / Tempo;
        }
        else
        {
            return TempoTransitionCurve[TempoCurveStep];
        }
    }

    public void SyncTempoAndTime(ref double time, ref float tempo)
    {
        this.PositionSeconds = time;
        // A beat without its own variation carries the running tempo on, and a beat with one
        // passes its own tempo to the beats after it.
        if (Variation == null)
        {
            this.Tempo = tempo;
        }

        tempo = this.Tempo;
        // The next beat starts where this one ends, which is why beats must be synced in order.
        time = time + GetDuration();
    }

    public void RemoveTempoVariation(TempoVariation variation)
    {
        // Removing the beat's own variation falls back to the pivot when there is one, and either
        // way clears the pivot and the curve.
        if (this.Variation == variation)
        {
            if (PivotVariation == null)
            {
                // The beat returns to normal with no variation.
                Variation = null;
                Tempo = 0f;
                TempoVariationType = TempoVariationType.None;
            }
            else
            {
                // The beat returns to the tempo variation after the previous variation
                Variation = PivotVariation;
                Tempo = PivotTempo;
                TempoVariationType = TempoVariationType.EndTransition;
            }
            
            PivotVariation = null;
            PivotTempo = 0f;
            TempoTransitionCurve = null;
        }
        else if (PivotVariation == variation)
        {
            // Losing only the pivot leaves the beat's own variation in place and turns its type
            // back into a plain start or immediate change.
            PivotVariation = null;
            PivotTempo = 0f;

            TempoVariationType = Variation.IsTransition ? 
                TempoVariationType.StartTransition : 
                TempoVariationType.ImmediateChange;
        }
    }

    public void AddTempoVariation(TempoVariation variation, int index)
    {
        // When the beat already starts a variation and the incoming one ends here, the incoming
        // one becomes the pivot instead of replacing it, so the starting variation has to be added
        // first.
        if (IsVariationStartOrImmediate() && variation.IsVariationEnd(index))
        {
            PivotVariation = variation;
            PivotTempo = variation.FinalTempo;
            TempoVariationType = Variation.IsTransition ? 
                TempoVariationType.EndTransitionToStartTransition : 
                TempoVariationType.EndTransitionToImmediateChange;
        }
        else
        {
            Variation = variation;
            // The tempo grows along the transition, e.g. 60 to 90 over 3 beats gives 70 on the
            // beat at index 1.
            Tempo = variation.GetTempoAt(index);
            SetTempoVariationType(variation, index);
            SetTempoTransitionCurve(variation);
        }
    }

    private void SetTempoVariationType(TempoVariation variation, int index)
    {
        if (variation.IsTransition)
        {
            // Index 0 starts the transition, index Duration ends it and the beats between are
            // inside it; a pivot already on the beat turns a start into a combined end-and-start.
            if (index == 0)
            {
                TempoVariationType = PivotVariation == null ? 
                    TempoVariationType.StartTransition : 
                    TempoVariationType.EndTransitionToStartTransition;
            }
            else if (variation.IsVariationEnd(index))
            {
                TempoVariationType = TempoVariationType.EndTransition;
            }
            else
            {
                TempoVariationType = TempoVariationType.Transition;
            }
        }
        else
        {
            TempoVariationType = PivotVariation == null ?
                TempoVariationType.ImmediateChange : 
                TempoVariationType.EndTransitionToImmediateChange;
        }
    }

    private void SetTempoTransitionCurve(TempoVariation variation)
    {
        // The end beat already plays at the final tempo, so only the beats before it get a curve.
        if (variation.IsTransition && !IsTransitionEnd())
        {
            const int nbBeatSubdivisions = TempoCurveStep + 1;
            float tempoDelta = variation.TransitionTempoDelta;
            TempoTransitionCurve = new float[nbBeatSubdivisions];
            float quarterBpm = tempoDelta / TempoCurveStep;
            float durationSum = 0.0f;
            for (int i = 0; i <= TempoCurveStep; i++)
            {
                TempoTransitionCurve[i] = durationSum;
                float bpm = (Tempo + (i * quarterBpm));
                // Each step lasts 60 / (bpm × 48) at its own tempo, which rises by a 48th of the
                // per-beat delta; starting at 60 bpm with a delta of 10, the first step lasts 1/48
                // s and the beat lasts a little under 1 s.
                durationSum += (60.0f / (bpm * TempoCurveStep));
            }
        }
        else
        {
            TempoTransitionCurve = null;
        }
    }
}

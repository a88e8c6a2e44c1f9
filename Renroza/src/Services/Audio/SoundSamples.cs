/*
 * Maps sound choices to the embedded sample file names the audio engine loads. Each mapping throws
 * on an unknown value instead of falling back to a default name.
 */
using System;
using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.Services.Audio;

public static class SoundSamples
{
    public static string GetMetronomeSampleName(string metronomeSound)
    {
        return metronomeSound switch
        {
            "Classic" => "MetronomeTick_Classic.wav",
            "Classic 2" => "MetronomeTick_Classic2.wav",
            "Clap" => "MetronomeTick_Clap.wav",
            "Snare" => "MetronomeTick_Snare.wav",
            "Hihat" => "MetronomeTick_Hihat.wav",
            "Bass drum" => "MetronomeTick_BassDrum.wav",
            _ => throw new Exception("Invalid metronome sample " + metronomeSound)
        };
    }

    public static string GetSampleName(PercussiveSound sound)
    {
        return sound switch
        {
            PercussiveSound.Slap => "Slap.wav",
            PercussiveSound.Knock => "Knock.wav",
            PercussiveSound.GhostNote => "Ghost_note.wav",
            _ => throw new Exception($"Invalid percussive sound sample {sound}")
        };
    }

    /// <returns>
    /// The filename for a given tone.
    /// </returns>
    /// <exception cref="NotImplementedException"/>
    public static string GetSampleName(ENote note, int octave, EDingSampleType? dingSound = null)
    {
        // Enharmonic flats share the sharp sample, e.g. Bflat in octave 3 gives "A#3.wav".
        string noteName = note switch
        {
            ENote.A => "A",
            ENote.Asharp => "A#",
            ENote.Bflat => "A#",
            ENote.B => "B",
            ENote.C => "C",
            ENote.Csharp => "C#",
            ENote.Dflat => "C#",
            ENote.D => "D",
            ENote.Dsharp => "D#",
            ENote.Eflat => "D#",
            ENote.E => "E",
            ENote.F => "F",
            ENote.Fsharp => "F#",
            ENote.Gflat => "F#",
            ENote.G => "G",
            ENote.Gsharp => "G#",
            ENote.Aflat => "G#",
            _ => throw new NotImplementedException($"Note name {note} not implemented")
        };

        // Ding samples get a D prefix and a type suffix, e.g. Csharp, 3 and DingShoulder give
        // "DC#3_Shoulder.wav"; plain Ding adds no suffix.
        if (dingSound != null)
        {
            var tagName = dingSound switch
            {
                EDingSampleType.Ding => "",
                EDingSampleType.Fist => "_Fist",
                EDingSampleType.DingShoulder => "_Shoulder",
                EDingSampleType.DingPalmMute => "_PalmMute",
                EDingSampleType.DingTonefield => "_Tonefield",
                _ => throw new NotImplementedException($"Ding sound {dingSound} not implemented")
            };
            return $"D{noteName}{octave}{tagName}.wav";
        }
        
        return noteName + octave + ".wav";
    }

    /// <summary>
    /// Swaps ".wav" for an effect suffix, e.g. "A#3.wav" with Muted gives "A#3_M.wav"; Replace acts
    /// on every ".wav" in the name.
    /// </summary>
    public static string GetSampleNameWithEffect(string baseSampleName, NoteEffect effect)
    {
        string nameEffect = effect switch
        {
            NoteEffect.None => ".wav",
            NoteEffect.Muted => "_M.wav",
            NoteEffect.OctaveHarmonic => "_OH.wav",
            NoteEffect.FifthHarmonic => "_FH.wav",
            _ => throw new NotImplementedException($"Effect {effect} not implemented")
        };
        return baseSampleName.Replace(".wav", nameEffect);
    }
}

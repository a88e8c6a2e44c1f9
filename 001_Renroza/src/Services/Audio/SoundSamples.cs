using System;
using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.Services.Audio;

/// <summary>
/// Maps sounds to embedded WAV resource names; unknown inputs throw rather than return a name.
/// </summary>
public static class SoundSamples
{
    public static string GetMetronomeSampleName(string metronomeSound)
    {
        // Keys must match the stored metronome setting text exactly, including case and spaces.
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
        // Enharmonic flats share the sharp sample, e.g. BFlat uses the A# files.
        string noteName = note switch
        {
            ENote.A => "A",
            ENote.ASharp => "A#",
            ENote.BFlat => "A#",
            ENote.B => "B",
            ENote.C => "C",
            ENote.CSharp => "C#",
            ENote.DFlat => "C#",
            ENote.D => "D",
            ENote.DSharp => "D#",
            ENote.EFlat => "D#",
            ENote.E => "E",
            ENote.F => "F",
            ENote.FSharp => "F#",
            ENote.GFlat => "F#",
            ENote.G => "G",
            ENote.GSharp => "G#",
            ENote.AFlat => "G#",
            _ => throw new NotImplementedException($"Note name {note} not implemented")
        };

        if (dingSound != null)
        {
            var tagName = dingSound switch
            {
                EDingSampleType.Tone => "",
                EDingSampleType.Fist => "_Fist",
                EDingSampleType.Shoulder => "_Shoulder",
                EDingSampleType.PalmMute => "_PalmMute",
                EDingSampleType.Overtone => "_Tonefield",
                _ => throw new NotImplementedException($"Ding sound {dingSound} not implemented")
            };
            // Ding samples are prefixed with D and may carry a stroke tag, e.g. DC#3_Fist.wav.
            return $"D{noteName}{octave}{tagName}.wav";
        }
        
        return noteName + octave + ".wav";
    }

    public static string GetSampleNameWithEffect(string baseSampleName, NoteEffect effect)
    {
        string nameEffect = effect switch
        {
            NoteEffect.Empty => ".wav",
            NoteEffect.PalmMute => "_M.wav",
            NoteEffect.OpenHand => "_OH.wav",
            NoteEffect.FlatHand => "_FH.wav",
            _ => throw new NotImplementedException($"Effect {effect} not implemented")
        };
        // Replaces every ".wav" in the name, so the base name is expected to contain it only as
        // the extension.
        return baseSampleName.Replace(".wav", nameEffect);
    }
}

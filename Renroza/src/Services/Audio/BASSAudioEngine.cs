/*
 * Plays note samples through the BASS audio library. On first use a sample is read from embedded
 * assembly resources, loaded into BASS and cached by name; each play call then takes a fresh
 * channel from the cached sample. The NoteSample and view-model overloads only resolve a sample
 * name and forward to Play(string), while the list overload schedules many notes in one mixer
 * stream. Handles stay cached until FreeSample, FreeAllSamples or DisposeResources releases them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.ViewModels;
using Renroza.Services.Playback;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace Renroza.Services.Audio;

internal class BASSAudioEngine : IAudioEngine
{
    private readonly System.Reflection.Assembly _assembly;
    private readonly string _resourceNamespace;
    /// <summary>
    /// Maps a sample file name to its BASS sample handle; only nonzero handles are stored.
    /// </summary>
    private readonly Dictionary<string, int> _loadedSamples = new();

    public BASSAudioEngine()
    {
        _assembly = System.Reflection.Assembly.GetExecutingAssembly();
        _resourceNamespace = "Notepan.NotesSamples";
    }

    /// <summary>
    /// Retrieves a previously loaded sound sample instance, or loads it dynamically if it doesn't exist.
    /// </summary>
    /// <param name="sampleName">The filename text mapping back to the file.</param>
    public int GetOrLoadSample(string sampleName)
    {
        if (_loadedSamples.TryGetValue(sampleName, out int existingHandle))
        {
            return existingHandle;
        }

        // Resource names are the fixed prefix and the file name joined by a dot.
        string resourcePath = _resourceNamespace + "." + sampleName;

        using Stream? stream = _assembly.GetManifestResourceStream(resourcePath);
        if (stream == null)
        {
            ExceptionExtensions.Report(new FileNotFoundException("File sample " + resourcePath + " doesn't exist."));
            // 0 is BASS's invalid handle, and failures are not cached, so a later request tries
            // again.
            return 0; 
        }

        using MemoryStream ms = new();
        stream.CopyTo(ms);
        // The whole resource is copied into memory because BASS_SampleLoad is given a byte array
        // with an offset and length here.
        byte[] bytes = ms.ToArray();

        int handle = Bass.BASS_SampleLoad(bytes, 0, bytes.Length, 1, BASSFlag.BASS_DEFAULT);

        if (handle == 0)
        {
            ExceptionExtensions.Report(new Exception($"BASS error while loading sample {sampleName}: {Bass.BASS_ErrorGetCode()}"));
            return handle;
        }

        _loadedSamples[sampleName] = handle;
        return handle;
    }

    public void FreeSample(string sampleName)
    {
        if (_loadedSamples.TryGetValue(sampleName, out int handle))
        {
            Bass.BASS_SampleFree(handle);
            _loadedSamples.Remove(sampleName);
        }
    }

    public void FreeAllSamples()
    {
        foreach (var sample in _loadedSamples)
        {
            Bass.BASS_SampleFree(sample.Value);
        }

        _loadedSamples.Clear();
    }

    public void DisposeResources()
    {
        FreeAllSamples();
        // Samples are freed first; after BASS_Free, BASS must be initialized again before any
        // further call.
        Bass.BASS_Stop();
        Bass.BASS_Free();
    }
    
    /// <summary>
    /// Plays a simple note for preview purpose.
    /// </summary>
    public void Play(NoteSample sample, float volume = 0.7f)
    {
        if (sample == null) return;

        // Ding notes use the plain Ding variant of the ding sample names.
        string sampleName = sample.IsDingPitch ? 
            SoundSamples.GetSampleName(sample.Note, sample.Octave, EDingSampleType.Ding)
            : SoundSamples.GetSampleName(sample.Note, sample.Octave);
        
        Play(sampleName, volume);
    }
    
    public void Play(NoteSampleViewModel sample, float volume = 0.7f)
    {
        if (sample == null) return;

        string sampleName = sample.GetSampleName();
        Play(sampleName, volume);
    }

    public void Play(string sampleName, float volume = 1f)
    {
        if (string.IsNullOrEmpty(sampleName)) return;
        
        int requestedSample = GetOrLoadSample(sampleName);
        // BASS_SAMCHAN_STREAM gives an independent stream on each call, so one sample can overlap
        // itself; AUTOFREE releases the stream when it finishes.
        int channel = Bass.BASS_SampleGetChannel(requestedSample, BASSFlag.BASS_SAMCHAN_STREAM | BASSFlag.BASS_STREAM_AUTOFREE);
        // Volumes of 1 or more leave the channel at its default level.
        if (volume < 1) Bass.BASS_ChannelSetAttribute(channel, BASSAttribute.BASS_ATTRIB_VOL, volume);
        if (channel == 0) return;

        Bass.BASS_ChannelPlay(channel, true);
    }
    
    /// <summary>
    /// Times are relative to the earliest note: positions 10.0 and 10.5 s become delays of 0 and
    /// 0.5 s, converted to bytes in the mixer's 44.1 kHz mono float format.
    /// </summary>
    public void Play(List<PlaybackNote> notes)
    {
        if (notes.Count == 0) return;

        double startSec = notes.Min(n => n.PositionSeconds);
        // MIXER_END ends the mixer once its sources finish and AUTOFREE then frees it, so no
        // handle has to be kept.
        int mixer = BassMix.BASS_Mixer_StreamCreate(44100, 1, BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_MIXER_END | BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_NORAMPIN);

        List<int> playingChannels = new();

        foreach (var playbackNote in notes)
        {
            int requestedSample = GetOrLoadSample(playbackNote.SampleName);
            // Mixer sources must be decoding channels, hence STREAM_DECODE rather than the
            // playable channel used in Play(string).
            int sampleChannel = Bass.BASS_SampleGetChannel(requestedSample, BASSFlag.BASS_SAMCHAN_STREAM | BASSFlag.BASS_STREAM_DECODE);

            if (sampleChannel != 0)
            {
                playingChannels.Add(sampleChannel);
                double relativeSec = Math.Max(0, playbackNote.PositionSeconds - startSec);
                long delayBytes = Bass.BASS_ChannelSeconds2Bytes(mixer, relativeSec);

                Bass.BASS_ChannelSetAttribute(sampleChannel, BASSAttribute.BASS_ATTRIB_VOL, playbackNote.Volume);
                BassMix.BASS_Mixer_StreamAddChannelEx(
                    mixer, sampleChannel,
                    BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_NORAMPIN,
                    delayBytes, 0
                );
            }
        }
        Bass.BASS_ChannelPlay(mixer, false);
    }
}

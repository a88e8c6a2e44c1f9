/*
 * Renders the chosen tracks, plus an optional metronome, to an MP3 or WAV file without real-time
 * playback. Encode first picks a time window (the selection or the whole tablature) and a lead-in
 * for grace notes. It then builds a decoding 44.1 kHz mono mixer in which every note is a decode
 * channel delayed to its position, and reads that mixer up to a byte length matching the window
 * end. Every position goes through GetPositionBytes, so the window start, the lead-in offset and
 * _mixer must be set before any sample is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renroza.Core;
using Renroza.ViewModels;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.EncMp3;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.Misc;

namespace Renroza.Services.Audio;

public class BASSEncodingService : IEncodingService
{
    private bool _isEncoding;
    private double _startSeconds;
    private double _endSeconds;
    /// <summary>
    /// Bytes to render, counted from the window start and including the lead-in.
    /// </summary>
    private long _lengthBytes;
    private int _startBarIndex;
    
    /// <summary>
    /// Handle of the audio mixer used during the encoding process.
    /// </summary>
    private int _mixer;
    
    /// <summary>
    /// Delays the start of actual audio playback and effectively white space.
    /// </summary>
    /// <remarks>
    /// Main duration of this field is to allow a quick lead for grace notes.
    /// </remarks>
    private double _offsetSeconds = 0;
    
    private readonly IAudioEngine _audioEngine;
    private readonly ApplicationSettings _appSettings;

    public BASSEncodingService(IAudioEngine audioEngine, ApplicationSettings settings)
    {
        _audioEngine = audioEngine;
        _appSettings = settings;
    }

    public void Encode(TablatureViewModel tablature, Selection selection, List<TrackViewModel> tracks, bool addMetronome, EncodingFormat format, bool selectionOnly, string filePath)
    {
        _isEncoding = true;
        // A selection counts only when its first and last subdivision indexes differ; otherwise
        // the whole tablature is rendered.
        bool hasSelection = selection.FromSubdivisionIndex != selection.ToSubdivisionIndex;
        if (selectionOnly && hasSelection)
        {
            _startSeconds = selection.FromSubdivision.PositionSeconds;
            _startBarIndex = selection.FromBarIndex;
            _endSeconds = selection.ToSubdivision.PositionSeconds + selection.ToSubdivision.DurationSeconds;
        }
        else
        {
            _startSeconds = 0;
            _startBarIndex = 0;
            _endSeconds = tablature.GetDuration();
        }
        
        // Must run before _lengthBytes and any sample offset are computed, since both include the
        // lead-in.
        SetGraceNoteOffset(tracks);
        
        // NONSTOP keeps the decoding mixer producing silence through gaps, so reads continue up to
        // _lengthBytes instead of ending at the first pause.
        _mixer = BassMix.BASS_Mixer_StreamCreate(44100, 1, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_MIXER_NONSTOP | BASSFlag.BASS_MIXER_NORAMPIN);
        _lengthBytes = GetPositionBytes(_endSeconds);
        
        // Add tracks to mix.
        foreach (var track in tracks)
        {
            AddTrackToMix(track);
        }

        // Add metronome to mix.
        if (addMetronome) AddMetronomeToMix(tablature.TempoTrack);

        switch (format)
        {
            case EncodingFormat.Mp3:
                EncodeMp3(filePath);
                break;
            case EncodingFormat.Wav:
                EncodeWav(filePath);
                break;
        }
        
        Bass.BASS_StreamFree(_mixer);
        _isEncoding = false;
    }

    private void AddTrackToMix(TrackViewModel track)
    {
        // Track volume 0–100 becomes a gain, e.g. 50 gives 0.9, which is then multiplied by each
        // note's own volume.
        float volume = track.Volume / 100f * 1.8f;
        foreach (var subdivision in track.Subdivisions)
        {
            if (subdivision.PositionSeconds < _startSeconds)
            {
                continue;
            }

            if (subdivision.PositionSeconds >= _endSeconds)
            {
                // Returns at the first subdivision at or past the window end, which relies on
                // subdivisions being in time order.
                return;
            }
            
            foreach (var note in subdivision.GetPlaybackNotes())
            {
                // Uses the audio engine's cache, so samples loaded for preview are reused here.
                int requestedSample = _audioEngine.GetOrLoadSample(note.SampleName);
                AddSample(requestedSample, note.PositionSeconds, note.Volume * volume);
            }
        }
    }

    private void AddMetronomeToMix(TempoTrack track)
    {
        float volume = _appSettings.Get<int>(s => s.MetronomeVolume) / 100f * 1.8f;
        // Maps the stored tick-sound setting to a file name; an unknown setting throws.
        string sampleName = SoundSamples.GetMetronomeSampleName(_appSettings.Get<string>(s => s.MetronomeTickSound));
        int sample = _audioEngine.GetOrLoadSample(sampleName);

        foreach (var bar in track.Bars)
        {
            foreach (var beat in bar.Beats)
            {
                if (beat.PositionSeconds < _startSeconds)
                {
                    continue;
                }

                if (beat.PositionSeconds >= _endSeconds)
                {
                    return;
                }
                
                AddSample(sample, beat.PositionSeconds, volume);
            }
        }
    }

    /// <summary>
    /// Each note gets its own decode channel, added to the mixer with a byte delay; AUTOFREE lets
    /// the mixer release it when done. A zero channel, as from a sample that failed to load, is
    /// skipped.
    /// </summary>
    private void AddSample(int sampleHandle, double positionSeconds, float volume)
    {
        int sampleChannel = Bass.BASS_SampleGetChannel(sampleHandle, BASSFlag.BASS_SAMCHAN_STREAM | BASSFlag.BASS_STREAM_DECODE);
        if (sampleChannel == 0)
        {
            return;
        }
        
        long offsetBytes = GetPositionBytes(positionSeconds);
        Bass.BASS_ChannelSetAttribute(sampleChannel, BASSAttribute.BASS_ATTRIB_VOL, volume);
        BassMix.BASS_Mixer_StreamAddChannelEx(_mixer, sampleChannel, BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_NORAMPIN, offsetBytes, 0);
    }

    /// <summary>
    /// Example: window start 12 s, lead-in 0.2 s, note at 13 s gives 1.2 s, converted to bytes in
    /// the mixer's format.
    /// </summary>
    private long GetPositionBytes(double seconds)
    {
        return Bass.BASS_ChannelSeconds2Bytes(_mixer, seconds - _startSeconds + _offsetSeconds);
    }

    /// <summary>
    /// In each track's start bar, finds the first subdivision at or after the window start and
    /// takes its StartsAt time, which can fall earlier because of grace notes. The earliest one
    /// sets the lead-in: start 12 s and earliest 11.85 s give 0.15 s, and the lead-in is never
    /// negative.
    /// </summary>
    private void SetGraceNoteOffset(List<TrackViewModel> tracks)
    {
        double min = _startSeconds;
        foreach (var track in tracks)
        {
            var sub = track.Bars[_startBarIndex].FirstOrDefault(s => s.PositionSeconds >= _startSeconds);
            if (sub != null)
            {
                min = Math.Min(min, sub.StartsAt());
            }
        }

        double diff = _startSeconds - min;
        _offsetSeconds = Math.Max(0, diff);
    }

    private void EncodeWav(string filePath)
    {
        short[] buffer = new short[32768];
        long position = 0;
        using WaveWriter writer = new(filePath, _mixer, true);
        // Pulls the mixer in chunks until _lengthBytes have been read; a read of zero or less ends
        // the file early.
        while (position < _lengthBytes)
        {
            int count = (int)Math.Min(buffer.Length, _lengthBytes - position);
            int read = Bass.BASS_ChannelGetData(_mixer, buffer, count);
            if (read <= 0)
            {
                return; // error
            }
                           
            writer.Write(buffer, read);
            position += read;
        }
    }
    
    private void EncodeMp3(string filePath)
    {
        byte[] buffer = new byte[32768];
        long position = 0;
        // The encoder is attached to the mixer, so each read in the loop below feeds it and the
        // buffer contents are not used otherwise.
        int encoder = BassEnc_Mp3.BASS_Encode_MP3_StartFile(_mixer, null, BASSEncode.BASS_ENCODE_AUTOFREE, filePath);
        if (encoder == 0)
        {
            BASSError error = Bass.BASS_ErrorGetCode();
            // Frees the mixer and clears the flag before throwing, since Encode's own cleanup
            // after the switch would not run.
            Bass.BASS_StreamFree(_mixer);
            _isEncoding = false;
            throw new InvalidOperationException($"MP3 encoder could not be started: {error}");
        }
        while (position < _lengthBytes)
        {
            int count = (int)Math.Min(buffer.Length, _lengthBytes - position);
            int read = Bass.BASS_ChannelGetData(_mixer, buffer, count);
            if (read <= 0)
                break; // error
				
            position += read;
        }
        // Stopping the encoder completes the MP3 file.
        BassEnc.BASS_Encode_Stop(_mixer);
    }
}

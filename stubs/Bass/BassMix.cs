// Stands in for the BASSmix add-on of the BASS audio library (Un4seen.Bass.AddOn.Mix.BassMix in
// the Bass.Net wrapper): mixer streams and their decoding sources. A source added with a start
// position sounds from that mixer byte position on (counted from the mixer's start, in the mixer's
// format) and leaves the mixer when it ends; with BASS_STREAM_AUTOFREE it is freed then, or when
// the mixer is freed. A sample stream of another rate is resampled when it joins.
namespace Un4seen.Bass.AddOn.Mix;

public static class BassMix
{
    /// <summary>A mixer of freq Hz and chans channels; BASS_SAMPLE_FLOAT, BASS_STREAM_DECODE, BASS_MIXER_END/NONSTOP, BASS_STREAM_AUTOFREE apply.</summary>
    public static int BASS_Mixer_StreamCreate(int freq, int chans, BASSFlag flags)
    {
        lock (BassState.Lock)
        {
            if (!BassState.Initialized)
                return BassState.Error(BASSError.BASS_ERROR_INIT, 0);
            if (freq <= 0 || chans <= 0)
                return BassState.Error(BASSError.BASS_ERROR_ILLPARAM, 0);
            MixerChannel mixer = new()
            {
                Freq = freq,
                Chans = chans,
                IsFloat = (flags & BASSFlag.BASS_SAMPLE_FLOAT) != 0,
                Flags = flags,
            };
            BassState.Register(mixer);
            BassState.Ok();
            return mixer.Handle;
        }
    }

    /// <summary>
    /// Adds a decoding channel to a mixer, sounding from the mixer byte position start, for length
    /// bytes of the mixer's output (0 = until it ends).
    /// </summary>
    public static bool BASS_Mixer_StreamAddChannelEx(int handle, int channel, BASSFlag flags, long start, long length)
    {
        lock (BassState.Lock)
        {
            if (BassState.Find(handle) is not MixerChannel mixer || BassState.Find(channel) is not Channel source)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            if (!source.IsDecode)
                return BassState.Error(BASSError.BASS_ERROR_DECODE, false);
            if (source.Owner != null || source == mixer)
                return BassState.Error(BASSError.BASS_ERROR_ALREADY, false);
            if (source.Freq != mixer.Freq)
            {
                if (source is not SampleStream stream || stream.PositionFrames != 0)
                    return BassState.Error(BASSError.BASS_ERROR_FORMAT, false);
                stream.ConvertTo(mixer.Freq);
            }

            long startFrame = Math.Max(0, start) / mixer.BytesPerFrame;
            mixer.Sources.Add(new MixerSource
            {
                Channel = source,
                Flags = flags,
                StartFrame = startFrame,
                EndFrame = length > 0 ? startFrame + length / mixer.BytesPerFrame : 0,
            });
            source.Owner = mixer;
            BassState.Ok();
            return true;
        }
    }
}

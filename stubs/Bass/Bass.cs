// Stands in for the BASS audio library's main functions (Un4seen.Bass.Bass in the Bass.Net
// wrapper): init/free, samples loaded from WAV bytes, channels played on a device that keeps
// wall-clock time without sound, positions, volume, data and position syncs. The library's rules
// the app relies on hold: handles are non-zero, failures answer 0/false/-1 and leave their code
// for BASS_ErrorGetCode (per thread), decoding channels are read with BASS_ChannelGetData and
// cannot be played, syncs are called on another thread than the caller's.
// Every channel taken from a sample is a stream over its data (as with BASS_SAMCHAN_STREAM), so
// the sample's "max" playbacks are not counted.
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Un4seen.Bass;

public static class Bass
{
    /// <summary>Devices: -1 (default) and 1 are the stand-in's output, 0 is "no sound"; both keep time.</summary>
    public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
    {
        lock (BassState.Lock)
        {
            if (device < -1 || device > 1)
                return BassState.Error(BASSError.BASS_ERROR_DEVICE, false);
            if (BassState.Initialized)
                return BassState.Error(BASSError.BASS_ERROR_ALREADY, false);
            BassState.Initialized = true;
            BassState.StartDevice();
            BassState.Ok();
            return true;
        }
    }

    /// <summary>Frees every channel (finishing their encoders) and sample, and closes the device.</summary>
    public static bool BASS_Free()
    {
        lock (BassState.Lock)
        {
            if (!BassState.Initialized)
                return BassState.Error(BASSError.BASS_ERROR_INIT, false);
            foreach (Channel channel in BassState.Channels.Values.ToList())
                BassState.Free(channel);
            BassState.Samples.Clear();
            BassState.Initialized = false;
        }
        BassState.StopDevice();
        BassState.Ok();
        return true;
    }

    /// <summary>Stops the output: every playing channel pauses.</summary>
    public static bool BASS_Stop()
    {
        lock (BassState.Lock)
        {
            if (!BassState.Initialized)
                return BassState.Error(BASSError.BASS_ERROR_INIT, false);
            foreach (Channel channel in BassState.Channels.Values)
                channel.Playing = false;
            BassState.Ok();
            return true;
        }
    }

    public static BASSError BASS_ErrorGetCode() => BassState.LastError;

    /// <summary>Loads a WAV file held in memory[offset..offset+length].</summary>
    public static int BASS_SampleLoad(byte[] memory, long offset, int length, int max, BASSFlag flags)
    {
        int handle;
        lock (BassState.Lock)
        {
            if (!BassState.Initialized)
                return BassState.Error(BASSError.BASS_ERROR_INIT, 0);
            if (offset < 0 || length < 0 || offset + length > memory.Length)
                return BassState.Error(BASSError.BASS_ERROR_ILLPARAM, 0);
            float[]? data = RiffWave.Parse(memory.AsSpan((int)offset, length), out int freq, out int chans);
            if (data == null)
                return BassState.Error(BASSError.BASS_ERROR_FILEFORM, 0);

            handle = BassState.NewHandle();
            BassState.Samples[handle] = new SampleData
            {
                Handle = handle,
                Freq = freq,
                Chans = chans,
                IsFloat = (flags & BASSFlag.BASS_SAMPLE_FLOAT) != 0,
                Data = data,
            };
            BassState.Ok();
        }
        BassStandIn.OnSampleLoaded(handle);
        return handle;
    }

    /// <summary>Frees a sample; streams already taken from it keep its data.</summary>
    public static bool BASS_SampleFree(int handle)
    {
        lock (BassState.Lock)
        {
            if (!BassState.Samples.Remove(handle))
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            BassState.Ok();
            return true;
        }
    }

    /// <summary>A new stream over the sample's data, with the given flags (BASS_STREAM_DECODE, BASS_STREAM_AUTOFREE...).</summary>
    public static int BASS_SampleGetChannel(int handle, BASSFlag flags)
    {
        lock (BassState.Lock)
        {
            if (!BassState.Samples.TryGetValue(handle, out SampleData? sample))
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, 0);
            SampleStream stream = new(sample, flags);
            BassState.Register(stream);
            BassState.Ok();
            return stream.Handle;
        }
    }

    /// <summary>Starts (or resumes) a channel on the device; restart plays a sample stream from its start.</summary>
    public static bool BASS_ChannelPlay(int handle, bool restart)
    {
        int sample;
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            if (channel.IsDecode)
                return BassState.Error(BASSError.BASS_ERROR_DECODE, false);
            if (restart)
                channel.Restart();
            channel.Playing = true;
            channel.AnchorFrames = channel.PositionFrames;
            channel.AnchorTimestamp = Stopwatch.GetTimestamp();
            sample = (channel as SampleStream)?.SampleHandle ?? 0;
            BassState.Ok();
        }
        BassStandIn.OnChannelPlayed(handle, sample);
        return true;
    }

    /// <summary>Stops a channel; a stream made with BASS_STREAM_AUTOFREE is freed.</summary>
    public static bool BASS_ChannelStop(int handle)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            channel.Playing = false;
            if (channel.AutoFree)
                BassState.Free(channel);
            BassState.Ok();
            return true;
        }
    }

    public static bool BASS_StreamFree(int handle)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            BassState.Free(channel);
            BassState.Ok();
            return true;
        }
    }

    public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            if (attrib != BASSAttribute.BASS_ATTRIB_VOL)
                return BassState.Error(BASSError.BASS_ERROR_ILLTYPE, false);
            channel.Volume = value;
            BassState.Ok();
            return true;
        }
    }

    /// <summary>Seconds to bytes in the channel's format, rounded down to whole frames.</summary>
    public static long BASS_ChannelSeconds2Bytes(int handle, double pos)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, -1L);
            BassState.Ok();
            return (long)Math.Floor(pos * channel.Freq) * channel.BytesPerFrame;
        }
    }

    public static double BASS_ChannelBytes2Seconds(int handle, long pos)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, -1.0);
            BassState.Ok();
            return (double)pos / ((long)channel.Freq * channel.BytesPerFrame);
        }
    }

    /// <summary>The channel's position in bytes: for a playing channel, what the device has pulled by now.</summary>
    public static long BASS_ChannelGetPosition(int handle)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, -1L);
            BassState.Ok();
            return channel.PositionFrames * channel.BytesPerFrame;
        }
    }

    /// <summary>Reads up to length bytes of a decoding channel's data (16-bit, or float with BASS_SAMPLE_FLOAT).</summary>
    public static int BASS_ChannelGetData(int handle, short[] buffer, int length)
        => GetData(handle, MemoryMarshal.AsBytes(buffer.AsSpan()), length);

    public static int BASS_ChannelGetData(int handle, byte[] buffer, int length)
        => GetData(handle, buffer, length);

    private static int GetData(int handle, Span<byte> dest, int length)
    {
        List<FiredSync> fired = new();
        int result;
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, -1);
            if (!channel.IsDecode || channel.Owner != null)
                return BassState.Error(BASSError.BASS_ERROR_NOTAVAIL, -1);

            int frames = Math.Min(length, dest.Length) / channel.BytesPerFrame;
            float[] samples = new float[frames * channel.Chans];
            int got = channel.Render(samples, frames, fired);
            if (got == 0 && channel.Ended)
            {
                result = BassState.Error(BASSError.BASS_ERROR_ENDED, -1);
            }
            else
            {
                RiffWave.ToBytes(samples.AsSpan(0, got * channel.Chans), channel.IsFloat, dest);
                result = got * channel.BytesPerFrame;
                BassState.Ok();
            }
        }
        BassState.RunSyncs(fired);
        return result;
    }

    /// <summary>
    /// Sets a position sync (BASS_SYNC_POS, optionally BASS_SYNC_ONETIME): proc is called once the
    /// channel's data has passed the byte position param.
    /// </summary>
    public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, 0);
            if ((type & ~BASSSync.BASS_SYNC_ONETIME) != BASSSync.BASS_SYNC_POS)
                return BassState.Error(BASSError.BASS_ERROR_ILLTYPE, 0);
            SyncEntry sync = new()
            {
                Handle = BassState.NewHandle(),
                Position = param,
                OneTime = (type & BASSSync.BASS_SYNC_ONETIME) != 0,
                Proc = proc,
                User = user,
            };
            channel.Syncs.Add(sync);
            BassState.Ok();
            return sync.Handle;
        }
    }
}

/// <summary>
/// Not part of BASS: what the stand-in's silent device does, for tests to observe (there is no
/// speaker to listen to). Raised on the calling thread after the call has done its work.
/// </summary>
public static class BassStandIn
{
    /// <summary>A sample was loaded (its handle).</summary>
    public static event Action<int>? SampleLoaded;
    /// <summary>A channel started playing (channel handle, handle of the sample it was taken from, or 0).</summary>
    public static event Action<int, int>? ChannelPlayed;

    internal static void OnSampleLoaded(int sample) => SampleLoaded?.Invoke(sample);
    internal static void OnChannelPlayed(int channel, int sample) => ChannelPlayed?.Invoke(channel, sample);
}

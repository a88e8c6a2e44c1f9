// Stands in for the inside of the BASS audio library and its BASSmix add-on: loaded samples, the
// channels (sample streams and mixers) with their positions, volumes, syncs and encoders, and the
// output device. There is no sound device: the "device" is a thread that pulls the data of every
// playing channel as the wall clock advances (44100 frames a second for a 44100 Hz channel), so
// positions, mixing, syncs and encoders work as they would while the sound is heard.
using System.Diagnostics;

namespace Un4seen.Bass;

internal sealed class SampleData
{
    public int Handle;
    public int Freq;
    public int Chans;
    public bool IsFloat;
    /// <summary>Interleaved frames.</summary>
    public float[] Data = [];
}

internal sealed class SyncEntry
{
    public int Handle;
    public long Position;
    public bool OneTime;
    public SYNCPROC Proc = null!;
    public IntPtr User;
}

internal readonly record struct FiredSync(Channel Channel, SyncEntry Sync);

internal abstract class Channel
{
    public int Handle;
    public int Freq;
    public int Chans;
    public bool IsFloat;
    public BASSFlag Flags;
    public float Volume = 1f;
    public long PositionFrames;
    public bool Playing;
    public bool Ended;
    public bool Freed;
    /// <summary>Frame position and clock time at which the device last (re)started pulling this channel.</summary>
    public long AnchorFrames;
    public long AnchorTimestamp;
    /// <summary>The mixer this channel is a source of, if any.</summary>
    public MixerChannel? Owner;
    public readonly List<SyncEntry> Syncs = new();
    public readonly List<FileEncoder> Encoders = new();

    public bool IsDecode => (Flags & BASSFlag.BASS_STREAM_DECODE) != 0;
    public bool AutoFree => (Flags & BASSFlag.BASS_STREAM_AUTOFREE) != 0;
    public int BytesPerFrame => Chans * (IsFloat ? 4 : 2);

    /// <summary>Writes up to frames frames to dest; fewer means the channel ended or stalls.</summary>
    protected abstract int Produce(float[] dest, int frames, List<FiredSync> fired);

    public virtual void Restart() { }

    /// <summary>
    /// Pulls the next frames: applies the volume, advances the position, collects the position
    /// syncs passed over (in position order) and feeds the encoders in the channel's format.
    /// </summary>
    public int Render(float[] dest, int frames, List<FiredSync> fired)
    {
        if (Ended || frames <= 0)
            return 0;
        int n = Produce(dest, frames, fired);
        int samples = n * Chans;
        if (Volume != 1f)
        {
            for (int i = 0; i < samples; i++)
                dest[i] *= Volume;
        }

        long from = PositionFrames * BytesPerFrame;
        PositionFrames += n;
        long to = PositionFrames * BytesPerFrame;
        if (n == 0)
            return 0;

        List<SyncEntry> passed = Syncs.Where(s => s.Position >= from && s.Position < to).OrderBy(s => s.Position).ToList();
        foreach (SyncEntry sync in passed)
        {
            if (sync.OneTime)
                Syncs.Remove(sync);
            fired.Add(new FiredSync(this, sync));
        }

        if (Encoders.Count > 0)
        {
            byte[] bytes = new byte[n * BytesPerFrame];
            RiffWave.ToBytes(dest.AsSpan(0, samples), IsFloat, bytes);
            foreach (FileEncoder encoder in Encoders.ToArray())
                encoder.Write(bytes);
        }
        return n;
    }
}

/// <summary>A stream over a loaded sample's data (what BASS_SampleGetChannel gives with BASS_SAMCHAN_STREAM).</summary>
internal sealed class SampleStream : Channel
{
    public readonly int SampleHandle;
    private float[] _data;
    private long _cursor;

    public SampleStream(SampleData sample, BASSFlag flags)
    {
        SampleHandle = sample.Handle;
        _data = sample.Data;
        Freq = sample.Freq;
        Chans = sample.Chans;
        IsFloat = sample.IsFloat;
        Flags = flags;
    }

    private long TotalFrames => _data.Length / Chans;

    protected override int Produce(float[] dest, int frames, List<FiredSync> fired)
    {
        int n = (int)Math.Clamp(TotalFrames - _cursor, 0, frames);
        Array.Copy(_data, _cursor * Chans, dest, 0, n * Chans);
        _cursor += n;
        if (n < frames)
            Ended = true;
        return n;
    }

    public override void Restart()
    {
        _cursor = 0;
        PositionFrames = 0;
        Ended = false;
    }

    /// <summary>Resamples the data (linear) to another rate; done when it joins a mixer of another rate, before it is read.</summary>
    public void ConvertTo(int freq)
    {
        long frames = TotalFrames;
        long outFrames = frames * freq / Freq;
        float[] result = new float[outFrames * Chans];
        double step = (double)Freq / freq;
        for (long f = 0; f < outFrames; f++)
        {
            double src = f * step;
            long i0 = (long)src;
            long i1 = Math.Min(i0 + 1, frames - 1);
            float t = (float)(src - i0);
            for (int c = 0; c < Chans; c++)
                result[f * Chans + c] = _data[i0 * Chans + c] * (1 - t) + _data[i1 * Chans + c] * t;
        }
        _data = result;
        Freq = freq;
    }
}

internal sealed class MixerSource
{
    public Channel Channel = null!;
    public BASSFlag Flags;
    /// <summary>Mixer frame at which the source starts sounding.</summary>
    public long StartFrame;
    /// <summary>Mixer frame at which the source is removed; 0 = when it ends.</summary>
    public long EndFrame;
}

/// <summary>A BASSmix mixer: sums its decoding sources, each from its start position.</summary>
internal sealed class MixerChannel : Channel
{
    public readonly List<MixerSource> Sources = new();
    private float[] _scratch = [];

    protected override int Produce(float[] dest, int frames, List<FiredSync> fired)
    {
        if (Sources.Count == 0)
        {
            if ((Flags & BASSFlag.BASS_MIXER_NONSTOP) != 0)
            {
                Array.Clear(dest, 0, frames * Chans);
                return frames;
            }
            // Without sources a mixer ends (BASS_MIXER_END) or stalls.
            if ((Flags & BASSFlag.BASS_MIXER_END) != 0)
                Ended = true;
            return 0;
        }

        Array.Clear(dest, 0, frames * Chans);
        foreach (MixerSource source in Sources.ToArray())
        {
            long offset = source.StartFrame - PositionFrames;
            if (offset >= frames)
                continue; // not started yet: silence
            int skip = (int)Math.Max(0, offset);
            long want = frames - skip;
            if (source.EndFrame > 0)
                want = Math.Min(want, source.EndFrame - (PositionFrames + skip));

            Channel src = source.Channel;
            int got = 0;
            if (want > 0)
            {
                if (_scratch.Length < want * src.Chans)
                    _scratch = new float[want * src.Chans];
                got = src.Render(_scratch, (int)want, fired);
                for (int f = 0; f < got; f++)
                {
                    for (int c = 0; c < Chans; c++)
                        dest[(skip + f) * Chans + c] += SourceSample(f, c, src.Chans);
                }
            }

            bool lengthReached = source.EndFrame > 0 && PositionFrames + skip + got >= source.EndFrame;
            if (src.Ended || lengthReached)
            {
                Sources.Remove(source);
                src.Owner = null;
                if ((source.Flags & BASSFlag.BASS_STREAM_AUTOFREE) != 0)
                    BassState.Free(src);
            }
        }
        return frames;
    }

    /// <summary>Maps a source frame to the mixer's channels: downmix to mono, copy mono to all, else channel by channel.</summary>
    private float SourceSample(int frame, int channel, int srcChans)
    {
        if (srcChans == Chans)
            return _scratch[frame * srcChans + channel];
        if (srcChans == 1)
            return _scratch[frame];
        if (Chans == 1)
        {
            float sum = 0;
            for (int c = 0; c < srcChans; c++)
                sum += _scratch[frame * srcChans + c];
            return sum / srcChans;
        }
        return channel < srcChans ? _scratch[frame * srcChans + channel] : 0;
    }
}

/// <summary>The library's state, guarded by one lock; sync procs are called outside it.</summary>
internal static class BassState
{
    public static readonly object Lock = new();
    public static bool Initialized;
    public static readonly Dictionary<int, SampleData> Samples = new();
    public static readonly Dictionary<int, Channel> Channels = new();
    public static readonly Dictionary<int, FileEncoder> Encoders = new();

    [ThreadStatic]
    private static BASSError _lastError;
    private static int _lastHandle = 0x10000;
    private static Thread? _device;
    private static volatile bool _deviceRunning;

    public static BASSError LastError => _lastError;

    public static int NewHandle() => Interlocked.Increment(ref _lastHandle);

    public static void Ok() => _lastError = BASSError.BASS_OK;

    public static T Error<T>(BASSError error, T result)
    {
        _lastError = error;
        return result;
    }

    public static Channel? Find(int handle) => Channels.GetValueOrDefault(handle);

    public static void Register(Channel channel)
    {
        channel.Handle = NewHandle();
        Channels[channel.Handle] = channel;
    }

    /// <summary>
    /// Frees a channel: its syncs and encoders go with it; a mixer's sources added with
    /// BASS_STREAM_AUTOFREE are freed too, the others are only detached.
    /// </summary>
    public static void Free(Channel channel)
    {
        if (channel.Freed)
            return;
        channel.Freed = true;
        channel.Playing = false;
        Channels.Remove(channel.Handle);
        channel.Owner?.Sources.RemoveAll(s => s.Channel == channel);
        channel.Owner = null;
        if (channel is MixerChannel mixer)
        {
            foreach (MixerSource source in mixer.Sources.ToArray())
            {
                source.Channel.Owner = null;
                if ((source.Flags & BASSFlag.BASS_STREAM_AUTOFREE) != 0)
                    Free(source.Channel);
            }
            mixer.Sources.Clear();
        }
        foreach (FileEncoder encoder in channel.Encoders.ToArray())
            encoder.Stop();
        channel.Syncs.Clear();
    }

    /// <summary>Calls the triggered sync procs in order, skipping those whose channel was freed meanwhile.</summary>
    public static void RunSyncs(List<FiredSync> fired)
    {
        foreach (FiredSync f in fired)
        {
            bool alive;
            lock (Lock)
                alive = !f.Channel.Freed;
            if (alive)
                f.Sync.Proc(f.Sync.Handle, f.Channel.Handle, 0, f.Sync.User);
        }
    }

    public static void StartDevice()
    {
        _deviceRunning = true;
        _device = new Thread(DeviceLoop) { IsBackground = true, Name = "BASS stand-in output" };
        _device.Start();
    }

    /// <summary>Called outside the lock: the device thread takes it.</summary>
    public static void StopDevice()
    {
        _deviceRunning = false;
        Thread? device = _device;
        _device = null;
        if (device != null && device != Thread.CurrentThread)
            device.Join();
    }

    /// <summary>
    /// Every few milliseconds, pulls each playing channel up to the frame the wall clock has
    /// reached since it started playing. A channel that ends stops (and is freed with
    /// BASS_STREAM_AUTOFREE); one that stalls holds its position.
    /// </summary>
    private static void DeviceLoop()
    {
        List<FiredSync> fired = new();
        float[] buffer = new float[4096 * 2];
        while (_deviceRunning)
        {
            lock (Lock)
            {
                long now = Stopwatch.GetTimestamp();
                foreach (Channel channel in Channels.Values.Where(c => c.Playing).ToList())
                {
                    long target = channel.AnchorFrames + (long)((double)(now - channel.AnchorTimestamp) * channel.Freq / Stopwatch.Frequency);
                    while (channel.Playing && channel.PositionFrames < target)
                    {
                        int want = (int)Math.Min(target - channel.PositionFrames, 4096);
                        if (buffer.Length < want * channel.Chans)
                            buffer = new float[want * channel.Chans];
                        int got = channel.Render(buffer, want, fired);
                        if (got < want)
                        {
                            if (channel.Ended)
                            {
                                channel.Playing = false;
                                if (channel.AutoFree)
                                    Free(channel);
                            }
                            else
                            {
                                channel.AnchorFrames = channel.PositionFrames;
                                channel.AnchorTimestamp = now;
                            }
                            break;
                        }
                    }
                }
            }
            RunSyncs(fired);
            fired.Clear();
            Thread.Sleep(5);
        }
    }
}

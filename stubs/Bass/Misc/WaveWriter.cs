// Stands in for Un4seen.Bass.Misc.WaveWriter of the Bass.Net wrapper (BASS audio library): writes
// the sample data it is given to a WAV file in the format of the channel it was made for
// (its rate and channels; 16-bit PCM, or 32-bit IEEE float for a BASS_SAMPLE_FLOAT channel).
// With rewrite, the header's sizes are completed when it is closed; without, they stay 0.
using System.Runtime.InteropServices;

namespace Un4seen.Bass.Misc;

public sealed class WaveWriter : IDisposable
{
    private readonly FileStream _file;
    private readonly bool _rewrite;
    private readonly int _freq;
    private readonly int _chans;
    private readonly bool _isFloat;
    private long _dataLength;
    private bool _closed;

    public WaveWriter(string fileName, int stream, bool rewrite)
    {
        lock (BassState.Lock)
        {
            Channel channel = BassState.Find(stream) ?? throw new ArgumentException("Invalid stream handle " + stream, nameof(stream));
            _freq = channel.Freq;
            _chans = channel.Chans;
            _isFloat = channel.IsFloat;
        }
        _rewrite = rewrite;
        _file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        RiffWave.WriteHeader(_file, _freq, _chans, _isFloat, 0);
    }

    /// <summary>Writes length bytes of 16-bit samples (converted to float when the file is float).</summary>
    public void Write(short[] buffer, int length)
    {
        ReadOnlySpan<short> samples = buffer.AsSpan(0, Math.Min(length / 2, buffer.Length));
        if (!_isFloat)
        {
            _file.Write(MemoryMarshal.AsBytes(samples));
            _dataLength += samples.Length * 2;
            return;
        }
        float[] floats = new float[samples.Length];
        for (int i = 0; i < samples.Length; i++)
            floats[i] = samples[i] / 32768f;
        byte[] bytes = new byte[floats.Length * 4];
        RiffWave.ToBytes(floats, true, bytes);
        _file.Write(bytes);
        _dataLength += bytes.Length;
    }

    public void Close()
    {
        if (_closed)
            return;
        _closed = true;
        if (_rewrite)
        {
            _file.Position = 0;
            RiffWave.WriteHeader(_file, _freq, _chans, _isFloat, _dataLength);
        }
        _file.Dispose();
    }

    public void Dispose() => Close();
}

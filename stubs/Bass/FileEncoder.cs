// Stands in for an encoder of the BASSenc add-on of the BASS audio library: what one encoder
// writes. It keeps the file named at its start, appends every piece of channel data it is fed
// after a RIFF/WAVE header, and completes the header's sizes when it stops.
namespace Un4seen.Bass;

internal sealed class FileEncoder
{
    public readonly int Handle;
    private readonly Channel _channel;
    private readonly FileStream _file;
    private long _dataLength;

    public FileEncoder(Channel channel, FileStream file)
    {
        Handle = BassState.NewHandle();
        _channel = channel;
        _file = file;
        RiffWave.WriteHeader(_file, channel.Freq, channel.Chans, channel.IsFloat, 0);
    }

    public void Write(byte[] data)
    {
        _file.Write(data);
        _dataLength += data.Length;
    }

    /// <summary>Completes the file and detaches the encoder from its channel.</summary>
    public void Stop()
    {
        _channel.Encoders.Remove(this);
        BassState.Encoders.Remove(Handle);
        _file.Position = 0;
        RiffWave.WriteHeader(_file, _channel.Freq, _channel.Chans, _channel.IsFloat, _dataLength);
        _file.Dispose();
    }
}

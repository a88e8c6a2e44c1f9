// Stands in for the BASSenc add-on of the BASS audio library (Un4seen.Bass.AddOn.Enc in the
// Bass.Net wrapper): encoders attached to a channel, fed with every piece of data the channel
// produces (read with BASS_ChannelGetData or played), stopped with BASS_Encode_Stop or when the
// channel is freed. The encoder writes to its file what it is fed (see BassEnc_Mp3).
namespace Un4seen.Bass.AddOn.Enc;

[Flags]
public enum BASSEncode
{
    /// <summary>Free the encoder when its channel is freed (this stand-in always does).</summary>
    BASS_ENCODE_AUTOFREE = 0x40000,
}

public static class BassEnc
{
    /// <summary>Stops an encoder (encoder handle) or all the encoders of a channel (channel handle), completing their files.</summary>
    public static bool BASS_Encode_Stop(int handle)
    {
        lock (BassState.Lock)
        {
            if (BassState.Encoders.TryGetValue(handle, out FileEncoder? encoder))
            {
                encoder.Stop();
            }
            else if (BassState.Find(handle) is Channel channel && channel.Encoders.Count > 0)
            {
                foreach (FileEncoder e in channel.Encoders.ToArray())
                    e.Stop();
            }
            else
            {
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, false);
            }
            BassState.Ok();
            return true;
        }
    }
}

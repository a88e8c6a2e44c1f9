// Stands in for the BASSenc_MP3 add-on of the BASS audio library (Un4seen.Bass.AddOn.EncMp3 in
// the Bass.Net wrapper), which encodes a channel's data to an MP3 file with LAME. No MP3 encoder
// is served here, so the file it writes holds the data it is fed unencoded, in a RIFF/WAVE
// container: a 44-byte WAV header (the channel's rate and channels; 16-bit PCM, or 32-bit IEEE
// float for a BASS_SAMPLE_FLOAT channel) then the samples, the sizes completed when it stops.
// The LAME options are not used.
using Un4seen.Bass.AddOn.Enc;

namespace Un4seen.Bass.AddOn.EncMp3;

public static class BassEnc_Mp3
{
    /// <summary>Starts encoding the channel's data to filename; answers the encoder handle, or 0.</summary>
    public static int BASS_Encode_MP3_StartFile(int handle, string? options, BASSEncode flags, string filename)
    {
        lock (BassState.Lock)
        {
            Channel? channel = BassState.Find(handle);
            if (channel == null)
                return BassState.Error(BASSError.BASS_ERROR_HANDLE, 0);
            FileStream file;
            try
            {
                file = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                return BassState.Error(BASSError.BASS_ERROR_CREATE, 0);
            }
            FileEncoder encoder = new(channel, file);
            BassState.Encoders[encoder.Handle] = encoder;
            channel.Encoders.Add(encoder);
            BassState.Ok();
            return encoder.Handle;
        }
    }
}

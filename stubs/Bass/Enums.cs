// Stands in for the BASS audio library's flag and code types as the Bass.Net wrapper declares them
// (BASSFlag, BASSAttribute, BASSSync, BASSError, BASSInit, SYNCPROC). Only the members the app
// uses, with the library's own values.
namespace Un4seen.Bass;

[Flags]
public enum BASSFlag
{
    BASS_DEFAULT = 0,
    /// <summary>Same value as BASS_SAMCHAN_STREAM, as in the library.</summary>
    BASS_SAMPLE_MONO = 0x2,
    /// <summary>BASS_SampleGetChannel: make the channel a stream (every channel of this stand-in is one).</summary>
    BASS_SAMCHAN_STREAM = 0x2,
    BASS_SAMPLE_FLOAT = 0x100,
    BASS_MIXER_FILTER = 0x1000,
    BASS_MIXER_END = 0x10000,
    BASS_MIXER_NONSTOP = 0x20000,
    BASS_STREAM_AUTOFREE = 0x40000,
    BASS_STREAM_DECODE = 0x200000,
    BASS_MIXER_NORAMPIN = 0x800000,
}

public enum BASSAttribute
{
    BASS_ATTRIB_VOL = 2,
}

[Flags]
public enum BASSSync
{
    /// <summary>Sync when the channel reaches the byte position given as param.</summary>
    BASS_SYNC_POS = 0,
    /// <summary>The sync is removed after it has been triggered once.</summary>
    BASS_SYNC_ONETIME = unchecked((int)0x80000000),
}

public enum BASSError
{
    BASS_OK = 0,
    BASS_ERROR_HANDLE = 5,
    BASS_ERROR_FORMAT = 6,
    BASS_ERROR_INIT = 8,
    BASS_ERROR_ALREADY = 14,
    BASS_ERROR_ILLTYPE = 19,
    BASS_ERROR_ILLPARAM = 20,
    BASS_ERROR_DEVICE = 23,
    BASS_ERROR_CREATE = 33,
    BASS_ERROR_NOTAVAIL = 37,
    BASS_ERROR_DECODE = 38,
    BASS_ERROR_FILEFORM = 41,
    BASS_ERROR_ENDED = 45,
}

[Flags]
public enum BASSInit
{
    BASS_DEVICE_DEFAULT = 0,
}

/// <summary>Called when a sync set with BASS_ChannelSetSync is triggered.</summary>
public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);

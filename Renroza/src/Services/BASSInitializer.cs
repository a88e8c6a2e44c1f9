using System;
using System.Threading.Tasks;
using Un4seen.Bass;

namespace Renroza.Services;

/// <summary>
/// Opens the default output device for BASS; a failure throws, so the caller can tell the user.
/// </summary>
public class BASSInitializer
{
    public Task InitializeAsync()
    {
        return Task.Run(() =>
        {
            // -1 is the system's default device; 44100 Hz matches the mixers and samples.
            if (!Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero))
            {
                throw new Exception($"BASS initialization failed: {Bass.BASS_ErrorGetCode()}");
            }
        });
    }
}

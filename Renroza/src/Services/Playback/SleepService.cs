/*
 * Keeps the machine and display awake during playback and lets them sleep again afterwards. On
 * Windows it uses the thread execution state, and on macOS an IOKit power assertion; other systems
 * are left untouched. Any exception from the native calls is passed to Report rather than thrown.
 */
using System.Runtime.InteropServices;

namespace Renroza.Services.Playback;

public static class SleepService {
    [Flags]
    public enum EXECUTION_STATE : uint {
        ES_AWAYMODE_REQUIRED = 0x00000040,
        ES_CONTINUOUS = 0x80000000,
        ES_DISPLAY_REQUIRED = 0x00000002,
        ES_SYSTEM_REQUIRED = 0x00000001,
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
    static extern int IOPMAssertionCreateWithName(nint assertionType, uint assertionLevel, nint assertionName, out uint assertionID);
    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
    static extern int IOPMAssertionRelease(uint assertionID);

    const uint kCFStringEncodingUTF8 = 0x08000100;
    const uint kIOPMAssertionLevelOn = 255;
    static uint _assertionID = 0;

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
    private static extern nint CFStringCreateWithCString(nint allocator, string str, uint encoding);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
    private static extern void CFRelease(nint cf);

    public static void Prevent() {
        try {
            if (OperatingSystem.IsWindows()) {
                PreventSleep_Windows();
            }
            else if (OperatingSystem.IsMacOS()) {
                PreventSleep_macOS();
            }
        } catch (Exception e) {
            e.Report();
        }
    }

    public static void Allow() {
        try {
            if (OperatingSystem.IsWindows()) {
                AllowSleep_Windows();
            }
            else if (OperatingSystem.IsMacOS()) {
                AllowSleep_macOS();
            }
        }
        catch (Exception e) {
            e.Report();
        }
    }

    /// <summary>
    /// ES_CONTINUOUS makes these flags persist until the next call, instead of only resetting the
    /// idle timer once.
    /// </summary>
    private static void PreventSleep_Windows() {
        // keep display on + system awake
        SetThreadExecutionState(EXECUTION_STATE.ES_DISPLAY_REQUIRED | EXECUTION_STATE.ES_SYSTEM_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS);
    }

    private static void AllowSleep_Windows() {
        // Remove flags, keeping ES_CONTINUOUS.
        SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
    }

    private static void PreventSleep_macOS() {
        // A nonzero ID means an assertion is already held, so repeated Prevent calls create only
        // one.
        if (_assertionID != 0) 
            return;

        nint reason = CFStringCreateWithCString(IntPtr.Zero, "NoDisplaySleepAssertion", kCFStringEncodingUTF8);
        nint details = CFStringCreateWithCString(IntPtr.Zero, "Notepan Playback", kCFStringEncodingUTF8);
        try {
            // A nonzero result is a failure; the ID is reset to 0 so that a later Prevent retries
            // and Allow has nothing to release.
            int result = IOPMAssertionCreateWithName(reason, kIOPMAssertionLevelOn, details, out _assertionID);
            if (result != 0)
                _assertionID = 0;
        } finally {
            // Both created strings are released in the finally block, whether the assertion call
            // succeeds, fails or throws.
            CFRelease(reason);
            CFRelease(details);
        }
    }

    private static void AllowSleep_macOS() {
        // Releases only an assertion that Prevent created, and zeroes the ID so the next Prevent
        // creates a fresh one.
        if (_assertionID != 0) {
            IOPMAssertionRelease(_assertionID);
            _assertionID = 0;
        }
    }
}

/*
 * Enumerates ding sample variants, implicitly numbered 0 (Ding) to 4 (Fist).
 */
namespace Renroza.Core.Handpans;

public enum EDingSampleType
{
    Ding,
    DingPalmMute,
    DingTonefield,
    DingShoulder,
    Fist
}

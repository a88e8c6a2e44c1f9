/*
 * Four scale kinds, stored as bytes 0 to 3.
 */
namespace Renroza.Core
{
    public enum EScale : byte
    {
        Major,
        Minor,
        HarmonicMinor,
        MelodicMinor,
    }
}

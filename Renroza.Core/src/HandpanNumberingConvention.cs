/*
 * Four ways of numbering handpan notes, stored as bytes 0 to 3.
 */
namespace Renroza.Core
{
    public enum HandpanNumberingConvention : byte
    {
        BForBottom,
        LowestToHighest,
        LowestToHighest_DForDing,
        TopThenBottom
    }
}

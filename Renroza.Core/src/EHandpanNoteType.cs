/*
 * Seven byte-backed categories; several parts can share one category.
 */
namespace Renroza.Core
{
    /// Categorization of HandpanParts
    public enum EHandpanNoteType : byte
    {
        CircleNote, MutantNote, BottomNote, DingDome, DingTonefield, Fist, TakSlap
    }
}

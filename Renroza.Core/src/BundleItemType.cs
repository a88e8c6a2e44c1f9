/*
 * Four kinds of bundle item, stored as bytes 0 to 3.
 */
namespace Renroza.Core
{
    public enum BundleItemType : byte
    {
        Bundle, Section, Subsection, Tablature
    }
}

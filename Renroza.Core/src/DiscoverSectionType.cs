/*
 * Kinds of section shown on the discover screen, numbered from 0.
 */
namespace Renroza.Core
{
    public enum DiscoverSectionType
    {
        Tablatures,
        Artists,
        Authors,
        Categories,
        Scales,
        Difficulty
    }
}

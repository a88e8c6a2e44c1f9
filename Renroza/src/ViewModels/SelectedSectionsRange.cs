/*
 * An inclusive range of `Sections` list positions, from the first selected entry to the last.
 */
namespace Renroza.ViewModels;

public class SelectedSectionsRange
{
    public int FromIndex;

    public int ToIndex;
}

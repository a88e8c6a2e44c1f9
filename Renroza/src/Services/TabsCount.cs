/*
 * Holds two tab counts, one for non-deleted tabs and one for deleted tabs.
 */
namespace Renroza.Services;

public class TabsCount
{
    public int NonDeleted;
    public int Deleted;
}

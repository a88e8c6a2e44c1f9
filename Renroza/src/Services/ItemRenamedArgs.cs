/*
 * Carries the id of a renamed item and its new name.
 */
namespace Renroza.Services;

public class ItemRenamedArgs
{
    public string Id;
    public string NewName;
}

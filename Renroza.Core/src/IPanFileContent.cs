/*
 * Lets any pan file content be handled through its settable name.
 */
namespace Renroza.Core
{
    public interface IPanFileContent
    {
        string Name { get; set; }
    }
}

using System.Text.Json;
using Renroza.Core.API;
using Renroza.Services.DAL;

namespace Renroza.Services.TabLibrary;

/// <summary>
/// Tracks which tablatures have not been seen yet.
/// </summary>
public interface INewTablaturesStore
{
    /// <summary>
    /// True for a tablature id that has not yet been passed to MarkAsSeen.
    /// </summary>
    bool IsNew(string tablatureId);
    void MarkAsSeen(string tablatureId);
}

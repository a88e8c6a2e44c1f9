using System.Threading.Tasks;

namespace Renroza.Services;

/// <summary>
/// Puts text on the system clipboard.
/// </summary>
public interface IClipboard
{
    Task CopyAsync(string text);
}

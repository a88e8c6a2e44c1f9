/*
 * Implements IClipboard by writing text to the clipboard of the Avalonia TopLevel passed to the
 * constructor.
 */
using Avalonia.Controls;
using System.Threading.Tasks;

namespace Renroza.Services;

public class AvaloniaClipboard : IClipboard
{
    TopLevel _topLevel;

    public AvaloniaClipboard(TopLevel _topLevel)
    {
        this._topLevel = _topLevel;
    }

    public async Task CopyAsync(string text)
    {
        await _topLevel.Clipboard.SetTextAsync(text);
    }
}

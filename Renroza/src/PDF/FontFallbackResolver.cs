/*
 * Picks a typeface that can draw a given Unicode codepoint. The primary typeface wins when it has
 * a nonzero glyph for it; otherwise the default SkiaSharp font manager is asked, and the answer is
 * cached per codepoint.
 */
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Renroza.PDF;

public class FontFallbackResolver(SKTypeface primaryTypeface)
{
    private readonly SKTypeface _primaryTypeface = primaryTypeface;
    private readonly SKFontManager _fontManager = SKFontManager.Default;
    private readonly Dictionary<int, SKTypeface> _fallbackCache = [];

    public SKTypeface GetTypefaceForCodepoint(int codepoint)
    {
        // Check primary first
        if (_primaryTypeface.GetGlyphs(char.ConvertFromUtf32(codepoint)).Any(g => g != 0))
        {
            return _primaryTypeface;
        }

        // Return cached fallback if exists
        if (_fallbackCache.TryGetValue(codepoint, out SKTypeface tf))
        {   
            return tf;
        }

        // Find system fallback
        SKTypeface fallback = _fontManager.MatchCharacter(codepoint) ?? _primaryTypeface;
        // Stores the primary too when MatchCharacter finds nothing, so codepoints no installed
        // font covers skip the system lookup on later calls.
        _fallbackCache[codepoint] = fallback;
        return fallback;
    }
}

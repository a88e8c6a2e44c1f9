/*
 * Shows text with <b>…</b> markup in bold. Whenever Text changes, a class-wide handler rebuilds
 * Inlines: ParseText splits the string into plain and bold runs, and these replace the previous
 * runs.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using System.Text.RegularExpressions;

namespace Renroza.Views;

public class NotepanTextBlock : TextBlock
{
    static NotepanTextBlock()
    {
        // Registering in the static constructor attaches the handler once for the type, covering
        // every instance.
        TextProperty.Changed.AddClassHandler<NotepanTextBlock>((s, e) => s.TextChanged());
    }

    void TextChanged()
    {
        var inlines = ParseText(Text);

        Inlines.Clear();

        foreach (var inline in inlines)
            Inlines.Add(inline);
    }

    /// <summary>
    /// The lazy ".*?" makes "&lt;b&gt;a&lt;/b&gt; x &lt;b&gt;c&lt;/b&gt;" give two bold runs
    /// instead of one spanning " x ". An unclosed "&lt;b&gt;" stays literal text.
    /// </summary>
    private static readonly Regex BoldRegex = new Regex(@"<b>(.*?)</b>", RegexOptions.Singleline); // RegexOptions.Singleline (/s) since . don't match new lines by default

    IEnumerable<Inline> ParseText(string text)
    {
        var result = new List<Inline>();
        if (string.IsNullOrEmpty(text))
            return result;
        int lastPos = 0;

        foreach (Match match in BoldRegex.Matches(text))
        {
            // add un-highlighted text before match
            if (match.Index > lastPos)
            {
                var unhighlightedBefore = text.Substring(lastPos, match.Index - lastPos);
                result.Add(new Run(unhighlightedBefore));
            }

            var highlightedText = match.Groups[1].Value;
            result.Add(new Run(highlightedText) { FontWeight = FontWeight.Bold });

            // For "ab<b>cd</b>e" the match starts at 2 with length 9, so lastPos becomes 11 and
            // "e" is left for the trailing plain run.
            lastPos = match.Index + match.Length;
        }

        // add rest of string after last match
        if (lastPos < text.Length)
        {
            var unhighlightedAfter = text.Substring(lastPos);
            result.Add(new Run(unhighlightedAfter));
        }

        return result;
    }
}

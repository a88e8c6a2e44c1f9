using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Layout;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renroza.Views;
/// <summary>
/// Rebuilds Inlines from Text on every change, turning each http or https address into a
/// HyperlinkButton and the rest into Runs.
/// </summary>
public class HyperlinkTextBlock : TextBlock
{
    // Regular expression to detect URLs
    private static readonly Regex UrlRegex = new (@"(https?://[^\s]+)");

    #region Methods

    static HyperlinkTextBlock()
    {
        // A class handler runs for every instance, so any Text set, including the first, replaces
        // the inlines.
        TextProperty.Changed.AddClassHandler<HyperlinkTextBlock>((s, e) => s.TextChanged());
    }

    public HyperlinkTextBlock()
    {
        TextWrapping = TextWrapping.Wrap;
        FontSize = 15;
    }

    private void TextChanged()
    {
        var inlines = ParseText(Text);
        Inlines.Clear();
        foreach (var element in inlines)
        {
            Inlines.Add(element);
        }
    }

    /// <summary>
    /// Parses the text to find URLs and convert them into hyperlinks
    /// </summary>
    /// <param name="text">Input text</param>
    /// <returns>Collection of inline elements</returns>
    public IEnumerable<Inline> ParseText(string text)
    {
        var inlines = new List<Inline>();
        
        // Null or empty text gives no inlines, so TextChanged leaves the block empty.
        if (string.IsNullOrEmpty(text))
            return inlines;
            
        // Split the text at URLs
        var parts = UrlRegex.Split(text);
        
        // Characters that should not be included in the URL
        // Extended list of terminal characters
        char[] terminalChars = { '.', ',', ';', ':', ')', ']', '}', '!', '?' };
        
        foreach (var part in parts)
        {
            if (UrlRegex.IsMatch(part))
            {
                // Process special characters from the end of the URL
                int endIndex = part.Length;
                while (endIndex > 0 && terminalChars.Contains(part[endIndex - 1]))
                {
                    endIndex--;
                }
                
                string url = part.Substring(0, endIndex);
                string trailingChars = part.Substring(endIndex);
                
                // new Uri throws for a malformed address. The whole part, trailing characters
                // included, then falls back to plain text.
                try
                {
                    // URL found, create a hyperlink
                    var hyperlink = new HyperlinkButton
                    {
                        Content = url,
                        NavigateUri = new Uri(url),
                        Padding = new Thickness(0, -5, 0, -2),
                        ClipToBounds = false,
                        MinHeight = 0.0d,
                        CornerRadius = new CornerRadius(2),
                        FontSize = 15,
                        VerticalAlignment = VerticalAlignment.Bottom,
                    };
                    
                    // The negative padding and TextBottom baseline keep the button's text in line
                    // with the surrounding runs.
                    inlines.Add(new InlineUIContainer(hyperlink) { BaselineAlignment = BaselineAlignment.TextBottom});

                    // Add the trailing characters as regular text
                    if (!string.IsNullOrEmpty(trailingChars))
                    {
                        inlines.Add(new Run(trailingChars));
                    }
                }
                catch (Exception)
                {
                    // If URL is invalid, treat it as normal text
                    inlines.Add(new Run(part));
                }
            }
            else
            {
                // Normal text
                inlines.Add(new Run(part));
            }
        }

        return inlines;
    }
    #endregion
}

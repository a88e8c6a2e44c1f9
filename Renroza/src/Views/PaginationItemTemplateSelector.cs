/*
 * Picks an Avalonia view per pagination item, matching any PaginationItem and building it from a
 * template keyed by its subtype.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using System;
using System.Collections.Generic;
using Renroza.ViewModels;

namespace Renroza.Views;

public class PaginationItemTemplateSelector : IDataTemplate
{
    /// <summary>
    /// Filled from the selector's XAML content, it must hold "page" and "separator" entries, or the
    /// indexer throws KeyNotFoundException.
    /// </summary>
    [Content]
    public Dictionary<string, IDataTemplate> Templates { get; } = new();

    public bool Match(object? data)
    {
        return data is PaginationItem;
    }

    Control? ITemplate<object?, Control?>.Build(object? param)
    {
        if (param is PaginationPage)
            return Templates["page"].Build(param);
        if (param is PaginationSeparator)
            return Templates["separator"].Build(param);

        // Reached by any PaginationItem that is neither subtype, since Match accepted it.
        throw new NotImplementedException(nameof(param));
    }
}

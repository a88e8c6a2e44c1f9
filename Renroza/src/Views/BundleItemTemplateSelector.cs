/*
 * Picks a tree template for each bundle item view model by turning its item type into a string key
 * and looking that key up in a dictionary filled from markup; both building and child lookup go
 * through that entry.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;
using Renroza.Core;
using Renroza.ViewModels;
using System;
using System.Collections.Generic;

namespace Renroza.Views;

public class BundleItemTemplateSelector : ITreeDataTemplate
{
    /// <summary>
    /// Markup children fill this dictionary by key, and each item type in use needs an entry
    /// because lookups throw otherwise.
    /// </summary>
    [Content]
    public Dictionary<string, ITreeDataTemplate> Templates { get; } = new Dictionary<string, ITreeDataTemplate>();

    public Control Build(object param)
    {
        var key = GetKey(param);
        if (!Templates.ContainsKey(key))
            throw new NotImplementedException(key);
            
        return Templates[key].Build(param);
    }

    public bool Match(object data)
    {
        return data is BundleItemViewModel;
    }

    public InstancedBinding? ItemsSelector(object item)
    {
        if (item is BundleItemViewModel vm)
        {
            if (vm.Items is null)
                return null;

            // Tablature items stay leaves here: they get no child binding even when Items is not
            // null.
            if (vm.ItemType == BundleItemType.Tablature)
                return null;

            var key = GetKey(item);
            if (!Templates.ContainsKey(key))
                throw new NotImplementedException(key);

            // The entry for this key must be a TreeDataTemplate, or the cast throws.
            return ((TreeDataTemplate)Templates[key]).ItemsSelector(item);
        }

        return null;
    }

    private string GetKey(object param) => param is BundleItemViewModel vm ? vm.ItemType switch
    {
        BundleItemType.Section => "section",
        BundleItemType.Subsection => "subsection",
        BundleItemType.Tablature => "tablature",
        _ => ""
    } : "";
}

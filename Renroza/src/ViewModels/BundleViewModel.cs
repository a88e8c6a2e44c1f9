/*
 * Root node of the bundle tree; it adds an author and builds a file name from author and name.
 */
using System;
using Renroza.Core;
using Renroza.Localization;
using Renroza.ViewModels;

namespace Renroza.ViewModels;

public class BundleViewModel : BundleItemViewModel
{
    private string _author;

    public string Author
    {
        get => _author;
        set
        {
            if (string.Equals(_author, value, StringComparison.Ordinal)) return;
            _author = value;
            OnPropertyChanged();
        }
    }

    public BundleViewModel(string author, string name)
    {
        ItemType = BundleItemType.Bundle;
        Name = name;
        Author = author;
    }

    /// <summary>
    /// Returns only Name when Author is null, blank or equal to the localized default author.
    /// Otherwise it joins the two, e.g. "Sample Studio" and "Demo Course" give "Sample Studio -
    /// Demo Course".
    /// </summary>
    public string GetFileName()
    {
        if (string.IsNullOrEmpty(Author?.Trim()) || string.Equals(Editor.Bundle_DefaultAuthor, Author))
            return Name;
        return Author + " - " + Name;
    }
}

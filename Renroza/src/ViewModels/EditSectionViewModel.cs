/*
 * Holds section and subsection names for an editing dialog. Each property raises a change
 * notification only when its value changes by ordinal comparison.
 */
using System;

namespace Renroza.ViewModels;

public class EditSectionViewModel : BaseViewModel, IDialogContent
{
    private string _section;
    private string _subsection;

    public string Section
    {
        get => _section;
        set
        {
            if (string.Equals(_section, value, StringComparison.Ordinal)) return;
            _section = value;
            OnPropertyChanged();
        }
    }

    public string Subsection
    {
        get => _subsection;
        set
        {
            if (string.Equals(_subsection, value, StringComparison.Ordinal)) return;
            _subsection = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Leaves both names null.
    /// </summary>
    public EditSectionViewModel()
    {
    }

    /// <summary>
    /// Assigns through the setters, so each non-null value raises a notification.
    /// </summary>
    public EditSectionViewModel(string section, string subsection)
    {
        Section = section;
        Subsection = subsection;
    }
}

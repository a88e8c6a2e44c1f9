/*
 * Holds the text of one annotation for a dialog. The constructor seeds it with the current
 * annotation, and the setter raises a change notification only when the text differs by ordinal
 * comparison.
 */
using System;

namespace Renroza.ViewModels;

public class AnnotationViewModel : BaseViewModel, IDialogContent
{
    private string _annotation;

    public string Annotation
    {
        get => _annotation;
        set
        {
            if (string.Equals(_annotation, value, StringComparison.Ordinal)) return;
            _annotation = value;
            OnPropertyChanged();
        }
    }

    public AnnotationViewModel(string currentAnnotation)
    {
        Annotation = currentAnnotation;
    }
}

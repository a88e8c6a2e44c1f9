using Renroza.ViewModels;

namespace Renroza.UndoRedo;

/// <summary>
/// Sets the annotation written above the selected subdivision; null removes it.
/// </summary>
public class AnnotationCommand : UndoableCommand
{
    public string NewAnnotation;

    private string _previousAnnotation;

    public override TryExecuteResult TryExecute()
    {
        _previousAnnotation = SelectedSubdivision.Annotation;
        // The same text again changes nothing and fails.
        if (string.Equals(_previousAnnotation, NewAnnotation, System.StringComparison.Ordinal))
        {
            return Fail();
        }
        return new TryExecuteResult(success: true, Execute());
    }

    public override Selection Execute()
    {
        return SetAnnotation(NewAnnotation);
    }

    public override Selection Unexecute()
    {
        return SetAnnotation(_previousAnnotation);
    }

    private Selection SetAnnotation(string annotation)
    {
        SelectedSubdivision.Annotation = annotation;
        Tablature.RedrawAnnotation = new Vector3(SelectedBarIndex, SelectedSubdivisionIndex);
        return Selection;
    }
}

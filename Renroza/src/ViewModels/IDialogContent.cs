namespace Renroza.ViewModels;

/// <summary>
/// Content shown inside a dialog window. OK closes the dialog only when HasError() is false; the
/// dialog disposes its content when it is disposed.
/// </summary>
public interface IDialogContent
{
    bool HasError() => false;

    void Dispose()
    {
    }
}

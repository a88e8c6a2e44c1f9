namespace Renroza.Views;

/// <summary>
/// Marks the control that takes the focus when an EditableName inside it ends renaming.
/// </summary>
public interface IEditableNameFocusFallback
{
}

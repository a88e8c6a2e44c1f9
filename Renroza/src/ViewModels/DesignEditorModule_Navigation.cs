/*
 * Navigation module that receives its editor through the constructor; nothing here calls Init.
 */
namespace Renroza.ViewModels;

public class DesignEditorModule_Navigation : EditorModule_Navigation
{
    public DesignEditorModule_Navigation(TablatureEditorViewModel editor)
    {
        Editor = editor;
    }
}

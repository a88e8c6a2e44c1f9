/*
 * Design-time tablature item that gets a manager and builds the full editing menu on construction.
 */
namespace Renroza.ViewModels;

public class DesignBundleTablatureViewModel : BundleTablatureViewModel
{
    public DesignBundleTablatureViewModel(EditorModule_BundleManager manager, string name)
        : base(name)
    {
        Manager = manager;
        BuildMenu(true);
    }
}

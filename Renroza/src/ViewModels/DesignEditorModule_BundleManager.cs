/*
 * Supplies a bundle manager for design views in which only bundle creation is wired to real logic
 * and every other command is a DummyCommand. Selecting a tablature item records it without passing
 * it to the editor.
 */
using Renroza.Core.Services;

namespace Renroza.ViewModels
{
    public class DesignEditorModule_BundleManager : EditorModule_BundleManager
    {
        public DesignEditorModule_BundleManager(TablatureEditorViewModel editor)
        {
            Editor = editor;
            // CreateBundle is the only handler hooked up, so it is the one action that does real
            // work here.
            CreateBundleCommand = new RelayCommand(CreateBundle);
            EditBundleInfoCommand = new DummyCommand();
            AddExistingTablatureCommand = new DummyCommand();
            AddTablatureCommand = new DummyCommand();
            AddSectionCommand = new DummyCommand();
            DeleteItemCommand = new DummyCommand();
            ResetCommand = new DummyCommand();
            EditLinkCommand = new DummyCommand();
            SaveAsCommand = new DummyCommand();
            RenameCommand = new DummyCommand();
        }

        protected override void SelectedItemChanged()
        {
            // A null selection or any item that is not a BundleTablatureViewModel fails this
            // pattern match and is ignored.
            if (SelectedItem is BundleTablatureViewModel tabItemVm)
            {
                // Design-only: just set the tablature
                SetSelectedTablature(tabItemVm, setOnEditor: false);
            }
        }
    }
}

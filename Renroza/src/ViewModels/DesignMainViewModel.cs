/*
 * Fills the main view with sample data for design-time previews. The constructor shows a sample
 * home page, opens four sample tablature editors and selects the first. It wires commands to local
 * handlers or to no-op DummyCommand instances. CreateNew and CloseTablature keep OpenEditors and
 * SelectedEditor in step, and closing the last editor falls back to the home page.
 */
using Renroza.Core;
using System;
using System.Linq;

namespace Renroza.ViewModels;
public class DesignMainViewModel : MainViewModel
{
    public DesignMainViewModel() : base()
    {
        _home = new DesignHomeViewModel();
        HomeItemSelected = true;
        ShowTitleBar = true;
        SelectedEditor = null;
        Content = _home;

        for (int i = 0; i < 4; i++)
        {
            var fileInfo = GetNewFile();
            var editor = new DesignTablatureEditorViewModel()
            {
                FileInfo = fileInfo
            };
            OpenEditors.Add(editor);
        }

        SelectedEditor = OpenEditors.FirstOrDefault();
        CreateNewCommand = new RelayCommand(CreateNew);
        CloseTablatureCommand = new RelayCommand(CloseTablature);
        HomeCommand = new RelayCommand(ShowHomePage);
        PremiumCommand = new DummyCommand();
        // The trial length 30 is filled into the localized side-menu format string.
        PremiumText = string.Format(Core.Localization.UserAccount.SideMenu_StartTrial, 30);
        // Closing the promotion only clears PromotionText and leaves every other state unchanged.
        ClosePromotionCommand = new RelayCommand(() => PromotionText = string.Empty);
        GetPromotionCommand = new DummyCommand();
    }

    private void CreateNew(object parameter)
    {
        var fileInfo = GetNewFile();
        var editor = new DesignTablatureEditorViewModel()
        {
            FileInfo = fileInfo
        };
        OpenEditors.Add(editor);
        SelectedEditor = editor;
    }

    private void CloseTablature(object parameter)
    {
        if (parameter is TablatureEditorViewModel viewModel)
        {
            if (OpenEditors.Count == 1)
            {
                OpenEditors.Remove(viewModel);
                HomeItemSelected = true;
                Content = _home;
                SelectedEditor = null;
            }
            else
            {
                // The index is clamped to the last position that will exist after removal. With
                // four editors, closing index 3 selects index 2, while closing index 1 selects the
                // editor that shifts down into index 1.
                var index = Math.Clamp(OpenEditors.IndexOf(viewModel), 0, OpenEditors.Count - 2);
                OpenEditors.Remove(viewModel);
                SelectedEditor = OpenEditors[index];
            }
        }
    }

    /// <summary>
    /// Each call returns a new instance, so every sample editor gets its own generated Id even
    /// though name and source match.
    /// </summary>
    private OpenFileInfo GetNewFile()
    {
        return new OpenFileInfo()
        {
            FileSource = OpenFileSource.LocalFile,
            RelevantId = "qmfgkjsdfm",
            FileName = "When the Wind Talks - Ilse Varno",
            HasChangesToSave = true
        };
    }
}

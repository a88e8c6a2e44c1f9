/*
 * Gives the editor settings fixed starting values without a settings store or audio engine,
 * choosing the first entry of each list.
 */
using System.Linq;

namespace Renroza.ViewModels;

public class DesignEditorSettingsViewModel : EditorSettingsViewModel
{
    public DesignEditorSettingsViewModel()
    {
        MetronomeTickSound = "Classic";
        MetronomeVolume = 50;
        CountdownOnEachLoop = false;
        CountdownDuration = CountdownDurations[0];
        SelectedNotationConvention = NotationConventions.First();
        SelectedNumberingConvention = NumberingConventions.First();
        Color_Default = true;
    }
}

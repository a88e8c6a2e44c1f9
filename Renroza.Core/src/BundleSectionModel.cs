/*
 * A named node of a bundle tree whose Items hold nested sections and tablature entries.
 * ForEachLesson walks the tree depth first in list order, and ForEachTablature uses it to pass
 * each entry's tablature to a callback.
 */
namespace Renroza.Core;

public class BundleSectionModel
{
    public string Name { get; set; }
    public BundleItemType ItemType { get; set; }
    public List<BundleSectionModel> Items { get; set; }

    public void ForEachTablature(Action<TablatureModel> action)
    {
        ForEachLesson(lesson => action.Invoke(lesson.Tablature));
    }
    
    public void ForEachLesson(Action<BundleFileModel> action)
    {
        // A node without Items counts as empty, which ends the recursion on that branch.
        if (Items == null)
        {
            return;
        }
        
        foreach (var item in Items)
        {
            // Entries are passed to the action and never descended into, even though they inherit
            // Items.
            if (item is BundleFileModel lesson)
            {
                action.Invoke(lesson);
            }
            else
            {
                item.ForEachLesson(action);
            }
        }
    }
}

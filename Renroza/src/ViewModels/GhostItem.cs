using Renroza.Localization;

namespace Renroza.ViewModels;

/// <summary>
/// The label that follows the pointer while files are dragged: how many are moved.
/// </summary>
public class GhostItem : BaseViewModel
{
    private int _count;
    public int Count
    {
        get => _count;
        set => Set(ref _count, value);
    }

    private string _text = "";
    public string Text
    {
        get => _text;
        set => Set(ref _text, value);
    }

    public void Show(int count)
    {
        Count = count;
        Text = count == 1
            ? MyTabs.GhostItem_OneTablature
            : string.Format(MyTabs.GhostItem_Tablatures, count);
    }
}

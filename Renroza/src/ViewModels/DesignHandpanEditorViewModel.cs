/*
 * Design-time handpan editor that fills the numbering choices, picks the first one, renumbers when
 * the choice changes and loads a design handpan.
 */
namespace Renroza.ViewModels;

public class DesignHandpanEditorViewModel : HandpanEditorViewModel
{
    public DesignHandpanEditorViewModel() : base()
    {
        NumberingConventions = NumberingConventionItem.GetItems();
        SelectedNumberingConvention = NumberingConventions[0];
        
        AddValueChangedHandler(nameof(SelectedNumberingConvention), UpdateNumbering);
        
        Initialize(new DesignHandpanViewModel(), true);
    }
}

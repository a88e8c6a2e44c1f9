/*
 * Design-time tempo dialog that shows the remove option.
 */
namespace Renroza.ViewModels;

public class DesignEditTempoViewModel : EditTempoViewModel
{
    public DesignEditTempoViewModel()
    {
        ShowRemoveOption = true;
    }
}

/*
 * Maps clicks on the personal and catalog headers of a HandpanCollectionView's side menu to a new
 * SideMenuState, which each handler writes back through the view's SideMenuState property.
 * DefaultSideMenuStateHandler holds the view reference and supplies virtual transitions, and
 * TestSideMenuStateHandler overrides both with a different table. The next state depends on the
 * current state, plus IsCatalogExpanded from PersonalThenCatalog and, in the test variant, a grid
 * row's sizing; a state with no case leaves SideMenuState unchanged.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Styling;
using Avalonia.Input;
using Avalonia.Interactivity;
using Renroza.ViewModels;

namespace Renroza.Views;

public class TestSideMenuStateHandler : DefaultSideMenuStateHandler
{
    public TestSideMenuStateHandler(HandpanCollectionView view) : base(view)
    {
    }

    /// <summary>
    /// Unlike the default, the personal header sends PersonalHandpansExpanded to CatalogExpanded
    /// rather than BothCollapsed, and sends CatalogExpanded to PersonalThenCatalog rather than
    /// BothExpanded.
    /// </summary>
    public override void PersonalHeaderClicked()
    {
        switch (_view.SideMenuState)
        {
            case SideMenuState.PersonalThenCatalog:
                _view.SideMenuState = SideMenuState.CatalogExpanded;
                break;

            case SideMenuState.CatalogExpanded:
                _view.SideMenuState = SideMenuState.PersonalThenCatalog;
                break;

            case SideMenuState.BothExpanded:
                _view.SideMenuState = SideMenuState.CatalogExpanded;
                break;

            case SideMenuState.PersonalHandpansExpanded:
                _view.SideMenuState = SideMenuState.CatalogExpanded;
                break;

            case SideMenuState.BothCollapsed:
                _view.SideMenuState = SideMenuState.PersonalHandpansExpanded;
                break;
        }
    }

    public override void CatalogHeaderClicked()
    {
        switch (_view.SideMenuState)
        {
            case SideMenuState.PersonalThenCatalog:
                // The false branch differs from the default, giving CatalogExpanded where the
                // default gives BothExpanded.
                _view.SideMenuState = _view.IsCatalogExpanded ? SideMenuState.PersonalHandpansExpanded : SideMenuState.CatalogExpanded;
                break;

            case SideMenuState.PersonalHandpansExpanded:
                // Index 6 is the seventh row definition of the view's sideMenuGrid: a star-sized
                // height there gives PersonalThenCatalog, and any other sizing gives
                // CatalogExpanded.
                if (_view.sideMenuGrid.RowDefinitions[6].Height.IsStar)
                {
                    _view.SideMenuState = SideMenuState.PersonalThenCatalog;
                }
                else
                {
                    _view.SideMenuState = SideMenuState.CatalogExpanded;
                }
                break;

            case SideMenuState.BothExpanded:
                _view.SideMenuState = SideMenuState.PersonalHandpansExpanded;
                break;

            case SideMenuState.CatalogExpanded:
                _view.SideMenuState = SideMenuState.BothCollapsed;
                break;

            case SideMenuState.BothCollapsed:
                _view.SideMenuState = SideMenuState.CatalogExpanded;
                break;
        }
    }
}

/// <summary>
/// On the four plain states each header flips only its own half of the state; for example the
/// catalog header turns PersonalHandpansExpanded into BothExpanded, and BothExpanded back into
/// PersonalHandpansExpanded.
/// </summary>
public class DefaultSideMenuStateHandler
{
    /// <summary>
    /// Protected so that overrides read and assign the same view's state; it is set once in the
    /// constructor.
    /// </summary>
    protected HandpanCollectionView _view;

    public DefaultSideMenuStateHandler(HandpanCollectionView view)
    {
        _view = view;
    }

    public virtual void PersonalHeaderClicked()
    {
        switch (_view.SideMenuState)
        {
            case SideMenuState.PersonalThenCatalog:
                // PersonalThenCatalog is resolved by IsCatalogExpanded: true gives CatalogExpanded
                // and false gives BothCollapsed.
                _view.SideMenuState = _view.IsCatalogExpanded ? SideMenuState.CatalogExpanded : SideMenuState.BothCollapsed;
                break;

            case SideMenuState.PersonalHandpansExpanded:
                _view.SideMenuState = SideMenuState.BothCollapsed;
                break;

            case SideMenuState.CatalogExpanded:
                _view.SideMenuState = SideMenuState.BothExpanded;
                break;

            case SideMenuState.BothExpanded:
                _view.SideMenuState = SideMenuState.CatalogExpanded;
                break;

            case SideMenuState.BothCollapsed:
                _view.SideMenuState = SideMenuState.PersonalHandpansExpanded;
                break;
        }
    }

    public virtual void CatalogHeaderClicked()
    {
        switch (_view.SideMenuState)
        {
            case SideMenuState.PersonalThenCatalog:
                // IsCatalogExpanded true gives PersonalHandpansExpanded and false gives
                // BothExpanded.
                _view.SideMenuState = _view.IsCatalogExpanded ? SideMenuState.PersonalHandpansExpanded : SideMenuState.BothExpanded;
                break;

            case SideMenuState.PersonalHandpansExpanded:
                _view.SideMenuState = SideMenuState.BothExpanded;
                break;

            case SideMenuState.CatalogExpanded:
                _view.SideMenuState = SideMenuState.BothCollapsed;
                break;

            case SideMenuState.BothExpanded:
                _view.SideMenuState = SideMenuState.PersonalHandpansExpanded;
                break;

            case SideMenuState.BothCollapsed:
                _view.SideMenuState = SideMenuState.CatalogExpanded;
                break;
        }
    }
}

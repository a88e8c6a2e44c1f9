/*
 * Supplies design-time versions of the handpan collection view model. One fills every command with
 * a DummyCommand and adds sample personal and catalog handpans, a selected numbering convention, a
 * handpan, a chord chart and dialog texts. The other shows the empty state, with a create command,
 * the empty-collection content and both message flags turned on. The first overrides the
 * selection-change hooks with empty bodies.
 */
namespace Renroza.ViewModels;

public class DesignHandpanCollectionViewModel : HandpanCollectionViewModel
{
    public DesignHandpanCollectionViewModel()
    {
        CreateHandpanCommand = new DummyCommand();
        EditHandpanCommand = new DummyCommand();
        DuplicateHandpanCommand = new DummyCommand();
        SaveOrDeleteHandpanCommand = new DummyCommand();

        UploadNewCatalogHandpanCommand = new DummyCommand();
        UploadCurrentCatalogHandpanCommand = new DummyCommand();
        UpdateCatalogHandpanCommand = new DummyCommand();
        DeleteCatalogHandpanCommand = new DummyCommand();

        TuneDownCommand = new DummyCommand();
        TuneUpCommand = new DummyCommand();
        
        PersonalHandpans =
        [
            new DesignUserHandpanItemViewModel("F# Kurd 20"),
            new DesignUserHandpanItemViewModel("C# Annaziska 9"),
            new DesignUserHandpanItemViewModel("F Low Pygmy 19"),
            new DesignUserHandpanItemViewModel("D Kurd 18"),
            new DesignUserHandpanItemViewModel("E sabye 12")
        ];

        CatalogHandpans = new System.Collections.ObjectModel.ObservableCollection<CatalogHandpanItemViewModel>
        {
            new DesignCatalogHandpanItemViewModel("F# Low Pygmy 21", "Low Pygmy"),
            new DesignCatalogHandpanItemViewModel("C# Pygmy 16", "Low Pygmy"),
            new DesignCatalogHandpanItemViewModel("D Kurd 9", "Kurd / Annaziska"),
            new DesignCatalogHandpanItemViewModel("D Kurd 15", "Kurd / Annaziska"),
            new DesignCatalogHandpanItemViewModel("C# Annaziska 9", "Kurd / Annaziska"),
            new DesignCatalogHandpanItemViewModel("E Amara 20", "Amara / Celtic minor"),
        };

        // The first numbering convention is selected so the designer shows a chosen value.
        SelectedNumberingConvention = NumberingConventions[0];

        // Picks the first sample entry, or null if the list were empty.
        SelectedPersonalHandpan = PersonalHandpans.FirstOrDefault();

        SelectedHandpan = new DesignHandpanViewModel();
        ChordChart = new DesignChordChartViewModel();
        
        OkButtonText = Localization.Editor.Overlay_CreateTrack_CTA;
        Title = Localization.Editor.Handpan_SelectHandpan;
    }

    /// <summary>
    /// Empty, replacing the base reaction to personal handpan selection.
    /// </summary>
    protected override void OnSelectedPersonalHandpanChanged()
    {
    }

    /// <summary>
    /// Empty, replacing the base reaction to catalog handpan selection.
    /// </summary>
    protected override void OnSelectedCatalogHandpanChanged()
    {
    }
}

public class DesignHandpanCollectionViewModel_NoContent : HandpanCollectionViewModel
{
    public DesignHandpanCollectionViewModel_NoContent()
    {
        CreateHandpanCommand = new DummyCommand();

        // Gives the empty-collection content the create command so its action has a target.
        NoContent.EmptyHandpanCollection(CreateHandpanCommand);

        // Both flags are turned on so the designer shows the no-handpan message and the catalog
        // error together.
        ShowNoPersonalHandpanMessage = true;
        ShowCatalogErrorMessage = true;
    }
}

namespace Renroza.Localization;

/// <summary>
/// Strongly typed access to the Handpan strings (Handpan.resx).
/// </summary>
public class Handpan
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Localization.Handpan", typeof(Handpan).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string ChordChart_NoChords => ResourceManager.GetString("ChordChart_NoChords", Culture)!;
    public static string ChordChart_ShowIntervals => ResourceManager.GetString("ChordChart_ShowIntervals", Culture)!;
    public static string ChordChart_Title => ResourceManager.GetString("ChordChart_Title", Culture)!;
    public static string Collection_Admin_Delete => ResourceManager.GetString("Collection_Admin_Delete", Culture)!;
    public static string Collection_Admin_Update => ResourceManager.GetString("Collection_Admin_Update", Culture)!;
    public static string Collection_Admin_UploadCurrent => ResourceManager.GetString("Collection_Admin_UploadCurrent", Culture)!;
    public static string Collection_Admin_UploadNew => ResourceManager.GetString("Collection_Admin_UploadNew", Culture)!;
    public static string Collection_Catalog => ResourceManager.GetString("Collection_Catalog", Culture)!;
    public static string Collection_CatalogError => ResourceManager.GetString("Collection_CatalogError", Culture)!;
    public static string Collection_Create => ResourceManager.GetString("Collection_Create", Culture)!;
    public static string Collection_CustomNumbering => ResourceManager.GetString("Collection_CustomNumbering", Culture)!;
    public static string Collection_FirstNoteCentered => ResourceManager.GetString("Collection_FirstNoteCentered", Culture)!;
    public static string Collection_Message_AddedToMyHandpans => ResourceManager.GetString("Collection_Message_AddedToMyHandpans", Culture)!;
    public static string Collection_Message_AlreadyExists => ResourceManager.GetString("Collection_Message_AlreadyExists", Culture)!;
    public static string Collection_Message_ChangesSaved => ResourceManager.GetString("Collection_Message_ChangesSaved", Culture)!;
    public static string Collection_Message_Duplicated => ResourceManager.GetString("Collection_Message_Duplicated", Culture)!;
    public static string Collection_Message_RemovedFromMyHandpans => ResourceManager.GetString("Collection_Message_RemovedFromMyHandpans", Culture)!;
    public static string Collection_MyHandpans => ResourceManager.GetString("Collection_MyHandpans", Culture)!;
    public static string Collection_NoPersonalHandpans => ResourceManager.GetString("Collection_NoPersonalHandpans", Culture)!;
    public static string Collection_NumberingConvention => ResourceManager.GetString("Collection_NumberingConvention", Culture)!;
    public static string Collection_RemoveFromMyHandpans => ResourceManager.GetString("Collection_RemoveFromMyHandpans", Culture)!;
    public static string Collection_SaveToMyHandpans => ResourceManager.GetString("Collection_SaveToMyHandpans", Culture)!;
    public static string EditNote_Dings => ResourceManager.GetString("EditNote_Dings", Culture)!;
    public static string EditNote_Notes => ResourceManager.GetString("EditNote_Notes", Culture)!;
    public static string Editor_AddBottomNote => ResourceManager.GetString("Editor_AddBottomNote", Culture)!;
    public static string Editor_DebugTools => ResourceManager.GetString("Editor_DebugTools", Culture)!;
    public static string Editor_EditNumbering => ResourceManager.GetString("Editor_EditNumbering", Culture)!;
    public static string Editor_Error_MissingSample => ResourceManager.GetString("Editor_Error_MissingSample", Culture)!;
    public static string Editor_Error_Numbering => ResourceManager.GetString("Editor_Error_Numbering", Culture)!;
    public static string Editor_HasDing => ResourceManager.GetString("Editor_HasDing", Culture)!;
    public static string Editor_MutantLayout => ResourceManager.GetString("Editor_MutantLayout", Culture)!;
    public static string Editor_Name => ResourceManager.GetString("Editor_Name", Culture)!;
    public static string Editor_NotesCount => ResourceManager.GetString("Editor_NotesCount", Culture)!;
    public static string Editor_RemoveBottomNote => ResourceManager.GetString("Editor_RemoveBottomNote", Culture)!;
    public static string Editor_Scale => ResourceManager.GetString("Editor_Scale", Culture)!;
    public static string NumberingConvention_BForBottom_Description => ResourceManager.GetString("NumberingConvention_BForBottom_Description", Culture)!;
    public static string NumberingConvention_BForBottom_Label => ResourceManager.GetString("NumberingConvention_BForBottom_Label", Culture)!;
    public static string NumberingConvention_LowestToHighest_DForDing_Description => ResourceManager.GetString("NumberingConvention_LowestToHighest_DForDing_Description", Culture)!;
    public static string NumberingConvention_LowestToHighest_DForDing_Label => ResourceManager.GetString("NumberingConvention_LowestToHighest_DForDing_Label", Culture)!;
    public static string NumberingConvention_LowestToHighest_Description => ResourceManager.GetString("NumberingConvention_LowestToHighest_Description", Culture)!;
    public static string NumberingConvention_LowestToHighest_Label => ResourceManager.GetString("NumberingConvention_LowestToHighest_Label", Culture)!;
    public static string NumberingConvention_TopBeforeBottom_Description => ResourceManager.GetString("NumberingConvention_TopBeforeBottom_Description", Culture)!;
    public static string NumberingConvention_TopBeforeBottom_Label => ResourceManager.GetString("NumberingConvention_TopBeforeBottom_Label", Culture)!;
    public static string Transposition_NotesTransposedMetric => ResourceManager.GetString("Transposition_NotesTransposedMetric", Culture)!;
    public static string Transposition_Reset => ResourceManager.GetString("Transposition_Reset", Culture)!;
    public static string Transposition_SelectTransposition => ResourceManager.GetString("Transposition_SelectTransposition", Culture)!;
    public static string Transposition_SongPercentageMetric => ResourceManager.GetString("Transposition_SongPercentageMetric", Culture)!;
    public static string TuneDown_Error => ResourceManager.GetString("TuneDown_Error", Culture)!;
    public static string TuneUp_Error => ResourceManager.GetString("TuneUp_Error", Culture)!;
}

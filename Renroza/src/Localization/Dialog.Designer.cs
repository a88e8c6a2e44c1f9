namespace Renroza.Localization;

/// <summary>
/// Strongly typed access to the Dialog strings (Dialog.resx).
/// </summary>
public class Dialog
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Localization.Dialog", typeof(Dialog).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string AutoSave_Message => ResourceManager.GetString("AutoSave_Message", Culture)!;
    public static string AutoSave_Restore => ResourceManager.GetString("AutoSave_Restore", Culture)!;
    public static string AutoSave_Title => ResourceManager.GetString("AutoSave_Title", Culture)!;
    public static string ExportAudio_Error_SelectTrack => ResourceManager.GetString("ExportAudio_Error_SelectTrack", Culture)!;
    public static string ExportAudio_FullTablature => ResourceManager.GetString("ExportAudio_FullTablature", Culture)!;
    public static string ExportAudio_Selection => ResourceManager.GetString("ExportAudio_Selection", Culture)!;
    public static string FindAndReplace_AddItem => ResourceManager.GetString("FindAndReplace_AddItem", Culture)!;
    public static string FindAndReplace_Find => ResourceManager.GetString("FindAndReplace_Find", Culture)!;
    public static string FindAndReplace_ReplaceBy => ResourceManager.GetString("FindAndReplace_ReplaceBy", Culture)!;
    public static string FindAndReplace_Selection => ResourceManager.GetString("FindAndReplace_Selection", Culture)!;
    public static string FindAndReplace_WholeTablature => ResourceManager.GetString("FindAndReplace_WholeTablature", Culture)!;
    public static string SaveFile_SaveAll => ResourceManager.GetString("SaveFile_SaveAll", Culture)!;
    public static string Title_ExportFile => ResourceManager.GetString("Title_ExportFile", Culture)!;
    public static string Title_ExportMp3 => ResourceManager.GetString("Title_ExportMp3", Culture)!;
    public static string Title_ExportWav => ResourceManager.GetString("Title_ExportWav", Culture)!;
    public static string Title_SelectFilesToImport => ResourceManager.GetString("Title_SelectFilesToImport", Culture)!;
}

namespace Renroza.Localization;

/// <summary>
/// Strongly typed access to the Shared strings (Shared.resx).
/// </summary>
public class Shared
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Localization.Shared", typeof(Shared).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Artist => ResourceManager.GetString("Artist", Culture)!;
    public static string Conflict_Description_File => ResourceManager.GetString("Conflict_Description_File", Culture)!;
    public static string Conflict_Description_Folder => ResourceManager.GetString("Conflict_Description_Folder", Culture)!;
    public static string Conflict_Description_Rename => ResourceManager.GetString("Conflict_Description_Rename", Culture)!;
    public static string Conflict_Dialog_CTA_Folder_Local => ResourceManager.GetString("Conflict_Dialog_CTA_Folder_Local", Culture)!;
    public static string Conflict_Dialog_CTA_Folder_Remote => ResourceManager.GetString("Conflict_Dialog_CTA_Folder_Remote", Culture)!;
    public static string Conflict_Dialog_CTA_KeepBoth => ResourceManager.GetString("Conflict_Dialog_CTA_KeepBoth", Culture)!;
    public static string Conflict_Dialog_CTA_KeepLocal => ResourceManager.GetString("Conflict_Dialog_CTA_KeepLocal", Culture)!;
    public static string Conflict_Dialog_CTA_KeepRemote => ResourceManager.GetString("Conflict_Dialog_CTA_KeepRemote", Culture)!;
    public static string Conflict_Dialog_CTA_Rename_Local => ResourceManager.GetString("Conflict_Dialog_CTA_Rename_Local", Culture)!;
    public static string Conflict_Dialog_CTA_Rename_Remote => ResourceManager.GetString("Conflict_Dialog_CTA_Rename_Remote", Culture)!;
    public static string Conflict_Format_ModifiedAt => ResourceManager.GetString("Conflict_Format_ModifiedAt", Culture)!;
    public static string Courses_Form_Author => ResourceManager.GetString("Courses_Form_Author", Culture)!;
    public static string Courses_Form_BundleRequired => ResourceManager.GetString("Courses_Form_BundleRequired", Culture)!;
    public static string Courses_Form_ChooseFile => ResourceManager.GetString("Courses_Form_ChooseFile", Culture)!;
    public static string Courses_Form_File => ResourceManager.GetString("Courses_Form_File", Culture)!;
    public static string Courses_Form_Id => ResourceManager.GetString("Courses_Form_Id", Culture)!;
    public static string Courses_Form_Link => ResourceManager.GetString("Courses_Form_Link", Culture)!;
    public static string Courses_Form_Name => ResourceManager.GetString("Courses_Form_Name", Culture)!;
    public static string Courses_Form_ReleaseDate => ResourceManager.GetString("Courses_Form_ReleaseDate", Culture)!;
    public static string Courses_Form_WriteAccess => ResourceManager.GetString("Courses_Form_WriteAccess", Culture)!;
    public static string Courses_GetCourse => ResourceManager.GetString("Courses_GetCourse", Culture)!;
    public static string Courses_LessonsCount => ResourceManager.GetString("Courses_LessonsCount", Culture)!;
    public static string Courses_LocalCourses => ResourceManager.GetString("Courses_LocalCourses", Culture)!;
    public static string Courses_Update_Title => ResourceManager.GetString("Courses_Update_Title", Culture)!;
    public static string Courses_Upload_Title => ResourceManager.GetString("Courses_Upload_Title", Culture)!;
    public static string Error_AudioInitialization_Message => ResourceManager.GetString("Error_AudioInitialization_Message", Culture)!;
    public static string Error_AudioInitialization_Title => ResourceManager.GetString("Error_AudioInitialization_Title", Culture)!;
    public static string Error_CannotOpenLink => ResourceManager.GetString("Error_CannotOpenLink", Culture)!;
    public static string Form_Optional => ResourceManager.GetString("Form_Optional", Culture)!;
    public static string Help => ResourceManager.GetString("Help", Culture)!;
    public static string HomeMenu_Account => ResourceManager.GetString("HomeMenu_Account", Culture)!;
    public static string HomeMenu_Courses => ResourceManager.GetString("HomeMenu_Courses", Culture)!;
    public static string HomeMenu_Explore => ResourceManager.GetString("HomeMenu_Explore", Culture)!;
    public static string HomeMenu_Handpans => ResourceManager.GetString("HomeMenu_Handpans", Culture)!;
    public static string HomeMenu_MyTabs => ResourceManager.GetString("HomeMenu_MyTabs", Culture)!;
    public static string Key_Ctrl => ResourceManager.GetString("Key_Ctrl", Culture)!;
    public static string Key_Delete => ResourceManager.GetString("Key_Delete", Culture)!;
    public static string Key_Enter => ResourceManager.GetString("Key_Enter", Culture)!;
    public static string Key_Shift => ResourceManager.GetString("Key_Shift", Culture)!;
    public static string Key_Space => ResourceManager.GetString("Key_Space", Culture)!;
    public static string LoadingWindow_DownloadingUpdate => ResourceManager.GetString("LoadingWindow_DownloadingUpdate", Culture)!;
    public static string LoadingWindow_LoadingLibraries => ResourceManager.GetString("LoadingWindow_LoadingLibraries", Culture)!;
    public static string MainWindow_Home => ResourceManager.GetString("MainWindow_Home", Culture)!;
    public static string NoContent_EmptyCourses_Message => ResourceManager.GetString("NoContent_EmptyCourses_Message", Culture)!;
    public static string NoContent_EmptyCourses_Title => ResourceManager.GetString("NoContent_EmptyCourses_Title", Culture)!;
    public static string NoContent_EmptyFolder_Message => ResourceManager.GetString("NoContent_EmptyFolder_Message", Culture)!;
    public static string NoContent_EmptyFolder_Title => ResourceManager.GetString("NoContent_EmptyFolder_Title", Culture)!;
    public static string NoContent_EmptyHandpanCollection_Create => ResourceManager.GetString("NoContent_EmptyHandpanCollection_Create", Culture)!;
    public static string NoContent_EmptyHandpanCollection_Message => ResourceManager.GetString("NoContent_EmptyHandpanCollection_Message", Culture)!;
    public static string NoContent_EmptyHandpanCollection_Title => ResourceManager.GetString("NoContent_EmptyHandpanCollection_Title", Culture)!;
    public static string NoContent_EmptyTrash_Message => ResourceManager.GetString("NoContent_EmptyTrash_Message", Culture)!;
    public static string NoContent_EmptyTrash_Title => ResourceManager.GetString("NoContent_EmptyTrash_Title", Culture)!;
    public static string NoContent_LoadError_Message => ResourceManager.GetString("NoContent_LoadError_Message", Culture)!;
    public static string NoContent_LoadError_Title => ResourceManager.GetString("NoContent_LoadError_Title", Culture)!;
    public static string NoContent_MyPublishedTabs_Message => ResourceManager.GetString("NoContent_MyPublishedTabs_Message", Culture)!;
    public static string NoContent_MyPublishedTabs_Publish => ResourceManager.GetString("NoContent_MyPublishedTabs_Publish", Culture)!;
    public static string NoContent_MyPublishedTabs_Title => ResourceManager.GetString("NoContent_MyPublishedTabs_Title", Culture)!;
    public static string NoContent_NoInternet_Message => ResourceManager.GetString("NoContent_NoInternet_Message", Culture)!;
    public static string NoContent_NoInternet_Title => ResourceManager.GetString("NoContent_NoInternet_Title", Culture)!;
    public static string NoContent_NoMoreConflicts_Message => ResourceManager.GetString("NoContent_NoMoreConflicts_Message", Culture)!;
    public static string NoContent_NoMoreConflicts_Title => ResourceManager.GetString("NoContent_NoMoreConflicts_Title", Culture)!;
    public static string NoContent_NoSearchResults_Library_Message => ResourceManager.GetString("NoContent_NoSearchResults_Library_Message", Culture)!;
    public static string NoContent_NoSearchResults_MyTabs_Message => ResourceManager.GetString("NoContent_NoSearchResults_MyTabs_Message", Culture)!;
    public static string NoContent_NoSearchResults_Title => ResourceManager.GetString("NoContent_NoSearchResults_Title", Culture)!;
    public static string NoContent_PersonalTabs_ExploreLibrary => ResourceManager.GetString("NoContent_PersonalTabs_ExploreLibrary", Culture)!;
    public static string NoContent_PersonalTabs_Message => ResourceManager.GetString("NoContent_PersonalTabs_Message", Culture)!;
    public static string NoContent_PersonalTabs_NewTablature => ResourceManager.GetString("NoContent_PersonalTabs_NewTablature", Culture)!;
    public static string NoContent_PersonalTabs_Title => ResourceManager.GetString("NoContent_PersonalTabs_Title", Culture)!;
    public static string NoContent_Retry => ResourceManager.GetString("NoContent_Retry", Culture)!;
    public static string NotepanTablatures => ResourceManager.GetString("NotepanTablatures", Culture)!;
    public static string RandomText_DiscoveringNewGroove => ResourceManager.GetString("RandomText_DiscoveringNewGroove", Culture)!;
    public static string RandomText_FavoriteSong => ResourceManager.GetString("RandomText_FavoriteSong", Culture)!;
    public static string RandomText_Grooving => ResourceManager.GetString("RandomText_Grooving", Culture)!;
    public static string RandomText_HandIndependance => ResourceManager.GetString("RandomText_HandIndependance", Culture)!;
    public static string RandomText_HandpanFalling => ResourceManager.GetString("RandomText_HandpanFalling", Culture)!;
    public static string RandomText_MetronomePractice => ResourceManager.GetString("RandomText_MetronomePractice", Culture)!;
    public static string RandomText_NewTricks => ResourceManager.GetString("RandomText_NewTricks", Culture)!;
    public static string RandomText_OddTimeSignature => ResourceManager.GetString("RandomText_OddTimeSignature", Culture)!;
    public static string RandomText_PlayFast => ResourceManager.GetString("RandomText_PlayFast", Culture)!;
    public static string RandomText_SamMaher => ResourceManager.GetString("RandomText_SamMaher", Culture)!;
    public static string RandomText_SingTheDing => ResourceManager.GetString("RandomText_SingTheDing", Culture)!;
    public static string RandomText_WarmUp => ResourceManager.GetString("RandomText_WarmUp", Culture)!;
    public static string Settings_Language_ConfirmMessage => ResourceManager.GetString("Settings_Language_ConfirmMessage", Culture)!;
    public static string Version => ResourceManager.GetString("Version", Culture)!;
}

namespace Renroza.Localization;

/// <summary>
/// Strongly typed access to the MyTabs strings (MyTabs.resx).
/// </summary>
public class MyTabs
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Localization.MyTabs", typeof(MyTabs).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Dialog_DeleteFolder => ResourceManager.GetString("Dialog_DeleteFolder", Culture)!;
    public static string Dialog_DeleteFolder_DeleteFilesAlso => ResourceManager.GetString("Dialog_DeleteFolder_DeleteFilesAlso", Culture)!;
    public static string Dialog_DeleteFolder_Title => ResourceManager.GetString("Dialog_DeleteFolder_Title", Culture)!;
    public static string Dialog_DeleteTablature => ResourceManager.GetString("Dialog_DeleteTablature", Culture)!;
    public static string Dialog_DeleteTablature_Plural => ResourceManager.GetString("Dialog_DeleteTablature_Plural", Culture)!;
    public static string Dialog_DeleteTablature_Title => ResourceManager.GetString("Dialog_DeleteTablature_Title", Culture)!;
    public static string Dialog_DeleteTablature_Title_Plural => ResourceManager.GetString("Dialog_DeleteTablature_Title_Plural", Culture)!;
    public static string Dialog_RecycleBin_DeleteAll_Message => ResourceManager.GetString("Dialog_RecycleBin_DeleteAll_Message", Culture)!;
    public static string Dialog_RecycleBin_DeleteAll_Title => ResourceManager.GetString("Dialog_RecycleBin_DeleteAll_Title", Culture)!;
    public static string Dialog_RecycleBin_Delete_Message => ResourceManager.GetString("Dialog_RecycleBin_Delete_Message", Culture)!;
    public static string Dialog_RecycleBin_Delete_Message_Plural => ResourceManager.GetString("Dialog_RecycleBin_Delete_Message_Plural", Culture)!;
    public static string Dialog_RecycleBin_Delete_Title => ResourceManager.GetString("Dialog_RecycleBin_Delete_Title", Culture)!;
    public static string Dialog_RecycleBin_Delete_Title_Plural => ResourceManager.GetString("Dialog_RecycleBin_Delete_Title_Plural", Culture)!;
    public static string Dialog_SaveFile_Message => ResourceManager.GetString("Dialog_SaveFile_Message", Culture)!;
    public static string Dialog_SaveFile_Message_Multi_CloseApp => ResourceManager.GetString("Dialog_SaveFile_Message_Multi_CloseApp", Culture)!;
    public static string Dialog_SaveFile_Message_Multi_Logout => ResourceManager.GetString("Dialog_SaveFile_Message_Multi_Logout", Culture)!;
    public static string Dialog_SaveFile_Title => ResourceManager.GetString("Dialog_SaveFile_Title", Culture)!;
    public static string FileExplorer_Copy => ResourceManager.GetString("FileExplorer_Copy", Culture)!;
    public static string FileExplorer_Error_Export => ResourceManager.GetString("FileExplorer_Error_Export", Culture)!;
    public static string FileExplorer_Error_PartialImport => ResourceManager.GetString("FileExplorer_Error_PartialImport", Culture)!;
    public static string FileExplorer_Error_Rename => ResourceManager.GetString("FileExplorer_Error_Rename", Culture)!;
    public static string FileExplorer_Import => ResourceManager.GetString("FileExplorer_Import", Culture)!;
    public static string FileExplorer_Paste => ResourceManager.GetString("FileExplorer_Paste", Culture)!;
    public static string GhostItem_OneTablature => ResourceManager.GetString("GhostItem_OneTablature", Culture)!;
    public static string GhostItem_Tablatures => ResourceManager.GetString("GhostItem_Tablatures", Culture)!;
    public static string MoreOptions_DeletedDefinitively => ResourceManager.GetString("MoreOptions_DeletedDefinitively", Culture)!;
    public static string MoreOptions_Export => ResourceManager.GetString("MoreOptions_Export", Culture)!;
    public static string MoreOptions_Publish => ResourceManager.GetString("MoreOptions_Publish", Culture)!;
    public static string MoreOptions_Restore => ResourceManager.GetString("MoreOptions_Restore", Culture)!;
    public static string NewFolderName => ResourceManager.GetString("NewFolderName", Culture)!;
    public static string Notifications_Success_DeleteDefinitively => ResourceManager.GetString("Notifications_Success_DeleteDefinitively", Culture)!;
    public static string Notifications_Success_DeleteDefinitively_Plural => ResourceManager.GetString("Notifications_Success_DeleteDefinitively_Plural", Culture)!;
    public static string Notifications_Success_FileDeleted => ResourceManager.GetString("Notifications_Success_FileDeleted", Culture)!;
    public static string Notifications_Success_FileDeleted_Plural => ResourceManager.GetString("Notifications_Success_FileDeleted_Plural", Culture)!;
    public static string Notifications_Success_FileMoved => ResourceManager.GetString("Notifications_Success_FileMoved", Culture)!;
    public static string Notifications_Success_FileMoved_Plural => ResourceManager.GetString("Notifications_Success_FileMoved_Plural", Culture)!;
    public static string Notifications_Success_FileRestored => ResourceManager.GetString("Notifications_Success_FileRestored", Culture)!;
    public static string Notifications_Success_FileRestored_Plural => ResourceManager.GetString("Notifications_Success_FileRestored_Plural", Culture)!;
    public static string Notifications_Success_FolderDeleted => ResourceManager.GetString("Notifications_Success_FolderDeleted", Culture)!;
    public static string PublishedTabs_History => ResourceManager.GetString("PublishedTabs_History", Culture)!;
    public static string PublishedTabs_PendingSubmissions => ResourceManager.GetString("PublishedTabs_PendingSubmissions", Culture)!;
    public static string PublishedTabs_SubmissionDetails_Accepted => ResourceManager.GetString("PublishedTabs_SubmissionDetails_Accepted", Culture)!;
    public static string PublishedTabs_SubmissionDetails_Rejected => ResourceManager.GetString("PublishedTabs_SubmissionDetails_Rejected", Culture)!;
    public static string PublishedTabs_SubmissionDetails_Title => ResourceManager.GetString("PublishedTabs_SubmissionDetails_Title", Culture)!;
    public static string PublishedTabs_TabUpdates => ResourceManager.GetString("PublishedTabs_TabUpdates", Culture)!;
    public static string Search_Tag => ResourceManager.GetString("Search_Tag", Culture)!;
    public static string SectionName_PersonalTablatures => ResourceManager.GetString("SectionName_PersonalTablatures", Culture)!;
    public static string SectionName_PublishedTabs => ResourceManager.GetString("SectionName_PublishedTabs", Culture)!;
    public static string SectionName_Trash => ResourceManager.GetString("SectionName_Trash", Culture)!;
    public static string Trash_RestoreAll => ResourceManager.GetString("Trash_RestoreAll", Culture)!;
}

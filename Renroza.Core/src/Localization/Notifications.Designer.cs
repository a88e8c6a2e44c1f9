namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Notifications strings (Notifications.resx).
/// </summary>
public class Notifications
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Notifications", typeof(Notifications).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string AppUpdated_CTA => ResourceManager.GetString("AppUpdated_CTA", Culture)!;
    public static string AppUpdated_Message => ResourceManager.GetString("AppUpdated_Message", Culture)!;
    public static string Authorization_NoAccessToFile => ResourceManager.GetString("Authorization_NoAccessToFile", Culture)!;
    public static string AutomaticReport_Message => ResourceManager.GetString("AutomaticReport_Message", Culture)!;
    public static string AutomaticReport_Message_Disabled => ResourceManager.GetString("AutomaticReport_Message_Disabled", Culture)!;
    public static string AutomaticReport_ReEnable => ResourceManager.GetString("AutomaticReport_ReEnable", Culture)!;
    public static string AutomaticReport_Title => ResourceManager.GetString("AutomaticReport_Title", Culture)!;
    public static string BadRequest_GenericTitle => ResourceManager.GetString("BadRequest_GenericTitle", Culture)!;
    public static string Conflict_CTA_Primary => ResourceManager.GetString("Conflict_CTA_Primary", Culture)!;
    public static string Conflict_Course_Message => ResourceManager.GetString("Conflict_Course_Message", Culture)!;
    public static string Conflict_Generic_Message => ResourceManager.GetString("Conflict_Generic_Message", Culture)!;
    public static string Conflict_Generic_Title => ResourceManager.GetString("Conflict_Generic_Title", Culture)!;
    public static string Conflict_Save_Message => ResourceManager.GetString("Conflict_Save_Message", Culture)!;
    public static string Forbid_GenericMessage => ResourceManager.GetString("Forbid_GenericMessage", Culture)!;
    public static string HttpRefreshTokenFailed_Message => ResourceManager.GetString("HttpRefreshTokenFailed_Message", Culture)!;
    public static string HttpRequestTimeout_Message => ResourceManager.GetString("HttpRequestTimeout_Message", Culture)!;
    public static string HttpRequestTimeout_Title => ResourceManager.GetString("HttpRequestTimeout_Title", Culture)!;
    public static string NeedPremium_Feature_Message => ResourceManager.GetString("NeedPremium_Feature_Message", Culture)!;
    public static string NeedPremium_Feature_Title => ResourceManager.GetString("NeedPremium_Feature_Title", Culture)!;
    public static string NeedPremium_PersonalFile_Message => ResourceManager.GetString("NeedPremium_PersonalFile_Message", Culture)!;
    public static string NeedPremium_PersonalFile_Title => ResourceManager.GetString("NeedPremium_PersonalFile_Title", Culture)!;
    public static string NeedPremium_TabLibraryFile_Message => ResourceManager.GetString("NeedPremium_TabLibraryFile_Message", Culture)!;
    public static string NeedPremium_TabLibraryFile_Title => ResourceManager.GetString("NeedPremium_TabLibraryFile_Title", Culture)!;
    public static string NeedPremium_Transposition_Message => ResourceManager.GetString("NeedPremium_Transposition_Message", Culture)!;
    public static string NeedPremium_Transposition_Title => ResourceManager.GetString("NeedPremium_Transposition_Title", Culture)!;
    public static string NoInternet_Message => ResourceManager.GetString("NoInternet_Message", Culture)!;
    public static string NoInternet_Title => ResourceManager.GetString("NoInternet_Title", Culture)!;
    public static string NotFound_GenericTitle => ResourceManager.GetString("NotFound_GenericTitle", Culture)!;
    public static string OpenCourseFailed_Message => ResourceManager.GetString("OpenCourseFailed_Message", Culture)!;
    public static string OpenCourseFailed_Title => ResourceManager.GetString("OpenCourseFailed_Title", Culture)!;
    public static string SaveFile_Fail => ResourceManager.GetString("SaveFile_Fail", Culture)!;
    public static string SaveFile_Success => ResourceManager.GetString("SaveFile_Success", Culture)!;
    public static string ServerError_Generic_Message => ResourceManager.GetString("ServerError_Generic_Message", Culture)!;
    public static string ServerError_Generic_Title => ResourceManager.GetString("ServerError_Generic_Title", Culture)!;
    public static string TablatureSubmission_Accepted => ResourceManager.GetString("TablatureSubmission_Accepted", Culture)!;
    public static string TablatureSubmission_Accepted_Message => ResourceManager.GetString("TablatureSubmission_Accepted_Message", Culture)!;
    public static string TablatureSubmission_Multi => ResourceManager.GetString("TablatureSubmission_Multi", Culture)!;
    public static string TablatureSubmission_Rejected => ResourceManager.GetString("TablatureSubmission_Rejected", Culture)!;
    public static string TablatureSubmission_Rejected_Message => ResourceManager.GetString("TablatureSubmission_Rejected_Message", Culture)!;
    public static string TablatureSubmission_ViewDetails => ResourceManager.GetString("TablatureSubmission_ViewDetails", Culture)!;
    public static string TablatureUpdate_Deleted => ResourceManager.GetString("TablatureUpdate_Deleted", Culture)!;
    public static string TablatureUpdate_Message => ResourceManager.GetString("TablatureUpdate_Message", Culture)!;
    public static string TablatureUpdate_Updated => ResourceManager.GetString("TablatureUpdate_Updated", Culture)!;
    public static string TryAgain_Message => ResourceManager.GetString("TryAgain_Message", Culture)!;
    public static string UpgradeRequired_Message => ResourceManager.GetString("UpgradeRequired_Message", Culture)!;
    public static string UpgradeRequired_Title => ResourceManager.GetString("UpgradeRequired_Title", Culture)!;
    public static string UploadSuccess_TablatureUpdated => ResourceManager.GetString("UploadSuccess_TablatureUpdated", Culture)!;
}

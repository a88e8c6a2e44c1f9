namespace Renroza.Core.Localization;

/// <summary>
/// Strongly typed access to the Library strings (Library.resx).
/// </summary>
public class Library
{
    private static System.Resources.ResourceManager? resourceMan;

    public static System.Resources.ResourceManager ResourceManager => resourceMan ??= new("Renroza.Core.Localization.Library", typeof(Library).Assembly);

    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string ArtistCount => ResourceManager.GetString("ArtistCount", Culture)!;
    public static string CreatorCount => ResourceManager.GetString("CreatorCount", Culture)!;
    public static string Difficulty_AllLevel => ResourceManager.GetString("Difficulty_AllLevel", Culture)!;
    public static string Difficulty_Easy => ResourceManager.GetString("Difficulty_Easy", Culture)!;
    public static string Difficulty_Expert => ResourceManager.GetString("Difficulty_Expert", Culture)!;
    public static string Difficulty_Hard => ResourceManager.GetString("Difficulty_Hard", Culture)!;
    public static string Difficulty_Intermediate => ResourceManager.GetString("Difficulty_Intermediate", Culture)!;
    public static string Discover_Artists => ResourceManager.GetString("Discover_Artists", Culture)!;
    public static string Discover_BestCommunityTabs => ResourceManager.GetString("Discover_BestCommunityTabs", Culture)!;
    public static string Discover_Categories => ResourceManager.GetString("Discover_Categories", Culture)!;
    public static string Discover_Contributors => ResourceManager.GetString("Discover_Contributors", Culture)!;
    public static string Discover_Difficulty => ResourceManager.GetString("Discover_Difficulty", Culture)!;
    public static string Discover_ForgottenOnes => ResourceManager.GetString("Discover_ForgottenOnes", Culture)!;
    public static string Discover_Free => ResourceManager.GetString("Discover_Free", Culture)!;
    public static string Discover_HiddenGems => ResourceManager.GetString("Discover_HiddenGems", Culture)!;
    public static string Discover_LastUploads => ResourceManager.GetString("Discover_LastUploads", Culture)!;
    public static string Discover_MostPopular => ResourceManager.GetString("Discover_MostPopular", Culture)!;
    public static string Discover_NewTrend => ResourceManager.GetString("Discover_NewTrend", Culture)!;
    public static string Discover_Scales => ResourceManager.GetString("Discover_Scales", Culture)!;
    public static string Discover_Trending => ResourceManager.GetString("Discover_Trending", Culture)!;
    public static string FilterCategory_AuthorType => ResourceManager.GetString("FilterCategory_AuthorType", Culture)!;
    public static string FilterCategory_Difficulty => ResourceManager.GetString("FilterCategory_Difficulty", Culture)!;
    public static string FilterCategory_Free => ResourceManager.GetString("FilterCategory_Free", Culture)!;
    public static string FilterCategory_Scales => ResourceManager.GetString("FilterCategory_Scales", Culture)!;
    public static string FilterCategory_Tags => ResourceManager.GetString("FilterCategory_Tags", Culture)!;
    public static string FilterFormat_Artist => ResourceManager.GetString("FilterFormat_Artist", Culture)!;
    public static string FilterFormat_SearchText => ResourceManager.GetString("FilterFormat_SearchText", Culture)!;
    public static string FilterFormat_Transcriber => ResourceManager.GetString("FilterFormat_Transcriber", Culture)!;
    public static string Filter_CommunityTabs => ResourceManager.GetString("Filter_CommunityTabs", Culture)!;
    public static string Filter_FreeTabs => ResourceManager.GetString("Filter_FreeTabs", Culture)!;
    public static string Filter_HiddenGems => ResourceManager.GetString("Filter_HiddenGems", Culture)!;
    public static string Filter_OfficialTabs => ResourceManager.GetString("Filter_OfficialTabs", Culture)!;
    public static string Filter_ResetAll => ResourceManager.GetString("Filter_ResetAll", Culture)!;
    public static string Free => ResourceManager.GetString("Free", Culture)!;
    public static string Link_External => ResourceManager.GetString("Link_External", Culture)!;
    public static string Link_Listen => ResourceManager.GetString("Link_Listen", Culture)!;
    public static string Link_Video => ResourceManager.GetString("Link_Video", Culture)!;
    public static string SearchResults => ResourceManager.GetString("SearchResults", Culture)!;
    public static string Section_Artists => ResourceManager.GetString("Section_Artists", Culture)!;
    public static string Section_Community => ResourceManager.GetString("Section_Community", Culture)!;
    public static string Section_Discover => ResourceManager.GetString("Section_Discover", Culture)!;
    public static string Section_Tablatures => ResourceManager.GetString("Section_Tablatures", Culture)!;
    public static string TabOptions_Download => ResourceManager.GetString("TabOptions_Download", Culture)!;
    public static string TabOptions_Like => ResourceManager.GetString("TabOptions_Like", Culture)!;
    public static string TabOptions_Open => ResourceManager.GetString("TabOptions_Open", Culture)!;
    public static string TabOptions_Unlike => ResourceManager.GetString("TabOptions_Unlike", Culture)!;
    public static string TabOptions_Unpublish => ResourceManager.GetString("TabOptions_Unpublish", Culture)!;
    public static string TabOptions_Update => ResourceManager.GetString("TabOptions_Update", Culture)!;
    public static string TablatureCount_Plural => ResourceManager.GetString("TablatureCount_Plural", Culture)!;
    public static string TablatureCount_Singular => ResourceManager.GetString("TablatureCount_Singular", Culture)!;
    public static string UnpublishDialog_ButtonText => ResourceManager.GetString("UnpublishDialog_ButtonText", Culture)!;
    public static string UnpublishDialog_Message => ResourceManager.GetString("UnpublishDialog_Message", Culture)!;
    public static string UnpublishDialog_Success => ResourceManager.GetString("UnpublishDialog_Success", Culture)!;
    public static string UnpublishDialog_Title => ResourceManager.GetString("UnpublishDialog_Title", Culture)!;
    public static string UpdateDialog_Title => ResourceManager.GetString("UpdateDialog_Title", Culture)!;
    public static string UpdateTablature_Message => ResourceManager.GetString("UpdateTablature_Message", Culture)!;
    public static string UpdateTablature_Title => ResourceManager.GetString("UpdateTablature_Title", Culture)!;
    public static string UploadDialog_ArtistLabel => ResourceManager.GetString("UploadDialog_ArtistLabel", Culture)!;
    public static string UploadDialog_CommentLabel => ResourceManager.GetString("UploadDialog_CommentLabel", Culture)!;
    public static string UploadDialog_FileLabel => ResourceManager.GetString("UploadDialog_FileLabel", Culture)!;
    public static string UploadDialog_Publish => ResourceManager.GetString("UploadDialog_Publish", Culture)!;
    public static string UploadDialog_ScaleFilterLabel => ResourceManager.GetString("UploadDialog_ScaleFilterLabel", Culture)!;
    public static string UploadDialog_ScaleLabel => ResourceManager.GetString("UploadDialog_ScaleLabel", Culture)!;
    public static string UploadDialog_SelectFile => ResourceManager.GetString("UploadDialog_SelectFile", Culture)!;
    public static string UploadDialog_Subheader => ResourceManager.GetString("UploadDialog_Subheader", Culture)!;
    public static string UploadDialog_TagsWatermark => ResourceManager.GetString("UploadDialog_TagsWatermark", Culture)!;
    public static string UploadDialog_Title => ResourceManager.GetString("UploadDialog_Title", Culture)!;
    public static string UploadDialog_TitleLabel => ResourceManager.GetString("UploadDialog_TitleLabel", Culture)!;
    public static string UploadDialog_Update => ResourceManager.GetString("UploadDialog_Update", Culture)!;
    public static string UploadDialog_UpdateFile => ResourceManager.GetString("UploadDialog_UpdateFile", Culture)!;
    public static string UploadDialog_Visible => ResourceManager.GetString("UploadDialog_Visible", Culture)!;
    public static string UploadError_FileRequired => ResourceManager.GetString("UploadError_FileRequired", Culture)!;
    public static string UploadError_MaxCategories => ResourceManager.GetString("UploadError_MaxCategories", Culture)!;
    public static string UploadError_MetadataRequired => ResourceManager.GetString("UploadError_MetadataRequired", Culture)!;
}

namespace Renroza.Localization {
    /// <summary>
    ///   Classe de ressource fortement typée, destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder.
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Editor {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Editor() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renroza.Localization.Editor", typeof(Editor).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Annotation_Label {
            get {
                return ResourceManager.GetString("Annotation_Label", resourceCulture);
            }
        }
        
        public static string Annotation_Title_Add {
            get {
                return ResourceManager.GetString("Annotation_Title_Add", resourceCulture);
            }
        }
        
        public static string Annotation_Title_Edit {
            get {
                return ResourceManager.GetString("Annotation_Title_Edit", resourceCulture);
            }
        }
        
        public static string Bundle_BundleInfo {
            get {
                return ResourceManager.GetString("Bundle_BundleInfo", resourceCulture);
            }
        }
        
        public static string Bundle_BundleInfo_Author {
            get {
                return ResourceManager.GetString("Bundle_BundleInfo_Author", resourceCulture);
            }
        }
        
        public static string Bundle_BundleInfo_Name {
            get {
                return ResourceManager.GetString("Bundle_BundleInfo_Name", resourceCulture);
            }
        }
        
        public static string Bundle_CreateBundle {
            get {
                return ResourceManager.GetString("Bundle_CreateBundle", resourceCulture);
            }
        }
        
        public static string Bundle_DefaultAuthor {
            get {
                return ResourceManager.GetString("Bundle_DefaultAuthor", resourceCulture);
            }
        }
        
        public static string Bundle_DefaultName {
            get {
                return ResourceManager.GetString("Bundle_DefaultName", resourceCulture);
            }
        }
        
        public static string Bundle_DefaultTablatureName {
            get {
                return ResourceManager.GetString("Bundle_DefaultTablatureName", resourceCulture);
            }
        }
        
        public static string Bundle_Delete_Message {
            get {
                return ResourceManager.GetString("Bundle_Delete_Message", resourceCulture);
            }
        }
        
        public static string Bundle_Delete_Plural_Title {
            get {
                return ResourceManager.GetString("Bundle_Delete_Plural_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Delete_Singular_Title {
            get {
                return ResourceManager.GetString("Bundle_Delete_Singular_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Error_CantDeleteUniqueTab {
            get {
                return ResourceManager.GetString("Bundle_Error_CantDeleteUniqueTab", resourceCulture);
            }
        }
        
        public static string Bundle_Error_CantDeleteUniqueTab_Message {
            get {
                return ResourceManager.GetString("Bundle_Error_CantDeleteUniqueTab_Message", resourceCulture);
            }
        }
        
        public static string Bundle_ExistingTablature {
            get {
                return ResourceManager.GetString("Bundle_ExistingTablature", resourceCulture);
            }
        }
        
        public static string Bundle_FilePicker_AddFiles_CTA {
            get {
                return ResourceManager.GetString("Bundle_FilePicker_AddFiles_CTA", resourceCulture);
            }
        }
        
        public static string Bundle_FilePicker_AddFiles_Message {
            get {
                return ResourceManager.GetString("Bundle_FilePicker_AddFiles_Message", resourceCulture);
            }
        }
        
        public static string Bundle_FilePicker_AddFiles_Title {
            get {
                return ResourceManager.GetString("Bundle_FilePicker_AddFiles_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Link {
            get {
                return ResourceManager.GetString("Bundle_Link", resourceCulture);
            }
        }
        
        public static string Bundle_Link_Error {
            get {
                return ResourceManager.GetString("Bundle_Link_Error", resourceCulture);
            }
        }
        
        public static string Bundle_LinkWatermark {
            get {
                return ResourceManager.GetString("Bundle_LinkWatermark", resourceCulture);
            }
        }
        
        public static string Bundle_NewTablature {
            get {
                return ResourceManager.GetString("Bundle_NewTablature", resourceCulture);
            }
        }
        
        public static string Bundle_NoContent {
            get {
                return ResourceManager.GetString("Bundle_NoContent", resourceCulture);
            }
        }
        
        public static string Bundle_Opion_SaveAs {
            get {
                return ResourceManager.GetString("Bundle_Opion_SaveAs", resourceCulture);
            }
        }
        
        public static string Bundle_Option_AddExistingTablature {
            get {
                return ResourceManager.GetString("Bundle_Option_AddExistingTablature", resourceCulture);
            }
        }
        
        public static string Bundle_Option_AddLink {
            get {
                return ResourceManager.GetString("Bundle_Option_AddLink", resourceCulture);
            }
        }
        
        public static string Bundle_Option_AddNewTablature {
            get {
                return ResourceManager.GetString("Bundle_Option_AddNewTablature", resourceCulture);
            }
        }
        
        public static string Bundle_Option_AddSubsection {
            get {
                return ResourceManager.GetString("Bundle_Option_AddSubsection", resourceCulture);
            }
        }
        
        public static string Bundle_Option_EditLink {
            get {
                return ResourceManager.GetString("Bundle_Option_EditLink", resourceCulture);
            }
        }
        
        public static string Bundle_Option_SeeLink {
            get {
                return ResourceManager.GetString("Bundle_Option_SeeLink", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_FullCourse_Message {
            get {
                return ResourceManager.GetString("Bundle_Reset_FullCourse_Message", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_FullCourse_Title {
            get {
                return ResourceManager.GetString("Bundle_Reset_FullCourse_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_FullCourse_Tooltip {
            get {
                return ResourceManager.GetString("Bundle_Reset_FullCourse_Tooltip", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_FullCourse_Tooltip_Title {
            get {
                return ResourceManager.GetString("Bundle_Reset_FullCourse_Tooltip_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_Tablature_Message {
            get {
                return ResourceManager.GetString("Bundle_Reset_Tablature_Message", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_Tablature_Title {
            get {
                return ResourceManager.GetString("Bundle_Reset_Tablature_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_Tablature_Tooltip {
            get {
                return ResourceManager.GetString("Bundle_Reset_Tablature_Tooltip", resourceCulture);
            }
        }
        
        public static string Bundle_Reset_Tablature_Tooltip_Title {
            get {
                return ResourceManager.GetString("Bundle_Reset_Tablature_Tooltip_Title", resourceCulture);
            }
        }
        
        public static string Bundle_Section {
            get {
                return ResourceManager.GetString("Bundle_Section", resourceCulture);
            }
        }
        
        public static string Bundle_SectionDefaultName {
            get {
                return ResourceManager.GetString("Bundle_SectionDefaultName", resourceCulture);
            }
        }
        
        public static string Bundle_SubsectionDefaultName {
            get {
                return ResourceManager.GetString("Bundle_SubsectionDefaultName", resourceCulture);
            }
        }
        
        public static string Button_ResumeAutoScroll {
            get {
                return ResourceManager.GetString("Button_ResumeAutoScroll", resourceCulture);
            }
        }
        
        public static string ContextMenu_AddAnnotation {
            get {
                return ResourceManager.GetString("ContextMenu_AddAnnotation", resourceCulture);
            }
        }
        
        public static string ContextMenu_AddSection {
            get {
                return ResourceManager.GetString("ContextMenu_AddSection", resourceCulture);
            }
        }
        
        public static string ContextMenu_ChangeTempo {
            get {
                return ResourceManager.GetString("ContextMenu_ChangeTempo", resourceCulture);
            }
        }
        
        public static string ContextMenu_Copy {
            get {
                return ResourceManager.GetString("ContextMenu_Copy", resourceCulture);
            }
        }
        
        public static string ContextMenu_CopyBar {
            get {
                return ResourceManager.GetString("ContextMenu_CopyBar", resourceCulture);
            }
        }
        
        public static string ContextMenu_Cut {
            get {
                return ResourceManager.GetString("ContextMenu_Cut", resourceCulture);
            }
        }
        
        public static string ContextMenu_CutBar {
            get {
                return ResourceManager.GetString("ContextMenu_CutBar", resourceCulture);
            }
        }
        
        public static string ContextMenu_DeleteBar {
            get {
                return ResourceManager.GetString("ContextMenu_DeleteBar", resourceCulture);
            }
        }
        
        public static string ContextMenu_FindAndReplace {
            get {
                return ResourceManager.GetString("ContextMenu_FindAndReplace", resourceCulture);
            }
        }
        
        public static string ContextMenu_InsertBar {
            get {
                return ResourceManager.GetString("ContextMenu_InsertBar", resourceCulture);
            }
        }
        
        public static string ContextMenu_LineBreak {
            get {
                return ResourceManager.GetString("ContextMenu_LineBreak", resourceCulture);
            }
        }
        
        public static string ContextMenu_NumberOfBeats {
            get {
                return ResourceManager.GetString("ContextMenu_NumberOfBeats", resourceCulture);
            }
        }
        
        public static string ContextMenu_Paste {
            get {
                return ResourceManager.GetString("ContextMenu_Paste", resourceCulture);
            }
        }
        
        public static string ContextMenu_RemoveTempoChange {
            get {
                return ResourceManager.GetString("ContextMenu_RemoveTempoChange", resourceCulture);
            }
        }
        
        public static string ContextMenu_SwapHands {
            get {
                return ResourceManager.GetString("ContextMenu_SwapHands", resourceCulture);
            }
        }
        
        public static string Display_Color {
            get {
                return ResourceManager.GetString("Display_Color", resourceCulture);
            }
        }
        
        public static string Display_Color_BlackAndWhite {
            get {
                return ResourceManager.GetString("Display_Color_BlackAndWhite", resourceCulture);
            }
        }
        
        public static string Display_Color_Custom {
            get {
                return ResourceManager.GetString("Display_Color_Custom", resourceCulture);
            }
        }
        
        public static string Display_Color_Default {
            get {
                return ResourceManager.GetString("Display_Color_Default", resourceCulture);
            }
        }
        
        public static string Display_Color_DefaultDarker {
            get {
                return ResourceManager.GetString("Display_Color_DefaultDarker", resourceCulture);
            }
        }
        
        public static string Display_FontScale {
            get {
                return ResourceManager.GetString("Display_FontScale", resourceCulture);
            }
        }
        
        public static string Display_Notation {
            get {
                return ResourceManager.GetString("Display_Notation", resourceCulture);
            }
        }
        
        public static string Display_Notation_TForDingShoulder {
            get {
                return ResourceManager.GetString("Display_Notation_TForDingShoulder", resourceCulture);
            }
        }
        
        public static string Display_Notation_TForTak {
            get {
                return ResourceManager.GetString("Display_Notation_TForTak", resourceCulture);
            }
        }
        
        public static string Display_Notation_Tooltip_DingShoulder {
            get {
                return ResourceManager.GetString("Display_Notation_Tooltip_DingShoulder", resourceCulture);
            }
        }
        
        public static string Display_Notation_Tooltip_DingShoulderDetails {
            get {
                return ResourceManager.GetString("Display_Notation_Tooltip_DingShoulderDetails", resourceCulture);
            }
        }
        
        public static string Display_Notation_Tooltip_Info {
            get {
                return ResourceManager.GetString("Display_Notation_Tooltip_Info", resourceCulture);
            }
        }
        
        public static string Display_Notation_Tooltip_TakSlap {
            get {
                return ResourceManager.GetString("Display_Notation_Tooltip_TakSlap", resourceCulture);
            }
        }
        
        public static string Display_Notation_Tooltip_TakSlapDetails {
            get {
                return ResourceManager.GetString("Display_Notation_Tooltip_TakSlapDetails", resourceCulture);
            }
        }
        
        public static string Display_NoteLabel {
            get {
                return ResourceManager.GetString("Display_NoteLabel", resourceCulture);
            }
        }
        
        public static string Display_NoteLabel_NoteName {
            get {
                return ResourceManager.GetString("Display_NoteLabel_NoteName", resourceCulture);
            }
        }
        
        public static string Display_NoteLabel_Number {
            get {
                return ResourceManager.GetString("Display_NoteLabel_Number", resourceCulture);
            }
        }
        
        public static string Display_Numbering {
            get {
                return ResourceManager.GetString("Display_Numbering", resourceCulture);
            }
        }
        
        public static string Display_Numbering_CustomNumberingWarning {
            get {
                return ResourceManager.GetString("Display_Numbering_CustomNumberingWarning", resourceCulture);
            }
        }
        
        public static string Display_Numbering_EditCustomNumbering {
            get {
                return ResourceManager.GetString("Display_Numbering_EditCustomNumbering", resourceCulture);
            }
        }
        
        public static string Display_OctaveAsSubscript {
            get {
                return ResourceManager.GetString("Display_OctaveAsSubscript", resourceCulture);
            }
        }
        
        public static string Display_Title {
            get {
                return ResourceManager.GetString("Display_Title", resourceCulture);
            }
        }
        
        public static string Export_ExportCTA {
            get {
                return ResourceManager.GetString("Export_ExportCTA", resourceCulture);
            }
        }
        
        public static string Export_PDF_AdvancedSettings {
            get {
                return ResourceManager.GetString("Export_PDF_AdvancedSettings", resourceCulture);
            }
        }
        
        public static string Export_PDF_Color {
            get {
                return ResourceManager.GetString("Export_PDF_Color", resourceCulture);
            }
        }
        
        public static string Export_PDF_Color_BlackAndWhite {
            get {
                return ResourceManager.GetString("Export_PDF_Color_BlackAndWhite", resourceCulture);
            }
        }
        
        public static string Export_PDF_Color_Color {
            get {
                return ResourceManager.GetString("Export_PDF_Color_Color", resourceCulture);
            }
        }
        
        public static string Export_PDF_DrawSubdivisionLines {
            get {
                return ResourceManager.GetString("Export_PDF_DrawSubdivisionLines", resourceCulture);
            }
        }
        
        public static string Export_PDF_Error_SelectTrack {
            get {
                return ResourceManager.GetString("Export_PDF_Error_SelectTrack", resourceCulture);
            }
        }
        
        public static string Export_PDF_FontScale {
            get {
                return ResourceManager.GetString("Export_PDF_FontScale", resourceCulture);
            }
        }
        
        public static string Export_PDF_MinColumnWidth {
            get {
                return ResourceManager.GetString("Export_PDF_MinColumnWidth", resourceCulture);
            }
        }
        
        public static string Export_PDF_Orientation {
            get {
                return ResourceManager.GetString("Export_PDF_Orientation", resourceCulture);
            }
        }
        
        public static string Export_PDF_Orientation_Landscape {
            get {
                return ResourceManager.GetString("Export_PDF_Orientation_Landscape", resourceCulture);
            }
        }
        
        public static string Export_PDF_Orientation_Portrait {
            get {
                return ResourceManager.GetString("Export_PDF_Orientation_Portrait", resourceCulture);
            }
        }
        
        public static string Export_PDF_ResetSettings {
            get {
                return ResourceManager.GetString("Export_PDF_ResetSettings", resourceCulture);
            }
        }
        
        public static string Export_PDF_Scaling {
            get {
                return ResourceManager.GetString("Export_PDF_Scaling", resourceCulture);
            }
        }
        
        public static string Export_PDF_Title {
            get {
                return ResourceManager.GetString("Export_PDF_Title", resourceCulture);
            }
        }
        
        public static string Export_PDF_TracksToExport {
            get {
                return ResourceManager.GetString("Export_PDF_TracksToExport", resourceCulture);
            }
        }
        
        public static string Handpan_BrowseCollection {
            get {
                return ResourceManager.GetString("Handpan_BrowseCollection", resourceCulture);
            }
        }
        
        public static string Handpan_BrowseHandpans_DialogTitle {
            get {
                return ResourceManager.GetString("Handpan_BrowseHandpans_DialogTitle", resourceCulture);
            }
        }
        
        public static string Handpan_Edit {
            get {
                return ResourceManager.GetString("Handpan_Edit", resourceCulture);
            }
        }
        
        public static string Handpan_Error_NotFound {
            get {
                return ResourceManager.GetString("Handpan_Error_NotFound", resourceCulture);
            }
        }
        
        public static string Handpan_SameHandpan {
            get {
                return ResourceManager.GetString("Handpan_SameHandpan", resourceCulture);
            }
        }
        
        public static string Handpan_Save {
            get {
                return ResourceManager.GetString("Handpan_Save", resourceCulture);
            }
        }
        
        public static string Handpan_Save_Success {
            get {
                return ResourceManager.GetString("Handpan_Save_Success", resourceCulture);
            }
        }
        
        public static string Handpan_SelectHandpan {
            get {
                return ResourceManager.GetString("Handpan_SelectHandpan", resourceCulture);
            }
        }
        
        public static string Handpan_TransposeTo {
            get {
                return ResourceManager.GetString("Handpan_TransposeTo", resourceCulture);
            }
        }
        
        public static string Handpan_TuneDown {
            get {
                return ResourceManager.GetString("Handpan_TuneDown", resourceCulture);
            }
        }
        
        public static string Handpan_TuneUp {
            get {
                return ResourceManager.GetString("Handpan_TuneUp", resourceCulture);
            }
        }
        
        public static string NoteEffects {
            get {
                return ResourceManager.GetString("NoteEffects", resourceCulture);
            }
        }
        
        public static string NoteEffects_FifthHarmonic {
            get {
                return ResourceManager.GetString("NoteEffects_FifthHarmonic", resourceCulture);
            }
        }
        
        public static string NoteEffects_FingerRoll {
            get {
                return ResourceManager.GetString("NoteEffects_FingerRoll", resourceCulture);
            }
        }
        
        public static string NoteEffects_GraceNote {
            get {
                return ResourceManager.GetString("NoteEffects_GraceNote", resourceCulture);
            }
        }
        
        public static string NoteEffects_Muted {
            get {
                return ResourceManager.GetString("NoteEffects_Muted", resourceCulture);
            }
        }
        
        public static string NoteEffects_OctaveHarmonic {
            get {
                return ResourceManager.GetString("NoteEffects_OctaveHarmonic", resourceCulture);
            }
        }
        
        public static string OnlineTab_Information {
            get {
                return ResourceManager.GetString("OnlineTab_Information", resourceCulture);
            }
        }
        
        public static string OnlineTab_Tags {
            get {
                return ResourceManager.GetString("OnlineTab_Tags", resourceCulture);
            }
        }
        
        public static string OnlineTab_UpdateInfo {
            get {
                return ResourceManager.GetString("OnlineTab_UpdateInfo", resourceCulture);
            }
        }
        
        public static string OnlineTab_UpdateTablature {
            get {
                return ResourceManager.GetString("OnlineTab_UpdateTablature", resourceCulture);
            }
        }
        
        public static string Overlay_ChangeInstrument_CTA {
            get {
                return ResourceManager.GetString("Overlay_ChangeInstrument_CTA", resourceCulture);
            }
        }
        
        public static string Overlay_ChangeInstrument_Title {
            get {
                return ResourceManager.GetString("Overlay_ChangeInstrument_Title", resourceCulture);
            }
        }
        
        public static string Overlay_CreateTablature_CTA {
            get {
                return ResourceManager.GetString("Overlay_CreateTablature_CTA", resourceCulture);
            }
        }
        
        public static string Overlay_CreateTablature_Title {
            get {
                return ResourceManager.GetString("Overlay_CreateTablature_Title", resourceCulture);
            }
        }
        
        public static string Overlay_CreateTrack_CTA {
            get {
                return ResourceManager.GetString("Overlay_CreateTrack_CTA", resourceCulture);
            }
        }
        
        public static string Overlay_CreateTrack_Title {
            get {
                return ResourceManager.GetString("Overlay_CreateTrack_Title", resourceCulture);
            }
        }
        
        public static string Overlay_Error_SelectInstrument {
            get {
                return ResourceManager.GetString("Overlay_Error_SelectInstrument", resourceCulture);
            }
        }
        
        public static string PercussiveSounds {
            get {
                return ResourceManager.GetString("PercussiveSounds", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_Ding {
            get {
                return ResourceManager.GetString("PercussiveSounds_Ding", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_DingPalmMute {
            get {
                return ResourceManager.GetString("PercussiveSounds_DingPalmMute", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_DingShoulder_Tag {
            get {
                return ResourceManager.GetString("PercussiveSounds_DingShoulder_Tag", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_DingShoulder_Tag_Inverse {
            get {
                return ResourceManager.GetString("PercussiveSounds_DingShoulder_Tag_Inverse", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_DingShoulder_Text {
            get {
                return ResourceManager.GetString("PercussiveSounds_DingShoulder_Text", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_DingTonefield {
            get {
                return ResourceManager.GetString("PercussiveSounds_DingTonefield", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_Fist {
            get {
                return ResourceManager.GetString("PercussiveSounds_Fist", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_GhostNote {
            get {
                return ResourceManager.GetString("PercussiveSounds_GhostNote", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_Knock {
            get {
                return ResourceManager.GetString("PercussiveSounds_Knock", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_Tak_Tag {
            get {
                return ResourceManager.GetString("PercussiveSounds_Tak_Tag", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_Tak_Tag_Inverse {
            get {
                return ResourceManager.GetString("PercussiveSounds_Tak_Tag_Inverse", resourceCulture);
            }
        }
        
        public static string PercussiveSounds_Tak_Text {
            get {
                return ResourceManager.GetString("PercussiveSounds_Tak_Text", resourceCulture);
            }
        }
        
        public static string Save_DialogTitle {
            get {
                return ResourceManager.GetString("Save_DialogTitle", resourceCulture);
            }
        }
        
        public static string Save_DialogTitle_SaveAs {
            get {
                return ResourceManager.GetString("Save_DialogTitle_SaveAs", resourceCulture);
            }
        }
        
        public static string Save_Label_FileName {
            get {
                return ResourceManager.GetString("Save_Label_FileName", resourceCulture);
            }
        }
        
        public static string Save_Label_Folder {
            get {
                return ResourceManager.GetString("Save_Label_Folder", resourceCulture);
            }
        }
        
        public static string Section_Label_Section {
            get {
                return ResourceManager.GetString("Section_Label_Section", resourceCulture);
            }
        }
        
        public static string Section_Label_Subsection {
            get {
                return ResourceManager.GetString("Section_Label_Subsection", resourceCulture);
            }
        }
        
        public static string Section_Placeholder_Section {
            get {
                return ResourceManager.GetString("Section_Placeholder_Section", resourceCulture);
            }
        }
        
        public static string Section_Placeholder_Subsection {
            get {
                return ResourceManager.GetString("Section_Placeholder_Subsection", resourceCulture);
            }
        }
        
        public static string Section_Title_Edit {
            get {
                return ResourceManager.GetString("Section_Title_Edit", resourceCulture);
            }
        }
        
        public static string SectionsManager_NoContent {
            get {
                return ResourceManager.GetString("SectionsManager_NoContent", resourceCulture);
            }
        }
        
        public static string SectionsManager_Title {
            get {
                return ResourceManager.GetString("SectionsManager_Title", resourceCulture);
            }
        }
        
        public static string Settings_Countdown {
            get {
                return ResourceManager.GetString("Settings_Countdown", resourceCulture);
            }
        }
        
        public static string Settings_Countdown_Duration {
            get {
                return ResourceManager.GetString("Settings_Countdown_Duration", resourceCulture);
            }
        }
        
        public static string Settings_Countdown_Duration_Beats {
            get {
                return ResourceManager.GetString("Settings_Countdown_Duration_Beats", resourceCulture);
            }
        }
        
        public static string Settings_Countdown_Loop {
            get {
                return ResourceManager.GetString("Settings_Countdown_Loop", resourceCulture);
            }
        }
        
        public static string Settings_Metronome {
            get {
                return ResourceManager.GetString("Settings_Metronome", resourceCulture);
            }
        }
        
        public static string Settings_Metronome_Sound {
            get {
                return ResourceManager.GetString("Settings_Metronome_Sound", resourceCulture);
            }
        }
        
        public static string Settings_Metronome_Volume {
            get {
                return ResourceManager.GetString("Settings_Metronome_Volume", resourceCulture);
            }
        }
        
        public static string SideMenu_Bundle {
            get {
                return ResourceManager.GetString("SideMenu_Bundle", resourceCulture);
            }
        }
        
        public static string SideMenu_Chords {
            get {
                return ResourceManager.GetString("SideMenu_Chords", resourceCulture);
            }
        }
        
        public static string SideMenu_Course {
            get {
                return ResourceManager.GetString("SideMenu_Course", resourceCulture);
            }
        }
        
        public static string SideMenu_Display {
            get {
                return ResourceManager.GetString("SideMenu_Display", resourceCulture);
            }
        }
        
        public static string SideMenu_OnlineTabDetails {
            get {
                return ResourceManager.GetString("SideMenu_OnlineTabDetails", resourceCulture);
            }
        }
        
        public static string SideMenu_Sections {
            get {
                return ResourceManager.GetString("SideMenu_Sections", resourceCulture);
            }
        }
        
        public static string TabInfo_Artist_Label {
            get {
                return ResourceManager.GetString("TabInfo_Artist_Label", resourceCulture);
            }
        }
        
        public static string TabInfo_Comment_Label {
            get {
                return ResourceManager.GetString("TabInfo_Comment_Label", resourceCulture);
            }
        }
        
        public static string TabInfo_Comment_Placeholder {
            get {
                return ResourceManager.GetString("TabInfo_Comment_Placeholder", resourceCulture);
            }
        }
        
        public static string TabInfo_OkButtonText {
            get {
                return ResourceManager.GetString("TabInfo_OkButtonText", resourceCulture);
            }
        }
        
        public static string TabInfo_Title {
            get {
                return ResourceManager.GetString("TabInfo_Title", resourceCulture);
            }
        }
        
        public static string TabInfo_Title_Label {
            get {
                return ResourceManager.GetString("TabInfo_Title_Label", resourceCulture);
            }
        }
        
        public static string Tempo_DialogTitle {
            get {
                return ResourceManager.GetString("Tempo_DialogTitle", resourceCulture);
            }
        }
        
        public static string Tempo_Error_DigitsOnly {
            get {
                return ResourceManager.GetString("Tempo_Error_DigitsOnly", resourceCulture);
            }
        }
        
        public static string Tempo_Error_Range {
            get {
                return ResourceManager.GetString("Tempo_Error_Range", resourceCulture);
            }
        }
        
        public static string Tempo_Error_TransitionTooLong {
            get {
                return ResourceManager.GetString("Tempo_Error_TransitionTooLong", resourceCulture);
            }
        }
        
        public static string Tempo_ImmediateVariation {
            get {
                return ResourceManager.GetString("Tempo_ImmediateVariation", resourceCulture);
            }
        }
        
        public static string Tempo_Remove {
            get {
                return ResourceManager.GetString("Tempo_Remove", resourceCulture);
            }
        }
        
        public static string Tempo_Transition {
            get {
                return ResourceManager.GetString("Tempo_Transition", resourceCulture);
            }
        }
        
        public static string Tempo_Transition_Beats {
            get {
                return ResourceManager.GetString("Tempo_Transition_Beats", resourceCulture);
            }
        }
        
        public static string Tempo_Transition_Duration {
            get {
                return ResourceManager.GetString("Tempo_Transition_Duration", resourceCulture);
            }
        }
        
        public static string Tempo_Transition_From {
            get {
                return ResourceManager.GetString("Tempo_Transition_From", resourceCulture);
            }
        }
        
        public static string Tempo_Transition_To {
            get {
                return ResourceManager.GetString("Tempo_Transition_To", resourceCulture);
            }
        }
        
        public static string Toolbar_BeatSubdivisions {
            get {
                return ResourceManager.GetString("Toolbar_BeatSubdivisions", resourceCulture);
            }
        }
        
        public static string Toolbar_Countdown_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Countdown_Tooltip", resourceCulture);
            }
        }
        
        public static string Toolbar_DecreaseBeatSubdivisions {
            get {
                return ResourceManager.GetString("Toolbar_DecreaseBeatSubdivisions", resourceCulture);
            }
        }
        
        public static string Toolbar_DecreaseBeatSubdivisions_Details {
            get {
                return ResourceManager.GetString("Toolbar_DecreaseBeatSubdivisions_Details", resourceCulture);
            }
        }
        
        public static string Toolbar_DefaultBeatSubdivisions {
            get {
                return ResourceManager.GetString("Toolbar_DefaultBeatSubdivisions", resourceCulture);
            }
        }
        
        public static string Toolbar_DefaultBeatSubdivisions_Details {
            get {
                return ResourceManager.GetString("Toolbar_DefaultBeatSubdivisions_Details", resourceCulture);
            }
        }
        
        public static string Toolbar_EditionTools {
            get {
                return ResourceManager.GetString("Toolbar_EditionTools", resourceCulture);
            }
        }
        
        public static string Toolbar_EditThisTablature {
            get {
                return ResourceManager.GetString("Toolbar_EditThisTablature", resourceCulture);
            }
        }
        
        public static string Toolbar_ExportFile {
            get {
                return ResourceManager.GetString("Toolbar_ExportFile", resourceCulture);
            }
        }
        
        public static string Toolbar_ExportMP3 {
            get {
                return ResourceManager.GetString("Toolbar_ExportMP3", resourceCulture);
            }
        }
        
        public static string Toolbar_ExportPDF {
            get {
                return ResourceManager.GetString("Toolbar_ExportPDF", resourceCulture);
            }
        }
        
        public static string Toolbar_ExportWAV {
            get {
                return ResourceManager.GetString("Toolbar_ExportWAV", resourceCulture);
            }
        }
        
        public static string Toolbar_File {
            get {
                return ResourceManager.GetString("Toolbar_File", resourceCulture);
            }
        }
        
        public static string Toolbar_FillColor {
            get {
                return ResourceManager.GetString("Toolbar_FillColor", resourceCulture);
            }
        }
        
        public static string Toolbar_FillColor_Details {
            get {
                return ResourceManager.GetString("Toolbar_FillColor_Details", resourceCulture);
            }
        }
        
        public static string Toolbar_IncreaseBeatSubdivisions {
            get {
                return ResourceManager.GetString("Toolbar_IncreaseBeatSubdivisions", resourceCulture);
            }
        }
        
        public static string Toolbar_IncreaseBeatSubdivisions_Details {
            get {
                return ResourceManager.GetString("Toolbar_IncreaseBeatSubdivisions_Details", resourceCulture);
            }
        }
        
        public static string Toolbar_Loop_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Loop_Tooltip", resourceCulture);
            }
        }
        
        public static string Toolbar_Metronome_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Metronome_Tooltip", resourceCulture);
            }
        }
        
        public static string Toolbar_NoteNuance {
            get {
                return ResourceManager.GetString("Toolbar_NoteNuance", resourceCulture);
            }
        }
        
        public static string Toolbar_NoteNuance_Decrease {
            get {
                return ResourceManager.GetString("Toolbar_NoteNuance_Decrease", resourceCulture);
            }
        }
        
        public static string Toolbar_NoteNuance_Increase {
            get {
                return ResourceManager.GetString("Toolbar_NoteNuance_Increase", resourceCulture);
            }
        }
        
        public static string Toolbar_NotesAndEffects {
            get {
                return ResourceManager.GetString("Toolbar_NotesAndEffects", resourceCulture);
            }
        }
        
        public static string Toolbar_Nuance {
            get {
                return ResourceManager.GetString("Toolbar_Nuance", resourceCulture);
            }
        }
        
        public static string Toolbar_Play_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Play_Tooltip", resourceCulture);
            }
        }
        
        public static string Toolbar_PlaybackSettings_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_PlaybackSettings_Tooltip", resourceCulture);
            }
        }
        
        public static string Toolbar_Redo {
            get {
                return ResourceManager.GetString("Toolbar_Redo", resourceCulture);
            }
        }
        
        public static string Toolbar_RelativeSpeed {
            get {
                return ResourceManager.GetString("Toolbar_RelativeSpeed", resourceCulture);
            }
        }
        
        public static string Toolbar_RelativeSpeed_Details {
            get {
                return ResourceManager.GetString("Toolbar_RelativeSpeed_Details", resourceCulture);
            }
        }
        
        public static string Toolbar_Save {
            get {
                return ResourceManager.GetString("Toolbar_Save", resourceCulture);
            }
        }
        
        public static string Toolbar_SaveAs {
            get {
                return ResourceManager.GetString("Toolbar_SaveAs", resourceCulture);
            }
        }
        
        public static string Toolbar_SplitSubdivision {
            get {
                return ResourceManager.GetString("Toolbar_SplitSubdivision", resourceCulture);
            }
        }
        
        public static string Toolbar_SplitSubdivision_Details {
            get {
                return ResourceManager.GetString("Toolbar_SplitSubdivision_Details", resourceCulture);
            }
        }
        
        public static string Toolbar_TabInfo {
            get {
                return ResourceManager.GetString("Toolbar_TabInfo", resourceCulture);
            }
        }
        
        public static string Toolbar_Tempo_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Tempo_Tooltip", resourceCulture);
            }
        }
        
        public static string Toolbar_Undo {
            get {
                return ResourceManager.GetString("Toolbar_Undo", resourceCulture);
            }
        }
        
        public static string Track_AddTrack {
            get {
                return ResourceManager.GetString("Track_AddTrack", resourceCulture);
            }
        }
        
        public static string Track_Error_CannotDelete {
            get {
                return ResourceManager.GetString("Track_Error_CannotDelete", resourceCulture);
            }
        }
        
        public static string Track_Error_CannotDelete_Title {
            get {
                return ResourceManager.GetString("Track_Error_CannotDelete_Title", resourceCulture);
            }
        }
        
        public static string Track_Mute {
            get {
                return ResourceManager.GetString("Track_Mute", resourceCulture);
            }
        }
        
        public static string Track_Solo {
            get {
                return ResourceManager.GetString("Track_Solo", resourceCulture);
            }
        }
        
        public static string Track_Success_TrackDeleted {
            get {
                return ResourceManager.GetString("Track_Success_TrackDeleted", resourceCulture);
            }
        }
        
        public static string Track_TrackName {
            get {
                return ResourceManager.GetString("Track_TrackName", resourceCulture);
            }
        }
        
        public static string Transposition_DialogTitle {
            get {
                return ResourceManager.GetString("Transposition_DialogTitle", resourceCulture);
            }
        }
        
        public static string Transposition_OkButtonText {
            get {
                return ResourceManager.GetString("Transposition_OkButtonText", resourceCulture);
            }
        }
    }
}

namespace SingleFeeder {
    public partial class SharedTextResources {
        
        public static string Editor_btnToggleNumberedListScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnToggleNumberedListScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleSpellcheck {
            get {
                return ResourceManager.GetString("Editor_btnToggleSpellcheck", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleSpellcheckScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnToggleSpellcheckScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleSpellcheckScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnToggleSpellcheckScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnUndoToolTip {
            get {
                return ResourceManager.GetString("Editor_btnUndoToolTip", resourceCulture);
            }
        }
        
        public static string Editor_btnUpdateMIF {
            get {
                return ResourceManager.GetString("Editor_btnUpdateMIF", resourceCulture);
            }
        }
        
        public static string Editor_btnWatermark {
            get {
                return ResourceManager.GetString("Editor_btnWatermark", resourceCulture);
            }
        }
        
        public static string Editor_btnWatermarkScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnWatermarkScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnWebLayout {
            get {
                return ResourceManager.GetString("Editor_btnWebLayout", resourceCulture);
            }
        }
        
        public static string Editor_btnWebLayoutScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnWebLayoutScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_cbAlternatePages {
            get {
                return ResourceManager.GetString("Editor_cbAlternatePages", resourceCulture);
            }
        }
        
        public static string Editor_cbAlternatePagesScreenTip {
            get {
                return ResourceManager.GetString("Editor_cbAlternatePagesScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_cbAlternatePagesScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_cbAlternatePagesScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_cbExceptFirstPage {
            get {
                return ResourceManager.GetString("Editor_cbExceptFirstPage", resourceCulture);
            }
        }
        
        public static string Editor_cbExceptFirstPageScreenTip {
            get {
                return ResourceManager.GetString("Editor_cbExceptFirstPageScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_cbExceptFirstPageScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_cbExceptFirstPageScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_constMenuFullCustomLayersTurnOff {
            get {
                return ResourceManager.GetString("Editor_constMenuFullCustomLayersTurnOff", resourceCulture);
            }
        }
        
        public static string Editor_constMenuFullCustomLayersTurnOn {
            get {
                return ResourceManager.GetString("Editor_constMenuFullCustomLayersTurnOn", resourceCulture);
            }
        }
        
        public static string Editor_defineNewListStyle {
            get {
                return ResourceManager.GetString("Editor_defineNewListStyle", resourceCulture);
            }
        }

        public static string Editor_DocumentNotFullyTranslated {
            get {
                return ResourceManager.GetString("Editor_DocumentNotFullyTranslated", resourceCulture);
            }
        }
        
        public static string Editor_DropTranslation_MBox_NonExistingTranslationUnit {
            get {
                return ResourceManager.GetString("Editor_DropTranslation_MBox_NonExistingTranslationUnit", resourceCulture);
            }
        }
        
        public static string Editor_DropTranslation_MBox_NonExistingTranslationUnit_Title {
            get {
                return ResourceManager.GetString("Editor_DropTranslation_MBox_NonExistingTranslationUnit_Title", resourceCulture);
            }
        }
        
        public static string Editor_ExternalEditorFormatLost_Format {
            get {
                return ResourceManager.GetString("Editor_ExternalEditorFormatLost_Format", resourceCulture);
            }
        }
        
        public static string Editor_ExternalEditorReadOnly_Format {
            get {
                return ResourceManager.GetString("Editor_ExternalEditorReadOnly_Format", resourceCulture);
            }
        }
        
        public static string Editor_labelCurrentKindOfDocument {
            get {
                return ResourceManager.GetString("Editor_labelCurrentKindOfDocument", resourceCulture);
            }
        }
        
        public static string Editor_labelCurrentLanguage {
            get {
                return ResourceManager.GetString("Editor_labelCurrentLanguage", resourceCulture);
            }
        }
        
        public static string Editor_labelHeaderFooterStatus {
            get {
                return ResourceManager.GetString("Editor_labelHeaderFooterStatus", resourceCulture);
            }
        }
        
        public static string Editor_lblChangeLanguage {
            get {
                return ResourceManager.GetString("Editor_lblChangeLanguage", resourceCulture);
            }
        }
        
        public static string Editor_lblCurrentKindOfDocument_Stat1 {
            get {
                return ResourceManager.GetString("Editor_lblCurrentKindOfDocument_Stat1", resourceCulture);
            }
        }
        
        public static string Editor_lblCurrentKindOfDocument_Stat2 {
            get {
                return ResourceManager.GetString("Editor_lblCurrentKindOfDocument_Stat2", resourceCulture);
            }
        }
        
        public static string Editor_lblCurrentKindOfDocument_Stat3 {
            get {
                return ResourceManager.GetString("Editor_lblCurrentKindOfDocument_Stat3", resourceCulture);
            }
        }
        
        public static string Editor_lblCurrentLanguage {
            get {
                return ResourceManager.GetString("Editor_lblCurrentLanguage", resourceCulture);
            }
        }
        
        public static string Editor_lblHeaderFooterStatus_off {
            get {
                return ResourceManager.GetString("Editor_lblHeaderFooterStatus_off", resourceCulture);
            }
        }
        
        public static string Editor_lblHeaderFooterStatus_on {
            get {
                return ResourceManager.GetString("Editor_lblHeaderFooterStatus_on", resourceCulture);
            }
        }
        
        public static string Editor_lblPageNavigation {
            get {
                return ResourceManager.GetString("Editor_lblPageNavigation", resourceCulture);
            }
        }
        
        public static string Editor_lblPageNavigation_Format {
            get {
                return ResourceManager.GetString("Editor_lblPageNavigation_Format", resourceCulture);
            }
        }
        
        public static string Editor_lblShownLanguage {
            get {
                return ResourceManager.GetString("Editor_lblShownLanguage", resourceCulture);
            }
        }
        
        public static string Editor_listLibraryHeader {
            get {
                return ResourceManager.GetString("Editor_listLibraryHeader", resourceCulture);
            }
        }
        
        public static string Editor_marginFooter {
            get {
                return ResourceManager.GetString("Editor_marginFooter", resourceCulture);
            }
        }
        
        public static string Editor_marginFooterScreenTip {
            get {
                return ResourceManager.GetString("Editor_marginFooterScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_marginFooterScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_marginFooterScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_marginHeader {
            get {
                return ResourceManager.GetString("Editor_marginHeader", resourceCulture);
            }
        }
        
        public static string Editor_marginHeaderScreenTip {
            get {
                return ResourceManager.GetString("Editor_marginHeaderScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_marginHeaderScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_marginHeaderScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_msgCalculatingColumnLayout {
            get {
                return ResourceManager.GetString("Editor_msgCalculatingColumnLayout", resourceCulture);
            }
        }
        
        public static string Editor_msgColumnUpdateCanTakeMinutes {
            get {
                return ResourceManager.GetString("Editor_msgColumnUpdateCanTakeMinutes", resourceCulture);
            }
        }
        
        public static string Editor_msgColumnUpdateCanTakeMinutes_Title {
            get {
                return ResourceManager.GetString("Editor_msgColumnUpdateCanTakeMinutes_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgConnectToDatabase {
            get {
                return ResourceManager.GetString("Editor_msgConnectToDatabase", resourceCulture);
            }
        }
        
        public static string Editor_msgConnectToDatabase_Title {
            get {
                return ResourceManager.GetString("Editor_msgConnectToDatabase_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentCouldNotBeSaved_Format {
            get {
                return ResourceManager.GetString("Editor_msgDocumentCouldNotBeSaved_Format", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentHasChangedSaveNow {
            get {
                return ResourceManager.GetString("Editor_msgDocumentHasChangedSaveNow", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentHasChangedSaveNow_Title {
            get {
                return ResourceManager.GetString("Editor_msgDocumentHasChangedSaveNow_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentHasToBeOpenForTranslationunits {
            get {
                return ResourceManager.GetString("Editor_msgDocumentHasToBeOpenForTranslationunits", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentHasToBeOpenForTranslationunits_Title {
            get {
                return ResourceManager.GetString("Editor_msgDocumentHasToBeOpenForTranslationunits_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFromDOCX {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFromDOCX", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFromIDML {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFromIDML", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFromMIF {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFromMIF", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFromPPTX {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFromPPTX", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFromXLIFF {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFromXLIFF", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFullyTranslatedFromPPTX {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFullyTranslatedFromPPTX", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotFullyTranslatedFromPPTX_Title {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotFullyTranslatedFromPPTX_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotYetSaved_Format {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotYetSaved_Format", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotYetSaved_Format_Title {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotYetSaved_Format_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentNotYetSavedAdditional_Format {
            get {
                return ResourceManager.GetString("Editor_msgDocumentNotYetSavedAdditional_Format", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentSaveWasAborted {
            get {
                return ResourceManager.GetString("Editor_msgDocumentSaveWasAborted", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentSaveWasAborted_Title {
            get {
                return ResourceManager.GetString("Editor_msgDocumentSaveWasAborted_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgDocumentSaveWithLanguage_Format {
            get {
                return ResourceManager.GetString("Editor_msgDocumentSaveWithLanguage_Format", resourceCulture);
            }
        }
        
        public static string Editor_msgFirstSaveDocumentInDatabase {
            get {
                return ResourceManager.GetString("Editor_msgFirstSaveDocumentInDatabase", resourceCulture);
            }
        }
        
        public static string Editor_msgFormatingStartCanTakeMinutes {
            get {
                return ResourceManager.GetString("Editor_msgFormatingStartCanTakeMinutes", resourceCulture);
            }
        }
        
        public static string Editor_msgFormatingStartCanTakeMinutes_Title {
            get {
                return ResourceManager.GetString("Editor_msgFormatingStartCanTakeMinutes_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgInfinityLoopDuringInsert {
            get {
                return ResourceManager.GetString("Editor_msgInfinityLoopDuringInsert", resourceCulture);
            }
        }
        
        public static string Editor_msgInsertNotPossibleDragDrop {
            get {
                return ResourceManager.GetString("Editor_msgInsertNotPossibleDragDrop", resourceCulture);
            }
        }
        
        public static string Editor_msgInsertNotPossibleDragDrop_Title {
            get {
                return ResourceManager.GetString("Editor_msgInsertNotPossibleDragDrop_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgKeepFormat {
            get {
                return ResourceManager.GetString("Editor_msgKeepFormat", resourceCulture);
            }
        }
        
        public static string Editor_msgKeepFormat_Title {
            get {
                return ResourceManager.GetString("Editor_msgKeepFormat_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgModulAsReferenceOrCopy {
            get {
                return ResourceManager.GetString("Editor_msgModulAsReferenceOrCopy", resourceCulture);
            }
        }
        
        public static string Editor_msgModulAsReferenceOrCopy_Title {
            get {
                return ResourceManager.GetString("Editor_msgModulAsReferenceOrCopy_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgModuleInItself {
            get {
                return ResourceManager.GetString("Editor_msgModuleInItself", resourceCulture);
            }
        }
        
        public static string Editor_msgModulInModul {
            get {
                return ResourceManager.GetString("Editor_msgModulInModul", resourceCulture);
            }
        }
        
        public static string Editor_msgNoDocumentOpen_Format {
            get {
                return ResourceManager.GetString("Editor_msgNoDocumentOpen_Format", resourceCulture);
            }
        }
        
        public static string Editor_msgNotEnoughMemory {
            get {
                return ResourceManager.GetString("Editor_msgNotEnoughMemory", resourceCulture);
            }
        }
        
        public static string Editor_msgNotEnoughMemory_Title {
            get {
                return ResourceManager.GetString("Editor_msgNotEnoughMemory_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgUnformatedTextNotFoundInClipboard {
            get {
                return ResourceManager.GetString("Editor_msgUnformatedTextNotFoundInClipboard", resourceCulture);
            }
        }
        
        public static string Editor_msgUniLanguageAddSentence {
            get {
                return ResourceManager.GetString("Editor_msgUniLanguageAddSentence", resourceCulture);
            }
        }
        
        public static string Editor_msgUniLanguageAddSentence_Title {
            get {
                return ResourceManager.GetString("Editor_msgUniLanguageAddSentence_Title", resourceCulture);
            }
        }
        
        public static string Editor_msgUpdatePictures {
            get {
                return ResourceManager.GetString("Editor_msgUpdatePictures", resourceCulture);
            }
        }
        
        public static string Editor_msgUpdatePictures_Title {
            get {
                return ResourceManager.GetString("Editor_msgUpdatePictures_Title", resourceCulture);
            }
        }
        
        public static string Editor_pageBreakHeader {
            get {
                return ResourceManager.GetString("Editor_pageBreakHeader", resourceCulture);
            }
        }
        
        public static string Editor_PageMarginModerate {
            get {
                return ResourceManager.GetString("Editor_PageMarginModerate", resourceCulture);
            }
        }
        
        public static string Editor_PageMarginNarrow {
            get {
                return ResourceManager.GetString("Editor_PageMarginNarrow", resourceCulture);
            }
        }
        
        public static string Editor_PageMarginNormal {
            get {
                return ResourceManager.GetString("Editor_PageMarginNormal", resourceCulture);
            }
        }
        
        public static string Editor_PageMarginWide {
            get {
                return ResourceManager.GetString("Editor_PageMarginWide", resourceCulture);
            }
        }
        
        public static string Editor_PageOrientationLandscape {
            get {
                return ResourceManager.GetString("Editor_PageOrientationLandscape", resourceCulture);
            }
        }
        
        public static string Editor_PageOrientationPortrait {
            get {
                return ResourceManager.GetString("Editor_PageOrientationPortrait", resourceCulture);
            }
        }
        
        public static string Editor_PageOrientationRotate180 {
            get {
                return ResourceManager.GetString("Editor_PageOrientationRotate180", resourceCulture);
            }
        }
        
        public static string Editor_PageOrientationRotate270 {
            get {
                return ResourceManager.GetString("Editor_PageOrientationRotate270", resourceCulture);
            }
        }
        
        public static string Editor_rdhMultiColumns {
            get {
                return ResourceManager.GetString("Editor_rdhMultiColumns", resourceCulture);
            }
        }
        
        public static string Editor_RemoveHardReturns_Question {
            get {
                return ResourceManager.GetString("Editor_RemoveHardReturns_Question", resourceCulture);
            }
        }
        
        public static string Editor_RemoveHardReturns_QuestionHeader {
            get {
                return ResourceManager.GetString("Editor_RemoveHardReturns_QuestionHeader", resourceCulture);
            }
        }
        
        public static string Editor_rrgCheck {
            get {
                return ResourceManager.GetString("Editor_rrgCheck", resourceCulture);
            }
        }
        
        public static string Editor_rrgClipboard {
            get {
                return ResourceManager.GetString("Editor_rrgClipboard", resourceCulture);
            }
        }
        
        public static string Editor_rrgComments {
            get {
                return ResourceManager.GetString("Editor_rrgComments", resourceCulture);
            }
        }
        
        public static string Editor_rrgFolders {
            get {
                return ResourceManager.GetString("Editor_rrgFolders", resourceCulture);
            }
        }
        
        public static string Editor_rrgFont {
            get {
                return ResourceManager.GetString("Editor_rrgFont", resourceCulture);
            }
        }
        
        public static string Editor_rrgFormats {
            get {
                return ResourceManager.GetString("Editor_rrgFormats", resourceCulture);
            }
        }
        
        public static string Editor_rrgGeneral {
            get {
                return ResourceManager.GetString("Editor_rrgGeneral", resourceCulture);
            }
        }
        
        public static string Editor_rrgHeaderAndFooter {
            get {
                return ResourceManager.GetString("Editor_rrgHeaderAndFooter", resourceCulture);
            }
        }
        
        public static string Editor_rrgImages {
            get {
                return ResourceManager.GetString("Editor_rrgImages", resourceCulture);
            }
        }
        
        public static string Editor_rrgInsert {
            get {
                return ResourceManager.GetString("Editor_rrgInsert", resourceCulture);
            }
        }
        
        public static string Editor_rrgLines {
            get {
                return ResourceManager.GetString("Editor_rrgLines", resourceCulture);
            }
        }
        
        public static string Editor_rrgLinks {
            get {
                return ResourceManager.GetString("Editor_rrgLinks", resourceCulture);
            }
        }
        
        public static string Editor_rrgNavigation {
            get {
                return ResourceManager.GetString("Editor_rrgNavigation", resourceCulture);
            }
        }
        
        public static string Editor_rrgOptions {
            get {
                return ResourceManager.GetString("Editor_rrgOptions", resourceCulture);
            }
        }
        
        public static string Editor_rrgPages {
            get {
                return ResourceManager.GetString("Editor_rrgPages", resourceCulture);
            }
        }
        
        public static string Editor_rrgPageSetup {
            get {
                return ResourceManager.GetString("Editor_rrgPageSetup", resourceCulture);
            }
        }
        
        public static string Editor_rrgParagraph {
            get {
                return ResourceManager.GetString("Editor_rrgParagraph", resourceCulture);
            }
        }
        
        public static string Editor_rrgParagraphScreenTip {
            get {
                return ResourceManager.GetString("Editor_rrgParagraphScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_rrgParagraphScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_rrgParagraphScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_rrgPostion {
            get {
                return ResourceManager.GetString("Editor_rrgPostion", resourceCulture);
            }
        }
        
        public static string Editor_rrgTables {
            get {
                return ResourceManager.GetString("Editor_rrgTables", resourceCulture);
            }
        }
        
        public static string Editor_rrgText {
            get {
                return ResourceManager.GetString("Editor_rrgText", resourceCulture);
            }
        }
        
        public static string Editor_rrgView {
            get {
                return ResourceManager.GetString("Editor_rrgView", resourceCulture);
            }
        }
        
        public static string Editor_rrgWatermarkTitle {
            get {
                return ResourceManager.GetString("Editor_rrgWatermarkTitle", resourceCulture);
            }
        }
        
        public static string Editor_segmentBreakHeader {
            get {
                return ResourceManager.GetString("Editor_segmentBreakHeader", resourceCulture);
            }
        }
        
        public static string Editor_StyleBoundsError {
            get {
                return ResourceManager.GetString("Editor_StyleBoundsError", resourceCulture);
            }
        }
        
        public static string Editor_tabDesign {
            get {
                return ResourceManager.GetString("Editor_tabDesign", resourceCulture);
            }
        }
        
        public static string Editor_tabFormatting {
            get {
                return ResourceManager.GetString("Editor_tabFormatting", resourceCulture);
            }
        }
        
        public static string Editor_tabInsert {
            get {
                return ResourceManager.GetString("Editor_tabInsert", resourceCulture);
            }
        }
        
        public static string Editor_tabLanguages {
            get {
                return ResourceManager.GetString("Editor_tabLanguages", resourceCulture);
            }
        }
        
        public static string Editor_tabOutput {
            get {
                return ResourceManager.GetString("Editor_tabOutput", resourceCulture);
            }
        }
        
        public static string Editor_tabReadin {
            get {
                return ResourceManager.GetString("Editor_tabReadin", resourceCulture);
            }
        }
        
        public static string Editor_tabWrite {
            get {
                return ResourceManager.GetString("Editor_tabWrite", resourceCulture);
            }
        }
        
        public static string Editor_tbMultiColumn1 {
            get {
                return ResourceManager.GetString("Editor_tbMultiColumn1", resourceCulture);
            }
        }
        
        public static string Editor_tbMultiColumn2 {
            get {
                return ResourceManager.GetString("Editor_tbMultiColumn2", resourceCulture);
            }
        }
        
        public static string Editor_tbMultiColumn3 {
            get {
                return ResourceManager.GetString("Editor_tbMultiColumn3", resourceCulture);
            }
        }
        
        public static string Editor_tbUpdateMcts {
            get {
                return ResourceManager.GetString("Editor_tbUpdateMcts", resourceCulture);
            }
        }
        
        public static string Editor_TogStartFMProcessToolTipOff {
            get {
                return ResourceManager.GetString("Editor_TogStartFMProcessToolTipOff", resourceCulture);
            }
        }
        
        public static string Editor_TogStartFMProcessToolTipOn {
            get {
                return ResourceManager.GetString("Editor_TogStartFMProcessToolTipOn", resourceCulture);
            }
        }
        
        public static string Editor_TogStartPowerPointProcessToolTipOff {
            get {
                return ResourceManager.GetString("Editor_TogStartPowerPointProcessToolTipOff", resourceCulture);
            }
        }
        
        public static string Editor_TogStartPowerPointProcessToolTipOn {
            get {
                return ResourceManager.GetString("Editor_TogStartPowerPointProcessToolTipOn", resourceCulture);
            }
        }
        
        public static string Editor_TogStartWordProcessToolTipOff {
            get {
                return ResourceManager.GetString("Editor_TogStartWordProcessToolTipOff", resourceCulture);
            }
        }
        
        public static string Editor_TogStartWordProcessToolTipOn {
            get {
                return ResourceManager.GetString("Editor_TogStartWordProcessToolTipOn", resourceCulture);
            }
        }

        public static string editorAssist_msgNoInput {
            get {
                return ResourceManager.GetString("editorAssist_msgNoInput", resourceCulture);
            }
        }
        
        public static string editorAssist_msgXMLNotValid {
            get {
                return ResourceManager.GetString("editorAssist_msgXMLNotValid", resourceCulture);
            }
        }
        
        public static string EditorDocumentCaller_msgDocumentAlreadyOpen {
            get {
                return ResourceManager.GetString("EditorDocumentCaller_msgDocumentAlreadyOpen", resourceCulture);
            }
        }
        
        public static string EditorDocumentCaller_msgDocumentAlreadyOpen_Title {
            get {
                return ResourceManager.GetString("EditorDocumentCaller_msgDocumentAlreadyOpen_Title", resourceCulture);
            }
        }

        public static string EditStatusDialog_lblName {
            get {
                return ResourceManager.GetString("EditStatusDialog_lblName", resourceCulture);
            }
        }

        public static string EditStatusDialog_msgNameTheStatus {
            get {
                return ResourceManager.GetString("EditStatusDialog_msgNameTheStatus", resourceCulture);
            }
        }

        public static string EditStatusDialog_statFlagBlocked {
            get {
                return ResourceManager.GetString("EditStatusDialog_statFlagBlocked", resourceCulture);
            }
        }

        public static string EditStatusDialog_statFlagForDocuments {
            get {
                return ResourceManager.GetString("EditStatusDialog_statFlagForDocuments", resourceCulture);
            }
        }

        public static string EditStatusDialog_statFlagForTranslations {
            get {
                return ResourceManager.GetString("EditStatusDialog_statFlagForTranslations", resourceCulture);
            }
        }

        public static string EditStatusDialog_statFlagShowInSatellite {
            get {
                return ResourceManager.GetString("EditStatusDialog_statFlagShowInSatellite", resourceCulture);
            }
        }

        public static string EditStatusDialog_Title {
            get {
                return ResourceManager.GetString("EditStatusDialog_Title", resourceCulture);
            }
        }

        public static string EditStatusDialog_TitleXAML {
            get {
                return ResourceManager.GetString("EditStatusDialog_TitleXAML", resourceCulture);
            }
        }

        public static string EnterNameDialog_btn_addNew {
            get {
                return ResourceManager.GetString("EnterNameDialog_btn_addNew", resourceCulture);
            }
        }

        public static string EnterNameDialog_btn_addRename {
            get {
                return ResourceManager.GetString("EnterNameDialog_btn_addRename", resourceCulture);
            }
        }

        public static string EnterNameDialog_btnAdd {
            get {
                return ResourceManager.GetString("EnterNameDialog_btnAdd", resourceCulture);
            }
        }

        public static string EnterNameDialog_lblName {
            get {
                return ResourceManager.GetString("EnterNameDialog_lblName", resourceCulture);
            }
        }

        public static string EnterNameDialog_msgEnterName {
            get {
                return ResourceManager.GetString("EnterNameDialog_msgEnterName", resourceCulture);
            }
        }

        public static string EnterNameDialog_msgNamesAreEqual {
            get {
                return ResourceManager.GetString("EnterNameDialog_msgNamesAreEqual", resourceCulture);
            }
        }

        public static string EnterNameDialog_TitleNew_Format {
            get {
                return ResourceManager.GetString("EnterNameDialog_TitleNew_Format", resourceCulture);
            }
        }

        public static string EnterNameDialog_TitleRename_Format {
            get {
                return ResourceManager.GetString("EnterNameDialog_TitleRename_Format", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_btnCancelMergeImages {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_btnCancelMergeImages", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_btnChangeCategory {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_btnChangeCategory", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_btnMergeImages {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_btnMergeImages", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_btnSkip {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_btnSkip", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_btnUseDocumentImage {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_btnUseDocumentImage", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_lblCategory {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_lblCategory", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_lblImageFromDatabase {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_lblImageFromDatabase", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_lblImageFromDocument {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_lblImageFromDocument", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_lblNewName {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_lblNewName", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageNameTakenInCategory1_Format {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageNameTakenInCategory1_Format", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageNameTakenInCategory1_Format_Title {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageNameTakenInCategory1_Format_Title", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageNameTakenInCategory2_Format {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageNameTakenInCategory2_Format", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageNameTakenInCategory2_Format_Title {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageNameTakenInCategory2_Format_Title", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageNameTakenInCategory3_Format {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageNameTakenInCategory3_Format", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageTooBigForDatabase {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageTooBigForDatabase", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageUploadalreadyExists_Format {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageUploadalreadyExists_Format", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_msgImageUploadalreadyExists_Format_Title {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_msgImageUploadalreadyExists_Format_Title", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_NameTooLong_Format {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_NameTooLong_Format", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_NoName {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_NoName", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_tbHeader {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_tbHeader", resourceCulture);
            }
        }

        public static string EnterNameForNewImage_Title {
            get {
                return ResourceManager.GetString("EnterNameForNewImage_Title", resourceCulture);
            }
        }

        public static string EnterNameForSvgImage_Title {
            get {
                return ResourceManager.GetString("EnterNameForSvgImage_Title", resourceCulture);
            }
        }
    }
}

namespace SingleFeeder {
    public partial class SharedTextResources {
        
        public static string ErrorHeader {
            get {
                return ResourceManager.GetString("ErrorHeader", resourceCulture);
            }
        }
        
        public static string ExcelExtensionConflict {
            get {
                return ResourceManager.GetString("ExcelExtensionConflict", resourceCulture);
            }
        }
        
        public static string ExcelExtensionReport {
            get {
                return ResourceManager.GetString("ExcelExtensionReport", resourceCulture);
            }
        }
        
        public static string ExcelExtensionTranslationPairError {
            get {
                return ResourceManager.GetString("ExcelExtensionTranslationPairError", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_CommentHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_CommentHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_ErrorHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_ErrorHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_IDsHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_IDsHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_LengthHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_LengthHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_ModifiedHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_ModifiedHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_NoData_Format {
            get {
                return ResourceManager.GetString("ExcelFileCreator_NoData_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_NoData_Header {
            get {
                return ResourceManager.GetString("ExcelFileCreator_NoData_Header", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_NoDataAllInProgress {
            get {
                return ResourceManager.GetString("ExcelFileCreator_NoDataAllInProgress", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_NoDataAllTranslated {
            get {
                return ResourceManager.GetString("ExcelFileCreator_NoDataAllTranslated", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_OldTargetTextHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_OldTargetTextHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_OriginalTranslation {
            get {
                return ResourceManager.GetString("ExcelFileCreator_OriginalTranslation", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_ReportHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_ReportHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_StatusHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_StatusHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreator_TerminologyHeader {
            get {
                return ResourceManager.GetString("ExcelFileCreator_TerminologyHeader", resourceCulture);
            }
        }
        
        public static string ExcelFileCreatorComplex_msgAlreadyInTranslation_Format {
            get {
                return ResourceManager.GetString("ExcelFileCreatorComplex_msgAlreadyInTranslation_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileCreatorComplex_msgAlreadyInTranslation_Format_Title {
            get {
                return ResourceManager.GetString("ExcelFileCreatorComplex_msgAlreadyInTranslation_Format_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgBaseLanguageRestriction_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgBaseLanguageRestriction_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgLanguagesDoNotMatch_Format {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgLanguagesDoNotMatch_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgLanguagesDoNotMatch_Format_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgLanguagesDoNotMatch_Format_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgRemoveWorksheetProtection {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgRemoveWorksheetProtection", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgRemoveWorksheetProtection_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgRemoveWorksheetProtection_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgSourceLanguageDoesNotMatch_Format {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgSourceLanguageDoesNotMatch_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgSourceLanguageDoesNotMatch_Format_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgSourceLanguageDoesNotMatch_Format_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgSourceLanguageNotFound_Format {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgSourceLanguageNotFound_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgSourceLanguageNotFound_Format_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgSourceLanguageNotFound_Format_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgTargetLanguageNotFound_Format {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgTargetLanguageNotFound_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterBase_msgTargetLanguageNotFound_Format_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterBase_msgTargetLanguageNotFound_Format_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_constAdditionalErrorInformation {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_constAdditionalErrorInformation", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgExelImportReport_Format {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgExelImportReport_Format", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgExelImportReport_Format_Reason1 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgExelImportReport_Format_Reason1", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgExelImportReport_Format_Reason2 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgExelImportReport_Format_Reason2", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgExelImportReport_Format_Reason3 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgExelImportReport_Format_Reason3", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgTranslationHalfIsUnchanged {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgTranslationHalfIsUnchanged", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgTranslationHalfIsUnchanged_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgTranslationHalfIsUnchanged_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgTranslationNotImportedInvalidData {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgTranslationNotImportedInvalidData", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgTranslationNotImportedInvalidData_Title {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgTranslationNotImportedInvalidData_Title", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part01 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part01", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part02 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part02", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part03 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part03", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part04 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part04", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part05 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part05", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part06 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part06", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part07 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part07", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part08 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part08", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part09 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part09", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part10 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part10", resourceCulture);
            }
        }
        
        public static string ExcelFileImporterComplex_msgValidateSpans_Format_Part11 {
            get {
                return ResourceManager.GetString("ExcelFileImporterComplex_msgValidateSpans_Format_Part11", resourceCulture);
            }
        }
        
        public static string excelFilter {
            get {
                return ResourceManager.GetString("excelFilter", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgExcelCouldNotBeFound {
            get {
                return ResourceManager.GetString("ExcelHelper_msgExcelCouldNotBeFound", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgExcelCouldNotBeOpened {
            get {
                return ResourceManager.GetString("ExcelHelper_msgExcelCouldNotBeOpened", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgExcelDocumentIsalreadyOpen_Format {
            get {
                return ResourceManager.GetString("ExcelHelper_msgExcelDocumentIsalreadyOpen_Format", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgMoveFile_Format_Part1 {
            get {
                return ResourceManager.GetString("ExcelHelper_msgMoveFile_Format_Part1", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgMoveFile_Format_Part2 {
            get {
                return ResourceManager.GetString("ExcelHelper_msgMoveFile_Format_Part2", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgMoveFile_Format_Part3 {
            get {
                return ResourceManager.GetString("ExcelHelper_msgMoveFile_Format_Part3", resourceCulture);
            }
        }
        
        public static string ExcelHelper_msgMoveFile_Format_Part4 {
            get {
                return ResourceManager.GetString("ExcelHelper_msgMoveFile_Format_Part4", resourceCulture);
            }
        }
        
        public static string ExcelTranslationStateError {
            get {
                return ResourceManager.GetString("ExcelTranslationStateError", resourceCulture);
            }
        }
        
        public static string ExcelTranslationStateNew {
            get {
                return ResourceManager.GetString("ExcelTranslationStateNew", resourceCulture);
            }
        }
        
        public static string ExcelTranslationStateNewWithFormats {
            get {
                return ResourceManager.GetString("ExcelTranslationStateNewWithFormats", resourceCulture);
            }
        }
        
        public static string ExcelTranslationStatePreTranslated {
            get {
                return ResourceManager.GetString("ExcelTranslationStatePreTranslated", resourceCulture);
            }
        }
        
        public static string ExcelTranslationStatePreTranslatedMissingFormat {
            get {
                return ResourceManager.GetString("ExcelTranslationStatePreTranslatedMissingFormat", resourceCulture);
            }
        }
        
        public static string ExcelTranslationStateProposedNoFormat {
            get {
                return ResourceManager.GetString("ExcelTranslationStateProposedNoFormat", resourceCulture);
            }
        }
        
        public static string ExcelTranslationSwapper_msgOverrideFile_Format {
            get {
                return ResourceManager.GetString("ExcelTranslationSwapper_msgOverrideFile_Format", resourceCulture);
            }
        }
        
        public static string ExcelTranslationSwapper_msgOverrideFile_Format_Title {
            get {
                return ResourceManager.GetString("ExcelTranslationSwapper_msgOverrideFile_Format_Title", resourceCulture);
            }
        }
        
        public static string ExtProgramDOCX {
            get {
                return ResourceManager.GetString("ExtProgramDOCX", resourceCulture);
            }
        }
        
        public static string ExtProgramIDML {
            get {
                return ResourceManager.GetString("ExtProgramIDML", resourceCulture);
            }
        }
        
        public static string ExtProgramMIF {
            get {
                return ResourceManager.GetString("ExtProgramMIF", resourceCulture);
            }
        }
        
        public static string ExtProgramPPTX {
            get {
                return ResourceManager.GetString("ExtProgramPPTX", resourceCulture);
            }
        }
        
        public static string Extras {
            get {
                return ResourceManager.GetString("Extras", resourceCulture);
            }
        }
        
        public static string FgMessageBox_msgError {
            get {
                return ResourceManager.GetString("FgMessageBox_msgError", resourceCulture);
            }
        }
        
        public static string Finished {
            get {
                return ResourceManager.GetString("Finished", resourceCulture);
            }
        }
        
        public static string FullTextSearch_btnUpdate {
            get {
                return ResourceManager.GetString("FullTextSearch_btnUpdate", resourceCulture);
            }
        }
        
        public static string FullTextSearch_btnUpdateToolTip {
            get {
                return ResourceManager.GetString("FullTextSearch_btnUpdateToolTip", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_HyperlinkDemo {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_HyperlinkDemo", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_HyperlinkManual {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_HyperlinkManual", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_HyperlinkWebinar {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_HyperlinkWebinar", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_NavigateUriManual {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_NavigateUriManual", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_NavigateUriWebinar {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_NavigateUriWebinar", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_TbDemo {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_TbDemo", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_TbManual {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_TbManual", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_TbWebinar {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_TbWebinar", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_TbWelcome {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_TbWelcome", resourceCulture);
            }
        }
        
        public static string GettingsStartedWindow_Title {
            get {
                return ResourceManager.GetString("GettingsStartedWindow_Title", resourceCulture);
            }
        }
        
        public static string HighlightColorPicker_NoColorText {
            get {
                return ResourceManager.GetString("HighlightColorPicker_NoColorText", resourceCulture);
            }
        }
        
        public static string HintHeader {
            get {
                return ResourceManager.GetString("HintHeader", resourceCulture);
            }
        }
        
        public static string htmlFilter {
            get {
                return ResourceManager.GetString("htmlFilter", resourceCulture);
            }
        }
        
        public static string IDML_ExportError {
            get {
                return ResourceManager.GetString("IDML_ExportError", resourceCulture);
            }
        }
        
        public static string idmlFilter {
            get {
                return ResourceManager.GetString("idmlFilter", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string ItemShowAll {
            get {
                return ResourceManager.GetString("ItemShowAll", resourceCulture);
            }
        }
        
        public static string keyAlt {
            get {
                return ResourceManager.GetString("keyAlt", resourceCulture);
            }
        }
        
        public static string keyAltGr {
            get {
                return ResourceManager.GetString("keyAltGr", resourceCulture);
            }
        }
        
        public static string keyControl {
            get {
                return ResourceManager.GetString("keyControl", resourceCulture);
            }
        }
        
        public static string KeyFigures {
            get {
                return ResourceManager.GetString("KeyFigures", resourceCulture);
            }
        }
        
        public static string KeyFiguresAnnual {
            get {
                return ResourceManager.GetString("KeyFiguresAnnual", resourceCulture);
            }
        }
        
        public static string KeySetter_MessageChooseAKey {
            get {
                return ResourceManager.GetString("KeySetter_MessageChooseAKey", resourceCulture);
            }
        }
        
        public static string KeySetter_MessageHeaderChooseAKey {
            get {
                return ResourceManager.GetString("KeySetter_MessageHeaderChooseAKey", resourceCulture);
            }
        }
        
        public static string KeySetter_MessageHeaderTwoKeysMaximum {
            get {
                return ResourceManager.GetString("KeySetter_MessageHeaderTwoKeysMaximum", resourceCulture);
            }
        }
        
        public static string KeySetter_MessageTwoKeysMaximum {
            get {
                return ResourceManager.GetString("KeySetter_MessageTwoKeysMaximum", resourceCulture);
            }
        }
        
        public static string keyShift {
            get {
                return ResourceManager.GetString("keyShift", resourceCulture);
            }
        }
        
        public static string LabelNoSearchResultsFound {
            get {
                return ResourceManager.GetString("LabelNoSearchResultsFound", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string LanguageColon {
            get {
                return ResourceManager.GetString("LanguageColon", resourceCulture);
            }
        }
        
        public static string Languages {
            get {
                return ResourceManager.GetString("Languages", resourceCulture);
            }
        }
        
        public static string lblSourceLanguage {
            get {
                return ResourceManager.GetString("lblSourceLanguage", resourceCulture);
            }
        }
        
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        public static string LoadStylesheetDlg_Title {
            get {
                return ResourceManager.GetString("LoadStylesheetDlg_Title", resourceCulture);
            }
        }
        
        public static string MainMIFInterface_ExMIFUpdateNotOriginalLanguage_Format {
            get {
                return ResourceManager.GetString("MainMIFInterface_ExMIFUpdateNotOriginalLanguage_Format", resourceCulture);
            }
        }
        
        public static string MainMIFInterface_msgColorNotKnownInFramemaker {
            get {
                return ResourceManager.GetString("MainMIFInterface_msgColorNotKnownInFramemaker", resourceCulture);
            }
        }
        
        public static string MainMIFInterface_msgMIFFilealreadyExists_Format {
            get {
                return ResourceManager.GetString("MainMIFInterface_msgMIFFilealreadyExists_Format", resourceCulture);
            }
        }
        
        public static string MainMIFInterface_msgMIFFilealreadyExists_Format_Title {
            get {
                return ResourceManager.GetString("MainMIFInterface_msgMIFFilealreadyExists_Format_Title", resourceCulture);
            }
        }
        
        public static string MainWindow_btnConfigDatabase {
            get {
                return ResourceManager.GetString("MainWindow_btnConfigDatabase", resourceCulture);
            }
        }
        
        public static string MainWindow_btnConfigStatuses_failure {
            get {
                return ResourceManager.GetString("MainWindow_btnConfigStatuses_failure", resourceCulture);
            }
        }
        
        public static string MainWindow_btnConfigStatuses_success {
            get {
                return ResourceManager.GetString("MainWindow_btnConfigStatuses_success", resourceCulture);
            }
        }
        
        public static string MainWindow_btnDocumentDatabase {
            get {
                return ResourceManager.GetString("MainWindow_btnDocumentDatabase", resourceCulture);
            }
        }
        
        public static string MainWindow_btnDocumentTranslationToolTip {
            get {
                return ResourceManager.GetString("MainWindow_btnDocumentTranslationToolTip", resourceCulture);
            }
        }
        
        public static string MainWindow_btnEnableDisableTipsScreenTipDesc {
            get {
                return ResourceManager.GetString("MainWindow_btnEnableDisableTipsScreenTipDesc", resourceCulture);
            }
        }
        
        public static string MainWindow_btnEnableDisableTipsScreenTipTitle {
            get {
                return ResourceManager.GetString("MainWindow_btnEnableDisableTipsScreenTipTitle", resourceCulture);
            }
        }
        
        public static string MainWindow_btnGettingStarted {
            get {
                return ResourceManager.GetString("MainWindow_btnGettingStarted", resourceCulture);
            }
        }
        
        public static string MainWindow_btnManageTranslations {
            get {
                return ResourceManager.GetString("MainWindow_btnManageTranslations", resourceCulture);
            }
        }
        
        public static string MainWindow_btnModuleDatabase {
            get {
                return ResourceManager.GetString("MainWindow_btnModuleDatabase", resourceCulture);
            }
        }
        
        public static string MainWindow_btnPictureDatabase {
            get {
                return ResourceManager.GetString("MainWindow_btnPictureDatabase", resourceCulture);
            }
        }
        
        public static string MainWindow_btnPictureDatabaseToolTip {
            get {
                return ResourceManager.GetString("MainWindow_btnPictureDatabaseToolTip", resourceCulture);
            }
        }
        
        public static string MainWindow_btnPictureTranslation {
            get {
                return ResourceManager.GetString("MainWindow_btnPictureTranslation", resourceCulture);
            }
        }
        
        public static string MainWindow_btnPictureTranslationToolTipFooterTitle {
            get {
                return ResourceManager.GetString("MainWindow_btnPictureTranslationToolTipFooterTitle", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSearchBook_Format {
            get {
                return ResourceManager.GetString("MainWindow_btnSearchBook_Format", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSearchFormatting {
            get {
                return ResourceManager.GetString("MainWindow_btnSearchFormatting", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSearchFuzzy {
            get {
                return ResourceManager.GetString("MainWindow_btnSearchFuzzy", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSearchFuzzy_ToolTip {
            get {
                return ResourceManager.GetString("MainWindow_btnSearchFuzzy_ToolTip", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSearchTerminology {
            get {
                return ResourceManager.GetString("MainWindow_btnSearchTerminology", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSearchText {
            get {
                return ResourceManager.GetString("MainWindow_btnSearchText", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSeperatorsAndBlacklist {
            get {
                return ResourceManager.GetString("MainWindow_btnSeperatorsAndBlacklist", resourceCulture);
            }
        }
        
        public static string MainWindow_btnShowStatistics_failure {
            get {
                return ResourceManager.GetString("MainWindow_btnShowStatistics_failure", resourceCulture);
            }
        }
        
        public static string MainWindow_btnShowStatistics_success {
            get {
                return ResourceManager.GetString("MainWindow_btnShowStatistics_success", resourceCulture);
            }
        }
        
        public static string MainWindow_btnShowVariables_failure {
            get {
                return ResourceManager.GetString("MainWindow_btnShowVariables_failure", resourceCulture);
            }
        }
        
        public static string MainWindow_btnShowVariables_success {
            get {
                return ResourceManager.GetString("MainWindow_btnShowVariables_success", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSwapTranslations {
            get {
                return ResourceManager.GetString("MainWindow_btnSwapTranslations", resourceCulture);
            }
        }
        
        public static string MainWindow_btnSwapTranslationsToolTipTitle {
            get {
                return ResourceManager.GetString("MainWindow_btnSwapTranslationsToolTipTitle", resourceCulture);
            }
        }
        
        public static string MainWindow_btnTextBlockDatabase {
            get {
                return ResourceManager.GetString("MainWindow_btnTextBlockDatabase", resourceCulture);
            }
        }
        
        public static string MainWindow_btnTranslationReadIn {
            get {
                return ResourceManager.GetString("MainWindow_btnTranslationReadIn", resourceCulture);
            }
        }
        
        public static string MainWindow_btnTranslationReadout {
            get {
                return ResourceManager.GetString("MainWindow_btnTranslationReadout", resourceCulture);
            }
        }
        
        public static string MainWindow_ClickToOpen {
            get {
                return ResourceManager.GetString("MainWindow_ClickToOpen", resourceCulture);
            }
        }
        
        public static string MainWindow_closingSuccess {
            get {
                return ResourceManager.GetString("MainWindow_closingSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorLoadingDB {
            get {
                return ResourceManager.GetString("MainWindow_ctorLoadingDB", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorLoadingDBSuccess {
            get {
                return ResourceManager.GetString("MainWindow_ctorLoadingDBSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorLoadingEditor {
            get {
                return ResourceManager.GetString("MainWindow_ctorLoadingEditor", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorLoadingEditorSuccess {
            get {
                return ResourceManager.GetString("MainWindow_ctorLoadingEditorSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorSFStart {
            get {
                return ResourceManager.GetString("MainWindow_ctorSFStart", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorSFStartNoDBConnection {
            get {
                return ResourceManager.GetString("MainWindow_ctorSFStartNoDBConnection", resourceCulture);
            }
        }
        
        public static string MainWindow_ctorSFStartSuccess {
            get {
                return ResourceManager.GetString("MainWindow_ctorSFStartSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDBSettings {
            get {
                return ResourceManager.GetString("MainWindow_loadingDBSettings", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDBSettingsFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingDBSettingsFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDBSettingsSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingDBSettingsSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDocumentList {
            get {
                return ResourceManager.GetString("MainWindow_loadingDocumentList", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDocumentListFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingDocumentListFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDocumentListSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingDocumentListSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDocumentView {
            get {
                return ResourceManager.GetString("MainWindow_loadingDocumentView", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDocumentViewFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingDocumentViewFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingDocumentViewSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingDocumentViewSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingExtraSettings {
            get {
                return ResourceManager.GetString("MainWindow_loadingExtraSettings", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingExtraSettingsFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingExtraSettingsFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingExtraSettingsSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingExtraSettingsSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingPictureTranslation {
            get {
                return ResourceManager.GetString("MainWindow_loadingPictureTranslation", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingPictureTranslationFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingPictureTranslationFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingPictureTranslationSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingPictureTranslationSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingPictureView {
            get {
                return ResourceManager.GetString("MainWindow_loadingPictureView", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingPictureViewFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingPictureViewFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingPictureViewSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingPictureViewSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingTextSearch {
            get {
                return ResourceManager.GetString("MainWindow_loadingTextSearch", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingTextSearchFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingTextSearchFailure", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingTextSearchSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingTextSearchSuccess", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingTranslationDetails {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationDetails", resourceCulture);
            }
        }
        
        public static string MainWindow_loadingTranslationDetailsFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationDetailsFailure", resourceCulture);
            }
        }
    }
}

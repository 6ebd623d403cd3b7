namespace SingleFeeder {
    public partial class SharedTextResources {
        
        public static string UCSearch_condMsgDragAndDrop {
            get {
                return ResourceManager.GetString("UCSearch_condMsgDragAndDrop", resourceCulture);
            }
        }
        
        public static string UCSearch_gbpFilter {
            get {
                return ResourceManager.GetString("UCSearch_gbpFilter", resourceCulture);
            }
        }
        
        public static string UCSearch_gbpTextsearch {
            get {
                return ResourceManager.GetString("UCSearch_gbpTextsearch", resourceCulture);
            }
        }
        
        public static string UCSearch_lblFilter {
            get {
                return ResourceManager.GetString("UCSearch_lblFilter", resourceCulture);
            }
        }
        
        public static string UCSearch_lblFormatting {
            get {
                return ResourceManager.GetString("UCSearch_lblFormatting", resourceCulture);
            }
        }
        
        public static string UCSearch_lblFuzzyMatches {
            get {
                return ResourceManager.GetString("UCSearch_lblFuzzyMatches", resourceCulture);
            }
        }
        
        public static string UCSearch_lblTerminology {
            get {
                return ResourceManager.GetString("UCSearch_lblTerminology", resourceCulture);
            }
        }
        
        public static string UCSearch_lblTextSearch {
            get {
                return ResourceManager.GetString("UCSearch_lblTextSearch", resourceCulture);
            }
        }
        
        public static string UCSearch_mItemOpen_Format {
            get {
                return ResourceManager.GetString("UCSearch_mItemOpen_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_mItemOpenExt_Format {
            get {
                return ResourceManager.GetString("UCSearch_mItemOpenExt_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_mItemShow_Format {
            get {
                return ResourceManager.GetString("UCSearch_mItemShow_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_msgSearchRemoveTranslationUnit {
            get {
                return ResourceManager.GetString("UCSearch_msgSearchRemoveTranslationUnit", resourceCulture);
            }
        }
        
        public static string UCSearch_msgSearchRemoveTranslationUnit_Title {
            get {
                return ResourceManager.GetString("UCSearch_msgSearchRemoveTranslationUnit_Title", resourceCulture);
            }
        }
        
        public static string UCSearch_NoFormatting_Format {
            get {
                return ResourceManager.GetString("UCSearch_NoFormatting_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_NoFuzzyMatches_Format {
            get {
                return ResourceManager.GetString("UCSearch_NoFuzzyMatches_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_NoFuzzyMatchesUnit {
            get {
                return ResourceManager.GetString("UCSearch_NoFuzzyMatchesUnit", resourceCulture);
            }
        }
        
        public static string UCSearch_NoResults {
            get {
                return ResourceManager.GetString("UCSearch_NoResults", resourceCulture);
            }
        }
        
        public static string UCSearch_NoResultsBook_Format {
            get {
                return ResourceManager.GetString("UCSearch_NoResultsBook_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_NoResultsFilter {
            get {
                return ResourceManager.GetString("UCSearch_NoResultsFilter", resourceCulture);
            }
        }
        
        public static string UCSearch_NoTerminology_Format {
            get {
                return ResourceManager.GetString("UCSearch_NoTerminology_Format", resourceCulture);
            }
        }
        
        public static string UCSearch_StatusLabelSearching {
            get {
                return ResourceManager.GetString("UCSearch_StatusLabelSearching", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteCompleteTranslationUnit_MBox {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteCompleteTranslationUnit_MBox", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteCompleteTranslationUnit_MBox_Confirmation {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteCompleteTranslationUnit_MBox_Confirmation", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteCompleteTranslationUnit_MBox_Title {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteCompleteTranslationUnit_MBox_Title", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_Confirmation {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_Confirmation", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslation {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslation", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslation_Title {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslation_Title", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslationUnit {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslationUnit", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslationUnit_Title {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_NoExistingTranslationUnit_Title", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_Title {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_DeleteOneTranslation_MBox_Title", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_EditTranslationUnit {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_EditTranslationUnit", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_RemoveFromTerminologyList {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_RemoveFromTerminologyList", resourceCulture);
            }
        }
        
        public static string UCSearchResults_ContextMenu_Status {
            get {
                return ResourceManager.GetString("UCSearchResults_ContextMenu_Status", resourceCulture);
            }
        }
        
        public static string UCSearchResults_gpbSearchResults {
            get {
                return ResourceManager.GetString("UCSearchResults_gpbSearchResults", resourceCulture);
            }
        }
        
        public static string UCSearchResults_grpDocuments {
            get {
                return ResourceManager.GetString("UCSearchResults_grpDocuments", resourceCulture);
            }
        }
        
        public static string UCSearchResults_tbDocumentsHint {
            get {
                return ResourceManager.GetString("UCSearchResults_tbDocumentsHint", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_btnDelete {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_btnDelete", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_btnEdit {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_btnEdit", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_btnNew {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_btnNew", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_gpbExceptions {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_gpbExceptions", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_gpbLanguage {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_gpbLanguage", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_gpbSeparation {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_gpbSeparation", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_msgBlacklistDelete {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_msgBlacklistDelete", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_msgSeperatorDelete {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_msgSeperatorDelete", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_msgSeperatorDelete_Title {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_msgSeperatorDelete_Title", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_titleAddNewException {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_titleAddNewException", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_titleAddNewSeparator {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_titleAddNewSeparator", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_titleEditExceptions {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_titleEditExceptions", resourceCulture);
            }
        }
        
        public static string UCSeperatorsAndBlacklist_titleEditSeparators {
            get {
                return ResourceManager.GetString("UCSeperatorsAndBlacklist_titleEditSeparators", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgImageHasNoName {
            get {
                return ResourceManager.GetString("UCShowUsing_msgImageHasNoName", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoChosenDocument {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoChosenDocument", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoChosenModule {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoChosenModule", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoChosenPicture {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoChosenPicture", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoChosenTextBlock {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoChosenTextBlock", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoDocuments {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoDocuments", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoModules {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoModules", resourceCulture);
            }
        }
        
        public static string UCShowUsing_msgNoPictures {
            get {
                return ResourceManager.GetString("UCShowUsing_msgNoPictures", resourceCulture);
            }
        }
        
        public static string UCShowUsing_PictureNotUsedInDocument {
            get {
                return ResourceManager.GetString("UCShowUsing_PictureNotUsedInDocument", resourceCulture);
            }
        }
        
        public static string UCShowUsing_PictureNotUsedInModule {
            get {
                return ResourceManager.GetString("UCShowUsing_PictureNotUsedInModule", resourceCulture);
            }
        }
        
        public static string UCShowUsing_PictureNotUsedInTextBlock {
            get {
                return ResourceManager.GetString("UCShowUsing_PictureNotUsedInTextBlock", resourceCulture);
            }
        }
        
        public static string UCShowUsing_PictureUsedInDocument {
            get {
                return ResourceManager.GetString("UCShowUsing_PictureUsedInDocument", resourceCulture);
            }
        }
        
        public static string UCShowUsing_PictureUsedInModule {
            get {
                return ResourceManager.GetString("UCShowUsing_PictureUsedInModule", resourceCulture);
            }
        }
        
        public static string UCShowUsing_PictureUsedInTextBlock {
            get {
                return ResourceManager.GetString("UCShowUsing_PictureUsedInTextBlock", resourceCulture);
            }
        }
        
        public static string UCShowUsing_TabDocument {
            get {
                return ResourceManager.GetString("UCShowUsing_TabDocument", resourceCulture);
            }
        }
        
        public static string UCShowUsing_TabModule {
            get {
                return ResourceManager.GetString("UCShowUsing_TabModule", resourceCulture);
            }
        }
        
        public static string UCShowUsing_TabPicture {
            get {
                return ResourceManager.GetString("UCShowUsing_TabPicture", resourceCulture);
            }
        }
        
        public static string UCShowUsing_TabTextBlock {
            get {
                return ResourceManager.GetString("UCShowUsing_TabTextBlock", resourceCulture);
            }
        }
        
        public static string UCShowUsing_tabUsing {
            get {
                return ResourceManager.GetString("UCShowUsing_tabUsing", resourceCulture);
            }
        }
        
        public static string UCShowUsing_VariableNotUsedInDocument {
            get {
                return ResourceManager.GetString("UCShowUsing_VariableNotUsedInDocument", resourceCulture);
            }
        }
        
        public static string UCShowUsing_VariableNotUsedInModule {
            get {
                return ResourceManager.GetString("UCShowUsing_VariableNotUsedInModule", resourceCulture);
            }
        }
        
        public static string UCShowUsing_VariableNotUsedInTextBlock {
            get {
                return ResourceManager.GetString("UCShowUsing_VariableNotUsedInTextBlock", resourceCulture);
            }
        }
        
        public static string UCShowUsing_VariableUsedInDocument {
            get {
                return ResourceManager.GetString("UCShowUsing_VariableUsedInDocument", resourceCulture);
            }
        }
        
        public static string UCShowUsing_VariableUsedInModule {
            get {
                return ResourceManager.GetString("UCShowUsing_VariableUsedInModule", resourceCulture);
            }
        }
        
        public static string UCShowUsing_VariableUsedInTextBlock {
            get {
                return ResourceManager.GetString("UCShowUsing_VariableUsedInTextBlock", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_btnCategorizeTerms {
            get {
                return ResourceManager.GetString("UCSwapTranslations_btnCategorizeTerms", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_btnImportTranslationPairs {
            get {
                return ResourceManager.GetString("UCSwapTranslations_btnImportTranslationPairs", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_btnImportTranslationPairsToolTip {
            get {
                return ResourceManager.GetString("UCSwapTranslations_btnImportTranslationPairsToolTip", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_btnOpen {
            get {
                return ResourceManager.GetString("UCSwapTranslations_btnOpen", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_btnOpenToolTip {
            get {
                return ResourceManager.GetString("UCSwapTranslations_btnOpenToolTip", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_cbAsTerminology {
            get {
                return ResourceManager.GetString("UCSwapTranslations_cbAsTerminology", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_cbAsTerminologyToolTip {
            get {
                return ResourceManager.GetString("UCSwapTranslations_cbAsTerminologyToolTip", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_cbShowDifferencesInReport {
            get {
                return ResourceManager.GetString("UCSwapTranslations_cbShowDifferencesInReport", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_cbShowDifferencesInReportToolTip {
            get {
                return ResourceManager.GetString("UCSwapTranslations_cbShowDifferencesInReportToolTip", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_constLabelCategorizeTerm {
            get {
                return ResourceManager.GetString("UCSwapTranslations_constLabelCategorizeTerm", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_constLabelCategorizeTermPlural {
            get {
                return ResourceManager.GetString("UCSwapTranslations_constLabelCategorizeTermPlural", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_constLabelNoCategory {
            get {
                return ResourceManager.GetString("UCSwapTranslations_constLabelNoCategory", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_gpbDBMaintenance {
            get {
                return ResourceManager.GetString("UCSwapTranslations_gpbDBMaintenance", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_gpbTranslateExternalXLSX {
            get {
                return ResourceManager.GetString("UCSwapTranslations_gpbTranslateExternalXLSX", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_lblColumnName {
            get {
                return ResourceManager.GetString("UCSwapTranslations_lblColumnName", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_lblTargetLang {
            get {
                return ResourceManager.GetString("UCSwapTranslations_lblTargetLang", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgCreatedFile_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgCreatedFile_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgCreatedFile_Format_Title {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgCreatedFile_Format_Title", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgCreatedFiles_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgCreatedFiles_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgCreatedFiles_Format_Title {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgCreatedFiles_Format_Title", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgEnterColumnname {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgEnterColumnname", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgExtTransEmptyTargetColumn_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgExtTransEmptyTargetColumn_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgExtTransEmptyWorksheet_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgExtTransEmptyWorksheet_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgExtTransNoTargetColumn_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgExtTransNoTargetColumn_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgMissingTranslationInTargetLanguage_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgMissingTranslationInTargetLanguage_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgMissingTranslationsInTargetLanguages_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgMissingTranslationsInTargetLanguages_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgOnlyOneTargetLanguage {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgOnlyOneTargetLanguage", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgSelectATargetLanguage {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgSelectATargetLanguage", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgSelectTargetLanguage {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgSelectTargetLanguage", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgSuccess_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgSuccess_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgSuccess_Format_Title {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgSuccess_Format_Title", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgSuccesses_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgSuccesses_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgTextNotInSourceLanguage_Format {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgTextNotInSourceLanguage_Format", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_msgTextNotInSourceLanguage_Format_Title {
            get {
                return ResourceManager.GetString("UCSwapTranslations_msgTextNotInSourceLanguage_Format_Title", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_ofdTitle1 {
            get {
                return ResourceManager.GetString("UCSwapTranslations_ofdTitle1", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_ofdTitle2 {
            get {
                return ResourceManager.GetString("UCSwapTranslations_ofdTitle2", resourceCulture);
            }
        }
        
        public static string UCSwapTranslations_tbColumnName {
            get {
                return ResourceManager.GetString("UCSwapTranslations_tbColumnName", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_btnAdd {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_btnAdd", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_btnAddFailure {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_btnAddFailure", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_btnAddSuccess {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_btnAddSuccess", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_btnDeleteFailure {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_btnDeleteFailure", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_btnDeleteProgress {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_btnDeleteProgress", resourceCulture);
            }
        }

        public static string UCTranslationLanguages_btnDeleteSuccess {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_btnDeleteSuccess", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_FrameMakerLanguageEmpty {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_FrameMakerLanguageEmpty", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_lblDeleteLanguage {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_lblDeleteLanguage", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_msgErrorDeletingLanguage_Format {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_msgErrorDeletingLanguage_Format", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_msgLanguageInUseCannotDelete_Format {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_msgLanguageInUseCannotDelete_Format", resourceCulture);
            }
        }
        
        public static string UCTranslationLanguages_msgTranslationManagerDefaultLanguageDelete {
            get {
                return ResourceManager.GetString("UCTranslationLanguages_msgTranslationManagerDefaultLanguageDelete", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_bntDeleteLanguages {
            get {
                return ResourceManager.GetString("UCTranslationManager_bntDeleteLanguages", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_colHeaderCode {
            get {
                return ResourceManager.GetString("UCTranslationManager_colHeaderCode", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_colHeaderFMLanguage {
            get {
                return ResourceManager.GetString("UCTranslationManager_colHeaderFMLanguage", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_colHeaderLanguage {
            get {
                return ResourceManager.GetString("UCTranslationManager_colHeaderLanguage", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_grbAddLanguage {
            get {
                return ResourceManager.GetString("UCTranslationManager_grbAddLanguage", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_grbLangDatabase {
            get {
                return ResourceManager.GetString("UCTranslationManager_grbLangDatabase", resourceCulture);
            }
        }
        
        public static string UCTranslationManager_grpDelete {
            get {
                return ResourceManager.GetString("UCTranslationManager_grpDelete", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_ {
            get {
                return ResourceManager.GetString("UCTranslationOut_", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_BookNotFullyTranslated_Format {
            get {
                return ResourceManager.GetString("UCTranslationOut_BookNotFullyTranslated_Format", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_btnExport_LoadingCancelled {
            get {
                return ResourceManager.GetString("UCTranslationOut_btnExport_LoadingCancelled", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_btnExport_LoadingExcelTranslation {
            get {
                return ResourceManager.GetString("UCTranslationOut_btnExport_LoadingExcelTranslation", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_btnExport_LoadingFailure {
            get {
                return ResourceManager.GetString("UCTranslationOut_btnExport_LoadingFailure", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_btnExport_LoadingSuccessful {
            get {
                return ResourceManager.GetString("UCTranslationOut_btnExport_LoadingSuccessful", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_btnFilterTerms {
            get {
                return ResourceManager.GetString("UCTranslationOut_btnFilterTerms", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_btnImportFromExcel {
            get {
                return ResourceManager.GetString("UCTranslationOut_btnImportFromExcel", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbCheckLengths {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbCheckLengths", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbCheckLengthsToolTip {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbCheckLengthsToolTip", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbFilterTerms {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbFilterTerms", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbIncludePreTranslated {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbIncludePreTranslated", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbIncludePreTranslatedToolTip {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbIncludePreTranslatedToolTip", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbIncludeTerminology {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbIncludeTerminology", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbIncludeTranslationInProgress {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbIncludeTranslationInProgress", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbIncludeTranslationInProgressToolTip {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbIncludeTranslationInProgressToolTip", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbOpenExcel {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbOpenExcel", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbOpenExcelToolTip {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbOpenExcelToolTip", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbReUseExcel {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbReUseExcel", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_cbReUseExcelToolTip {
            get {
                return ResourceManager.GetString("UCTranslationOut_cbReUseExcelToolTip", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_constLabelFilterTerm {
            get {
                return ResourceManager.GetString("UCTranslationOut_constLabelFilterTerm", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_constLabelNoCategory {
            get {
                return ResourceManager.GetString("UCTranslationOut_constLabelNoCategory", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_grbLanguage {
            get {
                return ResourceManager.GetString("UCTranslationOut_grbLanguage", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_grbSelection {
            get {
                return ResourceManager.GetString("UCTranslationOut_grbSelection", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_labelStand_Format {
            get {
                return ResourceManager.GetString("UCTranslationOut_labelStand_Format", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_lblBooks {
            get {
                return ResourceManager.GetString("UCTranslationOut_lblBooks", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_lblFilterTerms {
            get {
                return ResourceManager.GetString("UCTranslationOut_lblFilterTerms", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_lblTargetLang {
            get {
                return ResourceManager.GetString("UCTranslationOut_lblTargetLang", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_lblWarnLength {
            get {
                return ResourceManager.GetString("UCTranslationOut_lblWarnLength", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_msgBaseLanguageRestriction_Format {
            get {
                return ResourceManager.GetString("UCTranslationOut_msgBaseLanguageRestriction_Format", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_msgEnterValidNumber {
            get {
                return ResourceManager.GetString("UCTranslationOut_msgEnterValidNumber", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_msgModuleNotSavedInDatabase {
            get {
                return ResourceManager.GetString("UCTranslationOut_msgModuleNotSavedInDatabase", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_msgModulNotFullyTranslated_Format {
            get {
                return ResourceManager.GetString("UCTranslationOut_msgModulNotFullyTranslated_Format", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_msgNoDocument {
            get {
                return ResourceManager.GetString("UCTranslationOut_msgNoDocument", resourceCulture);
            }
        }
        
        public static string UCTranslationOut_msgNoSourceLanguage {
            get {
                return ResourceManager.GetString("UCTranslationOut_msgNoSourceLanguage", resourceCulture);
            }
        }
    }
}

namespace SingleFeeder {
    public partial class SharedTextResources {
        
        public static string UCDocumentDatabase_ConFMDocumentEmail {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMDocumentEmail", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMDocumentEmailAttachment {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMDocumentEmailAttachment", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMDocumentExport {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMDocumentExport", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMModuleEmail {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMModuleEmail", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMModuleEmailAttachment {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMModuleEmailAttachment", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMModuleExport {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMModuleExport", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMTextBlockEmail {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMTextBlockEmail", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMTextBlockEmailAttachment {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMTextBlockEmailAttachment", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConFMTextBlockExport {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConFMTextBlockExport", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConModuleAdd {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConModuleAdd", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConModuleDoDelete {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConModuleDoDelete", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConModuleDoOpenInEditor {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConModuleDoOpenInEditor", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConModuleDoOpenInWord {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConModuleDoOpenInWord", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConModuleDoRename {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConModuleDoRename", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConModuleSearchText {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConModuleSearchText", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConTextBlockAdd {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConTextBlockAdd", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConTextBlockDoDelete {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConTextBlockDoDelete", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConTextBlockDoOpenInEditor {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConTextBlockDoOpenInEditor", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConTextBlockDoOpenInWord {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConTextBlockDoOpenInWord", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConTextBlockDoRename {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConTextBlockDoRename", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ConTextBlockSearchText {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ConTextBlockSearchText", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ctor {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ctor", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ctorSuccess {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ctorSuccess", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ExportIDMLMenuItem {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ExportIDMLMenuItem", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ExportPPTXMenuItem {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ExportPPTXMenuItem", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_ExportXLIFFMenuItem {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_ExportXLIFFMenuItem", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_FilterByStatus {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_FilterByStatus", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_grbUsing {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_grbUsing", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_msgCannotEmail {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_msgCannotEmail", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_msgConfirmDeletion {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_msgConfirmDeletion", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_msgNameAlreadyExists {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_msgNameAlreadyExists", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_msgNameAlreadyExistsInCategory {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_msgNameAlreadyExistsInCategory", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_openDocument {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_openDocument", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_openDocumentFailure {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_openDocumentFailure", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_openDocumentSuccess {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_openDocumentSuccess", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_startingEmailClient {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_startingEmailClient", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_startingEmailClientFailure {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_startingEmailClientFailure", resourceCulture);
            }
        }
        
        public static string UCDocumentDatabase_startingEmailClientSuccess {
            get {
                return ResourceManager.GetString("UCDocumentDatabase_startingEmailClientSuccess", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_bookNameTotal_Format {
            get {
                return ResourceManager.GetString("UCDocumentDetail_bookNameTotal_Format", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_bookNameWithoutModules_Format {
            get {
                return ResourceManager.GetString("UCDocumentDetail_bookNameWithoutModules_Format", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_CharactersTotal {
            get {
                return ResourceManager.GetString("UCDocumentDetail_CharactersTotal", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_CharactersWithoutModules {
            get {
                return ResourceManager.GetString("UCDocumentDetail_CharactersWithoutModules", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_Modules {
            get {
                return ResourceManager.GetString("UCDocumentDetail_Modules", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_Picture {
            get {
                return ResourceManager.GetString("UCDocumentDetail_Picture", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_TranslationUnitsTotal {
            get {
                return ResourceManager.GetString("UCDocumentDetail_TranslationUnitsTotal", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_TranslationUnitsWithoutModules {
            get {
                return ResourceManager.GetString("UCDocumentDetail_TranslationUnitsWithoutModules", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_WordsTotal {
            get {
                return ResourceManager.GetString("UCDocumentDetail_WordsTotal", resourceCulture);
            }
        }
        
        public static string UCDocumentDetail_WordsWithoutModules {
            get {
                return ResourceManager.GetString("UCDocumentDetail_WordsWithoutModules", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_cbCountTextsOnly {
            get {
                return ResourceManager.GetString("UCDocumentDetails_cbCountTextsOnly", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_cbCountTextsOnly_Tooltip {
            get {
                return ResourceManager.GetString("UCDocumentDetails_cbCountTextsOnly_Tooltip", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_cbGross {
            get {
                return ResourceManager.GetString("UCDocumentDetails_cbGross", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_cbIncludeTranslationInProgress {
            get {
                return ResourceManager.GetString("UCDocumentDetails_cbIncludeTranslationInProgress", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_cbIncludeTranslationInProgress_Tooltip {
            get {
                return ResourceManager.GetString("UCDocumentDetails_cbIncludeTranslationInProgress_Tooltip", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_cbTimestampsGross {
            get {
                return ResourceManager.GetString("UCDocumentDetails_cbTimestampsGross", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_colHeaderLanguage {
            get {
                return ResourceManager.GetString("UCDocumentDetails_colHeaderLanguage", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_colHeaderLastChange {
            get {
                return ResourceManager.GetString("UCDocumentDetails_colHeaderLastChange", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_constUnknown {
            get {
                return ResourceManager.GetString("UCDocumentDetails_constUnknown", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_lblCreatedOnCap {
            get {
                return ResourceManager.GetString("UCDocumentDetails_lblCreatedOnCap", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_lblModifiedOnCap {
            get {
                return ResourceManager.GetString("UCDocumentDetails_lblModifiedOnCap", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_loadingDocList {
            get {
                return ResourceManager.GetString("UCDocumentDetails_loadingDocList", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_loadingDocListSuccess {
            get {
                return ResourceManager.GetString("UCDocumentDetails_loadingDocListSuccess", resourceCulture);
            }
        }
        
        public static string UCDocumentDetails_tbFilterWarning {
            get {
                return ResourceManager.GetString("UCDocumentDetails_tbFilterWarning", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_conItem {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_conItem", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_runCountTextsOnlyOFF {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_runCountTextsOnlyOFF", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_runExplanation {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_runExplanation", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_runGross {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_runGross", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_runIncludeTranslationInProgressOFF {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_runIncludeTranslationInProgressOFF", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_total {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_total", resourceCulture);
            }
        }
        
        public static string UCDocumentTranslation_withoutModules {
            get {
                return ResourceManager.GetString("UCDocumentTranslation_withoutModules", resourceCulture);
            }
        }
        
        public static string UCEditSegmentationEntry_cbIncludeSeperator {
            get {
                return ResourceManager.GetString("UCEditSegmentationEntry_cbIncludeSeperator", resourceCulture);
            }
        }
        
        public static string UCEditSegmentationEntry_cbIncludeSeperatorTooltip {
            get {
                return ResourceManager.GetString("UCEditSegmentationEntry_cbIncludeSeperatorTooltip", resourceCulture);
            }
        }
        
        public static string UCEditSegmentationEntry_msgSegmentationEntryEmpty {
            get {
                return ResourceManager.GetString("UCEditSegmentationEntry_msgSegmentationEntryEmpty", resourceCulture);
            }
        }
        
        public static string UCEditSegmentationEntry_msgSegmentationNoSpaceAllowed {
            get {
                return ResourceManager.GetString("UCEditSegmentationEntry_msgSegmentationNoSpaceAllowed", resourceCulture);
            }
        }
        
        public static string UCEditSegmentationEntry_msgSegmentationNoSpaceAllowed_Title {
            get {
                return ResourceManager.GetString("UCEditSegmentationEntry_msgSegmentationNoSpaceAllowed_Title", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_btnDetails {
            get {
                return ResourceManager.GetString("UCLicenseWarning_btnDetails", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_btnOK {
            get {
                return ResourceManager.GetString("UCLicenseWarning_btnOK", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb1_100PercentWarning {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb1_100PercentWarning", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb1_PreWarning {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb1_PreWarning", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb2_Part1 {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb2_Part1", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb2_Part2_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb2_Part2_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb2_Part3_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb2_Part3_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb2_Part4_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb2_Part4_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb2_Part5_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb2_Part5_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb2_Part6_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb2_Part6_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb3_100PercentLanguageWarning_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb3_100PercentLanguageWarning_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb3_100PercentWarning_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb3_100PercentWarning_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb3_100PercentWarning_insert {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb3_100PercentWarning_insert", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb3_contact {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb3_contact", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb3_LanguagePreWarning_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb3_LanguagePreWarning_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_tb3_PreWarning_Format {
            get {
                return ResourceManager.GetString("UCLicenseWarning_tb3_PreWarning_Format", resourceCulture);
            }
        }
        
        public static string UCLicenseWarning_windowTitle {
            get {
                return ResourceManager.GetString("UCLicenseWarning_windowTitle", resourceCulture);
            }
        }
        
        public static string UCMySqlSettingsWarning_CurrentValue {
            get {
                return ResourceManager.GetString("UCMySqlSettingsWarning_CurrentValue", resourceCulture);
            }
        }
        
        public static string UCMySqlSettingsWarning_RecommendedValue {
            get {
                return ResourceManager.GetString("UCMySqlSettingsWarning_RecommendedValue", resourceCulture);
            }
        }
        
        public static string UCMySqlSettingsWarning_Setting {
            get {
                return ResourceManager.GetString("UCMySqlSettingsWarning_Setting", resourceCulture);
            }
        }
        
        public static string UCMySqlSettingsWarning_tbHeader {
            get {
                return ResourceManager.GetString("UCMySqlSettingsWarning_tbHeader", resourceCulture);
            }
        }
        
        public static string UCMySqlSettingsWarning_Title {
            get {
                return ResourceManager.GetString("UCMySqlSettingsWarning_Title", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_btnUpload {
            get {
                return ResourceManager.GetString("UCPictureDatabase_btnUpload", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryAdd {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryAdd", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryAddCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryAddCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryAddFailure {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryAddFailure", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryAddSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryAddSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryDelete {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryDelete", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryDeleteCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryDeleteCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryDeleteFailure {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryDeleteFailure", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryDeleteSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryDeleteSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryRename {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryRename", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryRenameCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryRenameCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryRenameFailure {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryRenameFailure", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conCategoryRenameSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conCategoryRenameSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDelete {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDelete", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDeleteCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDeleteCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDeleteFailure {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDeleteFailure", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDeleteSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDeleteSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDoAdd {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDoAdd", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDoDelete {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDoDelete", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureDoRename {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureDoRename", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureRename {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureRename", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureRenameCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureRenameCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureRenameFailure {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureRenameFailure", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureRenameSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureRenameSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_conPictureReplaceOrAddLanguage {
            get {
                return ResourceManager.GetString("UCPictureDatabase_conPictureReplaceOrAddLanguage", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_ctor {
            get {
                return ResourceManager.GetString("UCPictureDatabase_ctor", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_ctorCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_ctorCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_ctorSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_ctorSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_getImage {
            get {
                return ResourceManager.GetString("UCPictureDatabase_getImage", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_getImageCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_getImageCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_getImageSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_getImageSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_grbExecute {
            get {
                return ResourceManager.GetString("UCPictureDatabase_grbExecute", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_grbUsing {
            get {
                return ResourceManager.GetString("UCPictureDatabase_grbUsing", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_lblPictureUpload {
            get {
                return ResourceManager.GetString("UCPictureDatabase_lblPictureUpload", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_msgConfirmPictureDeletion {
            get {
                return ResourceManager.GetString("UCPictureDatabase_msgConfirmPictureDeletion", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_msgImageCannotDisplay {
            get {
                return ResourceManager.GetString("UCPictureDatabase_msgImageCannotDisplay", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_msgImageFileCannotUploadUnknownFileFormat {
            get {
                return ResourceManager.GetString("UCPictureDatabase_msgImageFileCannotUploadUnknownFileFormat", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_msgImageFileCannotUploadUnknownFileFormat_Title {
            get {
                return ResourceManager.GetString("UCPictureDatabase_msgImageFileCannotUploadUnknownFileFormat_Title", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_msgImageLoadingErrorIdZero {
            get {
                return ResourceManager.GetString("UCPictureDatabase_msgImageLoadingErrorIdZero", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_msgImageNameTaken {
            get {
                return ResourceManager.GetString("UCPictureDatabase_msgImageNameTaken", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_sfdFilter {
            get {
                return ResourceManager.GetString("UCPictureDatabase_sfdFilter", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_sfdTitle {
            get {
                return ResourceManager.GetString("UCPictureDatabase_sfdTitle", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_tbPreviewTextNoPictureChoosen {
            get {
                return ResourceManager.GetString("UCPictureDatabase_tbPreviewTextNoPictureChoosen", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImage {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImage", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImageCancel {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImageCancel", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImageFailure {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImageFailure", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImageSuccess {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImageSuccess", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImageTitle1 {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImageTitle1", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImageTitle2_Format {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImageTitle2_Format", resourceCulture);
            }
        }
        
        public static string UCPictureDatabase_uploadImageTitle3_Format {
            get {
                return ResourceManager.GetString("UCPictureDatabase_uploadImageTitle3_Format", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_btnDelete {
            get {
                return ResourceManager.GetString("UCPictureLanguage_btnDelete", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_btnDownload {
            get {
                return ResourceManager.GetString("UCPictureLanguage_btnDownload", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_btnReplace {
            get {
                return ResourceManager.GetString("UCPictureLanguage_btnReplace", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_btnUpload {
            get {
                return ResourceManager.GetString("UCPictureLanguage_btnUpload", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_image1ToolTip {
            get {
                return ResourceManager.GetString("UCPictureLanguage_image1ToolTip", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_lblChangeLanguage {
            get {
                return ResourceManager.GetString("UCPictureLanguage_lblChangeLanguage", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_msgImageDeleteInLanguage {
            get {
                return ResourceManager.GetString("UCPictureLanguage_msgImageDeleteInLanguage", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_msgImageDeleteInLanguage_Title {
            get {
                return ResourceManager.GetString("UCPictureLanguage_msgImageDeleteInLanguage_Title", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_msgImageLanguageNotChanged {
            get {
                return ResourceManager.GetString("UCPictureLanguage_msgImageLanguageNotChanged", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_NoImageChoosenPart1 {
            get {
                return ResourceManager.GetString("UCPictureLanguage_NoImageChoosenPart1", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_NoImageChoosenPart2 {
            get {
                return ResourceManager.GetString("UCPictureLanguage_NoImageChoosenPart2", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_NoImageForThisLanguage {
            get {
                return ResourceManager.GetString("UCPictureLanguage_NoImageForThisLanguage", resourceCulture);
            }
        }
        
        public static string UCPictureLanguage_UnsupportedImage {
            get {
                return ResourceManager.GetString("UCPictureLanguage_UnsupportedImage", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgDocumentCannotSaveModulHasReference {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgDocumentCannotSaveModulHasReference", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgFramemakerFileNotFound {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgFramemakerFileNotFound", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgInDesignCannotSaveDocumentAs {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgInDesignCannotSaveDocumentAs", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgInDesignFileNotFound {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgInDesignFileNotFound", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgOfficeOpenXMLFileNotFound {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgOfficeOpenXMLFileNotFound", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgPowerpointCannotSaveDocumentAs {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgPowerpointCannotSaveDocumentAs", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_msgTabNotFound {
            get {
                return ResourceManager.GetString("UCSaveUnder_msgTabNotFound", resourceCulture);
            }
        }
        
        public static string UCSaveUnder_Title {
            get {
                return ResourceManager.GetString("UCSaveUnder_Title", resourceCulture);
            }
        }
    }
}

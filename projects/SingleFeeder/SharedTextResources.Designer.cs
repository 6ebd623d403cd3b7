namespace SingleFeeder {
    public partial class SharedTextResources {
        
        public static string DOCXContainer_msgTrackRevisions {
            get {
                return ResourceManager.GetString("DOCXContainer_msgTrackRevisions", resourceCulture);
            }
        }
        
        public static string docxFilter {
            get {
                return ResourceManager.GetString("docxFilter", resourceCulture);
            }
        }
        
        public static string DOCXMainInterface_msgDocumentExportedAlreadyInAnotherLanguage {
            get {
                return ResourceManager.GetString("DOCXMainInterface_msgDocumentExportedAlreadyInAnotherLanguage", resourceCulture);
            }
        }
        
        public static string DOCXMainInterface_msgDocumentNotOpenedInBaseLanguage_Format {
            get {
                return ResourceManager.GetString("DOCXMainInterface_msgDocumentNotOpenedInBaseLanguage_Format", resourceCulture);
            }
        }
        
        public static string DOCXPictureHandler_msgImageImportErrorGeneric {
            get {
                return ResourceManager.GetString("DOCXPictureHandler_msgImageImportErrorGeneric", resourceCulture);
            }
        }
        
        public static string DOCXPictureHandler_msgImageImportErrorNotEnoughRAM {
            get {
                return ResourceManager.GetString("DOCXPictureHandler_msgImageImportErrorNotEnoughRAM", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgHeaderUnsupportedElements {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgHeaderUnsupportedElements", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgHeaderUnsupportedField {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgHeaderUnsupportedField", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgHeaderUnsupportedFormatting {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgHeaderUnsupportedFormatting", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgHeaderUnsupportedImportObject {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgHeaderUnsupportedImportObject", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgUnsupportedElements {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgUnsupportedElements", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgUnsupportedField {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgUnsupportedField", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgUnsupportedFormatting {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgUnsupportedFormatting", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgUnsupportedImportObject {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgUnsupportedImportObject", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgInformUs {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgInformUs", resourceCulture);
            }
        }
        
        public static string DOCXWarnings_msgWillBeMoved {
            get {
                return ResourceManager.GetString("DOCXWarnings_msgWillBeMoved", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string Editor_bntMultiColumn {
            get {
                return ResourceManager.GetString("Editor_bntMultiColumn", resourceCulture);
            }
        }
        
        public static string Editor_bntMultiColumnScreenTip {
            get {
                return ResourceManager.GetString("Editor_bntMultiColumnScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeFlowDirectionToLeftToRight {
            get {
                return ResourceManager.GetString("Editor_btnChangeFlowDirectionToLeftToRight", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeFlowDirectionToLeftToRightScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeFlowDirectionToLeftToRightScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeFlowDirectionToLeftToRightScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeFlowDirectionToLeftToRightScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeFlowDirectionToRightToLeft {
            get {
                return ResourceManager.GetString("Editor_btnChangeFlowDirectionToRightToLeft", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeFlowDirectionToRightToLeftScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeFlowDirectionToRightToLeftScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeFlowDirectionToRightToLeftScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeFlowDirectionToRightToLeftScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeParagraphBackgroundColorScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeParagraphBackgroundColorScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeParagraphBackgroundColorScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeParagraphBackgroundColorScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToCenterScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToCenterScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToCenterScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToCenterScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToJustifyScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToJustifyScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToJustifyScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToJustifyScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToLeftScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToLeftScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToLeftScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToLeftScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToRightScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToRightScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnChangeTextAlignmentToRightScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnChangeTextAlignmentToRightScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnCloseDocument {
            get {
                return ResourceManager.GetString("Editor_btnCloseDocument", resourceCulture);
            }
        }
        
        public static string Editor_btnColorPicker {
            get {
                return ResourceManager.GetString("Editor_btnColorPicker", resourceCulture);
            }
        }
        
        public static string Editor_btnCopyScreenTipDesc {
            get {
                return ResourceManager.GetString("Editor_btnCopyScreenTipDesc", resourceCulture);
            }
        }
        
        public static string Editor_btnCopyScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnCopyScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnCutScreenTipDesc {
            get {
                return ResourceManager.GetString("Editor_btnCutScreenTipDesc", resourceCulture);
            }
        }
        
        public static string Editor_btnCutScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnCutScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnDecreaseIndentScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnDecreaseIndentScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnDecreaseIndentScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnDecreaseIndentScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnDeleteAllComments {
            get {
                return ResourceManager.GetString("Editor_btnDeleteAllComments", resourceCulture);
            }
        }
        
        public static string Editor_btnDeleteAllCommentsScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnDeleteAllCommentsScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnDeleteSelectedComment {
            get {
                return ResourceManager.GetString("Editor_btnDeleteSelectedComment", resourceCulture);
            }
        }
        
        public static string Editor_btnDeleteSelectedCommentScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnDeleteSelectedCommentScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnExitHeaderFooterEditMode {
            get {
                return ResourceManager.GetString("Editor_btnExitHeaderFooterEditMode", resourceCulture);
            }
        }
        
        public static string Editor_btnExitHeaderFooterEditModeScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnExitHeaderFooterEditModeScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnExitHeaderFooterEditModeScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnExitHeaderFooterEditModeScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnFooter {
            get {
                return ResourceManager.GetString("Editor_btnFooter", resourceCulture);
            }
        }
        
        public static string Editor_btnFooterScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnFooterScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnGoToNextSpellmistake {
            get {
                return ResourceManager.GetString("Editor_btnGoToNextSpellmistake", resourceCulture);
            }
        }
        
        public static string Editor_btnGoToNextSpellmistakeScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnGoToNextSpellmistakeScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnHeader {
            get {
                return ResourceManager.GetString("Editor_btnHeader", resourceCulture);
            }
        }
        
        public static string Editor_btnHeaderScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnHeaderScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnIncreaseIndentScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnIncreaseIndentScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnIncreaseIndentScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnIncreaseIndentScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertBookmark {
            get {
                return ResourceManager.GetString("Editor_btnInsertBookmark", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertBookmarkScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertBookmarkScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertBookmarkScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertBookmarkScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertComment {
            get {
                return ResourceManager.GetString("Editor_btnInsertComment", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertCommentScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertCommentScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertCommentScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertCommentScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertCrossreference {
            get {
                return ResourceManager.GetString("Editor_btnInsertCrossreference", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertCrossreferenceScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertCrossreferenceScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertCrossreferenceScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertCrossreferenceScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertDateTime {
            get {
                return ResourceManager.GetString("Editor_btnInsertDateTime", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertDateTimeScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertDateTimeScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertDateTimeScreenTip2 {
            get {
                return ResourceManager.GetString("Editor_btnInsertDateTimeScreenTip2", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertDateTimeScreenTip2Title {
            get {
                return ResourceManager.GetString("Editor_btnInsertDateTimeScreenTip2Title", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertHyperlink {
            get {
                return ResourceManager.GetString("Editor_btnInsertHyperlink", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertHyperlinkScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertHyperlinkScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertHyperlinkScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertHyperlinkScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPageBreak {
            get {
                return ResourceManager.GetString("Editor_btnInsertPageBreak", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPageBreakScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertPageBreakScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPageNumber {
            get {
                return ResourceManager.GetString("Editor_btnInsertPageNumber", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPageNumberToolTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertPageNumberToolTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPageNumberToolTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertPageNumberToolTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPicture {
            get {
                return ResourceManager.GetString("Editor_btnInsertPicture", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPictureScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertPictureScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertPictureScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertPictureScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionBreak {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionBreak", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionBreakPageBreak {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionBreakPageBreak", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionBreakScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionBreakScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionBreakScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionBreakScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionEvenPageSectionBreak {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionEvenPageSectionBreak", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionNextPageSectionBreak {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionNextPageSectionBreak", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSectionOddPageSectionBreak {
            get {
                return ResourceManager.GetString("Editor_btnInsertSectionOddPageSectionBreak", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSymbol {
            get {
                return ResourceManager.GetString("Editor_btnInsertSymbol", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSymbolScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertSymbolScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertSymbolScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnInsertSymbolScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertTable {
            get {
                return ResourceManager.GetString("Editor_btnInsertTable", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertTableDialog {
            get {
                return ResourceManager.GetString("Editor_btnInsertTableDialog", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertTableOfContents {
            get {
                return ResourceManager.GetString("Editor_btnInsertTableOfContents", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertTableOfContentsScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertTableOfContentsScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnInsertTableScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnInsertTableScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnLinkToPreviousHeaderFooter {
            get {
                return ResourceManager.GetString("Editor_btnLinkToPreviousHeaderFooter", resourceCulture);
            }
        }
        
        public static string Editor_btnLinkToPreviousHeaderFooterScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnLinkToPreviousHeaderFooterScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnNavigateToNextComment {
            get {
                return ResourceManager.GetString("Editor_btnNavigateToNextComment", resourceCulture);
            }
        }
        
        public static string Editor_btnNavigateToNextCommentScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnNavigateToNextCommentScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnNavigateToNextCommentScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnNavigateToNextCommentScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnNavigateToPreviousComment {
            get {
                return ResourceManager.GetString("Editor_btnNavigateToPreviousComment", resourceCulture);
            }
        }
        
        public static string Editor_btnNavigateToPreviousCommentScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnNavigateToPreviousCommentScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnNavigateToPreviousCommentScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnNavigateToPreviousCommentScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnNewDocumentToolTip {
            get {
                return ResourceManager.GetString("Editor_btnNewDocumentToolTip", resourceCulture);
            }
        }
        
        public static string Editor_btnOpenTXT {
            get {
                return ResourceManager.GetString("Editor_btnOpenTXT", resourceCulture);
            }
        }
        
        public static string Editor_btnOwnWatermark {
            get {
                return ResourceManager.GetString("Editor_btnOwnWatermark", resourceCulture);
            }
        }
        
        public static string Editor_btnPageLayout {
            get {
                return ResourceManager.GetString("Editor_btnPageLayout", resourceCulture);
            }
        }
        
        public static string Editor_btnPageLayoutScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageLayoutScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageMargin {
            get {
                return ResourceManager.GetString("Editor_btnPageMargin", resourceCulture);
            }
        }
        
        public static string Editor_btnPageMarginScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageMarginScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageMarginScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPageMarginScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationBackScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationBackScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationBackScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationBackScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationFirstScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationFirstScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationFirstScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationFirstScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationForwardScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationForwardScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationForwardScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationForwardScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationLastScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationLastScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNavigationLastScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPageNavigationLastScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNumber {
            get {
                return ResourceManager.GetString("Editor_btnPageNumber", resourceCulture);
            }
        }
        
        public static string Editor_btnPageNumberScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageNumberScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageOrientation {
            get {
                return ResourceManager.GetString("Editor_btnPageOrientation", resourceCulture);
            }
        }
        
        public static string Editor_btnPageOrientationScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageOrientationScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPageOrientationScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPageOrientationScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPageSize {
            get {
                return ResourceManager.GetString("Editor_btnPageSize", resourceCulture);
            }
        }
        
        public static string Editor_btnPageSizeScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPageSizeScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPasteHorizontalLine {
            get {
                return ResourceManager.GetString("Editor_btnPasteHorizontalLine", resourceCulture);
            }
        }
        
        public static string Editor_btnPasteHorizontalLineScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPasteHorizontalLineScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPasteScreenTipDesc {
            get {
                return ResourceManager.GetString("Editor_btnPasteScreenTipDesc", resourceCulture);
            }
        }
        
        public static string Editor_btnPasteScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnPasteScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnPasteVerticalLine {
            get {
                return ResourceManager.GetString("Editor_btnPasteVerticalLine", resourceCulture);
            }
        }
        
        public static string Editor_btnPasteVerticalLineScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnPasteVerticalLineScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnPrintDocumentToolTip {
            get {
                return ResourceManager.GetString("Editor_btnPrintDocumentToolTip", resourceCulture);
            }
        }
        
        public static string Editor_btnRedoToolTip {
            get {
                return ResourceManager.GetString("Editor_btnRedoToolTip", resourceCulture);
            }
        }
        
        public static string Editor_btnRemoveHardReturns {
            get {
                return ResourceManager.GetString("Editor_btnRemoveHardReturns", resourceCulture);
            }
        }
        
        public static string Editor_btnRemoveHardReturns_Description {
            get {
                return ResourceManager.GetString("Editor_btnRemoveHardReturns_Description", resourceCulture);
            }
        }
        
        public static string Editor_btnRemoveWatermark {
            get {
                return ResourceManager.GetString("Editor_btnRemoveWatermark", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveAsScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnSaveAsScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveAsScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnSaveAsScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveDocumentInDatabaseScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnSaveDocumentInDatabaseScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveDocumentInDatabaseScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnSaveDocumentInDatabaseScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveSentencesInDatabaseScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnSaveSentencesInDatabaseScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveSentencesInDatabaseScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnSaveSentencesInDatabaseScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnSaveTXT {
            get {
                return ResourceManager.GetString("Editor_btnSaveTXT", resourceCulture);
            }
        }
        
        public static string Editor_btnSearchAndReplace {
            get {
                return ResourceManager.GetString("Editor_btnSearchAndReplace", resourceCulture);
            }
        }
        
        public static string Editor_btnSearchAndReplaceScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnSearchAndReplaceScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnShowCaptionDialog {
            get {
                return ResourceManager.GetString("Editor_btnShowCaptionDialog", resourceCulture);
            }
        }
        
        public static string Editor_btnShowCaptionDialogScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnShowCaptionDialogScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnShowHideComments {
            get {
                return ResourceManager.GetString("Editor_btnShowHideComments", resourceCulture);
            }
        }
        
        public static string Editor_btnShowHideCommentsScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnShowHideCommentsScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnShowHideCommentsScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnShowHideCommentsScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnShowWindowToEditFormatTemplates {
            get {
                return ResourceManager.GetString("Editor_btnShowWindowToEditFormatTemplates", resourceCulture);
            }
        }
        
        public static string Editor_btnShowWindowToEditFormatTemplatesScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnShowWindowToEditFormatTemplatesScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnSpellcheck {
            get {
                return ResourceManager.GetString("Editor_btnSpellcheck", resourceCulture);
            }
        }
        
        public static string Editor_btnSpellcheckScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnSpellcheckScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnStyleLoad {
            get {
                return ResourceManager.GetString("Editor_btnStyleLoad", resourceCulture);
            }
        }
        
        public static string Editor_btnStyleLoadScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnStyleLoadScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnStyleLoadScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnStyleLoadScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnStyleSave {
            get {
                return ResourceManager.GetString("Editor_btnStyleSave", resourceCulture);
            }
        }
        
        public static string Editor_btnStyleSaveScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnStyleSaveScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnStyleSaveScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnStyleSaveScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnTipsScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnTipsScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnTipsScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnTipsScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleBulletListScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnToggleBulletListScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleBulletListScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnToggleBulletListScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleCustomLayers {
            get {
                return ResourceManager.GetString("Editor_btnToggleCustomLayers", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleCustomLayers_turnOff {
            get {
                return ResourceManager.GetString("Editor_btnToggleCustomLayers_turnOff", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleCustomLayers_turnOn {
            get {
                return ResourceManager.GetString("Editor_btnToggleCustomLayers_turnOn", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleCustomListScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnToggleCustomListScreenTip", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleCustomListScreenTipTitle {
            get {
                return ResourceManager.GetString("Editor_btnToggleCustomListScreenTipTitle", resourceCulture);
            }
        }
        
        public static string Editor_btnToggleNumberedListScreenTip {
            get {
                return ResourceManager.GetString("Editor_btnToggleNumberedListScreenTip", resourceCulture);
            }
        }
    }
}

namespace SingleFeeder {
    using System;
    
    
    public partial class SharedTextResources {
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Underline.
        /// </summary>
        public static string ScreenTipToggleUnderlineTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleUnderlineTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segmentation.
        /// </summary>
        public static string Segmentation {
            get {
                return ResourceManager.GetString("Segmentation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change view.
        /// </summary>
        public static string selectColorDialogue_btnChangeView {
            get {
                return ResourceManager.GetString("selectColorDialogue_btnChangeView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to After Press Ctrl+C.
        /// </summary>
        public static string selectColorDialogue_lblAfter {
            get {
                return ResourceManager.GetString("selectColorDialogue_lblAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Before.
        /// </summary>
        public static string selectColorDialogue_lblBefore {
            get {
                return ResourceManager.GetString("selectColorDialogue_lblBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Color.
        /// </summary>
        public static string selectColorDialogue_Title {
            get {
                return ResourceManager.GetString("selectColorDialogue_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source file as enclosure.
        /// </summary>
        public static string SendEMail_constDocxEMailEmbed {
            get {
                return ResourceManager.GetString("SendEMail_constDocxEMailEmbed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Word file offline.
        /// </summary>
        public static string SendEMail_constDocxEMailLink {
            get {
                return ResourceManager.GetString("SendEMail_constDocxEMailLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source file as enclosure.
        /// </summary>
        public static string SendEMail_constMifEMailEmbed {
            get {
                return ResourceManager.GetString("SendEMail_constMifEMailEmbed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Press OK to send your {0} in a E-Mail to the selected translation memory..
        /// </summary>
        public static string SendEMail_msgPart1 {
            get {
                return ResourceManager.GetString("SendEMail_msgPart1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill-in the E-Mail self and press Send when ready.
        /// </summary>
        public static string SendEMail_msgPart2 {
            get {
                return ResourceManager.GetString("SendEMail_msgPart2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} sent.
        /// </summary>
        public static string SendEMail_msgSendingEmail_Format_Part01 {
            get {
                return ResourceManager.GetString("SendEMail_msgSendingEmail_Format_Part01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sending of your {1} was successfull..
        /// </summary>
        public static string SendEMail_msgSendingEmail_Format_Part02 {
            get {
                return ResourceManager.GetString("SendEMail_msgSendingEmail_Format_Part02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending incomplete.
        /// </summary>
        public static string SendEMail_msgSendingEmail_Format_Part03 {
            get {
                return ResourceManager.GetString("SendEMail_msgSendingEmail_Format_Part03", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There seems to be a problem when sending your {2}. Your email program may inform about details..
        /// </summary>
        public static string SendEMail_msgSendingEmail_Format_Part04 {
            get {
                return ResourceManager.GetString("SendEMail_msgSendingEmail_Format_Part04", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending not possible!.
        /// </summary>
        public static string SendEMail_msgSendingEmail_Format_Part05 {
            get {
                return ResourceManager.GetString("SendEMail_msgSendingEmail_Format_Part05", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem when sending your {3}: {4} {5} Please contact support with this details..
        /// </summary>
        public static string SendEMail_msgSendingEmail_Format_Part06 {
            get {
                return ResourceManager.GetString("SendEMail_msgSendingEmail_Format_Part06", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The format is not applicable to Excel: {0}.
        /// </summary>
        public static string SFImageConverter_msgError_Format {
            get {
                return ResourceManager.GetString("SFImageConverter_msgError_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do not ask again on exit.
        /// </summary>
        public static string SfSatelliteBehaviorSettings_checkBoxAskQuestion {
            get {
                return ResourceManager.GetString("SfSatelliteBehaviorSettings_checkBoxAskQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimize window on start.
        /// </summary>
        public static string SfSatelliteBehaviorSettings_checkBoxMinimizeOnStart {
            get {
                return ResourceManager.GetString("SfSatelliteBehaviorSettings_checkBoxMinimizeOnStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        public static string SFSatelliteFullTextSearch_btnUpdate {
            get {
                return ResourceManager.GetString("SFSatelliteFullTextSearch_btnUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose new hotkey.
        /// </summary>
        public static string SfSatelliteKeySetter_ChooseHotkey {
            get {
                return ResourceManager.GetString("SfSatelliteKeySetter_ChooseHotkey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send hotkey.
        /// </summary>
        public static string SfSatelliteKeySetter_grbHotkey {
            get {
                return ResourceManager.GetString("SfSatelliteKeySetter_grbHotkey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} text unit/s sent to {1}..
        /// </summary>
        public static string SFSatelliteMainWindow_BalloonTip_Format {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_BalloonTip_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SingleFeeder.
        /// </summary>
        public static string SFSatelliteMainWindow_BalloonTip_Format_Title {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_BalloonTip_Format_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show next match.
        /// </summary>
        public static string SfSatelliteMainWindow_btnNextToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_btnNextToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show previous match.
        /// </summary>
        public static string SfSatelliteMainWindow_btnPrevToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_btnPrevToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert text at cursor position in Word/ InDesign..
        /// </summary>
        public static string SfSatelliteMainWindow_btnSendParagraphs {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_btnSendParagraphs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert translation at the cursor position in Word.
        /// </summary>
        public static string SfSatelliteMainWindow_btnSendParagraphsToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_btnSendParagraphsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear data fields.
        /// </summary>
        public static string SfSatelliteMainWindow_buttonReset {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_buttonReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send TU to sender and shut down SingleFeeder.
        /// </summary>
        public static string SfSatelliteMainWindow_buttonUpdate {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_buttonUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document (F2).
        /// </summary>
        public static string SFSatelliteMainWindow_DocumentButtonCaption {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_DocumentButtonCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hints.
        /// </summary>
        public static string SFSatelliteMainWindow_gpbHints {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_gpbHints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source/ Target (Ctrl+W).
        /// </summary>
        public static string SFSatelliteMainWindow_gpbInput {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_gpbInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        public static string SFSatelliteMainWindow_gpbPreview {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_gpbPreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source versions of previous translations are displayed in the list instead of the document..
        /// </summary>
        public static string SFSatelliteMainWindow_Hint01 {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_Hint01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These buttons are to insert a translated text into a {0}/ serial documents - with the right mouse button you can add the available options to the menu..
        /// </summary>
        public static string SFSatelliteMainWindow_Hint02_Format {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_Hint02_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For this function: mark any text in the editor and click on the right mouse button..
        /// </summary>
        public static string SFSatelliteMainWindow_Hint03 {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_Hint03", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For this function: mark any text in the editor and click with the left mouse button here beside an existing translation..
        /// </summary>
        public static string SFSatelliteMainWindow_Hint04 {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_Hint04", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Correction: mark corresponding translation pair in the document with the right mouse button and press on text unit in SingleFeeder..
        /// </summary>
        public static string SFSatelliteMainWindow_Hint05 {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_Hint05", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These buttons allow you to quickly browse through the short texts in the search field..
        /// </summary>
        public static string SFSatelliteMainWindow_Hint06 {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_Hint06", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter text to search in source for  |  
        ///Double click to search in full text index&lt;doubleclick&gt;.
        /// </summary>
        public static string SfSatelliteMainWindow_label1 {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_label1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter text or shortcut to find a matching translation unit, double-click to search full text index..
        /// </summary>
        public static string SfSatelliteMainWindow_label1ToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_label1ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show text with Field codes.
        /// </summary>
        public static string SFSatelliteMainWindow_mItemField {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show text with Formatting tags.
        /// </summary>
        public static string SFSatelliteMainWindow_mItemFormat {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore / release document.
        /// </summary>
        public static string SFSatelliteMainWindow_mItemIgnoreDocument {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemIgnoreDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include document again.
        /// </summary>
        public static string SFSatelliteMainWindow_mItemIncludeDocumentAgain {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemIncludeDocumentAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert text as.
        /// </summary>
        public static string SFSatelliteMainWindow_mItemInsertAs {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemInsertAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open related document (DOCX).
        /// </summary>
        public static string SFSatelliteMainWindow_mItemOpenDOCX {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemOpenDOCX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open related document (MIF).
        /// </summary>
        public static string SFSatelliteMainWindow_mItemOpenMIF {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemOpenMIF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show text unformatted.
        /// </summary>
        public static string SFSatelliteMainWindow_mItemUnformattedText {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_mItemUnformattedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please click in the text field where you want to insert the text from SingleFeeder.
        /// </summary>
        public static string SFSatelliteMainWindow_msgClickTextEditor_Format {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_msgClickTextEditor_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SingleFeeder.
        /// </summary>
        public static string SFSatelliteMainWindow_msgClickTextEditor_Format_Title {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_msgClickTextEditor_Format_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorry for the trouble, but we failed to start up Word.
        /// </summary>
        public static string SFSatelliteMainWindow_msgOpeningError {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_msgOpeningError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No preview available.
        /// </summary>
        public static string SFSatelliteMainWindow_NoPreview {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_NoPreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in Word.
        /// </summary>
        public static string SFSatelliteMainWindow_OpenDocx {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_OpenDocx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in Framemaker.
        /// </summary>
        public static string SFSatelliteMainWindow_OpenMIF {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_OpenMIF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text must include all search terms..
        /// </summary>
        public static string SfSatelliteMainWindow_rbAndToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_rbAndToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any of the search terms can be included in the translation/ text..
        /// </summary>
        public static string SfSatelliteMainWindow_rbOrToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_rbOrToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to And.
        /// </summary>
        public static string SfSatelliteMainWindow_rbSearchCombinationAnd {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_rbSearchCombinationAnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exact phrase.
        /// </summary>
        public static string SfSatelliteMainWindow_rbSearchCombinationExact {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_rbSearchCombinationExact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Or.
        /// </summary>
        public static string SfSatelliteMainWindow_rbSearchCombinationOr {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_rbSearchCombinationOr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display translations/ texts that include the exact phrase/ wording..
        /// </summary>
        public static string SfSatelliteMainWindow_rbSearchExactToolTip {
            get {
                return ResourceManager.GetString("SfSatelliteMainWindow_rbSearchExactToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pictures.
        /// </summary>
        public static string SFSatelliteMainWindow_TabPictures {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_TabPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string SFSatelliteMainWindow_tabText {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_tabText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You can only search text here. For picture preview please switch to Full text search..
        /// </summary>
        public static string SFSatelliteMainWindow_tbPictureHint {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_tbPictureHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send to sender ||| Shut down SingleFeeder.
        /// </summary>
        public static string SFSatelliteMainWindow_TranslationButton2Caption {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_TranslationButton2Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation (F3 / Esc).
        /// </summary>
        public static string SFSatelliteMainWindow_TranslationButtonCaption {
            get {
                return ResourceManager.GetString("SFSatelliteMainWindow_TranslationButtonCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database is not correct..
        /// </summary>
        public static string SFSatelliteSingleFeederDB_msgCheckDatabaseSettings {
            get {
                return ResourceManager.GetString("SFSatelliteSingleFeederDB_msgCheckDatabaseSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database not correct!.
        /// </summary>
        public static string SFSatelliteSingleFeederDB_msgCheckDatabaseSettings_Title {
            get {
                return ResourceManager.GetString("SFSatelliteSingleFeederDB_msgCheckDatabaseSettings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function of SingleFeeder deactivated!.
        /// </summary>
        public static string SFWordAddinThisAddIn_FunctionDeactivated {
            get {
                return ResourceManager.GetString("SFWordAddinThisAddIn_FunctionDeactivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not available for modular documents..
        /// </summary>
        public static string SFWordAddinThisAddIn_FunctionNotAvailableForModules {
            get {
                return ResourceManager.GetString("SFWordAddinThisAddIn_FunctionNotAvailableForModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation not alowed for text block documents..
        /// </summary>
        public static string SFWordAddinThisAddIn_FunctionNotAvailableForTextBlocks {
            get {
                return ResourceManager.GetString("SFWordAddinThisAddIn_FunctionNotAvailableForTextBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not available if no document is open..
        /// </summary>
        public static string SFWordAddInThisAddIn_msgDocumentNoneOpen {
            get {
                return ResourceManager.GetString("SFWordAddInThisAddIn_msgDocumentNoneOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function of SingleFeeder deactivated!.
        /// </summary>
        public static string SFWordAddInThisAddIn_msgFunctionDeactivated {
            get {
                return ResourceManager.GetString("SFWordAddInThisAddIn_msgFunctionDeactivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not available if  a translated file is open..
        /// </summary>
        public static string SFWordAddinThisAddIn_NotOpendInOriginalLanguage {
            get {
                return ResourceManager.GetString("SFWordAddinThisAddIn_NotOpendInOriginalLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder change.
        /// </summary>
        public static string SharedFolderChangeHeader {
            get {
                return ResourceManager.GetString("SharedFolderChangeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change project shared folder?
        ///Confirm with &quot;Yes&quot;, if you want to start working with another project.
        ///The program restart is required..
        /// </summary>
        public static string SharedFolderConfirmChange {
            get {
                return ResourceManager.GetString("SharedFolderConfirmChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project  shared folder change.
        /// </summary>
        public static string SharedFolderConfirmChangeHeader {
            get {
                return ResourceManager.GetString("SharedFolderConfirmChangeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chosen shared folder is empty.
        ///Check folder:
        ///{0}.
        /// </summary>
        public static string SharedFolderEmpty_Format {
            get {
                return ResourceManager.GetString("SharedFolderEmpty_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chosen shared folder is empty.
        ///({0}).
        /// </summary>
        public static string SharedFolderEmptyHeader_Format {
            get {
                return ResourceManager.GetString("SharedFolderEmptyHeader_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chosen shared folder cannot be loaded.
        ///Check folder:
        ///{0}.
        /// </summary>
        public static string SharedFolderMissing_Format {
            get {
                return ResourceManager.GetString("SharedFolderMissing_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chosen shared folder cannot be loaded
        ///({0}).
        /// </summary>
        public static string SharedFolderMissingHeader_Format {
            get {
                return ResourceManager.GetString("SharedFolderMissingHeader_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error when writing to shared folder.
        ///Check if your have write access to the folder..
        /// </summary>
        public static string SharedFolderWriteError {
            get {
                return ResourceManager.GetString("SharedFolderWriteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show in database structure.
        /// </summary>
        public static string ShowInDatabaseStructure_Format {
            get {
                return ResourceManager.GetString("ShowInDatabaseStructure_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sentence and translation unit boundaries don’t match.
        /// </summary>
        public static string SpanSegmentation_constConflictBoundariesNotMatching {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictBoundariesNotMatching", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sentence contains no translatable text.
        /// </summary>
        public static string SpanSegmentation_constConflictFullWhitespace {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictFullWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sentence contains leading and/or trailing white spaces that must not be part of the segmented text (please re-segment sentence).
        /// </summary>
        public static string SpanSegmentation_constConflictInvalidWhitespacesStartEnd {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictInvalidWhitespacesStartEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Several text segments in one translation unit are not allowed.
        /// </summary>
        public static string SpanSegmentation_constConflictMultipleSegmentsInTranslationUnit {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictMultipleSegmentsInTranslationUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sentence is larger than its sub-segments.
        /// </summary>
        public static string SpanSegmentation_constConflictSegmentLargerThanTranslatonUnit {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictSegmentLargerThanTranslatonUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not allowed text outside of sentence.
        /// </summary>
        public static string SpanSegmentation_constConflictTextOutside {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictTextOutside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IDs with delivery tags found inside translation unit.
        /// </summary>
        public static string SpanSegmentation_constConflictTranslationIdNotAllowed {
            get {
                return ResourceManager.GetString("SpanSegmentation_constConflictTranslationIdNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Statistics.
        /// </summary>
        public static string Statistic {
            get {
                return ResourceManager.GetString("Statistic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status:.
        /// </summary>
        public static string StatusColon {
            get {
                return ResourceManager.GetString("StatusColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status...
        /// </summary>
        public static string StatusDots {
            get {
                return ResourceManager.GetString("StatusDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string StatusFilterUC_close {
            get {
                return ResourceManager.GetString("StatusFilterUC_close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to With {0}, Without % Status.
        /// </summary>
        public static string StatusFilterUC_constHintFormat {
            get {
                return ResourceManager.GetString("StatusFilterUC_constHintFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not.
        /// </summary>
        public static string StatusFilterUC_constNot {
            get {
                return ResourceManager.GetString("StatusFilterUC_constNot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translation units.
        /// </summary>
        public static string StatusFilterUC_constTranslationUnitsLabel {
            get {
                return ResourceManager.GetString("StatusFilterUC_constTranslationUnitsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string StatusFilterUC_lblStatusDescription {
            get {
                return ResourceManager.GetString("StatusFilterUC_lblStatusDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not filtered.
        /// </summary>
        public static string StatusFilterUC_notFiltered {
            get {
                return ResourceManager.GetString("StatusFilterUC_notFiltered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The status.
        /// </summary>
        public static string StatusFilterUC_rbWith {
            get {
                return ResourceManager.GetString("StatusFilterUC_rbWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No status.
        /// </summary>
        public static string StatusFilterUC_rbWithOut {
            get {
                return ResourceManager.GetString("StatusFilterUC_rbWithOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to With.
        /// </summary>
        public static string StatusFilterUC_width {
            get {
                return ResourceManager.GetString("StatusFilterUC_width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Without.
        /// </summary>
        public static string StatusFilterUC_widthout {
            get {
                return ResourceManager.GetString("StatusFilterUC_widthout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stylesheet.
        /// </summary>
        public static string Stylesheet {
            get {
                return ResourceManager.GetString("Stylesheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New...
        /// </summary>
        public static string StylesheetList_lbItemNew {
            get {
                return ResourceManager.GetString("StylesheetList_lbItemNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string StylesheetList_mItemDeleteStylesheet {
            get {
                return ResourceManager.GetString("StylesheetList_mItemDeleteStylesheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename.
        /// </summary>
        public static string StylesheetList_mItemRenameStylesheet {
            get {
                return ResourceManager.GetString("StylesheetList_mItemRenameStylesheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stylesheet  &apos;{0}&apos; cannot be deleted..
        /// </summary>
        public static string StylesheetList_msgStylesheetDeleteFormat {
            get {
                return ResourceManager.GetString("StylesheetList_msgStylesheetDeleteFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete stylesheet.
        /// </summary>
        public static string StylesheetList_msgStylesheetDeleteFormatTitle {
            get {
                return ResourceManager.GetString("StylesheetList_msgStylesheetDeleteFormatTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stylesheet  &apos;{0}&apos; cannot be deleted. It is connected to Projects. Please disconnect all projects with this stylesheet and retry..
        /// </summary>
        public static string StylesheetList_msgStylesheetDeleteUsedFormat {
            get {
                return ResourceManager.GetString("StylesheetList_msgStylesheetDeleteUsedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Take out.
        /// </summary>
        public static string TakeOut_Title {
            get {
                return ResourceManager.GetString("TakeOut_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminology Category.
        /// </summary>
        public static string TerminologyCategory {
            get {
                return ResourceManager.GetString("TerminologyCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text block.
        /// </summary>
        public static string TextBlock {
            get {
                return ResourceManager.GetString("TextBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Block Category.
        /// </summary>
        public static string TextBlockCategory {
            get {
                return ResourceManager.GetString("TextBlockCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text block name.
        /// </summary>
        public static string TextBlockName {
            get {
                return ResourceManager.GetString("TextBlockName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text blocks.
        /// </summary>
        public static string TextBlocks {
            get {
                return ResourceManager.GetString("TextBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key &amp; Shortcut
        ///&amp; select the article.
        /// </summary>
        public static string TextBlockWithArticle {
            get {
                return ResourceManager.GetString("TextBlockWithArticle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while importing sentence information:
        ///Chapter &apos;{0}&apos;,
        ///Ident &apos;{1}&apos;,
        ///original &apos;{2}&apos;,
        ///translation &apos;{3}&apos;.
        /// </summary>
        public static string translateSelectedText_msgImportingSentenceError {
            get {
                return ResourceManager.GetString("translateSelectedText_msgImportingSentenceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation.
        /// </summary>
        public static string Translation {
            get {
                return ResourceManager.GetString("Translation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the translation language.
        /// </summary>
        public static string translation_msgEnterTargetLanguage {
            get {
                return ResourceManager.GetString("translation_msgEnterTargetLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing data.
        /// </summary>
        public static string translation_Title {
            get {
                return ResourceManager.GetString("translation_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are errors in formatting tags..
        /// </summary>
        public static string TranslationExcelToSFFormatConverter_ExFormatTagError {
            get {
                return ResourceManager.GetString("TranslationExcelToSFFormatConverter_ExFormatTagError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Span change not allowed: {0} {1} to {2} {3}.
        /// </summary>
        public static string TranslationImportInfo_constMsgSpanChangeNotAllowed {
            get {
                return ResourceManager.GetString("TranslationImportInfo_constMsgSpanChangeNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Span change not allowed: {0} {1} to {2} {3} {4} {5}.
        /// </summary>
        public static string TranslationImportInfo_constMsgSpanChangeNotAllowedAddIn {
            get {
                return ResourceManager.GetString("TranslationImportInfo_constMsgSpanChangeNotAllowedAddIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation unit is locked: {0} {1}.
        /// </summary>
        public static string TranslationImportInfo_constMsgTranslationUnitBlocked {
            get {
                return ResourceManager.GetString("TranslationImportInfo_constMsgTranslationUnitBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation unit is locked: {0} {1} {2} {3}.
        /// </summary>
        public static string TranslationImportInfo_constMsgTranslationUnitBlockedAddIn {
            get {
                return ResourceManager.GetString("TranslationImportInfo_constMsgTranslationUnitBlockedAddIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details contained in error/ adaptation column.
        /// </summary>
        public static string TranslationImportReport_DetailsInErrorColumn {
            get {
                return ResourceManager.GetString("TranslationImportReport_DetailsInErrorColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Errors and warnings.
        /// </summary>
        public static string TranslationImportReport_ErrorsAndWarnings {
            get {
                return ResourceManager.GetString("TranslationImportReport_ErrorsAndWarnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import file could not be read: &apos;{0}&apos;.
        /// </summary>
        public static string TranslationImportReport_FileNotReadIn {
            get {
                return ResourceManager.GetString("TranslationImportReport_FileNotReadIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export file could not be written: &apos;{0}&apos;.
        /// </summary>
        public static string TranslationImportReport_FileNotReadOut {
            get {
                return ResourceManager.GetString("TranslationImportReport_FileNotReadOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file cannot be read: &apos;{0}&apos; due to an error when reading the Excel file.
        /// </summary>
        public static string TranslationImportReport_FileOpenInExcel {
            get {
                return ResourceManager.GetString("TranslationImportReport_FileOpenInExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import file was not read in completely..
        /// </summary>
        public static string TranslationImportReport_FileReadInIncomplete {
            get {
                return ResourceManager.GetString("TranslationImportReport_FileReadInIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export file was not written completely..
        /// </summary>
        public static string TranslationImportReport_FileReadOutIncomplete {
            get {
                return ResourceManager.GetString("TranslationImportReport_FileReadOutIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fundamental errors in data.
        /// </summary>
        public static string TranslationImportReport_FundamentalErrorsInData {
            get {
                return ResourceManager.GetString("TranslationImportReport_FundamentalErrorsInData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import was successful..
        /// </summary>
        public static string TranslationImportReport_ReadInComplete {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReadInComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import was successful, but sentence segmentation has been corrected..
        /// </summary>
        public static string TranslationImportReport_ReadInCorrectedSentenceSegementation {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReadInCorrectedSentenceSegementation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import contained errors..
        /// </summary>
        public static string TranslationImportReport_ReadInIncomplete {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReadInIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import was successful, but issues were reported..
        /// </summary>
        public static string TranslationImportReport_ReadInMaybeIncomplete {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReadInMaybeIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Report.
        /// </summary>
        public static string TranslationImportReport_ReadInReport {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReadInReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Export was NOT successful..
        /// </summary>
        public static string TranslationImportReport_ReadOutIncomplete {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReadOutIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file cannot be written: &apos;{0}&apos;. Maybe it is open in Excel, please close the file and retry..
        /// </summary>
        public static string TranslationImportReport_ReportFileOpenInExcel_Format {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReportFileOpenInExcel_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Issues are listed in the last column..
        /// </summary>
        public static string TranslationImportReport_ReportingIssues {
            get {
                return ResourceManager.GetString("TranslationImportReport_ReportingIssues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Errors in sentence segmentation.
        /// </summary>
        public static string TranslationImportReport_SentenceSegmentationErrors {
            get {
                return ResourceManager.GetString("TranslationImportReport_SentenceSegmentationErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation update.
        /// </summary>
        public static string TranslationImportReport_Title {
            get {
                return ResourceManager.GetString("TranslationImportReport_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Translation.
        /// </summary>
        public static string TranslationPairImporterComplex_headerNewTranslation {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_headerNewTranslation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string TranslationPairImporterComplex_headerNumber {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_headerNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Old translation.
        /// </summary>
        public static string TranslationPairImporterComplex_headerOldTranslation {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_headerOldTranslation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original.
        /// </summary>
        public static string TranslationPairImporterComplex_headerOriginal {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_headerOriginal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not move file.
        /// </summary>
        public static string TranslationPairImporterComplex_msgCouldntMoveFile_Title {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_msgCouldntMoveFile_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please make sure tat you have {0} in the first row..
        /// </summary>
        public static string TranslationPairImporterComplex_msgErrorColumnNotFound_Format {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_msgErrorColumnNotFound_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import does not match columns:
        ///Found {0} at position {1},
        ///Found {2} at position {3}..
        /// </summary>
        public static string TranslationPairImporterComplex_msgErrorWrongOrder_Format {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_msgErrorWrongOrder_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expected translation pair import file missing: &apos;{0}&apos;.
        /// </summary>
        public static string TranslationPairImporterComplex_msgTranslationPairImportNoFileFound_Format {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_msgTranslationPairImportNoFileFound_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segmentation error:
        ///sentence segmentation was adapted &quot;on the fly&quot;..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part1 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The import expects the {0} file to use the same segmentation as the original {1}..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part2 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file is not the same because the import file needs to be updated.
        ///Please update sentences segmentation using the import file as the original..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part3 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pressing Review in Translation Editor...
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part4 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ...and going through translations again will fix sentence segmentation for translation pair import.
        ///This however will also produce revisions in track changes for any sentence changed..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part5 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pressing Restore in Translation Editor...
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part6 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ...will undo sentence segmentation adaptions for next export and will create translation pair files using original sentence segmentation.
        ///Though you will lose the ability to export in that mode and may have inconsistent pairing between files..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part7 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Using a new Translation Pair Export will retry the operation and may succeed..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part8 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing text segments, additional text segments, and missing text can not be accepted and will always require a restore anyway..
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part9 {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Part9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segmentation error.
        /// </summary>
        public static string TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Titel {
            get {
                return ResourceManager.GetString("TranslationPairImporterComplex_TranslationPairImportSegmentationError_Format_Titel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import columns: {0} {1} and {2} {3}..
        /// </summary>
        public static string TranslationPairImporterSimplified_ColumnErrorResolution {
            get {
                return ResourceManager.GetString("TranslationPairImporterSimplified_ColumnErrorResolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Columns with numbers not in export: {0}.
        /// </summary>
        public static string TranslationPairImporterSimplified_NoColumnsFound_Format {
            get {
                return ResourceManager.GetString("TranslationPairImporterSimplified_NoColumnsFound_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sentences in the import: {0} and the export: {1}.
        /// </summary>
        public static string TranslationPairImporterSimplified_NumberOfSentences {
            get {
                return ResourceManager.GetString("TranslationPairImporterSimplified_NumberOfSentences", resourceCulture);
            }
        }
    }
}

namespace SingleFeeder {
    using System;
    
    
    public partial class SharedTextResources {
        
        /// <summary>
        ///   Looks up a localized string similar to Translation details successfully loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationDetailsSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationDetailsSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trying to load translation manager....
        /// </summary>
        public static string MainWindow_loadingTranslationManager {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation could not be loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationManagerFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationManagerFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation manager successfully loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationManagerSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationManagerSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trying to load ReadIn language....
        /// </summary>
        public static string MainWindow_loadingTranslationReadIn {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationReadIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadIn language could not be loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationReadInFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationReadInFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadIn language loaded successfully..
        /// </summary>
        public static string MainWindow_loadingTranslationReadInSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationReadInSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trying to load ReadOut language....
        /// </summary>
        public static string MainWindow_loadingTranslationReadOut {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationReadOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadOut language could not be loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationReadOutFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationReadOutFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadOut language loaded successfully..
        /// </summary>
        public static string MainWindow_loadingTranslationReadOutSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationReadOutSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trying to load translations....
        /// </summary>
        public static string MainWindow_loadingTranslations {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translations could not be loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationsFailure {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationsFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translations successfully loaded..
        /// </summary>
        public static string MainWindow_loadingTranslationsSuccess {
            get {
                return ResourceManager.GetString("MainWindow_loadingTranslationsSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please open a picture from Scan-/FileList first!.
        /// </summary>
        public static string MainWindow_msgChoosePicturesFirst {
            get {
                return ResourceManager.GetString("MainWindow_msgChoosePicturesFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid number of languages!.
        /// </summary>
        public static string MainWindow_msgInvalidLanguages {
            get {
                return ResourceManager.GetString("MainWindow_msgInvalidLanguages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segmentation failed. There was no segmentation found..
        /// </summary>
        public static string MainWindow_msgNoSegmentation {
            get {
                return ResourceManager.GetString("MainWindow_msgNoSegmentation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Node not found in XML file..
        /// </summary>
        public static string MainWindow_msgNoSuchXMLNode {
            get {
                return ResourceManager.GetString("MainWindow_msgNoSuchXMLNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Node not found.
        /// </summary>
        public static string MainWindow_msgNoSuchXMLNode_Title {
            get {
                return ResourceManager.GetString("MainWindow_msgNoSuchXMLNode_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save file has been saved to {0}..
        /// </summary>
        public static string MainWindow_msgSaveNode {
            get {
                return ResourceManager.GetString("MainWindow_msgSaveNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You need administrative privileges to execute this command. Please log in as admin or ask your administrator to do this..
        /// </summary>
        public static string Message_AdministrativePrivileges {
            get {
                return ResourceManager.GetString("Message_AdministrativePrivileges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An auto-translation process is currently in process. Are you sure you want to cancel?.
        /// </summary>
        public static string Message_AutoTranslationInProgress {
            get {
                return ResourceManager.GetString("Message_AutoTranslationInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to cancel?.
        /// </summary>
        public static string Message_ConfirmCancel {
            get {
                return ResourceManager.GetString("Message_ConfirmCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm cancellation....
        /// </summary>
        public static string Message_ConfirmCancelHeader {
            get {
                return ResourceManager.GetString("Message_ConfirmCancelHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translations have not been set yet. Saving is not possible. Are you sure you want to cancel?.
        /// </summary>
        public static string Message_ConfirmCancelSaving {
            get {
                return ResourceManager.GetString("Message_ConfirmCancelSaving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This may cause conflicts with user settings. Continue anyway?.
        /// </summary>
        public static string Message_ContinueAnyway {
            get {
                return ResourceManager.GetString("Message_ContinueAnyway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Continue on core database?.
        /// </summary>
        public static string Message_ContinueAnyway_Header {
            get {
                return ResourceManager.GetString("Message_ContinueAnyway_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trying to connect database..
        /// </summary>
        public static string Message_DbConnectionMainExplanation {
            get {
                return ResourceManager.GetString("Message_DbConnectionMainExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error during installation. Please try again or reinstall translate5..
        /// </summary>
        public static string Message_ErrorDuringInstallation {
            get {
                return ResourceManager.GetString("Message_ErrorDuringInstallation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wort-Alternativen in ungefähr {0} Sekunden verfügbar..
        /// </summary>
        public static string Message_FuzzyMatchesDuration_Format {
            get {
                return ResourceManager.GetString("Message_FuzzyMatchesDuration_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Übersetzungsvorschläge.
        /// </summary>
        public static string Message_FuzzyMatchesDuration_Header {
            get {
                return ResourceManager.GetString("Message_FuzzyMatchesDuration_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installation of MariaDB was canceled! Please try later..
        /// </summary>
        public static string Message_InstallMariaDBCanceled {
            get {
                return ResourceManager.GetString("Message_InstallMariaDBCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid number..
        /// </summary>
        public static string Message_InvalidNumbersAddIn {
            get {
                return ResourceManager.GetString("Message_InvalidNumbersAddIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid number.
        /// </summary>
        public static string Message_InvalidNumbersAddIn_Header {
            get {
                return ResourceManager.GetString("Message_InvalidNumbersAddIn_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The main application could not be found. Please start the main application first..
        /// </summary>
        public static string Message_MainAppNotFound {
            get {
                return ResourceManager.GetString("Message_MainAppNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not find main application.
        /// </summary>
        public static string Message_MainAppNotFound_Header {
            get {
                return ResourceManager.GetString("Message_MainAppNotFound_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The main application could not be found, satellites won&apos;t start..
        /// </summary>
        public static string Message_MainAppNotFound_Short {
            get {
                return ResourceManager.GetString("Message_MainAppNotFound_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mehrere Instanzen des Wortes gefunden..
        /// </summary>
        public static string Message_MultipleWordInstances {
            get {
                return ResourceManager.GetString("Message_MultipleWordInstances", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mehrere Einträge.
        /// </summary>
        public static string Message_MultipleWordInstances_Header {
            get {
                return ResourceManager.GetString("Message_MultipleWordInstances_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You need to update MySQL connector to version 5.1.20 or above !.
        /// </summary>
        public static string Message_MySQLConnectorOutdated {
            get {
                return ResourceManager.GetString("Message_MySQLConnectorOutdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incompatible DB Version!.
        /// </summary>
        public static string Message_OldDbVersion {
            get {
                return ResourceManager.GetString("Message_OldDbVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Term DB version mismatch.
        /// </summary>
        public static string Message_OldDbVersion_Header {
            get {
                return ResourceManager.GetString("Message_OldDbVersion_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your local TermDatabase version is not compatible (current version:: ({0})..
        /// </summary>
        public static string Message_OldDbVersion_Ribbon {
            get {
                return ResourceManager.GetString("Message_OldDbVersion_Ribbon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait....
        /// </summary>
        public static string Message_PleaseWait {
            get {
                return ResourceManager.GetString("Message_PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The plugin has been redirected to a new database. It has been set up without term profile. Please restart the application and open or create a term profile..
        /// </summary>
        public static string Message_PluginDbRedirectSuccess {
            get {
                return ResourceManager.GetString("Message_PluginDbRedirectSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database has been changed successfully..
        /// </summary>
        public static string Message_PluginDbRedirectSuccess_Header {
            get {
                return ResourceManager.GetString("Message_PluginDbRedirectSuccess_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No database connection is currently set up..
        /// </summary>
        public static string Message_PluginNoDbConnection_Header {
            get {
                return ResourceManager.GetString("Message_PluginNoDbConnection_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No database connection is currently set up..
        /// </summary>
        public static string Message_PluginNoDbConnectionRedirect {
            get {
                return ResourceManager.GetString("Message_PluginNoDbConnectionRedirect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No database connection could be set up. Please check your internet connection or contact our support team..
        /// </summary>
        public static string Message_PluginNoDbConnectionWord {
            get {
                return ResourceManager.GetString("Message_PluginNoDbConnectionWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred during the plugin&apos;s startphase. The plugin may be broken or your network connection is very slow. Please contact our team about this issue..
        /// </summary>
        public static string Message_PluginStartupError {
            get {
                return ResourceManager.GetString("Message_PluginStartupError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred..
        /// </summary>
        public static string Message_PluginStartupError_Header {
            get {
                return ResourceManager.GetString("Message_PluginStartupError_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is an error in your registry configuration. Please start the application with highest privileges to fix that..
        /// </summary>
        public static string Message_RegistryError {
            get {
                return ResourceManager.GetString("Message_RegistryError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown error (please inform us about this)..
        /// </summary>
        public static string Message_UnknownErrorPleaseInformUs {
            get {
                return ResourceManager.GetString("Message_UnknownErrorPleaseInformUs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Type(string):.
        /// </summary>
        public static string Message_WordStartError_Format {
            get {
                return ResourceManager.GetString("Message_WordStartError_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Launch Error....
        /// </summary>
        public static string Message_WordStartErrorHeader_Format {
            get {
                return ResourceManager.GetString("Message_WordStartErrorHeader_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} detected a write-protection of {1}. Please check your system and contact your administrator..
        /// </summary>
        public static string Message_WriteProtected_Format {
            get {
                return ResourceManager.GetString("Message_WriteProtected_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System {0} is write protected..
        /// </summary>
        public static string Message_WriteProtected_Header {
            get {
                return ResourceManager.GetString("Message_WriteProtected_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error ocurred while building Framemaker parts before opening. Please contact the administrator..
        /// </summary>
        public static string MIFContainer_ExFramemakerPartsCouldNotBeCopied {
            get {
                return ResourceManager.GetString("MIFContainer_ExFramemakerPartsCouldNotBeCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIF file not found..
        /// </summary>
        public static string MIFContainer_ExMIFFileNotFound {
            get {
                return ResourceManager.GetString("MIFContainer_ExMIFFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error while processing MIF images. Please contact the administrator..
        /// </summary>
        public static string MIFContainer_msgMIFImageErrorGeneric {
            get {
                return ResourceManager.GetString("MIFContainer_msgMIFImageErrorGeneric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIF images not found in converted files. Please contact the administrator. (Not shown, because image insertion is fixed now).
        /// </summary>
        public static string MIFContainer_msgMIFImagesNotFound {
            get {
                return ResourceManager.GetString("MIFContainer_msgMIFImagesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIF Documents (*.mif)|*.mif.
        /// </summary>
        public static string mifFilter {
            get {
                return ResourceManager.GetString("mifFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulex.
        /// </summary>
        public static string Module {
            get {
                return ResourceManager.GetString("Module", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulkategorie.
        /// </summary>
        public static string ModuleCategory {
            get {
                return ResourceManager.GetString("ModuleCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulname.
        /// </summary>
        public static string ModuleName {
            get {
                return ResourceManager.GetString("ModuleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Module.
        /// </summary>
        public static string Modules {
            get {
                return ResourceManager.GetString("Modules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ein Modul.
        /// </summary>
        public static string ModuleWithArticle {
            get {
                return ResourceManager.GetString("ModuleWithArticle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speichern wird in dieser Version nur für die Basissprache unterstützt. Die Sprache {0} wird ignoriert..
        /// </summary>
        public static string msgDocumentSaveOnlyBaseLanguage_Format {
            get {
                return ResourceManager.GetString("msgDocumentSaveOnlyBaseLanguage_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dokument als Modul speichern.
        /// </summary>
        public static string msgDocumentSaveOnlyBaseLanguage_Header {
            get {
                return ResourceManager.GetString("msgDocumentSaveOnlyBaseLanguage_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translate5 Satellite.
        /// </summary>
        public static string MyMessageBox_Title {
            get {
                return ResourceManager.GetString("MyMessageBox_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MySQLDumpFiles (*.sql)|*.sql.
        /// </summary>
        public static string MySQLDumpFilter {
            get {
                return ResourceManager.GetString("MySQLDumpFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Datenbankfehler!.
        /// </summary>
        public static string MySqlWrapper_msgDatabaseError {
            get {
                return ResourceManager.GetString("MySqlWrapper_msgDatabaseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        public static string NavigateUriDemo {
            get {
                return ResourceManager.GetString("NavigateUriDemo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You haven&apos;t bought any number, yet..
        /// </summary>
        public static string NumbersController_NoNumbers {
            get {
                return ResourceManager.GetString("NumbersController_NoNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string NumberWindow_btnStart_numberOnly {
            get {
                return ResourceManager.GetString("NumberWindow_btnStart_numberOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string NumberWindow_btnStart_upgrade {
            get {
                return ResourceManager.GetString("NumberWindow_btnStart_upgrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vollversion freischalten.
        /// </summary>
        public static string NumberWindow_btnStartFull {
            get {
                return ResourceManager.GetString("NumberWindow_btnStartFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Demo starten.
        /// </summary>
        public static string NumberWindow_btnStartTrial {
            get {
                return ResourceManager.GetString("NumberWindow_btnStartTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translator name.
        /// </summary>
        public static string NumberWindow_DemoCustomerName {
            get {
                return ResourceManager.GetString("NumberWindow_DemoCustomerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your name:.
        /// </summary>
        public static string NumberWindow_lblCustomerName {
            get {
                return ResourceManager.GetString("NumberWindow_lblCustomerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Registration number:.
        /// </summary>
        public static string NumberWindow_lblKey {
            get {
                return ResourceManager.GetString("NumberWindow_lblKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///    for {0} days.
        /// </summary>
        public static string NumberWindow_runDemo1 {
            get {
                return ResourceManager.GetString("NumberWindow_runDemo1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You may use translate5 - Satellite in demo mode  for {0} day/days.
        /// </summary>
        public static string NumberWindow_runDemo2 {
            get {
                return ResourceManager.GetString("NumberWindow_runDemo2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to After this period you need a license..
        /// </summary>
        public static string NumberWindow_runDemo3 {
            get {
                return ResourceManager.GetString("NumberWindow_runDemo3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your copy of translate5 - Satellite is not registered..
        /// </summary>
        public static string NumberWindow_tb1 {
            get {
                return ResourceManager.GetString("NumberWindow_tb1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your copy of translate5 - Satellite is not registered..
        ///Please enter your registration number to continue..
        /// </summary>
        public static string NumberWindow_tb1_exp {
            get {
                return ResourceManager.GetString("NumberWindow_tb1_exp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your copy of translate5 - Satellite is not registered..
        ///Please enter your registration number to continue..
        /// </summary>
        public static string NumberWindow_tb1_numberOnly {
            get {
                return ResourceManager.GetString("NumberWindow_tb1_numberOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thank you for using translate5 - Satellite!.
        /// </summary>
        public static string NumberWindow_tb1_upgrade {
            get {
                return ResourceManager.GetString("NumberWindow_tb1_upgrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You may start using the software now via the OK button..
        /// </summary>
        public static string NumberWindow_tb2Run1 {
            get {
                return ResourceManager.GetString("NumberWindow_tb2Run1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You may start using the program now in demo mode..
        /// </summary>
        public static string NumberWindow_tb2Run1_exp {
            get {
                return ResourceManager.GetString("NumberWindow_tb2Run1_exp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You can either unlock the software by entering the product key or continue in Demo mode..
        /// </summary>
        public static string NumberWindow_tb2Run3 {
            get {
                return ResourceManager.GetString("NumberWindow_tb2Run3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter registration number.
        /// </summary>
        public static string NumberWindow_tb3 {
            get {
                return ResourceManager.GetString("NumberWindow_tb3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter registration number:.
        /// </summary>
        public static string NumberWindow_tb3_numberOnly {
            get {
                return ResourceManager.GetString("NumberWindow_tb3_numberOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If you have problems please contact us.
        /// </summary>
        public static string NumberWindow_tb3_upgrade {
            get {
                return ResourceManager.GetString("NumberWindow_tb3_upgrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the key for full version in the fields below or start a demo..
        /// </summary>
        public static string NumberWindow_tb3Ext {
            get {
                return ResourceManager.GetString("NumberWindow_tb3Ext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translate5 - Satellite upgrade storage key.
        /// </summary>
        public static string NumberWindow_title_numberOnly {
            get {
                return ResourceManager.GetString("NumberWindow_title_numberOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translate5 - Satellite Demo.
        /// </summary>
        public static string NumberWindow_title_trial {
            get {
                return ResourceManager.GetString("NumberWindow_title_trial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string NumberWindow_warning {
            get {
                return ResourceManager.GetString("NumberWindow_warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to While reading the storage key I ran into problems. Please try again. If you have problems please contact us.
        /// </summary>
        public static string NumberWindow_warning_dberror {
            get {
                return ResourceManager.GetString("NumberWindow_warning_dberror", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You need to enter a valid registration number..
        /// </summary>
        public static string NumberWindow_warning_invalidName {
            get {
                return ResourceManager.GetString("NumberWindow_warning_invalidName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You need to enter a valid registration number in the second field..
        /// </summary>
        public static string NumberWindow_warning_invalidNumber {
            get {
                return ResourceManager.GetString("NumberWindow_warning_invalidNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You entered a number for the demo version of translate5 Satellite.
        ///Please remove the key for this demo version and commit a valid registration number for the actual version to activate the demo version. Please contact our support for the extension of this demo version..
        /// </summary>
        public static string NumberWindow_warning_isTrialNumber {
            get {
                return ResourceManager.GetString("NumberWindow_warning_isTrialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You need to enter your name in the first field..
        /// </summary>
        public static string NumberWindow_warning_noName {
            get {
                return ResourceManager.GetString("NumberWindow_warning_noName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You need to enter a registration number in the second field..
        /// </summary>
        public static string NumberWindow_warning_noNumber {
            get {
                return ResourceManager.GetString("NumberWindow_warning_noNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Office-Data was too large.
        ///Please split document into smaller chunks and try again..
        /// </summary>
        public static string OfficeContainer_msgOfficeDataTooLarge {
            get {
                return ResourceManager.GetString("OfficeContainer_msgOfficeDataTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your translation is incomplete. There are {0} untranslated or unconfirmed segments in your document. Some information may be missing..
        /// </summary>
        public static string OfficeMainInterface_msgTranslationIncomlete_Format {
            get {
                return ResourceManager.GetString("OfficeMainInterface_msgTranslationIncomlete_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation incomplete!.
        /// </summary>
        public static string OfficeMainInterface_msgTranslationIncomlete_Format_Title {
            get {
                return ResourceManager.GetString("OfficeMainInterface_msgTranslationIncomlete_Format_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorry, a new Word Document could not be created (with error: {0}). Please restart Word and try again..
        /// </summary>
        public static string OpenDOCXDocumentWordAction_msgWordDocumentCannotOpen_Format {
            get {
                return ResourceManager.GetString("OpenDOCXDocumentWordAction_msgWordDocumentCannotOpen_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Document could not be created!.
        /// </summary>
        public static string OpenDOCXDocumentWordAction_msgWordDocumentCannotOpen_Format_Title {
            get {
                return ResourceManager.GetString("OpenDOCXDocumentWordAction_msgWordDocumentCannotOpen_Format_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in external program.
        /// </summary>
        public static string OpenInExternalApp_Format {
            get {
                return ResourceManager.GetString("OpenInExternalApp_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in internal editor.
        /// </summary>
        public static string OpenInInternalEditor_Format {
            get {
                return ResourceManager.GetString("OpenInInternalEditor_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Portable Document (*.pdf)|*.pdf.
        /// </summary>
        public static string pdfFilter {
            get {
                return ResourceManager.GetString("pdfFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image.
        /// </summary>
        public static string Picture {
            get {
                return ResourceManager.GetString("Picture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Imagekategorie.
        /// </summary>
        public static string PictureCategory {
            get {
                return ResourceManager.GetString("PictureCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pictures (*.gif,*.bmp,*.png,*.jpg,*.tif,*.pdf,*.eps)|*.gif;*.bmp;*.png;*.jpg*;.pdf;*.tif.
        /// </summary>
        public static string PictureFilter {
            get {
                return ResourceManager.GetString("PictureFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All Pictures (*.gif;*.bmp;*.png;*.jpg;*.jpeg;*pdf;*.tif;*.eps)|*.gif;*.bmp;*.png;*.jpg;*.jpeg;*.pdf;*.tif;*.eps.
        /// </summary>
        public static string PictureFilter1 {
            get {
                return ResourceManager.GetString("PictureFilter1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image.
        /// </summary>
        public static string Pictures {
            get {
                return ResourceManager.GetString("Pictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ein Bild.
        /// </summary>
        public static string PictureWithArticle {
            get {
                return ResourceManager.GetString("PictureWithArticle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mögliche Werte.
        /// </summary>
        public static string PossibleValues {
            get {
                return ResourceManager.GetString("PossibleValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Powerpoint Presentations (*.pptx)|*.pptx.
        /// </summary>
        public static string pptxFilter {
            get {
                return ResourceManager.GetString("pptxFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translate5 Satellite.
        /// </summary>
        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quit.
        /// </summary>
        public static string Quit {
            get {
                return ResourceManager.GetString("Quit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translate5 Sattelite.
        /// </summary>
        public static string Satellite_BaseTitle {
            get {
                return ResourceManager.GetString("Satellite_BaseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No results found. Please change your searchterm..
        /// </summary>
        public static string Satellite_LabelNoSearchResultsFound {
            get {
                return ResourceManager.GetString("Satellite_LabelNoSearchResultsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connected to server {0}, but database {1} is unavailable. Please check your database settings and/or configure/create the database..
        /// </summary>
        public static string Satellite_MessageCantConnectDatabase {
            get {
                return ResourceManager.GetString("Satellite_MessageCantConnectDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection to server {0} failed. Please check your database settings..
        /// </summary>
        public static string Satellite_MessageCantConnectServer {
            get {
                return ResourceManager.GetString("Satellite_MessageCantConnectServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The fulltext search database could not be updated..
        /// </summary>
        public static string Satellite_MessageErrorFulltextSearchUpdate {
            get {
                return ResourceManager.GetString("Satellite_MessageErrorFulltextSearchUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is an error in your database settings, disabling plugin. Please check your database settings..
        /// </summary>
        public static string Satellite_MessageInvalidDatabase {
            get {
                return ResourceManager.GetString("Satellite_MessageInvalidDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No connection has been targeted. Please select a database via Flie-Menu.
        ///.
        /// </summary>
        public static string Satellite_MessageNoConnectionParams {
            get {
                return ResourceManager.GetString("Satellite_MessageNoConnectionParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your database is outdated (Your version: {0}, required version: {1}); your database can be updated. Please connect your database first and download a newer version..
        /// </summary>
        public static string Satellite_MessageOutdatedDatabase {
            get {
                return ResourceManager.GetString("Satellite_MessageOutdatedDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to translate5 - Satellite.
        /// </summary>
        public static string Satellite_ProgramName {
            get {
                return ResourceManager.GetString("Satellite_ProgramName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        public static string Satellite_QuestionHeaderNotFounds {
            get {
                return ResourceManager.GetString("Satellite_QuestionHeaderNotFounds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your search didn&apos;t have any results. Please change your search term and perform a new search (Yes) — or do want to close the search dialog (No)?.
        /// </summary>
        public static string Satellite_QuestionNotFounds {
            get {
                return ResourceManager.GetString("Satellite_QuestionNotFounds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorry, a new Word Document could not be created (with error: {0}). Please restart Word and try again..
        /// </summary>
        public static string SatelliteHelper_msgCannotOpenWordDocumentCannotOpen_Format {
            get {
                return ResourceManager.GetString("SatelliteHelper_msgCannotOpenWordDocumentCannotOpen_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occured. Please wait a second and try again..
        /// </summary>
        public static string SatelliteHelper_msgGeneralError {
            get {
                return ResourceManager.GetString("SatelliteHelper_msgGeneralError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document could not be handled, there is no useable data in the Document..
        /// </summary>
        public static string SatelliteHelper_msgNoDataForDocument {
            get {
                return ResourceManager.GetString("SatelliteHelper_msgNoDataForDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept.
        /// </summary>
        public static string SatelliteSettings_ButtonAccept {
            get {
                return ResourceManager.GetString("SatelliteSettings_ButtonAccept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string SatelliteSettings_ButtonCancel {
            get {
                return ResourceManager.GetString("SatelliteSettings_ButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string SatelliteSettings_TabBehavior {
            get {
                return ResourceManager.GetString("SatelliteSettings_TabBehavior", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as....
        /// </summary>
        public static string SaveAs3Dots {
            get {
                return ResourceManager.GetString("SaveAs3Dots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This document could not be saved as a module…
        ///The add-in currently only supports so-called textblock structured documents (see also help system for more information)!.
        /// </summary>
        public static string SaveSentencesWordAction_DocumentDontSaveAsModule {
            get {
                return ResourceManager.GetString("SaveSentencesWordAction_DocumentDontSaveAsModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This document could not be saved as a textblock …
        ///The add-in currently only supports so-called textblock structured documents (see also help system for more information)!.
        /// </summary>
        public static string SaveSentencesWordAction_DocumentDontSaveAsTextblock {
            get {
                return ResourceManager.GetString("SaveSentencesWordAction_DocumentDontSaveAsTextblock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred during the saving the document, please restart Word and try again!.
        /// </summary>
        public static string SaveSentencesWordAction_msgAddinGenericError {
            get {
                return ResourceManager.GetString("SaveSentencesWordAction_msgAddinGenericError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stylesheet speichern.
        /// </summary>
        public static string SaveStyle_Title {
            get {
                return ResourceManager.GetString("SaveStyle_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bitte geben Sie einen Namen für ihr Stylesheet ein !.
        /// </summary>
        public static string SaveStylesheetDlg_msgEnterAName {
            get {
                return ResourceManager.GetString("SaveStylesheetDlg_msgEnterAName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ein Stylesheet mit dem Namen &apos;{0}&apos; existiert bereits. Bestätigen Sie dass es überschrieben werden soll, oder wählen Sie einen anderen Namen!.
        /// </summary>
        public static string SaveStylesheetDlg_msgStylesheetalreadyExistsFormat {
            get {
                return ResourceManager.GetString("SaveStylesheetDlg_msgStylesheetalreadyExistsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Überschreiben?.
        /// </summary>
        public static string SaveStylesheetDlg_msgStylesheetalreadyExistsFormatTitle {
            get {
                return ResourceManager.GetString("SaveStylesheetDlg_msgStylesheetalreadyExistsFormatTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speichern unter....
        /// </summary>
        public static string SaveStylesheetDlg_Title {
            get {
                return ResourceManager.GetString("SaveStylesheetDlg_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kategorie wechseln.
        /// </summary>
        public static string SaveUnderUCShared_btnChangeCategory {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_btnChangeCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to als Satellitedokument in der Datenbank speichern.
        /// </summary>
        public static string SaveUnderUCShared_cbSatellite {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_cbSatellite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kategorie.
        /// </summary>
        public static string SaveUnderUCShared_lblCategory {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_lblCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string SaveUnderUCShared_lblName {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_lblName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speichern unter.
        /// </summary>
        public static string SaveUnderUCShared_lblSaveAs {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_lblSaveAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leere Namen sind für {0} nicht erlaubt. .
        /// </summary>
        public static string SaveUnderUCShared_msgDocumentEmptyNameNotAllowed_Format {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_msgDocumentEmptyNameNotAllowed_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bitte geben Sie einen Namen ein..
        /// </summary>
        public static string SaveUnderUCShared_msgEnterName {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_msgEnterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} namens &apos;{1}&apos; existiert bereits in der Kategorie &apos;{2}&apos;, bitte wählen Sie einen anderen Namen!.
        /// </summary>
        public static string SaveUnderUCShared_msgNameExistsAlreadyInCategory_Format {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_msgNameExistsAlreadyInCategory_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ausgangssprache.
        /// </summary>
        public static string SaveUnderUCShared_tbBaseLanguage {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_tbBaseLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to vorhandenes &quot;{0}&quot; überschreiben.
        /// </summary>
        public static string SaveUnderUCShared_tbOverwrite_Format {
            get {
                return ResourceManager.GetString("SaveUnderUCShared_tbOverwrite_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Schriftgröße für den markierten Text aktualisieren..
        /// </summary>
        public static string ScreenTipChangeFontsize {
            get {
                return ResourceManager.GetString("ScreenTipChangeFontsize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schriftgröße aktualisieren.
        /// </summary>
        public static string ScreenTipChangeFontsizeTitle {
            get {
                return ResourceManager.GetString("ScreenTipChangeFontsizeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Schriftart für den markierten Text aktualisieren..
        /// </summary>
        public static string ScreenTipChangeFonttype {
            get {
                return ResourceManager.GetString("ScreenTipChangeFonttype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schriftart anpassen.
        /// </summary>
        public static string ScreenTipChangeFonttypeTitle {
            get {
                return ResourceManager.GetString("ScreenTipChangeFonttypeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Spracheinstellung ändern..
        /// </summary>
        public static string ScreenTipChangeLanguage {
            get {
                return ResourceManager.GetString("ScreenTipChangeLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sprache ändern.
        /// </summary>
        public static string ScreenTipChangeLanguageTitle {
            get {
                return ResourceManager.GetString("ScreenTipChangeLanguageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Den Zustand des markierten Segments ändern..
        /// </summary>
        public static string ScreenTipChangeStatus {
            get {
                return ResourceManager.GetString("ScreenTipChangeStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segmentstatus ändern.
        /// </summary>
        public static string ScreenTipChangeStatusTitle {
            get {
                return ResourceManager.GetString("ScreenTipChangeStatusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Schriftfarbe für den markierten Text ändern..
        /// </summary>
        public static string ScreenTipChangeTextColor {
            get {
                return ResourceManager.GetString("ScreenTipChangeTextColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schriftfarbe ändern.
        /// </summary>
        public static string ScreenTipChangeTextColorTitle {
            get {
                return ResourceManager.GetString("ScreenTipChangeTextColorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Schriftart, die Schriftgröße, die Formatschablone und die Formatierungen des markierten Text in die Standards zurücksetzen..
        /// </summary>
        public static string ScreenTipClearFormatting {
            get {
                return ResourceManager.GetString("ScreenTipClearFormatting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standardformatierung zurücksetzen.
        /// </summary>
        public static string ScreenTipClearFormattingTitle {
            get {
                return ResourceManager.GetString("ScreenTipClearFormattingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Schriftgröße für den markierten Text verkleinern..
        /// </summary>
        public static string ScreenTipDecreaseFontsize {
            get {
                return ResourceManager.GetString("ScreenTipDecreaseFontsize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Die Schriftgröße für den markierten Text vergrößern..
        /// </summary>
        public static string ScreenTipIncreaseFontsize {
            get {
                return ResourceManager.GetString("ScreenTipIncreaseFontsize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unterstreichen, fett, etc. zu-/abschalten..
        /// </summary>
        public static string ScreenTipMarkText {
            get {
                return ResourceManager.GetString("ScreenTipMarkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Textauszeichnungen ändern.
        /// </summary>
        public static string ScreenTipMarkTextTitle {
            get {
                return ResourceManager.GetString("ScreenTipMarkTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Die Sprache ist eine Markierung für das Segment, die Sprache des markierten Segments wird durch die dunkle Markierung der entsprechenden Sprache angezeigt..
        /// </summary>
        public static string ScreenTipShownLanguage {
            get {
                return ResourceManager.GetString("ScreenTipShownLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anzeigesprache ändern.
        /// </summary>
        public static string ScreenTipShownLanguageTitle {
            get {
                return ResourceManager.GetString("ScreenTipShownLanguageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ruft einen Dialog für die Einstellungen der Schriftart wie Formatierungen, Abstände und Animationen auf..
        /// </summary>
        public static string ScreenTipsShowFontDialog {
            get {
                return ResourceManager.GetString("ScreenTipsShowFontDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebt Text als fett hervor bzw. setzt Text wieder in Standardschrift zurück..
        /// </summary>
        public static string ScreenTipToggleBold {
            get {
                return ResourceManager.GetString("ScreenTipToggleBold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markierten Text hervorheben ohne ihn zu verändern..
        /// </summary>
        public static string ScreenTipToggleBoldTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleBoldTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zeigt nicht druckbare Zeichen wie Absätze, Leerzeichen und Tabstopps in der Bearbeitungsansicht an, Änderungen haben keine Auswirkungen auf das Layout der Datei. Diese Änderungen werden kurzzeitig gespeichert, werden aber beim erneuten Öffnen der Datei wieder zurückgesetzt..
        /// </summary>
        public static string ScreenTipToggleFormattingsymbols {
            get {
                return ResourceManager.GetString("ScreenTipToggleFormattingsymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nicht druckbare Zeichen ein- und ausschalten.
        /// </summary>
        public static string ScreenTipToggleFormattingsymbolsTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleFormattingsymbolsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebt Text als kursiv hervor bzw. setzt Text wieder in Standardschrift zurück..
        /// </summary>
        public static string ScreenTipToggleItalic {
            get {
                return ResourceManager.GetString("ScreenTipToggleItalic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markierten Text kursiv schreiben, ohne ihn zu verändern..
        /// </summary>
        public static string ScreenTipToggleItalicTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleItalicTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebt Text als Index hervor bzw. setzt Text wieder in Standardschrift zurück..
        /// </summary>
        public static string ScreenTipToggleStrikeSubscript {
            get {
                return ResourceManager.GetString("ScreenTipToggleStrikeSubscript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markierten Text als Index schreiben, ohne dass sich Schriftgröße oder -bild verändern..
        /// </summary>
        public static string ScreenTipToggleStrikeSubscriptTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleStrikeSubscriptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebt Text als Exponent hervor bzw. setzt Text wieder in Standardschrift zurück..
        /// </summary>
        public static string ScreenTipToggleStrikeSuperscript {
            get {
                return ResourceManager.GetString("ScreenTipToggleStrikeSuperscript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markierten Text als Exponent schreiben, ohne dass sich Schriftgröße oder -bild verändern..
        /// </summary>
        public static string ScreenTipToggleStrikeSuperscriptTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleStrikeSuperscriptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zieht eine Linie durch Text bzw. setzt Text wieder in Standardschrift zurück..
        /// </summary>
        public static string ScreenTipToggleStrikeThrough {
            get {
                return ResourceManager.GetString("ScreenTipToggleStrikeThrough", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markierten Text durchstreichen, ohne ihn zu verändern..
        /// </summary>
        public static string ScreenTipToggleStrikeThroughTitle {
            get {
                return ResourceManager.GetString("ScreenTipToggleStrikeThroughTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebt Text als unterstrichen hervor bzw. setzt Text wieder in Standardschrift zurück..
        /// </summary>
        public static string ScreenTipToggleUnderline {
            get {
                return ResourceManager.GetString("ScreenTipToggleUnderline", resourceCulture);
            }
        }
    }
}

namespace SingleFeeder {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde automatisch von der StronglyTypedResourceBuilder-Klasse
    // generiert, die von einem Tool wie ResGen oder Visual Studio generiert wird.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FMClientCPP {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FMClientCPP() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SingleFeeder.FMClientCPP", typeof(FMClientCPP).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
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
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SingleFeeder ähnelt.
        /// </summary>
        public static string menu_SingleFeeder {
            get {
                return ResourceManager.GetString("menu_SingleFeeder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modul importieren ähnelt.
        /// </summary>
        public static string mItem_ImportModule {
            get {
                return ResourceManager.GetString("mItem_ImportModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bilder importieren ähnelt.
        /// </summary>
        public static string mItem_ImportPicture {
            get {
                return ResourceManager.GetString("mItem_ImportPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Textblock importieren ähnelt.
        /// </summary>
        public static string mItem_ImportTextBlock {
            get {
                return ResourceManager.GetString("mItem_ImportTextBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Variable einfügen ähnelt.
        /// </summary>
        public static string mItem_InsertVariable {
            get {
                return ResourceManager.GetString("mItem_InsertVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dokument öffnen ähnelt.
        /// </summary>
        public static string mItem_OpenDocument {
            get {
                return ResourceManager.GetString("mItem_OpenDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modul öffnen ähnelt.
        /// </summary>
        public static string mItem_OpenModule {
            get {
                return ResourceManager.GetString("mItem_OpenModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Textblock öffnen ähnelt.
        /// </summary>
        public static string mItem_OpenTextBlock {
            get {
                return ResourceManager.GetString("mItem_OpenTextBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dokument speichern unter ähnelt.
        /// </summary>
        public static string mItem_SaveDocumentAs {
            get {
                return ResourceManager.GetString("mItem_SaveDocumentAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status ähnelt.
        /// </summary>
        public static string mItem_Status {
            get {
                return ResourceManager.GetString("mItem_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dokument aktualisieren ähnelt.
        /// </summary>
        public static string mItem_UpdateDocument {
            get {
                return ResourceManager.GetString("mItem_UpdateDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Variablen aktualisieren ähnelt.
        /// </summary>
        public static string mItem_UpdateVariables {
            get {
                return ResourceManager.GetString("mItem_UpdateVariables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modul ähnelt.
        /// </summary>
        public static string Module {
            get {
                return ResourceManager.GetString("Module", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modul(e) verwenden ähnelt.
        /// </summary>
        public static string Modules {
            get {
                return ResourceManager.GetString("Modules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No SingleFeeder Client found  ähnelt.
        /// </summary>
        public static string msg_ClientNotFound {
            get {
                return ResourceManager.GetString("msg_ClientNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Datenbank hat sich geändert. Beendigen Sie alle FrameMaker und Editor-Instanzen, um eine Aktualisierung zu vermeiden. ähnelt.
        /// </summary>
        public static string msg_DatabaseChanged {
            get {
                return ResourceManager.GetString("msg_DatabaseChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Textcursor muss an der Einfügestelle stehen ähnelt.
        /// </summary>
        public static string msg_NoInsertionPoint {
            get {
                return ResourceManager.GetString("msg_NoInsertionPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Keine passenden Module gefunden für: ähnelt.
        /// </summary>
        public static string msg_NoModuleImport_Format {
            get {
                return ResourceManager.GetString("msg_NoModuleImport_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No modules in {0} found for: ähnelt.
        /// </summary>
        public static string msg_NoModuleImportLang_Format {
            get {
                return ResourceManager.GetString("msg_NoModuleImportLang_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das Dokument enthält mehrere Sprachen. Bitte die Hauptsprache öffnen, um diese Aktion durchzuführen. ähnelt.
        /// </summary>
        public static string msg_NotMainLanguage_Format {
            get {
                return ResourceManager.GetString("msg_NotMainLanguage_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No variables in {0} found ähnelt.
        /// </summary>
        public static string msg_NoVariableImportLang_Format {
            get {
                return ResourceManager.GetString("msg_NoVariableImportLang_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No data keine Variablen gefunden ähnelt.
        /// </summary>
        public static string msg_NoVariables {
            get {
                return ResourceManager.GetString("msg_NoVariables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Operation failed ähnelt.
        /// </summary>
        public static string msg_OperationFailed {
            get {
                return ResourceManager.GetString("msg_OperationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Falsch ähnelt.
        /// </summary>
        public static string msg_StatusFailed {
            get {
                return ResourceManager.GetString("msg_StatusFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Done! ähnelt.
        /// </summary>
        public static string msg_StatusSuccess {
            get {
                return ResourceManager.GetString("msg_StatusSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Textblock ähnelt.
        /// </summary>
        public static string TextBlock {
            get {
                return ResourceManager.GetString("TextBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Textblöcke verwenden ähnelt.
        /// </summary>
        public static string TextBlocks {
            get {
                return ResourceManager.GetString("TextBlocks", resourceCulture);
            }
        }
    }
}

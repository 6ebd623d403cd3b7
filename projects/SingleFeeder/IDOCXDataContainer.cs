using SingleFeeder;

namespace SingleFeeder
{
    /// <summary>
    /// Holds paragraph and translation set identifiers during Word import and export, and builds
    /// the file paths of module documents.
    /// </summary>
    public interface IDOCXDataContainer
    {
        /// <summary>
        /// Popt die erste ID aus der Liste aller alter SettingsID 
        /// </summary>
        /// <remarks>
        /// Funktion wird verwendet, um die SF-SettingsID beim Import einzulesen.
        /// </remarks>
        /// <returns>Erste ID in der Liste. Wenn die Liste leer ist null</returns>
        string PopParagraphId();

        /// <summary>
        /// Gibt die Name der zur bearbeitenden SettingsID zurück 
        /// </summary>
        /// <remarks>
        /// Funktion wird verwendet, um alle Settings zu exportieren.
        /// </remarks>
        /// <returns>Aktuell bearbeitene SettingsID</returns>
        string GetCurrentParagraphId();

        /// <summary>
        /// Generates the next ng-modul SettingsID zurück 
        /// </summary>
        /// <remarks>
        /// Die ID Anzahl ist immer der letzte Eintrag in der CustomProperties Liste
        /// </remarks>
        /// <returns>Eindeutige ID in der CustomProperties Liste</returns>
        string GenerateParagraphId();

        /// <summary>
        /// Prueft ob es sich bei dem übergebenen string um einen korrekten SettingsID handelt
        /// </summary>
        /// <remarks>
        /// Wird im Setting Import ausgeführt um ng-modul SettingsIDs zu überspringen und zu setzen
        /// </remarks>
        /// <param name="value">SettingsId die geprüft werden soll</param>
        /// <returns>Ist dieses Id vorhanden</returns>
        bool CheckParagraphId(string value);

        /// <summary>
        /// isStart tells whether value opens or closes a translation set. When the check fails,
        /// error carries the reason to report.
        /// </summary>
        bool CheckTranslationSetId(bool isStart, string value, out string error);

        /// <summary>
        /// Baut anhand von integationsart, der modul id und des zielmoduls den genauen Speicherort zusammen
        /// </summary>
        /// <param name="moduleDocumentId">Id des Zielmodules</param>
        /// <param name="langShort">Kurzname des Zielmodules</param>
        /// <returns>Tempfile-Speicherort im Dateisystem</returns>
        string CreateModuleFilePath(int moduleDocumentId, string langShort);

        /// <summary>
        /// Prüft ob die SettingsId dem passenden Format entspricht
        /// </summary>
        /// <param name="field">SettingsId</param>
        /// <returns>Ist das SettingsId gültig</returns>
        bool IsValidModule(string field);
    }
}

/*
 * Declares the contract through which callers read and write user settings, without fixing how or
 * where an implementation keeps them. Most settings come as a getter and setter pair over one
 * value, so a value given to a setter is what the matching getter is expected to hand back. Some
 * values, such as GetNoBackups, GetAllowReUseExcel, GetUpdatePermission and GetEditorLayout, have
 * only a getter, so callers cannot change them through this interface. The remembered last import
 * and export paths are grouped by file format, each with its own pair.
 */
using SingleFeeder;
using System.Collections.Generic;
using System.Windows.Media;

namespace SingleFeeder
{
    /// <summary>
    /// Manages user settings
    /// </summary>
    public interface IConfigManager
    {
        void Reload();
        bool GetIsRedirect();
        bool GetHasRedirectFailed();
        /// <summary>
        /// Returns bool rather than void, so unlike the plain setters it reports an outcome the
        /// caller can check.
        /// </summary>
        bool SetRedirectPath(string path);
        /// <summary>
        /// Hands back all five connection values at once through out parameters; the port is a
        /// string here, as in getDBPort, so a caller needing a number must convert it.
        /// </summary>
        void GetDatabaseConnection(out string server, out string name, out string pass, out string port, out string user);
        /// <summary>
        /// Takes the same five values in the same order as GetDatabaseConnection; since all are
        /// strings, swapping name, pass or user in a positional call would compile without error.
        /// </summary>
        void SaveDatabaseConnection(string server, string name, string pass, string port, string user);
        double getManagementWidth();
        void setManagementWidth(double width);
        string getDBName();
        void setDBName(string dbname);
        string getDBUser();
        void setDBUser(string username);
        string getDBPasswd();
        void setDBPasswd(string password);
        string getDBPort();
        void setDBPort(string dbport);
        string getDBServer();
        void setDBServer(string dbserver);
        string getUser();
        bool GetNoBackups();
        bool GetAllowReUseExcel();
        void setUser(string user);
        double getFontSize();
        void setFontSize(double fontsize);
        System.Windows.Media.FontFamily getFontFamily();
        void setFontFamily(System.Windows.Media.FontFamily fontfamily);
        List<string> getLastSelectedImages();
        /// <summary>
        /// Takes one name while getLastSelectedImages returns a list, so the getter's result is not
        /// simply the last argument passed in; how names gather into that list is left to the
        /// implementation.
        /// </summary>
        void setLastSelectedImages(string name);
        void setWorkingDirectory(string directory_path);
        void setTranslationDirectory(string directory_path);
        void setDictionaryDirectory(string directory_path);
        void setPDFDirectory(string directory_path);
        void setHTMLDirectory(string directory_path);
        void setTXTDirectory(string directory_path);
        string getWorkingDirectory();
        string getTranslationDirectory();
        string getDictionaryDirectory();
        string getPDFDirectory();
        string getHTMLDirectory();
        string getTXTDirectory();
        /// <summary>
        /// Despite the Is prefix, these setters and the matching getters carry a string in both
        /// directions, not a bool, so callers must not expect a true or false value.
        /// </summary>
        void setIsWorkingDirectoryAlwaysDefault(string directory_path_always_default);
        void setIsTranslationDirectoryAlwaysDefault(string directory_path_always_default);
        void setIsDictionaryDirectoryAlwaysDefault(string directory_path_always_default);
        void setIsPDFDirectoryAlwaysDefault(string directory_path_always_default);
        void setIsHTMLDirectoryAlwaysDefault(string directory_path_always_default);
        void setIsTXTDirectoryAlwaysDefault(string directory_path_always_default);
        void setIsXAMLDirectoryAlwaysDefault(string directory_path_always_default);
        string getIsWorkingDirectoryAlwaysDefault();
        string getIsTranslationDirectoryAlwaysDefault();
        string getIsDictionaryDirectoryAlwaysDefault();
        string getIsPDFDirectoryAlwaysDefault();
        string getIsHTMLDirectoryAlwaysDefault();
        string getIsTXTDirectoryAlwaysDefault();
        string getIsXAMLDirectoryAlwaysDefault();
        string getEditorLayout();
        void setFormatierungssymbole(bool enabled);
        bool getFormatierungssymbole();
        /// <summary>
        /// CanShowMessage reads back the flag for a message key, so both calls must use an
        /// identical key string for a stored choice to take effect.
        /// </summary>
        void SetShouldMessageShowAgain(string messageBoxKey, bool shouldMessageShowAgain);
        bool CanShowMessage(string messageBoxKey);
        void SetSwapTargetLanguages(string[] languages);
        string[] GetSwapTargetLanguages();
        void SetSwapLastImportFile(string filename);
        string GetSwapLastImportFile();
        /// <summary>
        /// Collapsed state is scoped by tree view type and editor as well as category id, so
        /// GetCollapsedCategories must be asked with the same treeviewType and editor to see ids
        /// stored here.
        /// </summary>
        void SetCategoryCollapsed(DatabaseItemType treeviewType, int categoryId, bool isCollapsed, EditorType editor);
        List<int> GetCollapsedCategories(DatabaseItemType treeviewType, EditorType editor);
        string getXAMLDirectory();
        void setXAMLDirectory(string pathname);
        void SetSwapLastExportFile(string filename);
        string GetSwapLastExportFile();
        void SetExcelLastImportPath(string pathname);
        string GetExcelLastImportPath();
        void SetExcelLastExportPath(string pathname);
        string GetExcelLastExportPath();
        bool GetExcelExactFormatting();
        void SetXAMLLastExportPath(string pathname);
        string GetXAMLLastExportPath();
        void SetXAMLLastImportPath(string pathname);
        string GetXAMLLastImportPath();
        /// <summary>
        /// Unlike every other last-path pair here, the MIF import path carries an update flag on
        /// both set and get, so callers must decide which flag value they mean when reading it
        /// back.
        /// </summary>
        void SetMIFLastImportPath(string pathname, bool update);
        string GetMIFLastImportPath(bool update);
        void SetMIFLastExportPath(string pathname);
        string GetMIFLastExportPath();
        string GetHighlightSpanFormat();
        void SetDOCXLastImportPath(string pathname);
        string GetDOCXLastImportPath();
        void SetDOCXLastExportPath(string pathname);
        string GetDOCXLastExportPath();
        void SetPPTXLastImportPath(string pathname);
        string GetPPTXLastImportPath();
        void SetPPTXLastExportPath(string pathname);
        string GetPPTXLastExportPath();
        void SetIDMLLastImportPath(string pathname);
        string GetIDMLLastImportPath();
        void SetIDMLLastExportPath(string pathname);
        string GetIDMLLastExportPath();
        void SetXLIFFLastImportPath(string pathname);
        string GetXLIFFLastImportPath();
        void SetXLIFFLastExportPath(string pathname);
        string GetXLIFFLastExportPath();
        void SetPictureLastImportPath(string pathname);
        string GetPictureLastImportPath();
        void SetPictureLastExportPath(string pathname);
        string GetPictureLastExportPath();
        void SetSQLLastImportPath(string pathname);
        string GetSQLLastImportPath();
        void SetSQLLastExportPath(string pathname);
        string GetSQLLastExportPath();
        void SetHTMLLastImportPath(string pathname);
        string GetHTMLLastImportPath();
        void SetHTMLLastExportPath(string pathname);
        string GetHTMLLastExportPath();
        /// <summary>
        /// PDF has only an export path pair, with no matching import pair.
        /// </summary>
        void SetPDFLastExportPath(string pathname);
        string GetPDFLastExportPath();
        void SetTXTLastImportPath(string pathname);
        string GetTXTLastImportPath();
        void SetTXTLastExportPath(string pathname);
        string GetTXTLastExportPath();
        /// <summary>
        /// GetAllToggleButtonsChecked returns stored states as a name to bool map, so the
        /// buttonName given here is expected to appear as a key there.
        /// </summary>
        void SetToggleButtonChecked(string buttonName, bool isChecked);
        Dictionary<string, bool> GetAllToggleButtonsChecked();
        /// <summary>
        /// The getter spells MySQL and the setter Mysql, so a rename or search must cover both
        /// spellings.
        /// </summary>
        string GetMySQLBinDirectory();
        void SetMysqlBinDirectory(string pathname);
        bool GetUpdatePermission();
        /// <summary>
        /// The getter returns a single int, so it can expose only one last used category id at a
        /// time.
        /// </summary>
        void SetLastUsedCategoryId(int categorieId);
        int GetLastUsedCategoryId();
    }
}

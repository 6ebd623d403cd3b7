/*
 * Keeps the application's settings in one INI file that is read and written through Nini, and
 * offers typed getters and setters for the database connection, fonts, output directories,
 * per-format last import and export paths, tree view collapse state, toggle buttons and other
 * flags. Ninject binds it as a singleton and calls Initialize. Initialize opens the local
 * AppSettings.ini, placed under a registry-supplied folder when one is set. It then follows a
 * single Redirect section to another INI file if that file exists, and finally adds any missing
 * standard sections. Every accessor reads and writes the shared source field, so all of them see
 * whichever file Initialize or SetRedirectPath loaded last. Setters change the in-memory source
 * and call Save, which restarts a short countdown on a background thread, so a burst of changes is
 * written to disk once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.IO;
using Nini.Config;
using System.Threading;
using Ninject.Modules;
using Ninject;

namespace SingleFeeder
{
    /// <summary>
    /// Acts both as the Ninject module that registers the binding and as the bound IConfigManager
    /// implementation. Every member except Load relies on the source field that Initialize fills,
    /// so Initialize must have run before any accessor is used.
    /// </summary>
    public class ConfigManager : NinjectModule, IConfigManager, IInitializable
    {
        #region Fields & Properties

        #region private consts

        /// <summary>
        /// how long to wait after a settings change before really saving it
        /// </summary>
        private const Int32 saveCountdownFrom = 10;

        /// <summary>
        /// Name of the local INI file. LoadLocalFileInfo combines it with the registry override
        /// folder, and SetRedirectPath appends it to the redirect folder, so a redirect target
        /// always ends in this file name.
        /// </summary>
        public const String IniFileName = "AppSettings.ini";

        #region ini sections

        /// <summary>
        /// These constants are INI section names and are passed as the first argument of
        /// getConfigValue and setConfigValue; CheckConfigsAndKeys creates most of these sections at
        /// startup.
        /// </summary>
        private const String user = "User";
        private const String fonts = "Fonts";
        private const String outputDirectiories = "Output_Directories";
        private const String document = "Document";
        private const String messageBoxes = "MessageBoxes";
        private const String swapTranslations = "SwapTranslations";
        private const String treeviews = "Treeviews";
        /// <summary>
        /// Not a section name: GetCollapsedKey appends it to build key names inside the Treeviews
        /// section.
        /// </summary>
        private const String categoriesCollapsed = "CategoriesCollapsed";
        /// <summary>
        /// CheckConfigsAndKeys does not create this section; setConfigValue or GetConfigByName add
        /// it on first use.
        /// </summary>
        private const String wordAddInSettings = "WordAddIn";

        #endregion

        #endregion

        #region private fields

        /// <summary>
        /// Thread that performs the delayed write; Save starts a new one only when none exists yet
        /// or the previous one has stopped.
        /// </summary>
        private Thread saveThread;
        /// <summary>
        /// Ticks left before BackgroundSaveWithDelay writes. Save sets it back to 10 each time,
        /// which postpones a pending write instead of queuing a second one.
        /// </summary>
        private Int32 saveCountdown;
        /// <summary>
        /// The loaded INI source that every accessor reads and writes. LoadIniSource replaces it
        /// wholesale, so in-memory changes not yet written are dropped.
        /// </summary>
        private IConfigSource source;

        /// <summary>
        /// locally installed ini file
        /// </summary>
        private FileInfo iniFileInfo;

        /// <summary>
        /// True only after RedirectFileIfNecessary has loaded a redirected file; both redirect
        /// flags are cleared at the start of every redirect check.
        /// </summary>
        private Boolean isRedirect;
        /// <summary>
        /// True when exactly one Redirect section exists but its target is empty, invalid or
        /// missing; the callers then reload the local file.
        /// </summary>
        private Boolean hasRedirectFailed;

        #endregion

        #region properties

        /// <summary>
        /// Backing field that is filled through SF_Resolver.ResolveOnce when Registry is read;
        /// Registry is used only by LoadLocalFileInfo, to look for an overridden settings folder.
        /// </summary>
        private ISingleFeederRegistry _registry;
        private ISingleFeederRegistry Registry { get { SF_Resolver.ResolveOnce(ref _registry); return _registry; } }
        #endregion

        #endregion

        #region Ninject interface

        /// <summary>
        /// Binds IConfigManager to this class in singleton scope, so all resolutions from a kernel
        /// share one instance and therefore one source and one save thread.
        /// </summary>
        public override void Load()
        {
            this.Bind<IConfigManager>().To<ConfigManager>().InSingletonScope();
        }

        #endregion

        #region IInitializable

        /// <summary>
        /// Ninject calls this after creating the instance. The order matters: the redirect check
        /// reads the local source, so the local file must be loaded first. CheckConfigsAndKeys runs
        /// last so that missing sections are added to whichever file ended up active.
        /// </summary>
        public void Initialize()
        {
            LoadLocalIniSource();
            // possibly set isRedirected and load a different ini source
            RedirectFileIfNecessary();
            // if we tried redirecting but failed, load local ini
            // source again, otherwise do nothing.
            if (hasRedirectFailed)
            {
                // A failed redirect leaves iniFileInfo null or pointing at a missing file while
                // source is still the local one. Reloading resets both, so later LoadIniSource and
                // Reload calls use the local file again.
                LoadLocalIniSource();
            }
            // checks for sections and keys and creates some if necessary
            CheckConfigsAndKeys();
        }

        #endregion

        #region private methods

        /// <summary>
        /// this will call both methods in correct order
        /// </summary>
        private void LoadLocalIniSource()
        {
            // iniFileInfo has to be set first, because LoadIniSource opens the path it holds.
            LoadLocalFileInfo();
            LoadIniSource();
        }

        /// <summary>
        /// create FileInfo based on hard-coded filename from SingleFeeder Registry
        /// and create file if not exists
        /// </summary>
        private void LoadLocalFileInfo()
        {
            // Without an override, the bare file name resolves against the process's current
            // directory.
            var path = IniFileName;

            var overriddenPath = Registry.GetSettingsPath();

            if (!String.IsNullOrEmpty(overriddenPath))
            {
                Console.WriteLine("ConfigManager: found overridden settings path: '{0}'", overriddenPath);

                // Example: an override of C:\cfg gives C:\cfg\AppSettings.ini. System.IO is
                // written out because inside this class Path names the nested enum.
                path = System.IO.Path.Combine(overriddenPath, path);
            }

            iniFileInfo = new FileInfo(path);

            if (!iniFileInfo.Exists)
            {
                Console.Error.WriteLine("Created a new configfile '{0}' since the old one was not found.", iniFileInfo.FullName);
                // An empty file is created so that IniConfigSource has a file to open; Close
                // releases the handle that Create returned.
                iniFileInfo.Create().Close();
            }
        }

        /// <summary>
        /// check if local ini source contains a Redirect section and a valid RedirectTo setting.
        /// if yes, try to load ini source from this path.
        /// </summary>
        private void RedirectFileIfNecessary()
        {
            Console.WriteLine("RedirectFileIfNecessary()");

            // Both flags are reset so a previous result doesn't carry over, since SetRedirectPath
            // runs this method again later.
            isRedirect = hasRedirectFailed = false;

            var redirects =
                GetConfigsNamedRedirect();

            Console.WriteLine("redirect count: {0}", redirects.Count());

            // Only exactly one Redirect section is followed. Zero or several sections take the
            // else branch, which leaves both flags false and keeps the local source.
            if (redirects.Count() == 1)
            {
                // get redirect path:
                var redirectPath =
                    source.Configs[SharedAppSettingsSection.Redirect.ToString()].GetString(
                        SharedAppSettingsKey.to.ToString());

                Console.WriteLine("redirect to: '{0}'", redirectPath);

                // An empty or missing "to" value goes to the else branch below and counts as a
                // failed redirect.
                if (!String.IsNullOrEmpty(redirectPath))
                {
                    // Cleared first so that an exception from the constructor leaves it null,
                    // which the check below treats as failure.
                    iniFileInfo = null;

                    // FileInfo's constructor throws for malformed paths, for example ones with
                    // illegal characters; the catch below only logs.
                    try
                    {
                        iniFileInfo = new FileInfo(redirectPath);
                    }
                    catch (Exception eX)
                    {
                        Console.WriteLine("Invalid redirectTo setting: '{0}' caused Exception:\r\n{1}\r\n\r\n",
                                      redirectPath, eX);
                    }
                    // if ini file exists, reload source again, using the redirected FileInfo
                    if (iniFileInfo != null && iniFileInfo.Exists)
                    {
                        Console.WriteLine("Redirect Success");

                        // This is the only place where source is replaced by the redirected file;
                        // from here on all reads and writes, including CheckConfigsAndKeys, go to
                        // that file.
                        LoadIniSource();
                        isRedirect = true;
                        return;
                    }
                    else
                    {
                        Console.WriteLine("ConfigManager: Could not find ini path '{0}'.", redirectPath);
                    }
                }
                else
                {
                    Console.WriteLine("ConfigManager: Redirect section exists but no RedirectTo setting found.");
                }
                // Both the invalid or missing-file branch and the empty-value branch reach this
                // line; a successful redirect returns before it.
                hasRedirectFailed = true;
            }
            else
            {
                Console.WriteLine("No Redirect section found");
            }
        }

        /// <summary>
        /// find all configs with the name "Redirect"
        /// </summary>
        private IEnumerable<IniConfig> GetConfigsNamedRedirect()
        {
            var redirect = SharedAppSettingsSection.Redirect.ToString();

            // The query is lazy: it runs against whatever source holds at the moment it is
            // enumerated, and each Count() call runs it again. Names are compared
            // case-sensitively.
            return source.Configs.OfType<IniConfig>().Where(cfg => cfg.Name == redirect);
        }

        /// <summary>
        /// only load reference to inifile
        /// </summary>
        private void LoadIniSource()
        {
            Console.WriteLine("ConfigManager(): loading ini source: '{0}'", iniFileInfo.FullName);

            // Opens the file named by iniFileInfo, which must not be null here; the previous
            // source object and its unsaved changes are discarded.
            source = new IniConfigSource(iniFileInfo.FullName);
        }

        /// <summary>
        /// resets the save countdown and starts a 
        /// background thread, that will 
        /// call BackgroundSaveWithDelay
        /// multiple calls to this will only reset the counter,
        /// so the task will be executed only once.
        /// </summary>
        private void Save()
        {
            // The counter is reset rather than decremented. If ten setters run in quick
            // succession, each sets it back to 10, and the single running thread writes once after
            // the last of them.
            saveCountdown = saveCountdownFrom;

            // A finished thread is in the Stopped state and cannot be restarted, so a new Thread
            // is built. While one is still counting down, no new thread starts.
            if (saveThread == null || saveThread.ThreadState == ThreadState.Stopped)
            {
                saveThread = new Thread(BackgroundSaveWithDelay);
                saveThread.Name = "ConfigManager.saveThread";
                saveThread.Start();
            }
        }

        /// <summary>
        /// counts down/sleeps/saves
        /// </summary>
        private void BackgroundSaveWithDelay()
        {
            // With saveCountdownFrom = 10, the loop sleeps 10 ms per tick for 10 ticks, so the
            // write happens about 100 ms after the last Save call.
            while (saveCountdown > 0)
            {
                Thread.Sleep(saveCountdownFrom);
                saveCountdown--;
            }
            try
            {
                Console.WriteLine("saving source....");
                // Writes the whole source back to the file it was loaded from, which is the
                // redirected file when a redirect is active.
                source.Save();
                Console.WriteLine("SUCCESS");
            }
            catch (Exception e)
            {
                // Failures are only logged. The in-memory values stay changed, and the next Save
                // call writes the whole source again.
                Console.WriteLine("ConfigManager.BackgroundSaveWithDelay(): EXCEPTION:\r\n{0}\r\n\n\r", e);
            }
        }

        /// <summary>
        /// return a string value from ini, if no PropertiesValue is found return a default value
        /// </summary>
        private string getConfigValue(string config, string keyword, string defaultValue)
        {
            // A missing section returns defaultValue. In an existing section, defaultValue is
            // returned only when the key is absent, so a key stored with an empty value yields the
            // empty string.
            var cfg = source.Configs[config];
            if (cfg == null)
            return defaultValue;
            return source.Configs[config].GetString(keyword, defaultValue);
        }

        /// <summary>
        /// return a boolean value from ini
        /// </summary>
        private bool GetConfigBoolValue(string config, string keyword)
        {
            // Compares case-sensitively with "True", the output of bool.ToString. A missing key
            // falls back to "False", and any other text, such as "true" or "1", also reads as
            // false.
            var boolstr = getConfigValue(config, keyword, falseValue);
            return boolstr == trueValue;
        }

        /// <summary>
        /// set a PropertiesValue to the confi file, to change do ctrl + F5
        /// </summary>        
        private void setConfigValue(string config, string keyword, string value)
        {
            // The section is created on demand, so setters also work for sections that
            // CheckConfigsAndKeys doesn't add.
            if (source.Configs[config] == null)
            {
                source.Configs.Add(config);
            }
            source.Configs[config].Set(keyword, value);
            // Only schedules the write; the file changes about 100 ms later on the save thread.
            Save();
        }

        /// <summary>
        /// Adds only sections that are missing; an existing section is left as it is, even if some
        /// of its keys are absent. SetRedirectPath calls this again after switching files.
        /// </summary>
        public bool CheckConfigsAndKeys()
        {
            // is section existing?
            try
            {

                // The section names are captured before anything is added, so the checks below
                // test the state on entry.
                var sections = source.Configs.OfType<IniConfig>().Select(cfg => cfg.Name).ToList();

                // table for database connection properties determines locations of other settings
                var connectionKey = SharedAppSettingsSection.Database.ToString();
                if (!sections.Contains(connectionKey))
                {
                    source.Configs.Add(connectionKey);
                    source.Configs[connectionKey].Set(DatabaseConnectionParameter.Name.ToString(), string.Empty);
                    source.Configs[connectionKey].Set(DatabaseConnectionParameter.Password.ToString(), string.Empty);
                    source.Configs[connectionKey].Set(DatabaseConnectionParameter.User.ToString(), "root");
                    source.Configs[connectionKey].Set(DatabaseConnectionParameter.Port.ToString(), "3306");
                    source.Configs[connectionKey].Set(DatabaseConnectionParameter.Server.ToString(), string.Empty);
                }

                if (!sections.Contains(user))
                {
                    source.Configs.Add(user);
                }
                if (!sections.Contains(fonts))
                {
                    source.Configs.Add(fonts);
                    source.Configs[fonts].Set("fontsize", "12");
                    source.Configs[fonts].Set("fontfamily", "Segoe UI");
                }
                if (!sections.Contains(outputDirectiories))
                {
                    source.Configs.Add(outputDirectiories);
                }
                var adminKey = SharedAppSettingsSection.GeneralSettings.ToString();
                if (!sections.Contains(adminKey))
                {
                    source.Configs.Add(adminKey);
                }
                if (!sections.Contains(document))
                {
                    source.Configs.Add(document);
                    source.Configs[document].Set("Layout", pageLayout.PageLayout.ToString());
                }
                if (!sections.Contains(PathConfig.Picture.ToString()))
                {
                    // Configs.Add returns the new section, so the key is set on it directly.
                    var cfgKey = source.Configs.Add(PathConfig.Picture.ToString());

                    cfgKey.Set("LastSelected", "#_none_#");
                }
                if (!sections.Contains(messageBoxes))
                {
                    source.Configs.Add(messageBoxes);
                }
                if (!sections.Contains(swapTranslations))
                {
                    source.Configs.Add(swapTranslations);
                    source.Configs[swapTranslations].Set("SourceLanguage", string.Empty);
                    source.Configs[swapTranslations].Set("TargetLanguages", string.Empty);
                    source.Configs[swapTranslations].Set("LastImportFile", string.Empty);
                    source.Configs[swapTranslations].Set("LastExportFile", string.Empty);
                }
                if (!sections.Contains(treeviews))
                {
                    source.Configs.Add(treeviews);
                }

                // A write is scheduled even when no section was added.
                Save();
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as false; sections added before it stay in
                // memory, and this call does not schedule them for saving.
                Console.Error.WriteLine(e.Message + e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// return an integer value from ini, if no PropertiesValue is found return a default value
        /// </summary>
        int getIntConfigValue(string config, string keyword, int defaultValue)
        {
            // Unlike getConfigValue, there is no check for a missing section, so the section must
            // exist. Its one caller reads Fonts, which CheckConfigsAndKeys creates.
            return source.Configs[config].GetInt(keyword, defaultValue);
        }

        /// <summary>
        /// set a PropertiesValue to the confi file as Int, to change do ctrl + F5
        /// </summary>        
        public void setIntConfigValue(string config, string keyword, int value)
        {
            // The same precondition applies: the section must already exist, because it is not
            // created here.
            source.Configs[config].Set(keyword, value);
            Save();
        }

        public void Reload()
        {
            // Rereads the file that iniFileInfo currently points at, whether redirected or local,
            // without rerunning the redirect check; in-memory changes not yet written are lost.
            LoadIniSource();
        }

        #region redirect methods

        public Boolean GetIsRedirect()
        {
            return isRedirect;
        }

        public Boolean GetHasRedirectFailed()
        {
            return hasRedirectFailed;
        }

        /// <summary>
        /// Set a redirect path to specified value.
        /// Delete section if path is empty or null.
        /// Replace values if redirect already exists.
        /// If specified path is not valid, no redirect will be setup.
        /// 
        /// This method will re-initialize the ini source file.
        /// </summary>
        /// <returns>true iff redirect could be established</returns>
        public bool SetRedirectPath(string path)
        {
            var redirect = SharedAppSettingsSection.Redirect.ToString();

            // make sure we have the local ini file source and not any other
            LoadLocalIniSource();

            // ToList takes a snapshot, so sections can be removed below without changing the
            // collection that is being enumerated.
            var redirects = GetConfigsNamedRedirect().ToList();

            // remove extraneous redirects
            if (redirects.Count > 1)
            {
                // Keeps the first Redirect section and removes the rest. Example: with three
                // sections, GetRange(1, 2) removes the second and third.
                foreach (var remover in redirects.GetRange(1, redirects.Count - 1))
                {
                    source.Configs.Remove(remover);
                }
            }

            var config = redirects.FirstOrDefault();

            // delete section
            if (String.IsNullOrEmpty(path))
            {
                if (config != null)
                {
                    // With the section removed, the check below finds none and clears both flags,
                    // so the method returns true with the local file active.
                    source.Configs.Remove(config);

                    Save();
                }
            }
            else
            {
                try
                {
                    // Example: "D:\shared" becomes "D:\shared\AppSettings.ini". Combine throws for
                    // paths with invalid characters, and the method then returns false before
                    // anything is written.
                    path = System.IO.Path.Combine(path, IniFileName);
                }
                catch (Exception eX)
                {
                    Console.WriteLine("ConfigManager.SetRedirectPath('{0}') Failed: \r\n{1}\r\n\r\n\r\n",
                                      path, eX);

                    return false;
                }

                // create new if not existing
                if (config == null)
                {
                    // A new IniConfig is created against this source and added, and the same
                    // object is kept in config so the key can be set on it.
                    source.Configs.Add(config = new IniConfig(redirect, source));
                }
                // set new path value
                config.Set(SharedAppSettingsKey.to.ToString(), path);
                // Written immediately rather than through the delayed Save, so the local file
                // holds the redirect before source is replaced by the redirected file below.
                source.Save();
            }

            // Runs on the local source loaded above; on success, source becomes the redirected
            // file.
            RedirectFileIfNecessary();

            if (hasRedirectFailed)
            {
                LoadLocalIniSource();
            }

            CheckConfigsAndKeys();

            // True when the redirect was removed or its target file exists; false when the
            // combined path doesn't exist.
            return !hasRedirectFailed;
        }

        #endregion
        #endregion
        #region set-get-methods
        #region OptionPage

        /// <summary>
        /// Blocks setManagementWidth until getManagementWidth has run once, so a width set before
        /// the stored one has been read is not written.
        /// </summary>
        private bool avoidPresetManagementWidth = true;

        public double getManagementWidth()
        {
            avoidPresetManagementWidth = false;
            return (Convert.ToDouble(getConfigValue(SharedAppSettingsSection.GeneralSettings.ToString(), "ManagementWidth", "1")));
        }

        public void setManagementWidth(double width)
        {
            // Calls made before the first get are dropped without notice.
            if (!avoidPresetManagementWidth)
                setConfigValue(SharedAppSettingsSection.GeneralSettings.ToString(), "ManagementWidth", width.ToString());
        }

        #region database connection

        /// <summary>
        /// Each getter and setter in this group maps to one DatabaseConnectionParameter key in the
        /// Database section; a getter's default applies only while its key is absent.
        /// </summary>
        public string getDBName()
        {
            return (getConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Name.ToString(), ""));
        }
        public void setDBName(string dbname)
        {
            setConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Name.ToString(), dbname);
        }

        public string getDBUser()
        {
            return (getConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.User.ToString(), ""));
        }
        public void setDBUser(string username)
        {
            setConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.User.ToString(), username);
        }

        public string getDBPasswd()
        {
            return (getConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Password.ToString(), ""));
        }
        public void setDBPasswd(string password)
        {
            setConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Password.ToString(), password);
        }

        public string getDBPort()
        {
            return (getConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Port.ToString(), "3306"));
        }
        public void setDBPort(string dbport)
        {
            setConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Port.ToString(), dbport);
        }

        public string getDBServer()
        {
            return (getConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Server.ToString(), "127.0.0.1"));
        }
        public void setDBServer(string dbserver)
        {
            setConfigValue(SharedAppSettingsSection.Database.ToString(), DatabaseConnectionParameter.Server.ToString(), dbserver);
        }
        #endregion database connection

        public string getUser()
        {
            return (getConfigValue(user, "user", ""));
        }
        public void setUser(string user)
        {
            // The parameter hides the constant user, so the section name is qualified with the
            // class name.
            setConfigValue(ConfigManager.user, "user", user);
        }

        public double getFontSize()
        {
            // The size is stored as an integer. setFontSize converts with Convert.ToInt32, which
            // rounds to the nearest even number on a tie, so 12.5 becomes 12 and 13.5 becomes 14.
            return (Convert.ToDouble(getIntConfigValue(fonts, "fontsize", 12)));
        }
        public void setFontSize(double fontsize)
        {
            setIntConfigValue(fonts, "fontsize", Convert.ToInt32(fontsize));
        }

        public FontFamily getFontFamily()
        {
            // Builds the FontFamily from the stored family name, with "Segoe UI" when the key is
            // absent.
            FontFamily retval = new FontFamily(getConfigValue(fonts, "fontfamily", "Segoe UI"));
            return retval;
        }
        public void setFontFamily(FontFamily fontfamily)
        {
            // Source is the family name string the FontFamily was created with.
            setConfigValue(fonts, "fontfamily", fontfamily.Source.ToString());
        }

        public List<string> getLastSelectedImages()
        {
            // The list is stored in one value separated by "_#_". The default "none_#_" splits
            // into the single entry "none", and empty pieces are dropped, so "a.png_#__#_b.png"
            // gives two entries.
            string s = getConfigValue(PathConfig.Picture.ToString(), "picture", "none_#_");

            List<string> paths = new List<string>();
            paths.AddRange(s.Split(new[] { "_#_" }, StringSplitOptions.RemoveEmptyEntries));
            return paths;
        }

        public void setLastSelectedImages(string name)
        {
            // The caller passes the already joined string.
            setConfigValue(PathConfig.Picture.ToString(), "picture", name);
        }

        public void setWorkingDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "working_directory", directory_path);
        }
        public void setTranslationDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "translation_directory", directory_path);
        }
        public void setDictionaryDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "dictionary_directory", directory_path);
        }
        public void setPDFDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "pdf_directory", directory_path);
        }
        public void setHTMLDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "html_directory", directory_path);
        }
        public void setTXTDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "txt_directory", directory_path);
        }
        public void setXAMLDirectory(String directory_path)
        {
            setConfigValue(outputDirectiories, "xaml_directory", directory_path);
        }
        public String getWorkingDirectory()
        {
            // The default depends on the current directory at call time, so C:\app gives
            // C:\app\working_directory; the other directory getters follow the same pattern with
            // their own folder name.
            return getConfigValue(outputDirectiories, "working_directory", Directory.GetCurrentDirectory() + "\\working_directory");
        }
        public String getTranslationDirectory()
        {
            return getConfigValue(outputDirectiories, "translation_directory", Directory.GetCurrentDirectory() + "\\translation_directory");
        }
        public String getDictionaryDirectory()
        {
            return getConfigValue(outputDirectiories, "dictionary_directory", Directory.GetCurrentDirectory() + "\\dictionary_directory");
        }
        public String getPDFDirectory()
        {
            return getConfigValue(outputDirectiories, "pdf_directory", Directory.GetCurrentDirectory() + "\\pdf_directory");
        }
        public String getHTMLDirectory()
        {
            return getConfigValue(outputDirectiories, "html_directory", Directory.GetCurrentDirectory() + "\\html_directory");
        }
        public String getTXTDirectory()
        {
            return getConfigValue(outputDirectiories, "txt_directory", Directory.GetCurrentDirectory() + "\\txt_directory");
        }
        public String getXAMLDirectory()
        {
            return getConfigValue(outputDirectiories, "xaml_directory", Directory.GetCurrentDirectory() + "\\xaml_directory");
        }
        #endregion
        #region action panel
        /// <summary>
        /// These flags are stored and returned as raw strings; nothing in this class parses them.
        /// </summary>
        public void setIsWorkingDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "working_directory_always_default", directory_path_always_default);
        }
        public void setIsTranslationDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "translation_directory_always_default", directory_path_always_default);
        }
        public void setIsDictionaryDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "dictionary_directory_always_default", directory_path_always_default);
        }
        public void setIsPDFDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "pdf_directory_always_default", directory_path_always_default);
        }
        public void setIsHTMLDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "html_directory_always_default", directory_path_always_default);
        }
        public void setIsTXTDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "txt_directory_always_default", directory_path_always_default);
        }
        public void setIsXAMLDirectoryAlwaysDefault(string directory_path_always_default)
        {
            setConfigValue(outputDirectiories, "xaml_directory_always_default", directory_path_always_default);
        }
        public string getIsWorkingDirectoryAlwaysDefault()
        {
            // Returns the text "FALSE" when unset, so callers compare strings rather than bools.
            return getConfigValue(outputDirectiories, "working_directory_always_default", "FALSE");
        }
        public string getIsTranslationDirectoryAlwaysDefault()
        {
            return getConfigValue(outputDirectiories, "translation_directory_always_default", "FALSE");
        }
        public string getIsDictionaryDirectoryAlwaysDefault()
        {
            return getConfigValue(outputDirectiories, "dictionary_directory_always_default", "FALSE");
        }
        public string getIsPDFDirectoryAlwaysDefault()
        {
            return getConfigValue(outputDirectiories, "pdf_directory_always_default", "FALSE");
        }
        public string getIsHTMLDirectoryAlwaysDefault()
        {
            return getConfigValue(outputDirectiories, "html_directory_always_default", "FALSE");
        }
        public string getIsTXTDirectoryAlwaysDefault()
        {
            return getConfigValue(outputDirectiories, "txt_directory_always_default", "FALSE");
        }
        public string getIsXAMLDirectoryAlwaysDefault()
        {
            return getConfigValue(outputDirectiories, "xaml_directory_always_default", "FALSE");
        }
        #endregion
        #region Document
        public void setFormatierungssymbole(bool enabled)
        {
            // bool.ToString stores "True" or "False".
            setConfigValue(SharedAppSettingsSection.GeneralSettings.ToString(), "editor_show_formatting", enabled.ToString());
        }
        public bool getFormatierungssymbole()
        {
            String retvalstr = getConfigValue(SharedAppSettingsSection.GeneralSettings.ToString(), "editor_show_formatting", "false");
            // Convert.ToBoolean ignores case, so "true" and "True" both work; any text other than
            // true or false throws a FormatException.
            return Convert.ToBoolean(retvalstr);
        }
        #endregion
        #region MessageBox

        public void SetShouldMessageShowAgain(String messageBoxKey, Boolean shouldMessageShowAgain)
        {
            // Each message box gets its own key in MessageBoxes; for example, the key "Foo" is
            // stored as Foo_ShowMessage.
            setConfigValue(messageBoxes, messageBoxKey + "_ShowMessage", shouldMessageShowAgain.ToString());
        }

        public bool CanShowMessage(String messageBoxKey)
        {
            var val = getConfigValue(messageBoxes, messageBoxKey + "_ShowMessage", true.ToString());

            // An unset key defaults to "True", so a message keeps showing until
            // SetShouldMessageShowAgain is called with false.
            return Convert.ToBoolean(val);
        }
        #endregion

        #region swap translations

        public void SetSwapTargetLanguages(string[] languages)
        {
            // Example: { "de", "fr" } is stored as "de;fr".
            setConfigValue(swapTranslations, "TargetLanguages", String.Join(";", languages));
        }

        public String[] GetSwapTargetLanguages()
        {
            var target =
                getConfigValue(swapTranslations, "TargetLanguages", string.Empty);

            if (String.IsNullOrEmpty(target))
            {
                return new String[] { };
            }

            // Empty pieces are dropped, so "de;;fr;" gives two languages.
            return target.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetSwapLastImportFile(string filename)
        {
            setConfigValue(swapTranslations, "LastImportFile", filename);
        }

        public String GetSwapLastImportFile()
        {
            return
                getConfigValue(swapTranslations, "LastImportFile", string.Empty);
        }

        public void SetSwapLastExportFile(string filename)
        {
            setConfigValue(swapTranslations, "LastExportFile", filename);
        }

        public String GetSwapLastExportFile()
        {
            return
                getConfigValue(swapTranslations, "LastExportFile", string.Empty);
        }

        #endregion

        #region picture add/import/export

        public void SetPictureLastImportPath(String pathname)
        {
            // Each PathConfig member names a section and each Path member names a key, so this
            // stores the value under Picture/LastImportPath; the other format groups below use
            // SetPath and GetPath the same way.
            SetPath(PathConfig.Picture, Path.LastImportPath, pathname);
        }

        public String GetPictureLastImportPath()
        {
            return GetPath(PathConfig.Picture, Path.LastImportPath);
        }

        public void SetPictureLastExportPath(String pathname)
        {
            SetPath(PathConfig.Picture, Path.LastExportPath, pathname);
        }

        public String GetPictureLastExportPath()
        {
            return GetPath(PathConfig.Picture, Path.LastExportPath);
        }

        #endregion

        #region excel import/export

        public void SetExcelLastImportPath(String pathname)
        {
            SetPath(PathConfig.ExcelTranslations, Path.LastImportPath, pathname);
        }

        public String GetExcelLastImportPath()
        {
            return GetPath(PathConfig.ExcelTranslations, Path.LastImportPath);
        }

        public void SetExcelLastExportPath(String pathname)
        {
            SetPath(PathConfig.ExcelTranslations, Path.LastExportPath, pathname);
        }

        public String GetExcelLastExportPath()
        {
            return GetPath(PathConfig.ExcelTranslations, Path.LastExportPath);
        }

        public bool GetExcelExactFormatting()
        {
            // Uses GetConfigBoolValue, so only the exact text True counts; a missing section or
            // key reads as false.
            return GetConfigBoolValue(PathConfig.ExcelTranslations.ToString(), "ExactFormatting");
        }

        #endregion

        #region XAML export

        public void SetXAMLLastExportPath(String pathname)
        {
            SetPath(PathConfig.XAMLFormatProvider, Path.LastExportPath, pathname);
        }

        public String GetXAMLLastExportPath()
        {
            return GetPath(PathConfig.XAMLFormatProvider, Path.LastExportPath);
        }


        public void SetXAMLLastImportPath(String pathname)
        {
            SetPath(PathConfig.XAMLFormatProvider, Path.LastImportPath, pathname);
        }

        public String GetXAMLLastImportPath()
        {
            return GetPath(PathConfig.XAMLFormatProvider, Path.LastImportPath);
        }

        #endregion

        #region helpers

        private void SetPath(PathConfig config, Path path, string value)
        {
            // null leaves the stored value unchanged, while an empty string is still stored.
            if (value == null)
            {
                return;
            }

            // Creates the section if it is missing, which schedules a save of its own, before the
            // key is set.
            GetConfigByName(config).Set(path.ToString(), value);

            Save();
        }

        private string GetPath(PathConfig config, Path path)
        {
            // Passes false so that reading never adds a section; a missing section or key yields
            // the empty string.
            var cfg = GetConfigByName(config, false);

            if (cfg != null)
            {
                return cfg.GetString(path.ToString(), String.Empty);
            }

            return String.Empty;
        }

        #endregion

        #region frame IMPORT/EXPORT

        public void SetMIFLastExportPath(String pathname)
        {
            SetPath(PathConfig.FrameMaker, Path.LastExportPath, pathname);
        }

        public String GetMIFLastExportPath()
        {
            return GetPath(PathConfig.FrameMaker, Path.LastExportPath);
        }

        public void SetMIFLastImportPath(String pathname, bool update)
        {
            // update selects the LastUpdatePath key instead of LastImportPath in the FrameMaker
            // section, so the two operations remember separate folders.
            SetPath(PathConfig.FrameMaker, update ? Path.LastUpdatePath : Path.LastImportPath, pathname);
        }

        public String GetMIFLastImportPath(bool update)
        {
            return GetPath(PathConfig.FrameMaker, update ? Path.LastUpdatePath : Path.LastImportPath);
        }

        #endregion

        #region word EXPORT/IMPORT

        public void SetDOCXLastExportPath(String pathname)
        {
            SetPath(PathConfig.Word, Path.LastExportPath, pathname);
        }

        public String GetDOCXLastExportPath()
        {
            return GetPath(PathConfig.Word, Path.LastExportPath);
        }

        public void SetDOCXLastImportPath(String pathname)
        {
            SetPath(PathConfig.Word, Path.LastImportPath, pathname);
        }

        public String GetDOCXLastImportPath()
        {
            return GetPath(PathConfig.Word, Path.LastImportPath);
        }

        #endregion

        #region powerpoint EXPORT/IMPORT

        public void SetPPTXLastExportPath(String pathname)
        {
            SetPath(PathConfig.PowerPoint, Path.LastExportPath, pathname);
        }

        public String GetPPTXLastExportPath()
        {
            return GetPath(PathConfig.PowerPoint, Path.LastExportPath);
        }

        public void SetPPTXLastImportPath(String pathname)
        {
            SetPath(PathConfig.PowerPoint, Path.LastImportPath, pathname);
        }

        public String GetPPTXLastImportPath()
        {
            return GetPath(PathConfig.PowerPoint, Path.LastImportPath);
        }

        #endregion

        #region indesign EXPORT/IMPORT

        public void SetIDMLLastExportPath(String pathname)
        {
            SetPath(PathConfig.InDesign, Path.LastExportPath, pathname);
        }

        public String GetIDMLLastExportPath()
        {
            return GetPath(PathConfig.InDesign, Path.LastExportPath);
        }

        public void SetIDMLLastImportPath(String pathname)
        {
            SetPath(PathConfig.InDesign, Path.LastImportPath, pathname);
        }

        public String GetIDMLLastImportPath()
        {
            return GetPath(PathConfig.InDesign, Path.LastImportPath);
        }

        #endregion

        #region xliff EXPORT/IMPORT

        public void SetXLIFFLastExportPath(String pathname)
        {
            SetPath(PathConfig.XLIFF, Path.LastExportPath, pathname);
        }

        public String GetXLIFFLastExportPath()
        {
            return GetPath(PathConfig.XLIFF, Path.LastExportPath);
        }

        public void SetXLIFFLastImportPath(String pathname)
        {
            SetPath(PathConfig.XLIFF, Path.LastImportPath, pathname);
        }

        public String GetXLIFFLastImportPath()
        {
            return GetPath(PathConfig.XLIFF, Path.LastImportPath);
        }

        #endregion


        #region MYSQL EXPORT/IMPORT

        public void SetSQLLastImportPath(String pathname)
        {
            SetPath(PathConfig.SQL, Path.LastImportPath, pathname);
        }

        public String GetSQLLastImportPath()
        {
            return GetPath(PathConfig.SQL, Path.LastImportPath);
        }

        public void SetSQLLastExportPath(String pathname)
        {
            SetPath(PathConfig.SQL, Path.LastExportPath, pathname);
        }

        public String GetSQLLastExportPath()
        {
            return GetPath(PathConfig.SQL, Path.LastExportPath);
        }

        #endregion

        #region HTML EXPORT/IMPORT

        public void SetHTMLLastImportPath(String pathname)
        {
            SetPath(PathConfig.HTML, Path.LastImportPath, pathname);
        }

        public String GetHTMLLastImportPath()
        {
            return GetPath(PathConfig.HTML, Path.LastImportPath);
        }

        public void SetHTMLLastExportPath(String pathname)
        {
            SetPath(PathConfig.HTML, Path.LastExportPath, pathname);
        }

        public String GetHTMLLastExportPath()
        {
            return GetPath(PathConfig.HTML, Path.LastExportPath);
        }

        #endregion

        #region PDF EXPORT

        public void SetPDFLastExportPath(String pathname)
        {
            SetPath(PathConfig.PDF, Path.LastExportPath, pathname);
        }

        public String GetPDFLastExportPath()
        {
            return GetPath(PathConfig.PDF, Path.LastExportPath);
        }

        #endregion

        #region TXT EXPORT/IMPORT

        public void SetTXTLastImportPath(String pathname)
        {
            SetPath(PathConfig.TXT, Path.LastImportPath, pathname);
        }

        public String GetTXTLastImportPath()
        {
            return GetPath(PathConfig.TXT, Path.LastImportPath);
        }

        public void SetTXTLastExportPath(String pathname)
        {
            SetPath(PathConfig.TXT, Path.LastExportPath, pathname);
        }

        public String GetTXTLastExportPath()
        {
            return GetPath(PathConfig.TXT, Path.LastExportPath);
        }

        #endregion

        #region Document

        public void setEditorLayout(pageLayout layout)
        {
            // Stored as the enum name, PageLayout or WebLayout; getEditorLayout returns that
            // string, not the enum.
            setConfigValue(document, "Layout", layout.ToString());
        }

        public String getEditorLayout()
        {
            return getConfigValue(document, "Layout", pageLayout.PageLayout.ToString());
        }

        #endregion

        #region Treeviews

        /// <summary>
        /// add or remove categoryId to the collapsed list for specified treeviewType.
        /// calls setConfigValue if list was changed.
        /// treeviewType ProjectReview isn't supported by this method and won't
        /// do anything.
        /// </summary>
        public void SetCategoryCollapsed(DatabaseItemType treeviewType, int categoryId, bool isCollapsed,
            EditorType editor)
        {
            // Only these four types are handled; any other value, including ProjectReview, leaves
            // the settings untouched.
            if (treeviewType == DatabaseItemType.Category || treeviewType == DatabaseItemType.Story
                || treeviewType == DatabaseItemType.MediaDatabase || treeviewType == DatabaseItemType.Project)
            {
                var key = GetCollapsedKey(treeviewType, editor);

                // Reads the current list for this tree view and editor, so the change is applied
                // to it and the whole list is written back.
                var collapsedIds = GetCollapsedCategories(treeviewType, editor);

                var changed = false;

                // Collapsing an id that is already in the list changes nothing, so no duplicate is
                // stored and no save is scheduled.
                if (isCollapsed && !collapsedIds.Contains(categoryId))
                {
                    collapsedIds.Add(categoryId);
                    changed = true;
                }
                else if (!isCollapsed)
                {
                    // List.Remove returns false when the id wasn't present, and the write is then
                    // skipped.
                    changed = collapsedIds.Remove(categoryId);
                }

                if (changed)
                {
                    // Example: ids 3 and 7 are stored as "3,7".
                    setConfigValue(treeviews, key, String.Join(",", collapsedIds.ToArray()));
                }

            }
        }

        /// <summary>
        /// returns list of collapsed categories for specified treeviewtype.
        /// treeviewType ProjectReview isn't supported by this method and will simply
        /// return an empty array.
        /// </summary>
        /// <param name="treeviewType"></param>
        /// <returns></returns>
        public List<int> GetCollapsedCategories(DatabaseItemType treeviewType, EditorType editor)
        {
            // ProjectReview has no stored list and always receives a new empty list.
            if (treeviewType == DatabaseItemType.ProjectReview)
            {
                return new List<int>();
            }

            var collapsedIds = new List<int>();

            var key = GetCollapsedKey(treeviewType, editor);

            var categoryIds = getConfigValue(treeviews, key, String.Empty);

            var splitted =
                categoryIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var s in splitted)
            {
                int id;

                // Entries that aren't integers are skipped, so "3,,x,7" yields 3 and 7.
                if (Int32.TryParse(s, out id))
                {
                    collapsedIds.Add(id);
                }
            }

            return collapsedIds;
        }

        /// <summary>
        /// returns key string used for getting and storing collapsed categories
        /// </summary>
        private static string GetCollapsedKey(DatabaseItemType treeviewType, EditorType editorType)
        {
            // The key is the editor name (left out for Text), then the tree view type, then
            // CategoriesCollapsed. The Text editor with Category gives
            // "CategoryCategoriesCollapsed", while other editors get their name as a prefix, so
            // each editor keeps its own lists.
            return (editorType == EditorType.Text ? String.Empty : editorType.ToString())
                              + treeviewType + categoriesCollapsed;
        }

        #endregion

        #region ToggleButtons

        private IConfig GetToggleButtonsConfig()
        {
            // The section is created on first access, and a save is scheduled when that happens.
            return GetConfigByName("ToggleButtons");
        }

        private IConfig GetConfigByName(PathConfig config, bool createIfMissing = true)
        {
            return GetConfigByName(config.ToString(), createIfMissing);
        }

        private IConfig GetConfigByName(string name, bool createIfMissing = true)
        {
            // Linear search by exact name; the first match is used.
            var cfg = source.Configs.OfType<IConfig>().FirstOrDefault(conf => conf.Name == name);

            if (cfg == null)
            {
                if (!createIfMissing)
                {
                    return null;
                }
                // New sections are added through the source and a save is scheduled, so even a
                // read that creates a section writes the file.
                cfg = source.AddConfig(name);
                Save();
            }

            return cfg;
        }

        public void SetToggleButtonChecked(string buttonName, bool isChecked)
        {
            var buttonsConfig = GetToggleButtonsConfig();
            buttonsConfig.Set(buttonName, isChecked);
            Save();
        }

        public Dictionary<String, Boolean> GetAllToggleButtonsChecked()
        {
            var buttonsConfig = GetToggleButtonsConfig();

            var checks = new Dictionary<String, Boolean>();

            // Every key in the section is read with GetBoolean, and the result has one entry per
            // key.
            buttonsConfig.GetKeys().ToList()
                .ForEach(key => checks.Add(key, buttonsConfig.GetBoolean(key)));

            return checks;
        }

        #endregion

        #region Administration

        public void SetMysqlBinDirectory(string pathname)
        {
            setConfigValue(SharedAppSettingsSection.GeneralSettings.ToString(), SharedAppSettingsKey.MySQLBinDirectory.ToString(),
                pathname);
        }

        public string GetMySQLBinDirectory()
        {
            // Creates GeneralSettings if it is missing.
            var confg =
                GetConfigByName(SharedAppSettingsSection.GeneralSettings.ToString(), true);

            var path =
                confg.GetString(SharedAppSettingsKey.MySQLBinDirectory.ToString(), String.Empty);

            if (!String.IsNullOrEmpty(path))
            {
                return path;
            }

            // An unset or empty value is written back as an empty key, and null is returned rather
            // than the empty string, so callers must handle null.
            confg.Set(SharedAppSettingsKey.MySQLBinDirectory.ToString(), String.Empty);

            Save();

            return null;
        }

        public string GetHighlightSpanFormat()
        {
            var confg = GetConfigByName(SharedAppSettingsSection.GeneralSettings.ToString(), true);

            var key = "HighlightSpanFormat";

            var value = confg.GetString(key, null);

            if (value == null)
            {
                // The default is written back when the key is absent, so it appears in the INI
                // file after the first call and can be edited there.
                value = @"t:Span FontWeight<Bold> ForeColor<#FF9C0006> Text< > /";
                confg.Set(key, value);
                Save();
            }

            // retrieve constant content from ini: <>

            var xmlTag = '<' + value.Replace("<", "=\"").Replace(">", "\"") + '>';

            // Each '<' becomes =" and each '>' becomes ", and the result is wrapped in angle
            // brackets, so the default becomes <t:Span FontWeight="Bold" ForeColor="#FF9C0006"
            // Text=" " />.
            return xmlTag;
        }

        public void SetUpdatePermission(Boolean value)
        {
            setConfigValue(SharedAppSettingsSection.GeneralSettings.ToString(), SharedAppSettingsKey.CanUpdate.ToString(), value.ToString());
        }

        public Boolean GetUpdatePermission()
        {
            var confg = GetConfigByName(SharedAppSettingsSection.GeneralSettings.ToString());

            var key = SharedAppSettingsKey.CanUpdate.ToString();

            Boolean val = false;

            try
            {
                // Any failure while reading the key, whether it is missing or not a boolean, is
                // caught, and false is then written through SetUpdatePermission, so the key exists
                // after the first call.
                val = confg.GetBoolean(key);
            }
            catch (Exception)
            {
                SetUpdatePermission(val);
            }

            return val;
        }

        #endregion


        #region Word AddIn

        public void SetLastUsedCategoryId(Int32 categorieId)
        {
            setConfigValue(wordAddInSettings, "LastUsedCategoryId", categorieId.ToString());
        }

        public Int32 GetLastUsedCategoryId()
        {
            var confg = GetConfigByName(wordAddInSettings);

            var key = "LastUsedCategoryId";

            var val = -1;

            try
            {
                // Any failure while reading the key returns -1; unlike GetUpdatePermission,
                // nothing is written back.
                val = confg.GetInt(key);
            }
            catch (Exception)
            {
            }
            return val;
        }

        #endregion WordAddIn

        public bool GetNoBackups()
        {
            // Creates the Database section if it is absent; "nobackups" reads as false when unset.
            var confg = GetConfigByName(SharedAppSettingsSection.Database.ToString());
            return confg.GetBoolean("nobackups", false);
        }

        public bool GetAllowReUseExcel()
        {
            // Creates the ExcelTranslations section if it is absent; the flag reads as false when
            // unset.
            var confg = GetConfigByName(PathConfig.ExcelTranslations);
            return confg.GetBoolean("AllowReUseExcel", false);
        }

        public void GetDatabaseConnection(out String server, out String name, out String pass,
                                          out String port, out String user)
        {
            // Each value falls back to its getter's default when its key is absent.
            server = getDBServer();
            name = getDBName();
            pass = getDBPasswd();
            port = getDBPort();
            user = getDBUser();
        }

        public void SaveDatabaseConnection(String server, String name, String pass,
                                           String port, String user)
        {
            // Each of the five setters calls Save, and each call resets the countdown, so the five
            // changes are written together in a single save.
            setDBServer(server);
            setDBName(name);
            setDBPasswd(pass);
            setDBPort(port);
            setDBUser(user);
        }

        #endregion get set methods

        #region Enums

        /// <summary>
        /// "False" and "True", matching the bool.ToString output that the setters store.
        /// </summary>
        private static readonly String falseValue = false.ToString();
        private static readonly String trueValue = true.ToString();

        /// <summary>
        /// Member names become INI section names through ToString, so renaming a member moves its
        /// settings to a new, empty section.
        /// </summary>
        private enum PathConfig
        {
            ExcelTranslations, Picture, SQL, HTML, PDF, TXT, XAMLFormatProvider,
            Word, PowerPoint, FrameMaker, InDesign, XLIFF
        }

        /// <summary>
        /// The name is stored in the Document section's Layout key, with PageLayout as the default.
        /// </summary>
        public enum pageLayout
        {
            PageLayout, WebLayout
        }

        /// <summary>
        /// Member names are the key names inside each PathConfig section; renaming one leaves the
        /// paths stored under the old name unread.
        /// </summary>
        private enum Path
        {
            LastUpdatePath, LastImportPath, LastExportPath
        }

        #endregion Enums
        private String confdir = null;

    }
}

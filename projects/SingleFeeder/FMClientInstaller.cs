/*
 * An installer that registers a native client DLL in an application's maker.ini and then prepares
 * the client's settings at commit time. Install checks its context parameters and the connector
 * assembly. It then backs up maker.ini, writes the registration and records the ini path and a
 * written flag in the saved state. Commit opens the settings ini and redirects the connector
 * version. It applies a database connection, or falls back to the main application's settings,
 * grants access to the settings file and restores Debug and Port registry values. Uninstall and
 * Rollback read the saved state and unregister the client only when the ini was actually written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Security.AccessControl;
using SingleFeederSetup;

namespace SingleFeeder
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class's Install, Commit,
    /// Rollback and Uninstall overrides.
    /// </summary>
    [RunInstaller(true)]
    public class FMClientInstaller : Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region saved state fields

        /// <summary>
        /// Key under which the maker.ini path is stored in the install state; RollbackIniFile looks
        /// it up by this exact string.
        /// </summary>
        private const string iniPathKey = "IniPath";
        /// <summary>
        /// Key that marks a completed ini write; its presence alone, not its value, triggers the
        /// rollback.
        /// </summary>
        private const string iniWrittenKey = "IniWritten";

        #endregion

        #region file  & directory names

        private const string modulesDirName = "modules";
        private const string makerIni = "maker.ini";

        #endregion

        #region install parameters

        /// <summary>
        /// Member names, via ToString, are the exact Context.Parameters keys read in Install, so
        /// renaming a member changes which parameter is read.
        /// </summary>
        private enum InstallParameterKey { nativeCodePath, fmPath, connectorAssemblyPath }
        private InstallHelper installHelper = new InstallHelper();

        #endregion

        #region commit parameters

        /// <summary>
        /// Its names also serve as parameter keys; the two mainAppIniPath entries are read only
        /// when no database connection could be applied.
        /// </summary>
        private enum CommitParameterKey
        {
            settingsIniPath,
            existingSettingsIniPath,
            mainAppIniPath,
            mainAppIniPathExt,
            configFilePath,
            existingPortHKLM,
            existingPortHKCU,
            existingDebugHKLM,
            existingDebugHKCU
        }

        #endregion

        public FMClientInstaller()
            : base()
        {
            InitializeComponent();
            ConsoleLogger.InitLogging("FMClientInstaller.txt", "FMClientInstaller.Error.txt");
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            Console.WriteLine("Install()");

            try
            {
                // ValidateContextParameters is given the enum type, so Install checks against
                // InstallParameterKey and Commit against CommitParameterKey.
                if (!InstallHelper.ValidateContextParameters<InstallParameterKey>(this.Context.Parameters))
                {
                    InstallHelper.FatalError();
                }

             
                string nativeCodePath = this.Context.Parameters[InstallParameterKey.nativeCodePath.ToString()];
                string fmPath = this.Context.Parameters[InstallParameterKey.fmPath.ToString()];
                string connectorAssemblyPath = this.Context.Parameters[InstallParameterKey.connectorAssemblyPath.ToString()];                

                // check for right connector version
                installHelper.CheckMySQLConnector(connectorAssemblyPath, stateSaver); 
                                
                // Registration runs last, so the state keys are added only after the parameter and
                // connector checks have run.
                RegisterFrameMakerApiClient(fmPath, nativeCodePath, stateSaver);
            }
            catch (SFInstallerException)
            {
                // Installer exceptions pass through unchanged, while any other exception is logged
                // and sent through FatalError.
                throw;
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                InstallHelper.FatalError();
            }
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            Console.WriteLine("Commit()");

            if (!InstallHelper.ValidateContextParameters<CommitParameterKey>(this.Context.Parameters))
            {
                InstallHelper.FatalError();
            }    

            string settingsIniPath = this.Context.Parameters[CommitParameterKey.settingsIniPath.ToString()];
            string existingSettingsIniPath = this.Context.Parameters[CommitParameterKey.existingSettingsIniPath.ToString()];
            string configFilePath = this.Context.Parameters[CommitParameterKey.configFilePath.ToString()];

            string existingDebugHKLM = this.Context.Parameters[CommitParameterKey.existingDebugHKLM.ToString()];
            string existingDebugHKCU = this.Context.Parameters[CommitParameterKey.existingDebugHKCU.ToString()];
            string existingPortHKLM = this.Context.Parameters[CommitParameterKey.existingPortHKLM.ToString()];
            string existingPortHKCU = this.Context.Parameters[CommitParameterKey.existingPortHKCU.ToString()];

            Console.WriteLine("Commit Parameters: \r\n\r\nconfigFilePath\r\n{0}\r\n\r\nexistingDebugHKLM\r\n{1}\r\n\r\nexistingDebugHKCU\r\n{2}\r\n\r\nexistingPortHKLM\r\n{3}\r\n\r\nexistingPortHKCU\r\n{4}\r\n", configFilePath, existingDebugHKLM, existingDebugHKCU, existingPortHKLM, existingPortHKCU);            

            // Commit needs a valid settings ini, since every later helper step uses this wrapper.
            NiniWrapper iniWrapper = new NiniWrapper(settingsIniPath);

            if (!iniWrapper.IsValid)
            {
                InstallHelper.FatalError();
            }
            
            // A separate helper bound to the settings ini; the installHelper field is used only
            // for the connector check during Install.
            InstallHelper helper = new InstallHelper(iniWrapper);            

            // do registry redirects
            helper.RedirectMySqlConnectorVersion(configFilePath, savedState);

            // apply db connection (if available)
            if (!helper.ApplyDatabaseConnection(this.Context.Parameters))
            {
                // if none is available: use settings from MainApp          
                helper.RedirectSettingsToMainApp(
                    existingSettingsIniPath,                  
                    this.Context.Parameters[CommitParameterKey.mainAppIniPath.ToString()],
                    this.Context.Parameters[CommitParameterKey.mainAppIniPathExt.ToString()]);
            }

            // Access is granted after the connection or redirect steps have run on the settings
            // file.
            helper.GrantAccessToSettings(settingsIniPath);

            // restore existing values in registry
            RestoreRegistryValues(existingDebugHKLM, existingDebugHKCU, existingPortHKLM, existingPortHKCU);            
        }

        public override void Uninstall(IDictionary savedState)
        {
            Console.WriteLine("Uninstall()");
            // The ini is rolled back before the base class runs its own uninstall; Rollback below
            // keeps the same order.
            RollbackIniFile(savedState);
            base.Uninstall(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            Console.WriteLine("Rollback()");
            RollbackIniFile(savedState);
            base.Rollback(savedState);
        }

        /// <summary>
        /// Unregisters the client in maker.ini only if both the written flag and a non-empty path
        /// are in the saved state. For example, if FMRegisterClient fails, the path key is already
        /// stored but the flag never is, so nothing is unregistered. A null savedState is only
        /// logged.
        /// </summary>
        private static void RollbackIniFile(IDictionary savedState)
        {
            Console.WriteLine("Check if ini file rollback is necessary... checking savedState... ");

            bool iniWritten = false;
            string path = null;

            if (savedState != null)
            {
                foreach (object key in savedState.Keys)
                {
                    Console.WriteLine("{0} -> {1}", key, savedState[key]);

                    // The keys are objects, so Equals with a string key compares by value and
                    // matches the string constants.
                    if (key.Equals(iniWrittenKey))
                    {
                        Console.WriteLine("ini has been Written");
                        iniWritten = true;
                    }
                    else if (key.Equals(iniPathKey))
                    {
                        path = savedState[key] as string;
                        Console.WriteLine("Path: {0}", path);
                    }
                }

                if (iniWritten && !string.IsNullOrEmpty(path))
                {
                    Console.WriteLine("Rollback of ini file necessary...");
                    InstallationIniWriter iniWriter = new InstallationIniWriter(path);
                    iniWriter.FMUnRegisterClient();
                }
                else
                {
                    Console.WriteLine("No need to roll the ini file back");
                }
            }
            else
            {
                Console.WriteLine("Saved State is NULL");
            }            
        }

        private void RegisterFrameMakerApiClient(string fmPath, string nativeCodePath, IDictionary stateSaver)
        {
            // The ini is expected beside the file at fmPath: for fmPath "C:\X\app.exe" this gives
            // "C:\X\maker.ini".
            string iniPath = Path.GetDirectoryName(fmPath);
            iniPath = Path.Combine(iniPath, makerIni);

            if (File.Exists(iniPath))
            {
                // make a backup
                string backupPath = iniPath + '.' + DateTime.Now.ToString("yyyyMMddhhmm") + ".bak";
                // The backup name is the ini path plus a twelve-digit timestamp and ".bak".
                // File.Copy without overwrite throws if that name already exists, and Install's
                // general catch then calls FatalError.
                File.Copy(iniPath, backupPath);
                Console.WriteLine("Backup of ini file saved: {0}", backupPath);
                
                InstallationIniWriter iniWriter = new InstallationIniWriter(iniPath);
                // The path is stored before writing, so Rollback can find the ini even if a later
                // step fails; Add throws if the key is already present.
                stateSaver.Add(iniPathKey, iniPath);

                // The DLL is expected directly in nativeCodePath under a fixed file name, and it
                // is registered under FMClient.ProductName.
                if (iniWriter.FMRegisterClient(Path.Combine(nativeCodePath, "SingleFeederFrameMakerClient.dll"), FMClient.ProductName))
                {
                    Console.WriteLine("Client registered");
                }
                else
                {
                    Console.WriteLine("ERROR: Client not registered, ini file not written");
                    InstallHelper.FatalError();
                }

                // Added only after FMRegisterClient succeeded, which is what allows
                // RollbackIniFile to unregister.
                stateSaver.Add(iniWrittenKey, true);
            }
            else
            {
                Console.WriteLine("ERROR: '{0}' does not exist. (Full path: '{1}')", makerIni, iniPath);
                InstallHelper.FatalError();
            }
        }

        /// <summary>
        /// Restores the machine-wide values first, then the per-user values in every subkey of
        /// HKEY_USERS. The HKCU values apply to each loaded user hive, not only to the current
        /// user.
        /// </summary>
        private void RestoreRegistryValues(string existingDebugHKLM, string existingDebugHKCU, string existingPortHKLM, string existingPortHKCU)
        {                                   
            // 1. global registry            
            Console.WriteLine("Restoring Registry Values in HKLM...");
            RestoreRegistryValues(Registry.LocalMachine, existingDebugHKLM, existingPortHKLM);

            // 2. registry for the users
            try
            {
                Console.WriteLine("Restoring Registry Values for Users...");

                // list of users
                string[] users = Registry.Users.GetSubKeyNames();

                foreach (string user in users)
                {
                    Console.WriteLine("User: {0}", user);

                    // open registry key for user
                    RegistryKey userKey = Registry.Users.OpenSubKey(user, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);

                    // A user hive without the client's subkey is only logged by the overload, so
                    // it does not stop the loop.
                    RestoreRegistryValues(userKey, existingDebugHKCU, existingPortHKCU);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR restoring registry values in for Users:\r\n{0}\r\n\r\n", ex);
                InstallHelper.FatalError();
                throw;
            }
        }

        /// <summary>
        /// Writes Debug and Port under the client's subkey of registryKey, each only when its saved
        /// value is not blank. If both are blank, the key is not opened at all. A missing client
        /// subkey is logged and skipped, and any exception goes to FatalError.
        /// </summary>
        private void RestoreRegistryValues(RegistryKey registryKey, string existingDebug, string existingPort)
        {            
            try
            {
                bool restoreDebug = !string.IsNullOrWhiteSpace(existingDebug);
                bool restorePort = !string.IsNullOrWhiteSpace(existingPort);                

                if (restoreDebug || restorePort)
                {
                    Console.WriteLine("Opening FrameMakerClient Key (writable)");
                    // Opened writable because RestoreRegistryValue calls SetValue on it.
                    RegistryKey frameMakerKey = registryKey.OpenSubKey("Software\\SingleFeeder 2.0\\SingleFeeder FrameMaker Client .NET", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);

                    if (frameMakerKey != null)
                    {
                        if (restoreDebug)
                        {
                            Console.WriteLine("Restoring Debug = '{0}'", existingDebug);
                            RestoreRegistryValue(frameMakerKey, "Debug", existingDebug);
                        }
                        else
                        {
                            Console.WriteLine("'Debug': not necessary");
                        }

                        if (restorePort)
                        {
                            Console.WriteLine("Restoring Port = '{0}'", existingPort);
                            RestoreRegistryValue(frameMakerKey, "Port", existingPort);
                        }
                        else
                        {
                            Console.WriteLine("'Port': not necessary");
                        }
                    }
                    else
                    {
                        Console.WriteLine("Could not find FrameMakerClient Key");
                    }
                }
                else
                {
                    Console.WriteLine("Not necessary");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR restoring registry values in '{0}', debug: '{1}', port: '{2}':\r\n{3}\r\n\r\n", registryKey, existingDebug, existingPort, ex);
                InstallHelper.FatalError();
            }            
        }

        /// <summary>
        /// Strips '#' from both ends and writes the value as a DWord only if it parses as an int.
        /// For example, "#5#" becomes "5" and is stored as DWord 5. A non-integer such as "#on#",
        /// or a number outside the int range, is logged and sent to FatalError.
        /// </summary>
        private void RestoreRegistryValue(RegistryKey registryKey, string name, string value)
        {
            // remove char '#' at both ends of value
            value = value.Trim('#');
            Console.WriteLine("Trimmed value: {0}", value);            

            int intValue;
            if (int.TryParse(value, out intValue))
            {                
                try
                {
                    // The trimmed string is passed, and SetValue converts it to the DWord kind;
                    // TryParse has already confirmed that it is a valid int.
                    registryKey.SetValue(name, value, RegistryValueKind.DWord);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR: Could not restore registry value '{0}', string value '{1}':\r\n{2}\r\n\r\n", name, value, ex);
                    InstallHelper.FatalError();
                }
            }            
            else
            {
                Console.WriteLine("ERROR: Could not restore registry value '{0}': unsupported string value '{1}'", name, value);
                InstallHelper.FatalError();
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }  

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent, so the null check matters only if
            // disposal runs before construction finishes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

    } // class
} // namespace

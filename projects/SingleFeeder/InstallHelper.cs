using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// The steps that the setup custom actions (FrameMaker client, Satellite) share: checking the
    /// context parameters and the MySQL connector, the connector's binding redirect, the database
    /// connection of the settings and the access to them.
    /// </summary>
    public class InstallHelper
    {
        #region Fields

        private const string connectorVersionKey = "MySqlConnectorVersion";
        private const string asmNamespace = "urn:schemas-microsoft-com:asm.v1";

        private NiniWrapper iniWrapper;

        #endregion

        public InstallHelper()
        {
        }

        public InstallHelper(NiniWrapper iniWrapper)
        {
            this.iniWrapper = iniWrapper;
        }

        #region Parameters

        /// <summary>
        /// True if the context has a parameter for each member name of T.
        /// </summary>
        public static bool ValidateContextParameters<T>(StringDictionary parameters)
        {
            string[] missing = Enum.GetNames(typeof(T)).Where(name => !parameters.ContainsKey(name)).ToArray();
            foreach (string name in missing)
            {
                Console.WriteLine("ERROR: installer parameter '{0}' is missing", name);
            }
            return missing.Length == 0;
        }

        public static void FatalError()
        {
            throw new SFInstallerException();
        }

        /// <summary>
        /// The connection given to the setup as dbServer, dbPort, dbUser, dbPassword, dbName; null
        /// without server or database name.
        /// </summary>
        private static Dictionary<DatabaseConnectionParameter, string> GetDatabaseConnection(StringDictionary parameters)
        {
            var connection = Enum.GetValues(typeof(DatabaseConnectionParameter)).Cast<DatabaseConnectionParameter>()
                .ToDictionary(parameter => parameter, parameter => parameters["db" + parameter] ?? string.Empty);
            return string.IsNullOrEmpty(connection[DatabaseConnectionParameter.Server]) || string.IsNullOrEmpty(connection[DatabaseConnectionParameter.Name]) ? null : connection;
        }

        #endregion

        #region MySQL connector

        /// <summary>
        /// Keeps the version of the installed connector for the binding redirect of Commit.
        /// </summary>
        public void CheckMySQLConnector(string connectorAssemblyPath, IDictionary stateSaver)
        {
            if (!File.Exists(connectorAssemblyPath))
            {
                Console.WriteLine("ERROR: MySQL connector '{0}' not found", connectorAssemblyPath);
                FatalError();
            }
            Version version = AssemblyName.GetAssemblyName(connectorAssemblyPath).Version;
            Console.WriteLine("MySQL connector version {0}", version);
            stateSaver[connectorVersionKey] = version.ToString();
        }

        /// <summary>
        /// Binds every version of MySql.Data to the installed one in the program's .config.
        /// </summary>
        public void RedirectMySqlConnectorVersion(string configFilePath, IDictionary savedState)
        {
            string version = savedState != null ? savedState[connectorVersionKey] as string : null;
            if (string.IsNullOrEmpty(version))
            {
                Console.WriteLine("No MySQL connector version saved: no redirect");
                return;
            }
            XmlDocument config = LoadConfig(configFilePath);
            XmlElement binding = GetOrAdd(GetOrAdd(config.DocumentElement, "runtime", string.Empty), "assemblyBinding", asmNamespace);
            foreach (XmlElement old in binding.ChildNodes.OfType<XmlElement>()
                .Where(e => e["assemblyIdentity", asmNamespace] != null && e["assemblyIdentity", asmNamespace].GetAttribute("name") == "MySql.Data").ToList())
            {
                binding.RemoveChild(old);
            }
            XmlElement dependent = (XmlElement)binding.AppendChild(config.CreateElement("dependentAssembly", asmNamespace));
            XmlElement identity = (XmlElement)dependent.AppendChild(config.CreateElement("assemblyIdentity", asmNamespace));
            identity.SetAttribute("name", "MySql.Data");
            identity.SetAttribute("publicKeyToken", "c5687fc88969c44d");
            identity.SetAttribute("culture", "neutral");
            XmlElement redirect = (XmlElement)dependent.AppendChild(config.CreateElement("bindingRedirect", asmNamespace));
            redirect.SetAttribute("oldVersion", "0.0.0.0-" + version);
            redirect.SetAttribute("newVersion", version);
            config.Save(configFilePath);
        }

        #endregion

        #region Database connection

        /// <summary>
        /// Writes the setup's connection as connection string "SingleFeeder" into the .config.
        /// </summary>
        public void ApplyDatabaseConnectionXmlConfig(string configFilePath, StringDictionary parameters)
        {
            Dictionary<DatabaseConnectionParameter, string> connection = GetDatabaseConnection(parameters);
            if (connection == null)
                return;
            XmlDocument config = LoadConfig(configFilePath);
            XmlElement strings = GetOrAdd(config.DocumentElement, "connectionStrings", string.Empty);
            XmlElement entry = strings.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("name") == "SingleFeeder")
                ?? (XmlElement)strings.AppendChild(config.CreateElement("add"));
            entry.SetAttribute("name", "SingleFeeder");
            entry.SetAttribute("connectionString", string.Format("server={0};port={1};database={2};uid={3};pwd={4}",
                connection[DatabaseConnectionParameter.Server], connection[DatabaseConnectionParameter.Port], connection[DatabaseConnectionParameter.Name],
                connection[DatabaseConnectionParameter.User], connection[DatabaseConnectionParameter.Password]));
            entry.SetAttribute("providerName", "MySql.Data.MySqlClient");
            config.Save(configFilePath);
        }

        /// <summary>
        /// Writes the setup's connection into the settings; false if the setup gave none.
        /// </summary>
        public bool ApplyDatabaseConnection(StringDictionary parameters)
        {
            Dictionary<DatabaseConnectionParameter, string> connection = GetDatabaseConnection(parameters);
            return connection != null && iniWrapper.ApplyAppSettingsDatabaseConnection(connection) && iniWrapper.Save();
        }

        /// <summary>
        /// Without settings of an earlier installation the settings are redirected to those of the
        /// main application (the first of its settings files that exists): to names the file, as
        /// ConfigManager reads it.
        /// </summary>
        public void RedirectSettingsToMainApp(string existingSettingsIniPath, string mainAppIniPath, string mainAppIniPathExt)
        {
            if (!string.IsNullOrEmpty(existingSettingsIniPath) && File.Exists(existingSettingsIniPath))
            {
                Console.WriteLine("Settings of an earlier installation kept: {0}", existingSettingsIniPath);
                return;
            }
            string mainAppIni = new[] { mainAppIniPath, mainAppIniPathExt }.FirstOrDefault(path => !string.IsNullOrEmpty(path) && File.Exists(path));
            if (mainAppIni == null || !iniWrapper.SetAppSettingsRedirect(mainAppIni) || !iniWrapper.Save())
            {
                Console.WriteLine("Settings not redirected to the main application");
            }
        }

        /// <summary>
        /// Lets all users change the settings (the client runs without administrator rights).
        /// </summary>
        public void GrantAccessToSettings(string settingsIniPath)
        {
            FileSecurity security = File.GetAccessControl(settingsIniPath);
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.Modify, AccessControlType.Allow));
            File.SetAccessControl(settingsIniPath, security);
        }

        #endregion

        #region XML

        private static XmlDocument LoadConfig(string configFilePath)
        {
            var config = new XmlDocument();
            if (File.Exists(configFilePath))
                config.Load(configFilePath);
            else
                config.AppendChild(config.CreateElement("configuration"));
            return config;
        }

        private static XmlElement GetOrAdd(XmlElement parent, string name, string namespaceUri)
        {
            return parent[name, namespaceUri] ?? (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name, namespaceUri));
        }

        #endregion
    }
}

/*
 * Drives the setup's custom actions in-process, as the installer would. Installer<T> builds an
 * installer from "name=value" parameters. Install fills a Hashtable state, and a second installer
 * instance receives that state in Commit or Uninstall. Each test works in new randomly named
 * temporary folders. The tests cover the maker.ini entry and its backup, the database connection
 * written into INI settings and read back through IConfigManager, the redirect when no connection
 * is given, the Satellite config's binding redirect and connection string, and the
 * SFInstallerException for missing parameters or a missing maker.ini.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Nini.Config;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// The setup's custom actions, run as the installer runs them: an InstallContext from the
    /// setup's parameters, Install with a state that Commit and Uninstall get back; against a
    /// temporary FrameMaker folder and settings files.
    /// </summary>
    public class SetupTests
    {
        private const string settingsFileName = "AppSettings.ini";
        /// <summary>
        /// The MySql.Data.dll next to the test assembly; it is passed as the connector path, and
        /// its assembly version is compared with the binding redirect.
        /// </summary>
        private static readonly string connector = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MySql.Data.dll");

        private static T Installer<T>(params string[] parameters) where T : Installer, new()
        {
            // Kept so the console can be restored after the constructor redirects it.
            TextWriter output = Console.Out, error = Console.Error;
            // the constructor sends the console into the setup's log files, once a process
            var installer = new T();
            Console.SetOut(output);
            Console.SetError(error);
            // the setup's "name=value" parameters (Mono's InstallContext would lower-case the values)
            installer.Context = new InstallContext();
            foreach (string parameter in parameters)
            {
                // The key is the text before the first '=' and the value is everything after it,
                // so "dbPassword=a=b" gives key "dbPassword" and value "a=b". Without any '=',
                // IndexOf returns -1, so both key and value become the whole string.
                installer.Context.Parameters[parameter.Split('=')[0]] = parameter.Substring(parameter.IndexOf('=') + 1);
            }
            return installer;
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sf-setup-" + Path.GetRandomFileName())).FullName;
        }

        private static string[] InstallParameters(string fmFolder)
        {
            // Three install parameters; the failure test drops the first one, nativeCodePath, with
            // Skip(1).
            return new[] { "nativeCodePath=" + fmFolder, "fmPath=" + Path.Combine(fmFolder, "FrameMaker.exe"), "connectorAssemblyPath=" + connector };
        }

        /// <summary>
        /// Commit's parameters: no earlier settings, no registry values to restore.
        /// </summary>
        private static string[] CommitParameters(string settingsIni, string mainAppIni, params string[] connection)
        {
            // mainAppIniPath gets ".missing" appended, so it names a file that does not exist,
            // while mainAppIniPathExt names the given path itself. Connection parameters, if any,
            // are appended after the fixed list.
            return new[] { "settingsIniPath=" + settingsIni, "existingSettingsIniPath=", "mainAppIniPath=" + mainAppIni + ".missing",
                "mainAppIniPathExt=" + mainAppIni, "configFilePath=" + settingsIni + ".config", "existingPortHKLM=", "existingPortHKCU=",
                "existingDebugHKLM=", "existingDebugHKCU=" }.Concat(connection).ToArray();
        }

        private static void Commit(Installer installer, IDictionary savedState)
        {
            try
            {
                installer.Commit(savedState);
            }
            catch (PlatformNotSupportedException)
            {
                // GrantAccessToSettings sets a Windows ACL on the settings, which Mono lacks; the
                // registry values after it are not restored here
            }
        }

        [Fact]
        public void InstallRegistersTheFrameMakerClientInMakerIniAndUninstallRemovesIt()
        {
            string fm = NewFolder();
            string makerIni = Path.Combine(fm, "maker.ini");
            // Four lines, with the existing client entry at index 3 under [APIClients].
            string[] before = { "[Preferences]", "Units=cm", "[APIClients]", "Other=Standard, Other, other.dll, all" };
            File.WriteAllLines(makerIni, before);
            var state = new Hashtable();

            Installer<FMClientInstaller>(InstallParameters(fm)).Install(state);
            string[] lines = File.ReadAllLines(makerIni);
            // The new entry lands at index 3, ahead of the existing "Other" entry, and every other
            // line keeps its order.
            Assert.Equal("SingleFeeder=Standard, " + FMClient.ProductName + ", " + Path.Combine(fm, "SingleFeederFrameMakerClient.dll") + ", all", lines[3]);
            Assert.Equal(before, lines.Where((line, i) => i != 3));
            // Install leaves exactly one backup matching maker.ini.*.bak that holds the original
            // content.
            Assert.Equal(before, File.ReadAllLines(Directory.GetFiles(fm, "maker.ini.*.bak").Single()));

            // A new installer without parameters gets only the state from Install, and that is
            // enough to restore maker.ini as it was.
            Installer<FMClientInstaller>().Uninstall(state);
            Assert.Equal(before, File.ReadAllLines(makerIni));
        }

        [Fact]
        public void CommitWritesTheSetupsDatabaseConnectionIntoTheSettingsThatConfigManagerReads()
        {
            string client = NewFolder();
            string settings = Path.Combine(client, settingsFileName);
            // The settings start out redirected to another file; Commit with a connection has to
            // remove that redirect.
            File.WriteAllLines(settings, new[] { "[Redirect]", "to = " + settings + ".old" });

            Commit(Installer<FMClientInstaller>(CommitParameters(settings, Path.Combine(NewFolder(), settingsFileName),
                "dbServer=db-host", "dbPort=3310", "dbUser=editor", "dbPassword=secret", "dbName=manuals")), new Hashtable());

            Assert.Null(new IniConfigSource(settings).Configs["Redirect"]);
            var config = SF_Resolver.Resolve<IConfigManager>();
            try
            {
                // Points the resolved manager at the client folder, so the connection is read from
                // the settings Commit wrote. The finally block resets it even if an assertion
                // fails.
                Assert.True(config.SetRedirectPath(client));
                string server, name, password, port, user;
                config.GetDatabaseConnection(out server, out name, out password, out port, out user);
                // The order server, name, password, port, user follows the out parameters of
                // GetDatabaseConnection.
                Assert.Equal(new[] { "db-host", "manuals", "secret", "3310", "editor" }, new[] { server, name, password, port, user });
            }
            finally
            {
                config.SetRedirectPath(null);
            }
        }

        [Fact]
        public void CommitWithoutADatabaseConnectionRedirectsTheSettingsToTheMainProgramsFile()
        {
            string settings = Path.Combine(NewFolder(), settingsFileName);
            string mainAppIni = Path.Combine(NewFolder(), settingsFileName);
            // Both files exist but are empty, and no connection parameters are passed.
            File.WriteAllText(settings, string.Empty);
            File.WriteAllText(mainAppIni, string.Empty);

            Commit(Installer<FMClientInstaller>(CommitParameters(settings, mainAppIni)), new Hashtable());

            // ConfigManager follows to as the settings file itself (RedirectFileIfNecessary)
            Assert.Equal(mainAppIni, new IniConfigSource(settings).Configs["Redirect"].GetString("to"));
        }

        [Fact]
        public void TheSatelliteSetupBindsTheInstalledConnectorAndWritesTheConnectionIntoTheConfig()
        {
            string configFile = Path.Combine(NewFolder(), "Satellite.exe.config");
            var state = new Hashtable();
            // Install needs only the connector path. Commit runs on a second instance and gets
            // that state, and it writes the config file, which does not exist beforehand.
            Installer<SatelliteInstaller>("connectorAssemblyPath=" + connector).Install(state);
            Installer<SatelliteInstaller>("configFilePath=" + configFile, "dbServer=db-host", "dbPort=3310", "dbUser=editor", "dbPassword=secret", "dbName=manuals").Commit(state);

            XDocument config = XDocument.Load(configFile);
            XNamespace asm = "urn:schemas-microsoft-com:asm.v1";
            string version = AssemblyName.GetAssemblyName(connector).Version.ToString();
            // Exactly one bindingRedirect in the assembly-binding namespace must exist, and its
            // newVersion is the installed connector's version.
            Assert.Equal(version, config.Descendants(asm + "bindingRedirect").Single().Attribute("newVersion").Value);
            Assert.Equal("server=db-host;port=3310;database=manuals;uid=editor;pwd=secret",
                config.Root.Element("connectionStrings").Element("add").Attribute("connectionString").Value);
        }

        [Fact]
        public void ASetupStepWithoutItsParametersOrWithoutMakerIniStopsWithTheFatalError()
        {
            // Three failures: Commit without parameters, Install without nativeCodePath, and
            // Install with all parameters but a folder that has no maker.ini.
            Assert.Throws<SFInstallerException>(() => Installer<SatelliteInstaller>().Commit(new Hashtable()));
            Assert.Throws<SFInstallerException>(() => Installer<FMClientInstaller>(InstallParameters(NewFolder()).Skip(1).ToArray()).Install(new Hashtable()));
            Assert.Throws<SFInstallerException>(() => Installer<FMClientInstaller>(InstallParameters(NewFolder())).Install(new Hashtable()));
        }
    }
}

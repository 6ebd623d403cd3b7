/*
 * Runs the resolver in a fresh AppDomain for each check and calls a MarshalByRefObject probe
 * inside it, so static resolver state such as the mode cannot leak from one test into the next.
 * The probe hands back only string arrays, which cross the domain boundary by value, and the tests
 * assert on those. The checks cover four things: which registry class each mode resolves and which
 * assemblies it loads from the module folder, a database connection saved in one domain and read
 * back in a later one, the default management width under a comma-decimal culture, and the
 * registry keys that CheckAsAdmin creates.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// Loads the modules through SF_Resolver as a start does: each run in its own AppDomain, so
    /// each gets a fresh kernel for its ResolverMode.
    /// </summary>
    public class ModuleTests
    {
        /// <summary>
        /// Because it derives from MarshalByRefObject, CreateInstanceAndUnwrap in InNewDomain
        /// returns a proxy. Its methods then run inside the new domain and use that domain's
        /// statics, while the caller stays in the test domain.
        /// </summary>
        public class ResolverProbe : MarshalByRefObject
        {
            public string[] Resolve(SF_Resolver.ResolverMode mode)
            {
                // Set before any Resolve in this new domain, so the first resolution already runs
                // under the given mode.
                SF_Resolver.Mode = mode;
                // Only the concrete class's short name comes back, for example
                // SingleFeederRegistryMain for Main, so no object has to cross the domain
                // boundary.
                string registry = SF_Resolver.Resolve<ISingleFeederRegistry>().GetType().Name;
                string modules = Path.Combine(SF_Resolver.AssemblyDirectory, SF_Resolver.ModuleDirectory);
                // The result is the registry name followed by the simple name of each loaded
                // assembly whose file lies directly in AssemblyDirectory joined with
                // ModuleDirectory. The folder check is exact string equality, so an assembly in a
                // subfolder is not counted.
                return new[] { registry }.Concat(AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => Path.GetDirectoryName(a.Location) == modules).Select(a => a.GetName().Name)).ToArray();
            }

            /// <summary>
            /// Runs the registry checks on empty keys: the machine's registry in the given folder
            /// (Mono reads MONO_REGISTRY_PATH when the registry is first used), the program's key
            /// of the user's registry (Mono keeps it under the home folder) removed first.
            /// </summary>
            public string[] Connection(string[] save)
            {
                // Resolved anew in each domain, so a read after a save made in an earlier domain
                // can only come from what that save stored, not from memory.
                var config = SF_Resolver.Resolve<IConfigManager>();
                // A null array only reads. Otherwise its five entries are saved in the order
                // server, name, password, port, user, the same order the read returns below, so
                // tests can compare whole arrays.
                if (save != null)
                    config.SaveDatabaseConnection(save[0], save[1], save[2], save[3], save[4]);
                config.GetDatabaseConnection(out string server, out string name, out string pass, out string port, out string user);
                return new[] { server, name, pass, port, user };
            }

            public string[] CheckRegistry(string folder)
            {
                // The environment variable is process-wide, so it also holds for later domains.
                // Each call sets it to the empty folder that its own test created.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
                // The argument false makes a missing key no error. Removing the key first means
                // the first Check finds nothing.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(ProgramKey, false);
                try
                {
                    var registry = SF_Resolver.Resolve<ISingleFeederRegistry>();
                    // The order matters: the first Check runs before CheckAsAdmin creates the keys
                    // and the second runs after, which yields False, True, True. The booleans
                    // become strings so they share one array with the main application path.
                    return new[] { registry.Check(), registry.CheckAsAdmin(), registry.Check() }.Select(b => b.ToString())
                        .Concat(new[] { registry.GetMainAppPath() }).ToArray();
                }
                finally
                {
                    // Runs in finally, so the user's key is removed again even when a check
                    // throws.
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(ProgramKey, false);
                }
            }
        }

        /// <summary>
        /// The nested probe reads this private constant through its enclosing class.
        /// </summary>
        private const string ProgramKey = @"Software\SingleFeeder 2.0";

        private static T InNewDomain<T>(Func<ResolverProbe, T> run)
        {
            // The domain is not unloaded: Mono 6.8 may crash when it unloads one.
            AppDomain domain = AppDomain.CreateDomain("resolver", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            // The new domain's ApplicationBase is the test directory, so the probe's assembly and
            // the modules load from there. Whatever the delegate returns must be serializable to
            // come back to the caller.
            return run((ResolverProbe)domain.CreateInstanceAndUnwrap(typeof(ResolverProbe).Assembly.FullName, typeof(ResolverProbe).FullName));
        }

        /// <summary>
        /// Each row pairs a mode with the registry class it must resolve. All three modes must also
        /// load the same three module assemblies.
        /// </summary>
        [Theory]
        [InlineData(SF_Resolver.ResolverMode.Main, "SingleFeederRegistryMain")]
        [InlineData(SF_Resolver.ResolverMode.FrameMakerClient, "SingleFeederRegistryFrameMaker")]
        [InlineData(SF_Resolver.ResolverMode.WordAddIn, "SingleFeederRegistryWord")]
        public void EachModeResolvesItsRegistryAndLoadsTheModulesFromModules(SF_Resolver.ResolverMode mode, string registry)
        {
            string[] result = InNewDomain(probe => probe.Resolve(mode));

            Assert.Equal(registry, result[0]);
            Assert.Contains("SingleFeederRegistry", result);
            Assert.Contains("HelperFunctions", result);
            Assert.Contains("ConfigManager", result);
        }

        [Fact]
        public void ASavedDatabaseConnectionIsReadBackByANewConfigManagerFromAppSettingsIni()
        {
            // The file sits in the base directory that every domain made by InNewDomain shares,
            // which is how a later domain reads what an earlier one saved.
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppSettings.ini");
            // The current settings are read first so that the finally block can write them back.
            string[] before = InNewDomain(probe => probe.Connection(null));
            string[] saved = { "db.invalid", "sf_config_test", "secret", "3399", "tester" };
            try
            {
                // The save happens in its own domain, so the read at the end of the try block
                // cannot see an in-memory copy of it.
                InNewDomain(probe => probe.Connection(saved));
                // ConfigManager writes the file from a thread of its own, shortly after the last change.
                for (int i = 0; i < 100 && !File.ReadAllText(ini).Contains("sf_config_test"); i++)
                    System.Threading.Thread.Sleep(50);

                // A third domain reads the values back, and all five must match in the same order.
                Assert.Equal(saved, InNewDomain(probe => probe.Connection(null)));
                Assert.Contains("[" + SharedAppSettingsSection.Database + "]", File.ReadAllText(ini));
            }
            finally
            {
                // Writes the earlier connection back, then waits half a second so that the file is
                // rewritten before the next test reads it.
                InNewDomain(probe => probe.Connection(before));
                System.Threading.Thread.Sleep(500);
            }
        }

        [Fact]
        public void TheManagementWidthNotYetStoredIsOneAlsoWhereTheDecimalSeparatorIsAComma()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma. The resolve runs in the test's own domain, not a
            // new one, so it sees this thread's culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.0, SF_Resolver.Resolve<IConfigManager>().getManagementWidth());
            }
            finally
            {
                // Restored in finally so that later code on this thread keeps its culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CheckAsAdminCreatesTheMissingKeysThatCheckThenFinds()
        {
            // A random folder name gives this run an empty machine registry.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);

            string[] result = InNewDomain(probe => probe.CheckRegistry(folder));

            // The last entry expects the main application path to be the test directory, the base
            // directory that the probe's domain was given.
            Assert.Equal(new[] { "False", "True", "True", AppDomain.CurrentDomain.BaseDirectory }, result);
            Directory.Delete(folder, true);
        }
    }
}

/*
 * Wraps a Ninject kernel in a static service locator. The first Resolve or ResolveAll call builds
 * the kernel: it switches the process current directory to the executing assembly's folder, then
 * loads the fixed list of module DLLs from the modules subfolder, retrying on failure. After
 * LockResolver every resolution throws. CurrentDomain_AssemblyResolve is an assembly-resolve
 * handler that redirects a failed load to a name listed in RedirectAssemblies.dat when the simple
 * names and non-empty public key tokens match, and it refuses a second attempt for the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using System.IO;
using System.Reflection;
using Ninject.Modules;

namespace SingleFeeder
{
    public class SF_Resolver
    {
        /// <summary>
        /// FrameMaker and Production share the value of FrameMakerClient, and ForceResolve shares
        /// that of WordAddIn, so these pairs compare equal.
        /// </summary>
        public enum ResolverMode
        {
            Main,
            FrameMakerClient,
            WordAddIn,
            FrameMaker = FrameMakerClient,
            Production = FrameMakerClient,
            ForceResolve = WordAddIn
        }
        
        private static ResolverMode mode = ResolverMode.Main;

        public static ResolverMode Mode
        {
            get
            {
                return SF_Resolver.mode;
            }
            set
            {
                SF_Resolver.mode = value;
            }
        }

        private const string redirectAssembliesPath = "RedirectAssemblies.dat";
        public const string ModuleDirectory = "modules";

        private static List<AssemblyName> _redirectAssemblyNames = null;
        /// <summary>
        /// Read at most once: after the first access the field is non-null, so a missing file or a
        /// read error leaves the list empty or partly filled for the rest of the process. Each
        /// non-blank line is parsed as an assembly display name, and the relative file name depends
        /// on the current directory at first access.
        /// </summary>
        private static List<AssemblyName> RedirectAssemblyNames
        {
            get
            {
                if (_redirectAssemblyNames == null)
                {
                    _redirectAssemblyNames = new List<AssemblyName>();

                    try
                    {
                        FileInfo fiRedirectAssemblies = new FileInfo(redirectAssembliesPath);
                        if (fiRedirectAssemblies.Exists)
                        {
                            using (StreamReader sr = new StreamReader(redirectAssembliesPath))
                            {
                                Console.WriteLine("Reading '{0}'", redirectAssembliesPath);
                                while (!sr.EndOfStream)
                                {
                                    string line = sr.ReadLine();
                                    if (!string.IsNullOrWhiteSpace(line))
                                    {
                                        Console.WriteLine("Adding '{0}'", line);
                                        _redirectAssemblyNames.Add(new AssemblyName(line));
                                    }
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("File '{0}' not found.", fiRedirectAssemblies.FullName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ERROR finding redirectAssemblies:\r\n{0}\r\n\r\n", ex);
                    }
                }

                return _redirectAssemblyNames;
            }
        }

        /// <summary>
        /// Relative paths under ModuleDirectory; LoadModule prefixes them with the current
        /// directory, which CreateKernel sets first.
        /// </summary>
        private static string[] modulefiles = new string[] { 
            Path.Combine(ModuleDirectory,"SingleFeederRegistry.dll"), 
            Path.Combine(ModuleDirectory,"ConfigManager.dll"), 
            Path.Combine(ModuleDirectory,"HelperFunctions.dll"), 
            Path.Combine(ModuleDirectory,"SingleFeederDB.dll")
        };
        public static string[] ModuleFiles
        {
            get
            {
                return SF_Resolver.modulefiles;
            }
        }

        /// <summary>
        /// maxTriesToLoad bounds the retry loop in CreateKernel; sleepIfError is the pause in
        /// milliseconds between attempts.
        /// </summary>
        public const int maxTriesToLoad = 100;
        public const int sleepIfError = 100;

        private static IKernel kernel = null;
        //Sperrt den Resolver.
        private static bool locked = false;

        /// <summary>
        /// If nothing is bound, First throws; the rethrown exception appends the current directory
        /// to the message and keeps the original as inner exception.
        /// </summary>
        public static T Resolve<T>()
        {
            try
            {
                return ResolveAll<T>().First();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0} ({1})", ex.Message, Directory.GetCurrentDirectory()), ex);
            }
        }

        /// <summary>
        /// Resolves only while instance is null; for a value type T the null check is always false,
        /// so nothing is resolved.
        /// </summary>
        public static void ResolveOnce<T>(ref T instance)
        {
            if (instance == null)
                instance = Resolve<T>();
        }

        /// <summary>
        /// The lock is checked before the kernel is built, so locking before first use prevents the
        /// kernel from ever being created.
        /// </summary>
        public static IEnumerable<T> ResolveAll<T>()
        {
            if (locked)
                throw new Exception("Resolver was locked!");

            if (kernel == null)
                CreateKernel();

            return kernel.GetAll<T>();
        }

        public static void LockResolver()
        {
            locked = true;
        }

        /// <summary>
        /// Joins with a backslash, and any load failure is logged and reported as false instead of
        /// being thrown.
        /// </summary>
        private static bool LoadModule(string filename)
        {
            try
            {
                string fullpath = Directory.GetCurrentDirectory() + "\\" + filename;
                kernel.Load(new string[] { fullpath });
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}.{1}\r\n({2}):\r\n{3}", typeof(SF_Resolver).Name, MethodBase.GetCurrentMethod().Name, filename, ex);
                return false;
            }

            return true;
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI; the escaped URI path is unescaped so characters such as
                // spaces come back before the folder is taken.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
        
        private static void CreateKernel()
        {


            
            kernel = new StandardKernel();
            // Must precede the module checks, because ModuleDirectory and the module paths are
            // relative.
            Directory.SetCurrentDirectory(AssemblyDirectory);

            if (Directory.Exists(ModuleDirectory))
            {
                //Module nachladen!
                bool success = false;
                int tries = 1;

                // tries starts at 1, and every failed file raises it and restarts from the first
                // file on a fresh kernel, discarding modules already loaded. With a limit of 100
                // there are at most 99 attempts; after the last failure the partly loaded kernel
                // is kept and no exception is raised. Without a modules folder the kernel stays
                // empty.
                while (!success && tries < maxTriesToLoad)
                {
                    success = true;
                    foreach (string file in ModuleFiles)
                    {
                        if (!LoadModule(file))
                        {
                            success = false;
                            tries++;
                            if (tries >= maxTriesToLoad)
                                break;

                            kernel = new StandardKernel();
                            System.Threading.Thread.Sleep(sleepIfError);
                            break;
                        }
                    }
                }


            }
            // Logs each module the kernel ended up with.
            IEnumerable<INinjectModule> res = kernel.GetModules();
            foreach (INinjectModule resm in res)
            {

            Console.WriteLine("Modul: " + resm.Name + " geladen");
            }

        }

        /// <summary>
        /// Simple names whose redirect load has started; Assembly.Load can raise the resolve event
        /// again, and this set stops that recursion.
        /// </summary>
        static HashSet<string> assemblyNamesResolving = new HashSet<string>();
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                Console.WriteLine("CurrentDomain_AssemblyResolve");
                var name = new AssemblyName(args.Name);
                Console.WriteLine(name);
                if (assemblyNamesResolving.Contains(name.Name))
                {
                    Console.WriteLine("Second attempt. Bailing out...");
                    return null;
                }

                // Matches on the simple name only, so version and culture of the requested name
                // are ignored.
                var anomallyAssemblyName = RedirectAssemblyNames.FirstOrDefault(n => n.Name == name.Name);
                if (anomallyAssemblyName != null)
                {
                    Console.WriteLine("Checking redirect assembly {0}", anomallyAssemblyName);

                    var downloadedPublicKeyToken = name.GetPublicKeyToken();
                    var anomallyPublicKeyToken = anomallyAssemblyName.GetPublicKeyToken();

                    // Both tokens need at least one nonzero byte; an empty token array makes Max
                    // throw, which the catch below logs.
                    if (downloadedPublicKeyToken != null && anomallyPublicKeyToken!=null
                        &&
                        //both keys are not empty
                        (downloadedPublicKeyToken.Max(b =>  b)>0 && anomallyPublicKeyToken.Max(b=>b)>0))
                    {
                        // string.Concat over a byte array joins the decimal byte values without
                        // separators, and these strings are compared.
                        if (string.Concat(downloadedPublicKeyToken)==string.Concat(anomallyPublicKeyToken))
                        {
                            // Added before loading and never removed, so any later request for
                            // this name returns null at the check above.
                            assemblyNamesResolving.Add(name.Name);
                            //Attempt to load the redirect assembly.
                            Console.WriteLine("Trying to load the redirect Assembly");
                            return Assembly.Load(anomallyAssemblyName);
                        }
                        else
                        {
                            Console.WriteLine("The assembly public key tokens do not match");
                        }
                    }
                    else
                    {
                        Console.WriteLine("At least one assembly does not have a public key token.");
                    }
                }
                else
                {
                    Console.WriteLine("No matching redirect assembly found");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Reached when no redirect applies or an error was caught; the result is the sender
            // cast to Assembly, or null if the sender is not one.
            return sender as Assembly;
        }
    }
}

/*
 * Locates the SingleFeeder installation through the Windows registry for one of three hosts: the
 * main application, the FrameMaker client or the Word add-in. Each host class is a Ninject module
 * that binds itself as the singleton ISingleFeederRegistry only when SF_Resolver.Mode names its
 * host. It forwards calls to a SingleFeederRegistryBase that Initialize creates with the matching
 * mode. Check or CheckAsAdmin must run before the getters, since those calls open the keys and
 * cache the paths the getters return. Calls for a key a host does not use throw
 * NotSupportedException.
 */
using Ninject;
using Ninject.Modules;
using SingleFeeder;
using System;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Used by the main application, which has no add-in key, so its FrameMaker and Word members
    /// throw.
    /// </summary>
    public class SingleFeederRegistryMain : NinjectModule, ISingleFeederRegistry, IInitializable
    {
        private SingleFeederRegistryBase regBase;

        /// <summary>
        /// Binds only in Main mode, so when all three modules are loaded, at most one of them binds
        /// the interface.
        /// </summary>
        public override void Load()
        {
            if (SF_Resolver.Mode == SF_Resolver.ResolverMode.Main)
            {
                Bind<ISingleFeederRegistry>().To<SingleFeederRegistryMain>().InSingletonScope();
            }
        }

        /// <summary>
        /// Every other member dereferences regBase, so this must run before them; Ninject calls
        /// Initialize on an IInitializable after activating it.
        /// </summary>
        public void Initialize()
        {
            regBase = new SingleFeederRegistryBase(SingleFeederRegistryMode.Main);
        }

        public bool Check()
        {
            return regBase.Check();
        }

        public bool CheckAsAdmin()
        {
            return regBase.CheckAsAdmin();
        }

        public int GetFrameMakerClientPort(int standardPort)
        {
            throw new NotSupportedException();
        }

        public string GetMainAppPath()
        {
            return regBase.GetMainAppPath();
        }

        public string GetSettingsPath()
        {
            return regBase.GetSettingsPath();
        }

        public string GetMainSettingsPath()
        {
            return regBase.GetMainSettingsPath();
        }

        public string GetFrameMakerPath()
        {
            throw new NotSupportedException();
        }

        public string GetWordAddInPath()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Used by the FrameMaker client; its add-in key is the FrameMaker client key, whose Path is
    /// returned by GetFrameMakerPath.
    /// </summary>
    public class SingleFeederRegistryFrameMaker : NinjectModule, ISingleFeederRegistry, IInitializable
    {
        private SingleFeederRegistryBase regBase;

        public override void Load()
        {
            if (SF_Resolver.Mode == SF_Resolver.ResolverMode.FrameMaker)
            {
                Bind<ISingleFeederRegistry>().To<SingleFeederRegistryFrameMaker>().InSingletonScope();
            }
        }

        public void Initialize()
        {
            regBase = new SingleFeederRegistryBase(SingleFeederRegistryMode.FrameMaker);
        }

        public bool Check()
        {
            return regBase.Check();
        }

        public bool CheckAsAdmin()
        {
            return regBase.CheckAsAdmin();
        }

        /// <summary>
        /// Reads Port from the FrameMaker client key once Check has opened it.
        /// </summary>
        public int GetFrameMakerClientPort(int standardPort)
        {
            return regBase.GetFrameMakerClientPort(standardPort);
        }

        public string GetMainAppPath()
        {
            return regBase.GetMainAppPath();
        }

        public string GetFrameMakerPath()
        {
            return regBase.GetAddInPath();
        }

        public string GetSettingsPath()
        {
            return regBase.GetSettingsPath();
        }

        public string GetMainSettingsPath()
        {
            return regBase.GetMainSettingsPath();
        }

        public string GetWordAddInPath()
        {
            throw new NotSupportedException();
        }
    }

    public class SingleFeederRegistryWord : NinjectModule, ISingleFeederRegistry, IInitializable
    {
        private SingleFeederRegistryBase regBase;

        public override void Load()
        {
            if (SF_Resolver.Mode == SF_Resolver.ResolverMode.WordAddIn)
            {
                Bind<ISingleFeederRegistry>().To<SingleFeederRegistryWord>().InSingletonScope();
            }
        }

        public void Initialize()
        {
            regBase = new SingleFeederRegistryBase(SingleFeederRegistryMode.WordAddIn);
        }

        public bool Check()
        {
            return regBase.Check();
        }

        public bool CheckAsAdmin()
        {
            return regBase.CheckAsAdmin();
        }

        public int GetFrameMakerClientPort(int standardPort)
        {
            throw new NotSupportedException();
        }

        public string GetMainAppPath()
        {
            return regBase.GetMainAppPath();
        }

        public string GetFrameMakerPath()
        {
            throw new NotSupportedException();
        }

        public string GetWordAddInPath()
        {
            return regBase.GetAddInPath();
        }

        public string GetSettingsPath()
        {
            return regBase.GetSettingsPath();
        }

        public string GetMainSettingsPath()
        {
            return regBase.GetMainSettingsPath();
        }
    }

    /// <summary>
    /// Reads, and in CheckAsAdmin writes, the SingleFeeder 2.0 key under Software and, outside Main
    /// mode, one add-in subkey beneath it. It caches those keys and their Path and SettingsPath
    /// values.
    /// </summary>
    class SingleFeederRegistryBase
    {
        private const string softwareKey = "Software";
        private const string singleFeederKey = "SingleFeeder 2.0";
        private const string frameMakerClientKey = "SingleFeeder FrameMaker Client .NET";
        private const string wordAddInKey = "SingleFeederWordAddIn";

        private const string pathValue = "Path";
        private const string portValue = "Port";
        private const string settingsPathValue = "SettingsPath";

        private string mainAppPath;
        private string addInPath;
        private string settingsPath;
        private string mainSettingsPath;
        /// <summary>
        /// Hold the keys most recently opened or created by Check and CheckAddIn; each later call
        /// replaces them.
        /// </summary>
        private Microsoft.Win32.RegistryKey singleFeeder;
        private Microsoft.Win32.RegistryKey addIn;

        public SingleFeederRegistryMode Mode { get; private set; }

        internal SingleFeederRegistryBase(SingleFeederRegistryMode mode) 
        {
            Mode = mode;
        }

        /// <summary>
        /// Read-only check of the current user's hive; returns false when the SingleFeeder key, the
        /// main path in Main mode, or the add-in key or its path is missing.
        /// </summary>
        public bool Check()
        {
            return Check(true, true, true);
        }

        public bool CheckAsAdmin()
        {
            if (!Check(false, false, true))//Find and change settings path AND create HKEY_LOCAL_MACHINE entry
                return false;
            // At this point singleFeeder is the LocalMachine key from the first call; keep it as
            // the copy source before the next call replaces singleFeeder with the current user's
            // key.
            Microsoft.Win32.RegistryKey hkcu = singleFeeder;
            if (Check(false, true, false))//Create HKEY_CURRENT_USER entry (Don't Check Path)
                CopyValuesAndSubKeys(hkcu, singleFeeder);//Import settings to new HKEY_CURRENT_USER entries
            // Runs after the copy so that addIn and settingsPath come from the current user's
            // add-in key with the copied values in place. In Main mode it just returns true.
            return CheckAddIn(false, true, false);//Create HKEY_CURRENT_USER entry (Don't Check Path)
        }

        /// <summary>
        /// readOnly selects OpenSubKey or CreateSubKey, currentUser selects the hive, and checkPath
        /// decides whether Path and SettingsPath are read. With checkPath false, mainAppPath and
        /// mainSettingsPath keep what an earlier call cached.
        /// </summary>
        private bool Check(bool readOnly, bool currentUser, bool checkPath)
        {
            Microsoft.Win32.RegistryKey software = (currentUser ? Microsoft.Win32.Registry.CurrentUser : Microsoft.Win32.Registry.LocalMachine).OpenSubKey(softwareKey, !readOnly);
            // The name match ignores case. In write mode the test is skipped because CreateSubKey
            // opens an existing key or creates it.
            if (readOnly && !software.GetSubKeyNames().Contains(singleFeederKey, StringComparer.OrdinalIgnoreCase))
            {
                System.Console.WriteLine("'{0}' not found under '{1}'", singleFeederKey, softwareKey);
                return false;
            }
            singleFeeder = readOnly ? software.OpenSubKey(singleFeederKey) : software.CreateSubKey(singleFeederKey);
            System.Console.WriteLine("Key {0}: '{1}'", singleFeederKey, singleFeeder);
            if (checkPath)
            {
                // Only an admin run in Main mode writes its own base directory as Path here;
                // add-in paths are filled in by CheckAddIn.
                if (!readOnly && !currentUser && Mode == SingleFeederRegistryMode.Main)
                    FillInPath(singleFeeder);
                mainAppPath = singleFeeder.GetValue(pathValue, string.Empty) as string;
            }
            // An empty main path fails only for Main mode in the current user's hive. In
            // CheckAsAdmin's current-user call checkPath is false, so this tests the value cached
            // from LocalMachine.
            if (Mode == SingleFeederRegistryMode.Main && currentUser && string.IsNullOrEmpty(mainAppPath))
            {
                System.Console.WriteLine("Main App Path not found in registry");
                return false;
            }
            if (checkPath)
            {
                mainSettingsPath = singleFeeder.GetValue(settingsPathValue, string.Empty) as string;
                // Main has no add-in key, so its settings path is the main one; other modes take
                // theirs from the add-in key in CheckAddIn.
                if (Mode == SingleFeederRegistryMode.Main)
                    settingsPath = mainSettingsPath;
            }
            return CheckAddIn(readOnly, currentUser, checkPath);
        }

        private bool CheckAddIn(bool readOnly, bool currentUser, bool checkPath)
        {
            if (Mode == SingleFeederRegistryMode.Main)
                return true;
            // Any mode other than Main and FrameMaker uses the Word add-in key.
            string regKey = Mode == SingleFeederRegistryMode.FrameMaker ? frameMakerClientKey : wordAddInKey;
            if (readOnly && !singleFeeder.GetSubKeyNames().Contains(regKey, StringComparer.OrdinalIgnoreCase))
            {
                System.Console.WriteLine("'{0}' not found under '{1}'", regKey, singleFeederKey);
                return false;
            }
            addIn = readOnly ? singleFeeder.OpenSubKey(regKey) : singleFeeder.CreateSubKey(regKey);
            if (checkPath)
            {
                if (!readOnly && !currentUser)
                    FillInPath(addIn);
                addInPath = addIn.GetValue(pathValue, string.Empty) as string;
                // A missing add-in Path fails only when the current user's hive is read.
                if (currentUser && string.IsNullOrEmpty(addInPath))
                {
                    System.Console.WriteLine("AddIn Path not found in registry");
                    return false;
                }
            }
            // Read whatever checkPath is, replacing any settingsPath set earlier; an absent value
            // gives an empty string.
            settingsPath = addIn.GetValue(settingsPathValue, string.Empty) as string;
            System.Console.WriteLine("Key {0}: '{1}'", regKey, addIn);
            return true;
        }

        private void FillInPath(Microsoft.Win32.RegistryKey key)
        {
            System.Console.WriteLine("Filling in Path");
            // Flush writes the value to the registry at once instead of waiting until later.
            key.SetValue(pathValue, AppDomain.CurrentDomain.BaseDirectory, Microsoft.Win32.RegistryValueKind.String);
            key.Flush();
        }

        public int GetFrameMakerClientPort(int standardPort)
        {
            // addIn stays null in Main mode or before Check reaches the add-in key, so the
            // standard port is returned.
            if (addIn != null)
            {
                object portObj = addIn.GetValue(portValue, standardPort);
                // Only an int counts, which a DWORD value yields: a DWORD Port of 5000 returns
                // 5000, but a Port stored as the string "5000" falls back to standardPort.
                if (portObj != null && portObj is int)
                {
                    return (int)portObj;
                }
            }
            return standardPort;
        }

        public string GetMainAppPath()
        {
            return mainAppPath;
        }

        public string GetAddInPath()
        {
            return addInPath;
        }

        public string GetSettingsPath()
        {
            return settingsPath;
        }

        public string GetMainSettingsPath()
        {
            return mainSettingsPath;
        }

        /// <summary>
        /// Recursively copies each value with its original kind and each subkey. Target values with
        /// the same name are overwritten, and target values absent from the source stay.
        /// </summary>
        private void CopyValuesAndSubKeys(Microsoft.Win32.RegistryKey sourceKey, Microsoft.Win32.RegistryKey targetKey)
        {
            foreach (string valueName in sourceKey.GetValueNames())
            {
                Microsoft.Win32.RegistryValueKind valueKind = sourceKey.GetValueKind(valueName);
                object v = sourceKey.GetValue(valueName);
                targetKey.SetValue(valueName, v, valueKind);
            }
            foreach (string subKeyName in sourceKey.GetSubKeyNames())
            {
                Microsoft.Win32.RegistryKey sourceSub = sourceKey.OpenSubKey(subKeyName, true);
                Microsoft.Win32.RegistryKey targetSub = targetKey.CreateSubKey(subKeyName);
                CopyValuesAndSubKeys(sourceSub, targetSub);
            }
        }


    }
}

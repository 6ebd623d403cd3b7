/*
 * Edits an INI settings file through Nini, writing values into enum-named sections such as
 * Redirect, GeneralSettings and Database. The constructor loads the file only if it exists;
 * otherwise source stays null and IsValid is false, so later calls throw inside their try blocks,
 * log, and return false. Setters change the loaded source in memory, and Save must be called
 * afterwards to write them back. Each public method reports failure through a false return and
 * console output instead of exceptions.
 */
using Nini.Config;
using System;
using System.Collections.Generic;
using System.IO;

namespace SingleFeeder
{
    public class NiniWrapper : INiniWrapper
    {
        private string iniPath;
        private IniConfigSource source;

        public bool IsValid { get; private set; } = false;

        public NiniWrapper(string iniPath)
        {
            this.iniPath = iniPath;

            try
            {
                this.IsValid = File.Exists(iniPath);

                if (this.IsValid)
                {
                    this.source = new IniConfigSource(iniPath);
                }
                else
                {
                    Console.WriteLine("NiniWrapper: ini File '{0}' does not exist.", iniPath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("NiniWrapper('{0}'): Exception:\r\n{1}\r\n\r\n", iniPath, e);
            }
        }

        public bool SetAppSettingsRedirect(string redirectTo)
        {
            // Writes the key "to" in the section "Redirect", and the section is created if it is
            // absent.
            return Set(SharedAppSettingsSection.Redirect, SharedAppSettingsKey.to, redirectTo);
        }

        public bool SetAppSettingsMySqlBinDirectory(string mySqlBinDirectory)
        {
            return Set(SharedAppSettingsSection.GeneralSettings, SharedAppSettingsKey.MySQLBinDirectory, mySqlBinDirectory);
        }

        public bool SetAppSettingsCanUpdate(bool canUpdate)
        {
            return Set(SharedAppSettingsSection.GeneralSettings, SharedAppSettingsKey.CanUpdate, canUpdate);
        }

        public bool ApplyAppSettingsDatabaseConnection(Dictionary<DatabaseConnectionParameter, string> connectionParameters)
        {
            try
            {
                var section    = source.GetConfig(SharedAppSettingsSection.Database);
                foreach (var P in connectionParameters)
                {
                    // The password value is kept out of the console log, while every other
                    // parameter is echoed with its value.
                    if (P.Key == DatabaseConnectionParameter.Password)
                    {
                        Console.WriteLine("Writing password...");
                    }
                    else
                    {
                        Console.WriteLine("Writing {0} = {1}", P.Key, P.Value);
                    }

                    // Each dictionary key's enum name becomes the key name inside the Database
                    // section.
                    section.Set(P.Key, P.Value);
                }

                Console.WriteLine("Removing Redirect to Main");

                // Once the database settings are written, the redirect section is dropped
                // entirely.
                bool _ = RemoveAppSettingsRedirect();
                if (!_) Console.WriteLine("Failed");

                Console.WriteLine("Success");
            }
            catch (Exception e)
            {
                Console.WriteLine("NiniWrapper.ApplyAppSettingsDatabaseConnection() Exception\r\n{0}\r\n\r\n", e);

                return false;
            }

            return true;
        }

        public bool Save()
        {
            try
            {
                // IniConfigSource.Save writes to the path the source was loaded from.
                this.source.Save();
            }
            catch (Exception e)
            {
                Console.WriteLine("NiniWrapper.Save() Exception\r\n{0}\r\n\r\n", e);

                return false;
            }

            return true;
        }

        private bool Set(Enum section, Enum key, object value)
        {
            try
            {
                // GetConfig creates the section when it is missing, so setting a key in a new
                // section succeeds.
                var config   = this.source.GetConfig(section);
                         config.Set(key , value);
            }
            catch (Exception e)
            {
                Console.WriteLine("NiniWrapper.Set [{0}]{1} = {2}: Exception\r\n{3}\r\n\r\n", section, key, value, e);

                return false;
            }

            return true;
        }

        private bool RemoveAppSettingsRedirect()
        {
            try
            {
                // Because GetConfig creates a missing section, the removal below runs even when no
                // redirect existed.
                var sharedSection = source.GetConfig(SharedAppSettingsSection.Redirect);
                if (sharedSection != null)
                {
                    sharedSection.Remove(SharedAppSettingsKey.to.ToString());

                    // Removing the key first and then the section from Configs leaves no Redirect
                    // section in the saved file.
                    source.Configs.Remove(sharedSection);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("NiniWrapper.RemoveAppSettingsRedirect() Exception\r\n{0}\r\n\r\n", e);

                return false;
            }

            return true;
        }
    }
}

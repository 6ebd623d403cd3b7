/*
 * Edits FrameMaker's maker.ini as plain lines in the system default encoding. Both public methods
 * first read the file while dropping each line whose trimmed start is "SingleFeeder=" in any case.
 * Registering then inserts one fresh entry right after the APIClients header, and appends that
 * header at the end if it is missing. Unregistering only writes the filtered lines back. Each
 * method returns false after writing the exception to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SingleFeederSetup
{
    /// <summary>
    /// Registers the plug-in of the FrameMaker client in FrameMaker's maker.ini (section
    /// APIClients) and removes it again.
    /// </summary>
    public class InstallationIniWriter
    {
        private const string apiClientsSection = "[APIClients]";
        private const string clientKey = "SingleFeeder";

        private string iniPath;

        public InstallationIniWriter(string iniPath)
        {
            this.iniPath = iniPath;
        }

        public bool FMRegisterClient(string dllPath, string description)
        {
            try
            {
                List<string> lines = ReadLinesWithoutClient();
                // The header is matched case-insensitively after trimming, and only its first
                // occurrence is used.
                int section = lines.FindIndex(line => line.Trim().Equals(apiClientsSection, StringComparison.OrdinalIgnoreCase));
                if (section < 0)
                {
                    lines.Add(apiClientsSection);
                    section = lines.Count - 1;
                }
                // For example, description "SF" and dllPath "sf.dll" give "SingleFeeder=Standard,
                // SF, sf.dll, all".
                lines.Insert(section + 1, string.Format("{0}=Standard, {1}, {2}, all", clientKey, description, dllPath));
                File.WriteAllLines(iniPath, lines, Encoding.Default);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("InstallationIniWriter.FMRegisterClient('{0}'): {1}", iniPath, ex);
                return false;
            }
        }

        public bool FMUnRegisterClient()
        {
            try
            {
                File.WriteAllLines(iniPath, ReadLinesWithoutClient(), Encoding.Default);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("InstallationIniWriter.FMUnRegisterClient('{0}'): {1}", iniPath, ex);
                return false;
            }
        }

        private List<string> ReadLinesWithoutClient()
        {
            return File.ReadAllLines(iniPath, Encoding.Default)
                .Where(line => !line.TrimStart().StartsWith(clientKey + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();
        }
    }
}

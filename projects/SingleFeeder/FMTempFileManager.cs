using System;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// The folder in which FrameMaker writes the MIF files it hands to the client.
    /// </summary>
    static class FMTempFileManager
    {
        /// <summary>
        /// Turns the document path (or name) into the path of a MIF file of the same name in the
        /// client's temp folder; false if the path has no file name.
        /// </summary>
        public static bool ChangeToMIFTempPath(ref string currentPath)
        {
            string name = Path.GetFileNameWithoutExtension(currentPath ?? string.Empty);
            if (string.IsNullOrEmpty(name))
                return false;
            try
            {
                string directory = Path.Combine(Path.GetTempPath(), "SingleFeederFrameMakerClient");
                Directory.CreateDirectory(directory);
                currentPath = Path.Combine(directory, name + ".mif");
                return true;
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                return false;
            }
        }
    }
}

using Microsoft.Win32;

namespace SingleFeeder
{
    /// <summary>
    /// Registry lookups for the install paths and client settings.
    /// </summary>
    public interface ISingleFeederRegistry
    {
        //Check
        bool Check();
        /// <summary>
        /// The Admin variant is a separate check from Check.
        /// </summary>
        bool CheckAsAdmin();

        //helper
        int GetFrameMakerClientPort(int standardPort);
        string GetMainAppPath();
        string GetFrameMakerPath();
        string GetWordAddInPath();
        string GetSettingsPath();
        string GetMainSettingsPath();
    }
}

/*
 * Names the parts of the user directory and the registry modes.
 */
using Microsoft.Win32;

namespace SingleFeeder
{
    public enum UserDirectoryPart
    {
        SingleFeeder,
        Logs,
        Temp,
        DatabaseDumps,
        SingleFeederSatellite
    }

    public enum SingleFeederRegistryMode
    {
        MainApp,
        FrameMakerClient,
        WordAddIn,
        /// <summary>
        /// Main and FrameMaker are aliases: Main equals MainApp (0) and FrameMaker equals
        /// FrameMakerClient (1).
        /// </summary>
        Main = MainApp,
        FrameMaker = FrameMakerClient
    }




}

/*
 * Names the sections and keys of the shared application settings.
 */
namespace SingleFeeder
{
    public enum SharedAppSettingsSection
    {
        Database,

        GeneralSettings,

        Redirect
    }


    // keys
    public enum SharedAppSettingsKey
    {
        //General settings
        MySQLBinDirectory,

        CanUpdate,

        to
    }
}

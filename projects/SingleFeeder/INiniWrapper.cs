/*
 * Declares setters for the redirect, the MySQL bin directory, the update flag and the database
 * connection settings, each returning bool, plus Save.
 */
using System.Collections.Generic;

namespace SingleFeeder
{
    public interface INiniWrapper
    {

        bool SetAppSettingsRedirect(string redirectTo);

        bool SetAppSettingsMySqlBinDirectory(string mySqlBinDirectory);

        bool SetAppSettingsCanUpdate(bool canUpdate);

        bool ApplyAppSettingsDatabaseConnection(Dictionary<DatabaseConnectionParameter, string> connectionParameters);

        bool Save();
    }
}

/*
 * Queries a MySQL server for settings, database lists and connection state. Instance methods go
 * through the injected connector to read the settings table and global server variables. The
 * static methods build their own connections from server, port, user and password, and close them
 * before returning. Listing databases reads SHOW DATABASES into DatabaseInfo entries, then checks
 * each non-system entry on the same connection for a tbl_version_database table. Database errors
 * are caught and become error entries, console output or message boxes, depending on the caller's
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows;
using SingleFeeder.Properties;
using System.Diagnostics;

namespace SingleFeeder
{
    /// <summary>
    /// Some functions that are used in different projects (only a small subset).
    /// </summary>
    public class OtherSharedCommands
    {
        /// <summary>
        /// Used only by the instance methods; the static methods open their own connections
        /// instead.
        /// </summary>
        private IDatabaseConnector connector;

        public OtherSharedCommands(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        public Guid GetDatabaseIdFromSettings()
        {
            // A non-string result, or a string that does not parse as a Guid, yields Guid.Empty,
            // so callers test against Guid.Empty instead of catching an error.
            object scalar = connector.ExecuteScalar("SELECT id_database FROM tbl_database_settings");
            Guid guidId;
            if (!(scalar is string) || !Guid.TryParse((string)scalar, out guidId))
                guidId = Guid.Empty;
            return guidId;
        }

        public void GetFromSettings(out Guid databaseId, out string baseLanguageShort, out string baseLanguageLong)
        {
            object[] settings;
            // Values are used only when the call returns exactly 1 and the first column parses as
            // a Guid; otherwise all three outputs fall back to Guid.Empty and null. Because of the
            // left outer join, the long language name is null when the short id has no row in
            // tbl_languages.
            if (1 == connector.ExecuteSql(
                    @"
                    SELECT id_database, base_languages_short_id, languages
                    FROM
                    tbl_database_settings
                    LEFT OUTER JOIN
                    tbl_languages
                    ON
                    base_languages_short_id = id_languages_short
                        ", out settings)
                &&
                settings[0] is string && Guid.TryParse((string)settings[0], out databaseId))
            {
                baseLanguageShort = settings[1] as string;
                baseLanguageLong = settings[2] as string;
            }
            else
            {
                databaseId = Guid.Empty;
                baseLanguageLong = baseLanguageShort = null;
            }
        }

        /// <summary>
        /// Retrieves a list with databases that reside on the connected server.
        /// </summary>
        /// <param name="databases">out parameter for the database list</param>
        /// <returns>true if successful, false otherwise</returns>
        public static bool GetDatabaseListForConnection(string dbServer, string dbPort, string dbUser, string dbPassword,
                                                        bool showMessage, out List<DatabaseInfo> databases)
        {
            try
            {
                // An empty database name connects at server level, so no particular database has
                // to exist.
                using (DbConnection connection = MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(dbServer, dbPort, dbUser, dbPassword, String.Empty)))
                {
                    connection.Open();
                    using (DbCommand command = MySqlWrapper.CreateCommand("SHOW DATABASES;", connection))
                    {
                        using (DataReaderWrapper reader = new DataReaderWrapper(command.ExecuteReader()))
                        {
                            // return value
                            databases = GetDatabaseList(reader);
                        }
                    }
                    // Runs after the reader's using block has closed it, reusing the same open
                    // connection to mark which databases hold SingleFeeder tables.
                    CheckSingleFeederDatabases(connection, databases);
                }
                return true;
            }
            catch (DbException e)
            {
                if (showMessage)
                {
                    bool dummy;
                    MessageBox.Show(DatabaseHelper. GetMessageForDbException(e, dbServer, String.Empty, out dummy), Properties.Resources.ErrorHeader, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                }
                else
                {
                    Console.Error.WriteLine("Exception" + e.Message + " at " + e.StackTrace);
                }
                // On failure the list is not empty: it holds one entry that carries the exception
                // message and is flagged IsError, and the method returns false.
                databases = new List<DatabaseInfo> { new DatabaseInfo(e.Message) { IsError = true } };
                return false;
            }
        }

        private static void CheckSingleFeederDatabases(DbConnection connection, List<DatabaseInfo> databases)
        {
            // System entries and entries already in error are skipped; a failing check on one
            // database marks only that entry IsError, and the loop goes on.
            foreach (DatabaseInfo database in databases.Where(db => !db.IsSystemDatabase && !db.IsError).ToList())
            {
                string queryCheck = String.Format("SHOW TABLES IN `{0}` LIKE 'tbl_version_database';", database.Name);
                try
                {
                    // SHOW TABLES ... LIKE returns the table name when tbl_version_database exists
                    // and no row otherwise, so a non-empty string marks a SingleFeeder database.
                    database.IsSingleFeederDatabase = !String.IsNullOrEmpty(MySqlWrapper.ExecuteScalar(queryCheck, connection) as string);
                }
                catch (DbException ex)
                {
                    Console.WriteLine("Error while checking Database {0}:\r\n\r\n{1}", database.Name, ex);
                    database.IsError = true;
                }
            }
        }

        public static void TryConnectDatabase(string dbServer, string dbPort, string dbUser, string dbPassword, string dbName,
                                              out bool serverConnected, out bool databaseExists, out int databaseVersion, out bool isSegmentationBySentence,
                                              bool showErrorMessage = false)
        {
            // All outputs are reset first, so every exit, including the catch blocks, leaves them
            // at false or 0 unless a later step sets them.
            serverConnected = false;
            databaseExists = false;
            databaseVersion = 0;
            isSegmentationBySentence = false;
            try
            {

                string dBase;
                using (DbConnection connection = MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(dbServer, dbPort, dbUser, dbPassword, String.Empty)))
                {
                    connection.Open();
                    // The name is escaped for a quoted string literal; the as-cast gives null when
                    // no database matches.
                    dBase = MySqlWrapper.ExecuteScalar(String.Format("SHOW DATABASES LIKE '{0}';", EscapeSqlString(dbName)), connection) as string;
                    serverConnected = true;
                }

                // The assignment records an exact-match test: a null result or a different name
                // leaves databaseExists false and takes the else branch. Otherwise a second
                // connection opens the named database itself.
                if (databaseExists = (dBase == dbName))
                {
                    using (DbConnection connection = MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(dbServer, dbPort, dbUser, dbPassword, dbName)))
                    {
                        connection.Open();
                        object result = MySqlWrapper.ExecuteScalar("SHOW TABLES LIKE 'tbl_version_database';", connection);
                        if (!String.IsNullOrEmpty(result as string))
                        {
                            // The version is kept only when the scalar is a boxed int; any other
                            // type makes the as-cast null, which leaves databaseVersion at 0 and
                            // skips the segmentation read.
                            int? newVersion = MySqlWrapper.ExecuteScalar("select max(versionnumber) from tbl_version_database;", connection)
                                             as int?;
                            if (newVersion.HasValue)
                            {
                                databaseVersion = newVersion.Value;

                                int? segType = MySqlWrapper.ExecuteScalar("SELECT segmentation FROM tbl_segmentation;", connection) as int?;
                                if (segType.HasValue)
                                {
                                    // A segmentation value of 1 means segmentation by sentence;
                                    // any other value leaves the flag false.
                                    isSegmentationBySentence = segType == 1;
                                }
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("TryConnectDatabase() database does not exist");
                    if (showErrorMessage)
                    {
                        const MessageBoxImage error = MessageBoxImage.Error;
                        FGMessageBox.Show(String.Format(Properties.Resources.MySqlError1049Format, dbName), null, MessageBoxButton.OK, error, MessageBoxResult.OK);
                    }
                }
            }
            catch (DbException e)
            {
                // Database errors are always logged; the dialog text is built from the exception,
                // the server and the database name.
                Console.WriteLine("TryConnectDatabase(): DBException\r\n{0}\r\n\r\n", e);
                if (showErrorMessage)
                {
                    bool serverError;
                    const MessageBoxImage error = MessageBoxImage.Error;
                    FGMessageBox.Show(DatabaseHelper.GetMessageForDbException(e, dbServer, dbName, out serverError), null, MessageBoxButton.OK, error, MessageBoxResult.OK);
                }
            }
            catch (Exception e)
            {
                // Any other exception is logged the same way but shown with a generic
                // unknown-error text.
                Console.WriteLine("TryConnectDatabase(): Non-DBException\r\n{0}\r\n\r\n", e);
                if (showErrorMessage)
                {
                    const MessageBoxImage error = MessageBoxImage.Error;
                    FGMessageBox.Show(DatabaseHelper. GetDbUnknownError(), null, MessageBoxButton.OK, error, MessageBoxResult.OK);
                }
            }
        }

        private static string EscapeSqlString(string value)
        {
            if (value == null)
                return null;
            // Backslashes are doubled before quotes are escaped, so the added escape characters
            // are not doubled again: O'Ne\il becomes O\'Ne\\il.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Creates a list of <see cref="DatabaseInfo"/> objects for all found databases to which the connection has access.
        /// </summary>
        /// <param name="reader">Reader over the database names.</param>
        /// <returns>Returns the creates list. Empty if there are no databases.</returns>
        private static List<DatabaseInfo> GetDatabaseList(DataReaderWrapper reader)
        {
            List<DatabaseInfo> databases = new List<DatabaseInfo>();

            while (reader.Read())
            {
                // Column 0 of each row holds the database name.
                DatabaseInfo info = new DatabaseInfo(reader.GetValue(0).ToString());
                // Names rejected by SimpleHelper.IsValidDatabaseName are treated as system
                // databases, and CheckSingleFeederDatabases later skips them.
                info.IsSystemDatabase = !SimpleHelper.IsValidDatabaseName(info.Name);
                databases.Add(info);
            }
            return databases;
        }

        /// <summary>
        /// Returns all global system settings.
        /// Returns a dictionary with key-value pairs, where the key is one of the entries of MySqlDSetting and
        /// the value is the corresponding value of this system parameter.
        /// </summary>
        /// <param name="names">Names of the variables</param>
        /// <returns>Dictionary of settings</returns>
        public Dictionary<MySqlDSetting, string> GetGlobalVariables(IEnumerable<MySqlDSetting> names)
        {
            // An empty sequence returns an empty dictionary without a query, so no IN list with a
            // single empty name is sent.
            if (names.Count() > 0)
            {
                List<object[]> rows;
                // Enum values are joined by their names into a quoted list: members A and B give
                // IN ('A','B').
                connector.ExecuteSql(String.Format("SHOW GLOBAL VARIABLES WHERE Variable_name IN ('{0}');",
                                                  string.Join("','", names.ToArray())),
                    out rows);
                // Each returned row maps its name column back to the enum member of that name,
                // with the value column kept as a string.
                return rows.ToDictionary(
                    o => (MySqlDSetting)Enum.Parse(typeof(MySqlDSetting), o[0] as string),
                    o => o[1] as string);
            }
            else return new Dictionary<MySqlDSetting, string>();
        }
    }
}

/*
 * Reads language rows from tbl_languages, either as a short-id-to-name dictionary or as
 * LanguageWrapper objects that also carry a culture and a base-language flag. Static overloads
 * open their own MySQL connection from the five connection settings, while instance overloads run
 * the same queries through the connector given to the constructor. Every path ends in one of two
 * private or static reader loops, so the column order of each query must match the indexes those
 * loops read.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace SingleFeeder
{
    public class LanguageCommandsShared
    {
        /// <summary>
        /// Two columns, read by index 0 (short id) and 1 (name) in the dictionary loop.
        /// </summary>
        const string getAllLanguagesQuery = "SELECT id_languages_short, languages FROM tbl_languages";
		/// <summary>
		/// The left join adds the settings row's base_languages_short_id only where it equals the
		/// language's id, so column 3 is non-NULL just for base languages; a language matched by
		/// several settings rows comes back once per match.
		/// </summary>
		const string getAllLanguagesAdvancedQuery = @"
        SELECT id_languages_short, languages, lcid, base_languages_short_id
        FROM
        tbl_languages
        LEFT OUTER JOIN
        tbl_database_settings
        ON
        id_languages_short = base_languages_short_id
        ";

        /// <summary>
        /// Used only by the instance overloads; the static overloads build their own connection.
        /// </summary>
        IDatabaseConnector connector;

        public LanguageCommandsShared(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// The connection, command and reader are all disposed when this returns, so the list must
        /// be fully built inside the reader loop.
        /// </summary>
        public static List<LanguageWrapper> GetAllLanguages(string dbServer, string dbPort, string dbUser, string dbPassword, string dbName)
        {
            using (var conn = MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(dbServer, dbPort, dbUser, dbPassword, dbName)))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = getAllLanguagesAdvancedQuery;
                    using (var reader = new DataReaderWrapper(cmd))
                    {
                        return GetAllLanguages(reader);
                    }
                }
            }
        }

        /// <summary>
        /// The dictionary is created before the connection opens, so the caller gets an empty,
        /// non-null dictionary even when the loop adds nothing.
        /// </summary>
        public static int GetAllLanguages(string dbServer, string dbPort, string dbUser, string dbPassword, string dbName,
                                            out Dictionary<string, string> languages)
        {
            languages = new Dictionary<string, string>();

            using (var conn = MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(dbServer, dbPort, dbUser, dbPassword, dbName)))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = getAllLanguagesQuery;
                    using (var reader = new DataReaderWrapper(cmd))
                    {
                        return GetAllLanguages(reader, languages);
                    }
                }
            }
        }

        public int GetAllLanguages(out Dictionary<string, string> languages)
        {
            languages = new Dictionary<string, string>();

            using (var reader = connector.ExecuteReader(getAllLanguagesQuery))
            {
                return GetAllLanguages(reader, languages);
            }
        }

        /// <summary>
        /// Returns -1 for a null reader and 0 otherwise; Dictionary.Add throws if two rows share a
        /// short id.
        /// </summary>
        private static int GetAllLanguages(DataReaderWrapper reader, Dictionary<string, string> languages)
        {
            if (reader == null)
                return -1;

            while (reader.Read())
            {
                languages.Add(reader.GetString(0), reader.GetString(1));
            }
            return 0;
        }

        public List<LanguageWrapper> GetAllLanguages()
        {
            using (var reader = connector.ExecuteReader(getAllLanguagesAdvancedQuery))
            {
                return GetAllLanguages(reader);
            }
        }

        /// <summary>
        /// A null reader yields an empty list rather than null, so callers can always iterate the
        /// result.
        /// </summary>
        public static List<LanguageWrapper> GetAllLanguages(DataReaderWrapper reader)
        {
            var languages = new List<LanguageWrapper>();

            if (reader == null)
                return languages;

            while (reader.Read())
            {
                // IsBaseLanguage comes from the joined settings column: non-NULL means some
                // settings row names this language as its base.
                var l = new LanguageWrapper
                {
                    LanguageShort = reader.GetString(0),
                    LanguageLong = reader.GetString(1),
                    IsBaseLanguage = !reader.IsDBNull(3)
                };
                // Only a boxed int passes the "as int?" test; DBNull or any other numeric type
                // leaves lcid null, and Culture stays unset.
                int? lcid = reader.GetValue(2) as int?;
                if (lcid != null && lcid > 0)
                {
                    // CultureInfo throws for an unknown culture id; the error is printed and the
                    // language is still added without a culture.
                    try { l.Culture = new CultureInfo((int)lcid); }
                    catch (Exception ex)
                    {
                        Console.WriteLine("language {0}: Invalid lcid {1}. Details:\r\n{2}\r\n", l.LanguageShort, lcid, ex);
                    }
                }
                languages.Add(l);
            }
            return languages;
        }
    }
}

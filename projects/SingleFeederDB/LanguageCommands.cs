/*
 * Reads and writes the language table and the per-language data tied to it: blacklist entries,
 * separators, quotation marks and FrameMaker language rows. Every statement is built as SQL text
 * and handed to the injected DatabaseCommands object. Most values are bound as named parameters
 * created through MySqlWrapper, but some language codes are spliced into quoted literals after
 * EscapeLiteral has doubled their backslashes and single quotes. Deleting a language is a chain of
 * steps: statuses through StatusCommands, then quotation marks, separators and blacklist entries,
 * and only then the language row, each step running only if the previous one reported success.
 * Several listing methods can widen their language filter so that rows stored under the code 'uni'
 * are returned as well.
 */
namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Keeps no cached data of its own, so every call goes to the database through dbCommands. The
    /// list queries that are delegated go to a LanguageCommandsShared built on that same dbCommands
    /// instance.
    /// </summary>
    internal class LanguageCommands
    {
        /// <summary>
        /// These names appear both in the SQL text and in the DbParameter objects built by
        /// GetLanguageLongParameter and GetLanguageShortParameter, so the placeholder in a
        /// statement must match them exactly for the value to be bound.
        /// </summary>
        private const string langParamName = "@lang";
        private const string langShortParamName = "@langShort";

        private DatabaseCommands dbCommands;
        private StatusCommands status;
        private LanguageCommandsShared shared;

        /// <summary>
        /// Shared ref target for the delete and quotation-mark statements whose result value is not
        /// read here. Because it is a single field for the whole instance, its content after a call
        /// reflects only the most recent such call.
        /// </summary>
        private int result42 = 42;

        /// <summary>
        /// Both collaborators are stored as given. DeleteLanguage needs status so it can remove a
        /// language's statuses before the language row itself.
        /// </summary>
        internal LanguageCommands(DatabaseCommands dbCommands, StatusCommands status)
        {
            this.dbCommands = dbCommands;
            this.status = status;
            this.shared = new LanguageCommandsShared(dbCommands);
        }

        #region Language

        /// <summary>
        /// Each row comes back as an object array holding the short code, the long name and the
        /// FrameMaker language id, in that column order.
        /// </summary>
        internal int GetAllLanguages(out List<object[]> languageListShortAndLongAndFramemaker)
        {
            return this.dbCommands.ExecuteSql("SELECT id_languages_short, languages, framemaker_language_id FROM tbl_languages", out languageListShortAndLongAndFramemaker);
        }

        /// <summary>
        /// Appends to the caller's lists rather than replacing them, so any entries already present
        /// stay, and index i in both lists comes from the same row. Returns -1 when no reader could
        /// be obtained and 0 otherwise, including for an empty table.
        /// </summary>
        internal int GetAllLanguages(ref List<string> languagesShort, ref List<string> languagesLong)
        {
            using (DataReaderWrapper reader = dbCommands.ExecuteReader("SELECT id_languages_short, languages FROM tbl_languages"))
            {
                if (reader == null) return -1;

                while (reader.Read())
                {
                    languagesShort.Add(reader.GetString(0));
                    languagesLong.Add(reader.GetString(1));
                }
            }

            return 0;
        }

        /// <summary>
        /// This overload and the list-returning one below pass straight through to
        /// LanguageCommandsShared.
        /// </summary>
        internal int GetAllLanguages(out Dictionary<string, string> languages)
        {
            return this.shared.GetAllLanguages(out languages);
        }

        internal List<LanguageWrapper> GetAllLanguages()
        {
            return this.shared.GetAllLanguages();
        }

        /// <summary>
        /// Fills a fresh list from column 0 of each row. The status returned by ExecuteSql is not
        /// checked, so the caller sees only the list it filled.
        /// </summary>
        internal List<string> GetAllLanguagesShort()
        {
            List<string> languagesShort = new List<string>();

            this.dbCommands.ExecuteSql("SELECT id_languages_short FROM tbl_languages", 0, ref languagesShort);

            return languagesShort;
        }

        internal List<string> GetAllLanguagesLong()
        {
            List<string> languages = new List<string>();

            this.dbCommands.ExecuteSql("SELECT languages FROM tbl_languages", 0, ref languages);

            return languages;
        }

        /// <summary>
        /// The INNER JOIN has no ON condition, so every language is paired with every language,
        /// itself included. With English and German in the table, the four values are
        /// English-English, English-German, German-English and German-German.
        /// </summary>
        internal List<string> GetAllLanguagesLongCombined()
        {
            List<string> languages = new List<string>();

            this.dbCommands.ExecuteSql(@"SELECT CONCAT(l1.languages, '-', l2.languages) FROM
                                    tbl_languages l1
                                    INNER JOIN
                                    tbl_languages l2", 0, ref languages);
            return languages;
        }

        /// <summary>
        /// The long name goes through EncodeString before binding, the same transformation
        /// AddLanguage applies when it inserts the name. Returns null when no row matches or when
        /// the scalar is not a string.
        /// </summary>
        internal string GetLanguageShort(string languageLong)
        {
            return this.dbCommands.ExecuteScalar(
                $"SELECT id_languages_short FROM tbl_languages WHERE languages = {langParamName}", GetLanguageLongParameter(languageLong).GetArray()) as string;
        }

        /// <summary>
        /// Unlike GetLanguageShort, the code is placed inside a quoted literal after EscapeLiteral,
        /// so a code d'x is written as 'd''x'.
        /// </summary>
        internal string GetLanguageLong(string languageShort)
        {
            string result;

            dbCommands.ExecuteSql(string.Format("SELECT languages FROM tbl_languages WHERE id_languages_short = '{0}'", EscapeLiteral(languageShort)), 0, out result);

            return result;
        }

        /// <summary>
        /// The long name is encoded and the short code is bound as it is. The local result serves
        /// only as the ref target, and the method returns the bool from ExecuteNonQueryWithParams.
        /// </summary>
        internal bool AddLanguage(string languageLong, string languageShort)
        {
            int result = 42;
            return dbCommands.ExecuteNonQueryWithParams(
                $"INSERT INTO tbl_languages (languages, id_languages_short) Values({langParamName}, {langShortParamName})",
                new[] { GetLanguageLongParameter(languageLong), GetLanguageShortParameter(languageShort) },
                ref result);
        }

        /// <summary>
        /// Applies EncodeString so that names stored by AddLanguage and names used in lookups share
        /// one form.
        /// </summary>
        private static DbParameter GetLanguageLongParameter(string languageLong)
        {
            return MySqlWrapper.CreateParameter(langParamName, languageLong.EncodeString());
        }

        /// <summary>
        /// A null code is bound as DBNull.Value. In a WHERE clause that compares with =, a NULL
        /// value matches no row.
        /// </summary>
        private static DbParameter GetLanguageShortParameter(string languageShort)
        {
            return MySqlWrapper.CreateParameter(langShortParamName, (object)languageShort ?? DBNull.Value);
        }

        /// <summary>
        /// Order matters here, because dependent rows are removed before the tbl_languages row. The
        /// &amp;&amp; chain stops at the first step that returns false, which leaves the language
        /// row and the later dependent rows in place; deletions that already ran are not undone by
        /// this method.
        /// </summary>
        internal bool DeleteLanguage(string languageShort)
        {
            int result = 42;
            return this.status.DeleteStatusesWithLanguage(languageShort)
                && this.DeleteQuotationMarks(languageShort)
                && this.DeleteSeperators(languageShort)
                && this.DeleteBlackListEntries(languageShort)
                && dbCommands.ExecuteNonQueryWithParam(string.Format("DELETE FROM tbl_languages WHERE id_languages_short = {0}", langShortParamName), GetLanguageShortParameter(languageShort), ref result);
        }

        internal bool LanguageInUse(string langShort)
        {
            var existingCountOrNull = this.dbCommands.ExecuteScalar(@"SELECT(SELECT count(*) FROM tbl_span WHERE languages_short_id = @langShort)
                                            + (SELECT count(*) FROM tbl_picture_set WHERE languages_short_id = @langShort)
                                            + (SELECT count(*) FROM tbl_externesdocument WHERE language_short_id = @langShort)
                                            + (SELECT count(*) FROM tbl_variable_value_translation WHERE languages_short_id = @langShort)", GetLanguageShortParameter(langShort).GetArray()) as long?;

            return !existingCountOrNull.HasValue || existingCountOrNull.Value > 0; // fail safe: when db communication fails assume deletion risky
        }

        /// <summary>
        /// Returns 0 when no row matches, when LCID is NULL, or when the scalar is not an int,
        /// because GetValueOrDefault turns a null int? into 0.
        /// </summary>
        internal int GetLanguageLCID(string langshort)
        {
            int? lcidOrNull = this.dbCommands.ExecuteScalar("SELECT LCID from tbl_languages WHERE id_languages_short = @langShort", GetLanguageShortParameter(langshort).GetArray()) as int?;
            return lcidOrNull.GetValueOrDefault();
        }

        /// <summary>
        /// Returns null when no row matches or when the scalar is not a string.
        /// </summary>
        internal string GetLanguageShortByLCID(int lcid)
        {
            return this.dbCommands.ExecuteScalar("SELECT id_languages_short from tbl_languages WHERE LCID = {0}", lcid) as string;
        }

        /// <summary>
        /// Accepts only an int, null or DBNull, and both null and DBNull clear the LCID. Any other
        /// type, such as a long or the string "1031", builds no parameter, so the method returns
        /// false without touching the database.
        /// </summary>
        internal bool UpdateLanguageLCID(string languageShort, object lcid)
        {
            string paramName = "@newLCID";
            DbParameter parameter = null;
            if (lcid is int)
            {
                parameter = MySqlWrapper.CreateParameter(paramName, lcid);
            }
            else if (lcid is DBNull || lcid == null)
            {
                parameter = MySqlWrapper.CreateParameter(paramName, DBNull.Value);
            }

            if (parameter != null)
            {
                int result = 0;
                return dbCommands.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_languages SET LCID = {1} WHERE id_languages_short = {0}", langShortParamName, paramName), new[] { parameter, GetLanguageShortParameter(languageShort) }, ref result);
            }
            return false;
        }

        /// <summary>
        /// Writes the code into the settings row whose id_database equals
        /// dbCommands.GetDatabaseId(false), which is embedded in the SQL as a quoted literal. The
        /// console line is printed before the update runs, whatever its outcome.
        /// </summary>
        internal bool SetAsBaseLanguage(string languageShort)
        {
            int result = 42;
            Console.WriteLine("Trying to set base language '{0}'", languageShort);
            return dbCommands.ExecuteNonQueryWithParam(string.Format("UPDATE tbl_database_settings SET base_languages_short_id = {0} WHERE id_database = '{1}'", langShortParamName, dbCommands.GetDatabaseId(false)), GetLanguageShortParameter(languageShort), ref result);
        }

        #endregion // Language

        #region FrameMakerLanguage

        /// <summary>
        /// Adds all existing framemaker languages
        /// </summary>
        internal bool AddFramemakerLanguages()
        {
            // Inserts 38 rows with order_by running from 1 to 38 in the listed order, because the
            // post-increment hands 1 to the first call. The first failed insert stops the chain,
            // so earlier rows stay and later ones are never tried. Most ids are
            // MIFLanguageConstant member names, while German, SwissGerman and Dutch are written as
            // plain strings.
            int orderBy = 1;
            if (AddFramemakerLanguage(MIFLanguageConstant.USEnglish.ToString(), "American English", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.UKEnglish.ToString(), "British English", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.NewGerman.ToString(), "Deutsch (neu)", orderBy++)
                && AddFramemakerLanguage("German", "Deutsch", orderBy++)
                && AddFramemakerLanguage("SwissGerman", "Schweizerdeutsch", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.NewSwissGerman.ToString(), "Schweizerdeutsch (neu)", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.French.ToString(), "Français", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.CanadianFrench.ToString(), "Canadien Français", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Catalan.ToString(), "Catalá", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Czech.ToString(), "Čeština", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Danish.ToString(), "Dansk", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Estonian.ToString(), "eesti", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Spanish.ToString(), "Español", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Croatian.ToString(), "Hrvatski", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Italian.ToString(), "Italiano", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Korean.ToString(), "Korean", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Latvian.ToString(), "latviešu", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Lithuanian.ToString(), "lietuvi", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Hungarian.ToString(), "magyar", orderBy++)
                && AddFramemakerLanguage("Dutch", "Nederlands", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.NewDutch.ToString(), "Nederlands (nieuw)", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Japanese.ToString(), "Nihongo", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Norwegian.ToString(), "Norsk", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Nynorsk.ToString(), "Nynorsk", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Polish.ToString(), "polski", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Portuguese.ToString(), "Português", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Brazilian.ToString(), "Português do Brasil", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Romanian.ToString(), "Română", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Slovak.ToString(), "Slovenčina", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Slovenian.ToString(), "Slovenščina", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Finnish.ToString(), "Suomi", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Swedish.ToString(), "Svenska", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.TraditionalChinese.ToString(), "Traditional Chinese", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.SimplifiedChinese.ToString(), "Simplified Chinese", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Turkish.ToString(), "Türkçe", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Greek.ToString(), "Ελληνικά", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Bulgarian.ToString(), "Български", orderBy++)
                && AddFramemakerLanguage(MIFLanguageConstant.Russian.ToString(), "Русский", orderBy++))
                return true;
            return false;
        }

        /// <summary>
        /// The INSERT names no columns, so the values fill the table's columns in order: id,
        /// description, then the order number. The order number is an int formatted straight into
        /// the SQL text, so it appears there as a bare number.
        /// </summary>
        private bool AddFramemakerLanguage(string languageId, string description, int orderBy)
        {
            int result = 0;
            return dbCommands.ExecuteNonQueryWithParams(
                string.Format(@"INSERT INTO tbl_framemaker_language VALUES (@languageId, @description, {0});",
                    orderBy),
                new[] {
                    MySqlWrapper.CreateParameter("@languageId", languageId.EncodeString()),
                    MySqlWrapper.CreateParameter("@description", description.EncodeString()) },
                ref result);
        }

        /// <summary>
        /// Works like UpdateLanguageLCID, but for string ids, which are encoded before binding.
        /// Null or DBNull clears the column, and any other type returns false without running a
        /// statement.
        /// </summary>
        internal bool UpdateFramemakerLanguageId(string languageShort, object newFramemakerlanguageId)
        {
            string paramName = "@newFramemakerlanguageId";
            DbParameter parameter = null;
            if (newFramemakerlanguageId is string)
            {
                parameter = MySqlWrapper.CreateParameter(paramName, ((string)newFramemakerlanguageId).EncodeString());
            }
            else if (newFramemakerlanguageId is DBNull || newFramemakerlanguageId == null)
            {
                parameter = MySqlWrapper.CreateParameter(paramName, DBNull.Value);
            }

            if (parameter != null)
            {
                int result = 0;
                return dbCommands.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_languages SET framemaker_language_id = {1} WHERE id_languages_short = {0}", langShortParamName, paramName), new[] { parameter, GetLanguageShortParameter(languageShort) }, ref result);
            }
            return false;
        }

        /// <summary>
        /// Rows are sorted by order_by, so the sequence used in AddFramemakerLanguages becomes the
        /// order returned here.
        /// </summary>
        internal int GetFramemakerLanguages(out List<object[]> LanguageCodesAndDescriptions)
        {
            return dbCommands.ExecuteSql("SELECT id_framemaker_language, description FROM tbl_framemaker_language ORDER BY order_by", out LanguageCodesAndDescriptions);
        }

        #endregion // FramemakerLanguage

        /// <summary>
        /// Unboxes the COUNT result as a long and then narrows it to int. The scalar must therefore
        /// arrive as a boxed long, because unboxing to long accepts no other type.
        /// </summary>
        internal int GetFramemakerLanguageCount()
        {
            return (int)(long)dbCommands.ExecuteScalar(
                "SELECT COUNT(id_framemaker_language) FROM tbl_framemaker_language",
                (DbParameter[])null);
        }

        #region BlackList

        /// <summary>
        /// Returns the first matching id, 0 when no row matches, and -1 when no reader was
        /// obtained. The early return inside the using block still disposes the reader.
        /// </summary>
        public int GetBlackListEntryId(string entry, string langshort)
        {
            using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParam(
                string.Format("SELECT id_blacklist FROM tbl_blacklist WHERE blacklistEntry = @data AND languages_short_id = '{0}';", EscapeLiteral(langshort)),
                MySqlWrapper.CreateParameter("@data", entry.EncodeString())))
            {
                if (reader == null) return -1;

                while (reader.Read())
                {
                    return reader.GetInt32(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// The filter is escaped first and then, if joinUniversal is set, de becomes uni', 'de,
        /// which inside ('{0}') yields ('uni', 'de'). Sorting compares uppercased text with Ä, Ö, Ü
        /// and ß replaced by A, O, U and S, so Ärger sorts as ARGER.
        /// </summary>
        public List<string> GetBlackListEntries(string langshort, bool joinUniversal)
        {
            List<string> blacklist = new List<string>();

            langshort = EscapeLiteral(langshort);

            if (joinUniversal)
            {
                langshort = string.Format("uni', '{0}", langshort);
            }

            dbCommands.ExecuteSql(
                string.Format("SELECT blacklistEntry FROM tbl_blacklist WHERE languages_short_id IN ('{0}') ORDER BY {1};",
                    langshort, EmbedIntoReplaceUmlauts("blacklistEntry")), 0, ref blacklist);
            return blacklist;
        }

        /// <summary>
        /// Runs the same query as the list overload but also reads the ids. Both output lists keep
        /// the row order, so blacklistEntryIds[i] belongs to blacklistEntries[i], and the (int)
        /// cast requires id_blacklist to come back as a boxed int.
        /// </summary>
        public void GetBlackListEntries(string langshort, bool joinUniversal, out List<int> blacklistEntryIds, out List<string> blacklistEntries)
        {
            langshort = EscapeLiteral(langshort);

            if (joinUniversal)
            {
                langshort = string.Format("uni', '{0}", langshort);
            }

            List<object[]> resultBlacklistEntries;

            dbCommands.ExecuteSql(
                string.Format("SELECT id_blacklist, blacklistEntry FROM tbl_blacklist WHERE languages_short_id IN ('{0}') ORDER BY {1};",
                    langshort, EmbedIntoReplaceUmlauts("blacklistEntry")), out resultBlacklistEntries);

            blacklistEntryIds = new List<int>(resultBlacklistEntries.Select(arr => (int)arr[0]));
            blacklistEntries = new List<string>(resultBlacklistEntries.Select(arr => arr[1].ToString()));
        }

        /// <summary>
        /// UPPER runs innermost, so lowercase umlauts are turned into uppercase ones before the
        /// REPLACE calls map them to plain letters.
        /// </summary>
        private string EmbedIntoReplaceUmlauts(string expression)
        {
            return string.Format("REPLACE(REPLACE(REPLACE(REPLACE(UPPER({0}), 'Ä', 'A'), 'Ö', 'O'), 'Ü', 'U'), 'ß', 'S')", expression);
        }

        /// <summary>
        /// result starts at -1. After a successful call, the value left in result is cast to int
        /// and returned; otherwise the method returns -1.
        /// </summary>
        public int AddBlackListEntry(string entry, string langshort)
        {
            long result = -1;

            if (dbCommands.ExecuteNonQueryWithParam(
                string.Format("INSERT INTO tbl_blacklist (blacklistEntry, languages_short_id) Values(@data, '{0}')", EscapeLiteral(langshort)),
                MySqlWrapper.CreateParameter("@data", entry.EncodeString()), ref result))
                return (int)result;

            return -1;
        }

        /// <summary>
        /// The status returned by ExecuteSql is ignored, so result holds whatever that call wrote
        /// to it.
        /// </summary>
        public int GetBlacklistCount()
        {
            int result;
            dbCommands.ExecuteSql("SELECT COUNT(*) FROM tbl_blacklist", 0, out result);
            return result;
        }

        /// <summary>
        /// Entries are stored encoded, so the new text goes through DatabaseHelper.EncodeString, as
        /// it does in AddBlackListEntry. The id is formatted into {0}.
        /// </summary>
        public int UpdateBlacklistEntry(int blacklistEntryId, string newEntry)
        {
            return this.dbCommands.ExecuteNonQueryFormat(
                    "Update tbl_blacklist SET blacklistEntry = @data WHERE id_blacklist = {0}",
                    "UpdateBlacklistEntry()",
                    DatabaseHelper.EncodeString(newEntry),
                    blacklistEntryId);
        }

        public int DeleteBlackListEntry(int blacklistId)
        {
            return this.dbCommands.ExecuteNonQueryFormat(
                "DELETE FROM tbl_blacklist WHERE id_blacklist = {0}",
                "DeleteBlackListEntry(blacklistId)",
                null,
                blacklistId);
        }

        /// <summary>
        /// Removes every blacklist row for one language, with the code bound as a parameter.
        /// DeleteLanguage calls it as part of its deletion chain.
        /// </summary>
        private bool DeleteBlackListEntries(string langshort)
        {
            return dbCommands.ExecuteNonQueryWithParam(
                string.Format("DELETE FROM tbl_blacklist WHERE languages_short_id = {0}", langShortParamName),
                GetLanguageShortParameter(langshort),
                ref result42);
        }

        #endregion // BlackList

        #region Seperator

        public int GetSeperatorId(string seperator, string langshort = null)
        {
            // Without a language the lookup ignores it, so the same separator text under any
            // language counts as a match.
            using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(
                "SELECT id_seperator FROM tbl_seperator WHERE seperator = @data AND (@lang IS NULL OR languages_short_id = @lang)",
                new[] { MySqlWrapper.CreateParameter("@data", seperator.EncodeString()), MySqlWrapper.CreateParameter("@lang", langshort) }))
            {
                // Follows the same return convention as GetBlackListEntryId: the first id found, 0
                // for no match, and -1 without a reader.
                if (reader == null) return -1;

                while (reader.Read())
                {
                    return reader.GetInt32(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Goes through ExtendLanguageFilter so that 'uni' rows are included on request. Unlike the
        /// blacklist queries it has no ORDER BY, so rows come in the order the database returns
        /// them.
        /// </summary>
        public List<string> GetSeperators(string langshort, bool joinUniversal)
        {
            List<string> seperators = new List<string>();

            langshort = ExtendLanguageFilter(langshort, joinUniversal);

            dbCommands.ExecuteSql(
                string.Format("SELECT seperator FROM tbl_seperator WHERE languages_short_id IN ('{0}');", langshort), 0, ref seperators);
            return seperators;
        }

        /// <summary>
        /// Both output lists keep the row order, so seperatorIds[i] belongs to seperators[i].
        /// </summary>
        public void GetSeperators(string langshort, bool joinUniversal, out List<int> seperatorIds, out List<string> seperators)
        {
            langshort = ExtendLanguageFilter(langshort, joinUniversal);

            List<object[]> resultSeperators;

            dbCommands.ExecuteSql(
                string.Format("SELECT id_seperator, seperator FROM tbl_seperator WHERE languages_short_id IN ('{0}');", langshort), out resultSeperators);

            seperatorIds = new List<int>(resultSeperators.Select(arr => (int)arr[0]));
            seperators = new List<string>(resultSeperators.Select(arr => arr[1].ToString()));
        }

        /// <summary>
        /// Builds a map from id to separator text and, separately, a list of the ids whose
        /// excludedFromSentence value DatabaseHelper.GetBoolean reads as true. ToDictionary
        /// requires the ids to be distinct.
        /// </summary>
        public void GetSeperators(string langshort, bool joinUniversal, out Dictionary<int, string> seperators, out List<int> idsExcludedFromSentence)
        {
            langshort = ExtendLanguageFilter(langshort, joinUniversal);

            List<object[]> result;

            dbCommands.ExecuteSql(
                string.Format("SELECT id_seperator, seperator, excludedFromSentence FROM tbl_seperator WHERE languages_short_id IN ('{0}');", langshort), out result);

            seperators = result.ToDictionary(o => (int)o[0], o => (string)o[1]);
            idsExcludedFromSentence = result.Where(o => DatabaseHelper.GetBoolean(o[2])).Select(o => (int)o[0]).ToList();
        }

        /// <summary>
        /// Shared by the separator queries. With joinUniversal false, fr stays fr and the query
        /// filter becomes ('fr').
        /// </summary>
        private static string ExtendLanguageFilter(string langshort, bool joinUniversal)
        {
            langshort = EscapeLiteral(langshort);

            if (joinUniversal)
            {
                langshort = string.Format("uni', '{0}", langshort);
            }

            return langshort;
        }

        /// <summary>
        /// Doubles every backslash and single quote for use inside a '...' literal, so a'b\c
        /// becomes a''b\\c. A null value is returned as null, which string.Format renders as empty
        /// text.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Succeeds only when ExecuteSql returns 1. The flag is true for a boxed sbyte equal to 1
        /// or a boxed true, and false for any other value, DBNull included.
        /// </summary>
        public bool GetSeperator(int seperatorId, out string seperator, out bool excludedFromSentence)
        {
            object[] seperatorInformation;
            if (1 == dbCommands.ExecuteSql(string.Format("SELECT seperator, excludedFromSentence FROM tbl_seperator WHERE id_seperator = {0}", seperatorId), out seperatorInformation))
            {
                seperator = seperatorInformation[0] as string;
                excludedFromSentence = (seperatorInformation[1] is sbyte) && (sbyte)seperatorInformation[1] == 1
                    || seperatorInformation[1] is bool && (bool)seperatorInformation[1];
                return true;
            }
            else
            {
                seperator = null;
                excludedFromSentence = false;
                return false;
            }
        }

        public int GetSeperatorCount()
        {
            int result;
            dbCommands.ExecuteSql("SELECT COUNT(*) FROM tbl_seperator", 0, out result);
            return result;
        }

        /// <summary>
        /// A null or empty array counts as success and makes no database call. All entries are
        /// grouped under one language key, and InsertDictionary receives languages_short_id and
        /// seperator as the two column names.
        /// </summary>
        public bool AddSeperators(string langshort, string[] seperators)
        {
            if (seperators == null || seperators.Length == 0) return true;

            Dictionary<string, string[]> seperatorFieldAndEntries = new Dictionary<string, string[]>();

            seperatorFieldAndEntries.Add(langshort, seperators);

            return dbCommands.InsertDictionary("tbl_seperator", "languages_short_id", "seperator", seperatorFieldAndEntries);
        }

        /// <summary>
        /// Has the same shape as AddSeperators but targets tbl_blacklist and its blacklistEntry
        /// column.
        /// </summary>
        public bool AddBlacklist(string langshort, string[] blacklist)
        {
            if (blacklist == null || blacklist.Length == 0) return true;

            Dictionary<string, string[]> seperatorFieldAndEntries = new Dictionary<string, string[]>();

            seperatorFieldAndEntries.Add(langshort, blacklist);

            return dbCommands.InsertDictionary("tbl_blacklist", "languages_short_id", "blacklistEntry", seperatorFieldAndEntries);
        }

        public int AddSeperator(string separator, string langshort, bool excludedFromSentence)
        {
            // An existing separator with the same text in this language is reused, and no new
            // row is written.
            int existingSeperatorId = GetSeperatorId(separator, langshort);

            // GetSeperatorId returns 0 for no match and -1 without a reader, and neither value
            // passes this check, so both fall through to an insert.
            if (existingSeperatorId > 0) return existingSeperatorId;
            long result = -1;

            // Convert.ToSByte writes the flag as the literal '0' or '1', a form GetSeperator reads
            // back as an sbyte or a bool.
            if (dbCommands.ExecuteNonQueryWithParam(
                string.Format("INSERT INTO tbl_seperator (seperator, languages_short_id, excludedFromSentence) Values(@data, '{0}', '{1}')", EscapeLiteral(langshort), Convert.ToSByte(excludedFromSentence)),
                MySqlWrapper.CreateParameter("@data", separator.EncodeString()), ref result))
                return (int)result;

            return -1;
        }

        /// <summary>
        /// The new text is encoded, and the flag is formatted into {1} as 0 or 1, the same form
        /// AddSeperator stores.
        /// </summary>
        public int UpdateSeperator(int seperatorId, string newSeperator, bool excludedFromSentence)
        {
            return this.dbCommands.ExecuteNonQueryFormat(
                    "Update tbl_seperator SET seperator = @data, excludedFromSentence = {1} WHERE id_seperator = {0}",
                    "UpdateSeperator()",
                    DatabaseHelper.EncodeString(newSeperator),
                    seperatorId, Convert.ToSByte(excludedFromSentence));
        }

        public int DeleteSeperator(int seperatorId)
        {
            return this.dbCommands.ExecuteNonQueryFormat(
                "DELETE FROM tbl_seperator WHERE id_seperator = {0}",
                "DeleteSeperator(seperatorId)",
                null,
                seperatorId);
        }

        private bool DeleteSeperators(string langshort)
        {
            return dbCommands.ExecuteNonQueryWithParam(
                string.Format("DELETE FROM tbl_seperator WHERE languages_short_id = {0}", langShortParamName),
                GetLanguageShortParameter(langshort),
                ref result42);
        }

        #endregion // Seperator

        #region QuotationMarks

        /// <summary>
        /// Inserts one tbl_quotation_marks row per language in defaultQuotationMarks and stops at
        /// the first failure. With the current table that means a single row for en.
        /// </summary>
        internal bool AddDefaultQuotationMarks()
        {
            foreach (var langmarks in defaultQuotationMarks)
            {
                if (!this.AddQuotationMarks(langmarks.Key, langmarks.Value))
                {
                    return false;
                }
            }

            return true;
        }

        internal bool UpdateQuotationMarks(string languagesShortId, Dictionary<Enum, string> quotationMarks)
        {
            return this.dbCommands.ExecuteNonQueryWithParams(
                string.Format("UPDATE tbl_quotation_marks SET {0} WHERE languages_short_id = {1}",
                    this.GetAssignmentsParameterNameToField(quotationMarks), langShortParamName),
                this.GetQuotationMarkParams(quotationMarks).Concat(new[] { GetLanguageShortParameter(languagesShortId) }).ToArray(),
                ref this.result42);
        }

        private bool DeleteQuotationMarks(string languagesShortId)
        {
            return dbCommands.ExecuteNonQueryWithParam(
                string.Format("DELETE FROM tbl_quotation_marks WHERE languages_short_id = {0}", langShortParamName),
                GetLanguageShortParameter(languagesShortId),
                ref result42);
        }

        internal bool AddQuotationMarks(string languagesShortId, Dictionary<Enum, string> quotationMarks)
        {
            return this.dbCommands.ExecuteNonQueryWithParams(
                 string.Format("INSERT INTO tbl_quotation_marks({0}, languages_short_id) VALUES({1}, {2})",
                     this.JoinKeys(quotationMarks),
                     this.JoinKeys(quotationMarks, asParameterNames: true),
                     langShortParamName),
                 this.GetQuotationMarkParams(quotationMarks).Concat(new[] { GetLanguageShortParameter(languagesShortId) }).ToArray(),
                 ref result42);
        }

        internal int GetQuotationMarkCount()
        {
            // Unboxes the count as a long before narrowing it to int, so the scalar must arrive as
            // a boxed long.
            return (int)(long)dbCommands.ExecuteScalar(
                "SELECT COUNT(languages_short_id) FROM tbl_quotation_marks",
                (DbParameter[])null);
        }

        /// <summary>
        /// Selects one column per QuotationMarkType member, but only the first four are mapped, so
        /// the enum needs at least four members. An empty dictionary is returned when result stays
        /// null, and cells that are not strings become null values.
        /// </summary>
        internal Dictionary<Enum, string> GetQuotationMarks(string languagesShortId)
        {
            List<QuotationMarkType> types = Enum.GetValues(typeof(QuotationMarkType)).OfType<QuotationMarkType>().ToList();

            object[] result;

            this.dbCommands.ExecuteSql(
                string.Format("SELECT {0} FROM tbl_quotation_marks WHERE languages_short_id = '{1}'",
                    types.CommaSeperated(), EscapeLiteral(languagesShortId)),
                out result);

            return result != null
                ? Enumerable.Range(0, 4).Select(i => new KeyValuePair<Enum, string>(types[i], result[i] as string)).ToDictionary()
                : new Dictionary<Enum, string>();
        }

        /// <summary>
        /// Each value is encoded and bound under @ followed by the enum member name, the same name
        /// GetParameterName produces for the SQL text.
        /// </summary>
        private DbParameter[] GetQuotationMarkParams(Dictionary<Enum, string> quotationMarks)
        {
            return quotationMarks
                .Select(pair => MySqlWrapper.CreateParameter(
                    this.GetParameterName(pair.Key),
                    pair.Value.EncodeString()))
                .ToArray();
        }

        /// <summary>
        /// With asParameterNames the keys become @-names; otherwise the bare member names are used
        /// as column names.
        /// </summary>
        private string JoinKeys(Dictionary<Enum, string> quotationMarks, bool asParameterNames = false)
        {
            return string.Join(", ", quotationMarks.Select(pair => asParameterNames ? this.GetParameterName(pair.Key) : pair.Key.ToString()).ToArray());
        }

        private string GetAssignmentsParameterNameToField(Dictionary<Enum, string> quotationMarks)
        {
            return string.Join(", ", quotationMarks
                .Select((pair) => string.Format("{0} = @{0}", pair.Key.ToString()))
                .ToArray());
        }

        private string GetParameterName(Enum type)
        {
            return '@' + type.ToString();
        }

        /// <summary>
        /// Only en has defaults here, holding the four curly primary and secondary marks, and
        /// AddDefaultQuotationMarks inserts exactly these.
        /// </summary>
        private static Dictionary<string, Dictionary<Enum, string>> defaultQuotationMarks =
            new Dictionary<string, Dictionary<Enum, string>>
            {
                {
                    "en",
                    new Dictionary<Enum, string>
                    {
                        {QuotationMarkType.PrimaryStart, "“" },
                        {QuotationMarkType.PrimaryEnd, "”" },
                        {QuotationMarkType.SecondaryStart, "‘" },
                        {QuotationMarkType.SecondaryEnd, "’" }
                    }
                }
            };

        #endregion // Quotation marks

        private enum Field
        {
            created_on, 
            modified_on
        }
    }
}

// The missing StatisticCommandsShared, written from its names and callers: the statistics of
// documents, spans and translation units, those of the whole database (tbl_database_statistics),
// the statistic records (tbl_statistic), and the licence settings (tbl_database_settings) that
// the usage is measured against (UCLicenseWarning, NumberWindow, NumbersValidator).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace SingleFeeder
{
    internal class StatisticCommandsShared
    {
        /// <summary>The characters of a standard page (30 lines of 60), by which pages are counted.</summary>
        internal const int CharactersPerPage = 1800;

        /// <summary>The percentage of a limit from which on a parameter is reported (pre-warning).</summary>
        internal const double WarnLevelPercentage = 90;

        /// <summary>The age in days that LicenseLastUpdatedTime and DbLastUpdatedTime may reach.</summary>
        internal const double MaximumAgeInDays = 365;

        /// <summary>The database statistics are counted anew when they are older than this.</summary>
        internal static readonly TimeSpan MaximumStatisticsAge = TimeSpan.FromDays(1);

        private const string BaseLanguage = "(SELECT base_languages_short_id FROM tbl_database_settings LIMIT 1)";
        private const string LastYear = "DATE_SUB(NOW(), INTERVAL 1 YEAR)";
        private const string TargetLanguageCount = "(SELECT COUNT(*) FROM tbl_languages WHERE id_languages_short <> 'uni' AND id_languages_short <> IFNULL(" + BaseLanguage + ", ''))";

        private IDatabaseConnector connector;
        private ReadDatabaseNodeCommands nodes;

        internal StatisticCommandsShared(IDatabaseConnector connector)
        {
            this.connector = connector;
            this.nodes = new ReadDatabaseNodeCommands(connector);
        }

        #region documents, spans and translation units

        /// <summary>
        /// Wraps a single document id for the array overload below and drops the document-to-module
        /// map that overload also returns.
        /// </summary>
        internal bool GetDocumentSpanAndTranslationIdsMain(int documentId, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId)
        {
            Dictionary<int, HashSet<int>> documentAndModuleIds;
            return GetDocumentSpanAndTranslationIdsMain(new[] { documentId }, tree, includeModules, out allTranslationIdsByDocument, out translationIdsBySpanId, out documentAndModuleIds);
        }

        /// <summary>
        /// The translation units of the documents (with their modules where includeModules is set
        /// for the document tree): their ids by document or module, by the id of their span in the
        /// main language, and the documents and modules by the document asked for.
        /// </summary>
        internal bool GetDocumentSpanAndTranslationIdsMain(int[] documentIds, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId, out Dictionary<int, HashSet<int>> documentAndModuleIds)
        {
            // The outputs are created before any early return, so callers get empty dictionaries
            // rather than null on an empty id array and also on a failed query.
            allTranslationIdsByDocument = new Dictionary<int, List<int>>();
            translationIdsBySpanId = new Dictionary<int, HashSet<int>>();
            documentAndModuleIds = new Dictionary<int, HashSet<int>>();
            if (documentIds.Length == 0)
            {
                return true;
            }
            // With a child tree, the first column selected is the parent document id. Each
            // module's rows then group under the document that was asked for; without one, every
            // document maps to itself.
            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, includeModules);
            // The language filter is appended straight after the join text with AND, so that text
            // has to end inside a condition. Only spans in the main language of the settings row
            // are read.
            using (DataReaderWrapper reader = connector.ExecuteReader(string.Format("SELECT {0}, doc.id_document, parats.translation_id, sp.id_span FROM {1} AND sp.languages_short_id = {2}",
                childTree.HasValue ? "doc.parent_document_id" : "doc.id_document",
                TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, true, documentIds), BaseLanguage)))
            {
                // The connector returns no reader when the query fails, and that is reported as
                // false. The outputs filled so far are then partial.
                if (reader == null)
                {
                    return false;
                }
                while (reader.Read())
                {
                    int documentId = Convert.ToInt32(reader.GetValue(1));
                    int translationId = reader.GetInt32(2);
                    // One row arrives per unit and main span. For example, a document 5 with
                    // module 8 and a child tree yields the entry 5 → {8}, and unit ids are then
                    // filed under 8, not 5.
                    documentAndModuleIds.AddSingle(Convert.ToInt32(reader.GetValue(0)), documentId);
                    allTranslationIdsByDocument.AddSingle(documentId, translationId);
                    translationIdsBySpanId.AddSingle(reader.GetInt32(3), translationId);
                }
            }
            return true;
        }

        /// <summary>
        /// The languages other than the main language that each translation unit has a span in;
        /// where spanLanguages is given, also those of the units of each main span, added to it.
        /// </summary>
        internal bool GetTranslationUnitForeignLanguages(Dictionary<int, HashSet<int>> translationIdsBySpanIdMain, ref Dictionary<int, HashSet<string>> spanLanguages, out Dictionary<int, HashSet<string>> translationSetLanguages)
        {
            translationSetLanguages = new Dictionary<int, HashSet<string>>();
            // The same unit can sit under several main spans, so the ids are made distinct before
            // they go into the IN list. With no ids the query is skipped and the result stays
            // empty.
            int[] translationIds = translationIdsBySpanIdMain.Values.SelectMany(ids => ids).Distinct().ToArray();
            if (translationIds.Length > 0)
            {
                // Only spans whose language differs from the main language are joined. A unit with
                // no such span gets no key at all.
                using (DataReaderWrapper reader = connector.ExecuteReader(string.Format(@"SELECT sts.translation_id, sp.languages_short_id FROM tbl_style_set sts
                    INNER JOIN tbl_span sp ON sp.id_span = sts.span_id AND sp.languages_short_id <> {0}
                    WHERE sts.translation_id IN ({1})", BaseLanguage, translationIds.CommaSeperated())))
                {
                    if (reader == null)
                    {
                        return false;
                    }
                    while (reader.Read())
                    {
                        translationSetLanguages.AddSingle(reader.GetInt32(0), reader.GetString(1));
                    }
                }
            }
            // A null spanLanguages skips the merge. Otherwise the foreign languages of every unit
            // under a main span are added to that span's set, next to anything the caller put
            // there before.
            if (spanLanguages != null)
            {
                foreach (KeyValuePair<int, HashSet<int>> span in translationIdsBySpanIdMain)
                {
                    // The Where skips units with no foreign span, which have no key in
                    // translationSetLanguages and would otherwise make the indexer throw.
                    foreach (int translationId in span.Value.Where(translationSetLanguages.ContainsKey))
                    {
                        foreach (string language in translationSetLanguages[translationId])
                        {
                            spanLanguages.AddSingle(span.Key, language);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The languages in which a translation unit of each span is being translated (its
        /// "translation in progress" status of that language).
        /// </summary>
        internal bool GetSpanLanguagesInProgress(int[] spanIds, out Dictionary<int, HashSet<string>> spanLanguages)
        {
            spanLanguages = new Dictionary<int, HashSet<string>>();
            if (spanIds.Length == 0)
            {
                return true;
            }
            // DISTINCT collapses a span that reaches the same in-progress language through several
            // units or status rows. Spans with no unit in progress get no key.
            using (DataReaderWrapper reader = connector.ExecuteReader(string.Format(@"SELECT DISTINCT sts.span_id, sta.languages_short_id FROM tbl_style_set sts
                INNER JOIN tbl_translation_set_has_tbl_status tssta ON tssta.translation_id = sts.translation_id
                INNER JOIN tbl_status sta ON sta.id_status = tssta.status_id AND sta.translationInProgress = 1
                WHERE sts.span_id IN ({0})", spanIds.CommaSeperated())))
            {
                if (reader == null)
                {
                    return false;
                }
                while (reader.Read())
                {
                    spanLanguages.AddSingle(reader.GetInt32(0), reader.GetString(1));
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the stored character and word counts of the given spans. A null count reads as 0,
        /// and ids with no row are absent from both dictionaries.
        /// </summary>
        internal bool GetSpanStatistics(int[] spanIds, out Dictionary<int, int> spanCharacters, out Dictionary<int, int> spanWords)
        {
            spanCharacters = new Dictionary<int, int>();
            spanWords = new Dictionary<int, int>();
            if (spanIds.Length == 0)
            {
                return true;
            }
            using (DataReaderWrapper reader = connector.ExecuteReader(string.Format("SELECT id_span, IFNULL(characters, 0), IFNULL(words, 0) FROM tbl_span WHERE id_span IN ({0})", spanIds.CommaSeperated())))
            {
                if (reader == null)
                {
                    return false;
                }
                while (reader.Read())
                {
                    // The indexer assignment overwrites rather than adds, so a repeated id cannot
                    // throw here.
                    spanCharacters[reader.GetInt32(0)] = Convert.ToInt32(reader.GetValue(1));
                    spanWords[reader.GetInt32(0)] = Convert.ToInt32(reader.GetValue(2));
                }
            }
            return true;
        }

        #endregion

        #region database statistics

        /// <summary>
        /// Counts the database anew into its one row of tbl_database_statistics: target languages,
        /// documents, spans and pages (of CharactersPerPage characters) of the main language, overall
        /// and of the last year, the translated share, the reuse of translation units.
        /// </summary>
        internal bool UpdateDatabaseStatistics()
        {
            object[] counts;
            // The order of these subselects fixes the indexes of c below. Index 0 is target
            // languages and 1 is new documents. 2 and 3 are the characters and count of new main
            // spans. 4 and 5 are the count and characters of all main spans. 6 is the characters
            // of main spans whose unit also has a span in another language. 7 is the characters of
            // foreign spans of the last year, and 8 and 9 are paragraph-unit links and distinct
            // units. 10 to 12 are all characters, all spans and all documents. Reordering one
            // breaks the mapping.
            if (1 != connector.ExecuteSql(string.Format(@"SELECT {0},
                (SELECT COUNT(*) FROM tbl_document WHERE created_on >= {2}),
                (SELECT IFNULL(SUM(characters), 0) FROM tbl_span WHERE languages_short_id = {1} AND created_on >= {2}),
                (SELECT COUNT(*) FROM tbl_span WHERE languages_short_id = {1} AND created_on >= {2}),
                (SELECT COUNT(*) FROM tbl_span WHERE languages_short_id = {1}),
                (SELECT IFNULL(SUM(characters), 0) FROM tbl_span WHERE languages_short_id = {1}),
                (SELECT IFNULL(SUM(characters), 0) FROM tbl_span sp WHERE languages_short_id = {1} AND EXISTS
                    (SELECT 1 FROM tbl_style_set src INNER JOIN tbl_style_set tg ON tg.translation_id = src.translation_id
                     INNER JOIN tbl_span tgsp ON tgsp.id_span = tg.span_id AND tgsp.languages_short_id <> sp.languages_short_id
                     WHERE src.span_id = sp.id_span)),
                (SELECT IFNULL(SUM(characters), 0) FROM tbl_span WHERE languages_short_id <> {1} AND created_on >= {2}),
                (SELECT COUNT(*) FROM tbl_paragraph_has_tbl_translation_set),
                (SELECT COUNT(DISTINCT translation_id) FROM tbl_paragraph_has_tbl_translation_set),
                (SELECT IFNULL(SUM(characters), 0) FROM tbl_span),
                (SELECT COUNT(*) FROM tbl_span),
                (SELECT COUNT(*) FROM tbl_document)", TargetLanguageCount, BaseLanguage, LastYear), out counts) || counts == null)
            {
                return false;
            }
            // Every count is taken as a double so the page and percentage columns divide without
            // integer truncation. The count columns are cast back to int, or long for the
            // character sum.
            double[] c = counts.Select(Convert.ToDouble).ToArray();
            var values = new Dictionary<TblDatabaseStatisticsColumn, object>
            {
                { TblDatabaseStatisticsColumn.numberOfCurrentTargetlanguages, (int)c[0] },
                { TblDatabaseStatisticsColumn.numberOfNewDocuments_DuringLastYear, (int)c[1] },
                { TblDatabaseStatisticsColumn.characterSumOfNewMainLanguageSpans_DuringLastYear, (long)c[2] },
                { TblDatabaseStatisticsColumn.numberOfNewMainLanguageSpans_DuringLastYear, (int)c[3] },
                { TblDatabaseStatisticsColumn.numberOfMainLanguageSpans_Overall, (int)c[4] },
                { TblDatabaseStatisticsColumn.numberOfNewPages_DuringLastYear, c[2] / CharactersPerPage },
                { TblDatabaseStatisticsColumn.pagesMainLanguage_Overall, c[5] / CharactersPerPage },
                { TblDatabaseStatisticsColumn.pagesMainLanguage_Translated_Overall, c[6] / CharactersPerPage },
                { TblDatabaseStatisticsColumn.translationPercentage, c[5] > 0 ? c[6] * 100 / c[5] : 0 },
                { TblDatabaseStatisticsColumn.publishedPages_DuringLastYear, c[7] / CharactersPerPage },
                { TblDatabaseStatisticsColumn.reusageRate, c[8] > 0 ? (c[8] - c[9]) * 100 / c[8] : 0 },
                { TblDatabaseStatisticsColumn.pages_overall, c[10] / CharactersPerPage },
                { TblDatabaseStatisticsColumn.spanCount_overall, (int)c[11] },
                { TblDatabaseStatisticsColumn.documents_overall, (int)c[12] }
            };
            int rows = 0;
            // Column and parameter names are taken from the enum names, so they must match the
            // table's columns. The fixed id 1 keeps one row. The first run inserts it, and later
            // runs update it and set modified_on, which the age check below reads.
            return connector.ExecuteNonQueryWithParams(string.Format("INSERT INTO tbl_database_statistics (id_database_statistics, {0}) VALUES (1, {1}) ON DUPLICATE KEY UPDATE {2}, modified_on = NOW()",
                string.Join(", ", values.Keys), string.Join(", ", values.Keys.Select(column => "@" + column)), string.Join(", ", values.Keys.Select(column => string.Format("{0} = VALUES({0})", column)))),
                values.Select(pair => MySqlWrapper.CreateParameter("@" + pair.Key, pair.Value)).ToArray(), ref rows);
        }

        internal bool UpdateDatabaseStatisticsIfTooOld()
        {
            // The age is in seconds since the last update, or since creation when the row was
            // never updated. No row gives no value, which forces a count.
            object age = connector.ExecuteScalar("SELECT TIMESTAMPDIFF(SECOND, COALESCE(modified_on, created_on), NOW()) FROM tbl_database_statistics", new DbParameter[0]);
            // Short-circuits. A value of at most 86400 seconds, one day, returns true without
            // counting; a missing or older value recounts and returns that result.
            return (age != null && !(age is DBNull) && Convert.ToDouble(age) <= MaximumStatisticsAge.TotalSeconds) || UpdateDatabaseStatistics();
        }

        internal bool UpdateTargetLanguagesCountInDatabaseStatistics()
        {
            int rows = 0;
            // Refreshes only the language count in row 1. It does not touch modified_on, so it
            // does not make the full statistics look fresh.
            return connector.ExecuteNonQuery(string.Format("INSERT INTO tbl_database_statistics (id_database_statistics, numberOfCurrentTargetlanguages) VALUES (1, {0}) ON DUPLICATE KEY UPDATE numberOfCurrentTargetlanguages = VALUES(numberOfCurrentTargetlanguages)", TargetLanguageCount), ref rows);
        }

        /// <summary>The counted values; empty before the first count.</summary>
        internal Dictionary<TblDatabaseStatisticsColumn, object> GetCurrentValuesFromTblDatabaseStatistics()
        {
            // All rows are flattened into one dictionary. This relies on the table holding only
            // the single row with id 1, since a second row would repeat keys and ToDictionary
            // would throw.
            return nodes.GetAllNodeDetails(typeof(TblDatabaseStatisticsColumn), "tbl_database_statistics").SelectMany(row => row)
                .ToDictionary(pair => (TblDatabaseStatisticsColumn)pair.Key, pair => pair.Value);
        }

        #endregion

        #region statistic records

        internal Dictionary<Enum, object> GetStatisticNode(int statisticId)
        {
            // Reads every TblStatisticColumn of the record with the given id.
            return nodes.GetNode<TblStatisticColumn>(Enum.GetValues(typeof(TblStatisticColumn)), "tbl_statistic", TblStatisticColumn.id_statistic, statisticId);
        }

        internal int UpdateStatistic(int statisticId, int newUserId, DateTime newLastChange)
        {
            int rows = 0;
            // Returns 0 when the statement runs and -1 when it fails. The affected row count is
            // not checked, so an unknown id also gives 0.
            return connector.ExecuteNonQueryWithParams("UPDATE tbl_statistic SET lastchangeuser_id = @userId, lastchange = @lastChange WHERE id_statistic = @id",
                new DbParameter[] { MySqlWrapper.CreateParameter("@userId", newUserId), MySqlWrapper.CreateParameter("@lastChange", newLastChange), MySqlWrapper.CreateParameter("@id", statisticId) }, ref rows) ? 0 : -1;
        }

        internal int DeleteStatistic(int statisticId)
        {
            int rows = 0;
            // Same return convention as UpdateStatistic: 0 when the statement runs, -1 when it
            // fails.
            return connector.ExecuteNonQueryWithParams("DELETE FROM tbl_statistic WHERE id_statistic = @id", MySqlWrapper.CreateParameter("@id", statisticId).GetArray(), ref rows) ? 0 : -1;
        }

        #endregion

        #region licence settings

        /// <summary>Every TblDatabaseSettingsColumn of the settings row (null where none is set); null when it can't be read.</summary>
        internal Dictionary<TblDatabaseSettingsColumn, object> GetLicenceLimitsFromTblDatabaseSettings()
        {
            // Only the first row is used; no rows gives null.
            Dictionary<Enum, object> row = nodes.GetAllNodeDetails(typeof(TblDatabaseSettingsColumn), "tbl_database_settings").FirstOrDefault();
            return row == null ? null : row.ToDictionary(pair => (TblDatabaseSettingsColumn)pair.Key, pair => pair.Value);
        }

        /// <summary>Writes the given columns as they are (null or DBNull clears one), as a licence sets them.</summary>
        internal bool SetLicenseLimits(Dictionary<TblDatabaseSettingsColumn, object> numbers)
        {
            // Nothing to write counts as success and sends no statement.
            if (numbers == null || numbers.Count == 0)
            {
                return true;
            }
            int rows = 0;
            var columns = numbers.Keys.ToList();
            // Parameters are named by position (@p0, @p1, …) and columns are quoted with
            // backticks. Enum names therefore appear only as column names. The UPDATE has no
            // WHERE, so it applies to every settings row.
            return connector.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_database_settings SET {0}", string.Join(", ", columns.Select((column, i) => string.Format("`{0}` = @p{1}", column, i)))),
                columns.Select((column, i) => MySqlWrapper.CreateParameter("@p" + i, numbers[column])).ToArray(), ref rows);
        }

        internal string GetSetting(string column)
        {
            // The as cast gives null for a DBNull or any non-string value, and also when no row
            // exists.
            return connector.ExecuteScalar(string.Format("SELECT {0} FROM tbl_database_settings LIMIT 1", column), new DbParameter[0]) as string;
        }

        internal bool UpdateSetting(string column, string value)
        {
            int rows = 0;
            // Without a WHERE the value is written into every row of tbl_database_settings.
            return connector.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_database_settings SET {0} = @value", column), MySqlWrapper.CreateParameter("@value", value).GetArray(), ref rows);
        }

        /// <summary>
        /// Measures the usage against the limits of the settings: documents (NumberOfNodesWarn),
        /// database size in MB (DbFileLimitWarn), age in days of the licence and database dates
        /// against MaximumAgeInDays, target languages (NumberOfLanguagesWarn); languagesOnly the
        /// last alone. A parameter is reported from WarnLevelPercentage of its limit on. A limit
        /// that is not set is 0 and a date that is not set is as old as allowed, so both count as
        /// reached. error only when the settings or the usage can't be read.
        /// </summary>
        internal bool IsWarnLevelReached(bool languagesOnly, out bool error, out bool hundredPercentReached, out List<ParameterWithWarnlevel> parameterList)
        {
            hundredPercentReached = false;
            parameterList = new List<ParameterWithWarnlevel>();
            Dictionary<TblDatabaseSettingsColumn, object> limits = GetLicenceLimitsFromTblDatabaseSettings();
            object[] usage = null;
            // usage[0] is the document count. usage[1] is the size of the current schema's tables
            // and indexes in MB, with bytes divided by 1048576. usage[2] is the target language
            // count. Either read failing sets error and returns false with an empty list.
            error = limits == null || 1 != connector.ExecuteSql(string.Format(@"SELECT (SELECT COUNT(*) FROM tbl_document),
                (SELECT IFNULL(SUM(data_length + index_length), 0) / 1048576 FROM information_schema.TABLES WHERE table_schema = DATABASE()), {0}", TargetLanguageCount), out usage) || usage == null;
            if (error)
            {
                return false;
            }
            // each parameter with its current value and its limit
            var measured = new Dictionary<TblDatabaseSettingsColumn, double[]> { { TblDatabaseSettingsColumn.NumberOfLanguagesWarn, new[] { Convert.ToDouble(usage[2]), Limit(limits, TblDatabaseSettingsColumn.NumberOfLanguagesWarn) } } };
            // With languagesOnly only the language entry added above is measured.
            if (!languagesOnly)
            {
                measured.Add(TblDatabaseSettingsColumn.NumberOfNodesWarn, new[] { Convert.ToDouble(usage[0]), Limit(limits, TblDatabaseSettingsColumn.NumberOfNodesWarn) });
                measured.Add(TblDatabaseSettingsColumn.DbFileLimitWarn, new[] { Convert.ToDouble(usage[1]), Limit(limits, TblDatabaseSettingsColumn.DbFileLimitWarn) });
                // The dates are measured as age in days against a fixed limit of MaximumAgeInDays
                // instead of a settings value.
                measured.Add(TblDatabaseSettingsColumn.LicenseLastUpdatedTime, new[] { AgeInDays(limits[TblDatabaseSettingsColumn.LicenseLastUpdatedTime]), MaximumAgeInDays });
                measured.Add(TblDatabaseSettingsColumn.DbLastUpdatedTime, new[] { AgeInDays(limits[TblDatabaseSettingsColumn.DbLastUpdatedTime]), MaximumAgeInDays });
            }
            foreach (KeyValuePair<TblDatabaseSettingsColumn, double[]> parameter in measured)
            {
                double value = parameter.Value[0], limit = parameter.Value[1];
                // A parameter is reported from 90 % of its limit on. With a limit of 1000
                // documents, 900 is reported without reaching 100 %, and 1000 sets
                // hundredPercentReached. A limit of 0 reports any value and counts as reached.
                if (value >= limit * WarnLevelPercentage / 100)
                {
                    parameterList.Add(new ParameterWithWarnlevel { ParameterName = parameter.Key, CurrentValue = value, Limit = limit });
                    hundredPercentReached |= value >= limit;
                }
            }
            // True when at least one parameter is reported; hundredPercentReached tells whether
            // any of them is at or over its full limit.
            return parameterList.Count > 0;
        }

        private static double Limit(Dictionary<TblDatabaseSettingsColumn, object> limits, TblDatabaseSettingsColumn column)
        {
            // An unset limit reads as 0, so the parameter always counts as reached in
            // IsWarnLevelReached.
            return limits[column] == null ? 0 : Convert.ToDouble(limits[column]);
        }

        private static double AgeInDays(object date)
        {
            // A date set 400 days ago gives 400. That is above 328.5, which is 90 % of 365, and
            // above 365, so it is reported and reached. A missing date returns exactly
            // MaximumAgeInDays and so counts as reached too.
            return date is DateTime ? (DateTime.Now - (DateTime)date).TotalDays : MaximumAgeInDays;
        }

        #endregion
    }
}

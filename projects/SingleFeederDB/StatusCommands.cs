// Stands in for the missing StatusCommands: the statuses (tbl_status with one column per
// TblStatusFlag, linked by tbl_document_has_tbl_status, tbl_translation_set_has_tbl_status and
// tbl_span_has_tbl_status) as the other commands of the module and the facade use them. A
// translation unit is a translation set with its dependent sets and their spans, as
// ReadTranslationCommands.GetDependentTranslationIds finds them; its statuses sit on both.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Reads and writes the statuses and their links to documents, translation sets and spans.
    /// Every query goes through the db wrapper, and readTranslation supplies only the dependent
    /// sets and spans of a document's translation sets.
    /// </summary>
    internal class StatusCommands
    {
        /// <summary>
        /// This alias is shared by GetStatusFilterJoin and GetStatusIdIsNullConditionWithAnd, so
        /// the IS NULL condition refers to the table joined by the filter join; changing it in one
        /// place breaks the pair.
        /// </summary>
        private const string inProgressAlias = "tsinprogress";
        private DatabaseCommands db;
        private ReadTranslationCommands readTranslation;

        internal StatusCommands(DatabaseCommands db, ReadTranslationCommands readTranslation)
        {
            this.db = db;
            this.readTranslation = readTranslation;
        }

        #region query parts

        /// <summary>
        /// Joins the "translation in progress" statuses of the language to the translation sets of
        /// the alias; empty without language. GetStatusIdIsNullConditionWithAnd keeps the sets without one.
        /// </summary>
        internal static string GetStatusFilterJoin(string translationAlias, string languageShort)
        {
            // Without a language, both the join and its IS NULL condition are empty, so a query
            // built from the two stays valid and is not filtered.
            if (String.IsNullOrEmpty(languageShort))
            {
                return String.Empty;
            }
            // The LEFT OUTER JOIN keeps every translation set. Sets that have an in-progress
            // status of the language get a non-null status_id, which the IS NULL condition then
            // drops. The language is written into the SQL literal with backslashes doubled first
            // and single quotes doubled second, so O'x becomes O''x.
            return String.Format(@"
                LEFT OUTER JOIN
                (tbl_translation_set_has_tbl_status {1}
                INNER JOIN tbl_status {1}sta ON {1}sta.id_status = {1}.status_id
                AND {1}sta.languages_short_id = '{2}' AND {1}sta.translationInProgress = 1)
                ON {0}.translation_id = {1}.translation_id",
                translationAlias, inProgressAlias, languageShort.Replace("\\", "\\\\").Replace("'", "''"));
        }

        /// <summary>
        /// Adds the condition only when a language is given, matching GetStatusFilterJoin, which
        /// adds the join only in that case.
        /// </summary>
        internal static string GetStatusIdIsNullConditionWithAnd(string languageShort)
        {
            return String.IsNullOrEmpty(languageShort) ? String.Empty : String.Format(" AND {0}.status_id IS NULL", inProgressAlias);
        }

        #endregion

        /// <summary>
        /// The value is cast to TblStatusFlag through its number, and the flag's name becomes the
        /// column, so the TblStatusValue member must share its number with the flag whose column it
        /// means.
        /// </summary>
        internal List<int> GetAllStatusIdsForStatus(TblStatusValue value)
        {
            var result = new List<int>();
            db.ExecuteSql(String.Format("SELECT id_status FROM tbl_status WHERE {0} = 1", (TblStatusFlag)(int)value), 0, ref result);
            return result;
        }

        /// <summary>
        /// Deletes every status link of the given translation sets; spans are not touched.
        /// </summary>
        internal bool RemoveAllStatusesFromTranslationSets(List<int> translationIds)
        {
            return RemoveAll(StatusCommandsShared.RelationshipTable.tbl_translation_set_has_tbl_status, "translation_id", translationIds);
        }

        /// <summary>
        /// Same as RemoveAllStatusesFromTranslationSets, but for the links of spans.
        /// </summary>
        internal bool RemoveAllStatusesFromSpans(List<int> spanIds)
        {
            return RemoveAll(StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, "span_id", spanIds);
        }

        private bool RemoveAll(StatusCommandsShared.RelationshipTable table, string keyColumn, List<int> ids)
        {
            // A null or empty id list means nothing to delete; returning true here also avoids an
            // invalid "IN ()" clause.
            if (ids == null || ids.Count == 0)
            {
                return true;
            }
            int rows = 0;
            // Table and column go into the statement as text and the ids as a comma-separated
            // list; the result is the success flag of ExecuteNonQuery, and the affected row count
            // is ignored.
            return db.ExecuteNonQuery(String.Format("DELETE FROM {0} WHERE {1} IN ({2})", table, keyColumn, ids.CommaSeperated()), ref rows);
        }

        #region statuses

        /// <summary>
        /// Fills all five collections in one pass over tbl_status ordered by id. A status appears
        /// in each list whose flag column is set, and in idsAndLanguages only when it has a
        /// language.
        /// </summary>
        internal void GetAllStatuses(out Dictionary<int, string> idsAndNames, out List<int> idsForDocument, out List<int> idsForTranslation, out List<int> idsTranslationInProgress, out Dictionary<int, string> idsAndLanguages)
        {
            idsAndNames = new Dictionary<int, string>();
            idsForDocument = new List<int>();
            idsForTranslation = new List<int>();
            idsTranslationInProgress = new List<int>();
            idsAndLanguages = new Dictionary<int, string>();
            using (DataReaderWrapper reader = db.ExecuteReader("SELECT id_status, name, forDocuments, forTranslations, translationInProgress, languages_short_id FROM tbl_status ORDER BY id_status"))
            {
                // A null reader leaves all collections empty instead of throwing.
                while (reader != null && reader.Read())
                {
                    int id = reader.GetInt32(0);
                    // A NULL name is stored as an empty string, so every id has a name entry.
                    idsAndNames.Add(id, reader.IsDBNull(1) ? String.Empty : reader.GetString(1));
                    if (DatabaseHelper.GetBoolean(reader.GetValue(2))) idsForDocument.Add(id);
                    if (DatabaseHelper.GetBoolean(reader.GetValue(3))) idsForTranslation.Add(id);
                    if (DatabaseHelper.GetBoolean(reader.GetValue(4))) idsTranslationInProgress.Add(id);
                    if (!reader.IsDBNull(5)) idsAndLanguages.Add(id, reader.GetString(5));
                }
            }
        }

        /// <summary>An unknown id gives a null name and no flags.</summary>
        internal void GetStatus(int statusId, out string name, out List<TblStatusFlag> flags)
        {
            name = null;
            flags = new List<TblStatusFlag>();
            // The same array lists the flag columns in the SELECT and interprets them later, so
            // column i + 1 of the row always belongs to columns[i].
            TblStatusFlag[] columns = (TblStatusFlag[])Enum.GetValues(typeof(TblStatusFlag));
            using (DataReaderWrapper reader = db.ExecuteReaderWithParam(String.Format("SELECT name, {0} FROM tbl_status WHERE id_status = @id", columns.CommaSeperated()), MySqlWrapper.CreateParameter("@id", statusId)))
            {
                if (reader != null && reader.Read())
                {
                    name = reader.IsDBNull(0) ? String.Empty : reader.GetString(0);
                    // Keeps the flags whose column, at offset 1 after the name, reads as true; for
                    // example, if only the second listed flag's column is 1, flags holds just
                    // columns[1].
                    flags.AddRange(columns.Where((flag, i) => DatabaseHelper.GetBoolean(reader.GetValue(i + 1))));
                }
            }
        }

        /// <summary>Returns the new id, -1 on failure.</summary>
        internal int AddStatus(string name, List<TblStatusFlag> flags, string languageShort = null, int? statusId = null)
        {
            // Duplicates are removed because naming a column twice in the INSERT would make it
            // fail; flags {blocked, blocked, forTranslations} give ", blocked, forTranslations"
            // and ", 1, 1".
            List<TblStatusFlag> columns = flags.Distinct().ToList();
            long insertedId = -1;
            // Only the listed flag columns are written with 1; the others keep the table's
            // defaults. The id goes through GetNullableAsParameter, so a null statusId is passed
            // as a nullable parameter, and insertedId receives the id reported by the call.
            bool ok = db.ExecuteNonQueryWithParams(String.Format("INSERT INTO tbl_status (id_status, name, languages_short_id{0}) VALUES (@id, @name, @lang{1})",
                    String.Concat(columns.Select(flag => ", " + flag)), String.Concat(columns.Select(flag => ", 1"))),
                new DbParameter[] {
                    db.GetNullableAsParameter(statusId, "@id"),
                    MySqlWrapper.CreateParameter("@name", DatabaseHelper.EncodeString(name)),
                    MySqlWrapper.CreateParameter("@lang", languageShort) },
                ref insertedId);
            // The reported id is narrowed to int; a failed call gives -1 whatever insertedId
            // holds.
            return ok ? (int)insertedId : -1;
        }

        /// <summary>
        /// The name is formatted from a resource with the language code, and the status is marked
        /// for translations and as in progress for that language.
        /// </summary>
        internal int AddTranslationInProgressStatus(string languagesShortId)
        {
            return AddStatus(String.Format(Resources.StatusTranslationInProgress_Format, languagesShortId),
                new List<TblStatusFlag> { TblStatusFlag.forTranslations, TblStatusFlag.translationInProgress }, languagesShortId);
        }

        /// <summary>Sets every flag column: 1 for the flags given, 0 for the others.</summary>
        internal bool UpdateStatus(int statusId, string name, List<TblStatusFlag> flags)
        {
            // Each TblStatusFlag value gets its own SET clause, so flags missing from the list are
            // cleared; with flags {blocked} every other flag column becomes 0 and blocked becomes
            // 1.
            return db.ExecuteNonQueryWithParams(String.Format("UPDATE tbl_status SET name = @name{0} WHERE id_status = @id",
                    String.Concat(((TblStatusFlag[])Enum.GetValues(typeof(TblStatusFlag))).Select(flag => String.Format(", {0} = {1}", flag, flags.Contains(flag) ? 1 : 0)))),
                MySqlWrapper.CreateParameter("@name", DatabaseHelper.EncodeString(name)), MySqlWrapper.CreateParameter("@id", statusId));
        }

        /// <summary>Removes the status with its links to documents, translation sets and spans.</summary>
        internal bool DeleteStatus(int statusId)
        {
            int rows = 0;
            // A single command with one DELETE per RelationshipTable value, followed by the status
            // row itself, so no link row is left pointing at the removed id.
            return db.ExecuteNonQueryWithParam(String.Concat(((StatusCommandsShared.RelationshipTable[])Enum.GetValues(typeof(StatusCommandsShared.RelationshipTable)))
                    .Select(table => String.Format("DELETE FROM {0} WHERE status_id = @id; ", table))) + "DELETE FROM tbl_status WHERE id_status = @id",
                MySqlWrapper.CreateParameter("@id", statusId), ref rows);
        }

        internal int GetStatusCount()
        {
            // COUNT(*) returns a number that Convert.ToInt32 narrows to int.
            return Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM tbl_status", (DbParameter[])null));
        }

        /// <summary>
        /// The reserved statuses with the ids of TblStatusValue (Terminology and ShowInSatellite
        /// with their flag), then Approved and Blocked; all of them for translation units.
        /// </summary>
        internal bool AddDefaultStatuses()
        {
            // The && chain stops at the first failed insert and returns false; statuses added
            // before it stay in the table. An id of 0 also counts as a failure because of "> 0".
            // Approved and Blocked receive no fixed id.
            return AddStatus(Resources.StatusNameTerminology, new List<TblStatusFlag> { TblStatusFlag.isTerminology, TblStatusFlag.forTranslations }, null, (int)TblStatusValue.Terminology) > 0
                && AddStatus(Resources.StatusNameShowInSatellite, new List<TblStatusFlag> { TblStatusFlag.showInSatellite, TblStatusFlag.forTranslations }, null, (int)TblStatusValue.ShowInSatellite) > 0
                && AddStatus(TblStatusValue.Edited.ToString(), new List<TblStatusFlag> { TblStatusFlag.forTranslations }, null, (int)TblStatusValue.Edited) > 0
                && AddStatus(TblStatusValue.Translationterm.ToString(), new List<TblStatusFlag> { TblStatusFlag.forTranslations }, null, (int)TblStatusValue.Translationterm) > 0
                && AddStatus(Resources.StatusNameApproved, new List<TblStatusFlag> { TblStatusFlag.forDocuments, TblStatusFlag.forTranslations }) > 0
                && AddStatus(Resources.StatusNameBlocked, new List<TblStatusFlag> { TblStatusFlag.blocked, TblStatusFlag.forTranslations }) > 0;
        }

        /// <summary>The statuses whose column of the flag is set; with a language only those of that language.</summary>
        internal List<int> GetStatusIdsWithFlag(TblStatusFlag flag, string languageShort)
        {
            // The flag's name is used as the column name.
            var query = new StringBuilder(String.Format("SELECT id_status FROM tbl_status WHERE {0} = 1", flag));
            // Only null skips the language filter; any other value, including an empty string, is
            // handed to AppendLanguageFilter.
            if (languageShort != null)
            {
                StatusCommandsShared.AppendLanguageFilter(query, StatusCommandsShared.KeyWord.AND, languageShort);
            }
            return ReadIds(query.ToString());
        }

        /// <summary>
        /// True when at least one status linked to the span has its blocked column set.
        /// </summary>
        internal bool SpanIsBlocked(int spanId)
        {
            // Counts the joined rows, so two blocked statuses give 2, which still yields true.
            return Convert.ToInt32(db.ExecuteScalar(@"SELECT COUNT(*) FROM tbl_span_has_tbl_status spsta
                INNER JOIN tbl_status sta ON sta.id_status = spsta.status_id AND sta.blocked = 1
                WHERE spsta.span_id = @id", MySqlWrapper.CreateParameter("@id", spanId).GetArray())) > 0;
        }

        #endregion

        #region statuses of documents, translation sets and spans

        /// <summary>
        /// Status ids of the document in ascending order.
        /// </summary>
        internal List<int> GetDocumentStatusIds(int bookId)
        {
            return ReadIds("SELECT status_id FROM tbl_document_has_tbl_status WHERE document_id = @id ORDER BY status_id", MySqlWrapper.CreateParameter("@id", bookId));
        }

        /// <summary>
        /// Names of the document's statuses in ascending status id order; NULL names become empty
        /// strings.
        /// </summary>
        internal List<string> GetDocumentStatusNames(int bookId)
        {
            var names = new List<string>();
            using (DataReaderWrapper reader = db.ExecuteReaderWithParam(@"SELECT name FROM tbl_status
                INNER JOIN tbl_document_has_tbl_status ON status_id = id_status AND document_id = @id ORDER BY id_status", MySqlWrapper.CreateParameter("@id", bookId)))
            {
                while (reader != null && reader.Read())
                {
                    names.Add(reader.IsDBNull(0) ? String.Empty : reader.GetString(0));
                }
            }
            return names;
        }

        /// <summary>Status id to the ids of the document's translation sets that have it.</summary>
        internal Dictionary<int, HashSet<int>> GetDocumentTranslationStatusIds(int bookId)
        {
            var result = new Dictionary<int, HashSet<int>>();
            // DISTINCT removes repeated pairs that the view may produce, and each remaining status
            // and translation set pair goes to AddSingle on the result.
            ReadPairs(@"SELECT DISTINCT tssta.status_id, tssta.translation_id FROM view_tbl_document_has_tbl_translation_set docts
                INNER JOIN tbl_translation_set_has_tbl_status tssta ON tssta.translation_id = docts.translation_id
                WHERE docts.document_id = @id", (statusId, translationId) => result.AddSingle(statusId, translationId), MySqlWrapper.CreateParameter("@id", bookId));
            return result;
        }

        /// <summary>Status id to the ids of the given translation sets (or spans) that have it.</summary>
        internal Dictionary<int, List<int>> GetStatusIds(StatusCommandsShared.RelationshipTable table, string keyColumn, List<int> ids)
        {
            var result = new Dictionary<int, List<int>>();
            // A null or empty id list returns an empty dictionary without a query.
            if (ids != null && ids.Count > 0)
            {
                // keyColumn must be the id column of the given table, such as "translation_id" for
                // the translation set links, because both are inserted as text.
                ReadPairs(String.Format("SELECT status_id, {1} FROM {0} WHERE {1} IN ({2})", table, keyColumn, ids.CommaSeperated()), (statusId, id) => result.AddSingle(statusId, id));
            }
            return result;
        }

        /// <summary>
        /// A null translationIds searches all translation sets.
        /// </summary>
        internal List<int> GetTranslationSetIdsWithStatus(TblStatusFlag status, int[] translationIds)
        {
            // An empty array, unlike null, means nothing to check, so an empty list is returned
            // without a query.
            if (translationIds != null && translationIds.Length == 0)
            {
                return new List<int>();
            }
            // The flag name becomes the column tested on the joined status, and the WHERE clause
            // is added only when ids are given.
            return ReadIds(String.Format(@"SELECT DISTINCT tssta.translation_id FROM tbl_translation_set_has_tbl_status tssta
                INNER JOIN tbl_status sta ON sta.id_status = tssta.status_id AND sta.{0} = 1 {1}",
                status, translationIds == null ? String.Empty : String.Format("WHERE tssta.translation_id IN ({0})", translationIds.CommaSeperated())));
        }

        /// <summary>The rows that have one of the "yes" statuses (if any given) and none of the "no" statuses.</summary>
        internal List<int> GetIdsWithStatus(StatusCommandsShared.RelationshipTable table, StatusCommandsShared.KeyPart key, string fromTable, List<int> statusIdsYes, List<int> statusIdsNo, string languagesShortId = null)
        {
            // Selects id_ followed by the key, taken from fromTable, with one join from each
            // status list built by StatusCommandsShared.GetStatusJoin, the "yes" list first.
            var query = new StringBuilder(String.Format("SELECT DISTINCT id_{0} FROM {1} {2} {3}", key, fromTable,
                StatusCommandsShared.GetStatusJoin(statusIdsYes, true, table, key), StatusCommandsShared.GetStatusJoin(statusIdsNo, false, table, key)));
            if (languagesShortId != null)
            {
                // The language filter starts with AND when statusIdsNo has entries and with WHERE
                // otherwise.
                StatusCommandsShared.AppendLanguageFilter(query, statusIdsNo != null && statusIdsNo.Count > 0 ? StatusCommandsShared.KeyWord.AND : StatusCommandsShared.KeyWord.WHERE, languagesShortId);
            }
            return ReadIds(query.ToString());
        }

        /// <summary>
        /// Links the statuses to the document.
        /// </summary>
        internal bool AddStatusesToDocument(int bookId, List<int> statusIds)
        {
            // statusIds must not be null; an empty list returns true without a query. Selecting
            // from tbl_status inserts only ids that exist there, and INSERT IGNORE skips links the
            // document already has.
            return statusIds.Count == 0 || db.ExecuteNonQueryWithParams(String.Format("INSERT IGNORE INTO tbl_document_has_tbl_status (document_id, status_id) SELECT @id, id_status FROM tbl_status WHERE id_status IN ({0})", statusIds.CommaSeperated()), MySqlWrapper.CreateParameter("@id", bookId));
        }

        /// <summary>Without status ids all statuses of the document are removed.</summary>
        internal bool RemoveStatusesFromDocument(int bookId, List<int> statusIds = null)
        {
            // Null and empty differ: null removes all of the document's statuses, while an empty
            // list removes nothing and returns true.
            if (statusIds != null && statusIds.Count == 0)
            {
                return true;
            }
            return db.ExecuteNonQueryWithParams("DELETE FROM tbl_document_has_tbl_status WHERE document_id = @id" + (statusIds == null ? String.Empty : String.Format(" AND status_id IN ({0})", statusIds.CommaSeperated())), MySqlWrapper.CreateParameter("@id", bookId));
        }

        /// <summary>Gives the statuses to the translation sets and to the spans (existing statuses only).</summary>
        internal bool AddStatusesToTranslationUnits(List<int> translationIds, List<int> spanIds, List<int> statusIds)
        {
            // statusIds must not be null; an empty list is an immediate success. If the
            // translation set insert fails, the spans are not touched and the result is false.
            return statusIds.Count == 0
                || (AddStatuses(StatusCommandsShared.RelationshipTable.tbl_translation_set_has_tbl_status, "translation_id", "tbl_translation_set", "id_translation", translationIds, statusIds)
                && AddStatuses(StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, "span_id", "tbl_span", "id_span", spanIds, statusIds));
        }

        private bool AddStatuses(StatusCommandsShared.RelationshipTable table, string keyColumn, string fromTable, string idColumn, List<int> ids, List<int> statusIds)
        {
            // The comma join pairs every listed row that exists with every listed status that
            // exists; 2 translation sets and 3 statuses give up to 6 links. An empty id list
            // returns true without a query.
            return ids.Count == 0 || db.ExecuteNonQueryWithParams(String.Format("INSERT IGNORE INTO {0} ({1}, status_id) SELECT {3}, id_status FROM {2}, tbl_status WHERE {3} IN ({4}) AND id_status IN ({5})",
                table, keyColumn, fromTable, idColumn, ids.CommaSeperated(), statusIds.CommaSeperated()));
        }

        /// <summary>
        /// Same structure as AddStatusesToTranslationUnits: the spans are handled only after the
        /// translation sets succeed.
        /// </summary>
        internal bool RemoveStatusesFromTranslationUnits(List<int> translationIds, List<int> spanIds, List<int> statusIds)
        {
            return statusIds.Count == 0
                || (RemoveStatuses(StatusCommandsShared.RelationshipTable.tbl_translation_set_has_tbl_status, "translation_id", translationIds, statusIds)
                && RemoveStatuses(StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, "span_id", spanIds, statusIds));
        }

        private bool RemoveStatuses(StatusCommandsShared.RelationshipTable table, string keyColumn, List<int> ids, List<int> statusIds)
        {
            // Deletes only links whose row id and status id both appear in the lists.
            return ids.Count == 0 || db.ExecuteNonQueryWithParams(String.Format("DELETE FROM {0} WHERE {1} IN ({2}) AND status_id IN ({3})", table, keyColumn, ids.CommaSeperated(), statusIds.CommaSeperated()));
        }

        /// <summary>Gives the status to the translation sets and spans that the maps of dependencies hold.</summary>
        internal bool AddStatusToTranslationSets(Dictionary<int, HashSet<int>> transIdsAndDependencies, Dictionary<int, HashSet<int>> spanIdsAndDependencies, int statusId)
        {
            // Only the values of the maps are collected, not their keys, so a set that appears
            // only as a key gets no status; repeated ids are removed first.
            return AddStatusesToTranslationUnits(transIdsAndDependencies.Values.SelectMany(ids => ids).Distinct().ToList(),
                spanIdsAndDependencies.Values.SelectMany(ids => ids).Distinct().ToList(), statusId.GetList());
        }

        /// <summary>
        /// Collects the document's translation units first, then links the statuses to them.
        /// </summary>
        internal bool AddStatusesToDocumentTranslationSets(int bookId, List<int> statusIds)
        {
            List<int> translationIds, spanIds;
            GetDocumentTranslationUnits(bookId, out translationIds, out spanIds);
            return AddStatusesToTranslationUnits(translationIds, spanIds, statusIds);
        }

        /// <summary>
        /// Removes the statuses from the same units that AddStatusesToDocumentTranslationSets would
        /// reach.
        /// </summary>
        internal bool RemoveStatusesFromDocumentTranslationSets(int bookId, List<int> statusIds)
        {
            List<int> translationIds, spanIds;
            GetDocumentTranslationUnits(bookId, out translationIds, out spanIds);
            return RemoveStatusesFromTranslationUnits(translationIds, spanIds, statusIds);
        }

        /// <summary>The translation units of the document: its translation sets with their dependent sets and spans.</summary>
        private void GetDocumentTranslationUnits(int bookId, out List<int> translationIds, out List<int> spanIds)
        {
            // The view gives the document's own translation sets, and DISTINCT keeps each once.
            List<int> documentTranslationIds = ReadIds("SELECT DISTINCT translation_id FROM view_tbl_document_has_tbl_translation_set WHERE document_id = @id", MySqlWrapper.CreateParameter("@id", bookId));
            Dictionary<int, HashSet<int>> dependentTranslationIds, dependentSpanIds;
            readTranslation.GetDependentTranslationIds(documentTranslationIds, out dependentTranslationIds, out dependentSpanIds);
            // The document's sets and their dependent sets, deduplicated.
            translationIds = documentTranslationIds.Concat(dependentTranslationIds.Values.SelectMany(ids => ids)).Distinct().ToList();
            // Spans come only from the dependency map of GetDependentTranslationIds.
            spanIds = dependentSpanIds.Values.SelectMany(ids => ids).Distinct().ToList();
        }

        /// <summary>
        /// Lets the documents follow the "translation in progress" statuses of their translation
        /// sets: addMissing gives a document the statuses that one of its sets has,
        /// removeUnnecessary takes from it those that none of its sets has any more. With a filter
        /// only the documents holding one of the filter's translation sets are synchronized.
        /// </summary>
        internal bool SynchronizeTranslationInProgressStatuses(List<int> filterTranslationSetIds, bool addMissing, bool removeUnnecessary)
        {
            // A null list means no filter.
            int[] filter = filterTranslationSetIds == null ? null : filterTranslationSetIds.ToArray();
            // An empty filter leaves no document to synchronize, so the method succeeds without a
            // query.
            if (filter != null && filter.Length == 0)
            {
                return true;
            }
            // This subquery selects the documents reached through the filter's translation sets;
            // it only serves as the IN list of the two statements below.
            var documents = new StringBuilder("SELECT DISTINCT doc.id_document FROM");
            TransRelCommandsShared.AppendJoinOfDocumentsByTranslations(documents, false, filter);
            bool ok = true;
            if (addMissing)
            {
                // Copies every in-progress status of a document's translation sets to the
                // document, and INSERT IGNORE skips links it already has.
                var add = new StringBuilder("INSERT IGNORE INTO tbl_document_has_tbl_status (document_id, status_id) SELECT DISTINCT doc.id_document, tssta.status_id FROM");
                TransRelCommandsShared.AppendJoinOfDocumentsByTranslations(add, false);
                // The alias parats is expected to be defined by the join appended above.
                add.Append(@"INNER JOIN tbl_translation_set_has_tbl_status tssta ON tssta.translation_id = parats.translation_id
                    INNER JOIN tbl_status sta ON sta.id_status = tssta.status_id AND sta.translationInProgress = 1");
                // Without a filter, every document is updated; with one, the insert is limited to
                // the documents of the subquery.
                ok = db.ExecuteNonQueryWithParams(filter == null ? add.ToString() : String.Format("{0} WHERE doc.id_document IN ({1})", add, documents));
            }
            if (removeUnnecessary)
            {
                // This runs even when adding failed, and "&& ok" comes after the call, so the
                // delete always executes and either failure makes the result false. It deletes an
                // in-progress link of a document only when none of the document's translation sets
                // still carries that status.
                ok = db.ExecuteNonQueryWithParams(String.Format(@"DELETE docsta FROM tbl_document_has_tbl_status docsta
                    INNER JOIN tbl_status sta ON sta.id_status = docsta.status_id AND sta.translationInProgress = 1
                    WHERE NOT EXISTS (SELECT 1 FROM view_tbl_document_has_tbl_translation_set docts
                        INNER JOIN tbl_translation_set_has_tbl_status tssta ON tssta.translation_id = docts.translation_id
                        WHERE docts.document_id = docsta.document_id AND tssta.status_id = docsta.status_id) {0}",
                    filter == null ? String.Empty : String.Format("AND docsta.document_id IN ({0})", documents))) && ok;
            }
            return ok;
        }

        /// <summary>Gives the spans of each translation set the statuses that the set has.</summary>
        internal bool AddMissingTranslationUnitStatuses()
        {
            // tbl_style_set relates spans to translation sets, and each span gets all statuses of
            // its set; INSERT IGNORE skips links that already exist.
            return db.ExecuteNonQueryWithParams(@"INSERT IGNORE INTO tbl_span_has_tbl_status (span_id, status_id)
                SELECT DISTINCT sts.span_id, tssta.status_id FROM tbl_translation_set_has_tbl_status tssta
                INNER JOIN tbl_style_set sts ON sts.translation_id = tssta.translation_id");
        }

        #endregion

        #region reading and writing

        /// <summary>
        /// Keeps only the first column of each row; the second value from ReadPairs is dropped.
        /// </summary>
        private List<int> ReadIds(string query, params DbParameter[] @params)
        {
            var ids = new List<int>();
            ReadPairs(query, (id, unused) => ids.Add(id), @params);
            return ids;
        }

        /// <summary>Hands each row's first column (and second, if any) to the action.</summary>
        private void ReadPairs(string query, Action<int, int> add, params DbParameter[] @params)
        {
            using (DataReaderWrapper reader = db.ExecuteReaderWithParams(query, @params))
            {
                while (reader != null && reader.Read())
                {
                    // With a single column, the second argument is 0, which lets ReadIds share
                    // this loop.
                    add(reader.GetInt32(0), reader.FieldCount > 1 ? reader.GetInt32(1) : 0);
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes every status of the language together with its links to documents, translation
        /// sets and spans.
        /// </summary>
        internal bool DeleteStatusesWithLanguage(string languageShort)
        {
            int rows = 0;
            // The one parameter array is reused for each table's DELETE, and rows is overwritten
            // by each call.
            var param = MySqlWrapper.CreateParameter("@lang", languageShort).GetArray();
            foreach (StatusCommandsShared.RelationshipTable table in Enum.GetValues(typeof(StatusCommandsShared.RelationshipTable)))
            {
                // The first failed DELETE returns false, which leaves the later link tables and
                // the status rows unchanged.
                if (!db.ExecuteNonQueryWithParams(String.Format("DELETE FROM {0} WHERE status_id IN (SELECT id_status FROM tbl_status WHERE languages_short_id = @lang)", table), param, ref rows))
                {
                    return false;
                }
            }
            // Deletes the status rows only after all their links are gone.
            return db.ExecuteNonQueryWithParams("DELETE FROM tbl_status WHERE languages_short_id = @lang", MySqlWrapper.CreateParameter("@lang", languageShort).GetArray(), ref rows);
        }
    }
}

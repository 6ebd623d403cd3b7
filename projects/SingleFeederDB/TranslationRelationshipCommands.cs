/*
 * Reads and writes the link tables that tie documents to paragraphs
 * (tbl_document_has_tbl_paragraph), paragraphs to translation sets by position
 * (tbl_paragraph_has_tbl_translation_set), and parent documents to child documents
 * (tbl_document_has_tbl_document). All database access goes through the one DatabaseCommands
 * instance passed to the constructor. Query and delete methods format their SQL with string.Format
 * and run it at once. The Prepare* methods hand rows to PrepareBulkInsert or PrepareBulkUpdate,
 * and CopyTranslationRelationsToOtherBook runs what it prepared with RunPreparedCommandScript.
 * Count and statistics methods take their FROM text from TransRelCommandsShared, and for a target
 * language other than the base one they add outer joins that filter on target-language spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    internal class TranslationRelationshipCommands
    {
        /// <summary>
        /// Every method of this class runs its SQL through this instance, including
        /// GetBaseLanguageShort and the bulk-prepare helpers.
        /// </summary>
        private DatabaseCommands dbCommands;

        internal TranslationRelationshipCommands(DatabaseCommands dbCommands)
        {
            this.dbCommands = dbCommands;
        }


        /// <summary>
        /// Runs one query for the document. When includeModules is true, a UNION adds rows for
        /// child documents whose tree is DocumentTree.Module. Translation rows fill
        /// translationsPosAndId (paranum to a map of pos to translation_id) and paraUniques
        /// (paranum to paraunique). Module rows fill modulesPosAndId (pos to a one-entry map of
        /// child_document_id to paranum). The first column tells the two row kinds apart.
        /// </summary>
        internal void GetPositionsAndIdsFromDocument(int documentId, bool includeModules, out Dictionary<int, Dictionary<int, int>> translationsPosAndId, out Dictionary<int, Dictionary<int, int>> modulesPosAndId, out Dictionary<int, string> paraUniques)
        {
            translationsPosAndId = new Dictionary<int, Dictionary<int,int>>();
            modulesPosAndId = new Dictionary<int, Dictionary<int,int>>();
            paraUniques = new Dictionary<int, string>();

            StringBuilder sqlBuilder = new StringBuilder();
            // The LEFT OUTER JOIN keeps paragraphs that have no translation, and for those rows
            // pos and translation_id come back NULL; the check further down handles this. A
            // paragraph with n translations yields n rows.
            sqlBuilder.AppendFormat(@"
SELECT 'translation', pos, translation_id, paranum, para.paraunique
FROM
tbl_document_has_tbl_paragraph docpara
INNER JOIN
tbl_paragraph para
ON docpara.document_id = {0}
AND para.paraunique = docpara.paraunique
LEFT OUTER JOIN
tbl_paragraph_has_tbl_translation_set parats
ON para.paraunique = parats.paraunique
", documentId);

            if (includeModules)
            {
                // Both halves of the UNION return five columns, so the module half fills the
                // paraunique column with a literal. UNION also drops rows that are exact
                // duplicates.
                sqlBuilder.AppendFormat(@"
UNION

SELECT 'module', pos, child_document_id, paranum, 'module'
FROM tbl_document_has_tbl_document
WHERE document_id = {0}
AND child_document_id IN (SELECT id_document FROM tbl_document WHERE tree = {1});", documentId, (int)DocumentTree.Module);
            }

            using (var reader = dbCommands.ExecuteReader(sqlBuilder.ToString()))
            {
                while (reader.Read())
                {
                    // Column 3 is paranum in both halves; a NULL paranum becomes key 0. Module
                    // rows read column 3 again on their own below.
                    int fkId = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);

                    bool isTranslation = reader.GetString(0) == "translation";
                    if (isTranslation)
                    {
                        // Rows for the same paragraph repeat its paranum, so the paraunique and
                        // the empty inner map are stored only on the first of them.
                        if (!paraUniques.ContainsKey(fkId))
                        {
                            paraUniques.Add(fkId, reader.GetString(4));
                        }
                        if (!translationsPosAndId.ContainsKey(fkId))
                        {
                            translationsPosAndId.Add(fkId, new Dictionary<int, int>());
                        }
                        // An untranslated paragraph stops here and keeps an empty inner map.
                        // Dictionary.Add throws if one paranum returns the same pos twice.
                        if (!reader.IsDBNull(1))
                        {
                            translationsPosAndId[fkId].Add(reader.GetInt32(1), reader.GetInt32(2));
                        }
                    }
                    else
                    {
                        // For module rows, column 1 is pos, 2 is child_document_id and 3 is
                        // paranum. Example: ('module', 3, 57, 12, 'module') stores
                        // modulesPosAndId[3] = {57: 12}. A repeated pos makes Add throw.
                        Dictionary<int, int> posKey = new Dictionary<int, int>();
                        posKey.Add(reader.GetInt32(2), reader.GetInt32(3));
                        modulesPosAndId.Add(reader.GetInt32(1), posKey);
                    }
                }
            }
        }

        /// <summary>
        /// The values are passed in the same order as the column list. The row is not written here;
        /// a caller such as CopyTranslationRelationsToOtherBook runs the prepared script
        /// afterwards.
        /// </summary>
        internal void PrepareAddParagraphToDocument(PrepareCommandOption option, int documentId, int paraNum, string paraUnique)
        {
            dbCommands.PrepareBulkInsert(option, "tbl_document_has_tbl_paragraph", new List<string> { "document_id", "paranum", "paraunique" },
                                        documentId, paraNum, paraUnique);
        }

        /// <summary>
        /// Links a translation set to a paragraph at a position; pos orders the translations within
        /// the paragraph, as GetPositionsAndIdsFromDocument reads them back.
        /// </summary>
        internal void PrepareAddTranslationToParagraph(PrepareCommandOption option, string paraUnique, int position, int translationId)
        {
            dbCommands.PrepareBulkInsert(option, "tbl_paragraph_has_tbl_translation_set", new List<string> { "paraunique", "pos", "translation_id" },
                                        paraUnique, position, translationId);
        }

        /// <summary>
        /// The child document is stored with its position in the parent and the paranum it sits at,
        /// the same shape the module half of GetPositionsAndIdsFromDocument returns.
        /// </summary>
        internal void PrepareAddChildDocument(PrepareCommandOption option, int parentDocumentId, int position, int childDocumentId, int paraNum)
        {
            dbCommands.PrepareBulkInsert(option, "tbl_document_has_tbl_document", new List<string> { "document_id", "pos", "child_document_id", "paranum" },
                                        parentDocumentId, position, childDocumentId, paraNum);
        }

        /// <summary>
        /// Sets paraunique on the row found by document_id and paranum. The filter option is passed
        /// through unchanged.
        /// </summary>
        internal void PrepareUpdateParagraphInDocument(PrepareCommandOption option, int documentId, int paraNum, string paraUnique)
        {
            dbCommands.PrepareBulkUpdate(option, "tbl_document_has_tbl_paragraph",
                                        "paraunique", paraUnique,
                                        "document_id", documentId, "paranum", paraNum, PrepareUpdateFilterOption.InnerOuter);
        }

        /// <summary>
        /// Replaces the translation_id at one position of a paragraph; the row is found by
        /// paraunique and pos.
        /// </summary>
        internal void PrepareUpdateTranslationInParagraph(PrepareCommandOption option, string paraUnique, int pos, int translationId)
        {
            dbCommands.PrepareBulkUpdate(option, "tbl_paragraph_has_tbl_translation_set",
                                        "translation_id", translationId,
                                        "paraunique", paraUnique, "pos", pos, PrepareUpdateFilterOption.InnerOuter);
        }

        /// <summary>
        /// The row is found by parent document_id and pos, so the child's position stays the same
        /// and only its id changes.
        /// </summary>
        internal void PrepareUpdateChildDocumentId(PrepareCommandOption option, int parentDocumentId, int posInDoc, int newChildDocumentId)
        {
            dbCommands.PrepareBulkUpdate(option, "tbl_document_has_tbl_document",
                                        "child_document_id", newChildDocumentId,
                                        "document_id", parentDocumentId, "pos", posInDoc, PrepareUpdateFilterOption.InnerOuter);
        }

        /// <summary>
        /// Same row lookup as PrepareUpdateChildDocumentId, but it changes the paranum the child is
        /// attached to.
        /// </summary>
        internal void PrepareUpdateChildDocumentParanum(PrepareCommandOption option, int parentDocumentId, int posInDoc, int newParaNum)
        {
            dbCommands.PrepareBulkUpdate(option, "tbl_document_has_tbl_document",
                                        "paranum", newParaNum,
                                        "document_id", parentDocumentId, "pos", posInDoc, PrepareUpdateFilterOption.InnerOuter);
        }

        /// <summary>
        /// Deletes every child link of the document. It returns true only when
        /// ExecuteNonQueryFormat returns 0; the string argument is the label passed with the call.
        /// </summary>
        internal bool RemoveChildDocuments(int documentId)
        {
            return 0 == dbCommands.ExecuteNonQueryFormat("DELETE FROM tbl_document_has_tbl_document WHERE document_id = {0}", "RemoveChildDocuments()", null, documentId);
        }

        /// <summary>
        /// Deletes the document's child links whose pos is not listed. For example, {1, 4} produces
        /// "pos NOT IN (1, 4)". An empty array goes to the overload that removes every child link,
        /// so no empty NOT IN () list is ever written.
        /// </summary>
        internal bool RemoveChildDocuments(int documentId, int[] positionsToKeep)
        {
            if (positionsToKeep.Length > 0)
            {
                int rowsAffected = 42;
                return dbCommands.ExecuteNonQuery(string.Format("DELETE FROM tbl_document_has_tbl_document WHERE document_id = {0} AND pos NOT IN ({1})", documentId, string.Join(", ", positionsToKeep)), ref rowsAffected);
            }
            else
                return RemoveChildDocuments(documentId);
        }

        /// <summary>
        /// Unlinks the document's paragraphs, except those whose paranum is in paraNumsToKeep. It
        /// then deletes the unlinked paragraphs and their translation links through
        /// DeleteParagraphs. Values in paraUniquesToKeep are still unlinked, but their paragraph
        /// rows survive. A paraUniquesToDelete list given by the caller is extended in place.
        /// </summary>
        internal bool RemoveParagraphsFromADocument(int documentId, int[] paraNumsToKeep = null, List<string> paraUniquesToKeep = null, List<string> paraUniquesToDelete = null)
        {
            StringBuilder sqlSbMain = new StringBuilder();
            // This shared " FROM ... WHERE ..." tail is prefixed once with "SELECT paraunique" and
            // once with "DELETE", so both statements match the same rows.
            sqlSbMain.AppendFormat(" FROM tbl_document_has_tbl_paragraph WHERE document_id = {0}", documentId);
            if (paraNumsToKeep != null && paraNumsToKeep.Length > 0)
            {
                sqlSbMain.AppendFormat(" AND paranum NOT IN ({0});", string.Join(", ", paraNumsToKeep));
            }

            List<string> paraUniquesDeleted = new List<string>();
            // This must run before the DELETE below, because once the links are gone their
            // paraunique values can no longer be found.
            dbCommands.ExecuteSql("SELECT paraunique" + sqlSbMain.ToString(), 0, ref paraUniquesDeleted);

            if (-1 == dbCommands.ExecuteNonQueryFormat("DELETE{0}", "RemoveParagraphsFromADocument - #1", null, sqlSbMain.ToString()))
            {
                return false;
            }

            // List.Remove drops only the first match, so a value that was selected twice stays in
            // the list once.
            if (paraUniquesToKeep != null)
                paraUniquesToKeep.ForEach(toKeep => paraUniquesDeleted.Remove(toKeep));

            // When the caller passes no list, the selected values are used directly. Otherwise
            // they are appended, and the caller's list grows.
            if (paraUniquesToDelete == null)
                paraUniquesToDelete = paraUniquesDeleted;
            else
            {
                paraUniquesToDelete.AddRange(paraUniquesDeleted);
            }

            if (paraUniquesToDelete.Count > 0)
            {
                if (!DeleteParagraphs(paraUniquesToDelete))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes the translation links first and then the paragraph rows, with one IN list each.
        /// An empty list returns true without running SQL.
        /// </summary>
        internal bool DeleteParagraphs(List<string> paraUniquesToDelete)
        {
            if (paraUniquesToDelete.Count == 0)
            {
                return true;
            }

            // The quotes around {0} in the SQL plus this "','" separator give, for example, ["a",
            // "b"] -> IN ('a','b').
            string paraUniquesToDeleteStr = string.Join("','", paraUniquesToDelete.ToArray());

            if (-1 == dbCommands.ExecuteNonQueryFormat(@"DELETE FROM tbl_paragraph_has_tbl_translation_set
                                            WHERE paraunique IN ('{0}');", "RemoveParagraphsFromADocument - #2", null, paraUniquesToDeleteStr))
            {
                return false;
            }

            if (-1 == dbCommands.ExecuteNonQueryFormat(@"DELETE FROM tbl_paragraph
                                            WHERE paraunique IN ('{0}');", "RemoveParagraphsFromADocument - #3", null, paraUniquesToDeleteStr))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes every paragraph link to the given translation ids, in every paragraph. An empty
        /// list returns true early, so no empty IN () is sent.
        /// </summary>
        internal bool DeleteTranslationsFromParagraphs(List<int> translationIdsToDelete)
        {
            if (translationIdsToDelete.Count == 0)
            {
                return true;
            }

            string translationIdsToDeleteStr = translationIdsToDelete.CommaSeperated();
            string sql = string.Format(@"delete from tbl_paragraph_has_tbl_translation_set where translation_id in ({0})", translationIdsToDeleteStr);

            int result = dbCommands.ExecuteSql(sql);
            // Only -1 counts as failure; a delete that touches zero rows still returns true.
            if (result == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps each document_id to the translation ids found in its paragraphs. The rows are
        /// ordered by document then translation. The Contains check drops repeats when one
        /// translation sits in several paragraphs of the same document. Example: rows (5,10),
        /// (5,10), (5,11), (7,10) give {5: [10, 11], 7: [10]}.
        /// </summary>
        internal Dictionary<int, List<int>> GetDocumentIDsFromTranslationIds(List<int> translationIDs)
        {
            var returnVal = new Dictionary<int, List<int>>();

            string sqlStr = string.Format(@"
                select document_id, translation_id
                from 
	                tbl_paragraph_has_tbl_translation_set z1
                inner join
	                tbl_document_has_tbl_paragraph z2 on z1.paraunique = z2.paraunique
                where 
	                translation_id in ({0})
                order by 
	                document_id, translation_id", translationIDs.CommaSeperated());

            List<object[]> ids;
            dbCommands.ExecuteSql(sqlStr, out ids);

            int translationId, documentId;
            // Values go through Convert.ToInt32, so the result does not depend on the boxed
            // numeric type the driver returns.
            foreach (var line in ids)
            {
                documentId = Convert.ToInt32(line[0]);
                translationId = Convert.ToInt32(line[1]);

                if (!returnVal.ContainsKey(documentId))
                {
                    var newList = new List<int>();
                    newList.Add(translationId);

                    returnVal.Add(documentId, newList);
                }
                else
                {
                    var tempList = returnVal[documentId];

                    if (!tempList.Contains(translationId))
                    {
                        tempList.Add(translationId);
                    }
                }
            }

            return returnVal;
        }

        /// <summary>
        /// dataToKeep maps a paraunique to the positions to keep. Each entry becomes one OR'd
        /// clause of a single DELETE, for example {"p1": [0, 2]} -&gt; (paraunique = 'p1' AND pos
        /// NOT IN (0,2)). Entries whose list is empty are skipped, so their paragraphs keep all
        /// their links. An empty dictionary returns true without running SQL.
        /// </summary>
        internal bool RemoveTranslationsFromParagraphs(Dictionary<string, List<int>> dataToKeep)
        {
            if (dataToKeep.Count > 0)
            {
                StringBuilder sqlBuilder = new StringBuilder("DELETE FROM tbl_paragraph_has_tbl_translation_set WHERE\r\n");

                bool firstElement = true;
                foreach (var row in dataToKeep)
                {
                    if (row.Value.Count > 0)
                    {
                        // The separator goes before every clause except the first one actually
                        // written. Because of this, a skipped empty entry never leaves a dangling
                        // OR.
                        if (!firstElement)
                        {
                            sqlBuilder.Append("OR\r\n");
                        }
                        else
                        {
                            firstElement = false;
                        }

                        sqlBuilder.AppendFormat("(paraunique = '{0}' AND pos NOT IN ({1}))\r\n",
                            row.Key,
                            string.Join(",", row.Value.ToArray()));
                    }
                }
                int rowsAffected = 42;
                return dbCommands.ExecuteNonQuery(sqlBuilder.ToString(), ref rowsAffected);
            }
            else
                return true;
        }

        /// <summary>
        /// Each parent link becomes one list entry, so a parent that holds the child at two
        /// positions appears twice.
        /// </summary>
        internal List<int> GetParentDocumentIds(int childDocumentId)
        {
            List<int> listOfParentDocumentsOfThisSubDocument = new List<int>();
            dbCommands.ExecuteSql(string.Format(@"SELECT document_id FROM tbl_document_has_tbl_document WHERE child_document_id = {0};", childDocumentId), 0, ref listOfParentDocumentsOfThisSubDocument);
            return listOfParentDocumentsOfThisSubDocument;
        }

        /// <summary>
        /// Each row counts once, so a child placed at several positions is listed once per
        /// position.
        /// </summary>
        internal List<int> GetChildDocumentIds(int parentDocumentId)
        {
            List<int> listOfSubDocumentsInThisDocument = new List<int>();
            dbCommands.ExecuteSql(string.Format(@"SELECT child_document_id FROM tbl_document_has_tbl_document WHERE document_id = {0};", parentDocumentId), 0, ref listOfSubDocumentsInThisDocument);
            return listOfSubDocumentsInThisDocument;
        }

        /// <summary>
        /// Counts child link rows rather than distinct children.
        /// </summary>
        internal int GetChildDocumentCount(int documentId)
        {
            int count;
            dbCommands.ExecuteSql(string.Format(@"SELECT count(child_document_id) FROM tbl_document_has_tbl_document WHERE document_id = {0};", documentId), 0, out count);
            return count;
        }

        /// <summary>
        /// GetChildTree decides which child tree, if any, the join covers. SELECT DISTINCT returns
        /// each translation once, even when it appears in several paragraphs or child documents.
        /// </summary>
        internal List<int> GetTranslationIdsForDocument(int documentId, DocumentTree tree, bool includeModules)
        {
            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, includeModules);

            string docTransJoin = TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, false, documentId);
            List<int> translationIDs = new List<int>();
            dbCommands.ExecuteSql(string.Format(@"
    SELECT DISTINCT parats.translation_id FROM
    {0}
    ", docTransJoin), 0, ref translationIDs);

            return translationIDs;
        }

        /// <summary>
        /// Same as the overload below, but it discards the containsTranslationInProgress result.
        /// </summary>
        internal int GetTranslationCountForDocument(int documentId, DocumentTree tree, bool includeModules, string langshort, bool gross, bool includeTranslationInProgress)
        {
            bool containsTranslationInProgress;
            return GetTranslationCountForDocument(documentId, tree, includeModules, langshort, gross, includeTranslationInProgress, out containsTranslationInProgress);
        }

        /// <summary>
        /// Counts base-language translation links in the document. gross counts distinct
        /// translation ids, and otherwise every joined row is counted. For a target language other
        /// than the base, only translations that have a target-language span are counted, plus,
        /// when requested, those with an in-progress status in that language. The flag is read from
        /// a second result column.
        /// </summary>
        internal int GetTranslationCountForDocument(int documentId, DocumentTree tree, bool includeModules, string langshort, bool gross, bool includeTranslationInProgress, out bool containsTranslationInProgress)
        {
            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, includeModules);

            string docTransJoin = TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, true, documentId);

            // Example: one translation used in three paragraphs gives 1 with gross and 3 without.
            string fields = gross
                ? "COUNT(DISTINCT parats.translation_id)"
                : "COUNT(parats.translation_id)";

            // This column refers to sta and tg_sts, which exist only in the joins
            // AppendOuterJoinsForTargetTranslation adds for a non-base language. That is why the
            // condition matches the one below that reads counts[1].
            if (includeTranslationInProgress && langshort != dbCommands.GetBaseLanguageShort())
            {
                 fields += ",  IFNULL(max(sta.translationInProgress IS NOT NULL AND tg_sts.translation_id IS NULL),0)  as 'containsTranslationInProgress' "; //as it is a n inner left join, if the value is null we assume it is not at trans prog
            }
            

            string baseLanguageShort = dbCommands.GetBaseLanguageShort();
            StringBuilder sqlBuilder = new StringBuilder();
            // The base-language filter is added right after the join text, so it depends on that
            // text ending in a clause that accepts AND.
            sqlBuilder.AppendFormat(@"
                SELECT {0} FROM
                -- DOCTS JOIN START
                {1}
                -- DOCTS JOIN END
                AND languages_short_id = '{2}'", fields, docTransJoin, baseLanguageShort);

            // For the base language no outer joins are added, so every source translation is
            // counted.
            if (langshort != baseLanguageShort)
            {
                AppendOuterJoinsForTargetTranslation(baseLanguageShort, langshort, includeTranslationInProgress, sqlBuilder);
            }

            object[] counts;
            dbCommands.ExecuteSql(sqlBuilder.ToString(), out counts);
            int count = Convert.ToInt32(counts[0]);

            containsTranslationInProgress = false;

            // counts[1] exists only when the flag column was added, so the same two conditions
            // guard this read.
            if (includeTranslationInProgress && langshort != baseLanguageShort)
            {
                if (Convert.ToBoolean(counts[1]))
                {
                    containsTranslationInProgress = true;
                }
            }

            return count;
        }

        /// <summary>
        /// Counts joined rows with no language filter and no DISTINCT, so a translation in several
        /// paragraphs is counted each time.
        /// </summary>
        internal int GetTranslationCountForDocument(int documentId, DocumentTree tree, bool includeModules)
        {
            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, includeModules);


            string docTransJoin = TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, false, documentId);
            
            int count;
            dbCommands.ExecuteSql(string.Format(@"
    SELECT COUNT(parats.translation_id) FROM
    {0}", docTransJoin), 0, out count);
            return count;
        }

        /// <summary>
        /// Sums tbl_span words and characters over the span/translation pairs chosen by the inner
        /// subquery, with the same target-language filtering as the count. gross adds DISTINCT so a
        /// repeated pair counts once. It returns 0 on success and -1 when there is no reader or no
        /// row; on -1 both ref values are left unchanged.
        /// </summary>
        internal int GetStatisticsForDocument(int documentId, DocumentTree tree, bool includeModules, string mainLangShort, string langshort, bool gross, bool includeTranslationInProgress, ref int wordsCount, ref int charactersCount)
        {
            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, includeModules);


            string docTransJoin = TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, true, documentId);


            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT sum(`words`), sum(`characters`) FROM
    tbl_span
    INNER JOIN
    (
    SELECT {0} sts.span_id, sts.translation_id FROM
    {1}
    AND sp.languages_short_id = '{2}'
    ", gross ? "DISTINCT" : string.Empty, docTransJoin, mainLangShort);

            // The call needs no check of its own, because the method appends nothing when the two
            // languages are the same.
            AppendOuterJoinsForTargetTranslation(mainLangShort, langshort, includeTranslationInProgress, sqlBuilder);

            // Closes the subquery as spans and joins it back on id_span, so each span row is
            // summed once per subquery row.
            sqlBuilder.Append(@"
    ) spans
    on spans.span_id = id_span
    ");

            using (var reader = dbCommands.ExecuteReader(sqlBuilder.ToString()))
            {
                if (reader != null && reader.Read())
                {
                    // SUM over no rows gives NULL, which is stored as 0.
                    wordsCount = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                    charactersCount = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                }
                else
                {
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Appends a LEFT OUTER JOIN to target-language style_set/span pairs by translation id.
        /// When requested, it also appends one to in-progress statuses in that language. It then
        /// adds a WHERE that keeps rows with a target span, or with such a status. The text refers
        /// to parats, so the query it extends must already contain that alias.
        /// </summary>
        private static void AppendOuterJoinsForTargetTranslation(string mainLangShort, string langshort, bool includeTranslationInProgress, StringBuilder sqlBuilder)
        {
            if (langshort != mainLangShort)
            {
                sqlBuilder.AppendFormat(@"
    LEFT OUTER JOIN
	(
		tbl_style_set tg_sts
		INNER JOIN
		tbl_span tg_sp
		ON tg_sp.id_span = tg_sts.span_id
		AND tg_sp.languages_short_id = '{0}'
    )
    ON tg_sts.translation_id = parats.translation_id
    ", langshort);

                // Only statuses with translationInProgress = 1 in the target language match; other
                // translations get NULL tssta columns.
                if (includeTranslationInProgress)
                {
                    sqlBuilder.AppendFormat(@"
    LEFT OUTER JOIN
	(
		tbl_translation_set_has_tbl_status tssta
		INNER JOIN
		tbl_status sta
		ON sta.id_status = tssta.status_id
		AND sta.languages_short_id = '{0}'
		AND sta.translationInProgress = 1       
    )
    ON parats.translation_id = tssta.translation_id
    ", langshort);
                }

                sqlBuilder.Append(@"
    WHERE tg_sp.id_span IS NOT NULL
    ");

                // Without this OR, a translation that is only in progress would be dropped for
                // lacking a target span.
                if (includeTranslationInProgress)
                {
                    sqlBuilder.Append(@"
    OR tssta.translation_id IS NOT NULL
    ");
                }
            }
        }

        /// <summary>
        /// Returns a target language when at least one base-language span of the document has some
        /// translations with a target span and some without. If the document has no spans in the
        /// main language, no per-language queries run and the list comes back empty.
        /// </summary>
        internal List<string> DocumentIsAutoTranslatable(int documentId, DocumentTree tree, bool includeModules, string mainLangShort, List<string> targetLanguagesShort)
        {
            // get all the different spans in the document
            // for all target languages, get all the translations and check the percentage of source translations that have target translation equivalent
            List<string> resultingAutoTranslatables = new List<string>();

            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, includeModules);

            string docTransJoin = TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, true, documentId);
            List<int> spanIds = new List<int>();
            dbCommands.ExecuteSql(string.Format(@"
	select distinct id_span from
	{0}
    AND languages_short_id = '{1}';", docTransJoin, mainLangShort), 0, ref spanIds);

            if (spanIds.Count > 0)
            {
                foreach (var lang in targetLanguagesShort)
                {
                    // HAVING COUNT(DISTINCT sp_tg.id_span IS NULL) > 1 keeps a source span only
                    // when its joined rows include both a matched and an unmatched target. MySQL
                    // COUNT(*) comes back as a boxed long, and an int cannot be unboxed straight
                    // from it, hence the double cast.
                    int countSpansWithoutTranslations = (int)(long)dbCommands.ExecuteScalar(@"
SELECT COUNT(*) FROM
(
SELECT sp_src.id_span
FROM

tbl_style_set sts_src
INNER JOIN tbl_span sp_src
ON sts_src.span_id = sp_src.id_span
AND sp_src.languages_short_id = '{0}'
LEFT OUTER JOIN
(
	tbl_style_set sts_tg
	INNER JOIN tbl_span sp_tg
	ON sts_tg.span_id = sp_tg.id_span
	AND sp_tg.languages_short_id = '{1}'
)
ON sts_src.translation_id = sts_tg.translation_id

WHERE sts_src.span_id IN ({2})
GROUP BY sp_src.id_span
HAVING COUNT(DISTINCT sp_tg.id_span IS NULL) > 1
) AS spans_partial_translation;", mainLangShort, lang, spanIds.CommaSeperated());

                    if (countSpansWithoutTranslations > 0)
                    {
                        resultingAutoTranslatables.Add(lang);
                    }
                }
            }

            return resultingAutoTranslatables;
        }

        internal bool DocumentIsFullyTranslated(int documentId, string langShort, bool includeModules, bool modulesOnly)
        {
            // Returns false unless save_state is 2. A result that is not an int becomes null
            // through as int?, and null never equals 2.
            if (2 != (dbCommands.ExecuteScalar(@"SELECT save_state FROM tbl_document WHERE id_document = {0}", documentId) as int?))
            {
                return false;
            }

            long countAllTranslatedSpans = 0;
            // Counts base-language translations in the document that have no span in langShort.
            // The document is fully translated only when this count is zero. includeModules picks
            // the Module child tree or none, and modulesOnly is passed through to the join
            // builder.
            countAllTranslatedSpans = (long)dbCommands.ExecuteScalar(@"SELECT count(parats.translation_id) FROM
{0}
AND sp.languages_short_id = '{1}'

LEFT OUTER JOIN
(
tbl_style_set stsTrans
INNER JOIN

tbl_span spTrans
ON spTrans.id_span = stsTrans.span_id
AND spTrans.languages_short_id = '{2}'
)
ON sts.translation_id = stsTrans.translation_id
WHERE spTrans.id_span is null;", TransRelCommandsShared.GetJoinOfDocumentAndTranslations(includeModules ? DocumentTree.Module : (DocumentTree?)null,
                                                                                         true, documentId, modulesOnly),
                                dbCommands.GetBaseLanguageShort(),
                                langShort);

            return countAllTranslatedSpans == 0;
        }

        /// <summary>
        /// Lists the language of each span attached to the translation set. A language appears once
        /// per span, so it can repeat.
        /// </summary>
        internal List<string> GetTranslationSetAvailableLanguages(int translationSetId)
        {
            List<string> languageIds = new List<string>();
            dbCommands.ExecuteSql(string.Format(@"
                    SELECT languages_short_id FROM
                    tbl_style_set
                    INNER JOIN
                    tbl_span
                    ON id_span = span_id
                    AND translation_id = {0};           
             ", translationSetId), 0, ref languageIds);

            return languageIds;
        }


        /// <summary>
        /// Copies the source book's translation links and paragraph links onto target paragraphs
        /// named by paraUniquesSourceTarget. It also copies child-document links, but only when
        /// both books are Document trees. Nothing is written until RunPreparedCommandScript runs at
        /// the end, and its result is returned.
        /// </summary>
        internal bool CopyTranslationRelationsToOtherBook(Dictionary<string, string> paraUniquesSourceTarget, int fromBookId, DocumentTree fromTree, int toBookId, DocumentTree toTree)
        {
            Dictionary<int, Dictionary<int, int>> translationsPosIds, modulesPosIds;
            Dictionary<int, string> paraUniquesAndPosIds;
            Dictionary<int, string> paraUniquesAndPosIdsWithCorrectPair = new Dictionary<int, string>();

            Dictionary<string, Dictionary<int, int>> newParaUniquesAndPosIds = new Dictionary<string, Dictionary<int, int>>();

            // Child documents are read only for a Document tree, so for any other tree
            // modulesPosIds is empty.
            GetPositionsAndIdsFromDocument(fromBookId, fromTree == DocumentTree.Document, out translationsPosIds, out modulesPosIds, out paraUniquesAndPosIds);

            foreach (int posId in paraUniquesAndPosIds.Keys)
            {
                int id = posId;
                string key = paraUniquesAndPosIds[id];

                // Source paragraphs missing from paraUniquesSourceTarget are skipped entirely.
                if (translationsPosIds.ContainsKey(id) && paraUniquesSourceTarget.ContainsKey(key))
                {
                    //the paragraphs will be moved to the target book and will have new ids, so we apply new key to have a parallel of both books having changed
                    string newKey = paraUniquesSourceTarget[key];
                    paraUniquesAndPosIdsWithCorrectPair.Add(id, newKey);

                    // When two source paragraphs map to the same target, only the first one's
                    // translations are copied, but both paragraph links are.
                    if (!newParaUniquesAndPosIds.ContainsKey(newKey))
                        newParaUniquesAndPosIds.Add(newKey, translationsPosIds[id]);
                }
            }

            // move all the paragraph relationships
            int rowsAffected = newParaUniquesAndPosIds.Sum(pair => pair.Value.Count());
            // The total row count and the running index are passed to GetPrepareCommandOption, so
            // each prepared insert knows its place in the batch.
            int index = 0;
            foreach (string key in newParaUniquesAndPosIds.Keys)
            {
                var currentParagraph = key;
                foreach (int posId in newParaUniquesAndPosIds[currentParagraph].Keys)
                {
                    int translationId = posId;

                    index++;
                    var option = dbCommands.GetPrepareCommandOption(rowsAffected, index, true);
                    // The third argument is the source pos and the fourth the translation_id, so
                    // translations keep their positions.
                    PrepareAddTranslationToParagraph(option, currentParagraph, translationId, newParaUniquesAndPosIds[currentParagraph][translationId]);
                }
            }

            // move all the paragraphs
            rowsAffected = paraUniquesAndPosIdsWithCorrectPair.Count;
            index = 0;
            foreach (int posId in paraUniquesAndPosIdsWithCorrectPair.Keys)
            {
                index++;
                var option = dbCommands.GetPrepareCommandOption(rowsAffected, index, true);

                // Each target paragraph is linked to toBookId at the paranum its source had.
                PrepareAddParagraphToDocument(option, toBookId, posId, paraUniquesAndPosIdsWithCorrectPair[posId]);
            }

            if (fromTree == DocumentTree.Document && toTree == fromTree)
            {
                // move all the child documents
                rowsAffected = modulesPosIds.Count;
                index = 0;
                foreach (int posId in modulesPosIds.Keys)
                {
                    index++;
                    var option = dbCommands.GetPrepareCommandOption(rowsAffected, index, true);

                    // Each entry holds exactly one pair: child_document_id as the key and paranum
                    // as the value.
                    var idsParaNum = modulesPosIds[posId].First();
                    PrepareAddChildDocument(option, toBookId, posId, idsParaNum.Key, idsParaNum.Value);
                }
            }

            return dbCommands.RunPreparedCommandScript();
        }

        /// <summary>
        /// For each document tree, fills resultingBookIds with translation id -&gt; ids of
        /// documents containing it. It also fills resultingBookNames and externalDocumentIds the
        /// first time a document is seen. If resultingBookIds is not empty on entry, it must
        /// already hold every tree and translation id the query can return, or the indexing below
        /// throws.
        /// </summary>
        internal void AddBooksForSearchResults(Dictionary<int, List<int>> resultingTranslationIds, Dictionary<DocumentTree, Dictionary<int, List<int>>> resultingBookIds, Dictionary<int, string> resultingBookNames, Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds)
        {
            int[] uniqueTranslationIds = resultingTranslationIds.SelectMany(pair => pair.Value).Distinct().ToArray();

            if (resultingBookIds.Count == 0)
            {
                // prepare the tree keys and the value dictionaries
                foreach (DocumentTree docTree in Enum.GetValues(typeof(DocumentTree)))
                {
                    // Seeds every DocumentTree value with an empty list per translation, so the
                    // indexing below finds its keys.
                    resultingBookIds[docTree] = uniqueTranslationIds.ToDictionary(id => id, id => new List<int>());
                }
            }

            if (uniqueTranslationIds.Length > 0)
            {
                StringBuilder sqlSb = new StringBuilder(@"
SELECT `name` as book_name, translation_id, id_document as book_id, doc.tree, ");

                ReadDatabaseNodeCommands.AppendExternalDocumentIdFields(sqlSb);

                sqlSb.Append(@"
FROM");
                TransRelCommandsShared.AppendJoinOfDocumentsByTranslations(sqlSb, false, uniqueTranslationIds);
                ReadDatabaseNodeCommands.AppendExternalDocumentsJoin(null, sqlSb);

                sqlSb.Append(@"
ORDER BY `name`");

                using (var reader = dbCommands.ExecuteReader(sqlSb.ToString()))
                {
                    // A null reader returns with only the seeded, empty lists.
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        int translationId = reader.GetInt32(1);
                        int documentId = reader.GetInt32(2);
                        string bookName = reader.GetString(0);
                        DocumentTree docTree = (DocumentTree)reader.GetInt32(3);
                        // A document appears once per matching translation, so its id can land in
                        // several lists. Name and external id are recorded only the first time.
                        resultingBookIds[docTree][translationId].Add(documentId);
                        if (!resultingBookNames.ContainsKey(documentId))
                        {
                            resultingBookNames.Add(documentId, bookName);

                            // for each such book collect the related parent document id
                            KeyValuePair<DocumentType, int>? externalDocumentId = null;
                            // Columns 4 to 7 come from AppendExternalDocumentIdFields. as int?
                            // turns DBNull into null. The first non-null column wins, in the order
                            // Issue, Author, Resource, Custom.
                            int? issueId = reader.GetValue(4) as int?;
                            int? authorId = reader.GetValue(5) as int?;
                            int? resourceId = reader.GetValue(6) as int?;
                            int? customId = reader.GetValue(7) as int?;

                            if (issueId.HasValue)
                                externalDocumentId = new KeyValuePair<DocumentType, int>(DocumentType.Issue, issueId.Value);
                            else if (authorId.HasValue)
                                externalDocumentId = new KeyValuePair<DocumentType, int>(DocumentType.Author, authorId.Value);
                            else if (resourceId.HasValue)
                                externalDocumentId = new KeyValuePair<DocumentType, int>(DocumentType.Resource, resourceId.Value);
                            else if (customId.HasValue)
                                externalDocumentId = new KeyValuePair<DocumentType, int>(DocumentType.Custom, customId.Value);

                            // add to the list retrieved to the calling caller
                            if (externalDocumentId.HasValue)
                                externalDocumentIds.Add(documentId, externalDocumentId.Value);
                        }
                    }
                }
            }
        }
    }
}

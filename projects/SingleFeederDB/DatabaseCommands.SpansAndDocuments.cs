/*
 * Implements the span, style, stylesheet and document part of the database command class. Most
 * public methods hand their arguments straight to a helper object (para, readTranslation,
 * writeTranslation, cat, docx, docxShared, pptx, large, transRel, statisticCom) and return its
 * result unchanged. The methods that build SQL themselves compose it with String.Format: numeric
 * ids go in directly, language codes pass through EscapeSqlLiteral, and the stylesheet name is
 * sent as a parameter. DeleteStyleValues walks the style hierarchy top-down: it collects the child
 * style rows, clears foreign keys that point at them, recursively deletes dependent rows, and
 * removes the collected rows last. GetTranslationByUnformattedText finds a source span by CRC32
 * and exact text, then reads that translation's texts in the requested target languages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using Ninject.Modules;

namespace SingleFeeder
{
    using Ninject;

    public partial class DatabaseCommands : NinjectModule, IDatabaseCommands, IInitializable, IDatabaseConnector
    {

        /// <summary>
        /// Supplies CRC32OfString for GetTranslationByUnformattedText; while it is null that method
        /// throws before any query runs.
        /// </summary>
        private IHelperFunctions helperFunc;

        /// <summary>
        /// Doubles every backslash and single quote so the value can be placed inside a
        /// single-quoted SQL literal, e.g. O'Neil becomes O''Neil and a\b becomes a\\b; null is
        /// returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Deletes all style rows of type T that belong to parentId, including the rows that depend
        /// on them. T and deleteFrom choose the table names through GetStyleTableNamesForeignKeys.
        /// The steps run in order: collect ids, clear foreign keys, recurse into dependent types,
        /// and delete the collected rows last. Returns false as soon as a statement fails; because
        /// noProblem is combined with &amp;&amp;, no further statement runs after the first
        /// failure.
        /// </summary>
        public bool DeleteStyleValues<T>(int parentId, StyleValuesRelatedTo deleteFrom)
        {
            // styleTableName1 is the style table being deleted from; recordIdColumnName names the
            // parent side, used as a column prefix or as a table name depending on the branch.
            string styleTableName1, styleTableName2, recordIdColumnName;

            this.GetStyleTableNamesForeignKeys<T>(deleteFrom, out styleTableName1, out styleTableName2, out recordIdColumnName);

            // Ids of the style rows that will be removed at the end; they also serve as parent ids
            // for the recursive deletes.
            List<int> deletedTableIds = new List<int>();
            // external marks the case where the parent row holds the foreign key to the style row,
            // so that key must be cleared first.
            string sql; bool external = false;

            // Example for the bottom case with styleTableName1 "x", recordIdColumnName "p" and
            // parentId 5: SELECT id_x FROM tbl_x WHERE y_id is formed as p_id = 5, giving every x
            // row owned by parent 5.
            if (String.IsNullOrEmpty(styleTableName2))
            {
                // we are at the bottom of the hierarchy - all level styles are deleted here
                sql = String.Format("SELECT id_{0} FROM tbl_{0} WHERE {1}_id = {2}", styleTableName1, recordIdColumnName, parentId);
            }
            else
            {
                // second table - delete its children first too
                external = true;
                // styleTableName2 only chooses this branch and does not appear in the query. With
                // styleTableName1 "x", recordIdColumnName "p" and parentId 5 the query becomes
                // SELECT id_x FROM tbl_x WHERE id_x = (SELECT x_id FROM tbl_p WHERE id_p = 5),
                // which returns the one style row the parent points to.
                sql = String.Format("SELECT id_{0} FROM tbl_{0} WHERE id_{0} = (SELECT {0}_id FROM tbl_{1} WHERE id_{1} = {2})", styleTableName1, recordIdColumnName, parentId);
            }
            
            // All ids are read into the list and the reader is disposed before any UPDATE or
            // DELETE is issued.
            using (DataReaderWrapper rdr1 = this.ExecuteReader(sql))
            {
                while (rdr1.Read())
                {
                    deletedTableIds.Add(rdr1.GetInt32(0));
                }
            }

            // noProblem stays true only while every statement so far has reported success.
            bool noProblem = true; int id_table1;
            if (external)
            {
                // we are deleting external keys first if there are any
                foreach (int idt in deletedTableIds)
                {
                    id_table1 = idt;
                    // The parent row's foreign key must be cleared before the style row is
                    // deleted, or the later DELETE would leave a dangling reference; ExecuteSql
                    // gives 1 for a statement that ran, whatever its row count, and a failed one
                    // stops the loop and makes the method return false.
                    noProblem = noProblem && this.ExecuteSql(String.Format("UPDATE tbl_{0} SET {1}_id = null WHERE {1}_id = {2}", recordIdColumnName, styleTableName1, id_table1)) == 1;
                    if (!noProblem)
                        break;
                }
            }

            // relatedTypes and enumValue are used only when one of the three branches below sets
            // additionalRelationTableDelete; the Stylesheet default is never passed on.
            bool additionalRelationTableDelete = false; Type[] relatedTypes = null;
            StyleValuesRelatedTo enumValue = StyleValuesRelatedTo.Stylesheet;

            if (typeof(T) == typeof(StyleDefAttribute))
            {
                // LinkedStyle_id and BasedOn_id can reference other style definitions, so they are
                // nulled before the rows are removed, for every style definition of the parent.
                noProblem = noProblem && this.ExecuteSql(String.Format("UPDATE tbl_{0} set LinkedStyle_id = null, BasedOn_id = null WHERE {1}_id = {2}", styleTableName1, recordIdColumnName, parentId)) == 1;
                // Style definitions own rows of every type in stylePropertyTypes, and each type is
                // deleted through a recursive call per definition.
                additionalRelationTableDelete = true;
                relatedTypes = stylePropertyTypes;
                enumValue = StyleValuesRelatedTo.StyleDefinition;
            }
            else if (typeof(T) == typeof(ListStyleAttribute))
            {
                // A list style owns list level styles, and those own span styles in turn, so
                // deleting a list style cascades two levels through the recursion.
                additionalRelationTableDelete = true;
                relatedTypes = new Type[] { typeof(ListLevelStyleAttribute) };
                enumValue = StyleValuesRelatedTo.ListStyle;
            }
            else if (typeof(T) == typeof(ListLevelStyleAttribute))
            {
                // A list level style owns span styles; SpanStyleAttribute has no branch here, so
                // the recursion stops at that level.
                additionalRelationTableDelete = true;
                relatedTypes = new Type[] { typeof(SpanStyleAttribute) };
                enumValue = StyleValuesRelatedTo.ListLevelStyle;
            }

            if (additionalRelationTableDelete)
            {
                // For every collected style row, each dependent type is deleted with that row's id
                // as the new parentId. The inner break leaves only the inner loop, but once
                // noProblem is false the && stops all later calls.
                foreach (int idt in deletedTableIds)
                {
                    id_table1 = idt;
                    foreach (var item in relatedTypes)
                    {
                        // Calls DeleteStyleValues<item>(id_table1, enumValue) by reflection
                        // because item is only known at run time; the boxed bool result is unboxed
                        // here.
                        noProblem = noProblem && (bool)SimpleHelper.RunGenericMethod(this, typeof(DatabaseCommands), "DeleteStyleValues", item, new object[] { id_table1, enumValue });
                        if (!noProblem)
                            break;
                    }
                }
            }

            // The List<int> argument selects the private overload, so the collected rows are
            // removed only after their dependents and references are gone.
            return noProblem && this.DeleteStyleValues<T>(deletedTableIds);
        }

        /// <summary>
        /// Removes the given rows of T's style table in one statement; ids 4 and 7 give DELETE FROM
        /// tbl_x WHERE id_x IN (4, 7), with x taken from GetStyleTableNamePart&lt;T&gt;().
        /// </summary>
        private bool DeleteStyleValues<T>(List<int> recordIds)
        {
            if (recordIds.Count == 0) // avoids sql exception
                return true;
            // ExecuteSql gives 1 when the statement ran, however many rows it deleted.
            return this.ExecuteSql(String.Format("DELETE FROM tbl_{0} WHERE id_{0} IN ({1})", GetStyleTableNamePart<T>(), String.Join(", ", recordIds.ToArray()))) == 1;

        }

        public bool UpdateStylesheetName(int stylesheetId, string newName)
        {
            int rowCount = 0;
            return this.ExecuteNonQueryWithParam(String.Format("UPDATE tbl_stylesheet SET stylesheetName = @newName WHERE id_stylesheet = {0}", stylesheetId),
                        MySqlWrapper.CreateParameter("@newName", DatabaseHelper.EncodeString(newName)), ref rowCount);
        }

        /// <summary>
        /// Removes only the tbl_stylesheet row. The affected row count is discarded, so the result
        /// is the command's success flag and not whether a row existed.
        /// </summary>
        public bool DeleteStylesheet(int stylesheetId)
        {
            int rowCount = 0;
            return this.ExecuteNonQuery(String.Format("DELETE FROM tbl_stylesheet WHERE id_stylesheet = {0}", stylesheetId), ref rowCount);
        }

        /// <summary>
        /// The paragraph methods from here to PrepareUpdateParagraph pass their arguments to
        /// this.para unchanged.
        /// </summary>
        public Dictionary<string, Dictionary<Enum, object>> GetParagraphsForBook(int bookId)
        {
            return this.para.GetParagraphsForBook(bookId);
        }

        public HashSet<string> GetParagraphUniques()
        {
            return this.para.GetParagraphUniques();
        }

        public void PrepareInsertParagraph(string paragraphUnique, Dictionary<Enum, object> data)
        {
            this.para.PrepareInsertParagraph(paragraphUnique, data);
        }

        public bool ExecuteParagraphBulkInsert()
        {
            return this.para.ExecuteParagraphBulkInsert();
        }

        public void PrepareUpdateParagraph(PrepareCommandOption option, string paragraphUnique, Dictionary<Enum, object> data, int bookId)
        {
            this.para.PrepareUpdateParagraph(option, paragraphUnique, data, bookId);
        }

        /// <summary>
        /// ExecuteSql reads column 0 of the first row into styleSetId. When it returns 1 the
        /// span_set_id is returned; any other code, e.g. 0, is returned as it stands in place of an
        /// id.
        /// </summary>
        public int GetTranslationSpanSetId(int translationSetId, string langShort)
        {
            int styleSetId;
            int dbResult = this.ExecuteSql(String.Format("SELECT span_set_id FROM tbl_translation_set WHERE languages_short_id = '{0}' AND id_translation = {1}", EscapeSqlLiteral(langShort), translationSetId) , 0, out styleSetId);
            if(dbResult == 1)
                return styleSetId;
            return dbResult;
        }

       
        /// <summary>
        /// Passes the single-translation lookup to readTranslation with its out parameters
        /// unchanged.
        /// </summary>
        public int GetSpansAndStylesSingle(int translationSetId, string langShort,
            out int spanId, out string text,
            out int styleSetId, out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            return this.readTranslation.GetSpansAndStyles(translationSetId, langShort, out spanId, out text, out styleSetId, out styles);
        }

        /// <summary>
        /// The list is created here and passed by ref so readTranslation can fill it for the
        /// caller; the module XAML and module name outputs are discarded.
        /// </summary>
        public int GetSpansAndStyles(int bookId, string langShort, bool includeModules,
                                     out List<int> allTranslationIdsOfBook,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            allTranslationIdsOfBook = new List<int>();
            Dictionary<int, string> xamls, moduleNames;
            return this.readTranslation.GetSpansAndStyles(bookId, includeModules, langShort, out spanIds, out texts, out styleSetIds, out styleIds, out styles, out xamls, out moduleNames, ref allTranslationIdsOfBook);
        }

        /// <summary>
        /// Same call as the overload above, but with a null id list and includeModules taken from
        /// the caller; module XAML and names are discarded.
        /// </summary>
        public int GetSpansAndStylesTargetLanguage(int bookId, bool includeModules, string targetLangShort,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            Dictionary<int, string> xamls, moduleNames;
            List<int> allTranslationIdsOfBook = null;
            return this.readTranslation.GetSpansAndStyles(bookId, includeModules, targetLangShort, out spanIds, out texts, out styleSetIds, out styleIds, out styles, out xamls, out moduleNames, ref allTranslationIdsOfBook);
        }

        /// <summary>
        /// Passes excludeTranslationInProgressForlanguage on to readTranslation together with the
        /// source language.
        /// </summary>
        public int GetSpansAndStylesSourceLanguage(int bookId, bool isDocument, string sourceLangShort, string excludeTranslationInProgressForlanguage,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            return this.readTranslation.GetSpansAndStyles(bookId, isDocument, sourceLangShort, out spanIds, out texts,
                out styleSetIds, out styleIds, out styles, excludeTranslationInProgressForlanguage);
        }

        /// <summary>
        /// The only overload that hands the module XAML and module name dictionaries back to the
        /// caller; the id list passed on is null.
        /// </summary>
        public int GetSpansAndStyles(int bookId, bool includeModules, string langShort,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles,
                                     out Dictionary<int, string> moduleXamls, out Dictionary<int, string> moduleNames)
        {
            List<int> allTranslationIdsOfBook = null;
            return this.readTranslation.GetSpansAndStyles(bookId, includeModules, langShort, out spanIds, out texts,
                out styleSetIds, out styleIds, out styles, out moduleXamls, out moduleNames, ref allTranslationIdsOfBook);
        }

        public int GetSpansAndStyles(int bookId, bool isDocument, string langShort,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            return this.readTranslation.GetSpansAndStyles(bookId, isDocument, langShort, out spanIds, out texts, out styleSetIds, out styleIds, out styles);
        }

        /// <summary>
        /// Reads spans and styles for an explicit list of translation set ids rather than a whole
        /// book.
        /// </summary>
        public int GetSpansAndStyles(List<int> translationSetIds, string langShort,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            return this.readTranslation.GetSpansAndStyles(translationSetIds, langShort, out spanIds, out texts, out styleSetIds, out styleIds, out styles);
        }

        /// <summary>
        /// Looks up spans by CRC32 in langShort, passing exceptTranslationId along to
        /// readTranslation.
        /// </summary>
        public int GetSpansAndStyles(int exceptTranslationId, string crc32, string langShort,
                                     out Dictionary<int, int> spanIds, out Dictionary<int, string> texts,
                                     out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds,
                                     out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            return this.readTranslation.GetSpansAndStyles(exceptTranslationId, crc32, langShort, out spanIds, out texts,
                out styleSetIds, out styleIds, out styles);
        }


        public int GetStyles(List<int> spanIds, out Dictionary<int, int> spanIdsByTranslationIds, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            return this.readTranslation.GetStyles(spanIds, out spanIdsByTranslationIds,
                out styleSetIds, out styleIds, out styles);
        }

        public int GetStyleDuplicates(Dictionary<int, int> spanIds, out Dictionary<int, List<int>> otherTranslationIds, out Dictionary<int, int> duplicateSpanIds, out Dictionary<int, int> duplicateStyleSetIds, out Dictionary<int, List<int>> duplicateStyleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> duplicateStyles)
        {
            return this.readTranslation.GetStyleDuplicates(spanIds, out otherTranslationIds, out duplicateSpanIds, out duplicateStyleSetIds, out duplicateStyleIds, out duplicateStyles);
        }

        public List<int> GetDocumentFoundTranslationIds(int documentId, string languageShort)
        {
            return this.readTranslation.GetDocumentFoundTranslationIds(documentId, languageShort);
        }

        public int GetStyleSetId(int translationId, int spanId)
        {
            return this.readTranslation.GetStyleSetId(translationId, spanId);
        }

        public int GetSpansPaired(List<int> sourceSpanIds, string targetLanguage, out Dictionary<int, int> sourceTargetSpanIds, out Dictionary<int, string> targetTexts)
        {
            return this.readTranslation.GetSpansPaired(sourceSpanIds, targetLanguage, out sourceTargetSpanIds, out targetTexts);
        }

        /// <summary>
        /// Wraps the single id in a list and takes its entry from both result dictionaries; if
        /// readTranslation leaves translationId out of either, the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void GetDependentTranslationIds(int translationId, out HashSet<int> translationIds, out HashSet<int> spanIds)
        {
            Dictionary<int, HashSet<int>> tranIdArray, spanIdArray;
            this.readTranslation.GetDependentTranslationIds(new List<int>() { translationId }, out tranIdArray, out spanIdArray);
            translationIds = tranIdArray[translationId]; spanIds = spanIdArray[translationId];
        }

        /// <summary>
        /// Passes the span id to readTranslation, which fills the three dependency dictionaries.
        /// </summary>
        public void GetDependentTranslations(int spanId, out Dictionary<string, int> spanIds, out Dictionary<int, List<int>> styleSetIds, out Dictionary<int, int> translationIds)
        {
            this.readTranslation.GetDependentTranslations(spanId, out spanIds, out styleSetIds, out translationIds);
        }

        public void GetDependentTranslationIds(List<int> translationIds, out Dictionary<int, HashSet<int>> otherTranslationIds, out Dictionary<int, HashSet<int>> otherSpanIds)
        {
            this.readTranslation.GetDependentTranslationIds(translationIds, out otherTranslationIds, out otherSpanIds);
        }

        public void GetDependentTranslationIds(List<int> translationIds, out Dictionary<int, HashSet<int>> otherTranslationIds, out Dictionary<int, HashSet<int>> otherSpanIds, out Dictionary<int, HashSet<int>> spanAndTranslationIds, out Dictionary<int, string> spanLanguages)
        {
            this.readTranslation.GetDependentTranslationIds(translationIds, out otherTranslationIds, out otherSpanIds, out spanAndTranslationIds, out spanLanguages);
        }

        public bool IsSpanChangeAllowed(string newSpan, int spanId, string langShort)
        {
            return this.readTranslation.IsSpanChangeAllowed(newSpan, spanId, langShort);
        }

        public Dictionary<int, KeyValuePair<int, int>> GetSpanWordsAndCharacters(List<int> spanIds)
        {
            return this.readTranslation.GetSpanWordsAndCharacters(spanIds);
        }

        public Dictionary<string, Dictionary<int, string>> GetSpansForCRCs(List<string> crcList)
        {
            return this.readTranslation.GetSpansForCRCs(crcList);
        }

        public Dictionary<int, Dictionary<string, string>> GetTargetSpans(List<int> sourceSpanIds, string sourceLanguageShort, List<string> targetLanguagesShort)
        {
            return this.readTranslation.GetTargetSpans(sourceSpanIds, sourceLanguageShort, targetLanguagesShort);
        }

        /// <summary>
        /// Both outputs start at -1 so a caller can tell a missing value. The INNER JOIN requires a
        /// span in langShort for the translation set, while the LEFT OUTER JOIN lets the row appear
        /// even without a style set in that language. Returns 1 when a row is found, 0 when none
        /// is, and -1 after showing the exception in a message box. Only the first row is read.
        /// </summary>
        public int GetSpansAndStyles(int translationSetId, string langShort,
                                     out int spanId, out int styleSetId)
        {
            spanId = -1; styleSetId = -1;
            try
            {
                using (DataReaderWrapper rdr = this.ExecuteReader(String.Format(@"SELECT span_id, id_style_set FROM tbl_translation_set ts
                                                                                INNER JOIN
                                                                                tbl_span sp
                                                                                ON id_translation = {0}
                                                                                AND span_id = id_span
                                                                                AND sp.languages_short_id = '{1}'
                                                                                LEFT OUTER JOIN
                                                                                tbl_style_set sts
                                                                                ON
                                                                                translation_id = id_translation
                                                                                AND sts.languages_short_id = sp.languages_short_id
                                                                                ", translationSetId, EscapeSqlLiteral(langShort))))
                {
                    if (rdr.Read())
                    {
                        spanId = rdr.GetInt32(0);
                        // A null here comes from the outer join finding no style set, and
                        // styleSetId then stays -1.
                        if (!rdr.IsDBNull(1))
                        {
                            styleSetId = rdr.GetInt32(1);
                        }
                        return 1;
                    }
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {
                // Message and stack trace are shown together in one box before the method reports
                // -1.
                this.MessageBoxShow(ex.Message + ex.StackTrace, null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return -1;
            }
        }


        /// <summary>
        /// Returns the id of a span in langShort whose text equals sourceText, or -1. The first
        /// query finds candidates by CRC32; the second reads the texts of those translations in
        /// requiredTargetLangsShort. SourceTranslationExists is true only when an exact text match
        /// was found. targetTexts maps each target language to its first text found and is null
        /// when -1 is returned.
        /// </summary>
        public int GetTranslationByUnformattedText(string sourceText, string langShort, 
            List<string> requiredTargetLangsShort, out bool SourceTranslationExists, out Dictionary<string, string> targetTexts)
        {
            SourceTranslationExists = false;
            Dictionary<int, string> spanIds = new Dictionary<int, string>();
            Dictionary<int, int> foundTranslationIds = new Dictionary<int, int>();
            // The checksum narrows the first query to candidate spans; equal checksums do not
            // prove equal text, so the exact comparison happens further down.
            string crc32 = helperFunc.CRC32OfString(sourceText);

            using (DataReaderWrapper rdrMySql = this.ExecuteReader(String.Format(@"SELECT id_translation, id_span, span FROM
                                                                                tbl_translation_set ts
                                                                                INNER JOIN
                                                                                tbl_style_set sts
                                                                                ON sts.translation_id = id_translation
                                                                                INNER JOIN
                                                                                tbl_span sp
                                                                                ON id_span = sts.span_id
                                                                                AND sp.languages_short_id = '{0}'
                                                                                AND sp.crc32 = '{1}';",
                                                                                EscapeSqlLiteral(langShort), crc32)))
            {
                int tid;
                while (rdrMySql.Read())
                {
                    tid = rdrMySql.GetInt32(0);
                    int spanId = rdrMySql.GetInt32(1);
                    if (!spanIds.ContainsKey(spanId)) // there may be more same sources
                        spanIds.Add(spanId, rdrMySql.GetString(2));
                    // Each translation keeps the first matching span it was read with, so the
                    // second query can map a translation id back to one source span.
                    if (!foundTranslationIds.ContainsKey(tid)) // there may be more same sources
                        foundTranslationIds.Add(tid, spanId);
                }
            }

            // When no candidate span exists the method skips to the end and returns -1 with
            // targetTexts null.
            if (spanIds.Count > 0)
            {
                targetTexts = new Dictionary<string, string>();
                int foundId = -1;

                // The LEFT OUTER JOIN keeps style sets whose span is in another language, giving
                // null span columns. With found ids 3 and 8 and target languages de and fr, the
                // lists become IN (3,8) and IN ('de','fr'), each code passed through
                // EscapeSqlLiteral.
                using (DataReaderWrapper rdrMySql = this.ExecuteReader(String.Format(@"SELECT id_translation, span, languages_short_id FROM
                                            tbl_translation_set
                                            INNER JOIN
                                            tbl_style_set sts
                                            ON id_translation = sts.translation_id
                                            AND id_translation IN ({0})
                                            LEFT OUTER JOIN
                                            tbl_span sp
                                            ON id_span = sts.span_id                                            
                                            AND languages_short_id IN ('{1}')",
                                            String.Join(",", foundTranslationIds.Keys.ToArray()), String.Join("','", requiredTargetLangsShort.Select(EscapeSqlLiteral)))))
                {
                    int tid;
                    while (rdrMySql.Read())
                    {
                        tid = rdrMySql.GetInt32(0);
                        // Both lookups succeed because the query is limited to the keys of
                        // foundTranslationIds, and each of those maps to a span that was added to
                        // spanIds.
                        int spanId = foundTranslationIds[tid];
                        string jan = spanIds[spanId];
                        // This exact comparison filters out spans that only share the CRC32 with
                        // sourceText.
                        if (sourceText == jan)
                        {
                            SourceTranslationExists = true; foundId = spanId;
                            // A null span is a style set outside the requested languages and adds
                            // no target text.
                            if (!rdrMySql.IsDBNull(1))
                            {
                                string langShort2 = rdrMySql.GetString(2);
                                // Only the first text per language is kept; a later row with the
                                // same language is ignored.
                                if (!targetTexts.ContainsKey(langShort2))
                                    targetTexts.Add(langShort2, rdrMySql.GetString(1));
                            }
                        }
                    }
                    // foundId is the span of the last matching row read. If no exact match was
                    // found, execution falls through to the end, where targetTexts is set to null
                    // and -1 is returned.
                    if (foundId > 0)
                    {
                        return foundId; //Span ID
                    }
                }
            }

            targetTexts = null;
            return -1;
        }



        /// <summary>
        /// The span and translation write methods from here to DeleteSpansAndStyles pass their
        /// arguments to this.writeTranslation unchanged.
        /// </summary>
        public bool AddStyleToSet(int styleSetId, Dictionary<StyleAttribute, object> styles)
        {
            return this.writeTranslation.AddStyleToSet(styleSetId, styles);
        }

        public bool AddNewTranslation(int spanId, out int styleSetId, ref int translationId)
        {
            return this.writeTranslation.AddNewTranslation(spanId, out styleSetId, ref translationId);
        }

        public bool AddNewTranslationStyle(int spanId, Dictionary<StyleAttribute, object> styles, out int styleSetId, ref int translationId)
        {
            return this.writeTranslation.AddNewTranslationStyle(spanId, styles, out styleSetId, ref translationId);
        }

        public bool AddOrChangeSpan(string span, string langShort, int characters, int words, string crc32, ref int spanId, ref int styleSetId, ref int translationId, bool overrideBlock = false)
        {
            return this.writeTranslation.AddOrChangeSpan(span, langShort, characters, words, crc32, ref spanId, ref styleSetId, ref translationId, overrideBlock);
        }

        public bool AddNewSpanAndStyle(string span, string langShort, int characters, int words, string crc32, Dictionary<StyleAttribute, object> styles, out int spanId, out int styleSetId, ref int translationId)
        {
            return this.writeTranslation.AddNewSpanAndStyle(span, langShort, characters, words, crc32, styles, out spanId, out styleSetId, ref translationId);
        }

        public bool DeleteSpansAndStyles(Dictionary<int, List<int>> spanAndStyleSetIds)
        {
            return this.writeTranslation.DeleteSpansAndStyles(spanAndStyleSetIds);
        }

        /// <summary>
        /// Passes the category id, which may be null, and the dependency map to this.cat.
        /// </summary>
        public bool UpdateCategoryForTranslationSets(int? categoryId, Dictionary<int, HashSet<int>> tranIdsAndDependencies)
        {
            return this.cat.UpdateCategoryForTranslationSets(categoryId, tranIdsAndDependencies);
        }

        /// <summary>
        /// Removes every style row of the set; the style set row itself stays in place.
        /// </summary>
        public bool DeleteStyles(int styleSetId)
        {
            int rowCount = 0;
            return this.ExecuteNonQuery(String.Format(@"DELETE FROM tbl_style WHERE style_set_id  = {0};", styleSetId), ref rowCount);
        }

        /// <summary>
        /// The enum is cast to its integer value, so a state with value 2 for document 10 gives SET
        /// save_state = 2 WHERE id_document =10. The ExecuteSql result code is returned as it
        /// stands.
        /// </summary>
        public int UpdateDocumentSaveState(int documentId, BookSaveState state)
        {
            string sql = "UPDATE tbl_document SET save_state = " + (int)state + " WHERE id_document =" + documentId + ";";
            return this.ExecuteSql(sql);
        }

        /// <summary>
        /// The DOCX methods from here to DeleteDOCXDocumentByDOCXDocumentId pass their arguments to
        /// this.docx unchanged.
        /// </summary>
        public int AddDOCXDocument(int documentID, string filename, string originalLanguageShort)
        {
            return this.docx.AddDOCXDocument(documentID, filename, originalLanguageShort);
        }

        public bool UpdateDOCXDocumentOriginalBytes(int docxDocumentID, byte[] documentBytes)
        {
            return this.docx.UpdateDOCXDocumentOriginalBytes(docxDocumentID, documentBytes);
        }

        public int GetDOCXDocument(int docxDocumentID, out string filename, out string originalLanguageShort, out int documentId, out int dbVersionNumber)
        {
            return this.docx.GetDOCXDocument(docxDocumentID, out filename, out originalLanguageShort, out documentId, out dbVersionNumber);
        }

        public int GetDOCXDocumentId(int documentId)
        {
            return this.docx.GetDOCXDocumentId(documentId);
        }

        public Dictionary<int, int> GetDOCXDocumentIdsByDocumentIds(int[] docxDocumentIds)
        {
            return this.docx.GetDOCXDocumentIdsByDocumentIds(docxDocumentIds);
        }

        public int GetDOCXDocumentOriginalData(int docxDocumentID, out string filename, out byte[] originalContent)
        {
            return this.docx.GetDOCXDocumentOriginalData(docxDocumentID, out filename, out originalContent);
        }

        public string GetDOCXDocumentOriginalLanguage(int docxDocumentId)
        {
            return this.docx.GetDOCXDocumentOriginalLanguage(docxDocumentId);
        }

        public bool DeleteDOCXDocument(int documentId)
        {
            return this.docx.DeleteDOCXDocument(documentId);
        }

        public bool DeleteDOCXDocumentByDOCXDocumentId(int docxDocumentId)
        {
            return this.docx.DeleteDOCXDocumentByDOCXDocumentId(docxDocumentId);
        }

        /// <summary>
        /// Returns the stored save_state, 0 when the column is null, and -1 when the reader is null
        /// or the document has no row.
        /// </summary>
        public int GetDocumentSaveStatus(int documentId)
        {
            using (DataReaderWrapper rdrMySql = this.ExecuteReader(String.Format(@"SELECT save_state from tbl_document WHERE id_document = {0};",documentId)))
            {
                if(rdrMySql != null && rdrMySql.Read())
                return rdrMySql.IsDBNull(0)? 0 : rdrMySql.GetInt32(0);
            }
            return -1;
        }


        /// <summary>
        /// The clipboard and link-file methods pass their arguments to this.docxShared.
        /// </summary>
        public bool UpdateDOCXClipboardHTML(int docxDocumentId, string clipboardHTML)
        {
            return this.docxShared.UpdateDOCXClipboardHTML(docxDocumentId, clipboardHTML);
        }

        public bool RemoveLinkFilesFromDOCXDocument(int docxDocumentId)
        {
            return this.docxShared.RemoveLinkFilesFromDOCXDocument(docxDocumentId);
        }

        public bool AddLinkFileToDOCXDocument(int docxDocumentId, string relationshipName, string filename, byte[] data)
        {
            return this.docxShared.AddLinkFileToDOCXDocument(docxDocumentId, relationshipName, filename, data);
        }

        #region PPTX

        public int AddPPTXDocument(int documentID, string name, string originalLanguageShort)
        {
            return this.pptx.AddPPTXDocument(documentID, name, originalLanguageShort);
        }

        public bool UpdatePPTXDocumentOriginalBytes(int pptxDocumentID, byte[] documentBytes)
        {
            return this.pptx.UpdatePPTXDocumentOriginalBytes(pptxDocumentID, documentBytes);
        }

        public int GetPPTXDocument(int pptxDocumentId, out string filename, out string originalLanguageShort, out int documentId)
        {
            return this.pptx.GetPPTXDocument(pptxDocumentId, out filename, out originalLanguageShort, out documentId);
        }

        /// <summary>
        /// Private, so PPTX removal can only be reached from inside this class; it passes the id to
        /// this.pptx.
        /// </summary>
        private bool DeletePPTXDocument(int documentId)
        {
            return this.pptx.DeletePPTXDocument(documentId);
        }

        #endregion

        #region Office Large Files

        /// <summary>
        /// The content is given as a Stream and read or written by this.large for the document type
        /// given.
        /// </summary>
        public bool UpdateOfficeDocumentContent(OfficeDocumentType type, int officeDocumentId, Stream data)
        {
            return this.large.UpdateOfficeDocumentContent(type, officeDocumentId, data);
        }

        public bool GetOfficeDocumentContent(OfficeDocumentType type, int officeDocumentId, Stream stream)
        {
            return this.large.GetOfficeDocumentContent(type, officeDocumentId, stream);
        }

        /// <summary>
        /// The size limit itself is decided by this.large.
        /// </summary>
        public bool SizeAllowed(byte[] data)
        {
            return this.large.SizeAllowed(data);
        }
        
        public bool DeleteOfficeDocumentLargeFile(OfficeDocumentType type, int officeDocumentId)
        {
            return this.large.DeleteOfficeDocumentLargeFile( type,  officeDocumentId);
        }

        #endregion

        /// <summary>
        /// Translation id and count queries for documents are handled by this.transRel.
        /// </summary>
        public List<int> GetTranslationIdsForDocument(int documentId, DocumentTree tree, bool includeModules)
        {
            return this.transRel.GetTranslationIdsForDocument(documentId, tree, includeModules);
        }

        public int GetTranslationCountForDocument(int bookId, DocumentTree tree, bool includeModules, string langshort, bool gross, bool includeTranslationInProgress)
        {
            return this.transRel.GetTranslationCountForDocument(bookId, tree, includeModules, langshort, gross, includeTranslationInProgress);
        }

        public int GetTranslationCountForDocument(int bookId, DocumentTree tree, bool includeModules, string langshort, bool gross, bool includeTranslationInProgress, out bool containsTranslationInProgress)
        {
            return this.transRel.GetTranslationCountForDocument(bookId, tree, includeModules, langshort, gross, includeTranslationInProgress, out containsTranslationInProgress);
        }

        /// <summary>
        /// Span and translation id collection for documents is handled by this.statisticCom.
        /// </summary>
        public bool GetDocumentSpanAndTranslationIdsMain(int documentId, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId)
        {
            return this.statisticCom.GetDocumentSpanAndTranslationIdsMain(documentId, tree, includeModules, out allTranslationIdsByDocument, out translationIdsBySpanId);
        }

        public bool GetDocumentSpanAndTranslationIdsMain(int[] documentIds, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId, out Dictionary<int, HashSet<int>> documentAndModuleIds)
        {
            return this.statisticCom.GetDocumentSpanAndTranslationIdsMain(documentIds, tree, includeModules, out allTranslationIdsByDocument, out translationIdsBySpanId, out documentAndModuleIds);
        }

        /// <summary>
        /// spanLanguages is created empty and passed by ref so statisticCom can fill it for the
        /// caller.
        /// </summary>
        public bool GetTranslationUnitForeignLanguages(Dictionary<int, HashSet<int>> translationIdsBySpanIdMain, out Dictionary<int, HashSet<string>> spanLanguages, out Dictionary<int, HashSet<string>> translationSetLanguages)
        {
            spanLanguages = new Dictionary<int, HashSet<string>>();
            return this.statisticCom.GetTranslationUnitForeignLanguages(translationIdsBySpanIdMain, ref spanLanguages, out translationSetLanguages);
        }

        public bool GetTranslationUnitForeignLanguages(Dictionary<int, HashSet<int>> translationIdsBySpanIdMain, out Dictionary<int, HashSet<string>> translationSetLanguages)
        {
            // A null reference is passed in place of the span-language dictionary, and only the
            // translation set languages come back to the caller.
            Dictionary<int, HashSet<string>> spanLanguages = null;

            return this.statisticCom.GetTranslationUnitForeignLanguages(translationIdsBySpanIdMain, ref spanLanguages, out translationSetLanguages);
        }

        public bool GetSpanLanguagesInProgress(int[] spanIds, out Dictionary<int, HashSet<string>> spanLanguages)
        {
            return this.statisticCom.GetSpanLanguagesInProgress(spanIds, out spanLanguages);
        }

        public bool GetSpanStatistics(int[] spanIds, out Dictionary<int, int> spanCharacters, out Dictionary<int, int> spanWords)
        {
            return this.statisticCom.GetSpanStatistics(spanIds, out spanCharacters, out spanWords);
        }

        /// <summary>
        /// Passes the ids of translations to remove from paragraphs to this.transRel.
        /// </summary>
        public bool DeleteTranslationsFromParagraphs(List<int> translationIdsToDelete)
        {
            return this.transRel.DeleteTranslationsFromParagraphs(translationIdsToDelete);
        }

        /// <summary>
        /// Gets a Dictionary containing a list of translation ID's that are in the dictionary
        /// key=Document ID, value=list of translations
        /// </summary>
        /// <param name="translationIDs"></param>
        /// <returns></returns>
        public Dictionary<int, List<int>> GetDocumentIDsFromTranslationIds(List<int> translationIDs)
        {
            return this.transRel.GetDocumentIDsFromTranslationIds(translationIDs);
        }

        /// <summary>
        /// Existence checks for translation sets and spans are answered by readTranslation.
        /// </summary>
        public bool DoesTranslationSetExist(int translationSetID)
        {
            return this.readTranslation.DoesTranslationSetExist(translationSetID);
        }

        public bool DoesSpanExist(int spanID)
        {
            return this.readTranslation.DoesSpanExist(spanID);
        }

        /// <summary>
        /// Passes the statistics refresh to statisticCom and returns its success flag.
        /// </summary>
        public bool UpdateDatabaseStatistics()
        {
            return this.statisticCom.UpdateDatabaseStatistics();
        }
    }
}

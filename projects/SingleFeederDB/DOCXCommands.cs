/*
 * Stores and reads DOCX document records in tbl_docx_document, each tied to a document id,
 * together with their original bytes, comment timestamps and the mapping of comment ids to named
 * variants in tbl_docx_document_has_tbl_variant. All SQL runs through the shared DatabaseCommands.
 * Deletion runs in order: variant links, link files, the large file, then the row, and it stops at
 * the first failure. Assigning variants first removes links for comment ids outside the new set.
 * It then reads what remains, queues inserts for new comment ids and updates for changed variants,
 * and runs the queued script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
namespace SingleFeeder
{
    internal class DOCXCommands
    {
        private DatabaseCommands dbCommands;
        internal DOCXCommands(DatabaseCommands dbCommands)
        {
            this.dbCommands = dbCommands;
        }

        internal int AddDOCXDocument(int documentID, string filename, string originalLanguageShort)
        {
            // newId is passed by ref to receive the inserted id. If the call never assigns it, -1
            // is returned.
            long newId = -1;
            string addQuery = @"INSERT INTO `tbl_docx_document`
                            (`filename`,
                            `original_languages_short_id`,
                            `document_id`,
                            `created_on`
                            )
                            VALUES
                            (
                            @filename,
                            @originalLanguageShort,
                            @documentID,
                            null
                            );
                            ";

            // The filename is stored through DatabaseHelper.EncodeString, and created_on is
            // inserted as null.
            dbCommands.ExecuteNonQueryWithParams(addQuery, new DbParameter[] { MySqlWrapper.CreateParameter("@filename", DatabaseHelper.EncodeString(filename)), MySqlWrapper.CreateParameter("@originalLanguageShort", originalLanguageShort), MySqlWrapper.CreateParameter("@documentID", documentID) }, ref newId);

            return (Int32)newId;
        }

        internal bool UpdateDOCXDocumentOriginalBytes(int docxDocumentId, byte[] documentBytes)
        {
            int affected = -1;

            return this.dbCommands.ExecuteNonQueryWithParam(string.Format("UPDATE `tbl_docx_document` SET `originalcontent` = @content WHERE id_docx_document = {0}", docxDocumentId), MySqlWrapper.CreateParameter("@content", documentBytes), ref affected);
        }

        internal int GetDOCXDocument(int docxDocumentId, out string filename, out string originalLanguageShort, out int documentId, out int dbVersionNumber)
        {
            object[] foundDOCXDocument;
            // The inner join with tbl_document supplies dbversionnumber. A DOCX row whose document
            // row is missing is therefore reported as not found.
            if (1 == this.dbCommands.ExecuteSql("SELECT filename, original_languages_short_id, document_id, dbversionnumber FROM\r\n                tbl_docx_document\r\n                INNER JOIN\r\n                tbl_document\r\n                ON id_document = document_id\r\n                WHERE id_docx_document = " + docxDocumentId, out foundDOCXDocument))
            {
                filename = foundDOCXDocument[0] as string;
                // A NULL language becomes an empty string and a NULL version becomes -1.
                originalLanguageShort = foundDOCXDocument[1] is DBNull ? string.Empty : foundDOCXDocument[1] as string;
                documentId = (int)foundDOCXDocument[2];
                dbVersionNumber = foundDOCXDocument[3] is DBNull ? -1 : (int)foundDOCXDocument[3];
                return 1;
            }
            filename = string.Empty;
            originalLanguageShort = string.Empty;
            documentId = -1;
            dbVersionNumber = -1;
            return -1; //-1 = DOCX Document cannot be found
        }

        internal int GetDOCXDocumentId(int documentId)
        {
            int docxDocumentId;
            // The value returned here is tested by DeleteDOCXDocument, which treats 0 or less as
            // "no DOCX record".
            dbCommands.ExecuteSql("SELECT id_docx_document FROM tbl_docx_document WHERE document_id = " + documentId, default(int), out docxDocumentId);
            return docxDocumentId;
        }

        internal Dictionary<int, int> GetDOCXDocumentIdsByDocumentIds(int[] docxDocumentIds)
        {
            List<object[]> foundDOCXDocuments;
            // Null or empty input returns an empty dictionary without querying. The ids are
            // matched against id_docx_document and grouped by document_id, so each document maps
            // to its highest listed DOCX id. For example, ids 5 and 7 both belonging to document 3
            // give {3: 7}.
            if ((null != docxDocumentIds) && (0 < docxDocumentIds.Length) && (1 == dbCommands.ExecuteSql(string.Format("SELECT document_id, max(id_docx_document) FROM tbl_docx_document WHERE id_docx_document IN ({0}) GROUP BY document_id;", string.Join(",", docxDocumentIds)), out foundDOCXDocuments)))
            {
                return foundDOCXDocuments.ToDictionary(arr => (int)arr[0], arr => (int)arr[1]);
            }
            return new Dictionary<int, int>();
        }

        internal int GetDOCXDocumentOriginalData(int docxDocumentId, out string filename, out byte[] originalContent)
        {
            object[] foundDOCXDocument;
            if (1 == this.dbCommands.ExecuteSql("SELECT filename, originalcontent, content FROM tbl_docx_document WHERE id_docx_document = " + docxDocumentId, out foundDOCXDocument))
            {
                filename = foundDOCXDocument[0] as string;
                // originalcontent is preferred; when it is NULL the content column is returned
                // instead.
                originalContent = ((foundDOCXDocument[1] is DBNull ? foundDOCXDocument[2] : foundDOCXDocument[1])) as byte[];

                return 1;
            }
            else
            {
                filename = string.Empty;
                originalContent = null;
                return -1;
            }
        }

        internal string GetDOCXDocumentOriginalLanguage(int docxDocumentId)
        {
            // The {0} placeholder is filled from the argument array. The "as string" cast yields
            // null for a missing row or a non-string value.
            return this.dbCommands.ExecuteScalar("SELECT original_languages_short_id FROM tbl_docx_document WHERE id_docx_document = {0}", new object[] { docxDocumentId }) as string;
        }

        internal bool DeleteDOCXDocument(int documentId)
        {
            int docxDocumentId = GetDOCXDocumentId(documentId);

            // Having no DOCX record for the document counts as a successful delete.
            if (!(docxDocumentId > 0))
            {
                return true;
            }

            // The && chain runs the dependent deletes before the row itself and stops at the first
            // step that returns false.
            return RemoveVariantsFromDOCXDocument(docxDocumentId)
                && dbCommands.RemoveLinkFilesFromDOCXDocument(docxDocumentId)
                && dbCommands.DeleteOfficeDocumentLargeFile(OfficeDocumentType.DOCX, docxDocumentId)
                && DeleteDOCXDocumentByDOCXDocumentId(docxDocumentId);
        }

        internal bool DeleteDOCXDocumentByDOCXDocumentId(int docxDocumentId)
        {
            int affected = 42;

            return dbCommands.ExecuteNonQuery("DELETE FROM tbl_docx_document WHERE id_docx_document = " + docxDocumentId, ref affected);
        }

        internal Dictionary<int, Dictionary<string, int>> GetVariantsForDOCXDocument(int docxDocumentId, bool includeModules)
        {
            var result = new Dictionary<int, Dictionary<string, int>>();
            List<object[]> results;

            // Without modules, only this DOCX id's rows are read. With modules, the derived table
            // unions this id with the DOCX ids of child documents linked through
            // tbl_document_has_tbl_document whose tree is DocModule. The result is keyed by DOCX
            // id, then by comment id, mapping to a variant id.
            var query = new StringBuilder(@"SELECT docx_document_id, comment_id, variant_id
FROM
tbl_docx_document_has_tbl_variant");

            if (!includeModules)
            {
                query.AppendFormat(@"
WHERE docx_document_id = {0};
", docxDocumentId);
            }
            else
            {
                query.AppendFormat(@"
INNER JOIN
(
    SELECT {0} as id_docx_document
    UNION
    SELECT childdocx.id_docx_document FROM
    tbl_docx_document parentdocx
    INNER JOIN
    tbl_document_has_tbl_document docmod
    ON parentdocx.document_id = docmod.document_id
    AND parentdocx.id_docx_document = {0}
    INNER JOIN
    tbl_document
    ON child_document_id = id_document
    AND tree = {1}
    INNER JOIN
    tbl_docx_document childdocx
    ON id_document = childdocx.document_id
) AS docsandmodules
ON docx_document_id = id_docx_document;
", docxDocumentId, (int)DocumentTreeType.DocModule);
            }
            
            

            // Any return other than 1 leaves the result empty.
            if (dbCommands.ExecuteSql(query.ToString(), out results) == 1)
            {
                result = new Dictionary<int, Dictionary<string, int>>();
                foreach (var row in results)
                {
                    var idx = (int)row[0];
                    if (!result.ContainsKey(idx))
                    {
                        result.Add(idx, new Dictionary<string, int>());
                    }
                    // Dictionary.Add throws if the same comment id appears twice for one DOCX id.
                    result[idx].Add((string)row[1], (int)row[2]);
                }
            }
            return result;
        }

        internal bool AddVariantsToDOCXDocument(int docxDocumentId, Dictionary<string, int> commentsAndVariantIds)
        {
            // Every link whose comment id is not among the new keys is deleted. For example,
            // existing {a:1, b:2, c:3} and new {a:1, b:5, d:4} remove c; the rows then read back
            // are {a:1, b:2}. Next, d is queued as an insert, b is queued as an update from 2 to
            // 5, and a is left unchanged.
            string[] notAddableIds = commentsAndVariantIds.Keys.ToArray();
            this.RemoveVariantsFromDOCXDocument(docxDocumentId, notAddableIds);

            var currentVariants = this.GetVariantsForDOCXDocument(docxDocumentId, false);

            var newPairs = commentsAndVariantIds.Where(pair => !currentVariants.ContainsKey(docxDocumentId) || !currentVariants[docxDocumentId].ContainsKey(pair.Key));
            int i = 0, n = newPairs.Count();
            foreach (KeyValuePair<string, int> pair in newPairs)
            {
                // Each call passes the total count and the 1-based position of the row in the
                // batch.
                this.dbCommands.PrepareBulkInsert(this.dbCommands.GetPrepareCommandOption(n, i + 1, true), "tbl_docx_document_has_tbl_variant", new List<string> { "docx_document_id", "comment_id", "variant_id" }, new object[] { docxDocumentId, pair.Key, pair.Value });
                i++;
            }

            var changedPairs = commentsAndVariantIds.Where(pair => currentVariants.ContainsKey(docxDocumentId) && currentVariants[docxDocumentId].ContainsKey(pair.Key) && currentVariants[docxDocumentId][pair.Key] != pair.Value);
            i = 0;
            n = changedPairs.Count();
            foreach (KeyValuePair<string, int> pair in changedPairs)
            {
                this.dbCommands.PrepareBulkUpdate(this.dbCommands.GetPrepareCommandOption(n, i + 1, false), "tbl_docx_document_has_tbl_variant", "variant_id", pair.Value, "docx_document_id", docxDocumentId, "comment_id", pair.Key, PrepareUpdateFilterOption.InnerOuter);
                i++;
            }

            // The result of RunPreparedCommandScript is negated, so this method returns true when
            // that call returns false.
            return !this.dbCommands.RunPreparedCommandScript();
        }

        internal bool RemoveVariantsFromDOCXDocument(int docxDocumentId, string[] commentIdsToKeep)
        {
            // With no ids to keep, nothing is deleted and existing links stay. This also means an
            // empty assignment in AddVariantsToDOCXDocument removes nothing.
            if (commentIdsToKeep.Length == 0)
            {
                return true;
            }

            int affected = 4711;

            // Backslashes and single quotes are doubled so each id can be placed inside a quoted
            // SQL literal. A null id passes through and is joined as an empty string.
            var escapedIds = commentIdsToKeep.Select(id => id == null ? id : id.Replace("\\", "\\\\").Replace("'", "''"));

            return dbCommands.ExecuteNonQuery(string.Format("DELETE FROM tbl_docx_document_has_tbl_variant WHERE docx_document_id = {0} AND comment_id NOT IN ('{1}')", docxDocumentId, string.Join("','", escapedIds)), ref affected);
        }

        internal bool RemoveVariantsFromDOCXDocument(int docxDocumentId)
        {
            int affected = 4711;

            return dbCommands.ExecuteNonQuery(string.Format("DELETE FROM tbl_docx_document_has_tbl_variant WHERE docx_document_id = {0}", docxDocumentId), ref affected);
        }

        /// <summary>
        /// The variants (tbl_variant) that the comments of DOCX documents are assigned to, by id.
        /// </summary>
        internal Dictionary<int, string> GetVariants()
        {
            var variants = new Dictionary<int, string>();
            // If the reader is null, the loop is skipped and an empty dictionary is returned. A
            // duplicate id_variant would make Add throw.
            using (DataReaderWrapper reader = dbCommands.ExecuteReader("SELECT id_variant, name FROM tbl_variant"))
            {
                while (reader != null && reader.Read())
                {
                    variants.Add(reader.GetInt32(0), reader.GetString(1));
                }
            }
            return variants;
        }

        /// <summary>
        /// The id of the variant of that name; with add a missing one is added. -1 when there is
        /// none and none was added.
        /// </summary>
        internal int FindOrAddVariant(string name, bool add)
        {
            // The name is looked up with a parameter. Convert.ToInt32 accepts whatever numeric
            // type the driver returns.
            object variantId = dbCommands.ExecuteScalar("SELECT id_variant FROM tbl_variant WHERE name = @name", MySqlWrapper.CreateParameter("@name", name).GetArray());
            if (variantId != null)
            {
                return Convert.ToInt32(variantId);
            }
            long insertedId = -1;
            // The insert is attempted only when add is true, and insertedId receives the new row's
            // id through ref.
            if (add && dbCommands.ExecuteNonQueryWithParam("INSERT INTO tbl_variant (name) VALUES (@name)", MySqlWrapper.CreateParameter("@name", name), ref insertedId))
            {
                return (int)insertedId;
            }
            return -1;
        }

        internal string GetDOCXDocumentCommentTimestamps(int docxDocumentId)
        {
            // The timestamps are kept as a single string column and returned as stored, or null
            // when the row is missing or the value is not a string.
            return dbCommands.ExecuteScalar("SELECT CommentTimestamps FROM tbl_docx_document WHERE id_docx_document = {0}", new object[] { docxDocumentId }) as string;
        }

        internal bool SetDOCXDocumentCommentTimestamps(int docxDocumentId, string commentTimestamps)
        {
            int affected = 4711;
            return dbCommands.ExecuteNonQueryWithParam(string.Format("UPDATE tbl_docx_document SET CommentTimestamps = @commentTimestamps WHERE id_docx_document = {0}", docxDocumentId), MySqlWrapper.CreateParameter("@commentTimestamps", commentTimestamps), ref affected);
        }
    }
}

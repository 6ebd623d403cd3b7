/*
 * Stores, reads and removes XLIFF document records in tbl_xliff_document using the
 * DatabaseCommands instance passed to the constructor. AddXLIFFDocument returns the new XLIFF id
 * that GetXLIFFDocument looks up. DeleteXLIFFDocument takes the parent document id, finds the
 * XLIFF id, removes two stored large files and then the row.
 */
using System;

using SingleFeeder;

using System.Data.Common;

namespace SingleFeeder
{
    class XLIFFCommands
    {
        private DatabaseCommands dbCommands;

        internal XLIFFCommands(DatabaseCommands dbCommands) 
        {
            this.dbCommands = dbCommands;
        }

        internal int AddXLIFFDocument(int documentID, string filename, string originalLanguageShort)
        {
            long lastID = -1;
            string sql =
                    @"INSERT INTO `tbl_xliff_document`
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

            this.dbCommands.ExecuteNonQueryWithParams(sql, new DbParameter[] { 
                                                                                  MySqlWrapper.CreateParameter("@filename",DatabaseHelper.EncodeString(filename)),
                                                                                  MySqlWrapper.CreateParameter("@originalLanguageShort", originalLanguageShort),
                                                                                  MySqlWrapper.CreateParameter("@documentID", documentID)
                                                                               }, ref lastID);

            return (int)lastID;
        }

        internal int GetXLIFFDocument(int xliffDocumentId, out string filename, out string originalLanguageShort, out int documentId)
        {
            object[] content;
            // Only an ExecuteSql result of 1 counts as found; otherwise the outs become empty
            // strings and -1, and -1 is returned.
            if (1 == dbCommands.ExecuteSql("SELECT filename, original_languages_short_id, document_id FROM tbl_xliff_document WHERE id_xliff_document = " + xliffDocumentId, out content))
            {
                filename = content[0] as String;
                // A NULL original language is mapped to an empty string rather than null.
                if (content[1] is DBNull) originalLanguageShort = String.Empty;
                else originalLanguageShort = content[1] as String;
                documentId = (int)content[2];
                return 1;
            }
            else
            {
                filename = String.Empty;
                originalLanguageShort = String.Empty;
                documentId = -1;
                return -1;
            }
        }

        private int GetXLIFFDocumentId(int documentId)
        {
            int xliffDocumentId;
            // Whatever the wrapper leaves in the out value is returned; the caller treats zero or
            // less as no record.
            dbCommands.ExecuteSql("SELECT id_xliff_document FROM tbl_xliff_document WHERE document_id = " + documentId, 0, out xliffDocumentId);
            return xliffDocumentId;
        }

        internal bool DeleteXLIFFDocument(int documentId)
        {
            int rowsAffected = -1;
            int xliffDocumentId = GetXLIFFDocumentId(documentId);
            // A missing record counts as success, so repeated deletes return true.
            if (xliffDocumentId <= 0) return true;

            // Both large-file deletes are keyed by the parent documentId, not xliffDocumentId; &&
            // stops at the first false, so the row is removed only after both succeed.
            return dbCommands.DeleteXLIFFContentLargeFile(documentId)
                && dbCommands.DeleteXLIFFOriginalContentLargeFile(documentId)
                && dbCommands.ExecuteNonQuery("DELETE FROM tbl_xliff_document WHERE id_xliff_document = " + xliffDocumentId, ref rowsAffected);
        }

    }
}

/*
 * Adds, reads and deletes IDML document records in tbl_idml_document, each linked to a document
 * id, through the shared DatabaseCommands. A lookup by document id finds the IDML record id, which
 * the delete path then uses. Deletion removes the content and original-content large files before
 * the row itself, and it stops at the first failure.
 */
using System;
using System.Linq;
using System.Data.Common;
namespace SingleFeeder
{
    internal class IDMLCommands
    {
        private DatabaseCommands dbCommands;
        internal IDMLCommands(DatabaseCommands dbCommands)
        {
            this.dbCommands = dbCommands;
        }

        internal int AddIDMLDocument(int documentID, string filename, string originalLanguageShort)
        {
            // newId receives the inserted id through ref. If the call never assigns it, -1 is
            // returned; the id is narrowed to int.
            long newId = -1;
            string addQuery = @"INSERT INTO `tbl_idml_document`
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

            dbCommands.ExecuteNonQueryWithParams(addQuery, new DbParameter[] { MySqlWrapper.CreateParameter("@filename", DatabaseHelper.EncodeString(filename)), MySqlWrapper.CreateParameter("@originalLanguageShort", originalLanguageShort), MySqlWrapper.CreateParameter("@documentID", documentID) }, ref newId);

            return (Int32)newId;
        }

        internal int GetIDMLDocument(int idmlDocumentId, out string filename, out string originalLanguageShort, out int documentId)
        {
            object[] foundIDMLDocument;
            // Only a return of 1 counts as found. A NULL language is returned as an empty string.
            if (dbCommands.ExecuteSql(string.Concat("SELECT filename, original_languages_short_id, document_id FROM tbl_idml_document WHERE id_idml_document = ", idmlDocumentId), out foundIDMLDocument) == 1)
            {
                filename = foundIDMLDocument[0] as string;
                if (foundIDMLDocument[1] is DBNull)
                {
                    originalLanguageShort = string.Empty;
                }
                else
                {
                    originalLanguageShort = foundIDMLDocument[1] as string;
                }
                documentId = (int)foundIDMLDocument[2];
                return 1;
            }

            filename = string.Empty;
            originalLanguageShort = string.Empty;
            documentId = -1;

            return -1; //-1 = Idml Document cannot be found
        }

        private int GetIDMLDocumentId(int documentId)
        {
            int idmlDocId;
            // DeleteIDMLDocument treats a result of 0 or less as "no IDML record".
            dbCommands.ExecuteSql(string.Concat("SELECT id_idml_document FROM tbl_idml_document WHERE document_id = ", documentId), default(int), out idmlDocId);

            return idmlDocId;
        }

        internal bool DeleteIDMLDocument(int documentId)
        {
            int affected = -1;

            int idmlDocumentId = GetIDMLDocumentId(documentId);

            // Having no IDML record for the document counts as a successful delete.
            if (!(idmlDocumentId > 0))
            {
                return true;
            }

            // Both large-file deletes are keyed by the document id, while the row delete uses the
            // IDML record id. The && chain leaves the row in place if either file delete fails.
            return dbCommands.DeleteIDMLContentLargeFile(documentId)
                && dbCommands.DeleteIDMLOriginalContentLargeFile(documentId)
                && dbCommands.ExecuteNonQuery(string.Concat("DELETE FROM tbl_idml_document WHERE id_idml_document = ", idmlDocumentId), ref affected);
        }
    }
}

/*
 * Stores, reads and removes PPTX document records in tbl_pptx_document through a DatabaseCommands
 * instance supplied by the caller. AddPPTXDocument returns the new PPTX id, which is the key that
 * UpdatePPTXDocumentOriginalBytes and GetPPTXDocument expect. DeletePPTXDocument instead takes the
 * parent document id, resolves the PPTX id itself, and removes the stored large file before the
 * row.
 */
using System;

using SingleFeeder;

using System.Data.Common;

namespace SingleFeeder
{
    class PPTXCommands
    {
        /// <summary>
        /// Shared executor for every query in this class; the class holds no other state.
        /// </summary>
        private DatabaseCommands dbCommands;

        internal PPTXCommands(DatabaseCommands dbCommands) 
        {
            this.dbCommands = dbCommands;
        }

        internal int AddPPTXDocument(int documentID, string filename, string originalLanguageShort)
        {
            long lastID = -1;
            // created_on is written as NULL, and the filename is bound in its
            // DatabaseHelper.EncodeString form, so stored names are encoded.
            string sql =
                    @"INSERT INTO `tbl_pptx_document`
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

            // Narrowed from long to int; the caller gets the new tbl_pptx_document id, not the
            // documentID passed in.
            return (int)lastID;
        }

        internal bool UpdatePPTXDocumentOriginalBytes(int pptxDocumentID, byte[] documentBytes)
        {
            int rowsAffected = -1;
            // The bytes are bound as a parameter while the id is formatted into the SQL text; the
            // wrapper's success flag is returned and rowsAffected is not inspected.
            return dbCommands.ExecuteNonQueryWithParam(String.Format("UPDATE `tbl_pptx_document` SET `originalcontent` = @content WHERE id_pptx_document = {0}", pptxDocumentID),
                                                       MySqlWrapper.CreateParameter("@content", documentBytes),
                                                       ref rowsAffected);
        }

        /// <summary>
        /// Returns 1 and fills the outs only when ExecuteSql reports exactly 1; any other result
        /// yields empty strings, documentId -1 and a return value of -1.
        /// </summary>
        internal int GetPPTXDocument(int pptxDocumentId, out string filename, out string originalLanguageShort, out int documentId)
        {
            object[] content;
            if (1 == dbCommands.ExecuteSql("SELECT filename, original_languages_short_id, document_id FROM tbl_pptx_document WHERE id_pptx_document = " + pptxDocumentId, out content))
            {
                // content holds the columns in SELECT order: filename, language, document id.
                filename = content[0] as String;
                // A NULL language becomes an empty string, so callers never receive DBNull from
                // this out parameter.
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

        private int GetPPTXDocumentId(int documentId)
        {
            int pptxDocumentId;
            // The out value is whatever the wrapper provides; DeletePPTXDocument treats zero or
            // less as no matching record.
            dbCommands.ExecuteSql("SELECT id_pptx_document FROM tbl_pptx_document WHERE document_id = " + documentId, 0, out pptxDocumentId);
            return pptxDocumentId;
        }

        internal bool DeletePPTXDocument(int documentId)
        {
            int rowsAffected = -1;
            int pptxDocumentId = GetPPTXDocumentId(documentId);
            // No PPTX record for this document counts as success, so deleting a second time still
            // returns true.
            if (pptxDocumentId <= 0) return true;

            // The large file is deleted first; && short-circuits, so if that delete returns false
            // the row is kept and its delete never runs.
            return dbCommands.DeleteOfficeDocumentLargeFile(OfficeDocumentType.PPTX, pptxDocumentId)
                && dbCommands.ExecuteNonQuery("DELETE FROM tbl_pptx_document WHERE id_pptx_document = " + pptxDocumentId, ref rowsAffected);
        }

    }
}

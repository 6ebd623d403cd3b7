/*
 * Runs the database commands for FrameMaker documents and their insets through one shared
 * IDatabaseConnector, and hands the large-file parts to a LargeFileCommands object that callers
 * pass in. A FrameMaker document row is created fresh or copied from an existing row, and it is
 * then found again by its document id. Inset rows point at their FrameMaker document, and their
 * data lives in large files. Deleting and copying therefore work on both stores in a fixed order:
 * large files before rows when deleting, and rows before large files when copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;

namespace SingleFeeder
{
    /// <summary>
    /// Implements database operations on framemaker commands
    /// </summary>
    public class FrameMakerCommands
    {
        private IDatabaseConnector connector;

        public FrameMakerCommands(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// Adds details and returns id for the framemaker document.
        /// </summary>
        public int AddFramemakerDocument(int documentId, string filename, string originalLanguageShort)
        {
            long framemakerDocumentId = -1L;
            string query = @"INSERT INTO `tbl_framemaker_document`
                            (`filename`,
                            `document_id`,
                            `original_languages_short_id`,
                            created_on)
                            VALUES
                            (
                            @filename,
                            @documentId,
                            @originalLanguageShort,
                            null);
                            ";

            // The connector fills framemakerDocumentId through the ref argument, and the method
            // returns it cast to int. If the connector leaves it unchanged, the caller gets -1.
            // The filename is stored as UTF-8 bytes, to match how DecodeString reads it back.
            connector.ExecuteNonQueryWithParams(query, new DbParameter[] 
                {
                    MySqlWrapper.CreateParameter("@filename", DatabaseHelper.EncodeString(filename)),
                    MySqlWrapper.CreateParameter("@documentId", documentId),
                    MySqlWrapper.CreateParameter("@originalLanguageShort", originalLanguageShort)
                },
                ref framemakerDocumentId);

            return (int)framemakerDocumentId;
        }

        /// <summary>
        /// Adds details for the framemaker document while copying the filename
        /// from an existing document.
        /// </summary>
        public int CopyFramemakerDocumentExceptXml(int originalFramemakerDocumentId, int documentId, string originalLanguageShort)
        {
            long framemakerDocumentId = -1L;
            // Copies only the filename from the source row. The document id and the language come
            // from the arguments, and created_on is set to null. The XML columns are left unset in
            // the new row. If no row has originalFramemakerDocumentId, nothing is inserted.
            string query = string.Format(@"INSERT INTO `tbl_framemaker_document`
                            (`filename`,
                            `document_id`,
                            `original_languages_short_id`,
                            created_on)
                            SELECT
                            `filename`,
                            {0},
                            @originalLanguageShort,
                            null
                            FROM `tbl_framemaker_document`
                            WHERE `id_framemaker_document` = {1}
                            ",
                            documentId,
                            originalFramemakerDocumentId);

            connector.ExecuteNonQueryWithParams(query, new DbParameter[]
                {
                    MySqlWrapper.CreateParameter("@originalLanguageShort", originalLanguageShort ?? string.Empty)
                },
                ref framemakerDocumentId);

            return (int)framemakerDocumentId;
        }

        /// <summary>
        /// Gets the framemaker document id given the document id
        /// </summary>
        public int GetFramemakerDocumentId(int documentId)
        {
            int result;
            // Reads column 0 of the matching row into result. The caller treats a value of 0 or
            // less as "no FrameMaker document" (see DeleteFramemakerDocument).
            this.connector.ExecuteSql("SELECT id_framemaker_document FROM tbl_framemaker_document WHERE document_id = " + documentId, 0, out result);
            return result;
        }

        /// <summary>
        ///  Gets a dictionary of framemaker document ids mapped to their corresponding document ids.
        /// </summary>
        public Dictionary<int, int> GetFramemakerDocumentIds(List<int> documentIds)
        {
            // Returns an empty map for an empty list, so the query never gets an empty IN ()
            // clause.
            if(documentIds.Count > 0)
            {
                List<object[]> result;
                this.connector.ExecuteSql(string.Format("SELECT document_Id, id_framemaker_document FROM tbl_framemaker_document WHERE document_id IN ({0})", documentIds.CommaSeperated()), out result);
                // Keys are document ids. If two FrameMaker rows share one document id,
                // ToDictionary throws on the duplicate key.
                return result.ToDictionary(arr => (int)arr[0], arr => (int)arr[1]);
            }

            return new Dictionary<int, int>();

        }

        /// <summary>
        /// Gets a framemaker document tuple given the framemaker document id.
        /// </summary>
        public int GetFramemakerDocument(int framemakerDocumentId, out string filename, out string originalLanguageShort)
        {
            object[] result;
            
            // A result of 1 means a row was found. If original_languages_short_id is NULL, the
            // connector's base language is used instead. Otherwise the method returns -1 with an
            // empty filename and a null language.
            if(this.connector.ExecuteSql("SELECT filename, original_languages_short_id FROM tbl_framemaker_document WHERE id_framemaker_document = " + framemakerDocumentId, out result) == 1)
            {
                filename = (result[0] as string);
                originalLanguageShort = result[1] is DBNull ? this.connector.GetBaseLanguageShort() : (result[1] as string);
                return 1;
            }

            filename = string.Empty;
            originalLanguageShort = null;
            return -1;
        }

        /// <summary>
        /// Sets the clipboard information retreived from the framemaker source mif, replacing older information if it exists.
        /// </summary>
        public bool UpdateFramemakerDocumentClipboardXml(int framemakerDocumentId, System.IO.Stream data)
        {
            int result = 42;
            // Reads the stream from its current position into a buffer sized by its full Length,
            // using a single Read call.
            byte[] buffer = new byte[data.Length];
            data.Read(buffer, 0, buffer.Length);

            return this.connector.ExecuteNonQueryWithParam(string.Format("UPDATE tbl_framemaker_document SET `mif_clipboard_xml` = @data WHERE id_framemaker_document = {0}", framemakerDocumentId), MySqlWrapper.CreateParameter("@data", buffer), ref result);
        }

        /// <summary>
        /// Retrieves the clipboard information that was previously stored in the database.
        /// </summary>
        public bool GetFramemakerDocumentClipboardXml(int framemakerDocumentId, System.IO.Stream data)
        {
            // Yields null, and so false, when no row matches or the column is NULL. Otherwise the
            // bytes are written to data at its current position.
            byte[] result = this.connector.ExecuteScalar("SELECT `mif_clipboard_xml` FROM tbl_framemaker_document WHERE id_framemaker_document = {0}", framemakerDocumentId) as byte[];

            if (result == null)
            {
                return false;
            }

            data.Write(result, 0, result.Length);

            return true;
        }

        /// <summary>
        /// Removes the framemaker document and all inset information, if exist.
        /// </summary>
        public bool DeleteFramemakerDocument(int documentId, LargeFileCommands large)
        {
            int result = -1;
            // If no FrameMaker document exists for this document id, there is nothing to delete,
            // and the method returns true.
            int framemakerDocumentId = GetFramemakerDocumentId(documentId);
            if (framemakerDocumentId > 0)
            {
                // The && chain stops at the first step that fails. The MIF large file, the XML
                // large file and the insets are removed first, and the document row last. A
                // failure in an earlier step keeps the row.
                return large.DeleteFramemakerOriginalMIFLargeFile(framemakerDocumentId) &&
                    large.DeleteFramemakerXmlLargeFile(framemakerDocumentId) &&
                    this.DeleteFramemakerInsets(framemakerDocumentId, large) &&
                    this.connector.ExecuteNonQuery("DELETE FROM tbl_framemaker_document WHERE document_id = " + documentId, ref result);
            }

            return true;
        }

        /// <summary>
        /// Delete all inset information for the specified framemaker document id.
        /// </summary>
        public bool DeleteFramemakerInsets(int framemakerDocumentId, LargeFileCommands large)
        {
            // With no insets, returns true without calling the list overload.
            List<string> insetIds = GetFramemakerInsetIds(framemakerDocumentId);
            if (insetIds.Count == 0)
            {
                return true;
            }

            return DeleteFramemakerInsets(insetIds, large);
        }

        /// <summary>
        /// Deletes the inset data for each inset id, after clearing the large files.
        /// </summary>
        public bool DeleteFramemakerInsets(List<string> insetIds, LargeFileCommands large)
        {
            // Every inset's large file is deleted before any inset row. The first failure returns
            // false and leaves all the rows in place.
            foreach (string id in insetIds)
            {
                if (!large.DeleteFramemakerInsetLargeFile(id))
                {
                    return false;
                }
            }

            int result = -1;
            // Builds one named parameter per id. For example, ["a", "b"] gives @id0 and @id1, so
            // inList is "@id0, @id1". For an empty list, "''" keeps the IN clause valid SQL.
            string[] names = insetIds.Select((id, index) => "@id" + index).ToArray();
            DbParameter[] parameters = insetIds.Select((id, index) => MySqlWrapper.CreateParameter(names[index], id)).ToArray();
            string inList = names.Length > 0 ? string.Join(", ", names) : "''";
            return this.connector.ExecuteNonQueryWithParams(string.Format("DELETE FROM tbl_framemaker_inset WHERE id_framemaker_inset IN ({0})", inList), parameters, ref result);
        }

        /// <summary>
        /// Add an framemaker inset.
        /// </summary>
        public bool AddFramemakerInset(string insetId, string type, int framemakerDocumentId, System.IO.Stream stream, LargeFileCommands large)
        {
            int result = -1;
            string query = @"INSERT INTO `tbl_framemaker_inset`
                            (`id_framemaker_inset`,
                            `type`,
                            `framemaker_document_id`)
                            VALUES
                            (
                            @id,
                            @type,
                            @framemakerDocumentId);
                            ";
            // The inset row is inserted first. The stream is stored through LargeFileCommands only
            // if that insert succeeds, so a failed insert writes no large file.
            if (this.connector.ExecuteNonQueryWithParams(query, new System.Data.Common.DbParameter[] 
                {
                    MySqlWrapper.CreateParameter("@id", insetId),
                    MySqlWrapper.CreateParameter("@type", type),
                    MySqlWrapper.CreateParameter("@framemakerDocumentId", framemakerDocumentId)
                },
                ref result))
            {
                return large.UpdateFramemakerInset(insetId, stream);
            }
            return false;
        }

        /// <summary>
        /// Get a list of inset IDs by matching the framemaker document id
        /// </summary>
        public List<string> GetFramemakerInsetIds(int framemakerDocumentId)
        {
            List<string> ids = new List<string>();
            this.connector.ExecuteSql(string.Format("SELECT `id_framemaker_inset` FROM tbl_framemaker_inset WHERE framemaker_document_id = {0}", framemakerDocumentId), 0, ref ids);
            return ids;
        }

        /// <summary>
        /// Copy all inset data for the given source framemaker document id to a targer one
        /// </summary>
        public bool CopyFramemakerInsets(int sourceFramemakerDocumentId, int targetFramemakerDocumentId, out Dictionary<string, string> insetIdsSourceTarget, LargeFileCommands large)
        {
            List<string> insetIds = GetFramemakerInsetIds(sourceFramemakerDocumentId);
            // The map is created before any return, so the out value is never null.
            insetIdsSourceTarget = new Dictionary<string, string>();
            if (insetIds == null)
            {
                return false;
            }
            if (insetIds.Count == 0)
            {
                return true;
            }

            foreach (string id in insetIds)
            {
                // Each source inset gets a new GUID string as the id of its copy. Callers receive
                // this source-to-target map through the out parameter.
                insetIdsSourceTarget.Add(id, Guid.NewGuid().ToString());
            }
            string selectRowFormat = "SELECT '{0}', {1}, `data`, `type` FROM tbl_framemaker_inset WHERE `id_framemaker_inset` = '{2}'";
            int result = 1;

            // Builds one INSERT…SELECT in which every source inset contributes a row that selects
            // its new GUID, the target document id, and its own data and type. The rows are joined
            // by UNION. For two insets, the statement holds two SELECTs joined by one UNION.
            if (this.connector.ExecuteNonQuery(string.Format(@"INSERT INTO tbl_framemaker_inset(`id_framemaker_inset`, framemaker_document_id, `data`, `type`)
{0};",
                string.Join("\r\nUNION\r\n", insetIdsSourceTarget.Select(pair =>
                    string.Format(selectRowFormat, pair.Value, targetFramemakerDocumentId, pair.Key)))), ref result))
            {
                // After the rows are copied, each source inset's large file is duplicated. The
                // copy's new id is then stored on the target inset found through
                // insetIdsSourceTarget. The first failure returns false, and the rows already
                // inserted remain.
                var currentInsetsLargeIds = large.GetFramemakerInsetIdsAndLargeFileIds(sourceFramemakerDocumentId);
                foreach (var pair in currentInsetsLargeIds)
                {
                    var id = pair.Key;
                    var currentLargeId = pair.Value;
                    int copiedLargeId;

                    if (!large.CopyLargeFileData(currentLargeId, out copiedLargeId) || !large.UpdateFramemakerInsetLargeFileId(insetIdsSourceTarget[id], copiedLargeId))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}

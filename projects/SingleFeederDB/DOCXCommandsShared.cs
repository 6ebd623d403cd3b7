using System.Collections.Generic;

namespace SingleFeeder
{
    public class DOCXCommandsShared
    {
        IDatabaseConnector connector;
        const string dataparam = "@data";

        public DOCXCommandsShared(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// Updates the Clipboard HTML of the document
        /// </summary>
        public bool UpdateDOCXClipboardHTML(int docxDocumentId, string clipboardHTML)
        {
            // The affected row count is returned through this ref and not used.
            int dummy = 42;

            return connector.ExecuteNonQueryWithParam(
                string.Format("UPDATE `tbl_docx_document` SET `ClipboardHTML` = {0} WHERE id_docx_document = {1}", dataparam, docxDocumentId),
                MySqlWrapper.CreateParameter(dataparam, DatabaseHelper.EncodeString(clipboardHTML)),
                ref dummy);
        }

        /// <summary>
        /// Removes all LinkFiles of a DOCX document
        /// </summary>        
        public bool RemoveLinkFilesFromDOCXDocument(int docxDocumentId)
        {
            int dummy = 42;

            return connector.ExecuteNonQuery(
                string.Format("DELETE FROM tbl_docx_linkfile WHERE docx_document_id = {0}", docxDocumentId),
                ref dummy);
        }

        /// <summary>
        /// Adds a LinkFile to a DOCX document
        /// </summary>   
        public bool AddLinkFileToDOCXDocument(int docxDocumentId, string relationshipName, string filename, byte[] data)
        {
            int dummy = 42;

            return connector.ExecuteNonQueryWithParam(
                $@"INSERT INTO tbl_docx_linkfile(docx_document_id, relationship_name, filename, data)
                                       VALUES({string.Join(",", docxDocumentId, relationshipName.Quoted(), filename.Quoted(), dataparam)})",
                MySqlWrapper.CreateParameter(dataparam, data),
                ref dummy);
        }

        /// <summary>
        /// Gets the Clipboard HTML of a DOCX document
        /// </summary>
        /// <returns></returns>
        public string GetDOCXClipboardHTML(int docxDocumentId)
        {
            var data = connector.ExecuteScalar(
                "SELECT `ClipboardHTML` FROM `tbl_docx_document` WHERE id_docx_document = {0}", docxDocumentId) as byte[];

            // Null when the row is missing or the column is NULL.
            if (data == null)
                return null;

            return DatabaseHelper.DecodeString(data);
        }

        /// <summary>
        /// Gets the filenames of all Linkiles of a DOCX document
        /// </summary>
        /// <returns>Filenames</returns>
        public List<string> GetLinkFilenamesOfDOCXDocument(int docxDocumentId)
        {
            List<string> filenames = new();

            connector.ExecuteSql(
                $"SELECT filename FROM tbl_docx_linkfile WHERE docx_document_id = {docxDocumentId}",
                0,
                ref filenames);

            return filenames;
        }

        /// <summary>
        /// Gets the date with filename of LinkFile of a docx document
        /// </summary>
        /// <returns>link file data</returns>
        public byte[] GetDOCXLinkFileData(int docxDocumentId, string filename)
        {
            var data = connector.ExecuteScalar(
                "SELECT `data` FROM `tbl_docx_linkfile` WHERE docx_document_id = {0} AND filename = '{1}'",
                docxDocumentId, filename?.Replace("\\", "\\\\").Replace("'", "''")
                ) as byte[];

            return data;
        }
    }
}

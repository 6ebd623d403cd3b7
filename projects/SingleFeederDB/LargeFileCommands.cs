/*
 * Stores and reads binary content for document and picture rows kept in tables named tbl_<part>.
 * Content larger than a configured chunk size is split: the first chunk stays in the row's own
 * column, and later chunks go into tbl_large_file_chunk rows tied to a tbl_large_file row through
 * the row's <field>_large_file_id column. Public Update, Get and Delete methods only pick a table
 * part and column, then forward to shared private routines. A streamed write first reloads the
 * chunk size from tbl_database_settings into a field that ReadNextChunk and SizeAllowed read.
 * Reads copy the column and then the chunks in chunk_no order, so writes and reads must keep that
 * same layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace SingleFeeder
{
    public class LargeFileCommands
    {
        /// <summary>
        /// Member names are written into SQL as column names and as the prefix of
        /// &lt;name&gt;_large_file_id, so renaming a member changes which column the queries touch.
        /// </summary>
        private enum ContentField
        {
            content,
            originalcontent,
            data,
            originaldata,

            mif_original,
            mif_xml,
        }
        /// <summary>
        /// Member names become the table tbl_&lt;name&gt; and its key column id_&lt;name&gt; in the
        /// SQL, so they must match the schema exactly.
        /// </summary>
        private enum TableNamePart
        {
            docx_document,
            pptx_document,
            picture,
            framemaker_document,
            framemaker_inset,
            idml_document,
            xliff_document,
        }

        private IDatabaseConnector connector;
        /// <summary>
        /// Selects the tbl_database_settings row from which the chunk size is read.
        /// </summary>
        private Guid databaseId;

        /// <summary>
        /// Starts at 0 and is set by UpdateMaxChunkSize at the start of each streamed update;
        /// ReadNextChunk allocates a buffer of this many bytes per read.
        /// </summary>
        private int maxChunkSize;
        private int currentChunkSize;

        public LargeFileCommands(IDatabaseConnector connector, Guid databaseId)
        {
            this.connector = connector;
            this.databaseId = databaseId;
        }

        //return: 0: docxtable, 1: pptxtable
        private TableNamePart GetTableNamePart(OfficeDocumentType type)
        {
            // Only DOCX and PPTX are mapped; any other type throws here, before any Office entry
            // point reaches the database.
            switch (type)
            {
                case OfficeDocumentType.DOCX:
                    return TableNamePart.docx_document;

                case OfficeDocumentType.PPTX:
                    return TableNamePart.pptx_document;

                default:
                    throw new NotImplementedException(string.Format("LargeFileCommands.GetTableNamePart(): support for OfficeDocumentType {0} has not been implemented yet", type));
            }
        }

        private void UpdateMaxChunkSize()
        {
            // A missing row, a NULL value or a non-int result all fall back to 10 MB, that is
            // 10,485,760 bytes.
            var res = connector.ExecuteScalar("SELECT large_file_chunk_size FROM tbl_database_settings WHERE id_database = '{0}'", databaseId) as int?;

            if (res.HasValue)
                maxChunkSize = res.Value;
            else
                maxChunkSize = 1024 * 1024 * 10; //10 MB
        }

        /// <summary>
        /// Compares against the last size loaded; until a streamed update has run on this instance
        /// the limit is 0, so only empty arrays pass.
        /// </summary>
        public bool SizeAllowed(byte[] data)
        {
            return data.Length <= maxChunkSize;
        }

        // in: framemakerDocumentId (id_framemaker_document)
        // in: data (stream)

        public bool UpdateFramemakerDocumentOriginalMIF(int framemakerDocumentId, Stream data)
        {
            return UpdateDocumentContent(TableNamePart.framemaker_document, ContentField.mif_original, framemakerDocumentId, data);
        }

        public bool UpdateFramemakerDocumentXml(int framemakerDocumentId, Stream data)
        {
            return UpdateDocumentContent(TableNamePart.framemaker_document, ContentField.mif_xml, framemakerDocumentId, data);
        }

        public bool UpdateFramemakerInset(string framemakerInsetId, Stream data)
        {
            return UpdateDocumentContent(TableNamePart.framemaker_inset, ContentField.data, framemakerInsetId, data);
        }

        public bool UpdateFramemakerInsetLargeFileId(string framemakerInsetId, int largeFileId)
        {
            return UpdateDocumentLargeFileId(TableNamePart.framemaker_inset, ContentField.data, framemakerInsetId, largeFileId);
        }

        // in: type (OfficeDocumentType) 0 -> Word, 1 -> Powerpoint
        // in: officeDocumentId (id_officedocument - e.g. id_docxdocument)
        // in: data (stream)
        public bool UpdateOfficeDocumentContent(OfficeDocumentType type, int officeDocumentId, Stream data)
        {
            // Office content goes to column content of tbl_docx_document or tbl_pptx_document,
            // chosen by GetTableNamePart.
            return UpdateDocumentContent(GetTableNamePart(type), ContentField.content, officeDocumentId, data);
        }

        public bool UpdateIDMLDocumentOriginalContent(int idmlDocumentId, System.IO.Stream data)
        {
            return UpdateDocumentContent(TableNamePart.idml_document, ContentField.originalcontent, idmlDocumentId, data);
        }
        public bool UpdateIDMLDocumentContent(int idmlDocumentId, System.IO.Stream data)
        {
            return UpdateDocumentContent(TableNamePart.idml_document, ContentField.content, idmlDocumentId, data);
        }

        public bool UpdateXLIFFDocumentOriginalContent(int xliffDocumentId, System.IO.Stream data)
        {
            return UpdateDocumentContent(TableNamePart.xliff_document, ContentField.originalcontent, xliffDocumentId, data);
        }
        public bool UpdateXLIFFDocumentContent(int xliffDocumentId, System.IO.Stream data)
        {
            return UpdateDocumentContent(TableNamePart.xliff_document, ContentField.content, xliffDocumentId, data);
        }



        /// <summary>
        /// Example with a 10 MB chunk size and a 25 MB stream: chunk 1 (10 MB) overwrites the row's
        /// column, and chunks 2 (10 MB) and 3 (5 MB) are inserted as chunk_no 2 and 3 under the
        /// row's large file. Returns false at the first failed database step, leaving the steps
        /// already done in place.
        /// </summary>
        private bool UpdateDocumentContent(TableNamePart tableNamePart, ContentField field, object documentId, Stream data)
        {
            // Reloaded on every call, so a changed setting applies from the next write.
            UpdateMaxChunkSize();

            // Read before any writing so an existing chunk set can be reused when the content is
            // still large, or removed when it now fits in one chunk.
            var largeFileId = GetLargeFileId(tableNamePart, field, documentId);

            byte[] chunkToWrite;

            var chunkNumber = 0;

            while (ReadNextChunk(data, out chunkToWrite))
            {
                chunkNumber++;

                // The first chunk always goes into the row's own column, never into
                // tbl_large_file_chunk.
                if (chunkNumber == 1)
                {
                    //first chunk
                    if (!UpdateDocumentContent(tableNamePart, field, documentId, chunkToWrite))
                        return false;
                }
                else
                {
                    // Only once a second chunk exists is a large file needed: an existing one has
                    // its old chunks deleted and is reused, otherwise a new one is created; the
                    // row is then pointed at it.
                    if (chunkNumber == 2)
                    {
                        // second chunk - prepare new large file

                        if (!PrepareNewLargeFile(ref largeFileId)
                            || !UpdateDocumentLargeFileId(tableNamePart, field, documentId, largeFileId))
                            return false;
                    }

                    // Chunk numbers in the chunk table start at 2 because chunk 1 lives in the row
                    // column.
                    if (!InsertChunk(largeFileId.Value, chunkNumber, chunkToWrite))
                        return false;
                }
            }

            // When the content now fits in one chunk, chunks left from an earlier larger write
            // would be appended on read, so they and the reference are removed. An empty stream
            // writes nothing at all and leaves the row's previous content.
            if (chunkNumber == 1 && largeFileId.HasValue)
                DeleteDocumentLargeFile(tableNamePart, field, documentId, largeFileId);

            return true;
        }

        /// <summary>
        /// Makes a single Read call per chunk, so a short read mid-stream yields a shorter chunk
        /// and the loop simply continues; a read of 0 bytes ends the loop.
        /// </summary>
        private bool ReadNextChunk(Stream data, out byte[] chunkToWrite)
        {
            var chunk = new byte[maxChunkSize];
            currentChunkSize = data.Read(chunk, 0, maxChunkSize);
            if (currentChunkSize > 0)
            {
                // A full buffer is handed out as is; a partial read is copied into an array of
                // exactly the bytes read, so no padding is stored.
                if (currentChunkSize == maxChunkSize)
                {
                    chunkToWrite = chunk;
                }
                else
                {
                    chunkToWrite = new byte[currentChunkSize];
                    System.Buffer.BlockCopy(chunk, 0, chunkToWrite, 0, currentChunkSize);
                }
                return true;
            }
            else
            {
                chunkToWrite = null;
                return false;
            }
        }

        /// <summary>
        /// Null when no row matches, when the column is NULL, or when the value is not an int.
        /// </summary>
        private int? GetLargeFileId(TableNamePart tableNamePart, ContentField field, object documentId)
        {
            return connector.ExecuteScalar("SELECT {0}_large_file_id FROM tbl_{1} WHERE id_{1} = '{2}'", field,
                                                                                     tableNamePart,
                                                                                     SqlLiteral(documentId)) as int?;
        }

        /// <summary>
        /// Strings get backslashes and single quotes doubled so they can sit inside the quoted
        /// '...' literals of the queries; non-string ids such as ints are returned unchanged.
        /// </summary>
        private static object SqlLiteral(object value)
        {
            var text = value as string;
            if (text == null)
                return value;
            return text.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// The content goes in as a parameter rather than as text; a null chunk is sent as DBNull,
        /// which DeleteDocumentContent relies on to clear the column.
        /// </summary>
        private bool UpdateDocumentContent(TableNamePart tableNamePart, ContentField field, object documentId, byte[] chunk)
        {
            int nAffectedRows = -1;
            return connector.ExecuteNonQueryWithParam(string.Format("UPDATE `tbl_{0}` SET `{1}` = @content WHERE id_{0} = '{2}'",
                                                                    tableNamePart,
                                                                    field,
                                                                    SqlLiteral(documentId)),
                                                        MySqlWrapper.CreateParameter("@content", GetParameterValue(chunk)),
                                                        ref nAffectedRows);
        }

        private static object GetParameterValue(byte[] chunk)
        {
            if (chunk != null)
                return chunk;
            else
                return DBNull.Value;
        }

        /// <summary>
        /// A null largeFileId writes NULL, detaching the row from its chunks without deleting them.
        /// </summary>
        private bool UpdateDocumentLargeFileId(TableNamePart tableNamePart, ContentField field, object documentId, int? largeFileId)
        {
            int nAffectedRows = -1;
            return connector.ExecuteNonQueryWithParam(string.Format("UPDATE `tbl_{0}` SET `{1}_large_file_id` = @largeFileId WHERE id_{0} = '{2}'",
                                                       tableNamePart,
                                                       field,
                                                       SqlLiteral(documentId)),
                                            MySqlWrapper.CreateParameter("@largeFileId", largeFileId.HasValue ? (object)largeFileId.Value : DBNull.Value),
                                            ref nAffectedRows);
        }

        private bool DeleteCurrentChunks(int largeFileId)
        {
            var affectedRows = 42;
            return connector.ExecuteNonQuery(string.Format("DELETE FROM `tbl_large_file_chunk` WHERE large_file_id = {0}", largeFileId), ref affectedRows);
        }

        private bool DeleteOldLargeFile(int largeFileId)
        {
            var affectedRows = 42;
            return connector.ExecuteNonQuery(
                                    string.Format("DELETE FROM `tbl_large_file` WHERE id_large_file = {0}",
                                                                                     largeFileId),
                                    ref affectedRows);
        }

        /// <summary>
        /// With an existing id, the id is kept and only its chunks are deleted; without one, a new
        /// tbl_large_file row is inserted and its id is returned through the ref argument.
        /// </summary>
        private bool PrepareNewLargeFile(ref int? largeFileId)
        {
            if (largeFileId.HasValue)
            {
                if (!DeleteCurrentChunks(largeFileId.Value))
                    return false;
            }
            else
            {
                long newId = 0 ;
                // The long filled in by the connector is taken as the new row's id and narrowed to
                // int.
                if (connector.ExecuteNonQuery("INSERT INTO `tbl_large_file` (created_on) VALUES (null)", ref newId))
                {
                    largeFileId = (int)newId;
                }
                else
                {
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Writes one chunk row; largeFileId and number are formatted straight into the SQL text,
        /// and only the content is a parameter.
        /// </summary>
        private bool InsertChunk(int largeFileId, int number, byte[] chunk)
        {
            int nAffectedRows = -1;
            return connector.ExecuteNonQueryWithParam(string.Format(@"
    INSERT INTO `tbl_large_file_chunk`
        (
        large_file_id,
        chunk_no,
        content,
        created_on
        )
        VALUES
        (
        {0},
        {1},
        @content,
        null
        )",
                                                                    largeFileId,
                                                                    number),
                                                         MySqlWrapper.CreateParameter("@content", chunk),
                                                         ref nAffectedRows);
        }



        // in: type  (OfficeDocumentType) 0 -> Word, 1 -> Powerpoint
        // in: officeDocumentId (id_officedocument - e.g. id_docxdocument)
        public bool GetOfficeDocumentContent(OfficeDocumentType type, int officeDocumentId, Stream stream)
        {
            return GetDocumentContent(GetTableNamePart(type), ContentField.content, officeDocumentId, stream);
        }

        public bool GetIDMLDocumentContent(int idmlDocumentId, Stream stream)
        {
            return GetDocumentContent(TableNamePart.idml_document, ContentField.content, idmlDocumentId, stream);
        }
        public bool GetXLIFFDocumentContent(int xliffDocumentId, Stream stream)
        {
            return GetDocumentContent(TableNamePart.xliff_document, ContentField.content, xliffDocumentId, stream);
        }

        // in: framemakerDocumentId (id_framemakerdocument)
        // out: framemakerXml (written to stream)
        public bool GetFramemakerXml(int framemakerDocumentId, Stream stream)
        {
            return GetDocumentContent(TableNamePart.framemaker_document, ContentField.mif_xml, framemakerDocumentId, stream);
        }

        // in: framemakerDocumentId (id_framemakerdocument)
        // out: original MIF (written to stream)
        public bool GetFramemakerOriginalMIF(int framemakerDocumentId, Stream stream)
        {
            return GetDocumentContent(TableNamePart.framemaker_document, ContentField.mif_original, framemakerDocumentId, stream);
        }

        // in: insetId (id_framemakerinset)
        // out: insetData (written to stream)
        public bool GetFramemakerInsetData(string framemakerInsetId, Stream stream)
        {
            return GetDocumentContent(TableNamePart.framemaker_inset, ContentField.data, framemakerInsetId, stream);
        }

        // out: insetId (id_framemakerinset) + largeFileId
        public Dictionary<string, int> GetFramemakerInsetIdsAndLargeFileIds(int framemakerDocumentId)
        {
            // Returns each inset of the given FrameMaker document that has a data large file,
            // keyed by inset id.
            List<object[]> inAndOuts;
            connector.ExecuteSql(string.Format(@"
                            SELECT id_{0}, {1}_large_file_id FROM tbl_{0} WHERE {2}_id = {3} AND {1}_large_file_id IS NOT NULL
                            ",
                                             TableNamePart.framemaker_inset,
                                             ContentField.data,
                                             TableNamePart.framemaker_document,
                                             framemakerDocumentId), out inAndOuts);

            // Column 0 is cast to string and column 1 to int; a repeated inset id would make
            // ToDictionary throw.
            return inAndOuts.ToDictionary(arr => (string)arr[0], arr => (int)arr[1]);
        }


        public MemoryStream GetPictureData(int pictureId)
        {
            byte[] data;
            return GetPictureData(pictureId, out data);
        }
        public MemoryStream GetPictureData(int pictureId, out byte[] data)
        {
            return (MemoryStream)GetPictureData(pictureId, false, true, false, out data);
        }

        public byte[] GetOriginalPictureData(int pictureId, bool fallback)
        {
            byte[] data;
            GetPictureData(pictureId, true, fallback, true, out data);
            return data;
        }

        public void GetOriginalPictureData(int pictureId, bool fallback, Stream stream)
        {
            byte[] data;
            GetPictureData(pictureId, true, fallback, true, out data, false, stream);
        }

        /// <summary>
        /// With getOriginal set, originaldata is tried first; primary data is read only if that
        /// read fails and getPrimary is true. Returns null, with data null, when neither read
        /// succeeds.
        /// </summary>
        private Stream GetPictureData(int pictureId, bool getOriginal, bool getPrimary, bool closeStream, out byte[] data, bool copyToArray = true, Stream stream = null)
        {
            if (stream == null)
            {
                stream = new MemoryStream();
            }

            if ((getOriginal && GetDocumentContent(TableNamePart.picture, ContentField.originaldata, pictureId, stream))
                || (getPrimary && GetDocumentContent(TableNamePart.picture, ContentField.data, pictureId, stream)))
            {
                if (copyToArray)
                {
                    // Copying to the array needs a seekable stream, as the default MemoryStream
                    // is; with copyToArray false the stream is neither rewound nor copied.
                    stream.Seek(0, SeekOrigin.Begin);
                    data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);

                    if (closeStream)
                    {
                        stream.Close();
                    }
                    else
                    {
                        //ready for reading by the caller
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                }
                else
                {
                    data = null;
                }
                return stream;
            }
            else
            {
                data = null;
                return null;
            }
        }

        /// <summary>
        /// Returns false for a null or read-only stream, or when the row's column is NULL;
        /// otherwise writes the column bytes and then any chunks.
        /// </summary>
        private bool GetDocumentContent(TableNamePart tableNamePart, ContentField field, object documentId, Stream stream)
        {
            if (stream == null || !stream.CanWrite)
                return false;

            byte[] chunk;

            if ((chunk = GetDocumentContent(tableNamePart, field, documentId)) == null)
                return false;

            stream.Write(chunk, 0, chunk.Length);

            var largeFileId = GetLargeFileId(tableNamePart, field, documentId);

            // No large file means the content fit in one chunk, so the column alone is the whole
            // content.
            if (!largeFileId.HasValue)
                return true;

            // Sorted by chunk_no so the chunks are written in the order they were stored.
            var chunkNumbers = GetChunkNumbers(largeFileId.Value);

            foreach (var no in chunkNumbers)
            {

                // A missing chunk returns false, but the bytes already written stay in the stream.
                if ((chunk = GetChunkContent(largeFileId.Value, no)) == null)
                    return false;

                stream.Write(chunk, 0, chunk.Length);
            }

            return true;

        }

        private byte[] GetDocumentContent(TableNamePart tableNamePart, ContentField field, object documentId)
        {
            // Any non-byte[] result, including DBNull, comes back as null.
            return connector.ExecuteScalar("SELECT {0} FROM tbl_{1} WHERE id_{1} = '{2}'",
                                                                        field,
                                                                        tableNamePart,
                                                                        SqlLiteral(documentId)) as byte[];
        }

        // in: largeFileId (id_largefile)
        // out: chunkNumbers (list of numbers)
        private List<int> GetChunkNumbers(int largeFileId)
        {
            var chunkNumbers = new List<int>();
            // The column index 0 and the list are handed to the connector, which fills the list
            // with the chunk numbers.
            connector.ExecuteSql(string.Format(@"SELECT chunk_no FROM `tbl_large_file_chunk` WHERE large_file_id = {0} ORDER BY chunk_no", largeFileId), 0, ref chunkNumbers);
            return chunkNumbers;
        }

        private byte[] GetChunkContent(int largeFileId, int chunkNumber)
        {
            return connector.ExecuteScalar("SELECT content FROM `tbl_large_file_chunk` WHERE large_file_id = {0} AND chunk_no = {1}",
                                                                                                largeFileId,
                                                                                                chunkNumber) as byte[];
        }

        //in: type (OfficeDocumentType)  0 -> Word, 1 -> Powerpoint
        public bool DeleteOfficeDocumentLargeFile(OfficeDocumentType type, int officeDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(GetTableNamePart(type), ContentField.content, officeDocumentId, largeFileId);
        }
        public bool DeleteFramemakerXmlLargeFile(int framemakerDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.framemaker_document, ContentField.mif_xml, framemakerDocumentId, largeFileId);
        }

        public bool DeleteFramemakerOriginalMIFLargeFile(int framemakerDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.framemaker_document, ContentField.mif_original, framemakerDocumentId, largeFileId);
        }

        public bool DeleteFramemakerInsetLargeFile(string framemakerInsetId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.framemaker_inset, ContentField.data, framemakerInsetId, largeFileId);
        }

        public bool DeleteIDMLOriginalContentLargeFile(int idmlDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.idml_document, ContentField.originalcontent, idmlDocumentId, largeFileId);
        }
        public bool DeleteIDMLContentLargeFile(int idmlDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.idml_document, ContentField.content, idmlDocumentId, largeFileId);
        }

        public bool DeleteXLIFFOriginalContentLargeFile(int xliffDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.xliff_document, ContentField.originalcontent, xliffDocumentId, largeFileId);
        }
        public bool DeleteXLIFFContentLargeFile(int xliffDocumentId, int? largeFileId = null)
        {
            return DeleteDocumentLargeFile(TableNamePart.xliff_document, ContentField.content, xliffDocumentId, largeFileId);
        }

        /// <summary>
        /// Writes NULL into the column, then removes the field's large file; the second step runs
        /// only if the first succeeds.
        /// </summary>
        private bool DeleteDocumentContent(TableNamePart tableNamePart, ContentField field, int documentId)
        {
            byte[] emptyContent = null;
            return UpdateDocumentContent(tableNamePart, field, documentId, emptyContent) && DeleteDocumentLargeFile(tableNamePart, field, documentId, null);
        }

        /// <summary>
        /// With no id given, the id is looked up, and a row with no large file counts as success.
        /// </summary>
        private bool DeleteDocumentLargeFile(TableNamePart tableNamePart, ContentField field, object documentId, int? largeFileId)
        {
            if (!largeFileId.HasValue)
            {
                largeFileId = GetLargeFileId(tableNamePart, field, documentId);

                if (!largeFileId.HasValue)
                    return true;
            }

            // The reference is cleared first, then the chunks, then the tbl_large_file row; &&
            // stops at the first failure.
            return UpdateDocumentLargeFileId(tableNamePart, field, documentId, null) && DeleteCurrentChunks(largeFileId.Value) && DeleteOldLargeFile(largeFileId.Value);

        }

        /// <summary>
        /// The original data is cleared only after the new data was stored successfully.
        /// </summary>
        public bool UpdatePictureData(int pictureId, Stream dataStream, bool deleteOriginalData = false)
        {
            var res = UpdateDocumentContent(TableNamePart.picture, ContentField.data, pictureId, dataStream);

            if (res && deleteOriginalData)
            {
                res = DeleteDocumentContent(TableNamePart.picture, ContentField.originaldata, pictureId);
            }
            return res;
        }

        public bool UpdatePictureOriginalData(int pictureId, Stream dataStream)
        {
            return UpdateDocumentContent(TableNamePart.picture, ContentField.originaldata, pictureId, dataStream);
        }

        public bool DeletePictureLargeFile(int pictureId)
        {
            // Clears both picture columns and their large files; the originaldata step is skipped
            // if the data step fails.
            return DeleteDocumentContent(TableNamePart.picture, ContentField.data, pictureId)
                        && DeleteDocumentContent(TableNamePart.picture, ContentField.originaldata, pictureId);
        }

        //It is the caller's responsibility to remove the unneeded largefile
        public bool CopyLargeFileData(int originalLargeFileId, out int newLargeFileId)
        {
            // Starting from null makes PrepareNewLargeFile insert a fresh tbl_large_file row
            // rather than reuse one.
            int? largeFileId = null;
            if (PrepareNewLargeFile(ref largeFileId))
            {
                newLargeFileId = largeFileId.Value;

                var affectedRows = 42;
                // One INSERT ... SELECT copies every chunk row of the source, keeping chunk_no and
                // content, under the new id.
                return connector.ExecuteNonQuery(string.Format(@"INSERT INTO tbl_large_file_chunk(large_file_id, chunk_no, content, created_on)
                                                (SELECT {0}, chunk_no, content, null FROM tbl_large_file_chunk WHERE large_file_id = {1});",
                                                newLargeFileId,
                                                originalLargeFileId),
                                                ref affectedRows);
            }
            else
            {
                newLargeFileId = -1;
                return false;
            }
        }
    }
}

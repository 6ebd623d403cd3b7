/*
 * Builds SELECT statements whose column lists come from enum member names. Each row read is
 * returned as a Dictionary keyed by the enum values, with DBNull turned into null. Every public
 * reader method ends in GetNode(reader, columns), which finds each column by its enum name, so a
 * query must return a column named after every enum member it is given.
 * GetDocumentIdsNamesAndCategorys puts together the document listing. It joins the five
 * external-document tables, applies the status include and exclude joins, and counts picture sets.
 * It then reads the rows with the fixed nine-member DocumentDetails array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Abstracts to database from reading nodes
    /// </summary>
    public class ReadDatabaseNodeCommands
    {
        private IDatabaseConnector connector;

        public ReadDatabaseNodeCommands(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// type must be an enum whose member names are column names of table. For an enum with
        /// members a and b, the query is "SELECT a, b FROM table", and every row is returned.
        /// </summary>
        public List<Dictionary<Enum, object>> GetAllNodeDetails(Type type, string table)
        {
            string[] columns = Enum.GetNames(type);
            List<Dictionary<Enum, object>> nodeDetails = new List<Dictionary<Enum, object>>();

            using (DataReaderWrapper reader = this.connector.ExecuteReader(string.Format("SELECT {0} FROM {1}", columns.Aggregate((string current, string next) => string.Format("{0}, {1}", current, next)).TrimEnd(new char[] { ',' }), table)))
            {
                while (reader.Read())
                {
                    nodeDetails.Add(GetNode(reader, Enum.GetValues(type)));
                }
            }
            return nodeDetails;
        }

        /// <summary>
        /// columns must hold enum values whose element type is T, because the array is cast to
        /// IEnumerable&lt;T&gt; to join their names. whereGroupOrderClause is appended verbatim
        /// after the table name and may be empty.
        /// </summary>
        public List<Dictionary<Enum, object>> GetAllNodes<T>(Array columns, string table, string whereGroupOrderClause)
        {
            List<Dictionary<Enum, object>> nodeDetails = new List<Dictionary<Enum, object>>();

            using (DataReaderWrapper reader = this.connector.ExecuteReader(string.Format("SELECT {0} FROM {1} {2};", string.Join(", ", (IEnumerable<T>)columns), table, whereGroupOrderClause)))
            {
                while (reader.Read())
                {
                    nodeDetails.Add(GetNode(reader, columns));
                }
            }

            return nodeDetails;
        }

        public Dictionary<Enum, object> GetNode<T>(Array columns, string table, Enum filterField, object filterValue)
        {
            Dictionary<Enum, object> node = new Dictionary<Enum, object>();

            // String filters are compared as UTF-8 bytes, because strings are stored in encoded
            // form (see DatabaseHelper.EncodeString).
            if (filterValue is string)
            {
                filterValue = DatabaseHelper.EncodeString((string)filterValue);
            }

            using (DataReaderWrapper reader = this.connector.ExecuteReaderWithParam(string.Format("SELECT {0} FROM {1} WHERE {2} = @data;", string.Join(", ", (IEnumerable<T>)columns), table, filterField), MySqlWrapper.CreateParameter("@data", filterValue)))
            {
                // Only the first matching row is read. When nothing matches, an empty dictionary
                // is returned rather than null.
                if(reader.Read())
                {
                    node = GetNode(reader, columns);
                }
            }

            return node;
        }

        public Dictionary<Enum, object> GetNode(DataReaderWrapper reader, Array columns)
        {
            Dictionary<Enum, object> nodeDetails = new Dictionary<Enum, object>();

            foreach (Enum column in columns)
            {
                // Looks up each column by its enum name, so a column missing from the result fails
                // here. The dictionary keeps the order of columns.
                int ordinal = reader.GetOrdinal(column.ToString());
                object val = reader.GetValue(ordinal);
                if (val is DBNull)
                {
                    val = null;
                }
                nodeDetails.Add(column, val);
            }

            return nodeDetails;
        }

        private static Array DocDetailsArray()
        {
            // Names the nine columns read from the listing query. pic_count is the alias of the
            // picture count, and category_name is selected but not read into the result.
            Array details = Array.CreateInstance(typeof(DocumentDetails), 9);
            details.SetValue(DocumentDetails.id_document, 0);
            details.SetValue(DocumentDetails.name, 1);
            details.SetValue(DocumentDetails.category_id, 2);
            details.SetValue(DocumentDetails.id_framemaker_document, 3);
            details.SetValue(DocumentDetails.id_docx_document, 4);
            details.SetValue(DocumentDetails.id_pptx_document, 5);
            details.SetValue(DocumentDetails.id_idml_document, 6);
            details.SetValue(DocumentDetails.id_xliff_document, 7);
            details.SetValue(DocumentDetails.pic_count, 8);

            return details;
        }

        public List<Dictionary<Enum, object>> GetDocumentIdsNamesAndCategorys(DocumentType? filter, DocumentTree tree, List<int> statusIdsYes, List<int> statusIdsNo)
        {
            // Statuses in statusIdsYes produce the include join (true), and statuses in
            // statusIdsNo produce the exclude join (false). Both are appended after the picture
            // join.
            string statusJoin = StatusCommandsShared.GetStatusJoin(statusIdsYes, true, StatusCommandsShared.RelationshipTable.tbl_document_has_tbl_status, StatusCommandsShared.KeyPart.document);
            string statusNotJoin = StatusCommandsShared.GetStatusJoin(statusIdsNo, false, StatusCommandsShared.RelationshipTable.tbl_document_has_tbl_status, StatusCommandsShared.KeyPart.document);
            Array details = DocDetailsArray();
            List<Dictionary<Enum, object>> docs = new List<Dictionary<Enum, object>>();
            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.Append("SELECT doc.name, doc.id_document, doc.category_id, ");
            // this is required to get a list of all external file document ids
            AppendExternalDocumentIdFields(queryBuilder);
            queryBuilder.Append(
                    @", cat.name AS category_name, count(picture_set_id) as pic_count
                    FROM tbl_document doc");
            AppendExternalDocumentsJoin(filter, queryBuilder);
            // The LEFT OUTER picture join keeps documents without pictures. GROUP BY id_document
            // folds their picture rows into one, so count(picture_set_id) gives 0 for those
            // documents. Only documents in the given tree whose category exists are listed, sorted
            // by category name and then document name, ignoring case.
            queryBuilder.AppendFormat(
                    @"
                    INNER JOIN tbl_category cat ON cat.id_category = doc.category_id AND doc.tree = {0}
                    LEFT OUTER JOIN
                    tbl_document_has_picture_set pic
                    ON id_document = pic.document_id
                    {1}
                    {2}
 					GROUP BY id_document                    
                    ORDER BY lower(cat.name), lower(doc.name)",
                    (int)tree,
                    statusJoin,
                    statusNotJoin);

            using (DataReaderWrapper reader = this.connector.ExecuteReader(queryBuilder.ToString()))
            {
                while (reader.Read())
                {
                    docs.Add(this.GetNode(reader, details));
                }
            }
            return docs;
        }

        public static void AppendExternalDocumentIdFields(StringBuilder queryBuilder)
        {
            // These aliases must match the table aliases that AppendExternalDocumentsJoin
            // declares. Both methods are used together within one query.
            queryBuilder.Append("frm.id_framemaker_document, docx.id_docx_document, pptx.id_pptx_document, idml.id_idml_document, xliff.id_xliff_document");
        }


        /// <summary>
        ///  Constructs an inner/outer join based on the filter given
        /// </summary>
        /// <param name="filter">
        /// The document type filter
        /// </param>
        /// <param name="queryBuilder">
        /// A string builder to build the query with
        /// </param>
        public static void AppendExternalDocumentsJoin(DocumentType? filter, StringBuilder queryBuilder)
        {
            // set all to left outer as default
            string frmJoin = "LEFT OUTER";
            string docxJoin = "LEFT OUTER";
            string pptxJoin = "LEFT OUTER";
            string idmlJoin = "LEFT OUTER";
            string xliffJoin = "LEFT OUTER";

            // Only the filtered type is joined with INNER, which keeps only documents that have a
            // row of that type.
            if(filter.HasValue)
            {
                // set the filtered one to inner
                if (filter.Value == DocumentType.MIF)
                {
                    frmJoin = "INNER";
                }
                else if(filter.Value == DocumentType.DOCX)
                {
                    docxJoin = "INNER";
                }
                else if (filter.Value == DocumentType.PPTX)
                {
                    pptxJoin = "INNER";
                }
                else if (filter.Value == DocumentType.IDML)
                {
                    idmlJoin = "INNER";
                }
                else if (filter.Value == DocumentType.XLIFF)
                {
                    xliffJoin = "INNER";
                }
            }

            // With no filter, or a DocumentType other than the five checked, all five joins stay
            // LEFT OUTER. A document without an external file then gets NULL in that table's id
            // column.
            queryBuilder.AppendFormat(@"
                    {0} JOIN tbl_framemaker_document frm
                    ON doc.id_document = frm.document_id
                    {1} JOIN tbl_docx_document docx
                    ON doc.id_document = docx.document_id
                    {2} JOIN tbl_pptx_document pptx
                    ON doc.id_document = pptx.document_id
                    {3} JOIN tbl_idml_document idml
                    ON doc.id_document = idml.document_id
                    {4} JOIN tbl_xliff_document xliff
                    ON doc.id_document = xliff.document_id
", frmJoin, docxJoin, pptxJoin, idmlJoin, xliffJoin);
        }
    }
}

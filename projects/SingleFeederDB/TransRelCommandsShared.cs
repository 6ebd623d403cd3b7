using System.Linq;
using System.Text;

namespace SingleFeeder
{
    public class TransRelCommandsShared
    {
        /// <summary>
        /// Builds the join to a document and all its translations
        /// </summary>
        /// <param name="childTree">(optional) Tree of childs to join with</param>
        /// <param name="includeStyleSetsAndSpans">Include style sets and spans into the join?</param>
        /// <param name="documentId">Id of the (parent) document</param>
        /// <param name="childTreeOnly">Include document only as children of documentId?</param>
        /// <returns></returns>
        public static string GetJoinOfDocumentAndTranslations(DocumentTree? childTree,
            bool includeStyleSetsAndSpans, int documentId, bool childTreeOnly = false)
        {
            StringBuilder joinBuilder = new();

            // The text starts with the paragraph link table and an open INNER JOIN, so the caller
            // supplies the part of the query before it, such as FROM.
            StartDocTransJoin(joinBuilder);

            // get documents
            if (!childTree.HasValue)
            {
                joinBuilder.AppendFormat(@"
    tbl_document doc
    ON id_document = {0}
    AND id_document = document_id
", documentId);
            }
            else
            {
                joinBuilder.Append(@"
    (
"); // union document tables

                // Unless only children are wanted, the parent id itself is added as a row so its
                // own paragraphs are joined too.
                if (!childTreeOnly)
                {
                    joinBuilder.AppendFormat(@"
        SELECT {0} AS id_document
        UNION ALL
", documentId);
                }

                // Only children linked in the given tree are added; the parent's own tree is not
                // checked.
                joinBuilder.AppendFormat(@"
        SELECT child_document_id AS id_document FROM
        tbl_document_has_tbl_document
        INNER JOIN
        tbl_document
        ON document_id = {0}
        AND child_document_id = id_document
        AND tree = {1}
    ) AS doc
    ON id_document = document_id
",
documentId, (int)childTree);
            }

            // join with translations
            EndDocTransJoin(includeStyleSetsAndSpans, joinBuilder);

            return joinBuilder.ToString();
        }

        /// <summary>
        /// Builds the join to multiple documents and all their translations
        /// </summary>
        /// <param name="childTree">(optional) Tree of childs (of the specified documents) to join with</param>
        /// <param name="includeStyleSetsAndSpans">Include style sets and spans into the join?</param>
        /// <param name="documentIds">Ids of the (parent) documents</param>
        /// <returns></returns>
        public static string GetJoinOfDocumentAndTranslations(DocumentTree? childTree,
            bool includeStyleSetsAndSpans, int[] documentIds)
        {
            // The ids are inserted literally into the SQL text; with an empty array the IN list is
            // empty and the query is invalid.
            string ids = SharedExtensions.CommaSeperated(documentIds);

            StringBuilder joinBuilder = new();

            StartDocTransJoin(joinBuilder);

            // get documents
            if (!childTree.HasValue)
            {
                joinBuilder.AppendFormat(@"
    tbl_document doc
    ON id_document IN({0})
    AND id_document = document_id
", ids);
            }
            else
            {
                joinBuilder.AppendFormat(@"
        (
        {0}
", string.Join(" UNION ALL ", documentIds.Select(id => $"SELECT {id} as id_document, {id} as parent_document_id").ToArray()));

                joinBuilder.AppendFormat(@"
        UNION ALL
        SELECT child_document_id AS id_document, document_id AS parent_document_id FROM
        tbl_document_has_tbl_document
        INNER JOIN
        tbl_document
        ON document_id IN ({0})
        AND child_document_id = id_document
        AND tree = {1}
    ) AS doc
    ON id_document = document_id
",
ids, (int)childTree);
            }

            // join with translations
            EndDocTransJoin(includeStyleSetsAndSpans, joinBuilder);

            return joinBuilder.ToString();
        }

        private static void EndDocTransJoin(bool includeStyleSetsAndSpans, StringBuilder joinBuilder)
        {
            // This join is always appended, so documents without translated paragraphs drop out of
            // the result.
            joinBuilder.Append(@"
    INNER JOIN
    tbl_paragraph_has_tbl_translation_set parats
    ON parats.paraunique = docpara.paraunique
");


            if (includeStyleSetsAndSpans)
            {
                joinBuilder.Append(@"
    INNER JOIN
    tbl_style_set sts
    ON sts.translation_id = parats.translation_id
    INNER JOIN
    tbl_span sp
    ON id_span = span_id
");
            }
        }

        private static void StartDocTransJoin(StringBuilder joinBuilder)
        {
            joinBuilder.Append(@"
    tbl_document_has_tbl_paragraph docpara
    INNER JOIN
");
        }

        /// <summary>
        /// Appends the joins of document and translation tables to a query as buidler parameter
        /// </summary>
        /// <param name="queryBuilder">Query Builder</param>
        /// <param name="translationSetIds">Translation set Ids to filter (optional)</param>
        /// <param name="includeStyleSetsAndSpans">Include style sets and spans to join</param>
        public static void AppendJoinOfDocumentsByTranslations(
            StringBuilder queryBuilder,
            bool includeStyleSetsAndSpans,
            params int[] translationSetIds)
        {
            queryBuilder.Append(@"
    tbl_paragraph_has_tbl_translation_set parats
    INNER JOIN
    tbl_document_has_tbl_paragraph docpara
    ON parats.paraunique = docpara.paraunique
");
            // The filter sits in the ON clause of the inner join, so it narrows the rows just as a
            // WHERE clause would.
            if (translationSetIds != null && translationSetIds.Length > 0)
            {
                queryBuilder.AppendFormat(@"
    AND parats.translation_Id IN ({0})
", string.Join(", ", translationSetIds));
            }
            queryBuilder.Append(@"
    INNER JOIN
    tbl_document doc
    ON id_document = document_id
");
            if (includeStyleSetsAndSpans)
            {
                queryBuilder.Append(@"
    INNER JOIN
    tbl_style_set sts
    ON sts.translation_id = parats.translation_id
    INNER JOIN
    tbl_span sp
    ON id_span = span_id
");
            }
        }

        /// <summary>
        /// Retrieves the child tree, if includeModules is true
        /// </summary>
        /// <param name="tree">(Parent) Tree</param>
        /// <param name="includeModules">Include Modules (childs of Docx)</param>
        /// <returns></returns>
        public static DocumentTree? GetChildTree(DocumentTree tree, bool includeModules)
        {
            DocumentTree? childTree = null;

            // Modules are only children of DOCX documents; any other tree yields null, meaning no
            // child join.
            if (includeModules && tree == DocumentTree.Document)
            {
                childTree = DocumentTree.Module;
            }

            return childTree;
        }
    }
}

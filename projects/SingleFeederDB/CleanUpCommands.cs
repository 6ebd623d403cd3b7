/*
 * Finds orphaned rows, meaning ids in a table that no relationship or referencing table points to,
 * and deletes them through the injected command objects. Each Get method builds a LEFT OUTER JOIN
 * query whose WHERE keeps only rows with no match, and the caller passes the returned ids to the
 * matching Delete method. Translation sets are deleted in a fixed order: statuses first, then
 * their style sets, then the sets themselves, with each step stopping on the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SingleFeeder
{

    internal class CleanUpCommands
    {
        /// <summary>
        /// Set once by the constructor; all reads and deletes go through these shared command
        /// objects.
        /// </summary>
        DatabaseCommands db;
        ReadTranslationCommands transRead;
        WriteTranslationCommands transWrite;
        TranslationRelationshipCommands transRel;
        StatusCommands status;
        PictureCommands pic;

        internal CleanUpCommands(DatabaseCommands db, ReadTranslationCommands transRead, WriteTranslationCommands transWrite, TranslationRelationshipCommands transRel, StatusCommands status, PictureCommands pic)
        {
            this.db = db;
            this.transRead = transRead;
            this.transWrite = transWrite;
            this.transRel = transRel;
            this.status = status;
            this.pic = pic;
        }

        

        /// <summary>
        /// These enum member names are written verbatim into SQL by AppendFormat, so each must
        /// match a real table or column name exactly.
        /// </summary>
        private enum PrimaryKey
        {
            id_document,
            paraunique,
            id_translation,
            id_span,
            id_picture,
            id_picture_set
        }

        private enum ForeignKey
        {
            document_id,
            paraunique,
            translation_id,
            span_id,
            picture_id,
            picture_set_id
        }

        private enum TableName
        {
            tbl_paragraph,
            tbl_translation_set,
            tbl_style_set,
            tbl_style,
            tbl_span,
            tbl_picture_set,
            tbl_picture
        }

        private enum RelationShipTableName
        {
            tbl_document_has_tbl_paragraph,
            tbl_paragraph_has_tbl_translation_set,
            tbl_document_has_picture_set
        }

        /// <summary>
        /// Builds the query from enum names. For spans it reads: SELECT tbl_span.id_span FROM
        /// tbl_span LEFT OUTER JOIN tbl_style_set ON tbl_span.id_span = tbl_style_set.span_id WHERE
        /// tbl_style_set.span_id IS NULL, so only spans with no style set are returned. The first
        /// column of each row is converted to T.
        /// </summary>
        private List<T> GetUnjoinedIds<T>(Enum tableName, PrimaryKey pk, Enum missingTableName, ForeignKey fk, Enum missingTableName2 = null, ForeignKey? fk2 = null, List<int> exceptStatusIds = null)
        {
            List<object[]> result;

            // An empty list counts as no filter, so no "IN ()" clause is ever produced.
            bool useExceptStatusIds = (exceptStatusIds != null) && (exceptStatusIds.Count > 0);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"
SELECT {0}.{1} FROM {0}
LEFT OUTER JOIN
{2}
ON {0}.{1} = {2}.{3}
                    ", tableName, pk, missingTableName, fk);

            // The second join is added only when both the table and its key are given; its IS NULL
            // test further down uses the same condition, so a row must be unreferenced in both
            // tables.
            if (missingTableName2 != null && fk2.HasValue)
            {
                sb.AppendFormat(@"
LEFT OUTER JOIN
{2}
ON {0}.{1} = {2}.{3}
                    ", tableName, pk, missingTableName2, fk2);
            }

            if (useExceptStatusIds)
            {
                // Rows that carry one of the listed statuses get a match in the status link table,
                // named after the source table (for example
                // tbl_translation_set_has_tbl_status.translation_id), and the matching IS NULL
                // test below drops them.
                sb.AppendFormat(@"
LEFT OUTER JOIN
{0}_has_tbl_status
ON {0}.{1} = {0}_has_tbl_status.{2}
AND status_id IN ({3})
                    ", tableName, pk, fk, exceptStatusIds.CommaSeperated());
            }

            sb.AppendFormat(@"
WHERE {0}.{1} IS NULL
                    ", missingTableName, fk);

            if (missingTableName2 != null && fk2.HasValue)
            {
                sb.AppendFormat(@"
AND {0}.{1} IS NULL
                    ", missingTableName2, fk2);
            }

            if (useExceptStatusIds)
            {
                sb.AppendFormat(@"
AND {0}_has_tbl_status.{1} IS NULL
                    ", tableName, fk);
            }

            db.ExecuteSql(sb.ToString(), out result);

            return result.Select(array => (T)Convert.ChangeType(array[0], typeof(T))).ToList();
        }

        public List<int> GetUnjoinedTranslationIds(bool exceptTerminology)
        {
            // With exceptTerminology, translation sets holding any Terminology status are left out
            // of the orphan list.
            var exceptStatusIds = exceptTerminology ? this.status.GetAllStatusIdsForStatus(TblStatusValue.Terminology) : null;
            return GetUnjoinedIds<int>(TableName.tbl_translation_set, PrimaryKey.id_translation, RelationShipTableName.tbl_paragraph_has_tbl_translation_set, ForeignKey.translation_id, null, null, exceptStatusIds);
        }

        public List<string> GetUnjoinedParagaphIds()
        {
            return GetUnjoinedIds<string>(TableName.tbl_paragraph, PrimaryKey.paraunique, RelationShipTableName.tbl_document_has_tbl_paragraph, ForeignKey.paraunique);
        }

        public List<int> GetUnjoinedSpanIds()
        {
            return GetUnjoinedIds<int>(TableName.tbl_span, PrimaryKey.id_span, TableName.tbl_style_set, ForeignKey.span_id);
        }

        public bool DeleteParagraphs(List<string> paraUniquesToDelete)
        {
            return this.transRel.DeleteParagraphs(paraUniquesToDelete);
        }

        public bool DeleteTranslationSetsIncludingStylesAndStatuses(List<int> translationIdsToDelete)
        {
            // Statuses go first; if that fails, nothing else is deleted.
            if (!this.status.RemoveAllStatusesFromTranslationSets(translationIdsToDelete))
            {
                return false;
            }

            // Style set ids are read while the translation sets still exist. The && then skips
            // deleting the translation sets when deleting their style sets fails.
            List<int> styleSetIdsToDelete = this.transRead.GetStyleSetIds(translationIdsToDelete);

            return this.transWrite.DeleteStyleSets(styleSetIdsToDelete)
                    && this.transWrite.DeleteTranslationSets(translationIdsToDelete);
        }

        public bool DeleteSpans(List<int> spanIdsToDelete)
        {
            // An empty list is a success with no database calls.
            if (spanIdsToDelete.Count == 0)
            {
                return true;
            }

            if (!this.status.RemoveAllStatusesFromSpans(spanIdsToDelete))
            {
                return false;
            }

            return this.transWrite.DeleteSpans(spanIdsToDelete);
        }

        internal List<int> GetUnjoinedPictureIds()
        {
            return GetUnjoinedIds<int>(TableName.tbl_picture, PrimaryKey.id_picture, TableName.tbl_picture_set, ForeignKey.picture_id);
        }

        internal bool DeletePictures(List<int> pictureIdsToDelete)
        {
            return this.pic.DeletePictures(pictureIdsToDelete);
        }

        internal List<int> GetUnjoinedPictureSetIds()
        {
            // A picture set counts as orphaned only when neither a document relationship row nor a
            // tbl_style row refers to it.
            return GetUnjoinedIds<int>(TableName.tbl_picture_set, PrimaryKey.id_picture_set, RelationShipTableName.tbl_document_has_picture_set, ForeignKey.picture_set_id, TableName.tbl_style, ForeignKey.picture_set_id);
        }

        internal bool DeletePictureSets(List<int> pictureSetIdsToDelete)
        {
            return this.pic.DeletePictureSets(pictureSetIdsToDelete);
        }
    }
}

/*
 * Builds SQL text fragments for filtering by status and by language; callers splice them into
 * larger queries.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SingleFeeder
{
    public class StatusCommandsShared
    {
        /// <summary>
        /// Member names are written verbatim into SQL as table names, and KeyPart names become
        /// column prefixes, so both must match the schema.
        /// </summary>
        public enum RelationshipTable
        {
            tbl_document_has_tbl_status,
            tbl_translation_set_has_tbl_status,
            tbl_span_has_tbl_status
        }

        public enum KeyPart
        {
            document,
            translation,
            span
        }

        public enum KeyWord
        {
            WHERE,
            AND
        }

        /// <summary>
        /// With yes, an INNER JOIN aliased hasstatusyes keeps only rows linked to one of the ids;
        /// otherwise a LEFT OUTER JOIN aliased hasstatusno plus IS NULL keeps rows linked to none.
        /// Example: span table, no → ON id_span = hasstatusno.span_id. A null or empty list adds no
        /// filter.
        /// </summary>
        public static string GetStatusJoin(List<int> statusIds, bool yes, RelationshipTable table, KeyPart key)
        {
            if (statusIds != null && statusIds.Count > 0)
            {
                return string.Format(@"
                    {2} JOIN
                    {0} hasstatus{3}
                    ON id_{1} = hasstatus{3}.{1}_id
                    AND hasstatus{3}.status_id IN ({4})
                    {5}",
                    table, key, yes ? "INNER" : "LEFT OUTER", yes ? "yes" : "no", statusIds.CommaSeperated(),
                        yes ? string.Empty : $"WHERE hasstatusno.{key}_id IS NULL");
            }

            return string.Empty;
        }

        public static void AppendLanguageFilter(StringBuilder queryBuilder, KeyWord keyWord, string languagesShortId)
        {
            // Backslashes and single quotes are doubled so the value stays inside the quoted
            // literal; keyWord picks WHERE or AND depending on whether the query already has a
            // condition.
            queryBuilder.AppendFormat(@"
{0} languages_short_id = '{1}'
", keyWord, languagesShortId?.Replace("\\", "\\\\").Replace("'", "''"));
        }
    }
}

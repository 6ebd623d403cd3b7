// Stands in for the missing StatusCommands: the statuses (tbl_status with one column per
// TblStatusFlag, linked by tbl_document_has_tbl_status, tbl_translation_set_has_tbl_status and
// tbl_span_has_tbl_status) as the other commands of the module use them.
using System;
using System.Collections.Generic;

namespace SingleFeeder
{
    internal class StatusCommands
    {
        private const string inProgressAlias = "tsinprogress";
        private DatabaseCommands db;
        private ReadTranslationCommands readTranslation;

        internal StatusCommands(DatabaseCommands db, ReadTranslationCommands readTranslation)
        {
            this.db = db;
            this.readTranslation = readTranslation;
        }

        #region query parts

        /// <summary>
        /// Joins the "translation in progress" statuses of the language to the translation sets of
        /// the alias; empty without language. GetStatusIdIsNullConditionWithAnd keeps the sets without one.
        /// </summary>
        internal static string GetStatusFilterJoin(string translationAlias, string languageShort)
        {
            if (String.IsNullOrEmpty(languageShort))
            {
                return String.Empty;
            }
            return String.Format(@"
                LEFT OUTER JOIN
                (tbl_translation_set_has_tbl_status {1}
                INNER JOIN tbl_status {1}sta ON {1}sta.id_status = {1}.status_id
                AND {1}sta.languages_short_id = '{2}' AND {1}sta.translationInProgress = 1)
                ON {0}.translation_id = {1}.translation_id",
                translationAlias, inProgressAlias, languageShort.Replace("\\", "\\\\").Replace("'", "''"));
        }

        internal static string GetStatusIdIsNullConditionWithAnd(string languageShort)
        {
            return String.IsNullOrEmpty(languageShort) ? String.Empty : String.Format(" AND {0}.status_id IS NULL", inProgressAlias);
        }

        #endregion

        internal List<int> GetAllStatusIdsForStatus(TblStatusValue value)
        {
            var result = new List<int>();
            db.ExecuteSql(String.Format("SELECT id_status FROM tbl_status WHERE {0} = 1", (TblStatusFlag)(int)value), 0, ref result);
            return result;
        }

        internal bool RemoveAllStatusesFromTranslationSets(List<int> translationIds)
        {
            return RemoveAll(StatusCommandsShared.RelationshipTable.tbl_translation_set_has_tbl_status, "translation_id", translationIds);
        }

        internal bool RemoveAllStatusesFromSpans(List<int> spanIds)
        {
            return RemoveAll(StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, "span_id", spanIds);
        }

        private bool RemoveAll(StatusCommandsShared.RelationshipTable table, string keyColumn, List<int> ids)
        {
            if (ids == null || ids.Count == 0)
            {
                return true;
            }
            int rows = 0;
            return db.ExecuteNonQuery(String.Format("DELETE FROM {0} WHERE {1} IN ({2})", table, keyColumn, ids.CommaSeperated()), ref rows);
        }

        internal bool DeleteStatusesWithLanguage(string languageShort)
        {
            int rows = 0;
            var param = MySqlWrapper.CreateParameter("@lang", languageShort).GetArray();
            foreach (StatusCommandsShared.RelationshipTable table in Enum.GetValues(typeof(StatusCommandsShared.RelationshipTable)))
            {
                if (!db.ExecuteNonQueryWithParams(String.Format("DELETE FROM {0} WHERE status_id IN (SELECT id_status FROM tbl_status WHERE languages_short_id = @lang)", table), param, ref rows))
                {
                    return false;
                }
            }
            return db.ExecuteNonQueryWithParams("DELETE FROM tbl_status WHERE languages_short_id = @lang", MySqlWrapper.CreateParameter("@lang", languageShort).GetArray(), ref rows);
        }
    }
}

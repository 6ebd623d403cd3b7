/*
 * Reads created_on and modified_on values as nullable DateTime, either for a single document or as
 * the latest change per language across the translation tables. Column lists are generated from
 * the Field enum names: SQL turns zero dates into NULL and gives each column an alias built from
 * the table alias and the field name. The reader helpers then look columns up by that same alias,
 * so generation and lookup must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;


// Read create and modify dates/times. Also includes auxiliary methods like MAX in where date/time can be null.

namespace SingleFeeder {
  internal class TimeCommands {
    /// <summary>
    /// Member names are used verbatim as column names and as parts of SQL aliases.
    /// </summary>
    private enum Field {created_on, modified_on};   // Keep in line with tbl_document, tbl_style_set and tbl_span.

    private DatabaseCommands dbCommands;

    internal TimeCommands(DatabaseCommands dbCommands)
      {this.dbCommands = dbCommands;}

    /// <summary>
    /// Both outputs stay null when no document row matches.
    /// </summary>
    internal void GetDocumentTimestamps(int bookId, out DateTime? createdOn, out DateTime? modifiedOn) {
      createdOn = null;
      modifiedOn = null;
      using (DataReaderWrapper reader = dbCommands.ExecuteReader(string.Format(@"SELECT {0} FROM tbl_document WHERE id_document = {1}", GetDateFieldList(), bookId))) {
        if (reader.Read()) {
          createdOn = GetDateTime (reader,Field.created_on);
          modifiedOn = GetDateTime(reader, Field.modified_on);
        }
      }
    }

    internal Dictionary<string, DateTime?> GetDocumentLastTranslationChanges(int bookId, bool includeModules) {
      DateTime? dateStamp;
      var lastChanges = new Dictionary<string, DateTime?>();
      // Each alias prefixes the generated columns, so the FROM clause must define it; st is the
      // tbl_style join below.
      string[] translationSubTables = new string[] { "sp", "sts", "st" };

      DataReaderWrapper reader = dbCommands.ExecuteReader(string.Format(@"
    SELECT languages_short_id, {0} FROM
{1}
    LEFT OUTER JOIN
    tbl_style st
    ON id_style_set = style_set_id
    GROUP BY languages_short_id;
"
, GetDateFieldList(translationSubTables, true), TransRelCommandsShared.GetJoinOfDocumentAndTranslations(includeModules? DocumentTree.Module: (DocumentTree?) null, true, bookId) ));
      try {
        while (reader.Read()) {
          dateStamp = null;
          foreach (var tableName in translationSubTables) {
            // Folds the six per-table maxima into one latest timestamp per language.
            dateStamp = Max(dateStamp, GetDateTime(reader, Field.created_on, tableName));
            dateStamp = Max(dateStamp, GetDateTime(reader, Field.modified_on, tableName));
          }
          // Column 0 is the language id; GROUP BY gives one row per language, so Add does not
          // collide.
          lastChanges.Add(reader.GetString(0), dateStamp);
        }
      } finally {
          if (reader != null) reader.Dispose();
      }
      return lastChanges;
    }

    private string GetDateFieldList(string alias = null, bool max = false)  {
      string alias1 = string.IsNullOrEmpty(alias) ? string.Empty : (alias + '.');
      string alias2 = string.IsNullOrEmpty(alias) ? string.Empty : (alias+ '_');
      string max1 = max ? "max(" : string.Empty;
      string max2 = max ? ")" : string.Empty;
      // With alias "sp" and max set, this yields "max(IF(sp.created_on = 0, null, sp.created_on))
      // AS sp_created_on". Without an alias, it yields "IF(created_on = 0, null, created_on) AS
      // created_on".
      return string.Join(", ",  Enum.GetNames(typeof(Field)).Select((field)=>string.Format("{3}IF({0}{1} = 0, null, {0}{1}){4} AS {2}{1}", alias1, field, alias2, max1, max2)).ToArray());
    }

    private string GetDateFieldList(string[] aliases, bool max = false)  {
      return string.Join(", ",  aliases.Select((alias)=>GetDateFieldList(alias, max)).ToArray());
    }

    private DateTime? GetDateTime(DataReaderWrapper reader, Field field, string alias = null) {
      return GetDateTime (reader, GetOrdinal (reader, field, alias));
    }

    private static int GetOrdinal(DataReaderWrapper reader, Field field, string alias) {
      // Mirrors the alias2 naming in GetDateFieldList, so "sp" with created_on looks up
      // "sp_created_on".
      var fieldName = string.IsNullOrEmpty(alias) ? field.ToString() : (alias + '_' + field);
      return reader.GetOrdinal(fieldName);
    }

    private DateTime? GetDateTime(DataReaderWrapper reader, int ordinal) {
      var result  = reader.GetValue(ordinal);
      // The as cast gives null for DBNull and for any value that is not a DateTime.
      return result as DateTime?;
    }

    private DateTime? Max(DateTime? dateTime1, DateTime? dateTime2) {
      // Treats null as earlier than any date: (null, d) gives d, two nulls give null, and equal
      // dates give dateTime2.
      if (dateTime1.HasValue != dateTime2.HasValue) {
        if (dateTime1.HasValue) return dateTime1; else return dateTime2;
      } else {
        if (dateTime1.HasValue && dateTime1.Value <= dateTime2.Value) return dateTime2;
        return dateTime1; // could be null.
      }
    }

  }
}

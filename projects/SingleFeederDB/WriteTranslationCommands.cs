/*
 * Builds MySQL parameter sets for five stored procedures that write spans, translations and style
 * sets, runs them through DatabaseCommands, and copies output values back into the callers' out
 * and ref arguments. Each call follows the same order: PrepareParameters builds one DBNull
 * parameter per entry in paramsOfFunction, the caller fills in the inputs, the procedure runs, and
 * on success the outputs are read back from the same dictionary. The delete methods instead run
 * plain DELETE statements over id lists. Every method returns false when a database call fails,
 * and no later step runs after that.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;


namespace SingleFeeder {
  /// <summary>
  /// Wraps stored procedures that add spans, translations and style sets, plus direct deletes of
  /// those records.
  /// </summary>
  internal class WriteTranslationCommands {

    /// <summary>
    /// _Style_ is a placeholder that expands into one parameter per StyleAttribute value.
    /// </summary>
    private enum InParameterName {styleSetId, spanId, span, langShort, characters, words, crc32, overrideBlock, _Style_};
    /// <summary>
    /// The outputs are read back after a successful call. Their names match InParameterName
    /// members, but the keys differ because boxed enums of different types are never Equal, so
    /// InParameterName.styleSetId and OutParameterName.styleSetId are separate dictionary keys.
    /// </summary>
    private enum OutParameterName {styleSetId, spanId};
    /// <summary>
    /// These values are sent in and then overwritten with what the procedure returns. No procedure
    /// list holds two members with the same name, so each generated parameter name is unique within
    /// one call.
    /// </summary>
    private enum InOutParameterName {translationId, styleSetId, spanId};
    /// <summary>
    /// Member names are passed as procedure names, so they must match the stored procedure names.
    /// </summary>
    public enum ProcedureName {AddStyleToSet, AddNewTranslation, AddNewTranslationStyle, AddOrChangeSpan, AddNewSpanAndStyle};

    /// <summary>
    /// Parameter order follows the lists, with _Style_ expanded in place; the dictionary keeps that
    /// order when its values are passed on.
    /// </summary>
    private Dictionary<ProcedureName, List<object>> paramsOfFunction = new Dictionary<ProcedureName, List<object>>{
      {ProcedureName.AddStyleToSet,         new List<object>{InParameterName.styleSetId, InParameterName._Style_} },
      {ProcedureName.AddNewTranslation,     new List<object>{InParameterName.spanId, OutParameterName.styleSetId, InOutParameterName.translationId} },
      {ProcedureName.AddNewTranslationStyle,new List<object>{InParameterName.spanId, InParameterName._Style_, OutParameterName.styleSetId, InOutParameterName.translationId} },
      {ProcedureName.AddOrChangeSpan,       new List<object>{InParameterName.span, InParameterName.langShort, InParameterName.characters, InParameterName.words, InParameterName.crc32, InParameterName.overrideBlock,
                                                             InOutParameterName.spanId, InOutParameterName.styleSetId, InOutParameterName.translationId} },
      {ProcedureName.AddNewSpanAndStyle,    new List<object>{InParameterName.span, InParameterName.langShort, InParameterName.characters, InParameterName.words, InParameterName.crc32, InParameterName.overrideBlock,
                                                             InParameterName._Style_, OutParameterName.styleSetId, OutParameterName.spanId, InOutParameterName.translationId} }};

    private DatabaseCommands dbCommands;

    internal WriteTranslationCommands(DatabaseCommands dbCommands)
      {this.dbCommands = dbCommands;}

    /// <summary>
    /// With no styles given, every StyleAttribute parameter for the procedure stays DBNull.
    /// </summary>
    private Dictionary<object, DbParameter> PrepareParameters(ProcedureName forProcedure) {
      return PrepareParameters(forProcedure, null);
    }

    /// <summary>
    /// Returns a dictionary keyed by the boxed enum value. Callers index it with enum members such
    /// as InParameterName.spanId, and the values are then passed to the procedure. Asking for a key
    /// that is not in the procedure's list throws KeyNotFoundException.
    /// </summary>
    private Dictionary<object, DbParameter> PrepareParameters(ProcedureName forProcedure, Dictionary<StyleAttribute, object> styles) {
      var parameters = new Dictionary<object, DbParameter>();
      // Every parameter starts as DBNull. Only output, in/out and supplied style values change
      // that.
      foreach (var parameter in paramsOfFunction[forProcedure].SelectMany((val)=> val.Equals(InParameterName._Style_)?Enum.GetValues(typeof(StyleAttribute)).OfType<object>().ToArray():new object[]{val})) {
        // The parameter name is the member name with '@' in front, e.g. InParameterName.crc32
        // gives "@crc32", and a StyleAttribute member gives its own name.
        DbParameter dbParameter = MySqlWrapper.CreateParameter('@'+parameter.ToString(), DBNull.Value);
        Type type = parameter.GetType();
        if (type == typeof(OutParameterName)) {
          dbParameter.Direction = System.Data.ParameterDirection.Output;
        } else if (type == typeof(InOutParameterName)) {
          dbParameter.Direction = System.Data.ParameterDirection.InputOutput;
        } else if ( (styles != null) && (type == typeof(StyleAttribute)) && (styles.ContainsKey((StyleAttribute)parameter))) {
          dbParameter.Value = styles[(StyleAttribute)parameter];
        }
        parameters.Add(parameter, dbParameter);
      }
      return parameters;
    }

    /// <summary>
    /// Output values are not read back here. The methods that need outputs call dbCommands directly
    /// and then read the DbParameter objects held in the dictionary. This works because ToList
    /// copies references to the same parameter objects.
    /// </summary>
    private bool ExecuteStoredProcedure(ProcedureName procedureName, Dictionary<object, DbParameter> @params) {
      List<DbParameter> parameters  = @params.Values.ToList<DbParameter>();
      return dbCommands.ExecuteStoredProcedure(procedureName.ToString(), ref parameters);
    }

    /// <summary>
    /// Style attributes missing from styles are sent as DBNull, and the procedure has no outputs to
    /// read back.
    /// </summary>
    internal bool AddStyleToSet (int styleSetId, Dictionary<StyleAttribute, object> styles) {
      ProcedureName procedureName = ProcedureName.AddStyleToSet;
      var parameters = PrepareParameters(procedureName, styles);
      parameters[InParameterName.styleSetId].Value = styleSetId;
      return ExecuteStoredProcedure(procedureName, parameters);
    }

    /// <summary>
    /// translationId goes in as given and comes back from the procedure. styleSetId is output only.
    /// </summary>
    internal bool AddNewTranslation(int spanId, out int styleSetId, ref int translationId) {
      var procedureName = ProcedureName.AddNewTranslation;

      Dictionary<object, DbParameter> parameters = PrepareParameters(procedureName);
      parameters[InParameterName.spanId].Value = spanId;
      parameters[InOutParameterName.translationId].Value = translationId;

      List<DbParameter> parametersList = parameters.Values.ToList<DbParameter>();
      bool ok = dbCommands.ExecuteStoredProcedure(procedureName.ToString(), ref parametersList);
      if (ok) {
        // Out values are cast to int, so a NULL returned by the procedure would throw here.
        styleSetId = (int)parameters[OutParameterName.styleSetId].Value;
        translationId = (int)parameters[InOutParameterName.translationId].Value;
        return true;
      } else {
        // On failure styleSetId is -1 and translationId stays as it was passed in.
        styleSetId = -1;
        return false;
      }
    }

    /// <summary>
    /// This works like AddNewTranslation, but it also sends the style values, so the new style set
    /// is created with those styles.
    /// </summary>
    internal bool AddNewTranslationStyle(int spanId, Dictionary<StyleAttribute, object> styles, out int styleSetId, ref int translationId) {
      var procedureName = ProcedureName.AddNewTranslationStyle;

      Dictionary<object, DbParameter> parameters = PrepareParameters(procedureName, styles);
      parameters[InParameterName.spanId].Value = spanId;
      parameters[InOutParameterName.translationId].Value = translationId;

      List<DbParameter> parametersList = parameters.Values.ToList<DbParameter>();
      bool ok = dbCommands.ExecuteStoredProcedure(procedureName.ToString(), ref parametersList);
      if (ok) {
        styleSetId = (int)parameters[OutParameterName.styleSetId].Value;
        translationId = (int)parameters[InOutParameterName.translationId].Value;
        return true;
      } else {
        styleSetId = -1;
        return false;
      }
    }

    /// <summary>
    /// All three ids are in/out. If the call fails, spanId, styleSetId and translationId keep the
    /// values the caller passed, because nothing is copied back.
    /// </summary>
    internal bool AddOrChangeSpan(string span, string langShort, int characters, int words, string crc32, ref int spanId, ref int styleSetId, ref int translationId, bool overrideBlock) {
    	var procedureName = ProcedureName.AddOrChangeSpan;

      Dictionary<object, DbParameter> parameters = PrepareParameters(procedureName);
      parameters[InOutParameterName.spanId].Value = spanId;
      parameters[InOutParameterName.styleSetId].Value = styleSetId;
      parameters[InOutParameterName.translationId].Value = translationId;
      parameters[InParameterName.langShort].Value = langShort;
      // Without the flag, overrideBlock stays DBNull, not 0.
      if (overrideBlock) {
        // The flag is sent as a signed byte, so the procedure receives 1 in a tiny integer
        // parameter.
        parameters[InParameterName.overrideBlock].Value = (sbyte) 1;
      }

      ApplyTextValues (parameters, span, characters, words, crc32);

    	List<DbParameter> parametersList = parameters.Values.ToList<DbParameter>();
    	bool ok = dbCommands.ExecuteStoredProcedure(procedureName.ToString(), ref parametersList);
      if (ok) {
        spanId = (int)parameters[InOutParameterName.spanId].Value;
        styleSetId = (int)parameters[InOutParameterName.styleSetId].Value;
        translationId = (int)parameters[InOutParameterName.translationId].Value;
        return true;
      } else return false;
    }

    /// <summary>
    /// Shared by AddOrChangeSpan and AddNewSpanAndStyle. It needs a dictionary built for a
    /// procedure whose list has span, characters, words and crc32, or an indexer lookup throws.
    /// </summary>
    private static void ApplyTextValues(
      Dictionary<object, DbParameter> parameters, string span, int characters, int words, string crc32) {
      // The span text is encoded before storage; characters, words and crc32 go through as given.
      parameters[InParameterName.span].Value = DatabaseHelper.EncodeString(span);
      parameters[InParameterName.characters].Value = characters;
      parameters[InParameterName.words].Value = words;
      parameters[InParameterName.crc32].Value = crc32;
    }

    /// <summary>
    /// spanId and styleSetId are not sent, so they go in as DBNull outputs. On failure both are set
    /// to -1, and translationId keeps its input value.
    /// </summary>
    internal bool AddNewSpanAndStyle(string span, string langShort, int characters, int words, string crc32, Dictionary<StyleAttribute, object> styles,
      out int spanId, out int styleSetId, ref int translationId) {

    	var procedureName = ProcedureName.AddNewSpanAndStyle;

      Dictionary<object, DbParameter> parameters = PrepareParameters (procedureName, styles);
      parameters [InOutParameterName.translationId].Value = translationId;
      parameters [InParameterName.langShort].Value = langShort;

      ApplyTextValues (parameters, span, characters, words, crc32);

    	List<DbParameter> parametersList = parameters.Values.ToList<DbParameter>();
      bool ok = dbCommands.ExecuteStoredProcedure(procedureName.ToString(), ref parametersList);
      if (ok) {
        spanId = (int)parameters[OutParameterName.spanId].Value;
        styleSetId = (int)parameters[OutParameterName.styleSetId].Value;
        translationId = (int)parameters[InOutParameterName.translationId].Value;
        return true;
      } else {
        styleSetId = -1;
        spanId = -1;
        return false;
      }
    }

    /// <summary>
    /// Keys are span ids and values are the style set ids to remove with them. For example, {5:
    /// [10, 11], 6: [12]} deletes style sets 10, 11 and 12, then spans 5 and 6. An empty dictionary
    /// makes both steps return true without running a query.
    /// </summary>
    internal bool DeleteSpansAndStyles(Dictionary<int, List<int>> spanAndStyleSetIds) {
      List<int> allStyleSetIds = spanAndStyleSetIds.SelectMany( (pair) => pair.Value).ToList();
      List<int> spanIds = spanAndStyleSetIds.Keys.ToList();
      // Style sets are deleted before spans, and spans are skipped if that step fails.
      return DeleteStyleSets(allStyleSetIds) && DeleteSpans(spanIds);
    }

    internal bool DeleteSpans(List<int> spanIds) {
      // An empty list counts as success, and no statement is sent.
      if (spanIds.Count == 0) {
        return true;
      }
      // Only an initial value; ExecuteNonQuery sets it through ref.
      int numberRemoved = 42;
      // The ids are formatted straight into the IN list by CommaSeperated rather than passed as
      // parameters.
      if (!dbCommands.ExecuteNonQuery(String.Format(@"DELETE FROM tbl_span WHERE id_span IN ({0})", spanIds.CommaSeperated()), ref numberRemoved)) {
        return false;
      }
      Console.WriteLine("Deleted {0} records from tbl_span", numberRemoved);
      return true;
    }

    internal bool DeleteStyleSets(List<int> styleSetIds) {
      if (styleSetIds.Count == 0) {
        return true;
      }
      // One formatted id list serves both DELETE statements, so styles and style sets are removed
      // for the same ids.
      string styleSetsList = styleSetIds.CommaSeperated();
      int numberRemoved = 42;
      // Styles go before their style sets, so no style row is left pointing at a removed set.
      if (!dbCommands.ExecuteNonQuery(String.Format(@"DELETE FROM tbl_style WHERE style_set_id IN ({0})", styleSetsList), ref numberRemoved)) {
        return false;
      }
      Console.WriteLine("Deleted {0} records from tbl_style", numberRemoved);
      // numberRemoved is reused, and this call overwrites the count printed for tbl_style.
      if (!dbCommands.ExecuteNonQuery(String.Format(@"DELETE FROM tbl_style_set WHERE id_style_set IN ({0})", styleSetsList), ref numberRemoved)) {
        return false;
      }
      Console.WriteLine("Deleted {0} records from tbl_style_set", numberRemoved);
      return true;
    }

    /// <summary>
    /// This runs on its own, and DeleteSpansAndStyles does not call it. Like the other deletes, it
    /// returns true on an empty list without touching the database.
    /// </summary>
    internal bool DeleteTranslationSets(List<int> translationIds) {
      if (translationIds.Count == 0) {
        return true;
      }
      int numberRemoved = 42;
      if (!dbCommands.ExecuteNonQuery(String.Format(@"DELETE FROM tbl_translation_set WHERE id_translation IN ({0})", translationIds.CommaSeperated()), ref numberRemoved)) {
        return false;
      }
      Console.WriteLine("Deleted {0} records from tbl_translation_set", numberRemoved);
      return true;
    }

  }
}

/*
 * Reads and writes variables, their values, the per-language translations of those values, and
 * per-document value sets with their entries, all through the injected IDatabaseConnector against
 * a MySQL database. Queries are built either as SQL text, with string literals passed through
 * EscapeSqlString, or as parameterised commands. Result rows come back as object arrays and are
 * turned into Variable, VariableValue, DocumentInfo and DocumentVariableValueSet objects.
 * AppendValTransJoin builds the shared value/translation join, and AddVariableAndValuesToList
 * folds sorted rows into variables with nested values. Bulk updates are cut into chunks of three
 * by MoveIntoSubLists, and delete scripts remove referencing rows before the rows they point to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace SingleFeeder
{
    public class VariableCommands
    {
        /// <summary>
        /// Every query and command in this class goes through this connector, which is set once in
        /// the constructor.
        /// </summary>
        private IDatabaseConnector connector;

        public VariableCommands(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// Makes a value fit between single quotes in SQL text: backslashes are doubled, then each
        /// single quote becomes two, so a'b\c becomes a''b\\c. A null value becomes an empty
        /// string, so a null name is queried as ''.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            if (value == null)
                return "";
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns every variable with its description. Returns null rather than an empty list when
        /// the query fails, so callers tell failure from an empty table by the null.
        /// </summary>
        public List<Variable> GetAllVariables()
        {
            List<Variable> variables = new List<Variable>();

            string sqlCommand = @"SELECT `name`, ifnull(`description`, '') FROM tbl_variable";

            List<object[]> result;
            // Throughout this class, any ExecuteSql result other than 1 is treated as failure.
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
                return null;

            for (int i = 0; i < result.Count; i++)
            {
                object[] column = result[i];
                // Column 1 is never DBNull here because ifnull turns a NULL description into ''.
                variables.Add(new Variable(column[0].ToString(), column[1].ToString()));
            }

            return variables;
        }

        /// <summary>
        /// Returns one VariableValue per translation row of the named variable, sorted
        /// case-insensitively by text. A null languageShortIds means all languages, and a list
        /// restricts the join to those languages. The result is null for a null or blank name, a
        /// failed query or no rows, so an empty list is never returned.
        /// </summary>
        public List<VariableValue> GetVariableValues(Variable var, List<string> languageShortIds = null)
        {
            if (var == null || var.Name == null || var.Name.Trim().Equals(""))
                return null;

            List<VariableValue> values = new List<VariableValue>();
            string languagesShortIdsOrClause = "";
            // Example: languages de and en give AND trans.languages_short_id in ('de','en'). An
            // empty list gives in (''), which matches only translations whose language id is
            // empty.
            if (languageShortIds != null)
                languagesShortIdsOrClause = "AND trans.languages_short_id in ('" + string.Join("','", languageShortIds.Select(x => EscapeSqlString(x))) + "')";

            string sqlCommand = string.Format(@"            
            SELECT id_variable_value, value, languages_short_id
            FROM
	            tbl_variable var 
            INNER JOIN 
	            tbl_variable_value val 	ON var.name = '{0}'
							            AND var.name = val.name
            INNER JOIN 
	            tbl_variable_value_translation trans ON val.id_variable_value = trans.variable_value_id {1} 
            ORDER BY LOWER(value) ASC", EscapeSqlString(var.Name), languagesShortIdsOrClause);

            List<object[]> result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
                return null;

            // No rows is reported as null, the same as a failure, unlike GetAllVariables, which
            // returns an empty list.
            if(result.Count <= 0)
                return null;

            for (int i = 0; i < result.Count; i++)
            {
                object[] column = result[i];
                // The direct cast to int throws if the provider returns id_variable_value as any
                // type other than a 32-bit integer.
                values.Add(new VariableValue(var, (int)column[0], column[1].ToString(), column[2].ToString()));
            }

            return values;
        }

        /// <summary>
        /// Collects the distinct value ids of a variable. Returns null on query failure and an
        /// empty list when the variable has no values. var must not be null, because var.Name is
        /// read without a check.
        /// </summary>
        private List<int> GetVariableValueIDs(Variable var)
        {
            List<int> variableIds = new List<int>();

            string sqlCommand = string.Format("SELECT DISTINCT id_variable_value FROM tbl_variable_value WHERE `name`= '{0}'", EscapeSqlString(var.Name));

            List<object[]> result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
                return null;

            for (int i = 0; i < result.Count; i++)
            {
                object[] column = result[i];
                variableIds.Add((int)column[0]);
            }

            return variableIds;
        }

        /// <summary>
        /// Inserts one variable row with parameters. The description passes through
        /// DatabaseHelper.EncodeString, and NULLIF stores NULL when the encoded value equals '',
        /// which GetAllVariables later reads back as ''. Returns false for a null variable or when
        /// the connector reports failure.
        /// </summary>
        public bool SaveNewVariable(Variable var)
        {
            if (var == null)
                return false;

            string sqlCommand = "INSERT INTO tbl_variable (`name`, `description`, `created_on`) VALUES (@name, NULLIF(@descriptionBytes, ''), null)";

            // Only receives the connector's out value; success is decided by the boolean result
            // alone.
            int pseudoReturn = -1;
            if (!connector.ExecuteNonQueryWithParams(sqlCommand, new System.Data.Common.DbParameter[]
                {
                    MySqlWrapper.CreateParameter("@name", var.Name ?? ""),
                    MySqlWrapper.CreateParameter("@descriptionBytes", DatabaseHelper.EncodeString(var.Description))
                }, ref pseudoReturn))
                return false;

            return true;
        }

        /// <summary>
        /// Deletes the variable row by exact name; var must not be null. Values, translations and
        /// styles that use the name are not touched here; DeleteVariableValuesAndTranslations
        /// handles the values.
        /// </summary>
        public bool DeleteVariable(Variable var)
        {
            string sqlCommand = "DELETE FROM tbl_variable WHERE name = @name";

            int pseudoReturn = -1;
            if (!connector.ExecuteNonQueryWithParam(sqlCommand, MySqlWrapper.CreateParameter("@name", var.Name ?? ""), ref pseudoReturn))
                return false;
            return true;
        }

        /// <summary>
        /// Sets the description of the named variable, and a null or empty comment is stored as
        /// NULL through NULLIF. Unlike SaveNewVariable, the comment is passed without EncodeString.
        /// </summary>
        public bool UpdateVariableComment(string variableName, string alteredComment)
        {
            string sqlCommand = "UPDATE tbl_variable SET description = NULLIF(@comment, '') WHERE name = @name";

            int pseudoReturn = -1;
            if (!connector.ExecuteNonQueryWithParams(sqlCommand, new System.Data.Common.DbParameter[]
                {
                    MySqlWrapper.CreateParameter("@comment", alteredComment ?? ""),
                    MySqlWrapper.CreateParameter("@name", variableName ?? "")
                }, ref pseudoReturn))
                return false;
            return true;
        }

        /// <summary>
        /// For each value, inserts a tbl_variable_value row, writes the id returned through last_id
        /// back to the VariableValue, then inserts one translation row for that id with the value's
        /// language and encoded text. Dummy values and values with null text are skipped. The
        /// method returns false at the first failure, and rows already inserted for earlier values
        /// remain. values must not be null.
        /// </summary>
        public bool AddValuesToVariable(Variable var, List<VariableValue> values)
        {
            if (var == null)
                return false;

            for (int i = 0; i < values.Count; i++)
            {
                VariableValue varValue = values[i];
                if (varValue.IsDummy || varValue.Value == null)
                    continue;

                string sqlCommand = "INSERT INTO tbl_variable_value (`name`, `created_on`) VALUES (@name, null)";

                // The start value is negative, so a connector that leaves last_id unchanged is
                // caught by the check below.
                long last_id = -4444;
                if (!connector.ExecuteNonQueryWithParams(sqlCommand, new System.Data.Common.DbParameter[]
                    {
                        MySqlWrapper.CreateParameter("@name", var.Name ?? "")
                    }, ref last_id))
                    return false;

                if (last_id < 0)
                    return false;

                // The id is set on the value before the translation insert, so it stays set even
                // if that insert fails.
                varValue.VariableValueId = (int)last_id;

                // The value id goes into the text as a number; the language and the text are
                // passed as parameters.
                sqlCommand = string.Format("INSERT INTO tbl_variable_value_translation (`variable_value_id`, `languages_short_id`, `value`, `created_on`) VALUES ({0}, @languageShort, @valueBytes, null)",
                                                            last_id);

                int pseudoReturn = -1;
                if (!connector.ExecuteNonQueryWithParams(sqlCommand, new System.Data.Common.DbParameter[]
                    {
                        MySqlWrapper.CreateParameter("@languageShort", varValue.LanguageShort ?? ""),
                        MySqlWrapper.CreateParameter("@valueBytes", DatabaseHelper.EncodeString(varValue.Value))
                    }, ref pseudoReturn))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes every value of the variable and the rows that reference those values: set
        /// entries first, then translations, then the value rows, so no entry or translation is
        /// left pointing at a removed value. Returns false if the id lookup fails. The three
        /// statements go to the connector as one script and share the same id list from
        /// CommaSeperated.
        /// </summary>
        public bool DeleteVariableValuesAndTranslations(Variable var)
        {
            List<int> variableValueIds = GetVariableValueIDs(var);

            if(variableValueIds == null)
                return false;

            // With no values, nothing is run and the result is success.
            if (variableValueIds.Count == 0)
                return true;

            string sqlScript = string.Format(@"
            DELETE FROM tbl_variable_value_set_entry WHERE variable_value_id IN ({0});
            DELETE FROM tbl_variable_value_translation WHERE variable_value_id IN ({0});
            DELETE FROM tbl_variable_value WHERE id_variable_value IN ({0});", variableValueIds.CommaSeperated());
            if (!connector.ExecuteScript(sqlScript))
                return false;

            return true;
        }

        /// <summary>
        /// Deletes one value and its translations, translations first. Unlike
        /// DeleteVariableValuesAndTranslations, it issues no delete for
        /// tbl_variable_value_set_entry rows that reference the id.
        /// </summary>
        public bool DeleteOneVariableValueAndTranslation(int variableValueId)
        {
            string sqlScript = string.Format(@"
            DELETE FROM tbl_variable_value_translation WHERE variable_value_id = {0};
            DELETE FROM tbl_variable_value WHERE id_variable_value = {0};", variableValueId);
            if (!connector.ExecuteScript(sqlScript))
                return false;

            return true;
        }

        /// <summary>
        /// Rewrites the translation row found by the old value's id and old language, so both
        /// language and text can change in one statement. The row must still carry
        /// oldValue.LanguageShort when this runs. The new text is passed without EncodeString,
        /// unlike the insert paths, and null languages are sent as ''.
        /// </summary>
        public bool UpdateOneVariableTranslation(VariableValue oldValue, VariableValue newValue)
        {
            string sqlCommand = string.Format(@"
            UPDATE tbl_variable_value_translation 
            SET 
                `languages_short_id` = @newLanguageShort, 
                `value` = @value 
            WHERE 
                `variable_value_id` = {0} AND
                `languages_short_id` = @oldLanguageShort",
                oldValue.VariableValueId);

            int pseudoReturn = -1;
            if (!connector.ExecuteNonQueryWithParams(sqlCommand, new System.Data.Common.DbParameter[]
                {
                    MySqlWrapper.CreateParameter("@newLanguageShort", newValue.LanguageShort ?? ""),
                    MySqlWrapper.CreateParameter("@value", newValue.Value ?? ""),
                    MySqlWrapper.CreateParameter("@oldLanguageShort", oldValue.LanguageShort ?? "")
                }, ref pseudoReturn))
                return false;

            return true;
        }

        /// <summary>
        /// Counts tbl_style rows whose variable_name equals the variable's name and returns true if
        /// there is at least one. Here ExecuteSql fills a single row, whose first cell is the
        /// count. On a failed query or an unusable count, the method returns false with error set,
        /// so callers must check error before trusting false.
        /// </summary>
        public bool IsVariableUsed(Variable var, out bool error)
        {
            error = false;

            string sqlCommand = string.Format("SELECT COUNT(id_style) FROM tbl_style WHERE variable_name = '{0}'", EscapeSqlString(var.Name));

            object[] result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
            {
                error = true;
                return false;
            }

            // COUNT is expected as a long; a null or any other type is reported as an error rather
            // than read as zero.
            if (result == null || result[0] == null || !(result[0] is long))
            {
                error = true;
                return false;
            }

            if ((long)result[0] > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Same pattern as IsVariableUsed, but it counts the tbl_variable_value rows for the name,
        /// so true means the variable has at least one value.
        /// </summary>
        public bool DoesVariableHaveValues(Variable var, out bool error)
        {
            error = false;

            string sqlCommand = string.Format("SELECT COUNT(id_variable_value) FROM tbl_variable_value WHERE `name` = '{0}'", EscapeSqlString(var.Name));

            object[] result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
            {
                error = true;
                return false;
            }

            if (result == null || result[0] == null || !(result[0] is long))
            {
                error = true;
                return false;
            }

            if ((long)result[0] > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Same pattern, but both sides are trimmed and lowercased, so ' Price' and 'price' count
        /// as the same existing variable. This is looser than the exact-name matching used by the
        /// insert, update and delete commands.
        /// </summary>
        public bool DoesVariableExist(Variable var, out bool error)
        {
            error = false;

            string sqlCommand = string.Format("SELECT COUNT(name) FROM tbl_variable WHERE TRIM(LOWER(name)) = TRIM(LOWER('{0}'))", EscapeSqlString(var.Name));

            object[] result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
            {
                error = true;
                return false;
            }

            if (result == null || result[0] == null || !(result[0] is long))
            {
                error = true;
                return false;
            }

            if ((long)result[0] > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Lists the distinct documents of the given tree whose style sets contain a style that
        /// uses the variable, sorted case-insensitively by name. The FROM part comes from
        /// TransRelCommandsShared.AppendJoinOfDocumentsByTranslations, and the join appended here
        /// relies on the aliases sts and doc defined there. Returns an empty list, never null, for
        /// a null variable or a failed query.
        /// </summary>
        public List<DocumentInfo> GetAllDocumentsForVariable(Variable var, DocumentTree tree)
        {
            List<DocumentInfo> reply = new List<DocumentInfo>();
            if (var == null)
                return reply;

            StringBuilder statement = new StringBuilder();

            statement.Append("SELECT DISTINCT id_document, `name` FROM ");
            TransRelCommandsShared.AppendJoinOfDocumentsByTranslations(statement, true);
            // The tree is written into the WHERE clause as the enum's numeric value through the
            // (int) cast.
            statement.Append(string.Format(@"
            INNER JOIN
	            tbl_style sty 	ON sts.id_style_set = sty.style_set_id
					            AND sty.variable_name = '{0}'
            WHERE doc.tree = {1}                  
            ORDER BY LOWER(`name`) ASC", EscapeSqlString(var.Name), (int)tree));

            string sqlCommand = statement.ToString();

            List<object[]> result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
                return reply;

            for (int i = 0; i < result.Count; i++)
            {
                object[] column = result[i];
                reply.Add(new DocumentInfo((int)column[0], column[1].ToString()));
            }

            return reply;
        }

        /// <summary>
        /// Finds the parent documents of the given modules through tbl_document_has_tbl_document
        /// and keeps only parents whose tree is 1. Returns null on query failure; modules must not
        /// be null.
        /// </summary>
        public List<DocumentInfo> GetAllDocumentsForModules(List<DocumentInfo> modules)
        {
            List<DocumentInfo> reply = new List<DocumentInfo>();

            List<int> moduleIDs = new List<int>();
            for (int i = 0; i < modules.Count; i++)
                moduleIDs.Add(modules[i].DocumentId);

            string sqlCommand = string.Format(@"            
            SELECT DISTINCT id_document, `name`
            FROM 
	            tbl_document_has_tbl_document dhd
            INNER JOIN
	            tbl_document doc 	ON  dhd.document_id = doc.id_document
						            AND doc.tree = 1    /* Dokumente only!? */
						            AND dhd.child_document_id IN ({0})", moduleIDs.CommaSeperated());

            List<object[]> result;
            if (connector.ExecuteSql(sqlCommand, out result) != 1)
                return null;

            for (int i = 0; i < result.Count; i++)
            {
                object[] column = result[i];
                reply.Add(new DocumentInfo((int)column[0], column[1].ToString()));
            }

            return reply;
        }

        /// <summary>
        /// Lists the distinct variables used by styles reached from the document join, which is
        /// built for the child tree of tree. Without valueLanguageShort only name and description
        /// are read. With it, values are joined for that language and for "uni" with a left outer
        /// join, so variables without a matching translation still yield rows. A negative
        /// documentId or a failed query gives an empty list.
        /// </summary>
        public List<Variable> GetAllVariablesOfDocument(int documentId, DocumentTree tree, string valueLanguageShort = null)
        {
            List<Variable> reply = new List<Variable>();
            if (documentId < 0)
                return reply;

            DocumentTree? childTree = TransRelCommandsShared.GetChildTree(tree, true);
            string documentJoin = TransRelCommandsShared.GetJoinOfDocumentAndTranslations(childTree, true, documentId, false);
            bool includeValues = !string.IsNullOrEmpty(valueLanguageShort);

            StringBuilder statement = new StringBuilder();
            statement.Append(@"
            SELECT DISTINCT var.`name`, IFNULL(description, '') as description");
            // The column order matters: AddVariableAndValuesToList reads the parent id at 2, the
            // value id at 3, the language at 4 and the text at 5.
            if (includeValues)
                statement.Append(", docpara.document_id, vval.id_variable_value, vtrans.languages_short_id, vtrans.value");
            statement.AppendFormat(@"            
            FROM {0}
            INNER JOIN 
                tbl_style sty   ON sts.id_style_set = sty.style_set_id
            INNER JOIN 
	            tbl_variable var ON sty.variable_name = var.`name`", documentJoin);
            if (includeValues)
                AppendValTransJoin(statement, true, new[] { valueLanguageShort, "uni" });
            statement.Append(@"
            ORDER BY LOWER(sty.variable_name) ASC");
            if (includeValues)
                statement.Append(", LOWER(vtrans.value) ASC");

            List<object[]> result;
            if (connector.ExecuteSql(statement.ToString(), out result) != 1)
                return reply;

            // Without values, only variable creation runs in the fold. With values, column 2 is
            // collected into each variable's ParentDocumentIds.
            AddToListMode mode = 0;
            if (includeValues)
                mode |= AddToListMode.IncludeValues | AddToListMode.DocumentId;
            AddVariableAndValuesToList(result, mode, valueLanguageShort, reply);
            return reply;
        }

        /// <summary>
        /// Loads the named variables with their values in the requested languages; a null
        /// variableNames applies no name filter. allowNotFounds picks an outer join on
        /// translations, so a value without any requested translation still appears with the
        /// language fallbackLangShort, the text "not_found" and IsNotFound set. Null or empty
        /// languages and failed queries give an empty list.
        /// </summary>
        public List<Variable> GetVariablesAndValues(string[] variableNames, string[] valueLanguagesShort, bool allowNotFounds = false, string fallbackLangShort = null)
        {
            List<Variable> reply = new List<Variable>();
            if (valueLanguagesShort == null || valueLanguagesShort.Length == 0)
                return reply;

            StringBuilder statement = new StringBuilder();
            // Column 2 is a constant NULL so the value columns keep positions 3 to 5, which the
            // fold reads; no parent flag is set, so it is never read.
            statement.Append(@"
            SELECT DISTINCT var.`name`, IFNULL(description, '') as description, NULL as DUMMY, vval.id_variable_value, vtrans.languages_short_id, vtrans.value
            FROM tbl_variable var");
            AppendValTransJoin(statement, allowNotFounds, valueLanguagesShort, variableNames);
            statement.Append(@"
            ORDER BY LOWER(var.`name`) ASC, LOWER(vtrans.value) ASC");
        
            string sqlCommand = statement.ToString();
            List<object[]> result;
            if (connector.ExecuteSql(sqlCommand, out result) == 1)
            {
                AddVariableAndValuesToList(result, AddToListMode.IncludeValues, fallbackLangShort, reply);
            }
            return reply;
        }
        
        /// <summary>
        /// Tells AddVariableAndValuesToList which columns to read: IncludeValues reads columns 3 to
        /// 5, and DocumentId or StyleSetId adds column 2 to ParentDocumentIds or ParentStyleSetIds.
        /// If both are set, DocumentId wins.
        /// </summary>
        [Flags]
        private enum AddToListMode
        {
            IncludeValues = 1,
            DocumentId = 1 << 1,
            StyleSetId = 1 << 2
        }

        /// <summary>
        /// Folds rows into variables by comparing each row only with the previous one, so the rows
        /// must be sorted by variable name for each variable to appear once. Example: rows (a, doc
        /// 5, v1, de) and (a, doc 7, v1, de) followed by (b, ...) give variable a with one value v1
        /// and parents 5 and 7, then variable b. The variables are appended to reply.
        /// </summary>
        private static void AddVariableAndValuesToList(List<object[]> result, AddToListMode mode, string fallbackLangShort, List<Variable> reply)
        {
            Variable variable = null;
            VariableValue value = null;

            for (int i = 0; i < result.Count; i++)
            {
                object[] column = result[i];
                var varName = column[0].ToString();

                if ((variable == null) || variable.Name != varName)
                {
                    variable = new Variable(varName, column[1].ToString());
                    reply.Add(variable);
                }

                if (mode.HasFlag(AddToListMode.IncludeValues))
                {
                    if (mode.HasFlag(AddToListMode.DocumentId) || mode.HasFlag(AddToListMode.StyleSetId))
                    {
                        // A NULL or non-int column 2 becomes 0, and ids of 0 or below are not
                        // recorded; duplicates are skipped, so each parent id appears once per
                        // variable.
                        var parentId = (column[2] as int?).GetValueOrDefault();
                        var parents = mode.HasFlag(AddToListMode.DocumentId) ? variable.ParentDocumentIds : variable.ParentStyleSetIds;
                        if (parentId > 0 && !parents.Contains(parentId))
                        {
                            parents.Add(parentId);
                        }
                    }

                    var varValueId = (int)column[3];
                    // Under an outer join, a missing translation gives NULL language and text. The
                    // language then falls back to fallbackLangShort and the text to "not_found",
                    // and IsNotFound marks the case. Column 3 is never NULL because
                    // tbl_variable_value is always inner-joined.
                    var varValueLang = (column[4] as string) ?? fallbackLangShort;
                    // A new value starts only when the id or language differs from the previous
                    // row. Rows that differ only in parent id extend the parent list without
                    // adding to Values.
                    if ((value == null) || value.VariableValueId != varValueId || value.LanguageShort != varValueLang)
                    {
                        var varValueText = (column[5] as string) ?? "not_found";
                        value = new VariableValue(variable, varValueId, varValueText, varValueLang);
                        value.IsNotFound = (column[5] is DBNull);
                        variable.Values.Add(value);
                    }

                }
            }
        }

        /// <summary>
        /// Appends joins from the alias var, which the statement must already define, to its values
        /// (vval) and their translations (vtrans) in the given languages. The optional name filter
        /// becomes part of the values join condition. translationOuterJoin picks LEFT OUTER, which
        /// keeps values with no matching translation, or INNER, which drops them. The language test
        /// sits in the ON clause, which is what lets the outer join keep untranslated values.
        /// Example: de and en give IN ('de','en').
        /// </summary>
        private static void AppendValTransJoin(StringBuilder statement, bool translationOuterJoin, string[] valueLanguagesShort, string[] variableNames = null)
        {
            statement.Append(@"
            INNER JOIN
                tbl_variable_value vval ON var.`name` = vval.`name`");
            if (variableNames != null)
                statement.AppendFormat(@"
                AND var.`name` IN ('{0}')", String.Join("','", variableNames.Select(x => EscapeSqlString(x))));
            statement.AppendFormat(@"
            {0} JOIN
                tbl_variable_value_translation vtrans
            ON id_variable_value = variable_value_id
            AND vtrans.languages_short_id IN ('{1}')", 
            translationOuterJoin ? "LEFT OUTER" : "INNER", String.Join("','", valueLanguagesShort.Select(x => EscapeSqlString(x))));
        }

        /// <summary>
        /// Loads the variables used by styles of the given style sets, with values in the source
        /// and target languages. Because the join is inner, only values with at least one of those
        /// translations appear. Each variable collects the style set ids it was found in. Empty ids
        /// or a failed query give an empty list, and a null array throws.
        /// </summary>
        public List<Variable> GetVariablesAndLanguageBasedValues(int[] styleSetIds, string sourceLanguageShort, string targetLanguageShort)
        {
            List<Variable> reply = new List<Variable>();
            if (styleSetIds.Length > 0)
            {
                StringBuilder statement = new StringBuilder();
                statement.AppendFormat(@"
            SELECT DISTINCT var.`name`, IFNULL(description, '') as description, sty.style_set_id, vval.id_variable_value, vtrans.languages_short_id, vtrans.value
            FROM
            tbl_style sty
            INNER JOIN
            tbl_variable var
            ON var.`name`= sty.variable_name
            AND sty.style_set_id IN ({0})", styleSetIds.CommaSeperated());
                AppendValTransJoin(statement, false, new[] { sourceLanguageShort, targetLanguageShort } );
                statement.Append(@"
            ORDER BY LOWER(var.`name`) ASC, LOWER(vtrans.value) ASC");

                string sqlCommand = statement.ToString();
                List<object[]> result;
                if (connector.ExecuteSql(sqlCommand, out result) != 1)
                    return reply;

                AddVariableAndValuesToList(result, 
                    AddToListMode.StyleSetId | AddToListMode.IncludeValues, null, reply);
            }
            return reply;
        }

        /// <summary>
        /// Queues one insert row per value through PrepareBulkInsert, passing
        /// GetPrepareCommandOption the total and each value's 1-based position, then runs all
        /// queued rows with a single ExecuteBulkInsert whose result is returned. The value ids must
        /// already exist, for example from AddValuesToVariable.
        /// </summary>
        public bool AddVariableValueTranslations(List<VariableValue> values)
        {
            int total = values.Count;
            int count = 0;
            foreach (VariableValue value in values)
            {
                count++;
                PrepareCommandOption params1 = connector.GetPrepareCommandOption(total, count);
                var columns = new List<System.Data.Common.DbParameter>
                {
                    MySqlWrapper.CreateParameter("variable_value_id", value.VariableValueId),
                    MySqlWrapper.CreateParameter("languages_short_id", value.LanguageShort),
                    MySqlWrapper.CreateParameter("value", DatabaseHelper.EncodeString(value.Value)),
                };
                connector.PrepareBulkInsert(params1, "tbl_variable_value_translation", columns);
            }

            return connector.ExecuteBulkInsert();
        }

        /// <summary>
        /// Updates the text of existing translations, matched by value id and language, in chunks
        /// of at most three. Each chunk is prepared with positions 1 to n and run by
        /// RunPreparedCommandScript before the next starts. A failed chunk returns false, and
        /// earlier chunks stay applied. The caller's list is not changed, because MoveIntoSubLists
        /// works on a copy.
        /// </summary>
        public bool UpdateVariableValueTranslations(List<VariableValue> values)
        {
            var subLists = MoveIntoSubLists(ref values);
            foreach (var subValues in subLists)
            {
                int total = subValues.Count;
                int count = 0;
                foreach (VariableValue value in subValues)
                {
                    count++;
                    PrepareCommandOption options = connector.GetPrepareCommandOption(total, count, false);
                    // The position is part of the parameter name (@value1 to @value3), so names
                    // are unique within one chunk's script.
                    connector.PrepareBulkUpdate(options,
                        "tbl_variable_value_translation",
                        "value", MySqlWrapper.CreateParameter("@value" + count, DatabaseHelper.EncodeString(value.Value)),
                        "languages_short_id", value.LanguageShort,
                        "variable_value_id", value.VariableValueId,
                        PrepareUpdateFilterOption.InnerOuter);
                }
                if (!connector.RunPreparedCommandScript())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Splits a list into consecutive chunks of up to maxCount items, keeping their order: for
        /// example, 7 items give chunks of 3, 3 and 1, and an empty list gives no chunks. values is
        /// first replaced with a copy and then emptied, so on return the ref argument is an empty
        /// list and the caller's original list is untouched.
        /// </summary>
        private static List<List<T>> MoveIntoSubLists<T>(ref List<T> values)
        {
            var reply = new List<List<T>>();
            values = values.ToList();
            const int maxCount = 3;
            while (values.Count > 0)
            {
                var count = Math.Min(maxCount, values.Count);
                reply.Add(values.GetRange(0, count));
                values.RemoveRange(0, count);
            }
            return reply;
        }


        // DocumentVariableValueSets
        const string paramName = "@name";
        /// <summary>
        /// These names are used both in the SQL text and in the parameters created for the set
        /// insert and update, so the two always match.
        /// </summary>
        const string paramDescription = "@description";
        /// <summary>
        /// Returns one row per entry of a value set, with the columns set id, document id,
        /// isdefault, set name, description, entry id, variable name and value id;
        /// ReadDocumentVariableValueSet reads them by these positions. The inner joins mean a set
        /// without entries yields no rows, so the readers below do not find it.
        /// </summary>
        const string baseQueryDocVarValueSetWEntries = @"                  SELECT `id_document_variable_value_set`, `document_id`, `isdefault`, valueset.`name`, `description`, `id_variable_value_set_entry`, val.`name` as `variable_name`, `variable_value_id`
                        FROM
                        tbl_document_variable_value_set valueset
                        INNER JOIN
                        tbl_variable_value_set_entry
                        ON id_document_variable_value_set = document_variable_value_set_id
                        INNER JOIN
                        tbl_variable_value val
                        ON id_variable_value = variable_value_id
";

        /// <summary>
        /// Reads the entries of the document's default set. Rows are ordered by set id, and reading
        /// stops at the first row of another set, so with several default sets only the lowest id
        /// is returned. Returns null when there is no default set or it has no entries.
        /// </summary>
        public DocumentVariableValueSet GetDocumentDefaultVariableValueSet(int documentId)
        {
            DocumentVariableValueSet result = null;
            using (var reader = connector.ExecuteReader(baseQueryDocVarValueSetWEntries + @"
                        WHERE document_id = " + documentId + @" AND isdefault = 1
                        ORDER BY id_document_variable_value_set;"))
            {
                while (ReadDocumentVariableValueSet(reader, ref result, true)) ;
            }
            return result;
        }

        /// <summary>
        /// Returns all sets of the document with their entries. ReadDocumentVariableValueSet
        /// creates a new currentSet when the set id changes, and currentSet is added when Equals
        /// reports it differs from the last added set.
        /// </summary>
        public List<DocumentVariableValueSet> GetDocumentVariableValueSets(int documentId)
        {
            List<DocumentVariableValueSet> results = new List<DocumentVariableValueSet>();
            DocumentVariableValueSet currentSet = null;
            using (var reader = connector.ExecuteReader(baseQueryDocVarValueSetWEntries + @"
                        WHERE document_id = " + documentId + @"
                        ORDER BY id_document_variable_value_set;"))
            {
                DocumentVariableValueSet lastSet = null;
                while (ReadDocumentVariableValueSet(reader, ref currentSet, false))
                {
                    if (!currentSet.Equals(lastSet))
                    {
                        results.Add(currentSet);
                        lastSet = currentSet;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Reads one row and adds its entry to set, creating a new set when set is null or, in
        /// multi-set mode, when the row's set id changes. Returns false at the end of the data, and
        /// in one-set mode also at a row of another set. Example with rows of sets 3, 3, 5:
        /// multi-set mode yields set 3 with two entries, then set 5 with one; one-set mode yields
        /// set 3 and stops at the row of set 5.
        /// </summary>
        private bool ReadDocumentVariableValueSet(DataReaderWrapper reader, ref DocumentVariableValueSet set, bool oneSetOnly)
        {
            if (reader.Read())
            {
                int setId = reader.GetInt32(0);
                if (set == null || (!oneSetOnly && set.Id != setId))
                {
                    set = new DocumentVariableValueSet(
                        setId, reader.GetInt32(1), DatabaseHelper.GetBoolean(reader.GetValue(2)), reader.GetString(3), reader.GetValue(4) as string);
                }else if (oneSetOnly && set.Id != setId)
                {
                    return false;
                }
                set.Entries.Add(new VariableValueSetEntry(reader.GetInt32(5), set, reader.GetString(6), reader.GetInt32(7)));

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest default set id of the document. The as-cast yields null for any
        /// result that is not an Int32, including null or DBNull. Unlike the readers above, this
        /// query does not join entries, so it also finds a default set without entries.
        /// </summary>
        public int? GetDocumentDefaultVariableValueSetId(int documentId)
        {
            return connector.ExecuteScalar(@"
            SELECT id_document_variable_value_set
            FROM tbl_document_variable_value_set
            WHERE document_id = {0} AND isdefault = 1
            ORDER BY id_document_variable_value_set
            LIMIT 1;",
                documentId)
            as Int32?;
        }

        /// <summary>
        /// Collects every set id of the document from column 0 of each row; the connector's return
        /// value is not checked.
        /// </summary>
        private List<int> GetDocumentVariableValueSetIds(int documentId)
        {
            List<int> results = new List<int>();
            connector.ExecuteSql(@"
                SELECT id_document_variable_value_set
                FROM tbl_document_variable_value_set
                WHERE document_id = " + documentId + ";", 0, ref results);
            return results;
        }

        /// <summary>
        /// Inserts a set with the document id and the default flag (1 or 0) written into the text,
        /// and the name and description passed as parameters. A null description is sent as DBNull,
        /// so the column gets NULL. On success the id returned through id is written to set.Id,
        /// which AddVariableValueSetEntry later needs through entry.Parent.Id.
        /// </summary>
        public bool AddDocumentVariableValueSet(DocumentVariableValueSet set)
        {
            long id = 0;
            bool result = connector.ExecuteNonQueryWithParams(@"
                        INSERT INTO `tbl_document_variable_value_set`(`document_id`, `isdefault`, `name`, `description`, `created_on`)
                            VALUES (" + set.DocumentId + @", " + (set.IsDefault ? 1 : 0) + @", "
                + paramName + @", " + paramDescription + @", NULL);
                        ",
                new System.Data.Common.DbParameter[]
                {
                    MySqlWrapper.CreateParameter(paramName, DatabaseHelper.EncodeString(set.Name)),
                    MySqlWrapper.CreateParameter(paramDescription, set.Description == null ? (object)DBNull.Value : DatabaseHelper.EncodeString(set.Description))
                },
                ref id);
            if (result)
            {
                set.Id = (int)id;
            }
            return result;
        }

        /// <summary>
        /// Changes only the name and description of the set with set.Id; the document and the
        /// default flag stay as stored. ret only serves as the connector's out slot.
        /// </summary>
        public bool UpdateDocumentVariableValueSet(DocumentVariableValueSet set)
        {
            int ret = 42;
            return connector.ExecuteNonQueryWithParams(@"
                        UPDATE `tbl_document_variable_value_set`
                            SET `name` = " + paramName + @", `description` = " + paramDescription + @"
                            WHERE `id_document_variable_value_set` = " + set.Id + @"
                        ",
                new System.Data.Common.DbParameter[]
                {
                    MySqlWrapper.CreateParameter(paramName, DatabaseHelper.EncodeString(set.Name)),
                    MySqlWrapper.CreateParameter(paramDescription, set.Description == null ? (object)DBNull.Value : DatabaseHelper.EncodeString(set.Description))
                },
                ref ret);
        }

        /// <summary>
        /// Inserts one entry that links a value id to its parent set, so entry.Parent must already
        /// have its database id, for example after AddDocumentVariableValueSet. On success the new
        /// id is written to entry.Id.
        /// </summary>
        public bool AddVariableValueSetEntry(VariableValueSetEntry entry)
        {
            long id = 0;
            bool result = connector.ExecuteNonQuery(@"
                        INSERT INTO `tbl_variable_value_set_entry`(`variable_value_id`, `document_variable_value_set_id`, `created_on`)
                            VALUES (" + entry.VariableValueId + @", " + entry.Parent.Id + @", NULL);
                        ",
                ref id);

            if (result)
            {
                entry.Id = (int)id;
            }
            return result;
        }

        public bool UpdateVariableValueSetEntries(IEnumerable<VariableValueSetEntry> entries)
        {
            var values = entries.ToList();
            var subLists = MoveIntoSubLists(ref values);
            foreach (var subValues in subLists)
            {
                int total = subValues.Count;
                int count = 0;
                foreach (var entry in subValues)
                {
                    count++;
                    var options = connector.GetPrepareCommandOption(total, count, false);
                    connector.PrepareBulkUpdate(options,
                        "tbl_variable_value_set_entry", "variable_value_id", MySqlWrapper.CreateParameter("@variableValueId" + count, entry.VariableValueId), null, null, 
                        "id_variable_value_set_entry", entry.Id, PrepareUpdateFilterOption.Inner);
                }
                if (!connector.RunPreparedCommandScript())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Removes every entry of one set except the listed ones. The set is taken from the
        /// entries' parents, so all entries must share one parent id; mixed parents print a message
        /// and return false without deleting. An empty list deletes nothing and returns true.
        /// Example: entries 11 and 14 of set 3 give document_variable_value_set_id = 3 AND id NOT
        /// IN (11,14).
        /// </summary>
        public bool DeleteVariableValueSetEntriesExcept(List<VariableValueSetEntry> entriesToKeep)
        {
            if (entriesToKeep.Count > 0)
            {
                // valueSetIds is a deferred query that Count() and First() each evaluate again
                // over the same list.
                var valueSetIds = entriesToKeep.Select(x => x.Parent.Id).Distinct();
                if (valueSetIds.Count() > 1)
                {
                    System.Console.WriteLine("DeleteUpdateVariableValueSetEntriesExcept: the variable value set entries do not belong to the same variable value set.");
                    return false;
                }
                int ret = 42;
                return connector.ExecuteNonQuery(@"DELETE FROM `tbl_variable_value_set_entry`
                                        WHERE `document_variable_value_set_id` = " + valueSetIds.First() + @"
                                        AND `id_variable_value_set_entry` NOT IN (" + string.Join<int>(",", entriesToKeep.Select(entry => entry.Id).ToArray()) + ")",
                    ref ret);

            }
            return true;
        }

        /// <summary>
        /// Deletes all sets of a document: entries first, then the set rows. The &amp;&amp; skips
        /// the set delete if the entry delete fails. A document without sets returns true without
        /// running any command.
        /// </summary>
        public bool DeleteDocumentVariableValueSets(int documentId)
        {
            var setIds = GetDocumentVariableValueSetIds(documentId);
            if (setIds.Count > 0)
            {
                int ret = 42;
                return DeleteVariableValueSetEntries(setIds) &&
                connector.ExecuteNonQuery(@"DELETE FROM `tbl_document_variable_value_set`
                                        WHERE `id_document_variable_value_set` IN (" + setIds.CommaSeperated() + ")",
                    ref ret);
            }
            return true;
        }

        /// <summary>
        /// Wraps the single set id in a list through GetList and deletes that set's entries with
        /// the list overload; the set row itself stays.
        /// </summary>
        public bool DeleteVariableValueSetEntries(int documentVariableValueSetId)
        {
            return DeleteVariableValueSetEntries(documentVariableValueSetId.GetList());
        }

        /// <summary>
        /// Deletes, in one statement, the entries that belong to any of the given set ids; the set
        /// rows stay.
        /// </summary>
        private bool DeleteVariableValueSetEntries(List<int> documentVariableValuesSetIds)
        {
            int ret = 42;
            return connector.ExecuteNonQuery(@"DELETE FROM `tbl_variable_value_set_entry`
                                        WHERE `document_variable_value_set_id` IN (" + documentVariableValuesSetIds.CommaSeperated() + ")",
                ref ret);
        }
    }
}

/*
 * Reads spans (texts in one language), their style sets and their styles from the database for
 * translation units, whole books with their modules, checksums and text searches. Most readers run
 * two queries in turn. A span query fills dictionaries keyed by translation id, span id and
 * style-set id. A style query then runs over the style-set ids the first pass collected, so it can
 * only start once the first reader is done. Static members build the SQL: the shared span select,
 * a subquery of a book's translation ids, and a style column list made from the StyleAttribute
 * names. Each instance holds the DatabaseCommands that runs every query and the relationship
 * commands that add book details to search results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;
using System.Data.Common;

namespace SingleFeeder
{
	/// <summary>
	/// Instances keep no state between calls beyond the three command objects set in the
	/// constructor, so one instance can serve any number of reads in turn.
	/// </summary>
	class ReadTranslationCommands
	{
		/// <summary>
		/// Static, so it is shared by every instance; read it only through Helper, which fills it
		/// on demand.
		/// </summary>
		private static IHelperFunctions _helper;
		/// <summary>
		/// The checksum helper is needed only by IsSpanChangeAllowed.
		/// </summary>
		private static IHelperFunctions Helper
		{
			// Each read first passes the backing field by ref to SF_Resolver.ResolveOnce, then
			// returns whatever the field holds after that call.
			get { SF_Resolver.ResolveOnce(ref _helper); return _helper; }
		}

		#region Base queries
        /// <summary>
        /// The four columns come in a fixed order that ReadSpanText reads by ordinal: 0 span id, 1
        /// style-set id, 2 translation id, 3 text. There is no WHERE clause, so callers append
        /// their own WHERE or JOIN, and the language filter is theirs to add.
        /// </summary>
        private const string beginQuerySpanText =
@"SELECT DISTINCT id_span, id_style_set, id_translation, span
                                FROM
                                tbl_span
                                INNER JOIN
                                tbl_style_set
                                ON id_span = span_id
                                INNER JOIN
                                tbl_translation_set
								ON translation_id = id_translation";

        /// <summary>
        /// Placeholder {0} is a condition on sts1. The joins walk two hops: sts2 is every style set
        /// of sts1's span, sts3 every style set of those translation units, and sts4 every style
        /// set of the spans those units use. Example: sts1.span_id = 5 used by units 10 and 11,
        /// which also use spans 7 and 8; sts4 then covers every unit that uses 5, 7 or 8. Because
        /// each join may match the row it starts from, sts4 always includes sts1 itself.
        /// </summary>
        const string FourLayerJoinOfStyleSetFormat =
@"
                                tbl_style_set sts1
                                INNER JOIN
                                tbl_style_set sts2
                                ON {0}
                                AND sts1.span_id = sts2.span_id
                                INNER JOIN
                                tbl_style_set sts3
                                ON sts2.translation_id = sts3.translation_id
                                INNER JOIN
                                tbl_style_set sts4
                                ON sts3.span_id = sts4.span_id";
		#endregion

        private static readonly string queryFormatSpanText =
@"SELECT DISTINCT id_span, id_style_set, id_translation, span
                                FROM
                                tbl_span
                                INNER JOIN
                                tbl_style_set
                                ON id_span = span_id
                                INNER JOIN
                                tbl_translation_set
								ON translation_id = id_translation" +
@"
                                WHERE 
								id_translation IN
                                ({0})
                                AND languages_short_id = @langShort";

		/// <summary>
		/// {0} takes styleAttributesSQL and {1} a comma list of style-set ids. Rows come grouped by
		/// style set and ordered by the XRefId column within it, which fixes the order of the
		/// style-id lists that ReadAndCollectSpanStyle builds. Columns 0 and 1 are read by ordinal,
		/// and the attributes are read by name.
		/// </summary>
		private static readonly string queryFormatSpanStyles =
@"SELECT id_style, style_set_id, {0}
                                FROM
                                tbl_style
								WHERE style_set_id IN ({1})
                                ORDER BY style_set_id, " + StyleAttribute.XRefId;

        /// <summary>
        /// Exposes the same array instance as the backing field, so a caller that writes into it
        /// changes it for everyone.
        /// </summary>
        internal static string[] StyleAttributesList
        { get { return styleAttributesList; } }

        /// <summary>
        /// Enum.GetNames returns the names sorted by their underlying values.
        /// </summary>
        private static string[] styleAttributesList = Enum.GetNames(typeof(StyleAttribute));

        /// <summary>
        /// The attribute names as a SQL column list, built once when the class is first used.
        /// </summary>
        internal static string StyleAttributesSQL { get { return styleAttributesSQL; } }
        /// <summary>
        /// Aggregate with no seed joins the names pairwise. For names A, B and C it builds "A, B"
        /// and then "A, B, C". Each name must also be a column of tbl_style, because
        /// GetSpanStyleFromReader looks every one of them up by name.
        /// </summary>
        private static string styleAttributesSQL = styleAttributesList.Aggregate(
                    (string current, String next) => String.Format("{0}, {1}", current, next))
                    .TrimEnd(',');

		#region Constructor
		/// <summary>
		/// Runs every query of this class.
		/// </summary>
		DatabaseCommands dbCommands;
		/// <summary>
		/// Built over the same dbCommands; used only to read module details.
		/// </summary>
		ReadDatabaseNodeCommands nodes;
		/// <summary>
		/// Used to attach book ids and names to search results after the spans are read.
		/// </summary>
		TranslationRelationshipCommands transRel;

		internal ReadTranslationCommands(DatabaseCommands dbCommands, TranslationRelationshipCommands transRel)
        {
            this.dbCommands = dbCommands;
            // The node reader is created here rather than injected, so it always shares this
            // instance's database commands.
            nodes = new ReadDatabaseNodeCommands(dbCommands);
            this.transRel = transRel;
        }
		#endregion

		/// <summary>
		/// The ids are joined with ", ". For style sets 3 and 9 the clause reads "WHERE
		/// style_set_id IN (3, 9)". An empty sequence would leave "IN ()", which is why every
		/// caller first checks that the count is above zero.
		/// </summary>
		private static string GetSpanStyleQuery(IEnumerable<int> styleSetIds)
        {
            return String.Format(queryFormatSpanStyles,
                styleAttributesSQL,
                String.Join(", ", styleSetIds.ToArray()));
        }

        /// <summary>
        /// Puts a subquery or an id list into the IN clause of queryFormatSpanText. The language
        /// still has to be bound through GetLanguageParameters.
        /// </summary>
        private static string GetSpanTextQuery(string subqueryTranslationIds)
        {
            return String.Format(queryFormatSpanText, subqueryTranslationIds);
        }

        private static DbParameter[] GetLanguageParameters(string langShort)
        {
            return new DbParameter[] { MySqlWrapper.CreateParameter("@langShort", langShort) };
        }

        // excludeTranslationInProgressForlanguage
        //           if null, then all translations are included
        //           if not null, first element is native language short, 
        //           second element is foreign language short
        //           we will exclude all translations with status numbers
        //           from lower left and upper right triangle
        private static string GetSubqueryOfTranslationIds(int bookId,
            bool includeModules,
            bool includePositions,
            string excludeTranslationInProgressForlanguage = null)
        {
            // If no modules, then we only need the trans ids of this document

            if (!includeModules)
            {
                // Book only: the document's own translation ids, plus its pos column when
                // includePositions is set. Both placeholders {2} and {3} get whatever
                // StatusCommands returns for alias "ts" and the exclusion language, so the status
                // join and its AND condition always come as a pair.
                return String.Format(
                @"SELECT ts.translation_id{0} FROM
                                                        view_tbl_document_has_tbl_translation_set ts
                                                        {2}                                                        
                                                        WHERE document_id = {1}{3}
                                                        ",
                includePositions ? ", pos" : String.Empty, // We could use pos + 0 instead, which would force conversion to number  and sorting would work as numbers instead of strings
                bookId,
                StatusCommands.GetStatusFilterJoin("ts", excludeTranslationInProgressForlanguage),
                StatusCommands.GetStatusIdIsNullConditionWithAnd(excludeTranslationInProgressForlanguage));
            }

            // If we process a book with modules, the position of the translations of the dependent
            // documents is orders of magnitude greater - because module 10 will start
            // with positions  1MM .. 2MM, module 11 will have positions 2MM .. 3 MM
            // It will save time if we order translation ids, spans, styles etc by book  then
            // by position
            else
            {
                // Book plus modules: the book's own rows UNION the rows of its child documents in
                // the Module tree. With positions on, book rows get pos * 100 and module rows
                // docmod.pos * 100000 + modts.pos. Example: book pos 7 gives 700, and module pos 3
                // with its own pos 42 gives 300042, so module rows sort after book rows. Both
                // halves add a position column or neither, as UNION needs equal column counts, and
                // {6} adds the same status condition to both.
                return String.Format(
                @"select ts.translation_id{1} FROM
                                                        view_tbl_document_has_tbl_translation_set ts
                                                        {4}
                                                        WHERE document_id = {0}{6}

                                                        UNION

                                                        select modts.translation_id{2} FROM
                                                        view_tbl_document_has_tbl_translation_set modts
                                                        INNER JOIN
                                                        tbl_document_has_tbl_document docmod
                                                        ON docmod.child_document_id = modts.document_id
                                                        {5}
                                                        WHERE docmod.document_id = {0} AND docmod.child_document_id IN (SELECT id_document FROM tbl_document WHERE tree = {3}){6}",
                bookId,
                includePositions ? ", pos * 100 AS pos" : String.Empty, // We could use pos + 0 instead, which would force conversion to number  and sorting would work as numbers instead of strings
                includePositions ? ", docmod.pos * 100000 + modts.pos" : String.Empty,
                (int)DocumentTree.Module,
                StatusCommands.GetStatusFilterJoin("ts", excludeTranslationInProgressForlanguage),
                StatusCommands.GetStatusFilterJoin("modts", excludeTranslationInProgressForlanguage),
				StatusCommands.GetStatusIdIsNullConditionWithAnd(excludeTranslationInProgressForlanguage));
            }
        }

		/// <summary>
		/// Adds style attributes to a dictionary if the value isn't null
		/// </summary>
		/// <param name="reader">Original reader so get original style attr names from</param>
		/// <returns></returns>
		internal static Dictionary<StyleAttribute, Object> GetSpanStyleFromReader(DataReaderWrapper reader)
        {
            // An empty prefix means the column names are the bare attribute names, as in
            // queryFormatSpanStyles.
            return GetSpanStyleFromReader(reader, String.Empty);
        }

        /// <summary>
        /// Builds the style of the current row only; the reader must already sit on a row. Columns
        /// that are NULL are left out, so the dictionary holds only the attributes that are set,
        /// and a row with every attribute NULL gives an empty dictionary.
        /// </summary>
        internal static Dictionary<StyleAttribute, Object> GetSpanStyleFromReader(DataReaderWrapper reader, string columnPrefix)
        {
            Dictionary<StyleAttribute, Object> style = new Dictionary<StyleAttribute, object>();

            foreach (StyleAttribute value in Enum.GetValues(typeof(StyleAttribute)))
            {
                // Prefix and enum name are joined with nothing between them. For example, an empty
                // prefix with XRefId looks up column "XRefId".
                int columnIndex = reader.GetOrdinal(String.Join(String.Empty, columnPrefix, value));

                if (!reader.IsDBNull(columnIndex))
                {
                    Object attribute = reader.GetValue(columnIndex);
                    // The value is stored as the reader returns it, boxed, with no conversion to
                    // the attribute's type.
                    style.Add(value, reader.GetValue(columnIndex));
                }
            }

            return style;
        }

		/// <summary>
		/// Advances the reader by one row. On the end of the rows every out value gets a sentinel
		/// (-1 or null) and the result is false, which is what ends the while loops in the callers.
		/// Any query read here must put span id, style-set id, translation id and text at ordinals
		/// 0 to 3.
		/// </summary>
		private static bool ReadSpanText(DataReaderWrapper reader,  out int spanId, out int styleSetId, out int translationId, out string text)
		{
			if (reader.Read())
			{
				spanId = reader.GetInt32(0);
				styleSetId = reader.GetInt32(1);
				translationId = reader.GetInt32(2);
				text = reader.GetString(3);

				return true;
			}
			else
			{
				spanId = -1;
				styleSetId = -1;
				translationId = -1;
				text = null;
				return false;
			}
		}

		/// <summary>
		/// One style row per call: style id and style-set id by ordinal, attributes by column name.
		/// At the end of the rows it gives -1, -1 and a null style together with false.
		/// </summary>
		private static bool ReadSpanStyle(DataReaderWrapper reader, out int styleId, out int styleSetId, out Dictionary<StyleAttribute, Object>style)
        {
            if (reader.Read())
            {
                styleId = reader.GetInt32(0);
                styleSetId = reader.GetInt32(1);
                style = GetSpanStyleFromReader(reader);
                return true;
            }
            else
            {
                styleId = -1;
                styleSetId = -1;
                style = null;
                return false;
            }
        }

        /// <summary>
        /// Fills three maps from the span rows: translation id to span id, translation id to
        /// style-set id, and span id to text. A translation unit may have only one row per query; a
        /// second one throws. Example: units 10 and 11 both use span 5 "Hello", which gives spanIds
        /// {10:5, 11:5}, texts {5:"Hello"} and one style set per unit. The maps may already hold
        /// entries from the caller, and the checks include those.
        /// </summary>
        private static void ReadAndCollectSpanText(Dictionary<int, int> spanIds, Dictionary<int, string> texts, Dictionary<int, int> styleSetIds, DataReaderWrapper reader) 
        {
            int spanId;
            int styleSetId;
            int translationId;
            String text;
			while (ReadSpanText(reader, out spanId, out styleSetId, out translationId, out text))
			{
				// DISTINCT in the queries removes identical rows, so reaching the throw means the
				// unit really has two different spans or style sets in the result.
				if (!spanIds.ContainsKey(translationId))
				{
					spanIds.Add(translationId, spanId);
				}
				else
				{
					throw new Exception(String.Format("Error: there are multiple span ids translation id {0}", translationId));
				}

				// No check is needed here, because the branch above has already thrown for any
				// translation id seen before.
				styleSetIds.Add(translationId, styleSetId);
				// We only need 1 copy of the text
				if (!texts.ContainsKey(spanId))
				{
					texts.Add(spanId, text);
				}
			}
		}

		/// <summary>
		/// Groups style ids under their style set, in the order the rows arrive, and keeps each
		/// style's attributes by style id. A style-set id listed twice in the IN list still yields
		/// each style row once, so Add meets each style id once per query.
		/// </summary>
		private static void ReadAndCollectSpanStyle(Dictionary<int, List<int>> styleIds, Dictionary<int, Dictionary<StyleAttribute, Object>> styles, DataReaderWrapper reader)
        {
            int styleId;
            int styleSetId;
            Dictionary<StyleAttribute, object> style;
            while (ReadSpanStyle(reader, out styleId, out styleSetId, out style))
            {
                if (!styleIds.ContainsKey(styleSetId))
                {
                    styleIds.Add(styleSetId, new List<int>());
                }
                styleIds[styleSetId].Add(styleId);
                styles.Add(styleId, style);
            }
        }

        /// <summary>
        /// Picks the documents in the Module tree that are children of the parent. The
        /// table-and-WHERE text goes to nodes.GetAllNodeDetails with ChildDocumentDetails as the
        /// set of wanted fields. Each module comes back as a dictionary keyed by those enum
        /// members, and a key can be missing or hold null.
        /// </summary>
        private List<Dictionary<Enum, Object>> GetChildDocumentDetails(int parentDocumentId)
        {
            return nodes.GetAllNodeDetails(typeof(ChildDocumentDetails),
                String.Format(@"tbl_document WHERE tree = {0} AND id_document IN(
                SELECT child_document_id FROM tbl_document_has_tbl_document WHERE document_id = {1});",
                (int)DocumentTree.Module,
                parentDocumentId));
        }

        /// <summary>
        /// Loads every span of a book in one language, plus its modules when asked. Returns 1 when
        /// some text was found, 0 when none was found, and -1 after a failure that has already been
        /// shown to the user.
        /// </summary>
        internal int GetSpansAndStyles(int bookId,
            bool includeModules,
            string langShort,
            out Dictionary<int, int> spanIds,
            out Dictionary<int, string> texts,
            out Dictionary<int, int> styleSetIds,
            out Dictionary<int, List<int>> styleIds,
            out Dictionary<int, Dictionary<StyleAttribute, object>> styles,
            out Dictionary<int, string> moduleXamls,
            out Dictionary<int, string> moduleNames,
            ref List<int>allTranslationIdsOfBook)
        {
            // Every out dictionary is created before any query runs, so callers get empty maps
            // rather than null even on -1.
            spanIds = new Dictionary<int, int>();
            texts = new Dictionary<int, string>();
            styleSetIds = new Dictionary<int, int>();
            styleIds = new Dictionary<int, List<int>>();
            styles = new Dictionary<int, Dictionary<StyleAttribute, Object>>();

            // Both stay null unless includeModules is set; callers must check for null before use.
            moduleXamls = null;
            moduleNames = null;

            // Positions are off because the subquery goes inside id_translation IN (...), which
            // takes a single column.
            string subqueryTranslationIds = GetSubqueryOfTranslationIds(bookId,
                includeModules,
                false);

            // Get the Module detailss
            if (includeModules)
            {
                // Runs outside the try below, so a failure reading modules reaches the caller as
                // an exception instead of -1.
                List<Dictionary<Enum, Object>> moduleDetails = GetChildDocumentDetails(bookId);

                moduleXamls = new Dictionary<int, string>();
                moduleNames = new Dictionary<int, string>();

                foreach (Dictionary<Enum, Object> module in moduleDetails)
                {
                    // A missing or null id becomes -1. The cast unboxes, so the stored value must
                    // be a boxed int.
                    int moduleId = (module.ContainsKey(ChildDocumentDetails.ChildDocumentId) && module[ChildDocumentDetails.ChildDocumentId] != null)
                        ? (int)module[ChildDocumentDetails.ChildDocumentId]
                        : -1;

                    // Modules without a positive id get neither a xaml nor a name. Add throws if
                    // the same module id comes back twice.
                    if (moduleId > 0)
                    {
                        if (module.ContainsKey(ChildDocumentDetails.Xml) && module[ChildDocumentDetails.Xml] != null)
                        {
                            moduleXamls.Add(moduleId, (String)module[ChildDocumentDetails.Xml]);
                        }

                        if (module.ContainsKey(ChildDocumentDetails.Name) && module[ChildDocumentDetails.Name] != null)
                        {
                            moduleNames.Add(moduleId, (String)module[ChildDocumentDetails.Name]);
                        }
                    }
                }
            }

			// merely append for debugging flag mode
			if (allTranslationIdsOfBook != null)
			{
				// debugging purposes only
				dbCommands.ExecuteSql(subqueryTranslationIds, 0, ref allTranslationIdsOfBook);
						// may already have items in it
			}

            // Any exception in either query, including the duplicate-span error, is shown with its
            // stack trace and turned into -1; the out maps may be partly filled by then.
            try
            {
                // The span pass has to finish first: it is what fills styleSetIds for the style
                // query, and the using block closes this reader before the next one opens.
                using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(GetSpanTextQuery(subqueryTranslationIds), GetLanguageParameters(langShort)))
                {
                    ReadAndCollectSpanText(spanIds, texts, styleSetIds, reader);
                }

                // Get styles
                if (styleSetIds.Count > 0)
                {
                    // The guard keeps an empty IN list out of the style query. The values may
                    // repeat no id, because ReadAndCollectSpanText allows only one style set per
                    // unit.
                    using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(styleSetIds.Values)))
                    {
                        ReadAndCollectSpanStyle(styleIds, styles, reader);
                    }
                }

                // Count indicates whether texts and spans exist for this book
                return texts.Keys.Count > 0 ? 1 : 0;
            }
			catch (Exception ex)
			{
				// The error is shown here, so callers only need to check for -1.
				MessageBox.Show(ex.Message + ex.StackTrace);
				return -1;
			} 
        }

        /// <summary>
        /// The same two passes as the book overload, but over an explicit list of translation ids
        /// joined straight into the IN clause.
        /// </summary>
        internal int GetSpansAndStyles(List<int> translationSetIds,
			string langShort,
            out Dictionary<int, int> spanIds, out Dictionary<int, String> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            spanIds = new Dictionary<int, int>();
            texts = new Dictionary<int, String>();
            styleSetIds = new Dictionary<int, int>();
            styleIds = new Dictionary<int, List<int>>();
            styles = new Dictionary<int, Dictionary<StyleAttribute, object>>();

            // An empty list returns 0 before any query, as it would otherwise produce "IN ()".
            if (translationSetIds.Count == 0)
            {
                return 0;
            }

            try
            {
                // Ids 4 and 8 give "IN (4,8)".
                using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(GetSpanTextQuery(String.Join(",", translationSetIds.ToArray())), GetLanguageParameters(langShort)))
                {
                    ReadAndCollectSpanText(spanIds, texts, styleSetIds, reader);
                }
                if (styleSetIds.Count > 0)
                {
                    using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(styleSetIds.Values)))
                    {
                        ReadAndCollectSpanStyle(styleIds, styles, reader);
                    }
                }
                // The result reflects found texts only; 1 means at least one unit had a span in
                // this language.
                return texts.Keys.Count > 0 ? 1 : 0;
            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + ex.StackTrace);
				return -1;
			} 
        }

        // The aim of this function is to get the style of a select translation
        // First we find which styleset id is associated with the translation set id
        // wnd then you can get the translations
        internal int GetSpansAndStyles(int translationSetId,
			string langShort,
            out int spanId, out String text, out int styleSetId, out Dictionary<int, Dictionary<StyleAttribute, object>> styles) { 

            // These sentinels are what the caller gets when the unit has no span in the language.
            spanId = -1;
            text = null;
            styleSetId = -1;
            styles = new Dictionary<int, Dictionary<StyleAttribute, object>>();

            try
            {
                bool success = false;
                // A single id fills the IN list on its own, e.g. "IN (12)".
                using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(GetSpanTextQuery(translationSetId.ToString()), GetLanguageParameters(langShort)))
                {
                    // Only the first row is read, and the reader is disposed with any further rows
                    // unread. The translation id read from that row goes into the by-value
                    // parameter, so the caller's value is unchanged.
                    success = ReadSpanText(reader, out spanId, out styleSetId, out translationSetId, out text);
                }

                if (success)
                {
                    // Styles of just the one style set found above, keyed by style id; no grouping
                    // by style set is needed.
                    using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(new int[] { styleSetId })))
                    {
                        int styleId;
                        int styleSetId2;
                        Dictionary<StyleAttribute, object> style;
                        // styleSetId2 is not used, because every row here belongs to styleSetId.
                        while (ReadSpanStyle(reader, out styleId, out styleSetId2, out style))
                        {
                            styles.Add(styleId, style);
                        }
                    }
                }

                // 1 if the unit has a span in the language, whether or not it has any styles.
                return success ? 1 : 0;
            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + ex.StackTrace);
				return -1;
			} 
		}

		/// <summary>
		/// Gets the spans and styles.
		/// </summary>
		/// <param name="bookId">The book id.</param>
		/// <param name="isDocument">if set to <c>true</c> [is document].</param>
		/// <param name="langShort">The lang short.</param>
		/// <param name="spanIds">The span ids.</param>
		/// <param name="texts">The texts.</param>
		/// <param name="styleSetIds">The style set ids.</param>
		/// <param name="styleIds">The style ids.</param>
		/// <param name="styles">The styles.</param>
		/// <returns></returns>
		internal int GetSpansAndStyles(int bookId,
            bool isDocument,
            string langShort,
            out Dictionary<int, int> spanIds,
            out Dictionary<int, string> texts,
            out Dictionary<int, int> styleSetIds,
            out Dictionary<int, List<int>> styleIds,
            out Dictionary<int, Dictionary<StyleAttribute, object>> styles,
            string excludeTranslationInProgressForlanguage = null)
        {
            // Unlike the overload with the ref list, this one has no module outputs and reads the
            // positions so that rows can be ordered.
            spanIds = new Dictionary<int, int>();
            texts = new Dictionary<int, string>();
            styleSetIds = new Dictionary<int, int>();
            styleIds = new Dictionary<int, List<int>>();
            styles = new Dictionary<int, Dictionary<StyleAttribute, Object>>();

            // Get existing spans based on a translation ids
            string subqueryTranslationIds = GetSubqueryOfTranslationIds(bookId,
                isDocument,
                true,
                excludeTranslationInProgressForlanguage);

            try
            {
                // The translation-id subquery (with pos) is joined as derived table hasts, so
                // ORDER BY pos returns the spans in document order, with module rows after the
                // book's rows thanks to the scaling in GetSubqueryOfTranslationIds. isDocument is
                // passed as includeModules, and the exclusion language passes through to the
                // status filter.
                using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(
                    String.Format(
                    @"{0}
                    INNER JOIN
                    ({1}) AS hasts
                    ON id_translation = hasts.translation_id
                    WHERE languages_short_id = @langShort
                    ORDER BY pos
                    ", beginQuerySpanText, subqueryTranslationIds), GetLanguageParameters(langShort)))
                {
                    // Rows are read in pos order, so the maps are filled in document order.
                    ReadAndCollectSpanText(spanIds, texts, styleSetIds, reader);
                }

                // Get styles
                if (styleSetIds.Count > 0)
                {
                    // Runs only after the span reader is closed and only when some style set was
                    // collected.
                    using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(styleSetIds.Values)))
                    {
                        ReadAndCollectSpanStyle(styleIds, styles, reader);
                    }
                }

                // Count indicates whether texts and spans exist for this book
                return texts.Keys.Count > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and reported as -1.
                MessageBox.Show(ex.Message + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Collects the other translation units whose span in the language has the given checksum,
        /// leaving out exceptTranslationId. Rows are matched on the checksum alone; unlike
        /// IsSpanChangeAllowed, no text comparison follows. Returns 1, 0 or -1 as the other
        /// overloads do.
        /// </summary>
        internal int GetSpansAndStyles(int exceptTranslationId,
            string crc32,
			string langShort,
            out Dictionary<int, int> spanIds,
            out Dictionary<int, string> texts,
            out Dictionary<int, int> styleSetIds,
            out Dictionary<int, List<int>> styleIds,
            out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            spanIds = new Dictionary<int, int>();
            texts = new Dictionary<int, string>();
            styleSetIds = new Dictionary<int, int>();
            styleIds = new Dictionary<int, List<int>>();
            styles = new Dictionary<int, Dictionary<StyleAttribute, Object>>();

            try
            {
                // Checksum and language are bound as parameters; the excluded id is an int and
                // goes straight into the SQL.
                DbParameter[] parameters = new DbParameter[]
                {
                    MySqlWrapper.CreateParameter("@crc32", crc32),
                    MySqlWrapper.CreateParameter("@langShort", langShort)
                };
                // Since beginQuerySpanText has no WHERE, the whole filter is appended here.
                using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(String.Format(@"{0} WHERE id_translation <> {1} AND crc32 = @crc32 AND languages_short_id = @langShort", beginQuerySpanText, exceptTranslationId), parameters))
                {
                    ReadAndCollectSpanText(spanIds, texts, styleSetIds, reader);
                }

                // Get styles
                if (styleSetIds.Count > 0)
                {
                    using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(styleSetIds.Values)))
                    {
                        ReadAndCollectSpanStyle(styleIds, styles, reader);
                    }
                }

                // Count indicates whether texts and spans exist for this book
                return texts.Keys.Count > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Reads the style sets and styles of the given spans, in every language. The map that
        /// comes out goes from translation id to span id. Nothing here catches errors, so if two
        /// listed spans share a translation unit, the duplicate-span exception reaches the caller.
        /// </summary>
        internal int GetStyles(List<int> spanIds,
            out Dictionary<int, int> spanIdsByTranslationIds,
            out Dictionary<int, int> styleSetIds,
            out Dictionary<int, List<int>> styleIds,
            out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            styleSetIds = new Dictionary<int, int>();
            spanIdsByTranslationIds = new Dictionary<int, int>();
            // ReadAndCollectSpanText needs a text map; the query returns '' as the fourth column
            // only so that ordinal 3 exists.
            Dictionary<int, string> texts = new Dictionary<int, string>(); // Not required
            styleIds = new Dictionary<int, List<int>>();
            styles = new Dictionary<int, Dictionary<StyleAttribute, object>>();
            
            if (spanIds.Count > 0)
            {
                // Columns follow the ReadSpanText order: span, style set, translation, text.
                using (DataReaderWrapper reader = dbCommands.ExecuteReader(String.Format(
@"SELECT span_id, id_style_set, translation_id, '' FROM tbl_style_set WHERE span_id IN ({0})",
                     spanIds.CommaSeperated())))
                {
                    ReadAndCollectSpanText(spanIdsByTranslationIds, texts, styleSetIds, reader);
                }

                if (styleSetIds.Count > 0)
                {
                    using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(styleSetIds.Values)))
                    {
                        ReadAndCollectSpanStyle(styleIds, styles, reader);
                    }
                    // 1 means some style sets were found, even when none of them has a style row.
                    return 1;
                }
            }
            return 0;
        }

		/// <summary>
		/// This can return sub-optimal results if translation sets contain duplicate positions - were this to occur, perhaps the algorithm
		/// needs to use (pos, span_id), rather than just span_id
		/// </summary>
		/// <param name="spanIds"></param>
		/// <param name="otherTranslationIds"></param>
		/// <param name="duplicateSpanIds"></param>
		/// <param name="duplicateStyleSetIds"></param>
		/// <param name="duplicateStyleIds"></param>
		/// <param name="duplicateStyles"></param>
		/// <returns></returns>
		internal int GetStyleDuplicates(
            Dictionary<int, int> spanIds,
            out Dictionary<int, List<int>> otherTranslationIds,
            out Dictionary<int, int> duplicateSpanIds,
            out Dictionary<int, int> duplicateStyleSetIds,
            out Dictionary<int, List<int>> duplicateStyleIds,
            out Dictionary<int, Dictionary<StyleAttribute, object>> duplicateStyles)
        {
            // All five maps are created up front, so the caller gets empty maps on 0.
            otherTranslationIds = new Dictionary<int, List<int>>();
            duplicateSpanIds = new Dictionary<int, int>();
            duplicateStyleSetIds = new Dictionary<int, int>();
            duplicateStyleIds = new Dictionary<int, List<int>>();
            duplicateStyles = new Dictionary<int, Dictionary<StyleAttribute, object>>();

            // An empty input returns 0 at once, which also keeps "IN ()" out of the query.
            if (spanIds.Count == 0)
            {
                return 0;
            }

            // Input maps translation id to span id. The query returns every style set that uses
            // one of those spans, including those of the input units themselves.
            using (DataReaderWrapper reader = dbCommands.ExecuteReader(
                        String.Format(@"SELECT id_style_set, span_id, translation_id
                    FROM tbl_style_set
                    WHERE span_id IN ({0})", String.Join(",", spanIds.Values.ToArray()))))
            {
                while (reader.Read())
                {
                    int styleSetId = reader.GetInt32(0);
                    int spanId = reader.GetInt32(1);
                    int translationId = reader.GetInt32(2);

                    //  // All translation ids of this span except of this translation
                    foreach (int otherTranslationId in spanIds.Where(pair => pair.Value == spanId).Select(pair => pair.Key))
                    {
                        // A unit is not listed as a duplicate of itself.
                        if (otherTranslationId == translationId)
                        {
                            continue;
                        }
                        if (!otherTranslationIds.ContainsKey(otherTranslationId))
                        {
                            otherTranslationIds.Add(otherTranslationId, new List<int>());
                        }
                        otherTranslationIds[otherTranslationId].Add(translationId);
                    }

                    // Keyed by every unit returned, the input units included. A unit with style
                    // sets on two of the listed spans throws here, and the exception is not caught
                    // in this method.
                    duplicateSpanIds.Add(translationId, spanId);
                    duplicateStyleSetIds.Add(translationId, styleSetId);
                }
            }

            if (duplicateStyleSetIds.Count > 0)
            {
                // Styles of all those style sets, grouped by style set.
                using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(duplicateStyleSetIds.Values)))
                {
                    ReadAndCollectSpanStyle(duplicateStyleIds, duplicateStyles, reader);
                }
            }
            // 1 only when at least one input unit shares its span with another unit.
            return otherTranslationIds.Count > 0 ? 1 : 0;
        }

        /// <summary>
        /// The style set that joins one span to one translation unit.
        /// </summary>
        internal int GetStyleSetId(int translationId, int spanId)
        {
            int styleSetId;
            // The id is used only when ExecuteSql returns 1; any other result gives -1.
            if (1 == dbCommands.ExecuteSql(
                String.Format("SELECT id_style_set FROM tbl_style_set WHERE span_id = {0} && translation_id = {1}",
                spanId, translationId), 0, out styleSetId))
            {
                return styleSetId;
            }
            else
            {
				return -1;
            }
        }

        internal List<int> GetStyleSetIds(List<int> translationIds)
        {
            // An empty input returns a new empty list without querying, which keeps "IN ()" out of
            // the SQL.
            if (translationIds.Count == 0)
            {
                return new List<int>();
            }

            List<int> styleSetIds = new List<int>();

            // One id per style set of the units, with no de-duplication and no fixed order.
            dbCommands.ExecuteSql(
                String.Format("SELECT id_style_set FROM tbl_style_set WHERE translation_id IN ({0})",
                    translationIds.CommaSeperated()), 0, ref styleSetIds);

            return styleSetIds;
        }

        // Used to clear Repeated from all selected
        internal List<int> GetDocumentFoundTranslationIds(int documentId, string languageShort)
        {
            // Filled in the order the rows arrive; DISTINCT keeps each unit once.
            List<int> translationIds = new List<int>();

            // Units with a span in the language that sit in a paragraph of the document or of one
            // of its Module children. The documentfilter table is the document id itself UNION its
            // module children, and paragraphs link to documents through paraunique.
            using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(
                String.Format(
@"SELECT DISTINCT sts.translation_id FROM
tbl_style_set sts
INNER JOIN
tbl_span sp
ON id_span = span_id
AND languages_short_id = @langShort
INNER JOIN
tbl_paragraph_has_tbl_translation_set parats
ON parats.translation_id = sts.translation_id
INNER JOIN
tbl_document_has_tbl_paragraph docpara
ON docpara.paraunique = parats.paraunique
INNER JOIN
(
	SELECT {0} as document_id
	UNION
	SELECT child_document_id
	FROM tbl_document_has_tbl_document
	INNER JOIN
	tbl_document
	ON document_id = {0}
	AND child_document_id = id_document
	AND tree = {1}
) as documentfilter
ON documentfilter.document_id = docpara.document_id;",
                    documentId,
                    (int)DocumentTree.Module), GetLanguageParameters(languageShort)))
            {
                // A null reader gives an empty list instead of an exception.
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        translationIds.Add(reader.GetInt32(0));
                    }
                }
            }

            return translationIds;
        }

        /// <summary>
        /// Gets the spans paired.
        /// </summary>
        /// <param name="sourceSpanIds">The source span ids.</param>
        /// <param name="targetLanguage">The target language.</param>
        /// <param name="sourceTargetSpanIds">Dictionary&lt;source span id, target span id&gt;.</param>
        /// <param name="targetTexts">The target texts.</param>
        /// <returns></returns>
        internal int GetSpansPaired(List<int> sourceSpanIds,
            string targetLanguage,
            out Dictionary<int, int> sourceTargetSpanIds,
            out Dictionary<int, string> targetTexts)
        {
            // Both maps exist even when the input is empty.
            sourceTargetSpanIds = new Dictionary<int, int>();
            targetTexts = new Dictionary<int, string>();

            // An empty list returns 0 before the query, avoiding "IN ()".
            if (sourceSpanIds.Count == 0)
            {
                return 0;
            }

            // Pairs each source span with the span in the target language of the same translation
            // unit. Example: source span 5 in units 10 and 11, where both units use target span 9,
            // gives one distinct row (5, 9).
            using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(String.Format(
          @"SELECT DISTINCT sts_src.span_id, sts_tg.span_id, span FROM
    tbl_style_set sts_src
    INNER JOIN
    tbl_style_set sts_tg
    ON sts_src.span_id IN ({0})
    AND sts_src.translation_id = sts_tg.translation_id
    AND sts_tg.span_id IN (SELECT id_span FROM tbl_span WHERE languages_short_id = @langShort)
    INNER JOIN
    tbl_span
    ON sts_tg.span_id = id_span;",
            String.Join(",", sourceSpanIds.ToArray())),
           GetLanguageParameters(targetLanguage)))
            {
                while (reader.Read())
                {
                    int sourceSpanId = reader.GetInt32(0);
                    int targetSpanId = reader.GetInt32(1);

                    // Only a second, different target span for the same source span reaches the
                    // throw, since DISTINCT collapses identical rows. The exception is not caught
                    // in this method.
                    if (!sourceTargetSpanIds.ContainsKey(sourceSpanId))
                    {
                        sourceTargetSpanIds.Add(sourceSpanId, targetSpanId);
                    }
                    else
                    {
                        throw new Exception(String.Format("Error: there are multiple span ids in language {0} for span id {1}",
                            targetLanguage,
                            sourceSpanId));
                    }

                    // We only need 1 copy of the text
                    if (!targetTexts.ContainsKey(targetSpanId))
                    {
                        targetTexts.Add(targetSpanId, reader.GetString(2));
                    }
                }
            }
            // 1 when at least one source span has a target.
            return sourceTargetSpanIds.Count > 0 ? 1 : 0;
        }

        /// <summary>
        /// returns all spans in other langauges that have style sets.
        /// Can be used to extract strings, whose translations have been changed
        /// </summary>
        internal void GetDependentTranslations(int spanId, out Dictionary<String, int> spanIds, out Dictionary<int, List<int>> styleSetIds, out Dictionary<int, int> translationIds)
        {
            // All three maps start empty; if the span has no style sets, they stay that way.
            spanIds = new Dictionary<String, int>();
            translationIds = new Dictionary<int, int>();
            styleSetIds = new Dictionary<int, List<int>>();

            // Uses the two-hop join from the span, so the rows include the span itself and every
            // span that shares a translation unit with any of its units, each with its language.
            using (DataReaderWrapper reader = dbCommands.ExecuteReader(String.Format(
                            @"SELECT DISTINCT sts4.span_id, sts4.translation_id, sts4.id_style_set, languages_short_id
                            FROM
                            {0}
                            INNER JOIN
                            tbl_span
                            ON id_span = sts4.span_id", String.Format(FourLayerJoinOfStyleSetFormat,
                            String.Format("sts1.span_id = {0}", spanId)))))
            {
                while (reader.Read())
                {
                    int dependentSpanId = reader.GetInt32(0);
                    int dependentTranslationId = reader.GetInt32(1);
                    int dependentStyleSetId = reader.GetInt32(2);
                    string languages_short_id = reader.GetString(3);

                    // Keeps the first span met per language; other spans in the same language
                    // still appear in styleSetIds.
                    if (!spanIds.ContainsKey(languages_short_id))
                    {
                        spanIds.Add(languages_short_id, dependentSpanId);
                    }

                    // Lists every style set of each dependent span.
                    if (!styleSetIds.ContainsKey(dependentSpanId))
                    {
                        styleSetIds.Add(dependentSpanId, new List<int>());
                    }
                    styleSetIds[dependentSpanId].Add(dependentStyleSetId);

                    // Style-set id to translation id; Add throws if the same style-set id comes
                    // back with another translation id.
                    translationIds.Add(dependentStyleSetId, dependentTranslationId);
                }
            }
        }

        /// <summary>
        /// Discards the span-to-unit and span-language maps of the fuller overload.
        /// </summary>
        internal void GetDependentTranslationIds(List<int> translationIds, out Dictionary<int, HashSet<int>> otherTranslationIds, out Dictionary<int, HashSet<int>> otherSpanIds)
        {
            Dictionary<int, string> spanLanguages; // short ids of a span, not required
            Dictionary<int, HashSet<int>> spanAndTranslationIds;
            GetDependentTranslationIds(translationIds, out otherTranslationIds, out otherSpanIds, out spanAndTranslationIds, out spanLanguages);
        }

        // Returns pair(srctranslation, pairtranslation) for indexes i1, i2 and pair(pairtranslation, srctranslation) for indexes i2, i1
        internal void GetDependentTranslationIds(
            List<int> translationIds,
            out Dictionary<int, HashSet<int>> otherTranslationIds,
            out Dictionary<int, HashSet<int>> otherSpanIds,
            out Dictionary<int, HashSet<int>> spanAndTranslationIds,
            out Dictionary<int, string> spanLanguages)
        {
            // With an empty input, all four maps are returned empty and no query runs.
            otherTranslationIds = new Dictionary<int, HashSet<int>>();
            otherSpanIds = new Dictionary<int, HashSet<int>>();
            spanAndTranslationIds = new Dictionary<int, HashSet<int>>();
            spanLanguages = new Dictionary<int, string>();

            if (translationIds.Count > 0)
            {
                // The same two-hop join, but starting from translation ids. Each row pairs a
                // starting unit t1 with a reachable unit t2 and its span s2. Since the join can
                // return to its start, each t1 also lists itself and its own spans.
                using (DataReaderWrapper reader = dbCommands.ExecuteReader(
                        String.Format(
                        @"
                                select distinct sts1.translation_id, sts4.translation_id, sts4.span_id, languages_short_id from
                                {0}
                                INNER JOIN
                                tbl_span
                                ON sts4.span_id = id_span;",
                            String.Format(FourLayerJoinOfStyleSetFormat,
                            String.Format("sts1.translation_id IN ({0})", translationIds.CommaSeperated())))))  // query must be same as for ProcessSetDependancy
                {
                    while (reader.Read())
                    {
                        // t1 is the unit asked about, t2 a unit reached from it, s2 the span of
                        // t2.
                        int t1 = reader.GetInt32(0);
                        int t2 = reader.GetInt32(1);
                        int s2 = reader.GetInt32(2);

                        // Collects per starting unit the units and spans it reaches, using sets so
                        // that repeats through different paths count once.
                        otherTranslationIds.AddSingle(t1, t2);
                        otherSpanIds.AddSingle(t1, s2);

                        // Reverse view: for each reached span, the units that use it.
                        spanAndTranslationIds.AddSingle(s2, t2);
                        // Assignment rather than Add, so the same span met again just writes its
                        // language again.
                        spanLanguages[s2] = reader.GetString(3);
                    }
                }
            }
        }

		/// <summary>
		/// True unless another span in the same language already has exactly this text. The
		/// checksum narrows the candidates and the text comparison settles it. The span's own row
		/// is left out, so saving an unchanged text is allowed.
		/// </summary>
		internal bool IsSpanChangeAllowed(string newSpan, int spanId, string langShort)
		{
			// Checksum of the new text, matched against the crc32 column of tbl_span.
			String crc32 = Helper.CRC32OfString(newSpan);

			List<int> spanIds = new List<int>();
			DbParameter[] parameters = new DbParameter[]
			{
				MySqlWrapper.CreateParameter("@crc32", crc32),
				MySqlWrapper.CreateParameter("@langShort", langShort)
			};
			// Checksum and language are bound as parameters; the span's own id is excluded in the
			// SQL.
			using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(
                String.Format(@"SELECT id_span FROM tbl_span WHERE crc32 = @crc32 AND id_span <> {0} AND languages_short_id = @langShort",
			                      spanId),
			                     parameters))
			{
				if (reader != null)
				{
					while (reader.Read())
					{
						spanIds.Add(reader.GetInt32(0));
					}
				}
			}
			// No other span with the checksum means there is nothing to compare.
			if (spanIds.Count == 0)
			{
				return true;
			}

			List<String> spans = new List<string>();
			// Texts of every candidate, read in a second query.
			dbCommands.ExecuteSql(
                String.Format("SELECT span FROM tbl_span WHERE id_span IN ({0})", String.Join(",", spanIds.ToArray())),
			                      0, ref spans);
			// Compare to prevent hash collisions
			foreach (String span in spans)
				if (span == newSpan)
				{
					// Ordinal, case-sensitive comparison; only an exact match blocks the change.
					return false;
				}

			return true;
		}

		/// <summary>
		/// Span id to (words, characters). Spans with NULL in either column are left out, so a
		/// missing key means the counts are unknown.
		/// </summary>
		internal Dictionary<int, KeyValuePair<int, int>> GetSpanWordsAndCharacters(List<int> spanIds)
		{
			List<Object[]> rows;
			dbCommands.ExecuteSql(
                String.Format(@"
                    SELECT id_span, words, characters FROM tbl_span
                    WHERE id_span IN ({0})", spanIds.CommaSeperated()), //  NOTE: we are NOT ADDING ATTRIBUTES!!!!!!!!!!!!!!!!!!!!!
			                      out rows);

			// The casts unbox, so both counts and the id must come back as Int32 values.
			Dictionary<int, KeyValuePair<int, int>> result = (from arr in rows
															  where !(arr[1] is System.DBNull) && !(arr[2] is System.DBNull)
															  select arr).ToDictionary(arr => (int)arr[0],
																						 arr => new KeyValuePair<int, int>((int)arr[1],
																						 (int)arr[2]));
			return result;
		}

        /// <summary>
        /// Checksum to (span id to text), for spans of the base language. Several spans can share
        /// one checksum, so each checksum maps to a dictionary.
        /// </summary>
        internal Dictionary<string, Dictionary<int, string>> GetSpansForCRCs(List<String> crcList)
		{
			Dictionary<string, Dictionary<int, string>> spansForCRCs = new Dictionary<string, Dictionary<int, string>>();


            if (crcList.Count > 0)
            {
                // One parameter per checksum, named @crc0, @crc1 and so on; two checksums give "IN
                // (@crc0,@crc1)".
                DbParameter[] crcParameters = new DbParameter[crcList.Count];
                for (int i = 0; i < crcList.Count; i++)
                {
                    crcParameters[i] = MySqlWrapper.CreateParameter("@crc" + i, crcList[i]);
                }

                // The base-language code is written into the SQL inside quotes; the checksums are
                // bound as parameters.
                using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(String.Format(
                "SELECT id_span, crc32, span FROM tbl_span WHERE languages_short_id = '{0}' AND crc32 IN ({1});",
                 dbCommands.GetBaseLanguageShort(),  // Do not add attributes!
                String.Join(",", crcParameters.Select(param => param.ParameterName).ToArray())), crcParameters))
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        string crc = reader.GetString(1);
                        string text = reader.GetString(2);
						// Files the text under its checksum and then its span id.
						spansForCRCs.AddSingle(crc, id, text);
                    }
                }
            }

            return spansForCRCs;
        }

        // The outer dictionary has to have source span ids as keys. As we don't know in advance how many span ids it has,
        // we pass a dict as a return parameter
        internal Dictionary<int, Dictionary<string, string>> GetTargetSpans(
            List<int> sourceSpanIds,
            string sourceLanguageShort,
            List<string> targetLanguagesShort)
        {
            // Source span id, then target language, then target text.
            Dictionary<int, Dictionary<string, string>> spanPairs =
                new Dictionary<int, Dictionary<string, string>>();

            // A null or empty source list or language list returns the empty map without a query.
            if ((sourceSpanIds != null && targetLanguagesShort != null) &&
                (sourceSpanIds.Count > 0 && targetLanguagesShort.Count > 0))
            {
                // Languages are bound as @lang0, @lang1 and so on, in list order.
                DbParameter[] languageParameters = new DbParameter[targetLanguagesShort.Count];
                for (int i = 0; i < targetLanguagesShort.Count; i++)
                {
                    languageParameters[i] = MySqlWrapper.CreateParameter("@lang" + i, targetLanguagesShort[i]);
                }

				// For each source span, the other spans of the same translation units in the
				// target languages. sts_tg.span_id <> sts_src.span_id keeps the source span from
				// pairing with itself.
				using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(String.Format(
					@"SELECT DISTINCT sts_src.span_id, sp_tg.languages_short_id, sp_tg.span FROM
tbl_style_set sts_src
INNER JOIN
tbl_style_set sts_tg
ON
sts_src.span_id in ({0})
AND
sts_src.translation_id = sts_tg.translation_id
AND
sts_tg.span_id <> sts_src.span_id 
INNER JOIN
tbl_span sp_tg
ON
sp_tg.id_span = sts_tg.span_id
AND 
sp_tg.languages_short_id in ({1})
",
					sourceSpanIds.CommaSeperated(),
					String.Join(",", languageParameters.Select(param => param.ParameterName).ToArray())), languageParameters))
				
				{
					// Returns null here but an empty map when the inputs are empty; callers have
					// to handle both.
					if (reader == null)
						return null;

					while (reader.Read())
					{
						int sourceSpanId = reader.GetInt32(0);
						string targetShortLanguageId = reader.GetString(1);
						string targetSpan = reader.GetString(2);

						// Files the text under the source span id and then the target language.
						spanPairs.AddSingle(sourceSpanId, targetShortLanguageId, targetSpan);
					}
				}
            }
            return spanPairs;
        }

		/// <summary>
		/// This method is derived from ProcessSetDependency. For test purposes, it can be used to check if translation set was deleted
		/// </summary>
		internal bool DoesTranslationSetExist(int translationSetID)
		{
			// The id is an int written straight into the SQL.
			String query = string.Format("select id_translation from tbl_translation_set where id_translation = {0}", translationSetID);
			Object[] objects1;
			// ExecuteSql fills objects1 with the result; the set exists when that array is
			// non-null and not empty.
			dbCommands.ExecuteSql(query, out objects1);
			if (objects1 != null && objects1.Length > 0)
				return true;
			return false;
		}

		/// <summary>
		/// This method is derived from ProcessSetDependency. For test purposes, it can be used to check if span was deleted
		/// </summary>
		internal bool DoesSpanExist(int spanID)
		{
			// Same test as DoesTranslationSetExist, against tbl_span.
			String query = string.Format(" select id_span from tbl_span where id_span = {0}", spanID);
			Object[] objects1;
			dbCommands.ExecuteSql(query, out objects1);
			if (objects1 != null && objects1.Length > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Reads every span in the language that has a style with a cross-reference, with all its
		/// units and styles. Returns false only when a reader could not be opened; true otherwise,
		/// even when nothing was found. Nothing here catches the duplicate-span exception.
		/// </summary>
		internal bool GetSpansAndStylesHavingXRef(string languagesShortId,
			out Dictionary<int, int> spanIds,
			out Dictionary<int, String> texts,
			out Dictionary<int, int> styleSetIds,
			out Dictionary<int, List<int>> styleIds,
			out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
		{
			spanIds = new Dictionary<int, int>();
			texts = new Dictionary<int, String>();
			styleSetIds = new Dictionary<int, int>();
			styleIds = new Dictionary<int, List<int>>();
			styles = new Dictionary<int, Dictionary<StyleAttribute, object>>();

			// First pass: the style sets of spans in the language that hold at least one style
			// with xrefid set.
			List<int> styleSets = new List<int>();
			using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(
				@"SELECT DISTINCT id_style_set FROM
                        tbl_style
                        INNER JOIN
                        tbl_style_set
                        ON id_style_set = style_set_id
                        INNER JOIN
                        tbl_span
                        ON id_span = span_id
                        AND languages_short_id = @langShort
                        WHERE xrefid IS NOT NULL;", GetLanguageParameters(languagesShortId)))
			{
				if (reader == null)
					return false;
				while (reader.Read())
				{
					styleSets.Add(reader.GetInt32(0));
				}
			}

			// With no such style sets, the method returns true with empty maps.
			if (styleSets.Count > 0)
			{
				// No language filter is needed here, because the style sets were already chosen by
				// language.
				string sql = String.Format("{0} WHERE id_style_set IN ({1})",
					beginQuerySpanText, styleSets.CommaSeperated());

				using (DataReaderWrapper reader = dbCommands.ExecuteReader(sql))
				{
                    if (reader == null)
                        return false;
					ReadAndCollectSpanText(spanIds, texts, styleSetIds, reader);
				}

				// Get styles
				if (styleSetIds.Count > 0)
				{
					// All styles of those sets, not only the ones with a cross-reference.
					using (DataReaderWrapper reader = dbCommands.ExecuteReader(GetSpanStyleQuery(styleSetIds.Values)))
					{
                        if (reader == null)
                            return false;
						ReadAndCollectSpanStyle(styleIds, styles, reader);
					}
				}

			}

			return true;
		}

		// Used in a translation search: 
		// This method returns the count: the number of sets of translation_sets, all of which share the same span, BUT whose
		// text attributes differ (formatting or XRAB). 
		// If all the styles in those translation_sets are absent, 
		//      spanStyleCount=0, and there is no point to return those as the results of search 
		//      (at least not in the initial part 1 release)

		// Suppose that each translation_set has one or more styles. Then the implementation is simple: instead of
		// SELECT ids, COUNT(ids) FROM  - one should do SELECT ids, COUNT (ids), sum(style_set_count = 0) FROM where ...

		// If these conditions are true:
		// tranlation_sets   > 1
		// styles in each    > 0
		// Then we get a list of span ids satisfyng the first 2 conditions, then find which have
		// occurred mode than once

		// Finally, we add the third condition (that is easily seen in SQL): 
		// [ COUNT(ids) WHERE style_set_count = 0 ] < [ COUNT(ids) WHERE style_set_count > 0 ]
		internal int FindFormattingVariants(
			string languageShort,
			List<int> statusIdsYes,
			List<int> statusIdsNo,
			int offset, // 0-based
			int count,
			out Dictionary<int, string> spans,
			out Dictionary<int, List<int>> translationIds,
			out Dictionary<int, int> variantCounts,
			out Dictionary<DocumentTree, Dictionary<int, List<int>>> resultingBookIds,  // DocType, External Doc Id, -> Chapters' translation ids
			out Dictionary<int, string> resultingBookNames,
			out Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds)
		{
			// All outputs are created first, so -1 and 0 still give empty maps.
			spans = new Dictionary<int, String>();
			translationIds = new Dictionary<int, List<int>>();
			variantCounts = new Dictionary<int, int>();
			resultingBookIds = new Dictionary<DocumentTree, Dictionary<int, List<int>>>();
			resultingBookNames = new Dictionary<int, string>();
			externalDocumentIds = new Dictionary<int, KeyValuePair<DocumentType, int>>();

			// Counts the spans of the page read by the first query; this count is what the method
			// returns.
			int spanCount = 0;

			#region Get spans (first query)
			// Groups the style sets of each span in the language, joined to their styles, so style
			// sets without styles do not count. A span is kept when it has more than one style set
			// and more styles than style sets, meaning some set holds two or more. Example: sets A
			// and B with one style each give 2 versus 2, excluded; A with two styles and B with
			// one give 3 versus 2, kept. Spans are ordered by style count, highest first, and
			// paged with LIMIT offset, count.
			using (DataReaderWrapper reader =
				dbCommands.ExecuteReaderWithParams(
					string.Format(
						@"
SELECT MAX(id_span) id_span, MAX(span) span, COUNT(distinct id_style_set) style_count
FROM
tbl_style_set sts
INNER JOIN
tbl_span
ON languages_short_id = @langShort
AND id_span = span_id
INNER JOIN
tbl_style
ON id_style_set = style_set_id
                                                                                    
{0}                    
                                                                                    
{1}

GROUP BY id_span

HAVING COUNT(distinct id_style_set) > 1
AND COUNT(distinct id_style) > COUNT(distinct id_style_set)

ORDER BY COUNT(distinct id_style) DESC

LIMIT {2}, {3};
",
						StatusCommandsShared.GetStatusJoin(statusIdsYes, true, StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, StatusCommandsShared.KeyPart.span),
						StatusCommandsShared.GetStatusJoin(statusIdsNo, false, StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, StatusCommandsShared.KeyPart.span),
						offset,
						count), GetLanguageParameters(languageShort)))
			{
				// A reader that could not be opened gives -1.
				if (reader == null)
					return -1;

				while (reader.Read())
				{
					spanCount++;
					int spanId = reader.GetInt32(0);
					string text = reader.GetString(1);

					spans[spanId] = text;

					// Default value: no results are actually shown
					variantCounts[spanId] = 0;
				}
			}
			#endregion

			// With no spans on this page, the second query and the book lookup are skipped.
			if (spans.Count > 0)
			{
				#region Second query
				// Trans indices should be without duplicates (by performance) but be sorted.
				HashSet<int> spanWithSingleStyle = new HashSet<int>(); // Spans that have single styles have to be added now (only) if they map to non-hidden translation ids

				// One row per translation unit of those spans, with its number of styles; units
				// without styles drop out of the inner join.
				using (DataReaderWrapper reader = dbCommands.ExecuteReader(string.Format(@"
SELECT max(span_id) span_id, translation_id, count(id_style) styleCount
FROM
tbl_style_set sts
INNER JOIN
tbl_style st
ON id_style_set = style_set_id
WHERE span_id IN ({0})

GROUP BY translation_id;
", spans.Keys.ToArray().CommaSeperated())))
				{
					if (reader == null)
						return -1;

					while (reader.Read())
					{
						int spanId = reader.GetInt32(0);
						int translationId = reader.GetInt32(1);
						int styleCount = reader.GetInt32(2);

						// Every unit is recorded, whatever its style count.
						translationIds.AddSingle(spanId, translationId);

						// Each unit with two or more styles counts as a variant; units with
						// exactly one style count once per span, together. Example: units with 3,
						// 1 and 1 styles give 2. Row order only decides which single-style unit is
						// the one counted.
						if(styleCount > 1 || !spanWithSingleStyle.Contains(spanId))
						{
							variantCounts[spanId]++;

							if (styleCount == 1)
							{
								spanWithSingleStyle.Add(spanId);
							}
						}
					}
				}
				#endregion

				// Adds the books, book names and external ids that hold the units found.
				transRel.AddBooksForSearchResults(translationIds, resultingBookIds, resultingBookNames, externalDocumentIds);
			}

			// The number of spans read, not the number of variants.
			return spanCount;
		}

		/// <summary>
		/// Gets the span texts and ids.
		/// </summary>
		/// <param name="langShort">The lang short.</param>
		/// <param name="spans">Key - span id, Value - text</param>
		/// <param name="translationIds">Key - span id, Value - trans ids</param>
		/// <returns></returns>
		internal int GetSpanTextsAndIds(string langShort,
			out Dictionary<int, String> spans,
			out Dictionary<int, List<int>> translationIds)
		{
			// Both maps are created before the query, so -1 still leaves empty maps.
			spans = new Dictionary<int, String>();
			translationIds = new Dictionary<int, List<int>>();

			// Every span of the language with all its units; there is no paging here.
			String query = string.Format(@"{0} WHERE languages_short_id = @langShort", beginQuerySpanText);

			using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(query, GetLanguageParameters(langShort)))
			{
				if (reader == null)
					return -1;

				int spanId, styleSetId, transId;
				string spanText;

				// Each row belongs to one unit; the span text is written again for each of its
				// units.
				while (ReadSpanText(reader, out spanId, out styleSetId, out transId, out spanText))
				{
					spans[spanId] = spanText;
					// Units collect per span in row order.
					translationIds.AddSingle(spanId, transId);
				}
			}
			// The number of distinct spans found.
			return spans.Count;
		}

		#region Search and terminology

		/// <summary>
		/// Finds the spans (of languageShort, or of any language where it is empty) that contain
		/// every one of the search texts, a page (offset, count) at a time in the order of their
		/// texts, with their translation units and the books that hold them. filterBookId, or the
		/// translation units of that book where bookTranslationIds gives them, keeps to one book.
		/// Returns the number of spans found, -1 on failure.
		/// </summary>
		internal int FindTranslations(string[] searchTexts, string languageShort, List<int> statusIdsYes, List<int> statusIdsNo, int offset, int count,
			out Dictionary<int, string> resultingSpanTexts,
			out Dictionary<string, List<int>> resultingLanguages,
			out Dictionary<int, List<int>> resultingTranslationIds,
			out Dictionary<DocumentTree, Dictionary<int, List<int>>> resultingBookIds,
			out Dictionary<int, string> resultingBookNames,
			out Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds,
			int? filterBookId, List<int> bookTranslationIds)
		{
			// All six outputs exist before any query runs.
			resultingSpanTexts = new Dictionary<int, string>();
			resultingLanguages = new Dictionary<string, List<int>>();
			resultingTranslationIds = new Dictionary<int, List<int>>();
			resultingBookIds = new Dictionary<DocumentTree, Dictionary<int, List<int>>>();
			resultingBookNames = new Dictionary<int, string>();
			externalDocumentIds = new Dictionary<int, KeyValuePair<DocumentType, int>>();

			// With a book id but no list, the book's units are looked up, using the book's tree or
			// Document when that is unknown.
			if (filterBookId.HasValue && bookTranslationIds == null)
			{
				bookTranslationIds = transRel.GetTranslationIdsForDocument(filterBookId.Value, dbCommands.GetDocumentTree(filterBookId.Value) ?? DocumentTree.Document, true);
			}
			var conditions = new List<string>();
			var parameters = new List<DbParameter>();
			// Each non-empty text gets its own LIKE, so all texts must occur. The parameter count
			// is read before the Add, so name and index agree: ["a", "", "b"] gives @search0 and
			// @search1.
			foreach (string searchText in searchTexts.Where(text => !string.IsNullOrEmpty(text)))
			{
				conditions.Add("span LIKE @search" + parameters.Count);
				parameters.Add(MySqlWrapper.CreateParameter("@search" + parameters.Count, GetContainsPattern(searchText)));
			}
			// An empty language searches every language; its parameter is added after the search
			// texts, so their numbering stays the same.
			if (!string.IsNullOrEmpty(languageShort))
			{
				conditions.Add("languages_short_id = @langShort");
				parameters.AddRange(GetLanguageParameters(languageShort));
			}
			// An empty book list becomes "IN (NULL)", which matches nothing, so an empty book
			// finds no spans instead of causing a syntax error. The same filter also limits which
			// units are read for each span.
			string bookFilter = bookTranslationIds == null ? null : string.Format("translation_id IN ({0})", bookTranslationIds.Count > 0 ? bookTranslationIds.CommaSeperated() : "NULL");
			if (bookFilter != null)
			{
				// A span qualifies when any of its units is in the book.
				conditions.Add("id_span IN (SELECT span_id FROM tbl_style_set WHERE " + bookFilter + ")");
			}

			// A failure in either query of the page gives -1.
			if (ReadSpanPage(statusIdsYes, statusIdsNo, conditions, parameters.ToArray(), offset, count, resultingSpanTexts, resultingLanguages, bookFilter, resultingTranslationIds) < 0)
			{
				return -1;
			}
			// Book details are looked up only when spans were found.
			if (resultingSpanTexts.Count > 0)
			{
				transRel.AddBooksForSearchResults(resultingTranslationIds, resultingBookIds, resultingBookNames, externalDocumentIds);
			}
			return resultingSpanTexts.Count;
		}

		/// <summary>
		/// The spans of the language whose translation units are terminology (a status with
		/// isTerminology), a page at a time in the order of their texts, with those units.
		/// Returns the number of spans, -1 on failure.
		/// </summary>
		internal int GetAllTerminology(string languageShort, List<int> statusIdsYes, List<int> statusIdsNo, int offset, int count,
			out Dictionary<int, string> spans, out Dictionary<int, List<int>> translationIds)
		{
			// Both maps exist before the query.
			spans = new Dictionary<int, string>();
			translationIds = new Dictionary<int, List<int>>();
			// Units that carry a status flagged as terminology. The same text limits both the
			// spans and the units read for them.
			const string terminologyUnits = "translation_id IN (SELECT translation_id FROM tbl_translation_set_has_tbl_status INNER JOIN tbl_status ON id_status = status_id AND isTerminology = 1)";
			var conditions = new List<string> { "languages_short_id = @langShort", "id_span IN (SELECT span_id FROM tbl_style_set WHERE " + terminologyUnits + ")" };
			// No language map is asked for, since the language is fixed.
			return ReadSpanPage(statusIdsYes, statusIdsNo, conditions, GetLanguageParameters(languageShort), offset, count, spans, null, terminologyUnits, translationIds);
		}

		/// <summary>
		/// The terminology in two languages: each source text of a terminology unit (of the
		/// categories, where any are given) with its first target text.
		/// </summary>
		internal Dictionary<string, string> GetTerminologyPairs(string sourceLanguageShort, string targetLanguageShort, List<int> categoryIds)
		{
			// Source text to target text.
			var pairs = new Dictionary<string, string>();
			// For each terminology unit, its span in the source language and its span in the
			// target language. When categories are given, only units in them are read.
			using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(string.Format(@"SELECT DISTINCT src.span, tg.span FROM tbl_translation_set ts
				INNER JOIN tbl_translation_set_has_tbl_status tssta ON tssta.translation_id = ts.id_translation
				INNER JOIN tbl_status sta ON sta.id_status = tssta.status_id AND sta.isTerminology = 1
				INNER JOIN tbl_style_set srcsts ON srcsts.translation_id = ts.id_translation
				INNER JOIN tbl_span src ON src.id_span = srcsts.span_id AND src.languages_short_id = @source
				INNER JOIN tbl_style_set tgsts ON tgsts.translation_id = ts.id_translation
				INNER JOIN tbl_span tg ON tg.id_span = tgsts.span_id AND tg.languages_short_id = @target
				{0}", categoryIds != null && categoryIds.Count > 0 ? "WHERE ts.category_id IN (" + categoryIds.CommaSeperated() + ")" : string.Empty),
				new DbParameter[] { MySqlWrapper.CreateParameter("@source", sourceLanguageShort), MySqlWrapper.CreateParameter("@target", targetLanguageShort) }))
			{
				while (reader != null && reader.Read())
				{
					// The first target text read per source text wins, and the query sets no
					// order, so which one that is is not fixed.
					if (!pairs.ContainsKey(reader.GetString(0)))
					{
						pairs.Add(reader.GetString(0), reader.GetString(1));
					}
				}
			}
			return pairs;
		}

		/// <summary>The texts of the spans (of any language) that contain the search text, in their order.</summary>
		internal List<string> GetSpanForSearchText(string searchText)
		{
			var texts = new List<string>();
			// Escaped by GetContainsPattern, so %, _ and \ in the text match themselves; results
			// come sorted by text.
			using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParam("SELECT DISTINCT span FROM tbl_span WHERE span LIKE @search ORDER BY span",
				MySqlWrapper.CreateParameter("@search", GetContainsPattern(searchText))))
			{
				while (reader != null && reader.Read())
				{
					texts.Add(reader.GetString(0));
				}
			}
			return texts;
		}

		/// <summary>The translation units whose German span has a Wingdings font in its styles.</summary>
		internal List<int> GetTranslationIdsWhereGermanHasWingdings()
		{
			var translationIds = new List<int>();
			// The language code and the font prefix are written into the query itself; any font
			// family starting with that literal matches.
			dbCommands.ExecuteSql(@"SELECT DISTINCT sts.translation_id FROM tbl_style_set sts
				INNER JOIN tbl_span sp ON sp.id_span = sts.span_id AND sp.languages_short_id = 'de'
				INNER JOIN tbl_style sty ON sty.style_set_id = sts.id_style_set AND sty.FontFamily LIKE 'Wingdings%'", 0, ref translationIds);
			return translationIds;
		}

		/// <summary>
		/// The status filter that excludes (its WHERE) followed by the conditions, joined to it with
		/// AND, else with WHERE.
		/// </summary>
		private static string GetConditions(List<int> statusIdsNo, StatusCommandsShared.RelationshipTable table, StatusCommandsShared.KeyPart key, List<string> conditions)
		{
			// The exclusion join for statusIdsNo comes first; the conditions are then joined to it
			// with AND, or opened with WHERE when the join text is empty. Example: an empty join
			// with conditions a and b gives " WHERE a AND b".
			string statusNotJoin = StatusCommandsShared.GetStatusJoin(statusIdsNo, false, table, key);
			if (conditions.Count == 0)
			{
				return statusNotJoin;
			}
			return string.Format("{0} {1} {2}", statusNotJoin, statusNotJoin.Length > 0 ? "AND" : "WHERE", string.Join(" AND ", conditions));
		}

		/// <summary>The LIKE pattern of the texts that contain the search text (its \, % and _ taken as they are).</summary>
		private static string GetContainsPattern(string searchText)
		{
			// Backslash is doubled first, so the escapes added for % and _ are not doubled again.
			// Example: 5% gives %5\%%, which matches texts containing "5%".
			return "%" + searchText.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
		}

		/// <summary>
		/// Reads id, text and language of each span of a page (offset, count) in the order of their
		/// texts, of the spans with the statuses of statusIdsYes, none of statusIdsNo, that meet the
		/// conditions; then their translation units (those the filter keeps, where one is given).
		/// -1 on failure, else the number of spans read.
		/// </summary>
		private int ReadSpanPage(List<int> statusIdsYes, List<int> statusIdsNo, List<string> conditions, DbParameter[] parameters, int offset, int count,
			Dictionary<int, string> spans, Dictionary<string, List<int>> languages, string translationFilter, Dictionary<int, List<int>> translationIds)
		{
			// Joins the spans to the statuses they must have, adds the exclusions and conditions,
			// and pages the spans in text order. Offset 20 with count 10 gives rows 21 to 30.
			using (DataReaderWrapper reader = dbCommands.ExecuteReaderWithParams(string.Format("SELECT id_span, span, languages_short_id FROM tbl_span {0} {1} ORDER BY span LIMIT {2}, {3}",
				StatusCommandsShared.GetStatusJoin(statusIdsYes, true, StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, StatusCommandsShared.KeyPart.span),
				GetConditions(statusIdsNo, StatusCommandsShared.RelationshipTable.tbl_span_has_tbl_status, StatusCommandsShared.KeyPart.span, conditions), offset, count), parameters))
			{
				if (reader == null)
				{
					return -1;
				}
				while (reader.Read())
				{
					// Span id to text; a language map is filled only when one is passed.
					spans[reader.GetInt32(0)] = reader.GetString(1);
					if (languages != null)
					{
						languages.AddSingle(reader.GetString(2), reader.GetInt32(0));
					}
				}
			}
			// After the spans, their units are read; if that fails, the whole page reports -1.
			return ReadTranslationIdsOfSpans(spans.Keys, translationFilter, translationIds) ? spans.Count : -1;
		}

		/// <summary>The translation units of the spans (those the filter keeps, where one is given), by span.</summary>
		private bool ReadTranslationIdsOfSpans(IEnumerable<int> spanIds, string translationFilter, Dictionary<int, List<int>> translationIds)
		{
			// No spans means nothing to read, and it keeps "IN ()" out of the query.
			if (!spanIds.Any())
			{
				return true;
			}
			// Ordered by translation id, so each span's unit list comes out ascending.
			using (DataReaderWrapper reader = dbCommands.ExecuteReader(string.Format("SELECT span_id, translation_id FROM tbl_style_set WHERE span_id IN ({0}){1} ORDER BY translation_id",
				spanIds.CommaSeperated(), translationFilter == null ? string.Empty : " AND " + translationFilter)))
			{
				// A reader that could not be opened reports false, which ReadSpanPage turns into
				// -1.
				if (reader == null)
				{
					return false;
				}
				while (reader.Read())
				{
					translationIds.AddSingle(reader.GetInt32(0), reader.GetInt32(1));
				}
			}
			return true;
		}

		#endregion
	}	
}

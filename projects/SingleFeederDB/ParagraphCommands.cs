/*
 * Reads, queues for bulk insert, prepares updates for, and copies the rows of tbl_paragraph, where
 * each row is keyed by its paraunique string and its other columns are held as a dictionary from
 * enum attribute to value. Column names come straight from the enum member names, so the SELECT,
 * the reader lookups and the parameter names all depend on those names matching the table.
 * PrepareInsertParagraph only queues rows in two shared fields, and nothing reaches the database
 * until ExecuteParagraphBulkInsert runs. CopyParagraphsOfBook reads one book's paragraphs, gives
 * each a new key, queues it through that same shared queue and then flushes it.
 */
using System.Data;
using System.Collections.Generic;
using System;
using System.Data.Common;
using System.Linq;

namespace SingleFeeder {

  internal class ParagraphCommands {
    private const string tableName = "tbl_paragraph";
    private const string keyName = "paraunique";
    DatabaseCommands db;
		/// <summary>
		/// Union of the attribute keys over every queued row. Each insert row gets a parameter for
		/// all of them, so all rows share one column list, and keys a row lacks are sent as DBNull.
		/// </summary>
		List<Enum> insertParagraphAttributes = new List<Enum>();
		/// <summary>
		/// Rows queued for the next bulk insert, keyed by paragraph unique. Add throws if the same
		/// key is queued twice before a flush.
		/// </summary>
		Dictionary<string, Dictionary<Enum, object>>  insertParagraphData = new Dictionary<string, Dictionary<Enum, object>>();
		/// <summary>
		/// Filled once by the constructor with the tag attributes followed by the paragraph
		/// attributes. The same order drives the SELECT column list and the read loop.
		/// </summary>
		Enum[] allParagraphAttributes;

		string _selectBaseQuery;
    public ParagraphCommands(DatabaseCommands db) {
      this.db = db;
			List<Enum> list = new List<Enum>();

			foreach (SFParagraphTagAttribute value in Enum.GetValues(typeof(SFParagraphTagAttribute))) {
				list.Add(value);
			}
			foreach (SFParagraphAttribute value in Enum.GetValues(typeof(SFParagraphAttribute))) {
				list.Add(value);
			}

			allParagraphAttributes = list.ToArray();
    }

		public Dictionary<string, Dictionary<Enum, object>> GetParagraphsForBook(int bookId) {
			Dictionary<string, Dictionary<Enum, object>> PIDataForBooks = new Dictionary<string, Dictionary<Enum, object>>();

			using (DataReaderWrapper reader = db.ExecuteReader(string.Join(" ", new string[] {SelectBaseQuery, DocumentFilterCondition(bookId)}))) {
				while (reader.Read()) {
					// Column 0 is paraunique because SelectBaseQuery lists it first.
					string paraunique = reader.GetString(0);
          Dictionary<Enum, object> data = new Dictionary<Enum, object>();
					foreach ( Enum paragraphAttribute in allParagraphAttributes) {
						// Columns are looked up by name, so every enum member name must also be a
						// selected column name.
						int attributeOrdinal = reader.GetOrdinal (paragraphAttribute.ToString ());
						// NULL columns are left out, so a missing key means NULL; GetParameters
						// turns a missing key back into DBNull for inserts.
						if (!reader.IsDBNull (attributeOrdinal)) {
							data.Add (paragraphAttribute, reader.GetValue (attributeOrdinal));
						}
					}
					PIDataForBooks.Add(paraunique, data);
				}
			}
			return PIDataForBooks;
		}

		string SelectBaseQuery {
			get {
				// Built lazily and cached, which is valid because allParagraphAttributes never
				// changes after the constructor.
				if (_selectBaseQuery == null) {
					_selectBaseQuery = string.Format ("SELECT paraunique, {0} FROM tbl_paragraph",
          string.Join(", ",allParagraphAttributes.Select((attribute)=>attribute.ToString()).ToArray()));
				}
				return _selectBaseQuery;
			}
		}

		string DocumentFilterCondition(int bookId) {
			// bookId is an int, so the concatenation adds only digits to the SQL text.
			return "WHERE paraunique IN (SELECT paraunique FROM tbl_document_has_tbl_paragraph WHERE document_id = " + bookId + ")";
		}

		public HashSet<string> GetParagraphUniques () {
			List<string> paraUniquesList = new List<string>();
			db.ExecuteSql("SELECT paraunique FROM tbl_paragraph", 0, ref paraUniquesList);
			HashSet<string> paragraphUniques = new HashSet<string>();
			paraUniquesList.ForEach ((paraunique) => paragraphUniques.Add (paraunique)); // (The list then not needed anymore.)
			return paragraphUniques;
		}

    private List<DbParameter> GetParameters(string paragraphUnique, Dictionary<Enum, object> data, bool forInsert = false) {
      List<DbParameter> parameters = new List<DbParameter>();
      // The key parameter always sits at index 0; PrepareUpdateParagraph relies on this to split
      // it off.
      parameters.Add(MySqlWrapper.CreateParameter(keyName, paragraphUnique));
			List<Enum> list;
			// For inserts, every row uses the shared union list. For updates, only the keys
			// present in data become parameters.
			if (forInsert) {
				list = insertParagraphAttributes;
			} else {
				list = new List<Enum>(data.Keys);
			}
			foreach (Enum attribute in list) {
        object value;
        if (!data.TryGetValue(attribute, out value)) {
          value = DBNull.Value;
        }
        parameters.Add(MySqlWrapper.CreateParameter(attribute.ToString (), value));
			}

      return parameters;
    }

		public void PrepareInsertParagraph(string paragraphUnique, Dictionary<Enum, object> data) {
			// Except also removes duplicates, so each attribute appears once in the union.
			insertParagraphAttributes.AddRange(data.Select((pair)=>pair.Key).Except(insertParagraphAttributes));
			insertParagraphData.Add (paragraphUnique, data);
		}

		public bool ExecuteParagraphBulkInsert() {
			int index = 0;
			int count = insertParagraphData.Count();
			foreach (KeyValuePair<string, Dictionary<Enum, object>> dataForPara in insertParagraphData) {
				index++;
				bool includeBeginning = true;
				// index runs from 1 to count, so each row is prepared knowing its position in the
				// batch.
				PrepareCommandOption option = db.GetPrepareCommandOption (count, index, includeBeginning);
				bool forInsert = true;
				db.PrepareBulkInsert(option, tableName, GetParameters(dataForPara.Key, dataForPara.Value, forInsert));
			}
			// The queues are emptied before the execute call, so a failed execute leaves nothing
			// queued for the next batch.
			insertParagraphAttributes.Clear();
			insertParagraphData.Clear();
			return db.ExecuteBulkInsert();
		}

    internal void PrepareUpdateParagraph(PrepareCommandOption option, string paragraphUnique, Dictionary<Enum, object> data, int bookId) {
      List<DbParameter> parameters = GetParameters(paragraphUnique, data);
      DbParameter keyParameter = parameters[0];
      parameters.RemoveAt(0);
			db.PrepareBulkUpdate (tableName, DocumentFilterCondition(bookId), keyParameter, parameters);
    }

    /// <summary>
    /// Returns a map from old to new paragraph uniques. For example, if the old prefix were "A1"
    /// and the new prefix "B2", then "A1-7" becomes "B2-7". A unique lacking the old prefix, or
    /// whose rewritten form already exists in the table, gets a fresh GUID instead. Any rows
    /// already queued by earlier PrepareInsertParagraph calls are flushed together with the copied
    /// ones.
    /// </summary>
    internal Dictionary<string, string> CopyParagraphsOfBook(int fromBookId, DocumentTree fromTree, int toBookId, DocumentTree toTree) {
      var mapOfParagraphUniques = new Dictionary<string, string>();
			var dataForBook = GetParagraphsForBook (fromBookId);
      string prefix = SimpleHelper.GetParagraphGlobalUniquePrefix(fromBookId, fromTree);
      int toRemove = prefix.Length;
      string newPrefix = SimpleHelper.GetParagraphGlobalUniquePrefix(toBookId, toTree);
      var paragraphUniquesAlreadyUsed = GetParagraphUniques();
			foreach (var paragraphUnique in dataForBook.Keys) {
        string newParagraphUnique = null;
        if (paragraphUnique.StartsWith(prefix)) {
          newParagraphUnique = newPrefix + paragraphUnique.Remove(0, toRemove);
        }
        if ((newParagraphUnique == null) || (paragraphUniquesAlreadyUsed.Contains(newParagraphUnique))) {
         	newParagraphUnique = Guid.NewGuid().ToString();
        }
        mapOfParagraphUniques.Add(paragraphUnique, newParagraphUnique);
        PrepareInsertParagraph(newParagraphUnique, dataForBook[paragraphUnique]);
			}
			ExecuteParagraphBulkInsert ();
      return mapOfParagraphUniques;
    }

  }


}

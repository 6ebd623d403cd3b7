/*
 * Reads and writes picture rows, picture sets and the links between picture sets and documents,
 * all through one IDatabaseConnector. A picture set groups picture rows under one set id, with one
 * row per language, so many methods first turn a set id into picture ids or the reverse before
 * acting. Generic node listings go through a ReadDatabaseNodeCommands built on the same connector,
 * and the other methods format SQL and call the connector directly. Document-link inserts are only
 * queued by the Prepare methods and run once the connector's RunPreparedCommandScript is called.
 * DeletePictureSetByPictureId relies on that order to relink documents after a set row is removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Most methods signal status with -1 for failure and 0 for success or for a missing row, so
    /// check each method's own return rule before changing a caller.
    /// </summary>
    public class PictureCommands
    {
#pragma warning disable 169
        /// <summary>
        /// Spliced as plain text into the VALUES list built in AddPicture, so the created_on column
        /// gets the SQL literal null.
        /// </summary>
        private const string nullAsString = "null";
#pragma warning restore 169
        /// <summary>
        /// Shared by every query here; ReadDatabaseNodeCommands is built on the same instance in
        /// the constructor.
        /// </summary>
        private IDatabaseConnector connector;
        private ReadDatabaseNodeCommands nodes;
        /// <summary>
        /// Passed by ref to the ExecuteNonQuery calls in UpdatePictureSetCategory,
        /// UpdatePictureName, DeletePictures and DeletePictureSets, so it holds the value written
        /// by the most recent of those calls; DeletePictures and DeletePictureSets print it as the
        /// deleted record count.
        /// </summary>
        private int result42 = 42;

        public PictureCommands(IDatabaseConnector connector)
        {
            this.connector = connector;

            // Built from the same connector so node listings and direct queries work against the
            // same database.
            this.nodes = new ReadDatabaseNodeCommands(connector);
        }

		/// <summary>
		/// Joins each picture to its picture-set rows, so a picture that sits in several set rows
		/// yields one node per row, with columns described by TblPictureColumn.
		/// </summary>
		public List<Dictionary<Enum, object>> GetAllPictureNodeDetails()
		{
			return nodes.GetAllNodeDetails(typeof(TblPictureColumn), "tbl_picture INNER JOIN tbl_picture_set ON picture_id = id_picture");
		}

        /// <summary>
        /// Without a language this uses the plain picture/set join. With a language it builds a
        /// derived table that tags each set row by language preference before joining pictures.
        /// </summary>
        public List<Dictionary<Enum, object>> GetAllPictureNodes(string languageShort = null)
        {
            string tables;
            if(String.IsNullOrEmpty(languageShort))
            {
                tables = "tbl_picture INNER JOIN tbl_picture_set ON picture_id = id_picture";
            }
            else
            {
                // Each tbl_picture_set row is tagged idx 1 when it matches the requested language,
                // 2 for 'uni' and 3 for any other language, then grouped by id_picture_set so one
                // row per set remains; for "de" both {0} slots become 'de' after escaping.
                tables = string.Format(@"(
SELECT * FROM
(
SELECT *, 1 as idx FROM tbl_picture_set WHERE languages_short_id = '{0}'
UNION
SELECT *, 2 FROM tbl_picture_set WHERE languages_short_id = 'uni'
UNION
SELECT *, 3 FROM tbl_picture_set WHERE languages_short_id NOT IN ('{0}', 'uni')
) languages
GROUP BY id_picture_set
) picturesets
INNER JOIN
tbl_picture
ON id_picture = picture_id
", EscapeSqlLiteral(languageShort));
            }

            // The extra columns are requested in this slot order, and GetAllNodes receives them as
            // an untyped System.Array of TblPictureColumn values.
            var additional_columns = Array.CreateInstance(typeof(TblPictureColumn), 7);

            additional_columns.SetValue(TblPictureColumn.datatyp, 0);
            additional_columns.SetValue(TblPictureColumn.name, 1);
            additional_columns.SetValue(TblPictureColumn.id_picture_set, 2);
            additional_columns.SetValue(TblPictureColumn.languages_short_id, 3);
            additional_columns.SetValue(TblPictureColumn.unsupported, 4);
            additional_columns.SetValue(TblPictureColumn.crc32, 5);
            additional_columns.SetValue(TblPictureColumn.category_id, 6);

            // Grouping by id_picture_set keeps one node per set, and ordering by lower(name) sorts
            // names without regard to case.
            return nodes.GetAllNodes<TblPictureColumn>(additional_columns, tables, "group by id_picture_set ORDER BY lower(name)");
        }

        /// <summary>
        /// Doubles backslashes first and then single quotes, so O'x\ becomes O''x\\ and stays
        /// inside the quoted '{0}' literals above; it is only reached with a non-empty value.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// obj starts as an empty string because GetPicture leaves it unchanged when no row is
        /// read, so a missing picture returns ""; a NULL name comes back as DBNull, and `as string`
        /// turns that into null.
        /// </summary>
        public string GetPictureName(int id)
        {
            object obj = string.Empty;            
            GetPicture(string.Format("SELECT name FROM tbl_picture WHERE id_picture={0};", id), ref obj);
            return obj as string;
        }

        public void GetPictureInfo(int id, out string name, out int categoryId, out string languageShort)
        {
            object[] obj;
            // The LEFT OUTER JOIN still returns a row for a picture that is in no set, with the
            // language column NULL; the fields are read only when ExecuteSql returns 1.
            if (1 == connector.ExecuteSql(string.Format(@"SELECT name, category_id, languages_short_id
                    FROM tbl_picture
                    LEFT OUTER JOIN tbl_picture_set
                    ON id_picture = picture_id
                    WHERE id_picture={0};", id), out obj))
            {
                name = (string)obj[0];
                categoryId = (int)obj[1];
                // DBNull here means the outer join found no set row, which is reported as a null
                // language.
                languageShort = ((obj[2] is DBNull) ? null : (string)obj[2]);
            }
            else
            {
                name = null;
                // -1 marks a missing category; name and language are null in the same case.
                categoryId = -1;
                languageShort = null;
            }
        }

        /// <summary>
        /// The subquery can match several pictures, one per language in the set, but GetPicture
        /// reads only the first row; "" means no match, which AddPictureSetToDocument uses to
        /// detect an unknown set.
        /// </summary>
        public string GetPictureNameByPictureSet(int pictureSetId)
        {
            object obj = string.Empty;
            GetPicture(string.Format(@"SELECT name FROM tbl_picture WHERE id_picture
                                                    IN (SELECT picture_id FROM tbl_picture_set WHERE id_picture_set = {0});", pictureSetId), ref obj);
            return obj as string;
        }

        public string GetPictureSvg(int id)
        {
            object obj = string.Empty;
            GetPicture(string.Format("SELECT svg FROM tbl_picture WHERE id_picture={0};", id), ref obj);
            return obj as string;
        }

        /// <summary>
        /// Returns GetPicture's code: the id when the first row holds an int, 0 when there is no
        /// row and -1 when no reader was obtained; the crc is bound as a parameter.
        /// </summary>
        public int GetPictureIdByCRC(string crc)
        {
            object obj = null;
            return GetPicture("SELECT id_picture FROM tbl_picture WHERE crc32=@crc", ref obj, MySqlWrapper.CreateParameter("@crc", crc));
        }

        public int GetPictureId(string name, int categoryId, string langShort)
        {
            // The name is lowercased and then encoded before it is compared with LOWER(`name`);
            // only the category id is formatted into the text, and the language goes in as @lang.
            var pictureId = connector.ExecuteScalar(string.Format(@"SELECT id_picture FROM tbl_picture
                                            WHERE LOWER(`name`) = @data
                                            AND category_id = {0}
                                            AND id_picture IN
                                                (SELECT picture_id FROM tbl_picture_set
                                                WHERE languages_short_id = @lang);", categoryId),
                                new System.Data.Common.DbParameter[]
                                    {
                                        MySqlWrapper.CreateParameter("@data", DatabaseHelper.EncodeString(name.ToLower())),
                                        MySqlWrapper.CreateParameter("@lang", langShort)
                                    }) as int?;
            // A NULL scalar or a non-int result fails the `as int?` cast, so "not found" is
            // returned as 0.
            return pictureId.HasValue ? pictureId.Value : 0;
        }

        /// <summary>
        /// Prefix search in one category: "Car" becomes "car%" before encoding, so it matches
        /// stored names beginning with the encoded "car", and names are returned as stored.
        /// </summary>
        public List<string> GetUsedPictureNames(string likeName, int categoryId)
        {
            var names = new List<string>();
            using (DataReaderWrapper reader = connector.ExecuteReaderWithParam(string.Format("SELECT `name` FROM tbl_picture WHERE LOWER(`name`) like @name AND category_id = {0}", categoryId),
                MySqlWrapper.CreateParameter("@name", DatabaseHelper.EncodeString(likeName.ToLower() + '%'))))
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }
            return names;
        }

        public int GetPictureId(int pictureSetId, string shortLang)
        {
            int result = -1;
            // Looks up the picture for one language of a set; ExecuteSql fills result from column
            // 0 through its out parameter.
            string sql = string.Format("SELECT picture_id FROM tbl_picture_set WHERE id_picture_set={0} AND languages_short_id=@lang;", pictureSetId);
            connector.ExecuteSql(sql, MySqlWrapper.CreateParameter("@lang", shortLang), 0, out result);
            return result;
        }

        /// <summary>
        /// Returns every picture id in the set, one per language row; UpdatePictureSetCategory and
        /// UpdatePictureName use it to reach all language variants.
        /// </summary>
        public List<int> GetPictureIds(int pictureSetId)
        {
            List<int> result = new List<int>();
            string sql = string.Format("SELECT picture_id FROM tbl_picture_set WHERE id_picture_set={0};", pictureSetId);
            connector.ExecuteSql(sql, 0, ref result);
            return result;
        }

        /// <summary>
        /// datatype is required to check the pic is png/gif... if unsupported fails
        /// </summary>
        /// <param name="datatype">datatype is required to check the pic is png/gif... if unsupported fails</param>
        public bool GetPictureMetadata(int id, out bool unsupported, out string datatype)
        {
            string crc32;
            // Delegates to the four-output overload and discards crc32.
            return GetPictureMetadata(id, out unsupported, out datatype, out crc32);                                         
        }

        public bool GetPictureMetadata(int id, out bool unsupported)
        {
            string datatype, crc32;
            // Same delegation, with both datatype and crc32 discarded.
            return GetPictureMetadata(id, out unsupported, out datatype, out crc32);
        }        

        /// <summary>
        /// Returns a MemoryStream over previewdata only when a reader was obtained, a row was found
        /// and the value is a byte[]; NULL previewdata (DBNull) or a missing row gives null.
        /// </summary>
        public MemoryStream GetPreviewPictureData(int id)
        {
            object o = null;
            int picpreviewlength = GetPicture(string.Format("SELECT previewdata FROM tbl_picture WHERE id_picture={0};", id), ref o);
            // GetPicture returns -1 only when no reader was obtained; the type test covers both
            // the no-row case, where o stays null, and DBNull.
            if ((-1 != picpreviewlength) && (o is byte[]))
            {
                byte[] previewData = (byte[])o;
                return new MemoryStream(previewData);
            }
            return null;
        }

        /// <summary>
        ///  datatype is required to check the pic is png/gif... if unsupported fails
        /// </summary>        
        /// <returns>true if picture was found</returns>
        public bool GetPictureMetadata(int id, out bool unsupported, out string datatype, out string crc32)
        {            
            object[] fields;
            // The three fields are read only when ExecuteSql returns 1; every other result takes
            // the not-found branch.
            int result = connector.ExecuteSql(string.Format("SELECT unsupported, datatyp, crc32 FROM tbl_picture WHERE id_picture={0};", id), out fields);
            
            if (result == 1)
            {
                // Only an sbyte equal to 1 counts as unsupported; DBNull or a value of any other
                // type reads as false.
                unsupported = (fields[0] is sbyte) && ((sbyte)fields[0] == (sbyte)1);
                datatype = fields[1] as string;
                crc32 = fields[2] as string;
                return true;
            }

            unsupported = false;
            datatype = null;
            crc32 = null;

            return false;
        }

		/// <summary>
		/// Gets all picture names and category ids
		/// </summary>
		/// <returns>0 = success, -1 = failure</returns>
		public int GetAllPictureNamesCategories(ref List<string> picNames, ref List<int> categoryIds)
		{
			// GROUP BY name keeps one row per distinct name, with the category taken from a row of
			// that group; results are ordered by category.
			string s = "SELECT name,category_id FROM tbl_picture group by name ORDER BY category_id;";
		  
			using (DataReaderWrapper r = connector.ExecuteReader(s))
			{
			    // On a null reader the method returns -1 and the caller's lists are left
			    // untouched.
			    if (r == null)
			    {
			        return -1;
			    }

			    while (r.Read())
				{
					// Rows are appended to the caller's lists, which are not cleared first, and
					// the two lists stay parallel: index i in each comes from the same row.
					picNames.Add(r.GetString(0));
					categoryIds.Add(r.GetInt32(1));
				}
			}

			return 0;
		}
      
        public string GetPictureLanguage(int pictureId)
        {
            string langShort;
            // Takes column 0 of the set row for this picture through ExecuteSql's out parameter.
            connector.ExecuteSql(string.Format("SELECT languages_short_id FROM tbl_picture_set WHERE picture_id = {0}", pictureId), 0, out langShort);
            return langShort;
        }

        /// <summary>
        /// True only when exactly the one-row result comes back. A found row with a NULL width or
        /// height gives -1 for that value, while a missing picture sets both to 0, so callers tell
        /// the cases apart by the return value.
        /// </summary>
        public bool GetPictureFormatData(int pictureId, out bool unsupported, out int width, out int height, out string extension, out string crc32)
        {
            object[] fields;
            if (1 == connector.ExecuteSql(string.Format("SELECT unsupported, width, height, datatyp, crc32 FROM tbl_picture WHERE id_picture = {0}", pictureId), out fields))
            {
                unsupported = ((fields[0] is sbyte) && ((sbyte)fields[0] == (sbyte)1));
                width = (fields[1] is int) ? (int)fields[1] : -1;
                height = (fields[2] is int) ? (int)fields[2] : -1;
                extension = fields[3] as string;
                crc32 = fields[4] as string;
                return true;
            }

            unsupported = false;
            width = 0;
            height = 0;
            extension = null;
            crc32 = null;
            
            return false;
        }

        /// <summary>
        /// Internal generic picture select (or gets pictures svg source)
        /// </summary>
        private int GetPicture(string sql, ref object obj, System.Data.Common.DbParameter parameter = null)
        {
            // Uses the plain reader when no parameter is given and the parameterised reader
            // otherwise. obj receives column 0 of the first row if there is one and otherwise
            // keeps the caller's initial value, which is why callers preset it. Returns the value
            // itself when it is an int, 0 for a row holding a non-int value or for no row, and -1
            // when no reader was obtained.
            using (DataReaderWrapper reader = parameter == null ? connector.ExecuteReader(sql) : connector.ExecuteReaderWithParam(sql, parameter))
            {
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        obj = reader.GetValue(0);
                        if (obj is Int32)
                            return (Int32)obj;
                    }
                    // A found non-int value, such as a name, and an empty result both return 0, so
                    // callers that need the value read obj instead.
                    return 0;//dont wanna exception
                }
                return -1;
            }
        }

        /// <summary>
        /// Inserts the picture row and then places it in a new set. Returns the new set id or -1,
        /// and pictureId is output in both cases.
        /// </summary>
        public int AddPictureAndPictureSet(string datatype, string name, int categoryId, string crc32, string lang, bool unsupported, int width, int height, out int pictureId)
        {
            pictureId = AddPicture(datatype, name, categoryId, crc32, unsupported, width, height);
            // AddPicture's id comes from the connector's returned index; zero or a negative value
            // is treated as a failed insert and no set row is created.
            if (pictureId <= 0)
            {
                return -1;
            }

            // -1 asks AddPictureToSet for a fresh set id; AddPictureToSet first looks for an
            // existing set row, which a freshly inserted picture does not have.
            return this.AddPictureToSet(-1, pictureId, lang);           
        }

        public bool UpdatePicturePreviewData(int pictureId, byte[] data)
        {
            string sql = string.Format(@"UPDATE tbl_picture SET
                         previewData = @data
                         WHERE id_picture = {0}", pictureId);

            // The bytes go in as @data; pictureId is reused as the ref result holder, and since it
            // is a by-value parameter the caller's variable is unchanged.
            return connector.ExecuteNonQueryWithParams(sql,
                new System.Data.Common.DbParameter[] { MySqlWrapper.CreateParameter("@data", data) }, ref pictureId);
        }

        public bool UpdatePictureLanguage(int pictureSetId, int pictureId, string newLanguage)
        {
            // Only the row matching both the set id and the picture id changes its language;
            // pictureId again serves as the ref result holder.
            return connector.ExecuteNonQueryWithParams(string.Format(@"UPDATE tbl_picture_set SET
                         languages_short_id = @lang
                         WHERE id_picture_set = {0}
                         AND picture_id = {1}", pictureSetId, pictureId),
                new System.Data.Common.DbParameter[] { MySqlWrapper.CreateParameter("@lang", newLanguage) }, ref pictureId);
        }

        /// <summary>
        /// AddPicture
        /// </summary>        
        /// <returns>(Added pic_id)</returns>
        public int AddPicture(string datatype, string name, int categoryId, string crc32, bool unsupported, int width, int height)
        {
            Int64 returnedIndex = 0;

            // Builds the VALUES list in the same order as the INSERT column list: user_id 1, three
            // parameter placeholders, width, height, category, version 1, unsupported as 0 or 1,
            // and the text null. For 640x480, category 3 and unsupported true it yields "1, @name,
            // @crc32, @datatyp, 640, 480, 3, 1, 1, null".
            var values = string.Join(", ", 
                                    1, 
                                    "@name", 
                                    "@crc32", 
                                    "@datatyp", 
                                    width, 
                                    height, 
                                    categoryId, 
                                    1, 
                                    Convert.ToInt32(unsupported), 
                                    nullAsString);

            // The connector writes the new row's index into returnedIndex by ref; that Int64 is
            // cast to int and returned as the picture id.
            connector.ExecuteNonQueryWithParams(
                                        string.Format(@"
                            INSERT INTO tbl_picture
                             (user_id,
                              name,
                              crc32,
                              datatyp,
                              width,
                              height,
                              category_id,
                              version,
                              unsupported,
                              created_on)
                             VALUES({0});", values),
                                        new System.Data.Common.DbParameter[]
                                            {
                                                MySqlWrapper.CreateParameter("@name", DatabaseHelper.EncodeString(name)),
                                                MySqlWrapper.CreateParameter("@crc32", crc32),
                                                MySqlWrapper.CreateParameter("@datatyp", datatype)
                                            },
                                        ref returnedIndex);
            return (int)returnedIndex;
        }

        /// <summary>
        /// The category is stored on each picture row, so every picture in the set is updated
        /// together; a set with no pictures returns true and no query runs.
        /// </summary>
        public bool UpdatePictureSetCategory(int newCategoryId, int pictureSetId)
        {
            var pictureIds = this.GetPictureIds(pictureSetId);
            if(pictureIds.Count == 0)
            {
                return true;
            }

            // The set's picture ids are joined by CommaSeperated into the IN list; the row count
            // goes into result42.
            return connector.ExecuteNonQuery(string.Format(
                                    "UPDATE tbl_picture SET category_id = {0} WHERE id_picture IN ({1});", newCategoryId, pictureIds.CommaSeperated()), ref result42);            
        }

        /// <summary>
        /// Updates the crc32 of a picture in DB
        /// </summary>
        public int UpdatePictureCRC(int pictureId, string crc32)
        {
            int result = 0;
            // The connector's bool result is mapped to 0 for success and -1 for failure; the id is
            // written inside quotes in this statement.
            return connector.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_picture SET crc32 = @crc32 WHERE id_picture = '{0}';", pictureId),
                new System.Data.Common.DbParameter[] { MySqlWrapper.CreateParameter("@crc32", crc32) }, ref result) ? 0 : -1;
        }

        public bool UpdatePictureName(int pictureSetId, string newName)
        {
            // Renames every language variant in the set at once; the new name is lowercased and
            // encoded, so "Dog" is stored as the encoded form of "dog".
            var pictureIds = this.GetPictureIds(pictureSetId);

            if (pictureIds.Count == 0)
            {
                // An empty set counts as success and no UPDATE is sent.
                return true;
            }

            return connector.ExecuteNonQueryWithParam(string.Format(
                                    "UPDATE tbl_picture SET name = @data WHERE id_picture IN ({0});",
                                    pictureIds.CommaSeperated()),
                                    MySqlWrapper.CreateParameter("@data", DatabaseHelper.EncodeString(newName.ToLower())),
                                    ref result42);
        }

        public int UpdatePictureSvg(int pictureId, string newSvg)
        {
            int result = 0;
            // Same 0/-1 mapping as UpdatePictureCRC, with the SVG text bound as @svg.
            return connector.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_picture SET svg = @svg WHERE id_picture = '{0}';", pictureId),
                new System.Data.Common.DbParameter[] { MySqlWrapper.CreateParameter("@svg", newSvg) }, ref result) ? 0 : -1;
        }

        public int UpdatePictureDimensions(int pictureId, int width, int height)
        {
            // The format arguments fill {0} to {2} in order, and the second argument is a label
            // naming this method; the connector's int result is passed through unchanged.
            return connector.ExecuteNonQueryFormat("UPDATE tbl_picture SET width = {0}, height = {1} WHERE id_picture = {2};", "UpdatePictureDimension()", null, width, height, pictureId);
        }

        public int GetPictureSetId(int pictureId)
        {
            // ExecuteScalar formats pictureId into the query; a missing row or a non-int value
            // gives -1, and AddPictureToSet treats only positive values as an existing set.
            var result = connector.ExecuteScalar("SELECT id_picture_set FROM tbl_picture_set WHERE picture_id = {0};", pictureId) as int?;
            return result.HasValue ? result.Value : -1;
        }


        public int GetPictureSetId(string name, int categoryId)
        {
            int pictureSetId = 0;
            // Unlike GetPictureId, this compares `name` directly, without LOWER, against the
            // encoded lowercased input, so it only matches names stored in that form.
            connector.ExecuteSql(string.Format(@"SELECT id_picture_set FROM
                                            tbl_picture_set
                                            WHERE picture_id IN
                                            (
	                                            SELECT id_picture FROM tbl_picture
	                                            WHERE name = @data
                                                AND category_id = {0}
                                            )", categoryId),
                                MySqlWrapper.CreateParameter("@data", DatabaseHelper.EncodeString(name.ToLower())),
                                0, out pictureSetId);
            return pictureSetId;
        }

        public int GetPictureSetIdByCRC(string crc)
        {
            object obj = null;
            // Uses GetPicture's return code: the set id when an int comes back, 0 when no set
            // matches and -1 when no reader was obtained.
            return GetPicture(@"SELECT id_picture_set FROM tbl_picture_set WHERE picture_id IN
                                                (
	                                                SELECT id_picture FROM tbl_picture WHERE crc32 = @crc
                                                );", ref obj, MySqlWrapper.CreateParameter("@crc", crc));
        }

        /// <summary>
        /// Succeeds only when exactly one set row matches the crc. If two pictures share the crc,
        /// or the picture is in two set rows, the second Read succeeds and both outputs become -1,
        /// the same as when there is no match.
        /// </summary>
        public void GetPictureIdsByCRC(string crc, out int pictureSetId, out int pictureId)
        {
            using (DataReaderWrapper reader = connector.ExecuteReaderWithParam(@"SELECT id_picture_set, picture_id FROM tbl_picture_set WHERE picture_id IN
                                                (
	                                                SELECT id_picture FROM tbl_picture WHERE crc32 = @crc
                                                );", MySqlWrapper.CreateParameter("@crc", crc)))
            {
                if (reader != null && reader.Read())
                {
                    // Convert.ToInt32 accepts whatever numeric type the reader hands back for
                    // these columns.
                    int setId = Convert.ToInt32(reader.GetValue(0));
                    int picId = Convert.ToInt32(reader.GetValue(1));
                    if (!reader.Read())
                    {
                        pictureSetId = setId;
                        pictureId = picId;
                        return;
                    }
                }
            }
            pictureId = pictureSetId = -1;
        }

        /// <summary>
        /// Appends picture ids and language codes in row order to the caller's lists, keeping them
        /// parallel; returns -1 with the lists untouched when no reader was obtained, and 0
        /// otherwise, including when the set is empty.
        /// </summary>
        public int GetPictureIdsAndLanguages(int pictureSetId, ref List<int> pictureIds, ref List<string> languagesShort)
        {
            string sql = string.Format("SELECT picture_id, languages_short_id FROM tbl_picture_set WHERE id_picture_set={0};", pictureSetId);
            using (DataReaderWrapper reader = connector.ExecuteReader(sql))
            {
                if (reader == null)
                {
                    return -1;
                }
                while (reader.Read())
                {
                    pictureIds.Add(reader.GetInt32(0));
                    languagesShort.Add(reader.GetString(1));
                }
            }
            return 0;
        }

        public Dictionary<string, int> GetAllPictureIdsAndCRCs()
        {
            List<object[]> fields;
            connector.ExecuteSql("SELECT crc32, id_picture FROM tbl_picture", out fields);

            Dictionary<string, int> crc2ids;
            try
            {
                // ToDictionary throws ArgumentException when a crc32 appears on two pictures; that
                // case is rethrown as a DuplicateEntries database exception.
                crc2ids = fields.ToDictionary(pair => (string)pair[0], pair => (int)pair[1]);
            }
            catch(ArgumentException)
            {
                throw new SFDatabaseException(SFDBExceptionType.DuplicateEntries, null);
            }

            return crc2ids;
        }

        public Dictionary<int, string> GetAllPictureSetIdsAndNames()
        {
            List<object[]> fields;
            connector.ExecuteSql(@"SELECT `id_picture_set`, `name`
                                    FROM
                                    tbl_picture
                                    INNER JOIN
                                    tbl_picture_set
                                    ON picture_id = id_picture
                                    GROUP BY id_picture_set ORDER BY lower(`name`);", out fields);

            // GROUP BY id_picture_set gives one name per set, so the keys are unique.
            return fields.ToDictionary(pair => (int)pair[0], pair => (string)pair[1]);
        }

        public Dictionary<int, Dictionary<int, string>> GetAllPictureIdsAndLanguages()
        {
            var ids2idsAndLangs = new Dictionary<int, Dictionary<int, string>>();

            List<object[]> fields;
            connector.ExecuteSql(@"SELECT id_picture_set, id_picture, languages_short_id
                                    FROM
                                    tbl_picture
                                    INNER JOIN
                                    tbl_picture_set
                                    ON id_picture = picture_id", out fields);

            // Builds a map from set id to (picture id to language), with one inner entry per
            // joined row.
            foreach (var field in fields)
            {
                var id_picture_set = (int)field[0];
                var id_picture = (int)field[1];
                var lang = (string)field[2];
                
                // The inner map is created the first time a set id is seen.
                if (!ids2idsAndLangs.ContainsKey(id_picture_set))
                {
                    ids2idsAndLangs.Add(id_picture_set, new Dictionary<int, string>());
                }

                // Dictionary.Add throws if the same picture id shows up twice for one set.
                ids2idsAndLangs[id_picture_set].Add(id_picture, lang);
            }

            return ids2idsAndLangs;
        }

        /// <summary>
        /// Adds picture to a new picture set if it is in none yet, returns the picture set id.
        /// </summary>        
        public int AddPictureSet(int pictureId, string langShort)
        {
            // -1 makes AddPictureToSet generate a new set id unless the picture already has one.
            return AddPictureToSet(-1, pictureId, langShort);
        }

        /// <summary>
        /// Add picture to set, if pictureSetId is positive number its used, else it will recieve a new picture set id. Set return value -1 on fail..
        /// </summary>
        public int AddPictureToSet(int pictureSetId, int pictureId, string langShort)
        {
            int result;
            // A picture already in a set keeps that set: its existing set id is returned and
            // nothing is inserted, even if a different pictureSetId was requested.
            if (pictureId > 0)
            {
                result = GetPictureSetId(pictureId);
                if (result > 0)
                {
                    return result;
                }
            }

            string sql;
            // Only a positive id is inserted explicitly; anything else lets the database assign
            // one. For pictureSetId 7 and picture 12 the row (7, 12, lang) is inserted and 7 is
            // returned.
            bool hasSetId = pictureSetId > 0;
            if (hasSetId)
            {
                sql = string.Format("INSERT INTO tbl_picture_set(id_picture_set, picture_id, languages_short_id, created_on) VALUES({0}, {1}, @lang, null);", pictureSetId, pictureId);
            }
            else
            {
                sql = string.Format("INSERT INTO tbl_picture_set(picture_id, languages_short_id, created_on) VALUES({0}, @lang, null);", pictureId);
            }

            Int64 returnedIndex = -1;
            // A failed insert returns -1; otherwise the method returns the explicit id or, for a
            // generated id, the index the connector wrote to returnedIndex.
            if (!connector.ExecuteNonQueryWithParams(sql, new System.Data.Common.DbParameter[] { MySqlWrapper.CreateParameter("@lang", langShort) }, ref returnedIndex))
                return -1;
            else if(hasSetId)
            {
                return pictureSetId;
            }
            else
            {
                return (int)returnedIndex;
            }
        }        

        public int UpdatePictureSetPictureId(int pictureSetId, int pictureId, string langShort)
        {
            int result = 0;
            // Points the set's row for one language at another picture; returns 0 on success and
            // -1 on failure.
            return connector.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_picture_set SET picture_id={0} WHERE id_picture_set={1} AND languages_short_id=@lang;", pictureId, pictureSetId),
                new System.Data.Common.DbParameter[] { MySqlWrapper.CreateParameter("@lang", langShort) }, ref result) ? 0 : -1;
        }

        #region Register Shared Pictures

        public string GetSharedPictureDirectory(Guid databaseId)
        {
            // The Guid is formatted into the quoted literal; a missing row or a non-string value
            // returns null.
            return connector.ExecuteScalar("SELECT sharedPictureDirectory FROM tbl_database_settings WHERE id_database = '{0}'", databaseId) as string;
        }

        /// <summary>
        /// Efficient getting crc32 from pictureFile table
        /// </summary>
        public string GetPictureFileCrc32(string fileName)
        {
            // The filename is encoded the same way as in RegisterPictureFile, so lookups match
            // stored values.
            return this.connector.ExecuteScalar("SELECT crc32 FROM tbl_picture_file WHERE filename = @filename",
                DatabaseHelper.GetAsParameterEncoded("@filename", fileName).GetArray()) as string;
        }

        /// <summary>
        /// Set or Update crc in picture file table
        /// </summary>
        public bool RegisterPictureFile(string fileName, string crc32)
        {
            int result = 0;

            // Tries an UPDATE first, and the connector's affected-row count goes into result; the
            // crc32 argument to string.Format fills no placeholder, so the SQL text is unchanged.
            bool ret = this.connector.ExecuteNonQueryWithParams(string.Format("UPDATE tbl_picture_file SET crc32 = @crc32 WHERE filename = @filename", crc32), 
                new System.Data.Common.DbParameter[] 
                    {
                        MySqlWrapper.GetAsParameter("@crc32", crc32), 
                        DatabaseHelper.GetAsParameterEncoded("@filename", fileName)
                    }, 
                    ref result);

            // INSERT runs only when the UPDATE succeeded but touched no rows. A new filename is
            // inserted, while one already stored is updated in place.
            if (ret && result == 0)
            {
                ret = this.connector.ExecuteNonQueryWithParams(string.Format("INSERT INTO tbl_picture_file(filename, crc32) VALUES(@filename, @crc32)", crc32),
                new System.Data.Common.DbParameter[] 
                    { 
                        MySqlWrapper.GetAsParameter("@crc32", crc32),
                        DatabaseHelper.GetAsParameterEncoded("@filename", fileName)
                    },
                    ref result);                
            }

            return ret;
        }
        #endregion Register Shared Pictures

        #region Remove From Database

        /// <summary>
        /// DeleteSinglePictureAndSet.
        /// </summary>
        /// <returns>-1 = failure, 0 = success, >1 = success & # of rows nuked within the database</returns>
        public int DeleteSinglePictureAndSet(int pictureId)
        {
            // Removes the picture's set row first, which also unlinks the set from documents and
            // relinks the remaining languages, and deletes the picture row only if that step
            // returned 0.
            if (0 != DeletePictureSetByPictureId(pictureId))
            {
                return -1;
            }

            return DeletePicture(pictureId);
        }

        public int DeletePicture(int pictureId)
        {
	        // Callers treat a return of 0 from ExecuteNonQueryFormat as success.
	        return this.connector.ExecuteNonQueryFormat("DELETE FROM tbl_picture WHERE id_picture={0}", "DeletePicture()", null, pictureId);
        }

        public bool DeletePictures(List<int> pictureIds)
        {
            // An empty list returns true without touching the database.
            if(pictureIds.Count == 0)
            {
                return true;
            }

            bool result = this.connector.ExecuteNonQuery(string.Format(
                    "DELETE FROM tbl_picture WHERE id_picture IN ({0})", pictureIds.CommaSeperated()), ref result42);

            if (result)
            {
                Console.WriteLine("Deleted {0} records from tbl_picture", this.result42);
            }
            return result;
        }

        /// <summary> 
        /// DeletePictureAndPictureSet
        /// </summary>        
        //DELETE tbl_picture_set & tbl_picture
        public bool DeletePictureAndPictureSet(int startPictureId)
        {
            //Lets get the ids and set id
            var picIds = new List<int>();
            var langShorts = new List<string>();
            // A picture that is in no set gives no list of pictures to delete, so the start
            // picture itself is only deleted when it belongs to a set.
            int setId = this.GetPictureSetId(startPictureId);

            this.GetPictureIdsAndLanguages(setId, ref picIds, ref langShorts);

            // The set's rows and its document links are removed before any picture row; the loop
            // stops at the first picture whose delete does not return 0.
            if (0 != DeletePictureSetById(setId))
            {
                return false;
            }

            foreach (var pictureId in picIds)
            {
                if (0 != DeletePicture(pictureId))
                {
                    return false;
                }
            }
            return true;
        }

        public int DeletePictureSetById(int pictureSetId)
        {
            // Document links for the set are removed first, and that call's result is not checked;
            // the returned code comes from the set delete.
            RemoveAPictureSetFromDocuments(pictureSetId);
            return this.connector.ExecuteNonQueryFormat("DELETE FROM tbl_picture_set WHERE id_picture_set={0}", "DeletePictureSetById()", null, pictureSetId);
        }

        public bool DeletePictureSets(List<int> pictureSetIds)
        {
            if (pictureSetIds.Count == 0)
            {
                return true;
            }

            // Unlike DeletePictureSetById, this removes only set rows and does not remove document
            // links.
            bool result = this.connector.ExecuteNonQuery(string.Format(
                    "DELETE FROM tbl_picture_set WHERE id_picture_set IN ({0})", pictureSetIds.CommaSeperated()), ref result42);

            if (result)
            {
                Console.WriteLine("Deleted {0} records from tbl_picture_set", this.result42);
            }

            return result;
        }

        public int DeletePictureSetByPictureId(int pictureId)
        {
            // Resolves the set and collects its pictures before anything is deleted, because that
            // information is gone after the delete.
            int pictureSetId = GetPictureSetId(pictureId);
            var pictureIds = new List<int>();
            var langShorts = new List<string>();
            GetPictureIdsAndLanguages(pictureSetId, ref pictureIds, ref langShorts);

            // The set outlives this picture when it has other pictures: two or more rows, or one
            // row holding a different picture. Set 5 with pictures 10 and 11 gives true when
            // deleting 10.
            bool isMultiLanguageSet = pictureIds.Count > 1 || (pictureIds.Count == 1 && pictureIds[0] != pictureId);

            List<int> documentIds = null;
            if (isMultiLanguageSet)
            {
                // The linked documents are captured before the unlink, so the surviving set can be
                // relinked to them afterwards.
                documentIds = GetDocumentIdsByPictureSet(pictureSetId, null);
            }
            
            // All document links for the whole set are removed, not just those for this picture's
            // language.
            RemoveAPictureSetFromDocuments(pictureSetId);
            int returnCode = this.connector.ExecuteNonQueryFormat("DELETE FROM tbl_picture_set WHERE picture_id={0}", "DeletePictureSetByPictureId()", null, pictureId);

            if (isMultiLanguageSet)
            {
                // With set 5 linked to documents 100 and 101, an insert is queued for each
                // still-existing document, and the script run restores both links for the
                // remaining languages.
                PrepareAddPictureSetToDocuments(documentIds, pictureSetId);
                this.connector.RunPreparedCommandScript();
            }
            return returnCode;
        }

        /// <summary>
        /// A null tree returns every document linked to the set; otherwise only documents in that
        /// tree, with the enum value written as an int.
        /// </summary>
        public List<int> GetDocumentIdsByPictureSet(int pictureSetId, DocumentTree? tree)
        {
            var documentIds = new List<int>();
            var sql = new StringBuilder();
            sql.AppendFormat("SELECT document_id FROM tbl_document_has_picture_set WHERE picture_set_id = {0}", pictureSetId);
            if (tree.HasValue)
            {
                sql.AppendFormat(" AND document_id IN (SELECT id_document FROM tbl_document WHERE tree = {0})", (int)tree.Value);
            }
            this.connector.ExecuteSql(sql.ToString(), 0, ref documentIds);
            return documentIds;
        }

        public List<int> GetPictureSetIdsByDocument(int documentId)
        {
            var pictureSetIds = new List<int>();
            this.connector.ExecuteSql(string.Format("SELECT picture_set_id FROM tbl_document_has_picture_set WHERE document_id = {0};", 
                documentId), 0, ref pictureSetIds);
            return pictureSetIds;
        }

        public Dictionary<string, int> GetCRCsAndPictureSetIdsByDocument(int documentId, string langshort)
        {            
            var result = new Dictionary<string, int>();
            // Matches the requested language or 'uni' through an implicit three-table join.
            using (DataReaderWrapper reader = connector.ExecuteReaderWithParam(string.Format(@"select crc32, picture_set_id from tbl_document_has_picture_set,
                                        tbl_picture_set,
                                        tbl_picture
                                        where document_id = {0}
                                        and id_picture_set = picture_set_id
                                        and (languages_short_id = @lang or languages_short_id = 'uni')
                                        and id_picture = picture_id;", documentId), MySqlWrapper.CreateParameter("@lang", langshort)))
            {
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        // Keys are crc32 values, and Add throws if one crc32 comes back on two
                        // matching rows.
                        result.Add((string)reader.GetValue(0), (int)reader.GetValue(1));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Select all unique set ids
        /// </summary>
		public List<int> GetPictureSetIDs()
        {
            List<int> setIds = new List<int>();
            connector.ExecuteSql("SELECT DISTINCT id_picture_set FROM tbl_picture_set;", 0, ref setIds);
            return setIds;
        }

        /// <summary>
        /// Returns 0 without inserting when the link already exists, -1 when
        /// GetPictureNameByPictureSet returns "" (no picture for the set), and otherwise the
        /// insert's result code.
        /// </summary>
        public int AddPictureSetToDocument(int pictureSetId, int documentId)
        {
            if (this.GetPictureSetIdsByDocument(documentId).Contains(pictureSetId))
            {
                return 0;
            }

            if (this.GetPictureNameByPictureSet(pictureSetId) == string.Empty)
            {
                //No such picture /PictureSet
                return -1;
            }

            return connector.ExecuteNonQueryFormat("INSERT INTO tbl_document_has_picture_set(picture_set_id, document_id, created_on) VALUES({0}, {1}, null);", "AddPictureSetToDocument()", null, pictureSetId, documentId);
        }

        /// <summary>
        /// For updating picture sets.
        /// </summary>
        public HashSet<int> PrepareAddPictureSetToDocuments(List<int> documentIds, int pictureSetId)
        {
            // Keeps only ids that exist in tbl_document and are not yet linked to the set, and
            // queues one insert per kept id; nothing runs until RunPreparedCommandScript. For
            // [100, 101, 102], where 102 is gone and 101 is already linked, only 100 is queued and
            // {100} is returned.
            HashSet<int> outValidDocuments = new HashSet<int>();
            if (documentIds.Count > 0)
            {
                using (var reader = connector.ExecuteReader(string.Format(@"SELECT id_document FROM tbl_document
                            WHERE id_document IN ({0})
                            AND id_document NOT IN
                            (SELECT document_id FROM tbl_document_has_picture_set WHERE picture_set_id = {1})",
                                                    string.Join(", ", documentIds.ToArray()), pictureSetId)))
                {
                    if (reader == null)
                    {
                        // A null reader returns null rather than an empty set, so callers must
                        // handle both.
                        return null;
                    }
                    while (reader.Read())
                    {
                        //This is for all KartoteksDocuments and GapDocuments, but only where the picturesets arent in
                        int id = reader.GetInt32(0);
                        outValidDocuments.Add(id);
                        connector.PrepareCommandScript(@"INSERT INTO tbl_document_has_picture_set(document_id, picture_set_id, created_on)
                                                    VALUES({0}, {1}, null);", id, pictureSetId);
                    }
                }
            }
            return outValidDocuments;
        }

        /// <summary>
        /// For updating document -> pict sets - Checks that they don't already exist, adds new and keeps old if new ones were found
        /// </summary>
        public void PrepareAddPictureSetsToADocument(int documentId, List<int> pictureSetIds)
        {
            // Except yields the distinct requested set ids that are not already linked; inserts
            // are only queued, and the caller must run the script. New [3, 4, 4] with old [4]
            // queues only 3.
            var oldIds = this.GetPictureSetIdsByDocument(documentId);
            var intersect = pictureSetIds.Except(oldIds);

            foreach (var id in intersect)
            {
                connector.PrepareCommandScript(@"INSERT INTO tbl_document_has_picture_set(picture_set_id, document_id, created_on) VALUES({0}, {1}, null);",
                    id, documentId);
            }
        }

        public bool RemovePictureSetsFromADocument(int documentId)
        {
            // True only when the connector returns 0.
            return 0 == connector.ExecuteNonQueryFormat("DELETE FROM tbl_document_has_picture_set WHERE document_id = {0};", "RemovePictureSetsFromADocument()", null, documentId);
        }

        /// <summary>
        /// Removes from all docs
        /// </summary>
        public int RemoveAPictureSetFromDocuments(int pictureSetId)
        {
            // Unlinks the set from every document; DeletePictureSetById and
            // DeletePictureSetByPictureId call it before deleting set rows.
            return connector.ExecuteNonQueryFormat("DELETE FROM tbl_document_has_picture_set WHERE picture_set_id = {0};", "RemoveAPictureSetFromDocuments()", null, pictureSetId);
        }

        public int RemoveAPictureSetFromADocument(int pictureSetId, int documentId)
        {
            return connector.ExecuteNonQueryFormat("DELETE FROM tbl_document_has_picture_set WHERE document_id = {0} AND picture_set_id = {1};", "RemoveAPictureSetFromADocument()", null, documentId, pictureSetId);
        }

        /// <summary>
        /// Remove from one document picture sets not present in pictureSetIdsToKeep parameter
        /// </summary>
        public bool RemovePictureSetsFromADocument(List<int> pictureSetIdsToKeep, int documentId)
        {
            // An empty keep-list falls back to removing every link of the document.
            if (pictureSetIdsToKeep.Count == 0)
            {
                return RemovePictureSetsFromADocument(documentId);
            }

            // Keep-list [3, 8] is joined as "3, 8", and every other set linked to the document is
            // removed; true only when the connector returns 0.
            return 0 == connector.ExecuteNonQueryFormat("DELETE FROM tbl_document_has_picture_set WHERE document_id = {0} AND picture_set_id NOT IN ({1});", "RemovePictureSetsFromADocument()", null, documentId, string.Join(", ", pictureSetIdsToKeep.ToArray()));
        }
        #endregion Remove From Database
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Ninject;
using Ninject.Modules;

namespace SingleFeeder
{
    public partial class DatabaseCommands: NinjectModule,
        IDatabaseCommands, IInitializable, IDatabaseConnector
    {
        private const string ErrReaderOpen = "There is already an open DataReader associated with this Connection which must be closed first.";
        private const string ErrFatal = "Fatal error encountered during command execution.";
        private const int SleepAndRetryTime = 100;
        private const int ErrReaderOpenTries = 999;
        private const int ErrFatalRetries = 3;
        public const string nullAsString = "null";
        public const string colCreatedOn = "created_on";
        private const PrepareCommandOption singleCommandOption = PrepareCommandOption.Close | PrepareCommandOption.Open;
        private const int bulkCommandLimit = 300;
        private MySqlWrapper _mySqlWrapper;
        public MySqlWrapper DbWrapper
        {
            get
            {
                if (_mySqlWrapper == null)
                {
                    _mySqlWrapper = new MySqlWrapper(OpenConnection, ResetConnection);
                }
                return _mySqlWrapper;
            }
        }
        private WriteTranslationCommands writeTranslation;
        private ReadTranslationCommands readTranslation;
        private TranslationRelationshipCommands transRel;
        private FrameMakerCommands mif;
        private DOCXCommands docx;
        private DOCXCommandsShared docxShared;
        private PPTXCommands pptx;
        private IDMLCommands idml;
        private XLIFFCommands xliff;
        private PictureCommands pic;
        private ReadDatabaseNodeCommands nodes;
        private ParagraphCommands para;
        private StatusCommands statusCmd;
        private TimeCommands time;
        private LanguageCommands lang;
        private CategoryCommands cat;
        private CleanUpCommands clean;
        private StatisticCommandsShared statisticCom;
        private VariableCommands variableCom;
        private LargeFileCommands large;
        private OtherSharedCommands otherCmd;
        private Guid databaseId;
        private string baseLanguageShort;
        private string baseLanguageLong;
        private UpdateSpansXRefTextDelegate updateSpansXRefText;
        private string processOutput;
        private string processError;
        private bool createScriptError = false;

        public override void Load()
        {
            Bind<IDatabaseCommands>().To<DatabaseCommands>().InSingletonScope();
        }

        public void overrideInitialize(IHelperFunctions helper, IConfigManager cfgmgt)
        {
            helperFunc = helper;
            cfgManager = cfgmgt;
            getConnectionString();
        }

        public void Initialize()
        {
            helperFunc = SF_Resolver.Resolve<IHelperFunctions>();
            cfgManager = SF_Resolver.Resolve<IConfigManager>();

            getConnectionString();

            OpenConnection();
            writeTranslation = new WriteTranslationCommands(this);
            transRel = new TranslationRelationshipCommands(this);
            readTranslation = new ReadTranslationCommands(this, transRel);
            mif = new FrameMakerCommands(this);
            docx = new DOCXCommands(this);
            docxShared = new DOCXCommandsShared(this);
            pptx = new PPTXCommands(this);
            idml = new IDMLCommands(this);
            xliff = new XLIFFCommands(this);
            pic = new PictureCommands(this);
            nodes = new ReadDatabaseNodeCommands(this);
            para = new ParagraphCommands(this);
            statusCmd = new StatusCommands(this, readTranslation);
            time = new TimeCommands(this);
            lang = new LanguageCommands(this, statusCmd);
            cat = new CategoryCommands(this);
            clean = new CleanUpCommands(this, readTranslation, writeTranslation, transRel, statusCmd, pic);
            otherCmd = new OtherSharedCommands(this);
            statisticCom = new StatisticCommandsShared(this);
            variableCom = new VariableCommands(this);
        }

        public int OpenConnection()
        {
            DbConnection conn;
            return OpenConnection(out conn);
        }

        public int OpenConnection(out DbConnection connection)
        {
            if (dbConnection == null || dbConnection.State == System.Data.ConnectionState.Closed)
            {
                try
                {
                    if (String.IsNullOrEmpty(connectionString))
                    {
                        getConnectionString();
                    }

                    dbConnection = MySqlWrapper.CreateConnection(connectionString);
                    dbConnection.Open();
                    connection = dbConnection;
                    return +1;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SingleFeeder: Datenbankproblem: " + e.Message + e.StackTrace);
                    if (dbConnection == null)
                    {
                        connection = null;
                        return -1;
                    }
                }
            }
            else if (dbConnection != null || dbConnection.State == System.Data.ConnectionState.Open)
            {
                connection = dbConnection;
                return +1;
            }
            if (dbConnection.State == System.Data.ConnectionState.Broken)
            {
                throw new Exception("OpenConnection(): Connection is Broken");
            }
            else if (dbConnection.State == System.Data.ConnectionState.Connecting)
            {
                throw new Exception("OpenConnection(): Connection is Connecting");
            }
            else if (dbConnection.State == System.Data.ConnectionState.Executing)
            {
                throw new Exception("OpenConnection(): Connection is Executing");
            }
            else if (dbConnection.State == System.Data.ConnectionState.Fetching)
            {
                throw new Exception("OpenConnection(): Connection is Fetching");
            }
            connection = dbConnection;
            return -1;
        }

        public Guid GetDatabaseId(bool queryAnyway = false)
        {
            if (queryAnyway || databaseId == Guid.Empty)
            {
                ApplyDatabaseSettings();
            }
            return databaseId;
        }

        public string GetBaseLanguageShort()
        {
            return baseLanguageShort;
        }

        public string GetBaseLanguageLong()
        {
            return baseLanguageLong;
        }

        private void ApplyDatabaseSettings()
        {
            if (CanApplyDatabaseSettings())
            {
                otherCmd.GetFromSettings(out databaseId, out baseLanguageShort, out baseLanguageLong);

                large = new LargeFileCommands(this, databaseId);
            }
        }

        private void ApplyDatabaseId()
        {
            if (CanApplyDatabaseSettings())
            {
                databaseId = otherCmd.GetDatabaseIdFromSettings();

                large = new LargeFileCommands(this, databaseId);
            }
        }

        private bool CanApplyDatabaseSettings()
        {
            if (dbConnection == null || dbConnection.State != System.Data.ConnectionState.Open)
            {
                return false;
            }
            if (ExecuteScalar("SHOW TABLES LIKE 'tbl_database_settings'") == null)
            {
                databaseId = Guid.Empty;
                return false;
            }
            return true;
        }

        public int ResetConnection()
        {
            DbConnection conn;
            return ResetConnection(out conn);
        }

        public int ResetConnection(out DbConnection connection)
        {
            CloseConnection();
            databaseId = Guid.Empty;
            return OpenConnection(out connection);
        }

        public bool HasConnectionStringChanged()
        {
            if (cfgManager.GetIsRedirect())
            {
                cfgManager.Reload();
            }
            string previousConnectionString = connectionString;
            getConnectionString();
            return previousConnectionString != connectionString;
        }

        public void CloseConnection()
        {
            if (dbConnection != null && dbConnection.State == System.Data.ConnectionState.Open)
            {
                dbConnection.Close();
            }
            connectionString = null;
        }

        public PrepareCommandOption GetPrepareCommandOption(int countTotal, int count, bool withTimestamp = false)
        {
            PrepareCommandOption result;
            if (countTotal == 1)
            {
                result = singleCommandOption;
            }
            else if (count == 1)
            {
                result = PrepareCommandOption.Open;
            }
            else if (count == countTotal)
            {
                result = PrepareCommandOption.Close;
            }
            else
            {
                result = PrepareCommandOption.Continue;
            }
            if (withTimestamp)
            {
                result |= PrepareCommandOption.WithTimestamp;
            }
            return result;
        }

        public DataReaderWrapper ExecuteReader(string command)
        {
            return ExecuteReaderWithParams(command, null);
        }

        public DataReaderWrapper ExecuteReaderWithParam(string command, DbParameter param)
        {
            return ExecuteReaderWithParams(command, new DbParameter[] { param });
        }

        public DataReaderWrapper ExecuteReaderWithParams(string command, DbParameter[] @params)
        {
            return DbWrapper.ExecuteReaderWithParams(command, @params);
        }

        public bool ExecuteNonQuery(string command, ref int result)
        {
            return ExecuteNonQueryWithParams(command, null, ref result);
        }

        public bool ExecuteNonQuery(string command, ref long insertedId)
        {
            return ExecuteNonQueryWithParams(command, null, ref insertedId);
        }

        public bool ExecuteNonQuery(string command, ref int result, ref long insertedId)
        {
            return ExecuteNonQueryWithParams(command, null, ref result, ref insertedId);
        }

        public bool ExecuteNonQueryWithParam(string command, DbParameter param, ref long insertedId)
        {
            return ExecuteNonQueryWithParams(command, new DbParameter[] {param}, ref insertedId);
        }

        public bool ExecuteNonQueryWithParam(string command, DbParameter param, ref int result, ref long insertedId)
        {
            return ExecuteNonQueryWithParams(command, new DbParameter[] { param }, ref result, ref insertedId);
        }

        public bool ExecuteNonQueryWithParam(string command, DbParameter param, ref int result)
        {
            return ExecuteNonQueryWithParams(command, new DbParameter[] { param }, ref result);
        }

        public bool ExecuteNonQueryWithParams(string command, DbParameter[] @params, ref long insertedId)
        {
            int result = 0;
            return ExecuteNonQueryWithParams(command, @params, ref result, ref insertedId);
        }

        public bool ExecuteNonQueryWithParams(string command, DbParameter[] @params, ref int result)
        {
            long insertedId = 0;
            return ExecuteNonQueryWithParams(command, @params, ref result, ref insertedId);
        }

        public bool ExecuteNonQueryWithParams(string command, DbParameter[] @params, ref int result, ref long insertedId)
        {
            return DbWrapper.ExecuteNonQueryWithParams(command, @params, ref result, ref insertedId);
        }

        public DialogResult MessageBoxShow(string message, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
            MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly)
        {
            return MessageBox.Show(message, caption, buttons, icon, defaultButton, options);
        }

        public int ExecuteNonQueryFormat(string sql, string caller, byte[] data, params object[] values)
        {
            int result = 0;
            sql = String.Format(sql, values);
            DbParameter[] dbParams = null;
            if (data != null)
            {
                dbParams = new DbParameter[] {
                                MySqlWrapper.CreateParameter("@data", data) };
            }
            if (!ExecuteNonQueryWithParams(sql, dbParams, ref result))
            {
                MessageBoxShow(String.Format("{0}: Error in Query {1}", caller, sql));
                return -1;
            }
            return 0;
        }

        internal bool ExecuteStoredProcedure(string name, ref List<DbParameter> @params)
        {
            return DbWrapper.ExecuteStoredProcedure(name, ref @params);
        }

        public object ExecuteScalar(string commandFormat, params object[] values)
        {
            return ExecuteScalar(String.Format(commandFormat, values));
        }

        public object ExecuteScalar(string command, DbParameter[] @params = null)
        {
            return DbWrapper.ExecuteScalar(command, @params);
        }

        /// <param name="tableName">write tbl_</param>
        internal bool InsertDictionary(string tableName, string keyColumn, string entryColumn,
            Dictionary<string, string[]> dict)
        {
            string mySqlVals = "(@dictKey{0}, @dictEntry{1})";
            List<string> stmts = new List<string>();
            List<DbParameter> @params = new List<DbParameter>();
            StringBuilder sqlAccum = new StringBuilder();
            sqlAccum.AppendFormat("INSERT INTO {0}\r\n" +
                                    "                                    ({1}, {2})\r\n" +
                                    "                                    VALUES",
                                    tableName, keyColumn, entryColumn);
            for (int key = 0; key < dict.Keys.Count; key++)
            {
                string word = dict.Keys.ElementAt(key);
                @params.Add(MySqlWrapper.CreateParameter("@dictKey" + key, word));
                for (int entry = 0; entry < dict[word].Length; entry++)
                {
                    string def = dict[word][entry];
                    int keyNum = key * 10000 + entry;
                    @params.Add(MySqlWrapper.CreateParameter("@dictEntry" + keyNum, def));
                    stmts.Add(
                        String.Format(
                            mySqlVals, key, keyNum));
                }
            }
            sqlAccum.Append(
                String.Join(",\r\n", stmts.ToArray())
            );
            sqlAccum.Append(";");
            int result = 42;
            return ExecuteNonQueryWithParams(sqlAccum.ToString(), @params.ToArray(), ref result);
        }

        /// <summary>
        /// <para>Gibt Ergebnis von Tabellen-Abfrage als Array von Objekten zurück.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format. Wenn das Statement mehr als einen Datensatz zurückgibt, wird nur der erste Datensatz berücksichtigt.</param>
        /// <param name="values">Reihenfolge des Abfrage-Ergebnisse als Array von Objekten. 
        ///    Wenn der Abfrage nichts zurückgibt, wird "null" zurückgegeben. Wenn ein 
        ///    Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, out object[] values)
        {
            values = null;
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {
                    // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    if (dataReader.Read())
                    {
                        values = new object[dataReader.FieldCount];
                        dataReader.GetValues(values);
                    }
                    else
                    {
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Gibt Ergebnis von Tabellen-Abfrage als Liste von Objekten zurück.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="values">Angefordertes Abfrage-Ergebnis als Listen von Objekt-Arrays. 
        ///    Wenn die Abfrage fehlschlägt oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, out List<object[]> values)
        {
            values = new List<object[]>();
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {
                    // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    while (dataReader.Read())
                    {
                        object[] record = new object[dataReader.FieldCount];
                        dataReader.GetValues(record);
                        values.Add(record);
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Gibt Ergebnis von Tabellen-Abfrage zurück wie von KommandoText bestimmt.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index. 
        ///    Wenn das Abfrage-Ergebnis keine zugewiesenen Werte hat (zB, null), wird <c>0</c> zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als Ganzzahl. 
        ///    Wenn die Abfrage fehlschlägt oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, int returnNum, out int result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {   // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        result = -1;
                        return -1;
                    }
                    if (dataReader.Read() && !dataReader.IsDBNull(returnNum))
                    {
                        result = dataReader.GetInt32(returnNum);
                    }
                    else
                    {
                        result = -1;
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            result = -1;
            return -1;
        }

        /// <summary>
        /// <para>Gibt Wert aus Tabellen-Zelle mit angegebenen SELECT-Statement zurück.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index, 
        ///    also das Abfrage-Ergebnis des Textwertes mit dem angegebenen Index. 
        ///    Hat das Abfrage-Ergebnis keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), 
        ///    wird <c>-1</c> zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als Textwert. 
        ///    Wenn die Abfrage fehlschlägt oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, int returnNum, out string result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {   // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        result = null;
                        return -1;
                    }
                    if (dataReader.Read() && !dataReader.IsDBNull(returnNum))
                    {
                        result = dataReader.GetString(returnNum);
                    }
                    else
                    {
                        result = null;
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            result = "";
            return -1;
        }

        /// <summary>
        /// <para>Fügt Tabellen-Zellen-Inhalte einer Abfrage zur einer Liste von Ganzzahlen hinzu.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index, 
        ///    also die Abfrage-Ergebnisse mit dem angegebenen Index, werden als Ganzzahl 
        ///    zur Liste hinzugefügt, wenn die Abfrageergebnisse nicht null sind. Hat das Abfrage-Ergebnis 
        ///    keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), wird <c>-1</c> 
        ///    zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als eine Liste von Ganzzahlen, wird 
        ///    medr das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Wenn die Abfrage fehlschlägt 
        ///    oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, int returnNum, ref List<int> result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {
                    // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(returnNum))
                        {
                            result.Add(dataReader.GetInt32(returnNum));
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Fügt Tabellen-Zellen-Inhalte einer Abfrage zur einer Liste von Textwerten hinzu.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="retunNums">Die zeilenweise Liste von mehrspaltigen SELECT-Spalten-Zahlen mit 
        ///    dem von 0 weiterzählenden Index, also den zugehörigen Abfrage-Ergebnissen des Textwertes, 
        ///    die als Text zur Liste hinzugefügt werden, wenn die Abfrageergebnisse nicht null sind. 
        ///    Hat das Abfrage-Ergebnis keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), 
        ///    wird <c>-1</c> zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als eine Liste von Textwerten, wird 
        ///    medr das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Wenn die Abfrage fehlschlägt 
        ///    oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, int[] retunNums, ref List<string> result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {   // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    while (dataReader.Read())
                    {
                        foreach (int returnNum in retunNums)
                        {
                            if (!dataReader.IsDBNull(returnNum))
                            {
                                result.Add(dataReader.GetString(returnNum));
                            }
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Fügt Tabellen-Zellen-Inhalte einer Abfrage mit ihren Spaltennamen zu einem Wörterbuch hinzu.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="returnNums">Die zeilenweise Liste von mehrspaltigen SELECT-Spalten-Zahlen mit 
        ///    dem von 0 weiterzählenden Index, deren Abfrage-Ergebnisse mitsamt der Spalten-Namen in den 
        ///    <paramref name="result"/> übertragen werden, wenn die Abfrageergebnisse nicht null sind. 
        ///    Hat das Abfrage-Ergebnis keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), 
        ///    wird <c>-1</c> zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als Wörterbuch von Spaltenname und Wert, wird 
        ///    medr das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Wenn die Abfrage fehlschlägt 
        ///    oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, int[] returnNums, ref Dictionary<string, object> result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {   // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    DataTable schema = dataReader.GetSchemaTable();
                    while (dataReader.Read())
                    {
                        foreach (int returnNum in returnNums)
                        {
                            if (!dataReader.IsDBNull(returnNum))
                            {
                                result[schema.Rows[returnNum]["ColumnName"].ToString()] =
                                    dataReader.GetValue(returnNum);
                            }
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Fügt Tabellen-Zellen-Inhalte einer Abfrage zur einer Liste von Textwerten hinzu.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index, 
        ///    also die Abfrage-Ergebnisse des Textwertes mit dem angegebenen Index, wird als Text 
        ///    zur Liste hinzugefügt, wenn die Abfrageergebnisse nicht null sind. Hat das Abfrage-Ergebnis 
        ///    keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), wird <c>-1</c> 
        ///    zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als eine Liste von Textwerten, wird 
        ///    medr das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Wenn die Abfrage fehlschlägt 
        ///    oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, int returnNum,
            ref List<string> result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {
                    // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(returnNum))
                        {
                            result.Add(dataReader.GetString(returnNum));
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Gibt den Binärinhalt einer Tabellen-Zelle als Speicher-Strom zurück.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index, 
        ///    also das Abfrage-Ergebnis mit dem angegebenen Index, wird im <paramref name="result"/> 
        ///    Strom bereitgestellt, wenn das Abfrageergebnis nicht null ist. Hat das Abfrage-Ergebnis 
        ///    keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), wird <c>-1</c> 
        ///    zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis im Format eines geöffneten Speicher-Stroms, 
        ///    wenn das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Wenn die Abfrage fehlschlägt 
        ///    oder Fehler auftritt, wird <c>-1</c> zurückgegeben. Ist das Resultat NULL oder keine Bytefolge, 
        ///    bleibt <paramref name="result"/> ein NULL-Referenz-Wert.</param>
        public int ExecuteSql(string sql, int returnNum,
            out MemoryStream result)
        {
            result = null;
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReader(sql))
                {
                    // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    if (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(returnNum))
                        {
                            object obj = dataReader.GetValue(returnNum);
                            if (obj is byte[])
                            {
                                result = new MemoryStream((byte[])obj);
                            }
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Fügt Tabellen-Zellen-Inhalte einer parametrisierten Abfrage zur einer Liste von Ganzzahlen hinzu.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="parameter">Der DbParameter der Abfrage</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index, 
        ///    also die Abfrage-Ergebnisse des parametrisierten und angeforderten Wertes (<paramref name="returnNum"/>), 
        ///    die im <paramref name="result"/> hinzugefügt werden, wenn die Abfrageergebnisse nicht null sind. 
        ///    Hat das Abfrage-Ergebnis keine solche Spalte mit dem gegebenen Index (Result[returnNum] outofrange), wird <c>-1</c> 
        ///    zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnise als eine Liste von Ganzzahlen, wird 
        ///    medr das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Wenn die Abfrage fehlschlägt 
        ///    oder Fehler auftritt, wird <c>-1</c> zurückgegeben.</param>
        public int ExecuteSql(string sql, DbParameter parameter, int returnNum, ref List<int> result)
        {
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReaderWithParam(sql, parameter))
                {   // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(returnNum))
                        {
                            result.Add(dataReader.GetInt32(returnNum));
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Gibt eine Ganzzahl aus einer parametrisierten Abfrage zurück.</para>
        /// </summary>
        /// <param name="sql">Das Abfrage-Statement im SQL-Format.</param>
        /// <param name="parameter">Der DbParameter der Abfrage</param>
        /// <param name="returnNum">Der SELECT-Spalten-Index mit dem von 0 weiterzählenden Index, 
        ///    also das Abfrage-Ergebnis des parametrisierten und angeforderten Wertes (<paramref name="returnNum"/>), 
        ///    das im <paramref name="result"/> abgelegt wird, wenn das Abfrageergebnis nicht null ist. 
        ///    Hat das Abfrage-Ergebnis keine solche Spalte mit dem gegebenen Index, wird <c>-1</c> 
        ///    zurückgegeben.</param>
        /// <param name="result">Angefordertes Abfrage-Ergebnis als einzelne Ganzzahl, wird 
        ///    medr das SELECT-Abfrage-Ergebnis vom returnNum nicht NULL ist. Sonst, oder wenn die Abfrage 
        ///    fehlschlägt, bleibt es <c>-1</c>.</param>
        public int ExecuteSql(string sql, DbParameter parameter, int returnNum,
                              out int result)
        {
            result = -1;
            try
            {
                using (DataReaderWrapper dataReader = ExecuteReaderWithParam(sql, parameter))
                {   // Schleife durch DatenReader
                    if (dataReader == null)
                    {
                        MessageBoxShow("Error in SQL: " + sql);
                        return -1;
                    }
                    if (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(returnNum))
                            result = dataReader.GetInt32(returnNum);
                    }
                    else
                    {
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// <para>Führt einen SQL-Befehl ohne Ergebnismenge aus.</para>
        /// </summary>
        /// <param name="sql">Der auszuführende Tabellen-Zellen-Schreib-Befehl im SQL-Format.</param>
        public int ExecuteSql(string sql)
        {
            try
            {
                int result = -1;
                if (ExecuteNonQuery(sql, ref result))
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in SQL: {0}\r\n{1}", sql, ex);
                MessageBoxShow("Error in SQL: " + sql +
                    "        MESSAGE:       " + ex.Message);
            }
            return -1;
        }

        public void PrepareCommandScript(string commandFormat, params object[] args)
        {
            commandScriptBuilder.AppendFormat(commandFormat, args);
        }
    }
}

// Stands in for the missing MySqlWrapper: the MySql.Data (8.0.31) access under DatabaseCommands
// and the static helpers that the shared commands use with their own connections.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace SingleFeeder
{
    /// <summary>Opens (or reopens) the connection of the caller and hands it out.</summary>
    public delegate int ConnectionDelegate(out DbConnection connection);

    /// <summary>
    /// Runs SQL for a caller that owns the connection. The instance methods fetch a connection
    /// through the two delegates, and each command is tried once more on a reset connection if the
    /// link drops. The static helpers build connection strings, connections, commands and
    /// parameters for callers that manage their own connections.
    /// </summary>
    public class MySqlWrapper
    {
        /// <summary>
        /// Called before every command to get the connection. A negative return value or a null
        /// connection makes PrepareCommand throw.
        /// </summary>
        private readonly ConnectionDelegate openConnection;
        /// <summary>
        /// Called only on the second attempt, after the connection was lost.
        /// </summary>
        private readonly ConnectionDelegate resetConnection;

        public MySqlWrapper(ConnectionDelegate openConnection, ConnectionDelegate resetConnection)
        {
            this.openConnection = openConnection;
            this.resetConnection = resetConnection;
        }

        #region static helpers

        /// <summary>
        /// If database is null it becomes an empty string. The port is set only when it parses as
        /// an unsigned integer: "3307" sets Port to 3307, while "abc", an empty string or null
        /// leaves the builder's default port.
        /// </summary>
        public static string BuildConnectionString(string server, string port, string user, string password, string database)
        {
            var builder = new MySqlConnectionStringBuilder
            {
                Server = server,
                UserID = user,
                Password = password,
                Database = database ?? string.Empty,
                CharacterSet = "utf8",
                SslMode = MySqlSslMode.None,
                AllowUserVariables = true,
                AllowLoadLocalInfile = false
            };
            uint portNumber;
            if (uint.TryParse(port, out portNumber))
            {
                builder.Port = portNumber;
            }
            return builder.ConnectionString;
        }

        public static DbConnection CreateConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);
        }

        public static DbCommand CreateCommand(string commandText, DbConnection connection)
        {
            // The connection must be a MySqlConnection; any other DbConnection throws
            // InvalidCastException at this cast.
            return new MySqlCommand(commandText, (MySqlConnection)connection);
        }

        /// <summary>
        /// A null value becomes DBNull.Value, so the parameter sends SQL NULL instead of being left
        /// without a value.
        /// </summary>
        public static DbParameter CreateParameter(string name, object value)
        {
            return new MySqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// Same result as CreateParameter.
        /// </summary>
        public static DbParameter GetAsParameter(string name, object value)
        {
            return CreateParameter(name, value);
        }

        /// <summary>
        /// The connection must already be open. The command is disposed before returning, and the
        /// result is the first column of the first row.
        /// </summary>
        public static object ExecuteScalar(string commandText, DbConnection connection)
        {
            using (DbCommand command = CreateCommand(commandText, connection))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>The server's error number (e.g. 1045 access denied, 1049 unknown database), else -1.</summary>
        public static int GetExceptionNumber(Exception ex)
        {
            // Walks the chain from the outer exception inward. The first MySqlException that has a
            // nonzero number, or that wraps nothing, decides the result. Example: a MySqlException
            // numbered 0 that wraps one numbered 1045 returns 1045.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                var mySqlEx = e as MySqlException;
                if (mySqlEx != null && (mySqlEx.Number != 0 || mySqlEx.InnerException == null))
                {
                    return mySqlEx.Number;
                }
            }
            // No MySqlException was found anywhere in the chain.
            return -1;
        }

        #endregion

        #region commands on the caller's connection

        /// <summary>
        /// reset chooses which delegate supplies the connection. Null entries in params are
        /// skipped, so callers may pass optional parameters as null.
        /// </summary>
        private MySqlCommand PrepareCommand(string commandText, DbParameter[] @params, bool reset = false)
        {
            DbConnection connection;
            if ((reset ? resetConnection(out connection) : openConnection(out connection)) < 0 || connection == null)
            {
                throw new InvalidOperationException("No database connection");
            }
            var command = new MySqlCommand(commandText, (MySqlConnection)connection);
            if (@params != null)
            {
                foreach (DbParameter param in @params)
                {
                    if (param != null)
                    {
                        command.Parameters.Add(param);
                    }
                }
            }
            return command;
        }

        /// <summary>Runs the action once more on a reset connection when the connection was lost.</summary>
        private T Retry<T>(string commandText, DbParameter[] @params, Func<MySqlCommand, T> action)
        {
            // First attempt, on the connection from openConnection.
            try
            {
                using (MySqlCommand command = PrepareCommand(commandText, @params))
                {
                    return action(command);
                }
            }
            catch (MySqlException ex) when (ex.Number == (int)MySqlErrorCode.UnableToConnectToHost || ex.InnerException is System.IO.IOException)
            {
                // Reached only when the server was unreachable or an IOException broke the stream;
                // every other error propagates. The action runs at most twice, and a failure on
                // the reset connection propagates as well.
                using (MySqlCommand command = PrepareCommand(commandText, @params, true))
                {
                    return action(command);
                }
            }
        }

        public DataReaderWrapper ExecuteReaderWithParams(string commandText, DbParameter[] @params)
        {
            try
            {
                // Any failure, including a retry that also failed, is written to standard error
                // and gives null. Callers must check for null before reading.
                return Retry(commandText, @params, command => new DataReaderWrapper(command.ExecuteReader()));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error in SQL: {0}\r\n{1}", commandText, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// result and insertedId are written only on success. On failure both keep their previous
        /// values and the method returns false.
        /// </summary>
        public bool ExecuteNonQueryWithParams(string commandText, DbParameter[] @params, ref int result, ref long insertedId)
        {
            try
            {
                long lastId = 0;
                // lastId is captured inside the lambda so that insertedId comes from whichever
                // attempt actually succeeded.
                result = Retry(commandText, @params, command =>
                {
                    int rows = command.ExecuteNonQuery();
                    lastId = command.LastInsertedId;
                    return rows;
                });
                insertedId = lastId;
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error in SQL: {0}\r\n{1}", commandText, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// No catch here: errors that are not retried reach the caller, unlike the reader and
        /// non-query methods.
        /// </summary>
        public object ExecuteScalar(string commandText, DbParameter[] @params)
        {
            return Retry(commandText, @params, command => command.ExecuteScalar());
        }

        /// <summary>
        /// The list's own parameter objects are added to the command, so output parameter values
        /// can be read from the list after the call.
        /// </summary>
        public bool ExecuteStoredProcedure(string name, ref List<DbParameter> @params)
        {
            try
            {
                Retry(name, @params == null ? null : @params.ToArray(), command =>
                {
                    // Set on each attempt so that name is run as a procedure call rather than as
                    // SQL text.
                    command.CommandType = CommandType.StoredProcedure;
                    return command.ExecuteNonQuery();
                });
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error in stored procedure {0}:\r\n{1}", name, ex.Message);
                return false;
            }
        }

        #endregion
    }
}

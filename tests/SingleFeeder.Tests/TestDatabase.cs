using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// A database of its own for one test, made from the schema by IDatabaseCommands.CreateDatabase
    /// on the MariaDB that test.sh starts (SF_DB_* settings), and dropped at the end. The program's
    /// settings (AppSettings.ini) point at it.
    /// </summary>
    internal sealed class TestDatabase : IDisposable
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("SF_DB_SERVER") ?? "127.0.0.1";
        public static readonly string Port = Environment.GetEnvironmentVariable("SF_DB_PORT") ?? "3307";
        public static readonly string User = Environment.GetEnvironmentVariable("SF_DB_USER") ?? "sftest";
        public static readonly string Password = Environment.GetEnvironmentVariable("SF_DB_PASSWORD") ?? "sftest";

        public string Name { get; }
        public IDatabaseCommands Db { get; }

        public TestDatabase(string name)
        {
            Name = name;
            Db = Commands;
            Drop();
            if (!Db.CreateDatabase(name, User, Password, Server, Port))
            {
                throw new InvalidOperationException("CreateDatabase failed for " + name);
            }
            PointSettingsAt(name, Password);
        }

        public void Dispose()
        {
            PointSettingsAt(string.Empty, Password);
            Drop();
        }

        /// <summary>
        /// Saves the connection in the program's settings (ConfigManager) and lets the database
        /// layer reconnect.
        /// </summary>
        public static void PointSettingsAt(string name, string password)
        {
            Init();
            SF_Resolver.Resolve<IConfigManager>().SaveDatabaseConnection(Server, name, password, Port, User);
            commands.ResetConnection();
        }

        public static void Execute(string name, string sql)
        {
            using (var connection = MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(Server, Port, User, Password, name)))
            {
                connection.Open();
                MySqlWrapper.ExecuteScalar(sql, connection);
            }
        }

        private void Drop()
        {
            Execute(string.Empty, "DROP DATABASE IF EXISTS `" + Name + "`");
        }

        #region the program joined as SF_Resolver joins it

        private static IDatabaseCommands commands;

        public static IDatabaseCommands Commands { get { Init(); return commands; } }

        private static void Init()
        {
            if (commands == null)
            {
                commands = SF_Resolver.Resolve<IDatabaseCommands>();
            }
        }

        #endregion
    }
}

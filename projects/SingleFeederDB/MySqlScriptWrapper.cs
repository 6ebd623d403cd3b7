/*
 * Runs a MySQL script and re-raises the script's completion and error events as its own, with the
 * wrapper as sender. Subscribers should attach before calling Execute to be notified.
 */
using System;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace SingleFeeder
{
    public class MySqlScriptWrapper
    {
        string query;
        MySqlScript script;
        public string Query
        {
            get { return query; }
            private set { query = value; }
        }

        public MySqlScriptWrapper(DbConnection dbConnection, string query)
        {
            Query = query;
            // The as cast yields null for any connection that is not a MySqlConnection.
            script = new MySqlScript(dbConnection as MySqlConnection, query);
            script.ScriptCompleted += new EventHandler(script_ScriptCompleted);
            script.Error += new MySqlScriptErrorEventHandler(script_Error);
        }
        void script_Error(object sender, MySqlScriptErrorEventArgs args)
        {
            if (Error != null)
            {
                // The false flag marks the error as non-terminating; with no subscribers, the
                // error is not passed on here.
                Error(this, new UnhandledExceptionEventArgs(args.Exception, false));
            }
        }
        void script_ScriptCompleted(object sender, EventArgs e)
        {
            if (ScriptCompleted != null)
            {
                ScriptCompleted(this, e);
            }
        }
        public void Execute()
        {
            script.Execute();
        }

        public event EventHandler ScriptCompleted;
        public event EventHandler<UnhandledExceptionEventArgs> Error;
    }
}

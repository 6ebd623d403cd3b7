using System;

namespace SingleFeeder
{
    /// <summary>
    /// Used to enable the extended handle of the request to to a new 
    /// database for the rebranding proces.
    /// </summary>
    public class DatabaseEventArgs : EventArgs
    {
        public string newDbName
        {
            get;
            private set;
        }
        public string newDbIp
        {
            get;
            private set;
        }
        public string newDbPort
        {
            get;
            private set;
        }
        public string newDbUser
        {
            get;
            private set;
        }
        public string newDbPass
        {
            get;
            private set;
        }
        /// <summary>
        /// NewSegmentation and Success stay publicly settable so a handler can report back through
        /// the same instance.
        /// </summary>
        public int NewSegmentation { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="name">Name of the new database</param>
        /// <param name="ip">IP of the database server</param>
        /// <param name="port">Port of the database server</param>
        /// <param name="user">Username of the admin of the database</param>
        /// <param name="pass">Password of the admin of the database</param>
        public DatabaseEventArgs(string name, string ip, string port, string user, string pass)
        {
            this.newDbName = name;
            this.newDbIp = ip;
            this.newDbPort = port;
            this.newDbUser = user;
            this.newDbPass = pass;
            // A request built with connection data starts as successful; a handler can still set
            // it to false.
            this.Success = true;
        }
        /// <summary>
        /// Leaves Success false and all connection strings null, with NewSegmentation at zero.
        /// </summary>
        public DatabaseEventArgs()
        {
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.Common;
using SingleFeeder.Properties;

namespace SingleFeeder
{
    /// <summary>
    /// Helper methods for handling image details and connecting to server and database classes
    /// </summary>
    public class DatabaseHelper
    {
        private const string localhost = "localhost";
        private const string loopbackLong = "127.0.0.1";
        private const string loopbackShort = "::1";

        /// <summary>
        /// Extracts a filename and extension given the image path
        /// </summary>
        public static void GetImageValuesFromPath(string imagePath, out string name, out string type)
        {
            name = Path.GetFileName(imagePath);
            type = Path.GetExtension(imagePath).Trim(new char[] { '.' });
        }

        /// <summary>
        /// Extracts a filename and extension given the path
        /// </summary>
        public static void GetValuesFromPath(string path, out string name, out string type)
        {
            name = Path.GetFileName(path);
            type = Path.GetExtension(path).Trim(new char[] { '.' });
        }

        /// <summary>
        /// Reads a file into a byte array
        /// </summary>
        public static byte[] GetFileBytes(string imagePath)
        {
            byte[] buffer;

            using (FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The file length is narrowed to int, so files larger than int.MaxValue bytes
                // cannot be read this way.
                int length = (int)stream.Length;  // get file length

                buffer = new byte[length];

                // One Read call is assumed to fill the whole buffer.
                stream.Read(buffer, 0, length);   // read file

                stream.Dispose();
                stream.Close();
            }

            return buffer;
        }
        /// <summary>
        /// Turns a <code>string</code> into a byte array using UTF8 encoding.
        /// </summary>
        /// <param name="s">
        /// The string to convert.
        /// </param>
        /// <returns>
        /// An byte-array of the UTF8-encoding string.
        /// </returns>
        public static byte[] EncodeString(string s)
        {
            // A null string throws here, because GetBytes does not accept null.
            return Encoding.UTF8.GetBytes(s);
        }

        /// <summary>
        /// Turns a byte array into a fitting <code>string</code> using UTF8 encoding.
        /// </summary>
        /// <param name="b">
        /// The string's byte-array to convert.
        /// </param>
        /// <returns>
        /// An <code>string</code> corresponding to the given byte-string.
        /// </returns>
        public static string DecodeString(byte[] b)
        {
            // Null returns null, so DBNull values already turned into null pass straight through.
            if (b == null)
            {
                return null;
            }

            return Encoding.UTF8.GetString(b);
        }

        /// <summary>
        ///  Determines if the given host is a localhost
        /// </summary>
        /// <param name="host">
        /// The host to check.
        /// </param>
        /// <returns>
        /// True if local; otherwise, false.
        /// </returns>
        public static bool IsLocalhost(string host)
        {
            // The comparison ignores case. The host must not be null.
            string check = host.ToLower();
            return check == DatabaseHelper.localhost || check == DatabaseHelper.loopbackLong || check == DatabaseHelper.loopbackShort;
        }

        /// <summary>
        /// Exception-factory of well-readable error message to a given <code>DbException</code> from the database.
        /// </summary>
        /// <param name="ex">
        /// the exception provided by database.
        /// </param>
        /// <returns>
        /// a human-readable error message or the unknown connection error message.
        /// </returns>
        public static string GetMessageForDbException(DbException ex, string serverName, string databaseName, out bool serverConnectionFailed)
        {
            // This flag is set to true only for 1042 and 1130, the two codes that identify the
            // server as unreachable. All other codes leave it false.
            serverConnectionFailed = false;

            // These are MySQL server error numbers. The "Format" resources take the server or
            // database name as {0}.
            switch (MySqlWrapper.GetExceptionNumber(ex))
            {
                case 1007:
                    return Resources.MySqlError1007;
                case 1008:
                    return string.Format(Resources.MySqlError1008Format, databaseName);
                case 1040:
                    return Resources.MySqlError1040;
                case 1042:
                    serverConnectionFailed = true;
                    return string.Format(Resources.MySqlError1042Format, serverName);
                case 1044:
                    return string.Format(Resources.MySqlError1044Format, databaseName);
                case 1045:
                    return Resources.MySqlError1045;
                case 1046:
                    return Resources.MySqlError1046;
                case 1049:
                    return string.Format(Resources.MySqlError1049Format, databaseName);
                case 1130:
                    serverConnectionFailed = true;
                    return string.Format(Resources.MySqlError1130Format, serverName);
            }

            // Unknown codes are written to the console so the details are not lost behind the
            // generic message.
            System.Console.WriteLine("Database error having unknown Number:\r\n{0}\r\n\r\n", ex);

            return GetDbUnknownError();
        }

        /// <summary>
        /// Returns the unknown database error message
        /// </summary>
        public static string GetDbUnknownError()
        {
            return Resources.MySqlUnknownConnectionError;
        }

        /// <summary>
        /// Wraps an encoded UTF-8 string as a database parameter.
        /// </summary>
        /// <param name="name">
        /// The name of the parameter
        /// </param>
        /// <param name="value">
        /// The string to be UTF-8 encoded and set as parameter value.
        /// </param>
        /// <returns>
        /// A <code>DbParameter</code> containing the name and the given parameters as value.
        /// </returns>
        public static DbParameter GetAsParameterEncoded(string name, string value)
        {
            // The value is sent as UTF-8 bytes, which matches how EncodeString stores strings
            // elsewhere.
            return MySqlWrapper.CreateParameter(name, EncodeString(value));
        }

        /// <summary>
        /// Translate result of dabase boolean fields to real booleans.
        /// </summary>
        public static bool GetBoolean(object value)
        {
            // MySQL may return boolean columns as sbyte or as bool. Only sbyte 1 or bool true
            // count as true, so any other value, including null, gives false.
            return (value is sbyte && ((sbyte)value) == 1) || (value is bool && ((bool)value));
        }
    }
}

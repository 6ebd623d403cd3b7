// Stands in for the missing DataReaderWrapper: a DbDataReader that the callers read and dispose
// (made from a reader or from a command whose connection is open).
using System;
using System.Data;
using System.Data.Common;

namespace SingleFeeder
{
    public class DataReaderWrapper : IDisposable
    {
        private readonly DbDataReader reader;

        public DataReaderWrapper(DbDataReader reader)
        {
            this.reader = reader;
        }

        public DataReaderWrapper(DbCommand command) : this(command.ExecuteReader())
        {
        }

        public int FieldCount { get { return reader.FieldCount; } }
        public bool Read() { return reader.Read(); }
        public bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
        public object GetValue(int ordinal) { return reader.GetValue(ordinal); }
        public int GetValues(object[] values) { return reader.GetValues(values); }
        public string GetString(int ordinal) { return reader.GetString(ordinal); }
        public int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }
        public long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }
        public int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public string GetName(int ordinal) { return reader.GetName(ordinal); }
        public DataTable GetSchemaTable() { return reader.GetSchemaTable(); }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}

// Stands in for the missing small DB model classes: DatabaseInfo, DocumentInfo, LanguageWrapper,
// ParameterWithWarnlevel, DocumentTypeInfo and the exception SFDatabaseException.
using System;
using System.Globalization;

namespace SingleFeeder
{
    /// <summary>A database on the server as SHOW DATABASES lists it.</summary>
    public class DatabaseInfo
    {
        static readonly string[] systemDatabases = { "information_schema", "mysql", "performance_schema", "sys" };

        public DatabaseInfo(string name)
        {
            Name = name;
            IsSystemDatabase = Array.IndexOf(systemDatabases, (name ?? string.Empty).ToLowerInvariant()) >= 0;
        }

        public string Name { get; private set; }
        public bool IsSystemDatabase { get; set; }
        public bool IsSingleFeederDatabase { get; set; }
        public bool IsError { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class DocumentInfo
    {
        public DocumentInfo(int documentId, string name)
        {
            DocumentId = documentId;
            Name = name;
        }

        public int DocumentId { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A row of tbl_languages.</summary>
    public class LanguageWrapper
    {
        public string LanguageShort { get; set; }
        public string LanguageLong { get; set; }
        public bool IsBaseLanguage { get; set; }
        public CultureInfo Culture { get; set; }

        public override string ToString()
        {
            return LanguageLong;
        }
    }

    /// <summary>A licence parameter (e.g. languages, documents) with its current value and limit.</summary>
    public class ParameterWithWarnlevel
    {
        public TblDatabaseSettingsColumn ParameterName { get; set; }
        public double CurrentValue { get; set; }
        public double Limit { get; set; }
    }

    public class DocumentTypeInfo
    {
        public DocumentType Type { get; set; }
        public int SpecialDocumentId { get; set; }
    }

    public class SFDatabaseException : Exception
    {
        public SFDatabaseException(SFDBExceptionType type, Exception innerException)
            : base(type.ToString(), innerException)
        {
            Type = type;
        }

        public SFDBExceptionType Type { get; private set; }
    }
}

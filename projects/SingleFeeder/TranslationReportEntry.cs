using System.Collections.Generic;

namespace SingleFeeder
{
    /// <summary>
    /// One category of the translation import report with the files it concerns.
    /// </summary>
    public class TranslationReportEntry
    {
        public TranslationReportEntry(TranslationImportReportCategory category)
        {
            Category = category;
            Files = new List<TranslationReportFileEntry>();
        }

        public TranslationImportReportCategory Category { get; private set; }
        public List<TranslationReportFileEntry> Files { get; set; }
    }

    /// <summary>
    /// A file (an imported Excel file or its report) listed under a report category.
    /// </summary>
    public class TranslationReportFileEntry
    {
        public TranslationReportFileEntry(TranslationReportEntry parent)
        {
            Parent = parent;
        }

        public TranslationReportEntry Parent { get; private set; }
        public string OriginalFileName { get; set; }
        public string ReportFileName { get; set; }
        public string SourceLanguage { get; set; }
        public string TargetLanguage { get; set; }
        public string Message { get; set; }
        public ReportingIssuesCategory ReportingIssuesCategories { get; set; }
    }
}

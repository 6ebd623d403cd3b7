/*
 * Builds and shows a report window that summarizes the outcome of a translation import or export,
 * grouped by source file. PrepareReport asks the reporter for an entry per supported category,
 * groups every file entry under its original file name, and sets CanShow when at least one file
 * entry exists. ShowDialog then calls DisplayFiles, which loads the XAML and writes each file's
 * section into the tbReport text block as styled runs and line breaks. InitializeComponent runs
 * only there, so the XAML resources and tbReport are missing until DisplayFiles has run. The
 * translationsOut flag picks read-in or read-out wording for the messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace SingleFeeder
{
    public partial class TranslationImportReport : UserControl
    {
        /// <summary>
        /// Created on demand only.
        /// </summary>
        private CheckTextLengthVariances DummyCheckTextLengthVariances
        {
            get
            {
                if (_dummyCheckTextLengthVariances == null)
                {
                    _dummyCheckTextLengthVariances = new CheckTextLengthVariances(new Dictionary<int, int>(), new Dictionary<int, int>());
                }
                return _dummyCheckTextLengthVariances;
            }
        }
        CheckTextLengthVariances _dummyCheckTextLengthVariances = null;

        Window window;
        bool translationsOut;
        /// <summary>
        /// The order here is the order CollectData queries the reporter. Each category must appear
        /// once, because reportEntriesByCat.Add would throw on a repeat.
        /// </summary>
        private static TranslationImportReportCategory[] supportedCategories =
            new[]
            {
                TranslationImportReportCategory.UnknownError,
                TranslationImportReportCategory.UnknownErrorContinue,

                TranslationImportReportCategory.UnknownRowErrors,

                TranslationImportReportCategory.FileFormatErrors,
                TranslationImportReportCategory.FundamentalErrorsInData,
                TranslationImportReportCategory.SentenceSegmentationErrors,

                TranslationImportReportCategory.ErrorsAndWarnings,

                TranslationImportReportCategory.ReportingIssues,
                TranslationImportReportCategory.NotMovedToFinishedFolder,
            };

        /// <summary>
        /// True only when CollectData found at least one file entry; ShowDialog refuses to open the
        /// window otherwise.
        /// </summary>
        public bool CanShow
        {
            get { return bn; }
            private set { bn = value; }
        }
        bool bn = false;

        /// <summary>
        /// File entries keyed by original file name; nameless entries are all filed under
        /// SharedTextResources.UnknownFileName.
        /// </summary>
        System.Collections.Generic.Dictionary<string, List<TranslationReportFileEntry>> entriesOfFiles =
            new System.Collections.Generic.Dictionary<string, List<TranslationReportFileEntry>>();
        /// <summary>
        /// Every supported category maps to the reporter's entry, which may be null when the
        /// reporter has nothing for it.
        /// </summary>
        System.Collections.Generic.Dictionary<TranslationImportReportCategory, TranslationReportEntry> reportEntriesByCat =
            new System.Collections.Generic.Dictionary<TranslationImportReportCategory, TranslationReportEntry>();

        /// <summary>
        /// Private so that instances come only from PrepareReport; the window is set up here, but
        /// the control's XAML is not loaded until DisplayFiles.
        /// </summary>
        private TranslationImportReport()
        {
            this.window = new Window()
            {
                Title = SharedTextResources.TranslationImportReport_Title,
                Topmost = true,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                SizeToContent = SizeToContent.Height,
                MaxHeight = 700,
                Width = 400,
            };
            // The window height follows the rendered height of tbReport, within MaxHeight 700, so
            // the dialog grows with the report text.
            window.SetBinding(
                Window.HeightProperty,
                new Binding()
                {
                    ElementName = "tbReport",
                    Path = new PropertyPath(TextBlock.ActualHeightProperty),
                });
            this.window.Closing += window_Closing;
            this.window.Content = this;
        }

        /// <summary>
        /// InitializeComponent must run before any AddRun call, because AddRun reads Resources for
        /// styles and brushes and appends to tbReport.
        /// </summary>
        private void DisplayFiles()
        {
            InitializeComponent();
            foreach (var entryList in entriesOfFiles)
            {
                DisplayFile(entryList.Key, entryList.Value);
            }
        }

        /// <summary>
        /// Fills both dictionaries from scratch. A category whose entry is null is still recorded,
        /// but contributes no files.
        /// </summary>
        private static void CollectData(
            ITranslationImportReporter reporter,
            out System.Collections.Generic.Dictionary<string, List<TranslationReportFileEntry>> entriesOfFiles,
            out System.Collections.Generic.Dictionary<TranslationImportReportCategory, TranslationReportEntry> reportEntriesByCat)
        {
            entriesOfFiles =
                new System.Collections.Generic.Dictionary<string, List<TranslationReportFileEntry>>();
            reportEntriesByCat =
                new System.Collections.Generic.Dictionary<TranslationImportReportCategory, TranslationReportEntry>();
            foreach (TranslationImportReportCategory cat in supportedCategories)
            {
                TranslationReportEntry entry = reporter.GetReportEntryForCategory(cat, null);
                reportEntriesByCat.Add(cat, entry);
                if (entry != null)
                {
                    foreach (TranslationReportFileEntry fileEntry in entry.Files)
                    {
                        // The entry itself is changed here, so a nameless file shows the
                        // unknown-file text as its header and is grouped with other nameless
                        // files.
                        if (String.IsNullOrEmpty(fileEntry.OriginalFileName))
                        {
                            fileEntry.OriginalFileName = SharedTextResources.UnknownFileName;
                        }
                        entriesOfFiles.AddSingle(fileEntry.OriginalFileName, fileEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the file name as a header, then one section per category. The three fatal
        /// categories are checked in turn, and &amp;&amp; stops at the first one that matches, so
        /// only one fatal message appears and every other section is skipped. For example, a file
        /// with both FileFormatErrors and SentenceSegmentationErrors shows only the format error.
        /// </summary>
        private void DisplayFile(string originalFileName, List<TranslationReportFileEntry> fileEntries)
        {
            AddRun(Path.GetFileName(originalFileName), "ReportHeaderRun", "SFMedBlue");
            AddBreak();
            if (!DisplayUnknownError(fileEntries)
                && !DisplayFileFormatErrors(fileEntries)
                && !DisplayFundamentalErrors(fileEntries))
            {
                DisplayUnknownErrorContinue(fileEntries);
                DisplaySentenceSegmentationErrors(fileEntries);
                DisplayUnknownRowErrors(fileEntries);
                DisplayErrorsAndWarnings(fileEntries);
                DisplayReportingIssues(fileEntries);
                DisplayIfFileNotMoved(fileEntries);
            }
        }

        /// <summary>
        /// Returns true when an UnknownError entry exists, which tells DisplayFile to stop; only
        /// the first matching entry is used.
        /// </summary>
        private bool DisplayUnknownError(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.UnknownError);
            if (filter.Count > 0)
            {
                var reportFileEntry = filter.First();
                FileNotProcessed(reportFileEntry);
                AddRun(SharedTextResources.Message_UnknownErrorPleaseInformUs);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Unlike DisplayUnknownError, this one does not end the file's report. DisplayFile ignores
        /// its result and goes on to the other sections.
        /// </summary>
        private bool DisplayUnknownErrorContinue(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.UnknownErrorContinue);
            if (filter.Count > 0)
            {
                var reportFileEntry = filter.First();
                FileProcessedIncomplete(reportFileEntry);
                AddRun(SharedTextResources.Message_UnknownErrorPleaseInformUs);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The message shown is the first matching entry's own Message rather than a shared
        /// resource text.
        /// </summary>
        private bool DisplayFileFormatErrors(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.FileFormatErrors);
            if (filter.Count > 0)
            {
                var reportFileEntry = filter.First();
                FileNotProcessed(reportFileEntry);
                AddRun(reportFileEntry.Message);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Points the user to the first matching entry's report file, where the details are in the
        /// error column.
        /// </summary>
        private bool DisplayFundamentalErrors(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.FundamentalErrorsInData);
            if (filter.Count > 0)
            {
                var reportFileEntry = filter.First();
                FileNotProcessed(reportFileEntry);
                AddRun(SharedTextResources.TranslationImportReport_FundamentalErrorsInData);
                DisplayReportFileName(filter);
                AddRun(SharedTextResources.TranslationImportReport_DetailsInErrorColumn);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Starts with the maybe-incomplete warning line, then the heading, the report file name
        /// and the instruction to read in the corrected segmentation. The extra break leaves a
        /// blank line, since AddRun already ends each line.
        /// </summary>
        private void DisplaySentenceSegmentationErrors(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.SentenceSegmentationErrors);
            if (filter.Count > 0)
            {
                ReadInMaybeIncomplete();
                AddRun(
                    SharedTextResources.TranslationImportReport_SentenceSegmentationErrors,
                    "ReportBoldRun");
                DisplayReportFileName(filter);
                AddRun(SharedTextResources.TranslationImportReport_ReadInCorrectedSentenceSegementation);
                AddBreak();
            }
        }

        /// <summary>
        /// Shows the same warning, heading and report file pattern as the segmentation section, but
        /// with the read-in-report instruction.
        /// </summary>
        private void DisplayErrorsAndWarnings(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.ErrorsAndWarnings);
            if (filter.Count > 0)
            {
                ReadInMaybeIncomplete();
                AddRun(
                    SharedTextResources.TranslationImportReport_ErrorsAndWarnings,
                    "ReportBoldRun");
                DisplayReportFileName(filter);
                AddRun(SharedTextResources.TranslationImportReport_ReadInReport);
                AddBreak();
            }
        }

        /// <summary>
        /// Unlike most sections this shows no report file name; only the status line and a heading
        /// worded for the import or export direction.
        /// </summary>
        private void DisplayUnknownRowErrors(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.UnknownRowErrors);
            if (filter.Count > 0)
            {
                ReadInIncomplete();
                if (!this.translationsOut)
                {
                    AddRun(
                        SharedTextResources.TranslationReadInReport_UnknownRowErrors,
                        "ReportBoldRun");
                }
                else
                {
                    AddRun(
                        SharedTextResources.TranslationReadInReport_UnknownRowErrorsOut,
                        "ReportBoldRun");
                }
                AddBreak();
            }
        }

        /// <summary>
        /// The green complete status goes first, then the issue kinds taken from the first matching
        /// entry's ReportingIssuesCategories flags.
        /// </summary>
        private void DisplayReportingIssues(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.ReportingIssues);
            if (filter.Count > 0)
            {
                ReadInComplete();
                AddRun(
                    SharedTextResources.TranslationImportReport_ReportingIssues,
                    "ReportBoldRun");
                DisplayReportFileName(filter);
                AppendMessage(filter.First().ReportingIssuesCategories);
                AddBreak();
            }
        }

        /// <summary>
        /// Shows the first matching entry's Message as a bold line; no status line is added.
        /// </summary>
        private void DisplayIfFileNotMoved(List<TranslationReportFileEntry> fileEntries)
        {
            var filter = FilterByCategory(fileEntries, TranslationImportReportCategory.NotMovedToFinishedFolder);
            if (filter.Count > 0)
            {
                AddRun(filter.First().Message, "ReportBoldRun");
                AddBreak();
            }
        }

        /// <summary>
        /// This is an else-if chain, so only one bullet is written even when several flags are set.
        /// The priority is TextChanges, then EmptyText, then UserComments. For example,
        /// TextChanges|UserComments yields only the text-changed bullet.
        /// </summary>
        private void AppendMessage(ReportingIssuesCategory reportingIssuesCategory)
        {
            const string bulletFormat = "- {0}";
            if (reportingIssuesCategory.HasFlag(ReportingIssuesCategory.TextChanges))
            {
                AddRun(string.Format(bulletFormat, SharedTextResources.TranslationReadInReport_TextChanged));
            }
            else if (reportingIssuesCategory.HasFlag(ReportingIssuesCategory.EmptyText))
            {
                AddRun(string.Format(bulletFormat, DummyCheckTextLengthVariances.GetReportEntry()));
            }
            else if (reportingIssuesCategory.HasFlag(ReportingIssuesCategory.UserComments))
            {
                AddRun(string.Format(bulletFormat, SharedTextResources.TranslationReadInReport_UserCommentFound));
            }
        }

        /// <summary>
        /// Only the file name part of the first entry's ReportFileName is inserted into the format
        /// string; the directory is dropped.
        /// </summary>
        private void DisplayReportFileName(List<TranslationReportFileEntry> filter)
        {
            AddRun(
                string.Format(
                    SharedTextResources.TranslationImportReport_ReportFileOpenInExcel_Format,
                    Path.GetFileName(filter.First().ReportFileName)));
        }

        /// <summary>
        /// Writes the red not-processed line, worded by translationsOut; the optional extra line
        /// appears only when displayFileOpen is true.
        /// </summary>
        private void FileNotProcessed(TranslationReportFileEntry fileEntry, bool displayFileOpen = false)
        {
            if (!this.translationsOut)
            {
                AddRun(
                    SharedTextResources.TranslationImportReport_FileNotReadIn,
                    "ReportErrorRun",
                    "SFRed");
            }
            else
            {
                AddRun(
                    SharedTextResources.TranslationImportReport_FileNotReadOut,
                    "ReportErrorRun",
                    "SFRed");
            }
            if (displayFileOpen)
            {
                AddRun(SharedTextResources.TranslationImportReport_FileOpenInExcel);
            }
        }

        /// <summary>
        /// Same shape as FileNotProcessed, but with incomplete-processing wording.
        /// </summary>
        private void FileProcessedIncomplete(TranslationReportFileEntry fileEntry, bool displayFileOpen = false)
        {
            if (!this.translationsOut)
            {
                AddRun(
                    SharedTextResources.TranslationImportReport_FileReadInIncomplete,
                    "ReportErrorRun",
                    "SFRed");
            }
            else
            {
                AddRun(
                    SharedTextResources.TranslationImportReport_FileReadOutIncomplete,
                    "ReportErrorRun",
                    "SFRed");
            }
            if (displayFileOpen)
            {
                AddRun(SharedTextResources.TranslationImportReport_FileOpenInExcel);
            }
        }

        /// <summary>
        /// This status line uses the same read-in wording whatever translationsOut is.
        /// </summary>
        private void ReadInComplete()
        {
            AddRun(
                SharedTextResources.TranslationImportReport_ReadInComplete,
                "ReportOkRun",
                "SFGreen");
        }

        private void ReadInIncomplete()
        {
            if (!this.translationsOut)
            {
                AddRun(
                    SharedTextResources.TranslationImportReport_ReadInIncomplete,
                    "ReportErrorRun",
                    "SFRed");
            }
            else
            {
                AddRun(
                    SharedTextResources.TranslationImportReport_ReadOutIncomplete,
                    "ReportErrorRun",
                    "SFRed");
            }
        }

        /// <summary>
        /// Yellow warning status; it has no separate read-out wording.
        /// </summary>
        private void ReadInMaybeIncomplete()
        {
            AddRun(
                SharedTextResources.TranslationImportReport_ReadInMaybeIncomplete,
                "ReportWarningRun",
                "SFYellow");
        }

        /// <summary>
        /// Matches on the category of each entry's Parent report entry, so the result keeps the
        /// entries' original order, and the callers that take First get the earliest one.
        /// </summary>
        private static List<TranslationReportFileEntry> FilterByCategory(List<TranslationReportFileEntry> fileEntries, TranslationImportReportCategory category)
        {
            return fileEntries.Where(fileEntry => fileEntry.Parent.Category == category).ToList();
        }

        /// <summary>
        /// Style is looked up by key in this control's Resources; a missing key gives null, not an
        /// exception.
        /// </summary>
        private void AddRun(string text, string styleKey)
        {
            AddRun(new Run(text)
            {
                Style = (Style)Resources[styleKey],
            });
        }

        private void AddRun(string text, string styleKey, string colorKey)
        {
            AddRun(new Run(text)
            {
                Style = (Style)Resources[styleKey],
                Foreground = (Brush)Resources[colorKey],
            });
        }

        private void AddRun(string text)
        {
            AddRun(new Run(text));
        }

        /// <summary>
        /// Every run is followed by a LineBreak, so calling AddBreak right after AddRun leaves one
        /// blank line.
        /// </summary>
        private void AddRun(Run run)
        {
            tbReport.Inlines.Add(run);
            AddBreak();
        }

        private void AddBreak()
        {
            tbReport.Inlines.Add(new LineBreak());
        }

        /// <summary>
        /// The data is gathered before any UI is loaded, so callers can check CanShow without
        /// building the report body. translationsOut is stored here and read only while the report
        /// is being displayed.
        /// </summary>
        public static TranslationImportReport PrepareReport(ITranslationImportReporter reporter, bool translationsOut)
        {
            TranslationImportReport window = new TranslationImportReport();
            CollectData(reporter, out window.entriesOfFiles, out window.reportEntriesByCat);
            window.CanShow = window.entriesOfFiles.Count > 0;
            window.translationsOut = translationsOut;

            return window;
        }

        public static bool? ShowDialog(ITranslationImportReporter reporter, bool translationsOut = false)
        {
            var window = PrepareReport(reporter, translationsOut);
            return ShowDialog(window);
        }
        /// <summary>
        /// Returns false without opening the window when nothing was collected; otherwise it
        /// renders the content and shows the window modally.
        /// </summary>
        public static bool? ShowDialog(TranslationImportReport report)
        {
            if (report.CanShow)
            {
                report.DisplayFiles();
                return report.window.ShowDialog();
            }
            else return false;
        }

        /// <summary>
        /// When the window is still active as it closes, DialogResult is set to true, so closing it
        /// normally makes ShowDialog return true.
        /// </summary>
        void window_Closing(object sender, CancelEventArgs e)
        {
            if (this.window.IsActive)
            {
                this.window.DialogResult = true;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Office.Interop.Excel;

namespace SingleFeeder
{
	public class ExcelFileCreatorSimplified : ExcelFileCreatorBase, ITranslationImportReporter
	{
		#region *** Private Enums ***
		/// <summary>
		/// Bit flags. A line can combine PreTranslated with PreTranslatedMissingFormat, and Error
		/// is added on top in report mode.
		/// </summary>
		private enum TranslationState
		{
			New = 0,
			NewWithFormats = 1,
			ProposedNoFormat = 2,
			PreTranslatedMissingFormat = 4,
			PreTranslated = 8,
			Error = 16
		}
		#endregion

		#region Private Class OutputLine

		/// <summary>
		/// One row of the sheet: either a sentence (TranslationId is set) or a variable value
		/// (IsVariableValue is set).
		/// </summary>
		private class OutputLine
		{
			/// <summary>
			/// By default, this instance is an translated sentence. If it is set to TRUE, then this object represents a newly
			/// translated variable value corresponding to this.SourceVariableValue.Value. The "Is" means it is the same, even if
			/// this object has no variable reference by now.
			/// </summary>
			public bool IsVariableValue { get; set; }

			/// <summary>
			/// The span group and the bounds group are needed for constraint checking and the output of reporting entries. They can be
			/// retrieved from the Excel export objects by using the translation Id if necessary. To keep this class independant, the
			/// most simple way to store backlinks to our parent objects is used.
			/// </summary>
			public TranslationGroupEqSpan SpanGroup { get; set; }

			/// <summary>
			/// For reporting entries only.
			/// </summary>
			public TranslationGroupEqBounds BoundsGroup { get; set; }

			/// <summary>
			/// Normally set. Invalid for an instance representing a variable value.
			/// </summary>
			public int TranslationId { get; set; }

			/// <summary>
			/// TranslationId must not be set at the same time. This is for variable values only.
			/// </summary>
			public int VariableValueId { get; set; }

			public TranslationState State { get; set; }

			public List<SFSpan> SourceSpans { get; set; }

			public List<SFSpan> TargetSpans { get; set; }

			public VariableValue SourceVariableValue { get; set; }

			public VariableValue TargetVariableValue { get; set; }

			/// <summary>
			/// For Reporting only.
			/// </summary>
			public List<SFSpan> OldTargetSpans { get; set; }

			/// <summary>
			/// For Reporting only.
			/// </summary>
			public VariableValue OldTargetVariableValue { get; set; }

			/// <summary>
			/// To be set for each output line dureing export. This is used for variables to form formulas refering the corresponding
			/// sentence.
			/// </summary>
			public int ExcelRow { get; set; }

			public string ReportEntry { get; set; }

			public string UserComment { get; set; }
		}
		#endregion

		#region Private Fields

		private List<BookTranslationWrapper>						allBookTranslations;
		private TranslationHelper									translationHelper;
		private List<int>											translationIdsToShow;
		private CheckTextLengthVariances							textLengthVariancesChecker;
		private ReportingIssuesCategory								reportingIssuesCategories;
		/// <summary>If Excel format runs should be striken to 100% match, e.g. for Excel-Bypass Import.</summary>
		private bool												exactFormatting;
		#endregion

		#region Constructors

		/// <summary>
		/// Most general constructor of Excel file creator called for export of the Excel translation file. It is
		/// used to handle changes of the translation state as represented by the 'StatusesOfChanges' enum.
		/// </summary>
		/// <param name="bookId">Id of the requested book</param>
		/// <param name="isDocument">Should modules be included?</param>
		/// <param name="sourceLang">Long name of source language</param>
		/// <param name="sourceLangShort">ISO short name of source language</param>
		/// <param name="targetLanguages">Collection with long and short names for languages</param>
		/// <param name="dbmanager">SQLite database connection manager</param>
		/// <param name="saveTargetLocation">Location for export file</param>
		/// <param name="openExcel">Should the created Excel file be opened immediately?</param>
		/// <param name="includeExisting">Should already translated material be included?</param>
		/// <param name="warnLength">Field length from which on the length column is highlighted</param>
		/// <param name="includeTerminology">True if a terminology column should be included into the export.</param>
		/// <param name="reUseExcel">True if an already running excel app should be used (don't create a new one)</param>
		/// <param name="filterByTranslationInProgressState">True if output should be filtered by user account id and
		/// the translation status "Translation In Process"</param>
		/// <param name="worker">Background worker for communication</param>
		public ExcelFileCreatorSimplified(int bookId, bool isDocument,
			string sourceLang, string sourceLangShort, Dictionary<string, string> targetLanguages,
			IDatabaseCommands dbmanager, string saveTargetLocation,
			bool openExcel, bool includeExisting, int warnLength, bool includeTerminology, List<int> terminologyCategoryIds, bool reUseExcel,
			bool filterByTranslationInProgressState, bool exactFormatting, System.ComponentModel.BackgroundWorker worker)
			: base()
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			this.dbmanager = dbmanager;
			this.bookId = bookId;
			this.includeModules = isDocument;
			this.targetLanguages = targetLanguages;
			this.sourceLang = sourceLang;
			this.sourceLangShort = sourceLangShort;
			this.saveTargetLocation = saveTargetLocation;
			this.openExcel = openExcel;
			this.includePreTranslated = includeExisting;
			this.warnLength = warnLength;
			this.includeTerminology = includeTerminology;
			this.terminologyCategoryIds = terminologyCategoryIds;
			this.reUseExcel = reUseExcel;
			this.filterByTranslationInProgressState = filterByTranslationInProgressState;
			this.exactFormatting = exactFormatting;
			this.worker = new BackgroundWorkerWrapper { BackgroundWorker = worker, UseTwoProgressBars = true };
		}

		/// <summary>
		/// This constructur is used to export a reporting entry of a single Excel file that has been already imported
		/// into the <see cref="BookTranslation"/> property.
		/// </summary>
		/// <param name="bookTranslationForReporting">The book translation to be reported. Ususally taken from
		/// TranslationInformation.TranslationImportInformation.SourceFilesBookTranslations[0].</param>
		/// <param name="dbmanager"></param>
		public ExcelFileCreatorSimplified(BookTranslationWrapper bookTranslationForReporting, IDatabaseCommands dbmanager)
			: this(new List<BookTranslationWrapper> { bookTranslationForReporting }, dbmanager, null)
		{
		}


		/// <summary>
		/// This constructor takes a set of book translations for reporting.
		/// </summary>
		/// <param name="bookTranslationsForReporting">The collection of book translations for reporting. If one of the
		/// passed items is not marked for reporting, this will caused an ArgumentException to be thrown when
		/// the reports are created. Also it is asumed that all items reference the same book, otherwise
		/// unexpected results may occur.</param>
		/// <param name="dbmanager">The database manager</param>
		/// <param name="xlApp">Currently running excel app to be used. <c>Null</c> if no app has been loaded until now.</param>
		public ExcelFileCreatorSimplified(List<BookTranslationWrapper> bookTranslationsForReporting, IDatabaseCommands dbmanager, Microsoft.Office.Interop.Excel.Application xlApp)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			allBookTranslations = bookTranslationsForReporting;
			this.dbmanager = dbmanager;
			openExcel = true;
			this.xlApp = xlApp;
			warnLength = -1;
			worker = BackgroundWorkerWrapper.Empty;
			// In report mode, every language known to the database is a possible target language.
			dbmanager.GetAllLanguages(out targetLanguages);

			// in report mode there are no corrections from external programs necessary, since the translation helper
			// reported this text as Excel exportable.
			textLengthVariancesChecker = new CheckTextLengthVariances(new Dictionary<int,int>(), new Dictionary<int,int>());
		}
		#endregion

        public BookTranslationWrapper BookTranslation { get; private set; }

		#region Public Methods

		/// <summary>
		/// Most general output method. Will call either export or report methods. Perform all
		/// file operations needed to create the Excel output from the book models and saves
		/// to the lcoation currently set to <c>SavedTo</c>. It is <b>not</b> necessary to let point the
		/// <c>SavedTo</c> property to the desired target beforehand.
		/// </summary>
		/// <returns><c>true</c> on success, else <c>false</c>.</returns>
		public bool CreateExcelFilesWithInterop()
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

            if (!IsReportMode)
            {
                allBookTranslations = new List<BookTranslationWrapper>();
                PerfomColumnIndexes();

                int numFilesToCreate = targetLanguages.Count;
                worker.TotalNumberOfOperations = numFilesToCreate;

                foreach (string targetLangShort in targetLanguages.Keys)
                {
                    string targetLangLong = targetLanguages[targetLangShort];

                    bool dataError;
                    if (GetTranslations(targetLangShort, out dataError))
                    {
                        TryAutotranslate();

                        translationIdsToShow = BookTranslation.GetTranslationIdsToShow(this.includePreTranslated, false, false);

                        bool forceCreation = false;
                        // forceCreation is assigned inside the condition, so a file is still
                        // created when every sentence is translated but variable values are not.
                        if (translationIdsToShow.Count > 0 || (forceCreation = BookTranslation.HasUntranslatedVariableValues()))
                        {
                            allBookTranslations.Add(BookTranslation);
                        }
                        else if (!forceCreation)
                        {
                            NoDataMessage(targetLangShort, SharedTextResources.ExcelFileCreator_NoDataAllTranslated);
                        }
                    }
                    else if (!dataError && filterByTranslationInProgressState)
                    {
                        NoDataMessage(targetLangShort, SharedTextResources.ExcelFileCreator_NoDataAllInProgress);
                    }
                    else if (dataError)
                    {
                        if (BookTranslation != null)
                        {
                            BookTranslation.UnknownErrorOutput = true;
                        }
                        return false;
                    }
                }

                foreach (BookTranslationWrapper translation in allBookTranslations)
                {
                    translationIdsToShow = translation.GetTranslationIdsToShow(this.includePreTranslated, false, false);

                    BookTranslation = translation;
                    translationHelper = new TranslationHelper(sourceLang, translation.TargetLanguageShort);

                    if (!CreateExcelFileWithInterop())
                    {

                    }
                    else
                    {
                        AddTranslationInProgressStatus(BookTranslation.TargetLanguageShort);
                        bool finisedOne = true;
                        worker.ReportProgress(finisedOne, false);
                    }
                }

                // Add no data to existing book translations:
                for (int i = 0; i < targetLanguages.Count - allBookTranslations.Count; i++)
                {
                    bool finisedOne = true;
                    worker.ReportProgress(finisedOne, false);
                }

                // One book with errors, data errors or an unknown output error switches the
                // creator to error-and-warning mode for the reports that follow.
                if (allBookTranslations.Exists(trans => (trans.HasErrorsOrWarnings || trans.TranslationDataErrors.Count > 0) || trans.UnknownErrorOutput))
                {
                    errorsAndWarningsOnly = true;
                }
            }

			return true;
		}

		private static void NoDataMessage(string targetLangShort, string secondMessage)
		{
			MessageBoxImage mbi = System.Windows.MessageBoxImage.Asterisk;
			FGMessageBox.Show(
				string.Concat(
				string.Format(SharedTextResources.ExcelFileCreator_NoData_Format, targetLangShort.ToUpper()),
				' ',
				secondMessage),
				SharedTextResources.ExcelFileCreator_NoData_Header,
				MessageBoxButton.OK,
				mbi,
				MessageBoxResult.OK);
		}

		/// <summary>
		/// Level 2 of output operation CreateExcelFilesWithInterop(), iterates over <see cref="allBookTranslations"/> and performs level two output function
		/// for all files to be reported in the selected output mode that have been passed in the constructor.
		/// </summary>
		/// <returns><c>true</c> on success, else <c>false</c>.</returns>
		public bool CreateExcelFilesForReporting()
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			bool result = true;
			foreach (BookTranslationWrapper translation in allBookTranslations)
			{
				BookTranslation = translation;

				// Every book translation must have a report mode, and the first one without one
				// stops the whole loop.
				if (!translation.ReportMode.HasValue)
					throw new ArgumentException("The Book Translation is not marked for Reporting. Check the ReportMode property. It must not be null.");

				// If it is about measures

				bool errorsOnly = translation.ReportMode.Value == TranslationImportReportCategory.ErrorsAndWarnings;

				// The source language is taken from the first translation group, so all groups are
				// expected to share it.
				TranslationGroupEqSpan group = translation.TranslationGroups.Values.FirstOrDefault();
				if (group == null)
					throw new ArgumentException("An Empty Book Translation has been passed.");

				sourceLangShort = group.SourceLanguage;
				sourceLang = dbmanager.GetLanguageLong(sourceLangShort);

				SavedTo = translation.ReportPath;
				errorsAndWarningsOnly = errorsOnly;
				reportingOnly = !errorsOnly;
				// Text changes are only reported in reporting mode, not in the measures mode that
				// lists errors only.
				reportTextChanges = reportingOnly && translation.HasTextChangesToReport;

				result &= this.CreateExcelFileForReport();
			}

			return result;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Creates the report file of the current <see cref="BookTranslation"/> for <see cref="CreateExcelFilesForReporting"/>.
		/// </summary>
		/// <returns><c>true</c> on success, else <c>false</c>.</returns>
		private bool CreateExcelFileForReport()
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (this.IsReportMode)
			{
				this.PerfomColumnIndexes();
				translationIdsToShow = BookTranslation.GetTranslationIdsToShow(true, errorsAndWarningsOnly, reportingOnly);

				if (!this.CreateExcelFileWithInterop())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Wrapper for internal operations (helper class call). Loads the translation groups of the book
		/// into <see cref="BookTranslation"/>.
		/// </summary>
		/// <param name="targetLangShort">ISO short language name</param>
		/// <param name="error">Set to <c>true</c> if query operations failed.</param>
		/// <returns><c>true</c> if something new has been found, else <c>false</c></returns>
		private bool GetTranslations(string targetLangShort, out bool error)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			translationHelper = new TranslationHelper(sourceLangShort, targetLangShort);
			BookTranslation = translationHelper.GetTranslationGroupsForBook(bookId, includeModules, filterByTranslationInProgressState ? targetLangShort : null, exactFormatting, out error);
			return BookTranslation.TranslationGroups.Count > 0;
		}
		/// <summary>
		/// Invokes automatic translation of the fragments of the current book translation.
		/// </summary>
		private void TryAutotranslate()
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			translationHelper.TryAutoTranslate(BookTranslation);
		}

		private void AddTranslationInProgressStatus(string languageShort)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			List<int> tLSetIDs = BookTranslation.GetNewTranslationIds();

			StatusInfo.AddTranslationInProgressStatus(languageShort, tLSetIDs);
		}


		/// <summary>
		/// Common internal implementation of <c>CreateExcelFilesWithInterop()</c>.
		/// </summary>
		/// <returns><c>true</c> on success, else <c>false</c>.</returns>
		private bool CreateExcelFileWithInterop()
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			string targetLangLong = targetLanguages[BookTranslation.TargetLanguageShort];


			List<string> existingLanguageCombinations = dbmanager.GetAllLanguagesLongCombined();
			if (!IsReportMode)
			{
				SavedTo = FileNameHelper.GetFileNameWithLanguages(saveTargetLocation, existingLanguageCombinations, sourceLang, targetLangLong);
			}

			BookTranslation.OriginalPath = SavedTo;

			try
			{
				// The Excel application is shared between files: it is only configured when this
				// class starts it, and it is only quit or shown after the last file.
				bool isFirstFile = BookTranslation == allBookTranslations.First();
				bool isLastFile = BookTranslation == allBookTranslations.Last();

				int numLines = translationIdsToShow.Count;
				// Progress is reported about 20 times per file. Example: 95 lines give a step of
				// 4, and fewer than 20 lines give a step of 1.
				int updateProgressEachLine = Math.Max(1, numLines / 20);
				// Counts the fixed progress steps reported outside the line loop; the terminology
				// step only happens when terminology is included.
				int currentNumOperations = includeTerminology ? 5 : 4;
				worker.CurrentNumberOfRuns = numLines + currentNumOperations;
				worker.InitProgress();
				{
					bool finisedOne = true;
					worker.ReportProgress(false, finisedOne);
				}

				bool excelAppAlreadyStarted = xlApp != null;

				if (!excelAppAlreadyStarted)
				{
					if (!ExcelHelper.OpenExcelApp(false, reUseExcel, out xlApp))
					{
						return false;
					}

					xlApp.Visible = false;

					xlApp.StandardFont = "Verdana";
					xlApp.StandardFontSize = SFSpan.StandardFontSizeD;
				}

				Microsoft.Office.Interop.Excel.Workbooks wbs = xlApp.Workbooks;

				wb = wbs.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
				ExcelHelper.ReleaseComObject(wbs);
				if (!ExcelHelper.OpenFirstWorksheet(wb, out ws))
				{
					return false;
				}

				if (!excelAppAlreadyStarted)
				{
					try
					{
						ExcelHelper.ApplySpeedUpSwitches(xlApp);
					}
					catch (Exception e)
					{
						BookTranslation.UnknownErrorOutput = true;
						Console.WriteLine("ApplySpeedUpSwitches() failed:\r\n{0}\r\n", e);
					}
				}

				{
					bool finisedOne = true;
					worker.ReportProgress(false, finisedOne);
				}

				if (includeTerminology)
				{
					this.terminologyHelper = new TerminologyHelper(this.sourceLangShort, this.BookTranslation.TargetLanguageShort, terminologyCategoryIds);
					bool finisedOne = true;
					worker.ReportProgress(false, finisedOne);
				}

				// Returns true even on failure: the error is recorded through UnknownErrorOutput
				// and is not reported by the return value.
				if (!FillHeaderCells(targetLangLong))
				{
					BookTranslation.UnknownErrorOutput = true;
					return true;
				}

				TranslationSFToExcelFormatConverter converter = new TranslationSFToExcelFormatConverter();
				List<OutputLine> lines = new List<OutputLine>();

				// An exception on one sentence records a data error for its id and skips it, so
				// the other lines are still exported.
				for (int i = 0; i < numLines; i++)
				{
					try
					{
						OutputLine currentLine = new OutputLine
						{
							TranslationId = this.translationIdsToShow.ElementAt(i),
						};

						SentenceWrapper sourceSentence = BookTranslation.GetSourceSentence(currentLine.TranslationId);
						SentenceWrapper targetSentence = sourceSentence.Partner;

						currentLine.BoundsGroup = sourceSentence.Parent;
						currentLine.SpanGroup = currentLine.BoundsGroup.Parent;

						// The state checks run in order of priority: an existing target sentence
						// wins over a proposed target span, which wins over a source with several
						// formats.
						if (targetSentence != null)
						{
							currentLine.State |= TranslationState.PreTranslated;
							if (targetSentence.TargetStylesMissing)
							{
								currentLine.State |= TranslationState.PreTranslatedMissingFormat;
							}
						}
						else if (currentLine.SpanGroup.TargetSpanId > 0)
						{
							currentLine.State |= TranslationState.ProposedNoFormat;
						}
						else if (sourceSentence.GroupCount > 1)
						{
							currentLine.State |= TranslationState.NewWithFormats;
						}
						currentLine.SourceSpans = sourceSentence.SentenceSimple;

						if (currentLine.State.HasFlag(TranslationState.PreTranslated))
						{
							currentLine.TargetSpans = targetSentence.SentenceSimple;
						}
						else if (currentLine.State.HasFlag(TranslationState.ProposedNoFormat))
						{
							if (currentLine.SpanGroup.HasTargetBypassFormats())
							{
								currentLine.TargetSpans = currentLine.SpanGroup.GetTargetBypassFormatSpans();
							}
							else
							{
								currentLine.TargetSpans = new SFSpan { Text = currentLine.SpanGroup.TargetText }.GetList();
							}
						}
						else
						{
							// With no translation or proposal, the source text is copied into the
							// target cell as a starting point.
							currentLine.TargetSpans = currentLine.SourceSpans;
						}

						if (IsReportMode)
						{
							AddReportEntry(currentLine, targetSentence);
						}
						// Must run before lines.Add: it compares the new line's span group with
						// the last line added, so the variables of a span group follow its last
						// sentence.
						AddVariablesOfLastSpanGroup(lines, currentLine);
						lines.Add(currentLine);
					}
					catch (Exception e)
					{
						Console.WriteLine("Error in CreatExcelFileWithInterop: Translation Id: {0}\r\n\r\n{1}", translationIdsToShow.ElementAt(i), e);
						BookTranslation.TranslationDataErrors.Add(new TranslationDataError { TranslationSetId = translationIdsToShow.ElementAt(i), Type = TranslationDataErrorType.Exception });
					}
				}
				// Passing null flushes the variables of the final span group.
				AddVariablesOfLastSpanGroup(lines, null);
				// Adds variables of span groups that had no exported sentence; variables already
				// output are marked Exclude and so are not output twice.
				AddRemainingVariables(lines);

				{
					bool finisedOne = true;
					worker.ReportProgress(false, finisedOne);
				}
				try
				{
					FillUnformattedCellData(lines);
				}
				catch (Exception e)
				{
					BookTranslation.UnknownErrorOutput = true;
					Console.WriteLine("FillUnformattedCellData() failed:\r\n{0}\r\n", e);
					ExcelHelper.CloseWorkbook(wb);
					if (isLastFile)
					{
						ExcelHelper.ApplyStandardSwitches(xlApp);
						if (openExcel)
							xlApp.Visible = true;
						else
							xlApp.Quit();
					}
					ReleaseComObjects();
					ExcelHelper.ReleaseComObject(ws);
					ExcelHelper.ReleaseComObject(wb);
					if (isLastFile)
					{
						ExcelHelper.ReleaseComObject(xlApp);
						xlApp = null;
					}
					return true;
				}

				formatConverter = new TranslationSFToExcelFormatConverter();
				// -1 is not a defined state, so the first line always starts a new block.
				TranslationState from = (TranslationState)(-1);
				int formatFromRow = 2;
				int formatUntilRow = 2;
				{
					bool finisedOne = true;
					worker.ReportProgress(false, finisedOne);
				}
				// The loop runs one step past the last line so the final run of equal states is
				// also coloured before it breaks.
				for (int i = 0; i <= lines.Count; i++)
				{
					bool eol = i == lines.Count;
					OutputLine line = !eol ? lines[i] : null;

					// Lines whose data could not be prepared have no row in the sheet.
					if (!eol && line.ExcelRow < 0)
					{
						continue;
					}

					try
					{
						// Status cells are coloured in blocks of consecutive rows with the same
						// state, which needs one range call per block rather than one per row.
						if (eol || from != line.State)
						{
							// The start value -1 marks that no block has begun yet, so nothing is
							// coloured on the first line.
							if ((int)from >= 0)
							{
								FormatStatusCells(from, formatFromRow, formatUntilRow);
								// -1 tells the code below to start the next block at the current
								// line's row.
								formatFromRow = -1;
							}

							if (eol)
							{
								break;
							}

							from = line.State;
						}

						// Source cell
						this.FormatCellIfNecessary(ws, line, true);
						// Target cell
						this.FormatCellIfNecessary(ws, line, false);

						formatUntilRow = line.ExcelRow;
						if (formatFromRow < 0)
						{
							formatFromRow = formatUntilRow;
						}
					}
					catch (Exception e)
					{
						if (line != null)
						{
							BookTranslation.AddUnknownRowError(line.TranslationId, true);
							Console.WriteLine("Row {0}: translation id {1}", line.ExcelRow, line.TranslationId);
						}
						Console.WriteLine("Formatting of output cells failed:\r\n{0}\r\n", e);
					}

					worker.ReportProgress(false, false);
				}

				// With no lines, 2 is kept and no formulas are written.
				int lastRowNumber = 2;
				if (lines.Count > 0)
				{
					lastRowNumber = lines.Max(line => line.ExcelRow);

					AddFormulas(lastRowNumber);
				}

				converter.ReleaseComObjects();

				try
				{
					ws.Protect(
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						true,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing,
						Type.Missing);
				}
				catch (Exception e)
				{
					BookTranslation.UnknownErrorOutput = true;
					Console.WriteLine("Protection of the Worksheet failed:\r\n{0}\r\n", e);
				}

				bool writeProtected = false;
				try
				{
					ExcelHelper.SaveWorkbookAs(wb, SavedTo);
				}
				catch (Exception e)
				{
					writeProtected = true;
					Console.WriteLine("Save Workbook under path '{0}' failed:\r\n{1}\r\n", SavedTo, e);
				}

				// If Excel saved the workbook under a different path than requested, this is
				// treated as a write-protected target.
				if (!writeProtected)
				{
					string vba = Path.Combine(wb.Path, wb.Name);
					writeProtected = vba != SavedTo;
				}

				if (!writeProtected && openExcel)
				{
					wb.Save();
				}

				if (writeProtected)
				{
					MessageBoxImage mbi = System.Windows.MessageBoxImage.Hand;
					FGMessageBox.Show(
						string.Format(SharedTextResources.Message_WriteProtected_Format, SavedTo, "Excel"),
						SharedTextResources.Message_WriteProtected_Header,
						MessageBoxButton.OK,
						mbi,
						MessageBoxResult.OK);
				}

				// After the last file, the speed-up switches are undone before Excel is shown or
				// quit.
				if (isLastFile)
				{
					ExcelHelper.ApplyStandardSwitches(xlApp);

					if (!writeProtected && openExcel)
						wb.Save();

					if (!openExcel)
					{
						try
						{
							if (!writeProtected)
								wb.Save();
							ExcelHelper.CloseWorkbook(wb);

							xlApp.Quit();
						}
						catch (Exception e)
						{
							BookTranslation.UnknownErrorOutput = true;
							Console.WriteLine("ExcelFileCreator: Exception in Background: " + e);
						}
					}
					else
					{
						xlApp.Visible = true;
					}
				}
				else if (!openExcel)
				{
					ExcelHelper.CloseWorkbook(wb);
				}

				ReleaseComObjects();

				ExcelHelper.ReleaseComObject(ws);
				ExcelHelper.ReleaseComObject(wb);

				// The Excel application is released only after the last file, so later files in
				// the same run can reuse it.
				if (isLastFile)
				{
					ExcelHelper.ReleaseComObject(xlApp);
					xlApp = null;

					// This is really necessary because otherwise we get an exception when trying to open the Excel file
					// expressing that the read access on the file is refused.
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			catch (Exception e)
			{
				BookTranslation.UnknownErrorOutput = true;
				Console.WriteLine("CreateExcelFileWithInterop() failed:\r\n{0}\r\n", e);
			}

			return true;
		}

		private void AddVariablesOfLastSpanGroup(List<OutputLine> lines, OutputLine currentLine)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			OutputLine prev = lines.LastOrDefault();
			if (prev != null && (currentLine == null || prev.SpanGroup != currentLine.SpanGroup))
			{
				lines.AddRange(GetVariableOutputLines(prev, BookTranslation.TargetLanguageShort));
			}
		}

		private void AddRemainingVariables(List<OutputLine> lines)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			foreach (TranslationGroupEqSpan spanGroup in BookTranslation.TranslationGroups.Values)
			{
				lines.AddRange(GetVariableOutputLines(spanGroup, spanGroup.SentenceGroups.FirstOrDefault(), BookTranslation.TargetLanguageShort));
			}
		}

		private IEnumerable<OutputLine> GetVariableOutputLines(OutputLine line, string targetLangShort)
		{
			return GetVariableOutputLines(line.SpanGroup, line.BoundsGroup, targetLangShort);
		}
		private IEnumerable<OutputLine> GetVariableOutputLines(TranslationGroupEqSpan spanGroup, TranslationGroupEqBounds boundsGroup, string targetLangShort)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (spanGroup.Variables != null)
			{
				foreach (Variable variable in spanGroup.Variables.Where(v => !v.Exclude).ToList())
				{
					foreach (VariableValue variableValue in variable.Values.Where(val => val.LanguageShort == this.sourceLangShort))
					{
						OutputLine line = new OutputLine
						{
							IsVariableValue = true,
							BoundsGroup = boundsGroup,
							SourceVariableValue = variableValue,
							TargetVariableValue = variable.Values.FirstOrDefault(val => val.VariableValueId == variableValue.VariableValueId && val.LanguageShort == targetLangShort),
						};

						if (line.TargetVariableValue != null)
						{
							line.State = TranslationState.PreTranslated;
						}

						// Translated variable values are only output when pre-translated material
						// is included.
						if (line.TargetVariableValue == null || includePreTranslated)
						{
							yield return line;
						}
					}
					// Exclude is set after the values have been enumerated, so each variable is
					// output at most once per book translation; the enumeration is lazy, so this
					// runs only when the caller reads the result.
					variable.Exclude = true;
				}
			}
		}


		/// <summary>
		/// Sets the report entry, the user comment and the old target spans of the output line
		/// according to the current report mode.
		/// </summary>
		/// <param name="line"></param>
		private void AddReportEntry(OutputLine line, SentenceWrapper targetSentence)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			TranslationGroupEqSpan spanGroup = line.SpanGroup;
			TranslationGroupEqBounds boundsGroup = line.BoundsGroup;
			if (this.errorsAndWarningsOnly && (spanGroup.Error || spanGroup.Warning))
			{
				line.ReportEntry = GetErrorDescription(line);
				if (spanGroup.Error) line.State |= TranslationState.Error;
			}
			else if (reportingOnly && spanGroup.ShowInReport)
			{
				if (boundsGroup.CauseOfReport.HasFlag(ReportingIssuesCategory.TextLengths))
				{
					line.ReportEntry = textLengthVariancesChecker.GetReportEntry();
					// Categories are collected across all lines and files, so every file entry of
					// a report gets the combined categories.
					reportingIssuesCategories |= boundsGroup.CauseOfReport;
				}
				if (boundsGroup.CauseOfReport.HasFlag(ReportingIssuesCategory.UserComments))
				{
					// The first cause found sets the entry text; later causes keep it and only add
					// their data.
					if (line.ReportEntry == null) line.ReportEntry = SharedTextResources.TranslationReadInReport_UserCommentFound;
					reportingIssuesCategories |= boundsGroup.CauseOfReport;
					line.UserComment = boundsGroup.UserComment;
				}
				if (this.reportTextChanges && boundsGroup.CauseOfReport.HasFlag(ReportingIssuesCategory.TextChanges))
				{
					line.OldTargetSpans = boundsGroup.BufferedTargetSimpleSpans;
					if (line.ReportEntry == null) line.ReportEntry = SharedTextResources.TranslationReadInReport_TextChanged;
					reportingIssuesCategories |= boundsGroup.CauseOfReport;
				}
			}
		}
		private string GetErrorDescription(OutputLine line)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			TranslationGroupEqSpan spanGroup = line.SpanGroup;
			TranslationGroupEqBounds boundsGroup = line.BoundsGroup;
			switch (spanGroup.Status)
			{
				case TranslationReadInStatus.FormatOrTerminologyChange:
					// The last id is named apart from the others in the message. Example: ids 3,
					// 7, 9 give "3, 7" and 9.
					List<int> ids = spanGroup.GetTranslationIdsToShow(true, false).ToList();
					int transId = ids.Last();
					ids.Remove(transId);
					string idsString = string.Join(", ", ids.ToArray());
					return string.Format(SharedTextResources.TranslationReadInError_TextsNotEqual_Format, idsString, transId);

				case TranslationReadInStatus.MissingDuplicateNewText:
					if (line.BoundsGroup.IsUserTranslated)
					{
						return string.Format(SharedTextResources.TranslationReadInError_MissingDuplicateNewText_Format, SharedTextResources.UCTranslationReadIn_cbFullImport);
					}
					else if (boundsGroup.HasMissingTagetStyle)
					{
						return string.Format(SharedTextResources.TranslationReadInError_MissingDuplicate_Format, SharedTextResources.UCTranslationReadIn_cbFullImport);
					}
					break;

				case TranslationReadInStatus.MissingDuplicate:
					if (boundsGroup.HasMissingTagetStyle)
					{
						return string.Format(SharedTextResources.TranslationReadInError_MissingDuplicate_Format, SharedTextResources.UCTranslationReadIn_cbFullImport);
					}
					break;

				case TranslationReadInStatus.SpanChangeStarted:
					return SharedTextResources.TranslationReadInError_SpanChangeNotAllowed;

				case TranslationReadInStatus.TranslationUnitBlocked:
					return SharedTextResources.TranslationReadInError_TranslationUnitBlocked;

				case TranslationReadInStatus.BadImageTranslation:
					if (boundsGroup.HasBadImageTranslation)
					{
						return GetBadTagErrorDescription(spanGroup.Status);
					}
					else if (boundsGroup.IsUserTranslated)
					{
						return SharedTextResources.TranslationReadInError_InDependentGroup;
					}
					break;

				case TranslationReadInStatus.BadFieldTranslation:
					if (boundsGroup.HasBadFieldTranslation)
					{
						return GetBadTagErrorDescription(spanGroup.Status);
					}
					else if (boundsGroup.IsUserTranslated)
					{
						return SharedTextResources.TranslationReadInError_InDependentGroup;
					}
					break;

				case TranslationReadInStatus.BadXRefTranslation:
					if (boundsGroup.HasBadXRefTranslation)
					{
						return GetBadTagErrorDescription(spanGroup.Status);
					}
					else if (boundsGroup.IsUserTranslated)
					{
						return SharedTextResources.TranslationReadInError_InDependentGroup;
					}
					break;

				case TranslationReadInStatus.BadVariableTranslation:
					if (boundsGroup.HasBadVariableTranslation)
					{
						return GetBadTagErrorDescription(spanGroup.Status);
					}
					else if (boundsGroup.IsUserTranslated)
					{
						return SharedTextResources.TranslationReadInError_InDependentGroup;
					}
					break;

				case TranslationReadInStatus.FormatsMissing:
					if (line.State.HasFlag(TranslationState.PreTranslatedMissingFormat))
						return string.Format(SharedTextResources.TranslationReadInError_FormatsMissing_Format, SharedTextResources.UCTranslationReadIn_cbFullImport);
					break;

				case TranslationReadInStatus.StyleBoundsError:
					return string.Join("\r\n", SharedTextResources.TranslationReadInError_StyleBoundsError, SharedTextResources.TranslationReadInError_CheckOutputFormat);

				case TranslationReadInStatus.StyleSimplificationError:
					return string.Join("\r\n", SharedTextResources.TranslationReadInError_StyleSimplificationError, SharedTextResources.TranslationReadInError_CheckOutputFormat);

				case TranslationReadInStatus.UnknownError:
					{
						return string.Join("\r\n",
							SharedTextResources.TranslationReadInError_UnknownErrorFallback, SharedTextResources.TranslationReadInError_CheckOutputFormat);
					}
			}
			return string.Empty;
		}
		private string GetBadTagErrorDescription(TranslationReadInStatus status)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			StringBuilder description = new StringBuilder();
			string problematicTag = null;
			switch (status)
			{
				case TranslationReadInStatus.BadImageTranslation:
					description.Append(SharedTextResources.TranslationReadInError_BadImageTranslation);
					problematicTag = "###img###";
					break;

				case TranslationReadInStatus.BadFieldTranslation:
					description.Append(SharedTextResources.TranslationReadInError_BadFieldTranslation);
					problematicTag = "###field###";
					break;

				case TranslationReadInStatus.BadXRefTranslation:
					description.Append(SharedTextResources.TranslationReadInError_BadXRefTranslation);
					problematicTag = SFSpan.DummyXRefText;
					break;

				case TranslationReadInStatus.BadVariableTranslation:
					description.Append(SharedTextResources.TranslationReadInError_BadVariableTranslation);
					problematicTag = "###var###";
					break;

				default:
					return string.Empty;
			}
			description.Append(' ');
			description.AppendFormat(SharedTextResources.TranslationReadInError_BadTagTranslation_SolutionFormat, problematicTag);

			return description.ToString();
		}

		/// <summary>
		/// Helper function to create the calculated output columns.
		/// </summary>
		/// <param name="lastRowNumber">Set with the number of the last written row, because only that rows (output lines) are filled that include
		/// translated data.</param>
		private void AddFormulas(int lastRowNumber)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			ExcelHelper.ReleaseComObject(rangeIsTranslated);
			rangeIsTranslated = ws.Cells[2, indexIsTranslated];
			rangeIsTranslated.Formula = string.Format(isTranslatedFormula, 2);
			CopyFormulaCell(rangeIsTranslated, indexIsTranslated, lastRowNumber);

			if (addFieldLength)
			{
				ExcelHelper.ReleaseComObject(rangeLength);
				// Column 5 holds the field length. The length cell gets a red font when the
				// condition built from warnLength is true; warnLength -1, as used in report mode,
				// turns this off.
				rangeLength = ws.Cells[2, 5];
				rangeLength.Formula = string.Format(fieldLengthFormula, 2);

				if (warnLength > 0)
				{
					dynamic formatConditions = rangeLength.FormatConditions;
					FormatCondition condition1 = formatConditions.Add(
						XlFormatConditionType.xlExpression,
						Type.Missing,
						string.Format(fieldLengthCondition, 2, warnLength),
						Missing.Value,
						Missing.Value,
						Missing.Value,
						Missing.Value,
						Missing.Value);

					dynamic conditionalFormatFont = condition1.Font;
					conditionalFormatFont.Color = 0xFF;

					ExcelHelper.ReleaseComObjects(formatConditions, condition1, conditionalFormatFont);
				}

				CopyFormulaCell(rangeLength, 5, lastRowNumber);
			}
		}


		/// <summary>
		/// Copy the contents of this formula cell to the entire area specified
		/// by the parameter <c>rownr</c>.
		/// </summary>
		/// <param name="original">A cell within a Excel file with the content to copy.</param>
		/// <param name="column">Column that contains formula field</param>
		/// <param name="lastRowNumber">Last row number with content</param>
		private void CopyFormulaCell(Range original, int column, int lastRowNumber)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			// Row 2 already holds the formula, so AutoFill is only needed when there are more
			// rows.
			if (lastRowNumber > 2)
			{
				char letter = ExcelHelper.GetColumnLetter(column);
				ExcelHelper.ReleaseComObject(fillRange);
				fillRange = ws.Range[ExcelHelper.GetAddressOfArea(column, 2, lastRowNumber)];
				original.AutoFill(fillRange, XlAutoFillType.xlFillDefault);
			}
		}

		/// <summary>
		/// Applies the formats that form the visualization red, green or yellow for the segment status to the elements of the status column C.
		/// </summary>
		/// <param name="currentState">The state whose colors are applied</param>
		/// <param name="rowFrom">First row to format</param>
		/// <param name="rowUntil">Last row to format</param>
		private void FormatStatusCells(TranslationState currentState, int rowFrom, int rowUntil)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			ExcelHelper.ReleaseComObject(rangeStatus);
			rangeStatus = ws.Range[string.Format("C{0}:C{1}", rowFrom, rowUntil)];

			dynamic interior = rangeStatus.Interior;
			dynamic font = rangeStatus.Font;
			// The checks run from highest to lowest priority, matching GetStatusText so the colour
			// agrees with the status text. ProposedNoFormat and NewWithFormats are compared for
			// equality, so a state combining them with other flags gets the default colours.
			if (currentState.HasFlag(TranslationState.Error))
			{
				interior.Color = bgError;
				font.Color = fgError;
			}
			else if (currentState.HasFlag(TranslationState.PreTranslatedMissingFormat))
			{
				interior.Color = bgProposed;
				font.Color = fgProposed;
			}
			else if (currentState.HasFlag(TranslationState.PreTranslated))
			{
				interior.Color = bgPretranslated;
				font.Color = fgPretranslated;
			}
			else if (currentState == TranslationState.ProposedNoFormat)
			{
				interior.Color = bgProposedNoFormat;
				font.Color = fgProposedNoFormat;
			}
			else if (currentState == TranslationState.NewWithFormats)
			{
				interior.Color = bgNewFormatChange;
				font.Color = fgNewFormatChange;
			}
			else
			{
				interior.Color = bgNew;
				font.Color = fgNew;
			}
			ExcelHelper.ReleaseComObject(interior);
			ExcelHelper.ReleaseComObject(font);
		}

		/// <summary>
		/// Outsourced cell filling operations. Copies all collected data to the Excel sheet.
		/// In addition to sheet data, another thing must be done before releasing the main
		/// COM object: these results have to be stored into the output lines because we need
		/// inserted row indexes to reference from them:
		/// <code>line.ExcelRow = row;</code>
		/// </summary>
		/// <param name="lines">The output lines to write.</param>
		private void FillUnformattedCellData(List<OutputLine> lines)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (lines.Count > 0)
			{
				int columnsToInsert;
				if (this.IsReportMode)
				{
					columnsToInsert = Math.Max(Math.Max(indexError, indexUserComment), indexOldTargetText);
				}
				else if (this.includeTerminology)
				{
					columnsToInsert = indexTerminology;
				}
				else
				{
					columnsToInsert = 4;
				}

				// The array is as wide as the highest column index used in the current mode;
				// column indexes are 1-based, so a column index n goes into array column n - 1.
				object[,] data = new object[lines.Count, columnsToInsert];

				for (int i = 0; i < lines.Count; i++)
				{
					OutputLine line = lines.ElementAt(i);
					try
					{
						int col = 0;
						string sourceText = GetLineSourceText(line);

						data[i, col++] = GetLineIdentifier(line);
						data[i, col++] = sourceText;
						data[i, col++] = GetStatusText(line);
						data[i, col] = GetLineTargetText(line);
						if (IsReportMode)
						{
							data[i, indexError - 1] = WithApostropheIfNecessary(line.ReportEntry);
							if (this.addUserComment)
							{
								data[i, indexUserComment - 1] = WithApostropheIfNecessary(line.UserComment);
							}
							if (this.reportTextChanges && line.OldTargetSpans != null)
							{
								data[i, indexOldTargetText - 1] = GetSpanText(line.OldTargetSpans);
							}
						}
						else if (includeTerminology)
						{
							Dictionary<string, string> usedTerminology = this.terminologyHelper.GetTerminologyFoundInText(sourceText);
							data[i, indexTerminology - 1] = TerminologyHelper.TerminologyToString(usedTerminology);
						}

						// The row is stored on the line because later formatting and formulas
						// address cells by ExcelRow; a line whose data failed gets -1 and is
						// skipped when formatting.
						line.ExcelRow = 2 + i;
					}
					catch (Exception)
					{
						Console.WriteLine("ERROR While preparing data to write: {0}\r\n\r\n");
						BookTranslation.UnknownErrorOutput = true;
						line.ExcelRow = -1;
					}
				}

				char lastCol = ExcelHelper.GetColumnLetter(columnsToInsert);

				// Internally, bulk values beginn on indizes of one, but we index the rows in the Excel sheet from 2 through numberOfRows
				string topLeftAreaCell = string.Format("A{0}", lines.Where(l => l.ExcelRow > 0).Min(line => line.ExcelRow));
				string bottomRightAreaCell = lastCol.ToString() + lines.Where(l => l.ExcelRow > 0).Max(line => line.ExcelRow);

				ExcelHelper.ReleaseComObject(fillRange);
				int tries = 0;
				// Bulk writes through COM can fail while Excel is busy; each try waits 10 ms, and
				// after 100 failed tries the exception is passed on to the caller.
				while (tries < 100)
				{
					try
					{
						fillRange = ws.Range[topLeftAreaCell, bottomRightAreaCell];
						fillRange.Value2 = data;
					}
					catch (COMException e)
					{
						if (tries == 99)
						{
							Console.WriteLine("FillUnformattedCellData: COM Exception while bulk insert into excel\r\n{0}", e);
							throw;
						}
						else
						{
							Thread.Sleep(10);
							tries++;
							continue;
						}
					}
					break;
				}
				ExcelHelper.ReleaseComObject(fillRange);

				// Excel normally is not capable to handle malformed types of cell values, which is
				// necessary here to consider / discover the state of default values represented by
				// empty columns.
				object[,] dataWriteAgain = null;
				tries = 0;
				// The written values are read back to find cells that Excel did not store as text.
				while (tries < 100)
				{
					try
					{
						fillRange = ws.Range[topLeftAreaCell, bottomRightAreaCell];
						dataWriteAgain = fillRange.Value2;
					}
					catch (COMException e)
					{
						if (tries == 99)
						{
							Console.WriteLine("FillUnformattedCellData: COM Exception while bulk retrieve from excel\r\n{0}", e);
							throw;
						}
						else
						{
							Thread.Sleep(10);
							tries++;
							continue;
						}
					}
					break;
				}

				// The data array passed here is changed in place, so the second bulk write sends
				// the corrected strings.
				bool correctionNecessary = CorrectInsertedData(lines, data, dataWriteAgain);
				if (correctionNecessary)
				{
					tries = 0;
					while (tries < 100)
					{
						try
						{
							fillRange.Value2 = data;
						}
						catch (COMException e)
						{
							if (tries == 99)
							{
								Console.WriteLine("FillUnformattedCellData: COM Exception while second bulk update (data correction) of excel\r\n{0}", e);
								throw;
							}
							else
							{
								Thread.Sleep(10);
								tries++;
								continue;
							}
						}
						break;
					}
				}

				ExcelHelper.ReleaseComObject(fillRange);
			}
		}

		private bool CorrectInsertedData(List<OutputLine> lines, object[,] dataWriteAgain, object[,] dataReadOut)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			bool correctionNecessary = false;
			// Value2 read back from Excel is a 1-based array, so readout cell [row, 2] matches
			// data cell [row - 1, 1] (column B) and [row, 4] matches [row - 1, 3] (column D).
			// Example: the first line is readout [1, 2] and data [0, 1].
			for (int row = 1; row <= lines.Count; row++)
			{
				OutputLine line = lines.ElementAt(row - 1);
				if (line.ExcelRow > 0)
				{
					// A text cell that Excel turned into a number comes back as a double; writing
					// it again with a leading apostrophe makes Excel keep it as text.
					if (dataReadOut[row, 2] is double)
					{
						correctionNecessary = true;
						dataWriteAgain[row - 1, 1] = GetLineSourceText(line, true);
					}
					if (dataReadOut[row, 4] is double)
					{
						correctionNecessary = true;
						dataWriteAgain[row - 1, 3] = GetLineTargetText(line, true);
					}
				}
			}
			return correctionNecessary;
		}

		/// <summary>
		/// Determines the correct text for column C (Status) of the export.
		/// </summary>
		/// <param name="line">The output line representing that sentence.</param>
		/// <returns>A sring to attach to each line.</returns>
		private string GetStatusText(OutputLine line)
		{
			// The flags are checked in the same order as in FormatStatusCells, so each status text
			// gets the matching colour.
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (line.State.HasFlag(TranslationState.Error))
			{
				return SharedTextResources.ExcelTranslationStateError;
			}
			else if (line.State.HasFlag(TranslationState.PreTranslatedMissingFormat))
			{
				return SharedTextResources.ExcelTranslationStatePreTranslatedMissingFormat;
			}
			else if (line.State.HasFlag(TranslationState.PreTranslated))
			{
				return SharedTextResources.ExcelTranslationStatePreTranslated;
			}
			else if (line.State.HasFlag(TranslationState.ProposedNoFormat))
			{
				return SharedTextResources.ExcelTranslationStateProposedNoFormat;
			}
			else if (line.State.HasFlag(TranslationState.NewWithFormats))
			{
				return SharedTextResources.ExcelTranslationStateNewWithFormats;
			}
			else
			{
				return SharedTextResources.ExcelTranslationStateNew;
			}
		}

		/// <summary>
		/// Fast evaluation of the sentence of this line maded from all
		/// single spans. This method gives Productivity 1 and 2 the same
		/// quality of completeness related to the apostrophe. It also prevents
		/// exports from errors caused by antecedent translation counters.
		/// </summary>
		/// <param name="line">Output line to evaluate. Must not be <c>null</c>.</param>
		/// <param name="forceApostrophe">If <c>true</c>, the result is a string that always begins with one apostrophe. This is
		/// not always wanted if this is used as a source with COM output.</param>
		/// <returns>Simply leveled source cell of this line</returns>
		private string GetLineSourceText(OutputLine line, bool forceApostrophe = false)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());
			if (!line.IsVariableValue)
			{
				return this.GetSpanText(line.SourceSpans, forceApostrophe);
			}
			else
			{
				return WithApostropheIfNecessary(line.SourceVariableValue.Value, forceApostrophe);
			}
		}

		/// <summary>
		/// Constructs the target string of an export line. Depending wether the target exists, there are
		/// a lot of different possibilities.
		/// </summary>
		/// <param name="line">The line to export the target of</param>
		/// <returns>The target as string.</returns>
		private string GetLineTargetText(OutputLine line, bool forceApostrophe = false)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (!line.IsVariableValue)
			{
				return this.GetSpanText(line.TargetSpans, forceApostrophe);
			}
			else if (line.TargetVariableValue != null)
			{
				return WithApostropheIfNecessary(line.TargetVariableValue.Value, forceApostrophe);
			}
			else
			{
				return this.GetLineSourceText(line, forceApostrophe);
			}
		}

		private string GetLineIdentifier(OutputLine line)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (!line.IsVariableValue)
			{
				return line.TranslationId.ToString();
			}
			else
			{
				return ExcelHelper.GetVariableValueIdentifier(line.SourceVariableValue);
			}
		}

		private string GetSpanText(List<SFSpan> spans, bool forceApostrophe = false)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			return WithApostropheIfNecessary(spans.GetText(), forceApostrophe);
		}

		/// <summary>
		/// Adds the ' at the beginning of the content is one of +,-,=, . Excel formatting
		/// it translate formulas at the current position or at cells where something is in
		/// the content to reference.
		/// </summary>
		/// <param name="text">Original string without apostroophe mask, if an existing stirng becomes entry 0 inside the exported sequence array.</param>
		/// <param name="forceApostrophe">If <c>true</c>, the apostrophe is always added to a non empty text.</param>
		/// <returns>is a new object derived from System.Object.</returns>
		public static string WithApostropheIfNecessary(string text, bool forceApostrophe = false)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			// Only the first character is checked. Null and empty text are returned unchanged,
			// even when forceApostrophe is set.
			if (!String.IsNullOrEmpty(text) && (forceApostrophe || charactersToEscapeInExcel.Contains(text[0])))
			{
				text = "'" + text;
			}
			return text;
		}

		/// <summary>
		/// Takes an output line and applies the formats of its spans to the
		/// corresponding cell if necessary.
		/// </summary>
		/// <param name="ws">Worksheet instance to operate on. Must be referenced directly because
		/// method is used in two contexts.</param>
		/// <param name="line">The output line whose sentence spans are evaluated with the converter.</param>
		/// <param name="isSource">If <c>true</c>, use column B, use D if set to <c>false</c>.</param>
		private void FormatCellIfNecessary(Worksheet ws, OutputLine line, bool isSource)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (!line.IsVariableValue)
			{
				List<SFSpan> spans = isSource ? line.SourceSpans : line.TargetSpans;
				if (spans.Count > 1)
				{
					string cell = isSource ? "B" : "D";
					ExcelHelper.ReleaseComObject(fillRange);
					fillRange = ws.Range[cell + line.ExcelRow];
					this.formatConverter.FormatCellSimplified(spans, fillRange);
				}
			}
		}

		/// <summary>
		/// Returns a TranslationReportEntry that contains all entries that fit to the specified category. If a report entry
		/// has been passed that this object should be added to, it is. This is however only done when the entry contains
		/// at least one item to report, otherwise <c>null</c> is returned, which means that nothing is to be reported.
		/// </summary>
		/// <param name="category">Denotes the output category</param>
		/// <param name="addTo">An existing report entry to add the reported file to, if necessary</param>
		/// <returns>A TranslationReportEntry that contains all entries that fit to the specified category or <c>null</c>
		/// if the caller (all callers must check for this) should not report anything.</returns>
		public TranslationReportEntry GetReportEntryForCategory(TranslationImportReportCategory category, TranslationReportEntry addTo = null)
		{
			SimpleHelper.DebugMethodName(System.Reflection.MethodInfo.GetCurrentMethod());

			if (IsReportMode)
			{
				// A newly created entry with no files gives null, while an entry passed in is
				// returned even if nothing was added to it.
				bool createdNew = addTo == null;
				if (createdNew)
				{
					addTo = new TranslationReportEntry(category) { Files = new List<TranslationReportFileEntry>() };
				}
				List<TranslationReportFileEntry> filesOfCategory =
					allBookTranslations
						.Where(book => book.ReportMode == category)
						.Select(book => new TranslationReportFileEntry(addTo) { ReportFileName = book.ReportPath, OriginalFileName = book.OriginalPath, ReportingIssuesCategories = reportingIssuesCategories, SourceLanguage = book.SourceLanguageShort, TargetLanguage = book.TargetLanguageShort })
						.ToList();

				// Errors also lists books with dependency or exception data errors, whatever their
				// report mode, so a book can appear in this list twice.
				if (category == TranslationImportReportCategory.ErrorsAndWarnings)
				{
					foreach (BookTranslationWrapper book in allBookTranslations)
					{
						if (book.TranslationDataErrors.Exists(error => error.Type == TranslationDataErrorType.DependentSetInAnotherBook || error.Type == TranslationDataErrorType.NoDependentSetInBook || error.Type == TranslationDataErrorType.Exception))
						{
							filesOfCategory.Add(new TranslationReportFileEntry(addTo) { ReportFileName = book.ReportPath, OriginalFileName = book.OriginalPath, SourceLanguage = book.SourceLanguageShort, TargetLanguage = book.TargetLanguageShort });
						}
					}
				}
				else if (category == TranslationImportReportCategory.Misc)
				{
					// Misc also lists every book where output hit an unknown error.
					foreach (BookTranslationWrapper book in allBookTranslations.Where(b => b.UnknownErrorOutput))
					{
						filesOfCategory.Add(new TranslationReportFileEntry(addTo) { ReportFileName = book.ReportPath, OriginalFileName = book.OriginalPath, SourceLanguage = book.SourceLanguageShort, TargetLanguage = book.TargetLanguageShort });
					}
				}
				if (filesOfCategory.Count > 0)
				{
					addTo.Files.AddRange(filesOfCategory);
				}
				else if (createdNew)
				{
					return null;
				}
				return addTo;
			}
			else if (addTo != null)
			{
				return addTo;
			}
			return null;
		}
		#endregion
	}
}

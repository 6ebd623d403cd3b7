using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Linq;
using Regex = System.Text.RegularExpressions.Regex;


namespace SingleFeeder
{
	/// <summary>
	/// Arbeitsdatencontainer
	/// </summary>
	public partial class DOCXRunDataContainer : IDOCXDataContainer
	{

		#region private fields

		/// <summary>
		/// 1048576 is 0x100000. The counter starts here and is increased before each use, so the
		/// first generated id is "100001".
		/// </summary>
		private const int autoIdBase = 1048576;
		private const string regexFormatModuleVSTO = "{0}\\s+\"(?<path>[^\"]+)\"";

		private static IDatabaseCommands _dbmanager;
		private int currentAutoId = autoIdBase;

		private bool variableBookmarksApplied = false;

		private Dictionary<string, DOCXFieldInfo> currentParagraphIdStack;
		private KeyValuePair<string, DOCXFieldInfo> defaultParagraphIdPair = new KeyValuePair<string, DOCXFieldInfo>();
		private string lastParagraphId;

		private DOCXFieldInfo infoCausingSkip;
		private DOCXVariantAssignment woriantAssignment;
		private DOCXCommentRange commentRange;
		private List<string> allCommentIdsExceptModules;
		private List<DOCXFieldInfo> fieldInfoStack;
		private int fieldDepth;
		private List<string> bookmarkStarts;
		private List<string> bookmarkEnds;
		private List<string> ignoreBookmarkIds;
		private bool prevBreak;
		private string includePictureUri;
		private int fieldPictureSetId = default;
		private int fieldTranslationSetId = default;

		private List<SFSpan> correctionSpans;
		private List<SFSpan> paragraphErrorSpans;

		private bool isExport;
		private OfficeMainInterface.Mode docxMode;

		private OfficeMainInterface.CorrectionsBehavior correctionBehavior;
		private DOCXWarnings warnings;
		private int runPosInParagraph;

		private DOCXParagraph currentParagraph = null;

		private Dictionary<DOCXParagraph, List<CorrectionValidationError>> correctionValidationErrors; // fürchterlich...

		private DOCXContainer container;
		private Dictionary<string, string> paragraphStyleNames;

		private bool missingParagraphIdReported;
		private bool moduleInParagraph;

		#endregion

		/// <summary>
		/// all paragraph ids found or generated in the document
		/// </summary>
		public HashSet<string> AllParagraphIds;

		#region valid for complete docx file

		public static readonly SFDocVariableType[] VariableBookmarks = new SFDocVariableType[] {
			SFDocVariableType.MainRevision,
			SFDocVariableType.FileId,
			SFDocVariableType.Paragraph,
			SFDocVariableType.TranslationSetClose,
			SFDocVariableType.TranslationSet,
		};

		/// <summary>
		/// The names of the variable bookmarks are always ignored. Prefixes are checked only when
		/// checkVersion is false or the container allows it.
		/// </summary>
		public static readonly string[] BookmarkNamesToIgnore = VariableBookmarks
			.Select(var => var.ToString()).Concat(new string[] { "_GoBack" }).ToArray();
		public static readonly string[] BookmarkNamePrefixesToIgnore = new string[] {
			"_Toc",  // toc bookmark
			"_Ref",	 // reference bookmark
		};

		/// <summary>
		/// The type alternatives are built from the enum names, so a new SFDocVariableType value is
		/// matched without a change here. Ids must be uppercase hex.
		/// </summary>
		private static Regex regExSFDocVariable = new Regex($@"(?<type>({String.Join("|", Enum.GetNames(typeof(SFDocVariableType)))})) (?<id>[0-9A-F]+)");
		private static Regex regexModuleVSTO = new Regex(
			string.Format(regexFormatModuleVSTO, DOCXFieldCodeNames.INCLUDETEXT),
			System.Text.RegularExpressions.RegexOptions.Compiled);
		#endregion

		private int foundModuleId;

		/// <summary>
		/// construction
		/// </summary>
		/// <param name="overrideId"></param>
		public DOCXRunDataContainer(bool overrideId = false)
		{
			this.AllParagraphIds = new HashSet<string>();
			this.currentParagraphIdStack = new Dictionary<string, DOCXFieldInfo>();

			this.BookmarkStarts = new List<string>();
			this.BookmarkEnds = new List<string>();
			this.IgnoreBookmarkIds = new List<string>();
			this.RangeProcessor = new DOCXRangeProcessor(this);

			this.FieldInfoStack = new List<DOCXFieldInfo>();
			this.AllCommentIdsExceptModules = new List<string>();

			this.CorrectionValidationErrors = new Dictionary<DOCXParagraph, List<CorrectionValidationError>>();

			if (overrideId)
			{
				// With overrideId the counter starts at 2097152 (0x200000), so generated ids begin
				// at "200001" instead of "100001".
				currentAutoId = autoIdBase + 1048576;
			}

			this.UnassignedIndexEntryIds = new List<string>();
		}

		/// <summary>
		/// get database manager
		/// </summary>
		private static IDatabaseCommands DbManager
		{
			get
			{
				SF_Resolver.ResolveOnce<IDatabaseCommands>(ref _dbmanager);
				return _dbmanager;
			}
		}


		/// <summary>
		/// range processor
		/// </summary>
		public DOCXRangeProcessor RangeProcessor { get; private set; }
		// doc range processor treats the Run serialization

		/// <summary>
		/// _GoBack bookmark has been removed
		/// </summary>
		public bool VariableBookmarksApplied
		{
			get => variableBookmarksApplied;
			set => variableBookmarksApplied = value;
		}

		/// <summary>
		/// whether a field TOC was found
		/// </summary>
		public bool IsTOC => InfoCausingSkip != null && (InfoCausingSkip.Code == DOCXFieldCodeNames.TOC||InfoCausingSkip.Code==DOCXFieldCodeNames.TOCEntry);

		/// <summary>
		/// Checks if a field modlue is currently being parsed.
		/// </summary>
		public bool IsModule => InfoCausingSkip != null && InfoCausingSkip.Code == DOCXFieldCodeNames.INCLUDETEXT;

		public DOCXFieldInfo InfoCausingSkip
		{
			get => infoCausingSkip;
			set => infoCausingSkip = value;
		}

		public DOCXVariantAssignment WoriantAssignment
		{
			get => woriantAssignment;
			set => woriantAssignment = value;
		}

		/// <summary>
		/// the range that should be parsed for corrections
		/// </summary>
		public DOCXCommentRange CommentRange
		{
			get => commentRange;
			set => commentRange = value;
		}

		/// <summary>
		/// all comment ids currently being parsed
		/// (either for corrections or comments, so the normal tab
		/// doesn't have to implement any logic to exclude them)
		/// </summary>
		public List<string> AllCommentIdsExceptModules
		{
			get => allCommentIdsExceptModules;
			private set => allCommentIdsExceptModules = value;
		}

		/// <summary>
		/// stack containing all <see cref="DOCXFieldInfo"/>s currently being processed
		/// </summary>
		public List<DOCXFieldInfo> FieldInfoStack
		{
			get => fieldInfoStack;
			private set => fieldInfoStack = value;
		}

		/// <summary>
		/// However deep in fields we currently are. > 0 in TOCs
		/// </summary>
		public int FieldDepth
		{
			get => fieldDepth;
			set => fieldDepth = value;
		}

		/// <summary>
		/// zu entfernende <see cref="BookmarkStart"/>-Elemente
		/// </summary>
		public List<string> BookmarkStarts
		{
			get => bookmarkStarts;
			set => bookmarkStarts = value;
		}

		/// <summary>
		/// zu entfernende <see cref="BookmarkEnd"/>-Elemente
		/// </summary>
		public List<string> BookmarkEnds
		{
			get => bookmarkEnds;
			set => bookmarkEnds = value;
		}

		/// <summary>
		/// previously found bookmark ids
		/// </summary>
		public List<string> IgnoreBookmarkIds
		{
			get => ignoreBookmarkIds;
			set => ignoreBookmarkIds = value;
		}

		public bool PrevBreak
		{
			get => prevBreak;
			set => prevBreak = value;
		}

		/// <summary>
		/// Uri of the image inlcuded
		/// </summary>
		public string IncludePictureUri
		{
			get => this.includePictureUri;
			set => this.includePictureUri = value;
		}

		/// <summary>
		/// Immagery translation set id (negative is start set)
		/// </summary>
		public int FieldPictureSetId
		{
			get => fieldPictureSetId;
			set => fieldPictureSetId = value;
		}

		/// <summary>
		/// Text translation set id (negative is start set)
		/// </summary>
		public int FieldTranslationSetId
		{
			get => fieldTranslationSetId;
			set => fieldTranslationSetId = value;
		}

		/// <summary>
		/// spans that mark a correction position
		/// </summary>
		public List<SFSpan> CorrectionSpans
		{
			get => correctionSpans;
			private set => correctionSpans = value;
		}

		/// <summary>
		/// spans that mark a correction position
		/// </summary>
		public List<SFSpan> ParagraphErrorSpans
		{
			get => paragraphErrorSpans;
			private set => paragraphErrorSpans = value;
		}

		/// <summary>
		/// is the file an exported file
		/// </summary>
		public bool IsExport
		{
			get => isExport;
			set => isExport = value;
		}

		/// <summary>
		/// the mode the DOCX file is in
		/// </summary>
		public OfficeMainInterface.Mode DOCXMode { get => docxMode; set => docxMode = value; }

		/// <summary>
		/// the behavior used for applying corrections
		/// </summary>
		public OfficeMainInterface.CorrectionsBehavior CorrectionBehavior
		{
			get => this.correctionBehavior;
			set => this.correctionBehavior = value;
		}

		/// <summary>
		/// List of filewide occured warnings
		/// </summary>
		public DOCXWarnings Warnings { get => warnings; set => warnings = value; }

		/// <summary>
		/// the current position of the currently processed run in its parent paragraph
		/// </summary>
		public int RunPosInParagraph
		{
			get => runPosInParagraph;
			set => runPosInParagraph = value;
		}

		/// <summary>
		/// The current paragraph at which the sax parser arrived.
		/// </summary>
		public DOCXParagraph CurrentParagraph { get => currentParagraph; private set => currentParagraph = value; }

		/// <summary>
		/// all validation errors that occured during validation
		/// </summary>
		public Dictionary<DOCXParagraph, List<CorrectionValidationError>> CorrectionValidationErrors
		{
			get => correctionValidationErrors;
			set => correctionValidationErrors = value;
		}

		/// <summary>
		/// whether correction validation errors were reported
		/// </summary>
		public bool HasCorrectionValidationErrors => this.CorrectionValidationErrors.Count > 0;

		public DOCXContainer Container
		{
			get => container;
			set => container = value;
		}

		public Dictionary<string, string> ParagraphStyleNames
		{
			get => paragraphStyleNames;
			set => this.paragraphStyleNames = value;
		}
		#region valid for one paragraph

		/// <summary>
		/// Strict means correction mode is on and a correction mismatch must raise an error.
		/// </summary>
		public bool StrictCorrection => DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections) &&
			CorrectionBehavior == OfficeMainInterface.CorrectionsBehavior.ErrorOnCorrectionMismatch;

		#endregion

		#region fieldinfo stuff

		public int LastIndexEntryId
		{
			get => lastIndexEntryId;
			set => lastIndexEntryId = value;
		}

		public List<string> UnassignedIndexEntryIds
		{
			get => unassignedIndexEntryIds;
			private set => unassignedIndexEntryIds = value;
		}

		public List<KeyValuePair<int, string>> BookmarkBuffer
		{
			get => bookmarkBuffer;
			set => bookmarkBuffer = value;
		}

		public List<int> OpenBookmarks {
			get => this.openBookmarks;
			set => this.openBookmarks = value;
		}

		public List<KeyValuePair<int, DOCXFieldInfoBuffer>> RefBuffer {
			get => this.refBuffer;
			set => this.refBuffer = value;
		}

		public List<Variable> Variables {
			get => variables;
			set => variables = value;
		}

		#endregion



		/// <summary>
		/// Processes a field info that has the id of the paragraph.
		/// </summary>
		/// <param name="typeString"></param>
		/// <param name="valueString"></param>
		/// <param name="fieldInfo"></param>
		/// <param name="outValue"></param>
		/// <param name="type"></param>
		/// <param name="removeField"></param>
		/// <param name="error"></param>
		/// <returns></returns>
		public bool CheckSFIdField(string typeString, string valueString, DOCXFieldInfo fieldInfo, out object outValue, out SFDocVariableType? type, out bool removeField, out string error)
		{
			error = null;
			if (!string.IsNullOrEmpty(typeString) && !string.IsNullOrEmpty(valueString))
			{
				SFDocVariableType foundType;
				if (Enum.TryParse(typeString, out foundType))
				{
					type = foundType;
					outValue = valueString;

					if (foundType == SFDocVariableType.Paragraph)
					{
						bool result = this.CheckParagraphId(valueString, fieldInfo, out removeField, out string foundError);
						// In strict correction mode outside modules the error is passed back to
						// the caller. Otherwise an id that fails the check is still rejected, but
						// no error text is returned.
						if (!result&&this.StrictCorrection&&!IsModule)
						{
							error = foundError;
						}
						return result;
					}
					else if(foundType == SFDocVariableType.FileId)
					{
						// FileId is parsed as a decimal number, although the paragraph ids are
						// hex. A value that does not parse leaves FieldPictureSetId unchanged.
						if (int.TryParse(valueString, out var result))
						{
							FieldPictureSetId = result;
						}
					}
					else if(!IsExport && !IsModule && DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections) && 
						(foundType == SFDocVariableType.TranslationSet || foundType == SFDocVariableType.TranslationSetClose))
					{
						if (CheckTranslationSetId(foundType == SFDocVariableType.TranslationSet, valueString, out error))
						{
							removeField = false;
							return true;
						}
						else
						{
							removeField = false;
							return false;
						}
					}
					// Recognised fields not handled above, FileId included, are accepted and
					// removed from the output.
					removeField = true;
					return true;
				}
			}
			removeField = false;
			outValue = null;
			type = null;
			return false;
		}

		/// <summary>
		/// Checks whether a paragraph id is valid and unique.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool CheckParagraphId(string value)
		{
			bool removeMe;
			string error;

			return this.CheckParagraphId(value, null, out removeMe, out error);
		}

		/// <summary>
		/// Checks whether the given paragraph id is unique and can be inserted.
		/// </summary>
		/// <param name="foundValue"></param>
		/// <param name="fieldInfo"></param>
		/// <param name="removeField"></param>
		/// <param name="error"></param>
		/// <returns></returns>
		private bool CheckParagraphId(string foundValue, DOCXFieldInfo fieldInfo, out bool removeField, out string error)
		{
			error = null;
			// Only one paragraph id may be open per paragraph. A second field is reported and
			// removed, and it is not added to AllParagraphIds.
			if (currentParagraphIdStack.Count > 0)
			{
				// Several of these Fields might never occur in the same paragraph.
				removeField = true;
				error = "Es dürfen nicht mehrere dieser Felder in einem Absatz vorkommen.";
				return false;
			}
			else if(!AllParagraphIds.Contains(foundValue))
			{
				// The id is recorded before parsing, so a value that is not valid hex still counts
				// as seen. A later field with the same text is reported as a duplicate, not as
				// invalid hex.
				AllParagraphIds.Add(foundValue);

				if (int.TryParse(foundValue,
					System.Globalization.NumberStyles.HexNumber,
					System.Globalization.CultureInfo.InvariantCulture,
					out int parsedValue))
				{
					// This keeps generated ids above every id found so far. For example, a field
					// "100005" parses to 1048581, so the next generated id is "100006".
					if (parsedValue > this.currentAutoId)
					{
						currentAutoId = parsedValue;
					}
					currentParagraphIdStack.Add(foundValue, fieldInfo);
					removeField = false;
					return true;
				}
				else
				{
					error = "Der Wert des Feldes ist kein gültiger Hexadezimalwert. Erlaubt ist ein Wert, der aus den Ziffern 0-9 und/oder aus den Buchstaben A-F besteht.";
					// needed to retain layout
					removeField = true;
					return false;
				}
			}
			else
			{
				error = "Das Feld ist mehrmals im Dokument vorhanden.";
				removeField = true;
				return false;
			}
		}

		public bool CheckTranslationSetId(bool isStart, string foundValue, out string error)
		{
			error = null;
			// Translation set markers are accepted only after a paragraph id, or inside a
			// paragraph that holds a module. The missing-id error is reported once per paragraph;
			// NextParagraph resets the flag.
			if (string.IsNullOrEmpty(GetParagraphIdFromStack()) && !moduleInParagraph)
			{
				if (!missingParagraphIdReported)
				{
					missingParagraphIdReported = true;
					error = $"Der Absatz beginnt nicht mit einem Absatz-Id-Feld {{ {DOCXFieldCodeNames.SET} {SFDocVariableType.Paragraph}.";
				}
				return false;
			}
            else if (!int.TryParse(foundValue, out var parsedValue))
            {
                error = $"Nur Zahlenwerte sind erlaubt.";
                return false;
            }
            else if (isStart)
            {
				// A set that is still open is reported, but the new id replaces the old one. This
				// way the close marker that follows can still match the newest opening.
				if (this.FieldTranslationSetId != 0)
				{
					error = $"Das vorherige Übersetzungs-Id-Feld {{ SET {SFDocVariableType.TranslationSet} {this.FieldTranslationSetId} }} wurde nicht durch ein {{ SET {SFDocVariableType.TranslationSetClose} {this.FieldTranslationSetId} }} geschlossen.";
					this.FieldTranslationSetId = parsedValue;
					return false;
				}
				else
				{
					this.FieldTranslationSetId = parsedValue;
					if (this.DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
					{
						// A fresh span list is started for each set opened in correction mode.
						// Closing the set sets the list back to null.
						this.CorrectionSpans = new List<SFSpan>();
					}
				}
			}
			else
			{
				if (this.FieldTranslationSetId != parsedValue)
				{
					// A positive id means a set is open, and a mismatched close discards it. With
					// 0 no set is open, so the close has nothing to match and the state stays
					// unchanged.
					if (this.FieldTranslationSetId > 0)
					{
						error = $"Das öffnende Übersetzungs-Id-Feld {{ SET {SFDocVariableType.TranslationSet} {this.FieldTranslationSetId} }} stimmt nicht mit dem schließenden Feld {{ SET {SFDocVariableType.TranslationSetClose} {parsedValue} }} überein.";
						this.FieldTranslationSetId = 0;
					}
					else
					{
						error = $"Das schließende Übersetzungs-Id-Feld {{ SET {SFDocVariableType.TranslationSetClose} {parsedValue} }} wurde nicht durch ein öffnendes Feld {{ SET {SFDocVariableType.TranslationSet} {parsedValue} }} geöffnet.";
					}
					return false;
				}
				else
				{
					this.FieldTranslationSetId = 0;
					if (this.DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
					{
						this.CorrectionSpans = null;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Generates a paragraph id and adds it to the stack.
		/// </summary>
		/// <returns></returns>
		public string GenerateParagraphId()
		{
			string id = null;

			// Ids are hex strings of a counter that only ever grows. Ids read from the document
			// raise the counter, so a generated id can collide only with a non-hex value already
			// in AllParagraphIds; the loop steps past such values.
			while (id == null || AllParagraphIds.Contains(id))
			{
				currentAutoId++;
				id = this.GetCurrentParagraphId();
			}
			AllParagraphIds.Add(id);

			// The generated id goes onto the same stack as ids read from the document.
			// CheckParagraphId then sees a non-empty stack and rejects any further id field in
			// this paragraph.
			this.currentParagraphIdStack.Add(id, null);

			return id;
		}



		/// <summary>
		/// pops the current paragraph id from the stack.
		/// Only one should ever be on the stack.
		/// </summary>
		/// <returns></returns>
		public string PopParagraphId()
		{
			PopParagraphId(out string id, out DOCXFieldInfo fieldInfo);
			return id;
		}

		/// <summary>
		/// pops the current paragraph id from the stack.
		/// Only one should ever be on the stack.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="fieldInfo"></param>
		/// <returns></returns>
		public bool PopParagraphId(out string id, out DOCXFieldInfo fieldInfo)
		{
			var pair = this.currentParagraphIdStack.FirstOrDefault();
			this.currentParagraphIdStack.Clear();
			// PopParagraphId always clears the whole dictionary, so any extra ids are dropped
			// along with the first one. The default pair has a null key, so this test tells a real
			// entry apart from an empty dictionary.
			if (pair.Key != this.defaultParagraphIdPair.Key)
			{
				lastParagraphId = id = pair.Key;
				fieldInfo = pair.Value;
				return true;
			}
			else
			{
				lastParagraphId = id = null;
				fieldInfo = null;
				return false;
			}
		}

		/// <summary>
		/// Returns the hex id of the current paragraph.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentParagraphId()
		{
			return this.currentAutoId.ToString("X");
		}

		/// <summary>
		/// Returns the hex id of the current paragraph.
		/// </summary>
		/// <returns></returns>
		public string GetParagraphIdFromStack()
		{
			return this.currentParagraphIdStack.Select(pair => pair.Key).FirstOrDefault();
		}

		private int lastIndexEntryId = 0;
		private List<string> unassignedIndexEntryIds;
		private List<KeyValuePair<int, string>> bookmarkBuffer;
		private List<int> openBookmarks = default;
		private List<KeyValuePair<int, DOCXFieldInfoBuffer>> refBuffer = default;
		private List<Variable> variables;

		public bool DidShowErrorToUser = false;

		public DOCXFieldInfo GetSimpleFieldInfoFromStack(SimpleField simpleField = null)
		{
			// With no field given, this returns the innermost entry that belongs to any simple
			// field. With a field given, it returns the innermost entry of that one field.
			return this.FieldInfoStack.LastOrDefault(info => simpleField != null && info.ParentSimpleField == simpleField ||
			simpleField == null && info.ParentSimpleField != null);
		}

		/// <summary>
		/// Prüft, ob das System auf seinen internen Gebrauch von Bookmarks zurückgreift
		/// </summary>
		/// <param name="bookmarkName"></param>
		/// <returns></returns>
		public bool IsIgnoreBookmarkOrTOCBookmark(string bookmarkName, bool checkVersion = true)
		{
			// could be more, but the following did work for TOC (_Toc...) and Corrections {_sfReplace...}
            return (BookmarkNamesToIgnore.Contains(bookmarkName) || ((!checkVersion || Container.UseCommentIndexesAndIgnoreTOC()) &&
                BookmarkNamePrefixesToIgnore.FirstOrDefault(prefix=>bookmarkName.StartsWith(prefix))!=null));
        }

		/// <summary>
		/// Starts to process the next paragraph.
		/// </summary>
		/// <param name="nextParagraph"></param>
		/// <param name="error"></param>
		/// <returns></returns>
		public bool NextParagraph(DOCXParagraph nextParagraph, out string error)
		{
			// The flag stays set while a module is being skipped, so paragraphs inside the
			// included text keep the exemption in CheckTranslationSetId.
			if (!this.IsModule)
				moduleInParagraph = false;

			bool result = true;
			bool applyCorrections = this.DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections);
			error = null;

			// A set still open at a paragraph boundary is an error. It is recorded against the
			// paragraph that is ending, since CurrentParagraph changes only below. The id is
			// cleared only in correction mode.
			if (this.FieldTranslationSetId > 0)
			{
				error = $"Das Feld {{ SET {SFDocVariableType.TranslationSet} {this.FieldTranslationSetId} }} wurde nicht durch ein {{ SET {SFDocVariableType.TranslationSetClose} {this.FieldTranslationSetId} }} geschlossen.";
				if (applyCorrections)
				{
					this.SetFieldValidationError(error);
					this.FieldTranslationSetId = 0;
				}
				result = false;
			}

			// With a null argument the current paragraph stays as it is, and only the open-set
			// check and the run position reset take effect.
			if (nextParagraph != null)
			{
				this.CurrentParagraph = nextParagraph;
				this.missingParagraphIdReported = false;

				if (applyCorrections)
				{
					this.ParagraphErrorSpans = new List<SFSpan>();
				}
			}
			RunPosInParagraph = 0;
			return result;
		}

		public void SetFieldValidationError(string error)
		{
			// Errors are grouped by paragraph. IsAffectedByError and HasCorrectionValidationErrors
			// use these keys.
			if (!this.CorrectionValidationErrors.ContainsKey(CurrentParagraph))
			{
				this.CorrectionValidationErrors.Add(CurrentParagraph, new List<CorrectionValidationError>());
			}
			this.CorrectionValidationErrors[CurrentParagraph].Add(
				new CorrectionValidationError()
				{
					Type = CorrectionValidationError.ErrorType.FieldError,
					Error = error,
				});
		}

		public void SetSegmentationValidationError(DOCXParagraph paragraph, string error, SpanSegmentationConflict errorType, int translationSetId)
		{
			if (!this.CorrectionValidationErrors.ContainsKey(paragraph))
			{
				this.CorrectionValidationErrors.Add(paragraph, new List<CorrectionValidationError>());
			}
			this.CorrectionValidationErrors[paragraph].Add(
				new CorrectionValidationError()
				{
					Type = CorrectionValidationError.ErrorType.SegmentationError,
					Error = error,
					SegmentationErrorType = errorType,
					TranslationSetId = translationSetId,
				});
		}

		public void SetCorrectionValidationErrorParagraphText(DOCXParagraph para, string text)
		{
			if (this.CorrectionValidationErrors.ContainsKey(para))
			{
				this.CorrectionValidationErrors[para].ForEach(
					error => error.ParagraphText = text);
			}
		}

		public bool GetCorrectionValidationErrors(DOCXParagraph para, out List<CorrectionValidationError> correctionValidationErrors)
		{
			return this.CorrectionValidationErrors.TryGetValue(para, out correctionValidationErrors);
		}

		public bool IsAffectedByError(DOCXRun run)
		{
			return this.CorrectionValidationErrors.ContainsKey(run.Parent);
		}

		public bool IsAffectedByError(DOCXParagraph paragraph)
		{
			return this.CorrectionValidationErrors.ContainsKey(paragraph);
		}

		public string CreateModuleFilePath(int moduleDocumentId, string langShort)
		{
			return ModuleHelper.CreateModuleFilePath(DbManager.GetSharedDocumentDirectory(), moduleDocumentId, langShort, DocumentType.DOCX);
		}

		internal void UpdateModule(DOCXContainer container, DOCXFieldInfo ModuleInfo, int moduleId, string langShort)
		{
			var updatedPath = container.RegisterModuleFileNameAndAddVariants(
				this.CreateModuleFilePath(moduleId, langShort), moduleId);

			// need four \ per \ for escaped chars
			ModuleInfo.ChangeValue(updatedPath.Replace("\\", "\\\\"));
		}

		public bool InitModule(DOCXFieldInfo info)
		{
			// Only the field that started the skip can start a module. A field whose path is not
			// valid ends the skip, and the field is then no longer marked as causing one.
			if (InfoCausingSkip == info)
			{
				if (IsValidModule(info.Value, out int moduleId))
				{
					this.foundModuleId = moduleId;
					this.moduleInParagraph = true;
					return true;
				}
				else
				{
					InfoCausingSkip = null;
				}
			}
			info.CausesSkip = false;
			return false;
		}

		public bool IsValidModule(string path, out int moduleId)
		{
			return ModuleHelper.IsValidModule(DbManager.GetDocumentTree, DbManager.GetDatabaseId, path, DocumentType.DOCX, out moduleId);
		}

		public bool IsValidModule(string fieldCode)
		{
			// get only Module path
			var m = regexModuleVSTO.Match(fieldCode);
			if (m.Success)
			{
				return IsValidModule(m.Groups["path"].Value, out int moduleId) ;
			}
			return false;
		}

		/// <summary>
		/// Reading the id also resets it to 0, so each found module is handed out only once.
		/// </summary>
		public int PopModuleId()
		{
			var id = foundModuleId;
			foundModuleId = 0;
			return id;
		}

		internal void SetModuleCorrectionError()
		{
			this.SetFieldValidationError("Es wurde ein ungültiges INCUDETEXT-Feld entdeckt.\r\n" +
				"- Haben Sie Text aus einer anderen Word-Datei eingefügt?\r\n" +
				$"        Dies ist beim Einlesen von Korrekturen nicht zulässig.\r\n" +
				$"- Haben Sie ein bestehendes INCLUDETEXT-Feld geändert?\r\n" +
				$"        SingleFeeder verwendet INCLUDETEXT für Module.\r\n" +
				$"        Bitte laden Sie das Dokument neu und führen Sie Ihre Korrektur noch einmal aus.\r\n" +
				$"        Ändern Sie keine INCLUDETEXT-Felder.");

			this.Container.SetModuleErrorParagraph(CurrentParagraph);
		}
    }
}

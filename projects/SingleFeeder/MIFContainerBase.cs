/*
 * Holds a FrameMaker MIF document loaded as XML and gives the shared services that document needs:
 * database access through static delegates, MIF text escaping and unescaping, safe names for
 * styles and cross-references, variable-format updates, tracking of open text insets, and writing
 * the document back out as MIF. LoadXml parses the text and builds the root wrapper, resetting the
 * state derived from it. PrepareForExport then creates the converters and calls the picture
 * delegates, so SetDatabaseDelegates must run first. GetBackAndWriteMIF uses the converter that
 * PrepareForExport creates. BeginTextInset and EndTextInset share one stack and invalidate the
 * cached IsModuleRange value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using System.Text.RegularExpressions;
using FrameMakerFilter;

namespace SingleFeeder
{
    /// <summary>
    /// Subclasses fill the mode, file names, languages and document ids through the protected
    /// setters; the base class keeps the document, its root and the converters built from them.
    /// </summary>
    public class MIFContainerBase : BasicXmlContainer, IDocumentContainer
    {
        /// <summary>
        /// Format strings with {0} for the kind of element and {1} for the list of affected ids.
        /// </summary>
        public const string ElementsNotFoundFormat = "Data to create {0} is missing in translation. Affected ids: {1}.";
        public const string MoveIdsMissingFormat = "Malformed {0}. Affected Ids: {1}";

        #region Database delegates
        /// <summary>
        /// These delegates are static, so every container shares them; invoking one before
        /// SetDatabaseDelegates has assigned it throws a NullReferenceException.
        /// </summary>
        static MIFDbDelegates.GetAllPictureIdsAndCRCsDelegate getAllPictureIdsAndCRCs;
        static MIFDbDelegates.GetAllPictureIdsAndLanguagesDelegate getAllPictureIdsAndLanguages;
        protected static ReadWriteXmlDelegate getMIFXml;
        protected static ReadWriteXmlDelegate getMIFClipboardXml;
        protected static ReadWriteXmlDelegate updateMIFXml;
        protected static ReadWriteXmlDelegate updateMIFClipboardXml;
        protected static SFImageBase.GetDatabaseIdDelegate getDatabaseId;

        /// <summary>
        /// The two variable delegates are not stored here but passed on to MIFVariableHelper.
        /// </summary>
        public static void SetDatabaseDelegates(
            ReadWriteXmlDelegate getMIFXml,
            ReadWriteXmlDelegate getMIFClipboardXml,
            ReadWriteXmlDelegate updateMIFXml,
            ReadWriteXmlDelegate updateMIFClipboardXml,
            MIFDbDelegates.GetAllPictureIdsAndCRCsDelegate getAllPictureIdsAndCRCs,
            MIFDbDelegates.GetAllPictureIdsAndLanguagesDelegate getAllPictureIdsAndLanguages,
            SFImageBase.GetDatabaseIdDelegate getDatabaseId,
            MIFDbDelegates.GetAllVariablesDelegate getAllVariables,
            MIFDbDelegates.GetVariablesAndValuesDelegate getVariablesAndValues)
        {
            MIFContainerBase.getMIFXml = getMIFXml;
            MIFContainerBase.getMIFClipboardXml = getMIFClipboardXml;
            MIFContainerBase.updateMIFXml = updateMIFXml;
            MIFContainerBase.updateMIFClipboardXml = updateMIFClipboardXml;
            MIFContainerBase.getAllPictureIdsAndCRCs = getAllPictureIdsAndCRCs;
            MIFContainerBase.getAllPictureIdsAndLanguages = getAllPictureIdsAndLanguages;
            MIFContainerBase.getDatabaseId = getDatabaseId;
            MIFVariableHelper.SetDatabaseDelegates(getAllVariables, getVariablesAndValues);
        }

        /// <summary>
        /// The delegates as the database commands give them.
        /// </summary>
        public static void SetDatabaseDelegates(IDatabaseCommands db)
        {
            // Arguments are positional, and four of them share the ReadWriteXmlDelegate type, so
            // swapping two would still compile while reading or writing the wrong XML.
            SetDatabaseDelegates(db.GetFramemakerXml, db.GetFramemakerDocumentClipboardXml,
                db.UpdateFramemakerDocumentXml, db.UpdateFramemakerDocumentClipboardXml, db.GetAllPictureIdsAndCRCs,
                db.GetAllPictureIdsAndLanguages, db.GetDatabaseId, db.GetAllVariables, db.GetVariablesAndValues);
        }
        #endregion Database delegates

        #region Members
        /// <summary>
        /// Wraps the document element; it is rebuilt by LoadMIFFileRoot and read by most of the
        /// methods below.
        /// </summary>
        protected MIFFileRoot root;
        protected MIFVariableFormats variableFormats;
        protected string[] allUniques;
        /// <summary>
        /// Flags are only ever added with OR in AddWarning; nothing here clears them.
        /// </summary>
        protected MIFWarning warnings = MIFWarning.None;
        protected MIFXmlConverter mif2Xml;
        private static MIFElementName[] elementsToMove = new MIFElementName[] { MIFElementName.Marker, MIFElementName.XRef };
        public static MIFElementName[] ElementsToMove
        {
            get { return elementsToMove; }
        }
        protected MIFPictureConverter picConverter;
        protected MIFTextInsetConverter textInsetConverter;
        /// <summary>
        /// Maps each original cross-reference name to the unique safe name it received, so one name
        /// always yields the same result within one container.
        /// </summary>
        protected Dictionary<string, string> xRefOriginalAndSafeNames = new Dictionary<string, string>();
        protected Dictionary<string, string> variableNameTranslation = new Dictionary<string, string>();
        protected TempFileManager tempfileManager;
        protected List<Variable> variables;

        /// <summary>
        /// Text insets that have been opened but not yet closed, innermost last; BeginTextInset
        /// pushes and EndTextInset pops.
        /// </summary>
        protected List<MIFModuleWrapper> textInsetStack = new List<MIFModuleWrapper>();

        /// <summary>
        /// Set when a text inset unique is changed and cleared when a document is loaded.
        /// </summary>
        protected bool isDirty = false;
        private int documentId;
        public int FramemakerDocumentId
        {
            get { return documentId; }
            protected set { documentId = value; }
        }
        private int existingDocumentId;
        public int ExistingDocumentId
        {
            get { return existingDocumentId; }
            protected set { existingDocumentId = value; }
        }
        DocumentTree existingDocumentTree;
        public DocumentTree ExistingDocumentTree
        {
            get { return existingDocumentTree; }
            protected set { existingDocumentTree = value; }
        }
        private static MIFCharType[] spaceChars = new MIFCharType[] { MIFCharType.HardSpace, MIFCharType.NumberSpace, MIFCharType.ThinSpace, MIFCharType.EnSpace, MIFCharType.EmSpace };
        public static MIFCharType[] SpaceChars
        {
            get { return spaceChars; }
        }
        /// <summary>
        /// Bit flags that can be combined. Because Empty is zero, HasFlag(ContainerMode.Empty) is
        /// true for any mode.
        /// </summary>
        public enum ContainerMode
        {
            Empty = 0,
            Import = 0x01,
            Export = 0x02,
            Comparison = 0x04,
            Clipboard = 0x08,
            AddIn = 0x10,
            Database = 0x20,
            NoIOMode = 0x40,
            ExportFromResource = 0x80
        }
        private ContainerMode mode;
        public ContainerMode Mode
        {
            get { return mode; }
            protected set { mode = value; }
        }

        Dictionary<int, MIFContainerBase> moduleContainers;
        public Dictionary<int, MIFContainerBase> ModuleContainers
        {
            get { return moduleContainers; }
            protected set { moduleContainers = value; }
        }
        /// <summary>
        /// Cached answer for IsModuleRange; null means it must be recomputed, and both text inset
        /// methods reset it to null.
        /// </summary>
        bool? _isModuleRange;
        public bool IsModuleRange
        {
            get
            {
                if (!_isModuleRange.HasValue)
                {
                    // True when any open inset in the stack is a valid module, not only the
                    // innermost one.
                    _isModuleRange = textInsetStack.Exists(textInset => textInset.IsValidModule);
                }
                return _isModuleRange.Value;
            }
        }

        public string[] AllUniques
        {
            get { return allUniques; }
        }
        public MIFInsetConverter InsetConverter
        {
            get { return mif2Xml.InsetConverter; }
        }
        private SFImageManagerBase imageManager;
        public SFImageManagerBase ImageManager
        {
            get { return imageManager; }
            protected set { imageManager = value; }
        }
        private IEnterNameForNewImage enterNameForImage;
        public IEnterNameForNewImage EnterNameForImage
        {
            get { return enterNameForImage; }
            protected set { enterNameForImage = value; }
        }

        string originalFilename;
        public string OriginalFilename
        {
            get { return originalFilename; }
            protected set { originalFilename = value; }
        }
        string originalDirectoryName;
        public string OriginalDirectoryName
        {
            get { return originalDirectoryName; }
            protected set { originalDirectoryName = value; }
        }
        string exportFilename;
        public string ExportFilename
        {
            get { return exportFilename; }
            protected set { exportFilename = value; }
        }
        string exportDirectoryName;
        public string ExportDirectoryName
        {
            get { return exportDirectoryName; }
            protected set { exportDirectoryName = value; }
        }
        private string originalLanguageShort;
        public string OriginalLanguageShort
        {
            get { return originalLanguageShort; }
            protected set { originalLanguageShort = value; }
        }
        private string exportLanguageShort;
        public string ExportLanguageShort
        {
            get { return exportLanguageShort; }
            set { exportLanguageShort = value; }
        }
        private bool supportsUnicode;
        public bool SupportsUnicode
        {
            get { return supportsUnicode; }
            protected set { supportsUnicode = value; }
        }
        private bool colorAdded;
        public bool ColorAdded
        {
            get { return colorAdded; }
            set { colorAdded = value; }
        }
        private bool updated;
        public bool Updated
        {
            get { return updated; }
            set { updated = value; }
        }
        private bool updatedAllImages;
        public bool UpdatedAllImages
        {
            get { return updatedAllImages; }
            set { updatedAllImages = value; }
        }

        bool variableSetPending;
        public bool VariableSetPending
        {
            get { return variableSetPending; }
            set { variableSetPending = value; }
        }
        #endregion Members

        public bool AddInMode
        {
            get { return Mode.HasFlag(ContainerMode.AddIn); }
        }

        public XmlDocument GetXmlDocument()
        {
            return xmlDocument;
        }

        public MIFContainerBase(ReadWriteXmlDelegate getFrameMakerXml, ReadWriteXmlDelegate updateFrameMakerXml, ContainerMode mode)
            : base(getFrameMakerXml, updateFrameMakerXml)
        {
            ModuleContainers = new Dictionary<int, MIFContainerBase>();

            Mode = mode;
        }

        #region Initialization
        /// <summary>
        /// Replaces the whole document, so the root, the Unicode flag and any cached variable
        /// formats from an earlier document are all rebuilt or reset.
        /// </summary>
        protected void LoadXml(string mifXml)
        {
            xmlDocument = MIFXmlConverter.LoadXml(mifXml);
            LoadMIFFileRoot();
        }
        protected void LoadMIFFileRoot()
        {
            root = new MIFFileRoot(xmlDocument.DocumentElement, this);
            // Versions above 7 are treated as Unicode, which switches MIFEncode to
            // reserved-character escaping only and GetBackAndWriteMIF to UTF-8. Version 7 gives
            // false, so other characters become hex escapes and the output is written as ASCII.
            SupportsUnicode = (root.GetVersion() > 7);
            ColorAdded = false;
            allUniques = new string[0];
            isDirty = false;
            // Cleared so that LoadVariableFormats reads the variable definitions from the new root
            // instead of reusing those of the previous document.
            variableFormats = null;
        }
        public void SetComparisonMode()
        {
            Mode |= ContainerMode.Comparison;
        }
        public XmlElement GetColorCatalogElement()
        {
            return root.GetColorCatalogElement();
        }
        public void AddWarning(MIFWarning warning)
        {
            warnings |= warning;
        }
        #endregion Initialization

        #region Element modifications
        public void SetTextInsetUnique(XmlElement textInsetElement, int unique)
        {
            textInsetElement.ChildElement(MIFElementName.Unique).InnerText = unique.ToString();
            // Both flags are raised so that later steps see the document as changed.
            isDirty = true;
            Updated = true;
        }
        #endregion Element modifications

        #region Safe name functions
        /// <summary>
        /// Matches any character that is not an ASCII letter, digit or underscore.
        /// </summary>
        static Regex regexUnsafeCharacter = new Regex(@"[^A-Za-z\d_]", RegexOptions.Compiled);

        public static string GetSafeXamlName(string unsafeName)
        {
            // Each unsafe character becomes one underscore, so "Fig. 1-a" becomes "Fig__1_a".
            // Different names can collide, for example "a.b" and "a-b" both become "a_b";
            // GetSafeXRefName resolves such collisions.
            return regexUnsafeCharacter.Replace(unsafeName,
                (Match match) =>
                {
                    return "_";
                });
        }
        public static string GetSafeStyleName(string unsafeName)
        {
            // URL encoding is reversible through ConvertBackSafeStyleName; for example "Body Text"
            // becomes "Body+Text" and decodes back to "Body Text".
            return HttpUtility.UrlEncode(unsafeName);
        }
        public static string ConvertBackSafeStyleName(string safeName)
        {
            return HttpUtility.UrlDecode(safeName);
        }
        /// <summary>
        /// Returns the stored name for a known original. Otherwise it appends the smallest counter
        /// that makes the name unused. For example "a.b" gives "a_b", then "a-b" gives "a_b1" and
        /// "a b" gives "a_b2".
        /// </summary>
        public string GetSafeXRefName(string originalName)
        {
            if (xRefOriginalAndSafeNames.ContainsKey(originalName))
            {
                return xRefOriginalAndSafeNames[originalName];
            }
            string safeName = GetSafeXamlName(originalName);

            string safeNameUnique = safeName;
            // The counter is incremented before it is appended, so the first suffix tried is 1.
            // Each try scans every stored value.
            for (int u = 0; xRefOriginalAndSafeNames.Values.Count(name => name == safeNameUnique) > 0; )
            {
                safeNameUnique = safeName + (++u);
            }

            xRefOriginalAndSafeNames.Add(originalName, safeNameUnique);
            return safeNameUnique;
        }
        #endregion Safe name functions

        #region Special character conversion functions
        /// <summary>
        /// Code page 10000 is Mac Roman; it maps a single character to the one byte that a hex
        /// escape carries, and that byte back to a character.
        /// </summary>
        public static readonly Encoding EncodingFrameRoman = Encoding.GetEncoding(10000);

        // Any MIF escape: a hex escape such as "\xd5 ", two word characters followed by a
        // trailing space that ends the escape, or one of the reserved sequences \Q, \q, \\ and \>.
        private static Regex regexEscape = new Regex(@"\\(?:x(\w\w) |[Qq\\>])", RegexOptions.Compiled);
        // Characters encoded in MIF
        protected static Regex regexToEncode = new Regex(
            @"[^" +
            @" !#$%&'\(\)\*\+,\-\./0-9:;<=>?@A-Z\[\\\]\^_`a-z\{|\}~†¢£•¥–—‡" +
            @"]",
            RegexOptions.Compiled);

        /// <summary>
        /// The trailing space is part of the escape; MIFDecode compares whole matches with this
        /// constant, so it must keep that space.
        /// </summary>
        protected const string MIFNonBreakingSpace = @"\x11 ";
        /// <summary>
        /// For non-Unicode documents, reserved characters are escaped first and non-breaking spaces
        /// become the \x11 escape. Every character outside the allowed set then becomes a one-byte
        /// hex escape. Backslash, 'x', digits and space are in the allowed set, so escapes made by
        /// the earlier steps are not escaped again.
        /// </summary>
        public string MIFEncode(string text)
        {
            if(!SupportsUnicode)
            {
                return regexToEncode.Replace(
                    EncodeReservedCharacters(text)
                    .Replace(SFConstants.NonBreakingSpace, MIFNonBreakingSpace),
                    (Match match) =>
                    {
                        return MIFEncodeSingleCharacter(match.Value);
                    });
            }
            return EncodeReservedCharacters(text);
        }
        /// <summary>
        /// Backslash is replaced first; otherwise the backslashes added for the other sequences
        /// would be doubled, turning "`" into "\\Q" instead of "\Q".
        /// </summary>
        static string EncodeReservedCharacters(string text)
        {
            return text
                .Replace(@"\", @"\\")
                .Replace(@"`", @"\Q")
                .Replace(@"'", @"\q")
                .Replace(@">", @"\>");
        }
        public static string MIFEncodeByte(byte _byte)
        {
            // "x2" gives two lowercase hex digits, so byte 5 becomes "\x05 ". The trailing space
            // ends the escape, as regexEscape expects.
            return String.Format(@"\x{0} ", (_byte).ToString("x2"));
        }
        /// <summary>
        /// Gives "?" for null, for any string other than exactly one UTF-16 character (a surrogate
        /// pair included), and for characters that do not encode to a single byte.
        /// </summary>
        public static string MIFEncodeSingleCharacter(string singleCharacter) 
        {
            if (singleCharacter != null && 1 == singleCharacter.Length)
            {
                byte[] encoded = EncodingFrameRoman.GetBytes(singleCharacter);
                if (1 == encoded.Length)
                {
                    return MIFEncodeByte(encoded[0]);
                }
            }
            return "?";
        }
        public static string MIFDecode(string text)
        {
            // Hex escapes and the \Q, \q, \\ and \> sequences are decoded in a single pass, so
            // the result of one escape is never read as part of another.
            return regexEscape.Replace(
                text,
                encoded =>
                {
                    switch (encoded.Value)
                    {
                        // Checked before the generic hex branch, so this escape decodes to the
                        // non-breaking space rather than to its Mac Roman byte.
                        case MIFNonBreakingSpace: return SFConstants.NonBreakingSpace;
                        case @"\Q": return @"`";
                        case @"\q": return @"'";
                        case @"\\": return @"\";
                        case @"\>": return @">";
                    }
                    // Any other match is a hex escape; group 1 holds two word characters, and
                    // Convert.ToByte throws a FormatException if they are not hex digits.
                    return EncodingFrameRoman.GetString(new byte[] { Convert.ToByte(encoded.Groups[1].Value, 16) });
                });
        }
        #endregion Special character conversion functions

        /// <summary>
        /// Keys are built from the CRC with a suffix, so one image can register both files. The
        /// preview is skipped when it is the same path as the converted file, which keeps one file
        /// from being registered twice. tempfileManager must have been assigned by a subclass.
        /// </summary>
        internal void RegisterImageTempFiles(string crc, string convertedFilePath, string previewFilePath)
        {
            if (!String.IsNullOrEmpty(convertedFilePath)) { 
                tempfileManager.AddFile(crc + "_Converted", convertedFilePath);
            }
            if (!String.IsNullOrEmpty(previewFilePath) && previewFilePath != convertedFilePath)
            {
                tempfileManager.AddFile(crc + "_Preview", previewFilePath);
            }
        }

        public int GetExistingDocumentId()
        {
            return ExistingDocumentId;
        }
        public bool GetForeignCorrection()
        {
            return false;
        }

        /// <summary>
        /// The export path changes only when a file name is given; otherwise the earlier one is
        /// kept. A null worker is replaced by the empty wrapper. The converters are rebuilt on each
        /// call, and the picture delegates are called at once.
        /// </summary>
        protected void PrepareForExport(BackgroundWorkerWrapper bgwWrapper = null, string exportFilename = null, bool createPackage = false, List<Variable> variables = null)
        {
            if (!String.IsNullOrEmpty(exportFilename))
            {
                this.ExportFilename = exportFilename;
                this.ExportDirectoryName = Path.GetDirectoryName(exportFilename);
            }
            if (null == bgwWrapper)
            {
                bgwWrapper = BackgroundWorkerWrapper.Empty;
            }
            this.mif2Xml = new MIFXmlConverter(bgwWrapper, null);
            this.picConverter = new MIFPictureConverter(this, getAllPictureIdsAndCRCs(), getAllPictureIdsAndLanguages(), createPackage);
            this.textInsetConverter = new MIFTextInsetConverter(this, createPackage);
            this.variables = variables;
        }
        #region 

        /// <summary>
        /// When removing, no variable-format block is created if the document has none; when
        /// updating, one is created. The document id, document tree and database id are then
        /// written into it.
        /// </summary>
        protected void UpdateMetaVariableDefinitions(bool removeMetaVariables)
        {
            bool addIfNonExisting = !removeMetaVariables;
            LoadVariableFormats(addIfNonExisting);

            if (null != variableFormats)
            {
                if (!removeMetaVariables)
                {
                    variableFormats.UpdateDocumentId(ExistingDocumentId);
                    variableFormats.UpdateDocumentTree(ExistingDocumentTree);
                    variableFormats.UpdateDatabaseId(getDatabaseId(false));
                }
                else
                {
                    variableFormats.RemoveSFVariables();
                }
            }
        }
        /// <summary>
        /// Does nothing without variables. Each variable's name is recorded in the translation map
        /// even when its format is removed. A variable counts as present when the tree covers whole
        /// documents or when it lists this document among its parents. A variable without a
        /// selected value is logged and left unchanged.
        /// </summary>
        public void UpdateVariableDefinitions()
        {
            if (null != variables && variables.Count > 0)
            {
                LoadVariableFormats();
                foreach (Variable variable in variables)
                {
                    bool variableExistsInDocument = (DocumentTree.WholeDocuments == ExistingDocumentTree || variable.ParentDocumentIds.Contains(ExistingDocumentId)) ;
                    string formatName = FillIntoVariableNameTranslation(variable.Name);
                    if (!variableExistsInDocument)
                    {
                        variableFormats.RemoveVariableFormat(formatName);
                    }
                    else if (null != variable.SelectedValue)
                    {
                        variableFormats.UpdateVariableFormat(formatName, variable.SelectedValue.Value);
                    }
                    else
                    {
                        Console.WriteLine("MIFContainerBase.UpdateVariableDefinitions(): ERROR: the Variable '{0}' has no SelectedValue", variable.Name);
                    }
                }
            }
        }
        protected string FillIntoVariableNameTranslation(string variableName)
        {
            string formatName = MIFVariableHelper.GetMIFVariableName(variableName);
            // Repeated calls for the same name overwrite the entry, so the map keeps one format
            // name per variable name.
            variableNameTranslation[variableName] = formatName;
            return formatName;
        }
        /// <summary>
        /// Loads at most once until LoadMIFFileRoot clears the cache. If the document has no
        /// definitions and addIfNonExisting is false, it stays null, and a later call with true
        /// creates the block.
        /// </summary>
        protected void LoadVariableFormats(bool addIfNonExisting = true)
        {
            if (null == variableFormats)
            {
                XmlElement varDefs = root.GetVariableFormats();
                if (null != varDefs)
                {
                    variableFormats = new MIFVariableFormats(this, varDefs);
                }
                else if (addIfNonExisting)
                {
                    variableFormats = root.AddVariableFormats();
                }
            }
        }
        #endregion

        #region use MIFXmlConverter
        public void GetBackAndWriteMIF(Stream stream, bool close = true)
        {
            // UTF-8 is written without a byte-order mark; documents with version 7 or lower are
            // written as ASCII.
            Encoding encoding = (SupportsUnicode ? new UTF8Encoding(false) : Encoding.ASCII);
            StreamWriter streamWriter = new StreamWriter(stream, encoding);
            // AutoFlush pushes every write to the stream, so the output is complete even when
            // close is false and the writer is never closed.
            streamWriter.AutoFlush = true;
            mif2Xml.FormatChildAsMIF(xmlDocument.DocumentElement, streamWriter, false, null, 0, this);

            if (close)
            {
                streamWriter.Close();
            }
        }

        #endregion use MIFXmlConverter

        public override string ToString()
        {
            return xmlDocument.OuterXml;
        }

        public bool ConvertIntoWindowsFileName(string deviceIndependentFilename, out string windowsFileName)
        {
            // Returns false without calling the converter before PrepareForExport has created it,
            // or when the name is empty.
            if (null == picConverter || String.IsNullOrEmpty(deviceIndependentFilename))
            {
                windowsFileName = null;
                return false;
            }
            return picConverter.ConvertIntoWindowsFileName(deviceIndependentFilename, out windowsFileName);
        }
        public Guid GetDatabaseId()
        {
            return getDatabaseId(false);
        }
        /// <summary>
        /// The wrapper is pushed even when it is not a valid module, so every end element still
        /// pops its own begin; only valid modules are returned, others give null.
        /// </summary>
        public MIFModuleWrapper BeginTextInset(MIFTextInset textInset)
        {
            MIFModuleWrapper wrapper = textInsetConverter.Convert(textInset);
            textInsetStack.Add(wrapper);
            _isModuleRange = null;
            if (wrapper.IsValidModule)
            {
                return wrapper;
            }
            return null;
        }
        public void EndTextInset(MIFTextInsetEnd textInsetEnd)
        {
            // Closes the innermost open inset; a wrapper that is not a valid module is removed
            // once it has its end. An end with no open inset is logged.
            MIFModuleWrapper wrapper = textInsetStack.LastOrDefault();
            if (wrapper != null)
            {
                wrapper.SetEnd(textInsetEnd);
                textInsetStack.Remove(wrapper);
                if (!wrapper.IsValidModule)
                {
                    wrapper.Remove();
                }
            }
            else
            {
                Console.WriteLine("WARNING unexpected text inset end element found");
            }
            _isModuleRange = null;
        }
        /// <summary>
        /// The base class recognises no module paths; subclasses override this and
        /// CreateChildModuleFilePath.
        /// </summary>
        public virtual bool IsValidModule(string path, out int moduleId)
        {
            moduleId = -1;
            return false;
        }
        public virtual string CreateChildModuleFilePath(int moduleId)
        {
            return null;
        }
        /// <summary>
        /// Returns null when no text inset carries this unique.
        /// </summary>
        public MIFTextInset GetTextInset(int unique)
        {
            XmlElement textInsetElement = root.GetTextInsetWithUnique(unique);
            if (null != textInsetElement)
            {
                return new MIFTextInset(textInsetElement);
            }
            return null;
        }
        /// <summary>
        /// Probes upward until a value is free; with uniques 5, 6 and 8 and a start of 5 it returns
        /// 7. The value is not reserved, so two calls before it is used return the same number.
        /// </summary>
        internal int GenerateUnique(int startValue)
        {
            while (root.AllUniques.Contains(startValue))
            {
                startValue++;
            }
            return startValue;
        }
    }
}

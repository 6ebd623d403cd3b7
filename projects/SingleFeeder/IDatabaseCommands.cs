/*
 * Declares the one contract through which the program reads and writes its database. It covers
 * schema version checks, connection handling, documents and their category trees, translation
 * units built from spans, style sets and translations, pictures and picture sets, and stored
 * payloads for PDF, Word, PowerPoint, FrameMaker, IDML and XLIFF documents. It also covers
 * statuses, variables, settings and cleanup queries. Results come back through return values and
 * through out or ref collections keyed by integer ids, so one call can fill several related maps
 * at once. Several void methods whose names start with Prepare sit beside parameterless bool
 * methods that run scripts or bulk operations. Since those executors take no arguments, anything
 * the Prepare calls queue has to live in the implementing object until one of them runs, so both
 * must be called on the same instance.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;

#endregion Using

namespace SingleFeeder
{
    /// <summary>
    /// Regions only group members for reading and have no effect on the compiled interface. STATUS
    /// appears as two separate regions and GetTranslationCountForDocument's region holds statistics
    /// and language queries as well, so search by member rather than by region.
    /// </summary>
    public interface IDatabaseCommands
    {
        #region IsDatabaseUpToDate
        /// <summary>
        /// versionId is optional and defaults to 0, so a call with no argument passes 0; the
        /// signature says nothing about what 0 selects.
        /// </summary>
        bool IsDatabaseUpToDate(int versionId = 0);
        #endregion

        #region UpdateDocumentSaveState
        /// <summary>
        /// The save state goes in as a BookSaveState, but GetDocumentSaveStatus on the next line
        /// returns a plain int. A caller that round-trips the state has to convert it itself; the
        /// interface does not link the two representations.
        /// </summary>
        int UpdateDocumentSaveState(int documentId, BookSaveState state);
        int GetDocumentSaveStatus(int documentId);
        #endregion
        #region AddStyleValues
        /// <summary>
        /// T is the key type of the value map and the compiler infers it from the dictionary
        /// argument. The owner of the values is named by a StyleValuesRelatedTo value together with
        /// an integer id.
        /// </summary>
        int AddStyleValues<T>(Dictionary<T, object> values, StyleValuesRelatedTo addTo, int addToId);
        #endregion
        #region GetStyleValues
        /// <summary>
        /// T appears only in the return type, so the compiler cannot infer it and every call must
        /// name it explicitly, for example GetStyleValues&lt;T&gt;(styleId) with a concrete key
        /// type in place of T.
        /// </summary>
        Dictionary<T, object> GetStyleValues<T>(int StyleId);
        #endregion
        string GetStyleDefinitionName(int StyleDefinitionId);
        Dictionary<string, int> GetStyleDefinitionEntryIds(int StyleDefinitionId);
        #region AddStyleToStyleSheet
        int AddStyleToStyleSheet<T>(int styleSheetId, Dictionary<T, object> values);
        #endregion
        #region LinkStyleDefinition
        /// <summary>
        /// basedOnId and linkedStyleId are both nullable ints, so either link can be passed as null
        /// independently of the other while styleDefinitionId is always required.
        /// </summary>
        void LinkStyleDefinition(int styleDefinitionId, int? basedOnId, int? linkedStyleId);
        #endregion
        /// <summary>
        /// Returns nothing and fills three separate id lists. Like every out parameter they are
        /// definitely assigned whenever the method returns normally, but being reference types they
        /// may still be null, so callers should check them before iterating.
        /// </summary>
        void GetStyleIds(int stylesheetId, out List<int> styledefinitionIds, out List<int> listStyleIds, out List<int> listSerializationDataIds);

        int GetStylesheetIdFromDocument(int documentId);
        int GetBookCountByStylesheetId(int stylesheetId);
        bool RemoveStylesheetFromDocuments(int stylesheetId);
        string getStylesheetXaml(int styleSheetId);
        Dictionary<int, string> GetStylesheetNames();
        bool UpdateStylesheetName(int stylesheetId, string newName);
        bool DeleteStylesheet(int stylesheetId);
        /// <summary>
        /// Content comes first and the stylesheet id second, the reverse of UpdateStylesheetName
        /// and DeleteStylesheet, which take the id first.
        /// </summary>
        void AddXamlToStylesheet(string json, int stylesheetId);
        int AddStyleSheet(string name);
        #region AddBlackListEntry

        int AddBlackListEntry(string entry, string langshort);
        #endregion AddBlackListEntry
        #region AddCategory

        /// <summary>
        /// A category is located by a parent id and a tree id. GetCategoryId and
        /// DeleteCategoryAllowed take the same pair, so the same name may appear under different
        /// parents or trees.
        /// </summary>
        int AddCategory(string Name, int ParentId, int TreeId);
        #endregion AddCategory
        #region AddDefaultCategories

        bool AddDefaultCategories();
        #endregion AddDefaultCategories
        #region AddDesign

        /// <summary>
        /// Design ids are strings here and in AddDesignToDocument, DeleteDesign, GetDesignXaml and
        /// RemoveADesignFromDocuments, while nearly every other entity in this interface is
        /// addressed by an int.
        /// </summary>
        int AddDesign(string designId, string xaml, string notes);
        #endregion AddDesign
        #region AddDesignToDocument

        int AddDesignToDocument(string id_design, int id_document);
        #endregion AddDesignToDocument
        #region AddExternalDocument

        int AddExternalDocument(string path, int categoryId);
        #endregion AddExternalDocument
        #region AddLanguage

        bool AddLanguage(string languageLong, string languageShort);
        #endregion AddLanguage
        #region AddChildDocument

        /// <summary>
        /// Each of these three takes a PrepareCommandOption first and returns void, so it can only
        /// record work for a later RunPreparedCommandScript, ExecuteBulkUpdate or ExecuteBulkInsert
        /// call. Children are addressed by documentId plus a position inside that document.
        /// </summary>
        void PrepareAddChildDocument(PrepareCommandOption option, int documentId, int position, int moduleId, int paraNum);
        void PrepareUpdateChildDocumentId(PrepareCommandOption option, int documentId, int posInDoc, int newChildDocumentId);
        void PrepareUpdateChildDocumentParaNum(PrepareCommandOption option, int documentId, int posInDoc, int newParaNum);
        #endregion AddChildDocument
        #region GetTranslationCountForDocument (Gross / Net)

        /// <summary>
        /// Three overloads share a name and grow by parameters. The shortest takes only a book,
        /// tree and module flag. The second adds a language, gross and in-progress flags. The third
        /// also reports through an out bool whether in-progress translations were met, which the
        /// others cannot tell.
        /// </summary>
        int GetTranslationCountForDocument(int bookId, DocumentTree tree, bool includeModules);
        int GetTranslationCountForDocument(int bookId, DocumentTree tree, bool includeModules, string langshort, bool gross, bool includeTranslationInProgress);
        int GetTranslationCountForDocument(int bookId, DocumentTree tree, bool includeModules, string langshort, bool gross, bool includeTranslationInProgress, out bool containsTranslationInProgress);
        /// <summary>
        /// The single-id overload returns two maps. The array overload, on the next line, accepts
        /// many documents at once and adds a third map, documentAndModuleIds, so callers needing
        /// the document-to-module grouping must use the array form even for one id.
        /// </summary>
        bool GetDocumentSpanAndTranslationIdsMain(int documentId, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId);
        bool GetDocumentSpanAndTranslationIdsMain(int[] documentIds, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId, out Dictionary<int, HashSet<int>> documentAndModuleIds);
        /// <summary>
        /// The two overloads differ only in whether spanLanguages is returned; both take the
        /// translationIdsBySpanId map produced by GetDocumentSpanAndTranslationIdsMain.
        /// </summary>
        bool GetTranslationUnitForeignLanguages(Dictionary<int, HashSet<int>> translationIdsBySpanIdMain, out Dictionary<int, HashSet<string>> spanLanguages, out Dictionary<int, HashSet<string>> translationSetLanguages);
        bool GetTranslationUnitForeignLanguages(Dictionary<int, HashSet<int>> translationIdsBySpanIdMain, out Dictionary<int, HashSet<string>> translationSetLanguages);
        bool GetSpanLanguagesInProgress(int[] spanIds, out Dictionary<int, HashSet<string>> spanLanguages);
        bool GetSpanStatistics(int[] spanIds, out Dictionary<int, int> spanCharacters, out Dictionary<int, int> spanWords);
        List<int> GetTranslationIdsForDocument(int documentId, DocumentTree tree, bool includeModules);
        /// <summary>
        /// wordsCount and charactersCount are ref, not out, so they must be initialised before the
        /// call and the implementation can read the caller's values as well as overwrite them.
        /// </summary>
        int GetStatisticsForDocument(int bookId, DocumentTree tree, bool includeModules, string mainLangShort, string langshort, bool gross, bool includeTranslationInProgress, ref int wordsCount, ref int charactersCount);

        #endregion GetTranslationCountForDocument (Gross / Net)
        #region AddPdfDocument

        int AddPdfDocument(string path, int documentId);
        #endregion AddPdfDocument
        #region AddPicture

        /// <summary>
        /// Returns one id and hands back a second, pictureId, through out, so a single call yields
        /// both the picture and the set. The Stream variant below takes the same arguments with the
        /// data as a stream instead of a byte array.
        /// </summary>
        int AddPictureAndPictureSet(byte[] data, string datatype, string name, int categoryId, string crc32, string lang, bool unsupported, int width, int height, out int pictureId);
        int AddPictureAndPictureSetFromStream(Stream dataStream, string datatype, string name, int categoryId, string crc32, string lang, bool unsupported, int width, int height, out int pictureId);
        int AddPictureSet(int pictureId, string langShort);
        int AddPictureSetToDocument(int pictureId, int documentId);
        /// <summary>
        /// Unlike the other Prepare methods it takes no PrepareCommandOption, only a document and
        /// the list of set ids.
        /// </summary>
        void PrepareAddPictureSetsToADocument(int documentId, List<int> pictureSetIds);
        int AddPictureToSet(int pictureSetId, int pictureId, string langShort);
        int AddPicture(byte[] data, string datatype, string name, int categoryId, string crc32, bool unsupported, int width, int height);
        int AddPictureFromStream(Stream dataStream, string datatype, string name, int categoryId, string crc32, bool unsupported, int width, int height);
        bool UpdatePicturePreviewData(int pictureId, byte[] data);
        bool UpdatePictureOriginalData(int pictureId, byte[] data);
        bool UpdatePictureOriginalDataFromStream(int pictureId, Stream dataStream);
        /// <summary>
        /// Both the set and the picture id are passed, so a picture is addressed inside a
        /// particular set rather than alone.
        /// </summary>
        bool UpdatePictureLanguage(int pictureSetId, int pictureId, string newLanguage);
        #endregion AddPicture
        #region AddSeperator

        int AddSeperator(string separator, string langshort, bool excludedFromSentence);
        #endregion AddSeperator
        #region AddStyle

        bool AddStyleToSet(int styleSetId, Dictionary<StyleAttribute, object> styles);
        #endregion AddStyle
        #region AddTranslation

        /// <summary>
        /// styleSetId is out, so it is always produced, while translationId is ref and therefore
        /// carries a value in as well as out; callers must initialise it before calling.
        /// </summary>
        bool AddNewTranslation(int spanId, out int styleSetId, ref int translationId);
        bool AddNewTranslationStyle(int spanId, Dictionary<StyleAttribute, object> styles, out int styleSetId, ref int translationId);
        /// <summary>
        /// spanId, styleSetId and translationId are all ref, so the caller's current ids go in and
        /// may come back changed. overrideBlock is optional and false unless passed.
        /// </summary>
        bool AddOrChangeSpan(string span, string langShort, int characters, int words, string crc32, ref int spanId, ref int styleSetId, ref int translationId, bool overrideBlock = false);
        /// <summary>
        /// spanId and styleSetId are out here, unlike AddOrChangeSpan above, so any incoming value
        /// is ignored by the language rules; translationId remains ref.
        /// </summary>
        bool AddNewSpanAndStyle(string span, string langShort, int characters, int words, string crc32, Dictionary<StyleAttribute, object> styles, out int spanId, out int styleSetId, ref int translationId);

        /// <summary>
        /// Takes a map from span id to a list of style set ids, so several style sets per span are
        /// removed in one call.
        /// </summary>
        bool DeleteSpansAndStyles(Dictionary<int, List<int>> spanAndStyleSetIds);
        /// <summary>
        /// categoryId is a nullable int, so null is a legal argument distinct from any category id.
        /// </summary>
        bool UpdateCategoryForTranslationSets(int? categoryId, Dictionary<int, HashSet<int>> tranIdsAndDependencies);
        #endregion AddTranslation

        void PrepareAddParagraphToDocument(PrepareCommandOption option, int bookId, int paraNum, string paraUnique);
        #region AddUser


        /// <summary>
        /// active is passed as an int, whereas GetUserIsActive returns a bool, so callers convert
        /// between the two forms.
        /// </summary>
        int AddUser(string username, string password, int active, int privilegeId);
        #endregion AddUser
        bool Backup(string file, string path);
        int CheckDatabaseVersion();
        /// <summary>
        /// Hands the implementation a delegate of type UpdateSpansXRefTextDelegate; nothing in this
        /// interface reads it back.
        /// </summary>
        void SetDelegates(UpdateSpansXRefTextDelegate updateSpansXRefText);
        int UpdateDatabaseVersion(int currentVersion);
        bool AddMissingTranslationUnitStatuses();
        /// <summary>
        /// All three parameters are optional: filterTranslationSetIds defaults to null, and
        /// addMissing and removeUnnecessary both default to true, so a bare call passes null and
        /// two true flags.
        /// </summary>
        bool SynchronizeTranslationInProgressStatuses(List<int> filterTranslationSetIds = null, bool addMissing = true, bool removeUnnecessary = true);
        #region CreateDatabase

        /// <summary>
        /// The port is passed as a string, matching GetDatabaseListForConnection, rather than as a
        /// number.
        /// </summary>
        bool CreateDatabase(string Database_Name, string User_Name, string Database_Passwort, string Database_Server, string Database_Port);
        #endregion CreateDatabase
        #region CreateDocument

        int CreateDocument(string DocumentName, int version, int category_id, DocumentTree tree, BookSaveState saveState);
        #endregion CreateDocument
        #region delete_Database

        bool delete_Database(string Database_Name);
        #endregion delete_Database
        #region DeleteBlackListEntry

        int DeleteBlackListEntry(int blacklistId);
        #endregion DeleteBlackListEntry
        /// <summary>
        /// Takes the category id together with its parent and tree ids, the same triple used when
        /// adding a category, and answers with a bool separately from the DeleteCategory call
        /// below.
        /// </summary>
        bool DeleteCategoryAllowed(int categoryId, int parentId, int treeId);
        #region DeleteCategory

        bool DeleteCategory(int CategoryId);
        #endregion DeleteCategory
        #region DeleteDesign

        int DeleteDesign(string designId);
        #endregion DeleteDesign
        #region DeleteDocument

        bool DeleteDocument(int documentId);
        bool DeleteDOCXDocumentByDOCXDocumentId(int docxDocumentId);
        #endregion DeleteDocument
        #region DeleteExternalDocument

        /// <summary>
        /// The two overloads are chosen by argument type alone: an int selects the id form, a
        /// string the name form.
        /// </summary>
        int DeleteExternalDocument(int id);
        int DeleteExternalDocument(string name);
        #endregion DeleteExternalDocument
        #region DeleteLanguage

        bool DeleteLanguage(string languageShort);

        bool LanguageInUse(string languageShort);

        int GetLanguageLCID(string langshort);

        string GetLanguageShortByLCID(int lcid);

        /// <summary>
        /// lcid is typed object, so any value, boxed if needed, compiles here; GetLanguageLCID
        /// returns an int, so the two sides are not symmetric in type.
        /// </summary>
        bool UpdateLanguageLCID(string languageShort, object lcid);

        bool SetAsBaseLanguage(string languageShort);
        #endregion DeleteLanguage
        #region DeletePdfDocument

        bool DeletePdfDocument(int documentId);
        #endregion DeletePdfDocument
        #region DeletePicture

        int DeletePicture(int pictureId);
        bool DeletePictureAndPictureSet(int startPictureId);
        int DeletePictureSetByPictureId(int pictureId);
        #endregion DeletePicture
        #region DeleteSeperator

        int DeleteSeperator(int seperatorId);
        #endregion DeleteSeperator
        #region DeleteStyle

        bool DeleteStyles(int styleSetId);

        #endregion DeleteStyle

        int DeleteStatistic(int statisticId);
        #region DeleteUser

        int DeleteUser(string username);
        #endregion DeleteUser
        #region DocumentIsAutoTranslatable

        List<string> DocumentIsAutoTranslatable(int documentId, DocumentTree tree, bool includeModules, string mainLangShort, List<string> targetLanguagesShort);
        #endregion DocumentIsAutoTranslatable
        #region DocumentIsFullyTranslated

        /// <summary>
        /// includeModules and modulesOnly are both optional and default to false. The signature
        /// allows both to be true at once.
        /// </summary>
        bool DocumentIsFullyTranslated(int bookId, string langShort, bool includeModules = false, bool modulesOnly = false);
        #endregion DocumentIsFullyTranslated

        List<string> GetTranslationSetAvailableLanguages(int translationSetId);
        /// <summary>
        /// Returns a nullable bool, so callers must handle three outcomes: true, false and null.
        /// </summary>
        bool? GetIsSegmentationBySentence();
        void InitSegmentation(int segmentation);

        #region GetAllExternalDocumentDetails

        /// <summary>
        /// Each row is a Dictionary keyed by System.Enum, so keys from any enum type can be mixed
        /// in one row and values are object that must be cast by the reader.
        /// </summary>
        List<Dictionary<Enum, object>> GetAllExternalDocumentDetails();
        #endregion GetAllExternalDocumentDetails
        List<Dictionary<Enum, object>> GetAllExternalDocumentNodes();
        #region GetAllLanguages

        /// <summary>
        /// Four overloads of one name. The out List&lt;object[]&gt; form returns rows, the ref pair
        /// requires the caller to pass initialised lists, the out Dictionary form returns a map,
        /// and the parameterless form returns LanguageWrapper objects. Three of them also return an
        /// int.
        /// </summary>
        int GetAllLanguages(out List<object[]> languageListShortAndLongAndFramemaker);
        int GetAllLanguages(ref List<String> languagesShort, ref List<String> languagesLong);
        int GetAllLanguages(out Dictionary<string, string> languages);
        List<LanguageWrapper> GetAllLanguages();
        List<String> GetAllLanguagesLong();
        List<String> GetAllLanguagesLongCombined();
        List<String> GetAllLanguagesShort();
        #endregion GetAllLanguages
        #region GetAllPictureNodesNames

        int GetAllPictureNamesCategories(ref List<string> picNames, ref List<int> categoryIds);
        List<Dictionary<Enum, object>> GetAllPictureNodeDetails();
        /// <summary>
        /// languageShort is optional and defaults to null.
        /// </summary>
        List<Dictionary<Enum, object>> GetAllPictureNodes(string languageShort = null);
        #endregion GetAllPictureNodesNames
        #region GetAllSeperators

        /// <summary>
        /// Three overloads. The first returns the separators directly, the second fills parallel id
        /// and text lists, and the third fills an id-to-text map plus a list of ids excluded from
        /// sentences. All take joinUniversal.
        /// </summary>
        List<string> GetSeperators(string langshort, bool joinUniversal);

        void GetSeperators(string langshort, bool joinUniversal, out List<int> seperatorIds, out List<string> seperators);

        void GetSeperators(string langshort, bool joinUniversal, out Dictionary<int, string> seperators, out List<int> idsExcludedFromSentence);
        /// <summary>
        /// Returns a bool and yields the separator text and its sentence flag through out, so both
        /// outputs are assigned even when the call returns false.
        /// </summary>
        bool GetSeperator(int seperatorId, out string seperator, out bool excludedFromSentence);
        int UpdateSeperator(int seperatorId, string newSeperator, bool excludedFromSentence);
        #endregion GetAllSeperators
        #region GetAllUserNames
        List<String> GetAllUserNames();
        #endregion GetAllUserNames
        #region GetBlackListEntries

        List<String> GetBlackListEntries(string langshort, bool joinUniversal);
        void GetBlackListEntries(string langshort, bool joinUniversal, out List<int> blacklistEntryIds, out List<string> blacklistEntries);

        int GetBlackListEntryId(string entry, string langshort);

        int UpdateBlacklistEntry(int blacklistEntryId, string newEntry);
        #endregion GetBlackListEntries
        #region GetCategories

        int GetCategoryId(string categoryName, int parentId, int treeId);
        string GetCategoryNameById(int CategoryId);
        int GetCategoryParentId(int CategoryId);
        List<Dictionary<Enum, object>> GetCategoriesFromTree(int TreeId);
        int GetCategoryCount();
        #endregion GetCategories
        /// <summary>
        /// Connection control is exposed as OpenConnection and ResetConnection, which return int,
        /// and CloseConnection, which returns nothing; the interface fixes no required order among
        /// them.
        /// </summary>
        int OpenConnection();
        int ResetConnection();
        void CloseConnection();
        bool HasConnectionStringChanged();
        /// <summary>
        /// Server, port, user and password are passed explicitly, so this can query a server other
        /// than the current connection; showMessage is passed in by the caller, and the databases
        /// come back through out.
        /// </summary>
        bool GetDatabaseListForConnection(string dbServer, string dbPort, string dbUser, string dbPassword, bool showMessage, out List<DatabaseInfo> databases);
        #region GetDesign / designs

        string GetDesignIdByDocument(int documentId);
        string GetDesignXaml(string designId);
        List<String> GetDesignXamlAll();
        #endregion GetDesign / designs
        #region GetDocument...

        int GetDocumentCategoryId(int DocumentId);
        List<Dictionary<Enum, object>> GetDocumentDetails();
        int GetDocumentId(string documentName, int categoryId, DocumentTree tree);
        bool GetDocumentIdExists(int documentId);
        List<int> GetParentDocumentIds(int moduleId);

        /// <summary>
        /// tree is a nullable DocumentTree, so null is a legal argument here, unlike the
        /// non-nullable tree in most other document queries.
        /// </summary>
        List<int> GetDocumentIdsByPictureSet(int pictureSetId, DocumentTree? tree);

        /// <summary>
        /// filter is nullable, so null is accepted. statusIdsYes and statusIdsNo are a paired
        /// include and exclude list, the same pair taken by FindTranslations,
        /// GetTranslationSetIdsWithStatus and GetSpanIdsWithStatus.
        /// </summary>
        List<Dictionary<Enum, object>> GetDocumentIdsNamesAndCategorys(DocumentType? filter, DocumentTree tree, List<int> statusIdsYes, List<int> statusIdsNo);
        string GetDocumentName(int DocumentId);
        List<String> GetDocumentNames();
        List<String> GetDocumentsInCategory(int CategoryId);
        string GetDocumentXml(int documentId);
        /// <summary>
        /// Returns a nullable DocumentTree, so callers must handle null.
        /// </summary>
        DocumentTree? GetDocumentTree(int documentId);
        #endregion GetDocument...
        #region GetExternalDocument
        /// <summary>
        /// Returns a MemoryStream object rather than filling one the caller supplies; the
        /// FrameMaker, Office, IDML and XLIFF content methods further down take a caller-supplied
        /// Stream instead.
        /// </summary>
        MemoryStream GetExternalDocumentData(int id);
        int GetExternalDocumentId(string name);
        List<int> GetExternalDocumentIdsByDocument(int documentId);
        string GetExternalDocumentName(int id);
        int GetExternalDocumentNamesAndCategories(ref List<string> names, ref List<int> categoryIds);
        #endregion GetExternalDocument
        #region GetLanguageShortLong
        string GetLanguageLong(string languageShort);
        string GetLanguageShort(string languageLong);
        #endregion GetLanguageShortLong
        #region GetModules
        List<int> GetChildDocumentIds(int documentId);
        int GetChildDocumentCount(int documentId);
        #endregion GetModules
        #region GetPdfDocument
        MemoryStream GetPdfDocumentData(int documentId);
        #endregion GetPdfDocument
        #region GetPictures..

        MemoryStream GetPictureData(int id, out bool unsupported);
        MemoryStream GetPictureData(int id, out bool unsupported, out string datatype);
        MemoryStream GetPreviewPictureData(int id);
        /// <summary>
        /// Hands back the data as a MemoryStream plus two byte arrays, the unsupported flag, the
        /// data type and the checksum in one call.
        /// </summary>
        MemoryStream GetPictureDataCombined(int id, out byte[] bytes, out byte[] originalBytes, out bool unsupported, out string datatype, out string crc32);
        /// <summary>
        /// fallback is optional and false when omitted; the stream variant below has no default, so
        /// callers must pass it.
        /// </summary>
        byte[] GetOriginalPictureData(int id, bool fallback = false);
        void GetOriginalPictureDataIntoStream(int pictureId, bool fallback, Stream stream);
        int GetPictureId(int pictureSetId, string shortLang);
        int GetPictureIdByName(string name, int categoryId, string langShort);
        int GetPictureIdByCRC(string crc);
        /// <summary>
        /// Both lists are ref, so callers must pass initialised lists.
        /// </summary>
        int GetPictureIdsAndLanguages(int pictureSetId, ref List<int> pictureIds, ref List<String> languagesShort);

        Dictionary<String, int> GetAllPictureIdsAndCRCs();
        Dictionary<int, String> GetAllPictureSetIdsAndNames();
        Dictionary<int, Dictionary<int, String>> GetAllPictureIdsAndLanguages();
        List<int> GetPictureSetIdsByDocument(int documentId);
        List<String> GetUsedPictureNames(string likeName, int categoryId);
        Dictionary<String, int> GetCRCsAndPictureSetIdsByDocument(int documentId, string langshort);
        List<int> GetPictureSetIDs();
        string GetPictureName(int id);
        void GetPictureInfo(int id, out string name, out int categoryId, out string languageShort);
        string GetPictureNameByPictureSet(int pictureSetId);
        int GetPictureSetId(int pictureId);
        int GetPictureSetIdByNameCat(string name, int categoryId);
        int GetPictureSetIdByCRC(string crc);
        void GetPictureIdsByCRC(string crc, out int pictureSetId, out int pictureId);
        string GetPictureSvg(int id);
        string GetPictureLanguage(int pictureId);

        bool GetPictureFormatData(int pictureId, out bool unsupported, out int width, out int height, out string extension, out string crc32);

        #endregion GetPictures..

        #region GetSeperator
        int GetSeperatorId(string seperator);
        #endregion GetSeperator
        #region GetSpanText

        List<string> GetSpanForSearchText(string sSearch);
        #endregion GetSpanText
        #region GetStyles...

        int GetSpansAndStyles(int bookId, string langShort, bool includeModules, out List<int> allTranslationIdsOfBook, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);

        int GetSpansAndStyles(int bookId, bool includeModules, string langShort, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles, out Dictionary<int, string> moduleXamls, out Dictionary<int, string> moduleNames);

        /// <summary>
        /// excludeTranslationInProgressForlanguage is an extra language code next to
        /// sourceLangShort. Its target-language counterpart below lacks it and otherwise has the
        /// same shape.
        /// </summary>
        int GetSpansAndStylesSourceLanguage(int bookId, bool includeMNodules, string sourceLangShort, string excludeTranslationInProgressForlanguage, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);

        int GetSpansAndStylesTargetLanguage(int bookId, bool includeMNodules, string targetLangShort, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);
        int GetSpansAndStyles(List<int> translationSetIds, string langShort, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);

        int GetSpansAndStyles(int translationSetId, string langShort, out int spanId, out int styleSetId);

        int GetSpansAndStylesSingle(int translationSetId, string langShort, out int spanId, out String text, out int styleSetId, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);

        int GetSpansAndStyles(int exceptTranslationId, string crc32, string langShort, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);

        int GetStyles(List<int> spanIds, out Dictionary<int, int> spanIdsByTranslationIds, out Dictionary<int, int> styleSetIds, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles);

        int GetStyleDuplicates(Dictionary<int, int> spanIds, out Dictionary<int, List<int>> otherTranslationIds, out Dictionary<int, int> duplicateSpanIds, out Dictionary<int, int> duplicateStyleSetIds, out Dictionary<int, List<int>> duplicateStyleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> duplicateStyles);

        #endregion GetStyles...
        #region GetTranslations...

        List<int> GetDocumentFoundTranslationIds(int documentId, string languageShort);
        int GetStyleSetId(int translationId, int spanId);
        int GetSpansPaired(List<int> sourceSpanIds, string targetLanguage, out Dictionary<int, int> sourceTargetSpanIds, out Dictionary<int, string> targetTexts);

        /// <summary>
        /// Returns void and hands everything back through out. spanIds is keyed by string, while
        /// the other two maps are keyed by int.
        /// </summary>
        void GetDependentTranslations(int spanId, out Dictionary<string, int> spanIds, out Dictionary<int, List<int>> styleSetIds, out Dictionary<int, int> translationIds);
        void GetDependentTranslationIds(int translationId, out HashSet<int> translationIds, out HashSet<int> spanIds);
        bool IsSpanChangeAllowed(string newSpan, int spanId, string langShort);
        /// <summary>
        /// The list overloads return per-id maps, while the single-id overload above returns flat
        /// HashSets. The longer list form also adds a span-to-translation map and span languages.
        /// </summary>
        void GetDependentTranslationIds(List<int> translationIds, out Dictionary<int, HashSet<int>> otherTranslationIds, out Dictionary<int, HashSet<int>> otherSpanIds);
        void GetDependentTranslationIds(List<int> translationIds, out Dictionary<int, HashSet<int>> otherTranslationIds, out Dictionary<int, HashSet<int>> otherSpanIds, out Dictionary<int, HashSet<int>> spanAndTranslationIds, out Dictionary<int, string> spanLanguages);
        Dictionary<int, KeyValuePair<int, int>> GetSpanWordsAndCharacters(List<int> spanIds);

        Dictionary<string, Dictionary<int, string>> GetSpansForCRCs(List<string> crcList);

        Dictionary<int, Dictionary<string, string>> GetTargetSpans(List<int> sourceSpanIds, string sourceLanguageShort, List<string> targetLanguagesShort);
        /// <summary>
        /// SourceTranslationExists is reported separately from the int result, and targetTexts is
        /// keyed by language code from requiredTargetLangShort.
        /// </summary>
        int GetTranslationByUnformattedText(string sourceText, string langShort, List<string> requiredTargetLangShort, out bool SourceTranslationExists, out Dictionary<string, string> targetTexts);
        Dictionary<Enum, object> GetStatisticNode(int statisticId);
        int GetTranslationSpanSetId(int translationSetId, string langShort);

        #endregion GetTranslations...

        #region GetUser...
        bool GetUserAuthentication(string username, string password);
        int GetUserId(string username);
        bool GetUserIsActive(string username);
        string GetUserName(int userId);
        int GetUserPrivilege(string username);
        #endregion GetUser
        #region GetVariableIdsByDocument

        List<int> GetVariableIdsByDocument(int documentId);
        #endregion GetVariableIdsByDocument
        #region RemoveDesign

        int RemoveADesignFromDocuments(string designId);
        int RemoveAPictureSetFromADocument(int pictureSetId, int documentId);

        /// <summary>
        /// Takes the ids to keep, not to remove, so an empty list passes no set to keep.
        /// </summary>
        bool RemovePictureSetsFromADocument(List<int> pictureSetIdsToKeep, int documentId);
        int RemoveDesignsFromADocument(int documentId);
        #endregion RemoveDesign
        #region RemoveModules

        bool RemoveChildDocuments(int documentId);

        /// <summary>
        /// The overload with positionsToKeep keeps the listed positions; the single-argument
        /// overload above has no keep list.
        /// </summary>
        bool RemoveChildDocuments(int documentId, int[] positionsToKeep);
        #endregion RemoveModules
        #region RemoveParagraphs

        /// <summary>
        /// Mixes a keep array of paragraph numbers with separate keep and delete lists of paragraph
        /// unique strings.
        /// </summary>
        bool RemoveParagraphsFromABook(int bookid, int[] paraNumsToKeep, List<string> paraUniquesToKeepList, List<string> paraUniquesToDelete);
        #endregion RemoveParagraphs

        bool RemoveTranslationsFromParagraphs(Dictionary<string, List<int>> dataToKeep);
        bool Restore(string filename);
        void TestConnection(bool showMessage, out bool serverConnected, out bool databaseExists);
        #region UpdateDesign

        int update_tbl_document_has_tbl_design(string desing_id, int document_id);
        #endregion UpdateDesign
        #region UpdateCategory...

        /// <summary>
        /// In UpdateCategoryParent and UpdateDocumentCategory below, the new value comes before the
        /// id it applies to, while UpdateCategoryName and UpdateDocumentName take the id first.
        /// With two int parameters the compiler cannot catch a swapped pair.
        /// </summary>
        bool UpdateCategoryName(int categoryId, string Name);
        bool UpdateCategoryParent(int NewParentId, int CategoryId);
        int UpdateDesignXaml(string designId, string newXaml);
        bool UpdateDocumentCategory(int NewCategoryId, int documentId);
        bool UpdateDocumentName(int documentId, string NewDocumentName);
        int UpdateDocumentStyleSheet(int documentId, int stylesheetId);
        bool UpdateDocumentXml(int DocumentId, string NewXml);
        #endregion UpdateCategory
        #region Update..ExternalDocument..

        /// <summary>
        /// Both parameters are category ids, new first and old second, so the method is keyed by a
        /// category rather than by one document.
        /// </summary>
        int UpdateExternalDocumentCategory(int newCategoryId, int oldCategoryId);
        int UpdateExternalDocumentName(int id, string newName);
        /// <summary>
        /// The string overload takes the new name first and the old name second, opposite to the id
        /// overload above, where the id comes first.
        /// </summary>
        int UpdateExternalDocumentName(string newName, string oldName);

        int UpdatePdfDocumentData(string newPath, int documentId);
        #endregion Update..ExternalDocument..
        #region UpdatePicture..

        /// <summary>
        /// New category first, then the picture set id; both are int, so argument order matters and
        /// is unchecked.
        /// </summary>
        bool UpdatePictureSetCategory(int newCategoryId, int pictureSetId);
        int UpdatePictureCRC(int pictureId, string crc32);

        bool UpdatePictureDataFromFile(int pictureId, string filename);
        bool UpdatePictureData(int pictureId, byte[] data);
        bool UpdatePictureDataAndOriginal(int pictureId, byte[] data, byte[] originalData);
        bool UpdatePictureDataFromStream(int pictureId, Stream dataStream);
        bool UpdatePictureDataAndOriginalFromStream(int pictureId, Stream dataStream, Stream originalDataStream);
        bool UpdatePictureName(int pictureSetId, string newName);
        int UpdatePictureSetPictureId(int pictureSetId, int pictureId, string langShort);
        int UpdatePictureSvg(int pictureId, string newSvg);

        int UpdateStatistic(int statisticId, int newUserId, DateTime newLastChange);
        int UpdatePictureDimensions(int pictureId, int width, int height);
        #endregion UpdatePicture..
        #region UpdateTranslationDocument

        /// <summary>
        /// Builds the PrepareCommandOption that the Prepare methods take, from a total count and a
        /// current count; withTimestamp is optional and false unless passed.
        /// </summary>
        PrepareCommandOption GetPrepareCommandOption(int countTotal, int count, bool withTimestamp = false);
        void PrepareUpdateParagraphInDocument(PrepareCommandOption option, int bookId, int paraNum, string paraUnique);
        void PrepareUpdateTranslationInParagraph(PrepareCommandOption option, string paraUnique, int pos, int translationId);
        #endregion UpdateTranslationDocument
        #region UpdateTranslationParagraph

        void PrepareAddTranslationToParagraph(PrepareCommandOption option, string paraUnique, int position, int translationId);
        #endregion UpdateTranslationParagraph
        /// <summary>
        /// Parameterless executors returning bool; whatever the Prepare methods queued must already
        /// be held by the implementing instance when one of these is called.
        /// </summary>
        bool RunPreparedCommandScript();

        bool ExecuteBulkUpdate();

        bool ExecuteBulkInsert();
        #region FindTransaltions


        /// <summary>
        /// Paging comes from offset and count. Results come back through six out maps, including
        /// books grouped by DocumentTree. filterBookId and bookTranslationIds are optional and null
        /// when omitted.
        /// </summary>
        int FindTranslations(string[] searchTexts, string languageShort, List<int> statusIdsYes, List<int> statusIdsNo, int offset, int count, out Dictionary<int, string> resultingSpanTexts, out Dictionary<string, List<int>> resultingLanguages, out Dictionary<int, List<int>> resultingTranslationIds, out Dictionary<DocumentTree, Dictionary<int, List<int>>> resultingBookIds, out Dictionary<int, string> resultingBookNames, out Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds, int? filterBookId = null, List<int> bookTranslationIds = null);


        int GetAllTerminology(string languageShort, List<int> statusIdsYes, List<int> statusIdsNo, int offset, int count, out Dictionary<int, string> spans, out Dictionary<int, List<int>> translationIds);

        /// <summary>
        /// Takes the same language, status filter and paging parameters as FindTranslations,
        /// without search texts, and adds variantCounts to its outputs.
        /// </summary>
        int FindFormattingVariants(string languageShort, List<int> statusIdsYes, List<int> statusIdsNo, int offset, int count, out Dictionary<int, string> spans, out Dictionary<int, List<int>> translationIds, out Dictionary<int, int> variantCounts, out Dictionary<DocumentTree, Dictionary<int, List<int>>> resultingBookIds, out Dictionary<int, string> resultingBookNames, out Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds);

        #endregion FindTransaltions
        #region GetSpanAllTextsAndId


        int GetSpanTextsAndIds(string langShort, out Dictionary<int, string> spans, out Dictionary<int, List<int>> translationIds);
        #endregion GetSpanAllTextsAndId

        void GetBooksForSearchResults(Dictionary<int, List<int>> searchResultTranslationIds, out Dictionary<DocumentTree, Dictionary<int, List<int>>> bookIds, out Dictionary<int, string> bookNames, out Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds);

        bool CopyRelationsOfDocument(int fromBookId, DocumentTree fromTree, int toBookId, DocumentTree toTree);
        #region Update style

        /// <summary>
        /// T is the key type of the value map and is inferred from the dictionary argument, as in
        /// AddStyleValues.
        /// </summary>
        int UpdateStyleValues<T>(int recordId, Dictionary<T, object> values);

        int GetStyleIdPairs(int stylesheetId, out Dictionary<string, int> styleDefinitionPairs, out Dictionary<string, int> listStylePairs, out Dictionary<string, int> listSerializationDataPairs);
        bool DeleteStylesheetChildren(int stylesheetId);
        Dictionary<int, Dictionary<string, int>> GetStylePropertyKeys(int stylesheetId);
        #endregion Update style

        #region FRAMEMAKER
        int AddFramemakerDocument(int documentId, string name, string originalLanguageShort);
        int CopyFramemakerDocumentExceptXml(int originalFramemakerDocumentId, int documentId, string originalLanguageShort);
        int GetFramemakerDocumentId(int documentId);
        Dictionary<int, int> GetFramemakerDocumentIds(List<int> documentIds);
        /// <summary>
        /// This and the FrameMaker methods below that take a Stream receive it from the caller
        /// rather than returning one; the signature leaves stream position and disposal with the
        /// caller.
        /// </summary>
        bool GetFramemakerXml(int framemakerDocumentId, Stream stream);
        int GetFramemakerDocument(int framemakerDocumentId, out string filename, out string originalLanguageShort);
        bool UpdateFramemakerDocumentXml(int framemakerDocumentId, Stream data);
        bool UpdateFramemakerDocumentOriginalMIF(int framemakerDocumentId, Stream data);
        bool UpdateFramemakerDocumentClipboardXml(int framemakerDocumentId, Stream data);
        bool GetFramemakerDocumentClipboardXml(int framemakerDocumentId, Stream data);
        bool DeleteFramemakerInsets(int framemakerDocumentId);
        bool DeleteFramemakerInsets(List<string> insetIds);
        bool AddFramemakerInset(string insetId, string type, int framemakerDocumentId, Stream stream);
        bool GetFramemakerInsetData(string insetId, Stream stream);
        List<string> GetFramemakerInsetIds(int framemakerDocumentId);
        /// <summary>
        /// insetIdsSourceTarget maps inset ids by string in both directions of the copy, so callers
        /// can relink references after the copy.
        /// </summary>
        bool CopyFramemakerInsets(int sourceFramemakerDocumentId, int targetFramemakerDocumentId, out Dictionary<string, string> insetIdsSourceTarget);
        #region FramemakerLanguages
        int GetFramemakerLanguages(out List<object[]> LanguageCodesAndDescriptions);
        /// <summary>
        /// The new id is typed object, like UpdateLanguageLCID, so any value compiles here.
        /// </summary>
        bool UpdateFramemakerLanguageId(string languageShort, object newFramemakerlanguageId);
        int GetFramemakerLanguageCount();
        bool AddFrameMakerLanguages();
        #endregion FramemakerLanguages
        #region PptxXlsx

        /// <summary>
        /// Both position maps are nested dictionaries of int to int keyed by an outer int, and
        /// paraUniques maps int to string; all three come back through out.
        /// </summary>
        void GetPositionsAndIdsFromDocument(int documentId, bool includeModules, out Dictionary<int, Dictionary<int, int>> translationsPosAndId, out Dictionary<int, Dictionary<int, int>> modulesPosAndId, out Dictionary<int, string> paraUniques);
        #endregion
        #endregion
        #region OFFICE
        #region WORD


        int AddDOCXDocument(int documentID, string name, string originalLanguageShort);

        bool UpdateDOCXDocumentOriginalBytes(int docxDocumentID, byte[] documentBytes);

        /// <summary>
        /// Unlike the PowerPoint, IDML and XLIFF getters, this one also hands back dbVersionNumber.
        /// </summary>
        int GetDOCXDocument(int docxDocumentID, out string filename, out string originalLanguageShort, out int documentId, out int dbVersionNumber);

        int GetDOCXDocumentId(int documentId);

        Dictionary<int, int> GetDOCXDocumentIdsByDocumentIds(int[] docxDocumentIds);

        int GetDOCXDocumentOriginalData(int docxDocumentID, out string filename, out byte[] originalContent);

        string GetDOCXDocumentOriginalLanguage(int docxDocumentId);


        #endregion /WORD
        #region POWERPOINT

        int AddPPTXDocument(int documentID, string name, string originalLanguageShort);

        bool UpdatePPTXDocumentOriginalBytes(int pptxDocumentID, byte[] documentBytes);

        int GetPPTXDocument(int pptxDocumentId, out string filename, out string originalLanguageShort, out int documentId);

        /// <summary>
        /// One pair serves every Office type, selected by an OfficeDocumentType value, instead of
        /// separate per-format methods.
        /// </summary>
        bool UpdateOfficeDocumentContent(OfficeDocumentType type, int officeDocumentId, Stream data);

        bool GetOfficeDocumentContent(OfficeDocumentType type, int officeDocumentId, Stream stream);

        /// <summary>
        /// Takes the byte array itself and answers with a bool.
        /// </summary>
        bool SizeAllowed(byte[] data);

        #endregion / POWERPOINT
        #endregion OFFICE
        #region IDML

        /// <summary>
        /// IDML and XLIFF expose the same method shapes: add, get header, get content into a caller
        /// Stream, update original and current content, and two large-file deletes.
        /// </summary>
        int AddIDMLDocument(int documentID, string name, string originalLanguageShort);

        int GetIDMLDocument(int idmlDocumentId, out string filename, out string originalLanguageShort, out int documentId);

        bool GetIDMLDocumentContent(int idmlDocumentId, Stream stream);

        bool UpdateIDMLDocumentOriginalContent(int idmlDocumentId, Stream data);

        bool UpdateIDMLDocumentContent(int idmlDocumentId, Stream data);

        bool DeleteIDMLOriginalContentLargeFile(int idmlDocumentId);

        bool DeleteIDMLContentLargeFile(int idmlDocumentId);

        #endregion // IDML

        #region XLIFF

        int AddXLIFFDocument(int documentID, string name, string originalLanguageShort);

        int GetXLIFFDocument(int xliffDocumentId, out string filename, out string originalLanguageShort, out int documentId);

        bool GetXLIFFDocumentContent(int xliffDocumentId, Stream stream);

        bool UpdateXLIFFDocumentOriginalContent(int xliffDocumentId, Stream data);

        bool UpdateXLIFFDocumentContent(int xliffDocumentId, Stream data);

        bool DeleteXLIFFOriginalContentLargeFile(int xliffDocumentId);

        bool DeleteXLIFFContentLargeFile(int xliffDocumentId);
        #endregion // XLIFF


        #region SEMANTIC

        #region Seperators

        /// <summary>
        /// AddSeperators and AddBlacklist take whole string arrays for one language, while
        /// AddSeperator and AddBlackListEntry add one entry at a time.
        /// </summary>
        bool AddSeperators(string langshort, string[] seperators);
        bool AddBlacklist(string langshort, string[] blacklist);
        int GetSeperatorCount();
        int GetBlacklistCount();
        #endregion Seperators

        #region Quotationmarks
        /// <summary>
        /// Quotation marks are passed as a Dictionary keyed by System.Enum, so keys from any enum
        /// type compile.
        /// </summary>
        bool UpdateQuotationMarks(string languagesShortId, Dictionary<Enum, string> quotationMarks);
        bool AddQuotationMarks(string languagesShortId, Dictionary<Enum, string> quotationMarks);

        Dictionary<Enum, string> GetQuotationMarks(string languagesShortId);
        int GetQuotationMarkCount();
        #endregion Quotationmarks

        #endregion SEMANTIC

        #region STATUS

        /// <summary>
        /// T is constrained to struct, so only value types such as enums or numbers are accepted
        /// for status. Two dependency maps are passed, one keyed by translation id and one by span
        /// id.
        /// </summary>
        bool AddStatusToTranslationSets<T>(Dictionary<int, HashSet<int>> transIdsAndDependencies, Dictionary<int, HashSet<int>> spanIdsAndDependencies, T status) where T : struct;
        bool AddStatusesToTranslationUnits(List<int> translationIds, List<int> spanIds, List<int> statusIds);
        bool AddStatusesToDocumentTranslationSets(int documentId, List<int> statusIds);
        bool AddStatusesToDocument(int bookId, List<int> statusIds);
        bool RemoveAllStatusesFromSpans(List<int> spanIds);
        bool RemoveAllStatusesFromTranslationSets(List<int> translationIds);
        bool DeleteTranslationsFromParagraphs(List<int> translationIdsToDelete);
        Dictionary<int, List<int>> GetDocumentIDsFromTranslationIds(List<int> translationIDs);
        bool DoesTranslationSetExist(int translationSetID);
        bool DoesSpanExist(int spanID);
        bool UpdateDatabaseStatistics();
        /// <summary>
        /// Both results are keyed by a column enum and hold object values, so each value needs a
        /// cast to its column's type.
        /// </summary>
        Dictionary<TblDatabaseStatisticsColumn, object> GetCurrentValuesFromTblDatabaseStatistics();
        Dictionary<TblDatabaseSettingsColumn, object> GetLicenceLimitsFromTblDatabaseSettings();
        bool UpdateDatabaseStatisticsIfTooOld();
        bool SetLicenseLimits(Dictionary<TblDatabaseSettingsColumn, object> numbers);
        string GetCurrentDatabase();
        bool UpdateTargetLanguagesCountInDatabaseStatistics();
        /// <summary>
        /// Each of these returns a bool and also reports error through out, so a false result alone
        /// does not distinguish an ordinary negative answer from a failure.
        /// </summary>
        bool IsLanguageWarnLevelReached(out bool error, out bool hundredPercentReached, out List<ParameterWithWarnlevel> parameterList);
        bool IsWarnLevelReached(out bool error, out bool hundredPercentReached, out List<ParameterWithWarnlevel> parameterList);

        #endregion STATUS

        #region VARIABLES

        List<Variable> GetAllVariables();
        /// <summary>
        /// languageShortIds is optional and null when omitted.
        /// </summary>
        List<VariableValue> GetVariableValues(Variable var, List<string> languageShortIds = null);
        /// <summary>
        /// As with the warn-level checks, the bool result and the out error flag are separate, so
        /// callers must read error to tell a failed query from a false answer.
        /// </summary>
        bool IsVariableUsed(Variable var, out bool error);
        bool DeleteVariable(Variable var);
        bool DoesVariableExist(Variable var, out bool error);
        bool SaveNewVariable(Variable var);

        bool AddValuesToVariable(Variable var, List<VariableValue> values);
        bool DoesVariableHaveValues(Variable var, out bool error);
        bool DeleteVariableValuesAndTranslations(Variable var);
        bool UpdateVariableComment(string variableName, string alteredComment);
        bool DeleteOneVariableValueAndTranslation(int variableValueId);
        bool UpdateOneVariableTranslation(VariableValue oldValue, VariableValue newValue);
        List<DocumentInfo> GetAllDocumentsForVariable(Variable var, DocumentTree tree);
        List<DocumentInfo> GetAllDocumentsForModules(List<DocumentInfo> modules);
        List<Variable> GetAllVariablesOfDocument(int documentId, DocumentTree tree);
        List<Variable> GetDocumentVariablesAndValues(int documentId, DocumentTree tree, string valueLanguageShort);
        List<Variable> GetVariablesAndValues(string[] variableNames, string valueLanguageShort);
        List<Variable> GetVariablesAndLanguageBasedValues(int[] styleSetIds, string sourceLanguageShort, string targetLanguageShort);
        List<Variable> GetVariablesAndLanguageBasedValues(string[] variableNames, string sourceLanguageShort, string targetLanguageShort);
        bool AddVariableValueTranslations(List<VariableValue> values);
        bool UpdateVariableValueTranslations(List<VariableValue> values);
        #region Values / Translations (incl. Definitions)
        List<DocumentVariableValueSet> GetDocumentVariableValueSets(int documentId);
        DocumentVariableValueSet GetDocumentDefaultVariableValueSet(int documentId);
        int? GetDocumentDefaultVariableValueSetId(int documentId);
        bool AddDocumentVariableValueSet(DocumentVariableValueSet set);
        bool UpdateDocumentVariableValueSet(DocumentVariableValueSet set);
        bool AddVariableValueSetEntry(VariableValueSetEntry entry);
        bool UpdateVariableValueSetEntries(IEnumerable<VariableValueSetEntry> entries);
        /// <summary>
        /// Takes the entries to keep, not those to delete.
        /// </summary>
        bool DeleteVariableValueSetEntriesExcept(List<VariableValueSetEntry> entriesToKeep);
        bool DeleteVariableValueSetEntries(int documentVariableValueSetId);
        #endregion Values / Translations (incl. Definitions)
        #endregion VARIABLES

        #region STATUS
        /// <summary>
        /// Takes a TblStatusValue, while GetTranslationSetIdsWithStatus and GetStatusIdsWithFlag
        /// below take a TblStatusFlag; they are different types.
        /// </summary>
        bool RemoveStatusFromTranslationSet(int translationId, TblStatusValue status);

        bool RemoveStatusesFromTranslationUnits(List<int> translationIds, List<int> spanIds, List<int> statusIds);

        bool RemoveStatusesFromDocumentTranslationSets(int bookId, List<int> statusIds);

        bool RemoveStatusesFromDocument(int bookId, List<int> statusIds);

        bool RemoveStatusesFromDocument(int bookId);

        /// <summary>
        /// translationIds is optional and null when omitted. The second overload instead filters by
        /// include and exclude status id lists.
        /// </summary>
        List<int> GetTranslationSetIdsWithStatus(TblStatusFlag status, int[] translationIds = null);
        List<int> GetTranslationSetIdsWithStatus(List<int> statusIdsYes, List<int> statusIdsNo);
        /// <summary>
        /// languagesShortId is optional and null when omitted.
        /// </summary>
        List<int> GetSpanIdsWithStatus(List<int> statusIdsYes, List<int> statusIdsNo, string languagesShortId = null);
        List<int> GetAllStatusIdsForStatus(TblStatusValue status);
        List<int> GetStatusIdsWithFlag(TblStatusFlag flag, string languageShort = null);
        #endregion STATUS
        #region TERMINOLOGY
        Dictionary<string, string> GetTerminologyPairs(string sourceLanguageShort, string targetLanguageShort, List<int> categoryIds);
        #endregion TERMINOLOGY
        #region VARIANTS
        Dictionary<int, string> GetVariants();
        /// <summary>
        /// The add flag is passed by the caller.
        /// </summary>
        int FindOrAddVariant(string name, bool add);
        Dictionary<int, Dictionary<string, int>> GetVariantsForDOCXDocument(int docxDocumentId, bool includeModules);

        bool AddVariantsToDOCXDocument(int docxDocumentId, Dictionary<string, int> commentsAndVariantIds);

        /// <summary>
        /// Takes the comment ids to keep, as a string array.
        /// </summary>
        bool RemoveVariantsFromDOCXDocument(int docxDocumentId, string[] commentIdsToKeep);
        string GetDOCXDocumentAllCommentTimestamps(int docxDocumentId);
        bool SetDOCXDocumentCommentTimestamps(int docxDocumentId, string timestamps);
        bool UpdateDOCXClipboardHTML(int docxDocumentId, string clipboardHTML);

        bool RemoveLinkFilesFromDOCXDocument(int docxDocumentId);

        bool AddLinkFileToDOCXDocument(int docxDocumentId, string relationshipName, string filename, byte[] data);
        #endregion VARIANTS
        #region SHARED FILES
        string GetSharedPictureDirectory();
        string GetPictureFileCrc32(string fileName);
        bool RegisterPictureFile(string fileName, string crc32);

        string GetSharedDocumentDirectory();

        bool SetSharedPictureDirectory(string sharedPictureDirectory);

        bool SetSharedDocumentDirectory(string sharedDocumentDirectory);


        #endregion SHARED FILES
        #region GENERAL SETTINGS
        /// <summary>
        /// All three outputs are byte, so each value is limited to 0 through 255.
        /// </summary>
        void GetTextLengthVarianceCheckValues(out byte maxPercentage, out byte maxWords, out byte minCharacters);
        /// <summary>
        /// queryAnyway is optional and false when omitted.
        /// </summary>
        Guid GetDatabaseId(bool queryAnyway = false);

        string GetBaseLanguageShort();

        string GetBaseLanguageLong();
        #endregion GENERAL SETTINGS
        #region UPDATES ETC.
        /// <summary>
        /// Returns a bool and also hands back otherHost through out, assigned even when access is
        /// granted.
        /// </summary>
        bool CheckBookAccess(int bookId, out string otherHost);

        Dictionary<string, Dictionary<Enum, object>> GetParagraphsForBook(int bookId);

        HashSet<string> GetParagraphUniques();

        /// <summary>
        /// Takes no PrepareCommandOption and pairs with the parameterless
        /// ExecuteParagraphBulkInsert, which can only act on what earlier calls left in the
        /// instance.
        /// </summary>
        void PrepareInsertParagraph(string paragraphUnique, Dictionary<Enum, object> data);

        bool ExecuteParagraphBulkInsert();

        /// <summary>
        /// Unlike PrepareInsertParagraph, this one takes a PrepareCommandOption and a book id along
        /// with the paragraph data.
        /// </summary>
        void PrepareUpdateParagraph(PrepareCommandOption option, string paragraphUnique, Dictionary<Enum, object> data, int bookId);

        /// <summary>
        /// Both timestamps are nullable, so either can come back null.
        /// </summary>
        void GetDocumentTimestamps(int bookId, out DateTime? createdOn, out DateTime? modifiedOn);

        Dictionary<string, DateTime?> GetDocumentLastTranslationChanges(int bookId, bool includeModules);

        List<string> GetDocumentStatusNames(int bookId);

        List<int> GetDocumentStatusIds(int bookId);

        Dictionary<int, HashSet<int>> GetDocumentTranslationStatusIds(int bookId);

        Dictionary<int, List<int>> GetTranslationStatusIds(List<int> translationIds);

        Dictionary<int, List<int>> GetSpanStatusIds(List<int> spanIds);
        #region Utilitites
        bool SpanIsBlocked(int spanId);

        /// <summary>
        /// Fills five outputs in one call: an id-to-name map, three id lists and an id-to-language
        /// map.
        /// </summary>
        void GetAllStatuses(out Dictionary<int, string> idsAndNames, out List<int> idsForDocument, out List<int> idsForTranslation, out List<int> idsTranslationInProgress, out Dictionary<int, string> idsAndLanguages);

        void GetStatus(int statusId, out string name, out List<TblStatusFlag> flags);
        #endregion Utilitites

        #region StatusSettings
        int AddStatus(string name, List<TblStatusFlag> flags);

        int AddTranslationInProgressStatus(string languagesShortId);

        bool UpdateStatus(int statusId, string name, List<TblStatusFlag> flags);

        bool DeleteStatus(int statusId);

        int GetStatusCount();

        bool AddDefaultStatuses();
        #endregion StatusSettings
        #endregion UPDATES ETC.
        #region CLEANUP
        /// <summary>
        /// These queries return ids, or paragraph unique strings, and the Delete methods below
        /// accept the same list types, so a query result can be passed straight to its matching
        /// delete.
        /// </summary>
        List<int> GetUnjoinedTranslationIds(bool exceptTerminology);
        List<string> GetUnjoinedParagaphIds();
        List<int> GetUnjoinedSpanIds();
        List<int> GetUnjoinedPictureIds();
        List<int> GetUnjoinedPictureSetIds();
        bool DeleteParagraphs(List<string> paraUniquesToDelete);
        bool DeleteTranslationSetsIncludingStylesAndStatuses(List<int> translationIdsToDelete);
        bool DeleteTranslationSets(List<int> translationIdsToDelete);
        bool DeleteSpans(List<int> spanIdsToDelete);
        bool DeletePictures(List<int> pictureIdsToDelete);
        bool DeletePictureSets(List<int> pictureSetIdsToDelete);
        #endregion CLEANUP
        #region LICENCE SETTINGS

        string GetNumber();

        bool UpdateNumber(string newNumber);

        string GetINumber();

        bool UpdateINumber(string newINumber);

        /// <summary>
        /// Takes any IEnumerable of MySqlDSetting names and returns their values as strings keyed
        /// by the same enum.
        /// </summary>
        Dictionary<MySqlDSetting, string> GetGlobalVariables(IEnumerable<MySqlDSetting> names);

        List<int> TEMPGetTranslationIdsWhereGermanHasWingdings();

        #endregion LICENCE SETTINGS
    }




}

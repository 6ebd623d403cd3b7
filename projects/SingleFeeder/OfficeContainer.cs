/*
 * Holds one Word or PowerPoint package opened for editing over a MemoryStream, together with a
 * byte copy of the file as first read, and moves that content between files, the database and a
 * save dialog. Content arrives through ReadData plus LoadFromData, or through LoadFromDatabase.
 * Both end in LoadFromStream, which opens the package, adopts its stream and raises
 * DocumentLoading. Edits reach the stream only when FlushDocumentIntoStream disposes the package,
 * so the database save paths and Dispose flush first. UpdateDataInDB then reopens the same stream
 * so work can continue. The noDocument flag records whether a live package is held and keeps it
 * from being disposed twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Microsoft.Win32;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.Proofing;

namespace SingleFeeder
{
    /// <summary>
    /// Bundles a document name, a Telerik RadDocument and a container of type T for an event
    /// handler.
    /// </summary>
    public class ImportFinishedEventArgs<T> : EventArgs where T : OfficeContainer
    {

        public string DocumentName { get; set; }
        public RadDocument RadDocument { get; set; }
        public T Container { get; set; }
    }

    public class OfficeContainer : IDisposable
    {
        /// <summary>
        /// Raised by LoadFromStream after a package has been opened and noDocument cleared, so
        /// handlers can already read OfficeDocument.
        /// </summary>
        protected event EventHandler DocumentLoading;

        /// <summary>
        /// Copy of the file bytes as first read, kept apart from DocumentStream so edits to the
        /// working stream do not change it.
        /// </summary>
        protected byte[] _originalData;
        private OpenXmlPackage _officeDocument;
        private MemoryStream _documentStream;

        protected string exportLanguage;
        protected OfficeDocumentType type;
        protected BackgroundWorkerWrapper bgwWrapper;
        /// <summary>
        /// True whenever no open package is held: at construction, after a failed database load and
        /// after each flush; LoadFromStream clears it.
        /// </summary>
        protected bool noDocument = false;
        protected IDatabaseCommands dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
        protected IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();
        protected IConfigManager config = SF_Resolver.Resolve<IConfigManager>();
        
        /// <summary>
        /// Replacing the package first disposes the current one, which writes its edits into the
        /// current stream before a new stream can replace it.
        /// </summary>
        protected OpenXmlPackage OfficeDocument
        {
            get { return _officeDocument; }
            set {
                FlushDocumentIntoStream();
                _officeDocument = value;
            }
        }
        /// <summary>
        /// Disposes the previous stream only when a different instance is assigned; reassigning the
        /// same stream, as FlushAndReloadDocument does, keeps it open.
        /// </summary>
        private MemoryStream DocumentStream
        {
            get { return _documentStream; }
            set 
            {
                if (value != _documentStream)
                {
                    DisposeStream();
                    _documentStream = value;
                }
            }
        }
        public string OriginalFilename { get; protected set; }
        public string ImportDirectory { get; protected set; }
        public string ExportDocumentName { get; set; }
        public int DbVersionNumber { get; protected set; }
        public string ExportFilePath { get; set; }
        /// <summary>
        /// Null when ExportFilePath is null or empty, otherwise the folder part of that path.
        /// </summary>
        public string ExportDirectory 
        {
            get
            {
                if (!String.IsNullOrEmpty(ExportFilePath))
                {
                    return Path.GetDirectoryName(ExportFilePath);
                }
                else return null;
            }
        }

        public Stylesheet StylesheetTelerik { get; protected set; }

        /// <summary>
        /// Starts with no package; the document kind chosen here decides in LoadFromStream whether
        /// a Word or a PowerPoint package is opened.
        /// </summary>
        protected OfficeContainer(OfficeDocumentType type)
        {
            noDocument = true;
			this.type = type;
        }

        /// <summary>
        /// With original false the path also becomes ImportDirectory and OriginalFilename and the
        /// bytes are returned; with original true the bytes go only into _originalData and null is
        /// returned.
        /// </summary>
        private byte[] ReadData(string filePath, bool original)
        {
            if (!original)
            {
                ImportDirectory = Path.GetDirectoryName(filePath);
                OriginalFilename = Path.GetFileName(filePath);
            }
            byte[] byteArray = null;
            //Read File
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byteArray = new byte[stream.Length];
                stream.Read(byteArray, 0, (int)stream.Length);
                stream.Close();
            }

            if (original)
            {
                _originalData = byteArray;
                return null;
            }
            return byteArray;
        }
        /// <summary>
        /// Returns the bytes of filePath for loading; _originalData becomes a separate copy of
        /// them, or, when overrideOriginalFilePath is given, the contents of that other file, which
        /// leaves OriginalFilename pointing at filePath.
        /// </summary>
        protected byte[] ReadData(string filePath, string overrideOriginalFilePath = null)
        {
            var newData = ReadData(filePath, false);
            if (String.IsNullOrEmpty(overrideOriginalFilePath))
            {
                _originalData = new byte[newData.Length];
                System.Buffer.BlockCopy(newData, 0, _originalData, 0, newData.Length);
            }
            else
            {
                ReadData(overrideOriginalFilePath, true);
            }
            return newData;
        }
        /// <summary>
        /// On failure the unused stream is disposed, noDocument is set and null is returned.
        /// </summary>
        protected T LoadFromDatabase<T>(int officeDocumentId) where T : OpenXmlPackage
        {
            MemoryStream newStream = new MemoryStream();
            if (dbmanager.GetOfficeDocumentContent(type, officeDocumentId, newStream))
            {
                return this.LoadFromStream<T>(newStream);
            }
            else
            {
                newStream.Dispose();
                noDocument = true;
            }
            return default(T);
        }
        /// <summary>
        /// Copies data into a fresh MemoryStream that the container then owns as DocumentStream.
        /// </summary>
        protected T LoadFromData<T>(byte[] data) where T : OpenXmlPackage
        {
            MemoryStream newStream = new MemoryStream();
            newStream.Write(data, 0, data.Length);
            return this.LoadFromStream<T>(newStream);
        }
        /// <summary>
        /// Does nothing and returns null unless T is WordprocessingDocument or
        /// PresentationDocument. The package kind comes from type, not from T, so T has to agree
        /// with type for the final conversion to succeed.
        /// </summary>
        private T LoadFromStream<T>(MemoryStream newStream) where T : OpenXmlPackage
        {
            if (typeof(T) == typeof(WordprocessingDocument) || typeof(T) == typeof(PresentationDocument))
            {
                // OfficeDocument is assigned before DocumentStream so the old package is flushed
                // into the old stream before that stream is disposed; both kinds are opened
                // editable.
                OfficeDocument = (type == OfficeDocumentType.DOCX) ?
                    (OpenXmlPackage)WordprocessingDocument.Open(newStream, true) :
                    (OpenXmlPackage)PresentationDocument.Open(newStream, true);
                DocumentStream = newStream;

                noDocument = false;
                if (DocumentLoading != null)
                {
                    DocumentLoading(this, EventArgs.Empty);
                }
                return (T)Convert.ChangeType(OfficeDocument, typeof(T));
            }
            return default(T);
        }

		#region IDisposable Members

        /// <summary>
        /// Flushes before disposing the stream, so the package is closed while its stream is still
        /// open to receive its edits.
        /// </summary>
        public void Dispose()
        {
            FlushDocumentIntoStream();
            DisposeStream();
        }

        private void DisposeStream()
        {
            if (_documentStream != null)
            {
                _documentStream.Dispose();
            }
        }

        /// <summary>
        /// Disposing the package is what writes its edits into DocumentStream; the reference is
        /// kept, and noDocument is what stops a second dispose.
        /// </summary>
        public void FlushDocumentIntoStream()
        {
            if (_officeDocument != null && !noDocument)
            {
                _officeDocument.Dispose();
                noDocument = true;
            }
        }

        #endregion

        /// <summary>
        /// The base version does nothing and reports success.
        /// </summary>
        public virtual bool CreateInDB(int documentId, string currentLangShort)
        {
            return true;
        }

        /// <summary>
        /// Writes edits into the stream, then opens that same stream again; because it is the same
        /// instance, the DocumentStream setter does not dispose it.
        /// </summary>
        protected T FlushAndReloadDocument<T>() where T : OpenXmlPackage
        {
            FlushDocumentIntoStream();
            return LoadFromStream<T>(DocumentStream);
        }

        /// <summary>
        /// Writes the whole stream from its start to ExportFilePath, replacing any existing file.
        /// Nothing is flushed here, so only edits that were already flushed appear in the output.
        /// </summary>
        public void SaveExportDocument()
        {
            Console.WriteLine("Office-Container: SaveExportDocument() -> '{0}'", ExportFilePath);
            using (FileStream fileStream = new FileStream(ExportFilePath, FileMode.Create))
            {
                DocumentStream.Seek(0, SeekOrigin.Begin);
                DocumentStream.CopyTo(fileStream);
            }
        }

        /// <summary>
        /// Returns true only when the user confirms a path and that file is not locked; for a
        /// locked file ExportFilePath has already been set to the chosen path, but false is
        /// returned. Without filename, a name is built from ExportDocumentName and exportLanguage.
        /// </summary>
        protected bool RetrieveExportFileNameFromUser(string filename = null)
        {
            if (filename == null)
            {
                filename = helper.BuildFileName(ExportDocumentName, exportLanguage);
            }

            bool? dialogResult = null;
            SaveFileDialog save = null;
            // The dialog runs through Invoke on the background worker's parent dispatcher when
            // there is one, otherwise on the current thread's dispatcher; Invoke waits for the
            // lambda, so save and dialogResult are set when it returns. bgwWrapper has to be set
            // before this is called.
            Dispatcher dispatcher = (bgwWrapper.ParentDispatcher != null) ? bgwWrapper.ParentDispatcher : Dispatcher.CurrentDispatcher;
            dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                // Filter and starting folder follow the document type: DOCX uses the Word
                // settings, any other type the PowerPoint ones.
                save = helper.SafeSaveFileDialog(String.Empty, (type == OfficeDocumentType.DOCX)
                                                    ? SharedTextResources.docxFilter : SharedTextResources.pptxFilter, false,
                                                (type == OfficeDocumentType.DOCX)
                                                    ? config.GetDOCXLastExportPath() : config.GetPPTXLastExportPath());
                save.OverwritePrompt = true;
                save.FileName = filename;
                save.CheckFileExists = false;
                dialogResult = save.ShowDialog();
            }));

            if (dialogResult.HasValue && dialogResult.Value)
            {
                ExportFilePath = save.FileName;
                if (helper.IsFileLocked(new FileInfo(ExportFilePath)))
                {
                    FGMessageBox.Show(String.Format(SharedTextResources.Message_WriteProtected_Format, save.FileName, (type == OfficeDocumentType.DOCX) ? "Word" : "PowerPoint"), SharedTextResources.Message_WriteProtected_Header,
                        MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Leaves the package disposed after saving, so further edits need a reload; UpdateDataInDB
        /// is the variant that reopens it.
        /// </summary>
        protected bool FlushAndUpdateDataInDB(int officeDocumentID)
        {
            FlushDocumentIntoStream();
            DocumentStream.Seek(0, SeekOrigin.Begin);
            return dbmanager.UpdateOfficeDocumentContent(type, officeDocumentID, DocumentStream);
        }
        /// <summary>
        /// The stream is rewound after reloading so the database reads it from the first byte; the
        /// reopened package is returned and success carries the database result.
        /// </summary>
        protected T UpdateDataInDB<T>(int officeDocumentID, out bool success) where T : OpenXmlPackage
        {
            var doc = FlushAndReloadDocument<T>();
            DocumentStream.Seek(0, SeekOrigin.Begin);
            success = dbmanager.UpdateOfficeDocumentContent(type, officeDocumentID, DocumentStream);
            return doc;
        }

        protected bool WarnOrCancelDueToNotFounds<T>(Dictionary<T, List<KeyValuePair<int, List<SFSpan>>>> allSpans, bool canCancelDueToNotFounds = false)
        {
            bool notFoundsInModules;
            return WarnOrCancelDueToNotFounds<T>(allSpans, canCancelDueToNotFounds, -1, out notFoundsInModules);
        }

        /// <summary>
        /// A positive includingModulesOfDocumentId also checks whether that document is fully
        /// translated into exportLanguage, and returns true when the warning dialog answers No.
        /// Zero or a negative value, such as the -1 from the short overload, skips that check, sets
        /// notFoundsInModules to false and leaves the decision to ExportHelper.
        /// </summary>
        protected bool WarnOrCancelDueToNotFounds<T>(Dictionary<T, List<KeyValuePair<int, List<SFSpan>>>> allSpans, bool canCancelDueToNotFounds, int includingModulesOfDocumentId, out bool notFoundsInModules)
        {
            if (includingModulesOfDocumentId > 0)
            {
                var hasNotFounds = ExportHelper.HasNotFounds<T>(allSpans);
                notFoundsInModules = !dbmanager.DocumentIsFullyTranslated(includingModulesOfDocumentId, exportLanguage, true, true);
                return MessageBoxResult.No == ExportHelper.ShowNotFoundWarningMessage(ExportDocumentName, exportLanguage, canCancelDueToNotFounds, hasNotFounds, notFoundsInModules);
            }
            else
            {
                notFoundsInModules = false;
                return ExportHelper.WarnOrCancelDueToNotFounds<T>(allSpans, ExportDocumentName, exportLanguage, canCancelDueToNotFounds);
            }
        }

        /// <summary>
        /// Static, so it can be called without a container; it only shows the too-large message.
        /// </summary>
        public static void NotifiyOfficeDataTooLarge()
        {
            FGMessageBox.Show(
                SharedTextResources.OfficeContainer_msgOfficeDataTooLarge,
                null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// Does the work of the requests that CommandIO hands on: the database checks itself, the
    /// dialogs through the main window (RequestDialog, on the UI thread), the MIF files through
    /// MIFContainer. Runs on the request thread of CommandIO.
    /// </summary>
    class FMClientGUIWorker
    {
        #region Fields

        // the main window's calls: kept as delegates, so that no field names the window's (WPF)
        // type and the worker also runs where WPF does not (Mono)
        private Action<SingleFeederRequest, SingleFeederResponse> requestDialog;
        private Func<bool?> showNumbersTri;
        private IDatabaseCommands dbCommands;
        private IConfigManager config;
        // set by the main window's DialogFinished, which RequestDialog raises before it returns
        private SingleFeederResponse dialogResponse;

        #endregion

        #region Properties

        public bool DatabaseConnectionValid { get; private set; }

        #endregion

        public FMClientGUIWorker(object mainWindow)
        {
            dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            config = SF_Resolver.Resolve<IConfigManager>();
            // the MIF containers of LoadMIF and SaveMIF read and write through these, and the
            // windows' pictures and base language through the span and picture delegates
            MIFContainerBase.SetDatabaseDelegates(dbCommands);
            SFSpan.SetDatabaseDelegates(dbCommands.GetSpansAndStylesSingle, dbCommands.GetBaseLanguageShort, dbCommands.GetBaseLanguageLong);
            SFImageInline.SetDatabaseDelegates(dbCommands);
            if (mainWindow != null)
            {
                JoinWindow(mainWindow);
            }
        }

        // the window's type only here: Mono compiles this only where a window is passed
        private void JoinWindow(object window)
        {
            var mainWindow = (FrameMakerMainWindow)window;
            requestDialog = mainWindow.RequestDialog;
            showNumbersTri = mainWindow.ShowNumbersTri;
            mainWindow.DialogFinished += mainWindow_DialogFinished;
        }

        #region Database

        /// <summary>
        /// Opens the connection anew and sets a DatabaseResponse: the database id, and the
        /// database's version if it is older than the program's.
        /// </summary>
        public void CheckDatabase(ref SingleFeederResponse response)
        {
            string databaseId = null;
            int versionId = 0;
            try
            {
                DatabaseConnectionValid = dbCommands.ResetConnection() > 0;
                if (DatabaseConnectionValid)
                {
                    databaseId = dbCommands.GetDatabaseId().ToString();
                    if (!dbCommands.IsDatabaseUpToDate())
                        versionId = Math.Max(dbCommands.CheckDatabaseVersion(), 1);
                }
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                DatabaseConnectionValid = false;
            }
            response = new SingleFeederDatabaseResponse(databaseId, versionId);
        }

        public void ResetDatabaseConnection()
        {
            DatabaseConnectionValid = false;
            dbCommands.CloseConnection();
        }

        /// <summary>
        /// The last login step: the database must be usable, must be the one the plug-in worked
        /// with (if it names one), and the licence or trial must be in force.
        /// </summary>
        public bool VerifyDatabaseId(SingleFeederHelloRequest hello, ref SingleFeederResponse response)
        {
            if (!ProcessDatabaseRequest(hello, ref response))
                return false;
            string databaseId = ((SingleFeederDatabaseResponse)response).DatabaseId;
            if (!string.IsNullOrEmpty(hello.DatabaseId) && hello.DatabaseId != databaseId)
            {
                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.DatabaseChanged);
                return false;
            }
            NumbersDocument numbers;
            var validator = new NumbersValidator(dbCommands.GetNumber, config.getDBServer, config.getDBName);
            if (!validator.GetNumbers(out numbers) && showNumbersTri() != true)
            {
                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.LoginFailed);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Answers with the DatabaseResponse; an unusable or old database goes to the main window,
        /// which asks for other settings. True if the database can be used.
        /// </summary>
        public bool ProcessDatabaseRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            CheckDatabase(ref response);
            if (!DatabaseConnectionValid || ((SingleFeederDatabaseResponse)response).VersionId > 0)
                response = RequestDialog(request, response);
            return DatabaseConnectionValid && response is SingleFeederDatabaseResponse;
        }

        /// <summary>
        /// Name and type of a stored document; false if there is none.
        /// </summary>
        public bool VerifyDocument(int documentId, out string nameString, out int typeId)
        {
            DocumentTree? tree = dbCommands.GetDocumentTree(documentId);
            nameString = tree.HasValue ? dbCommands.GetDocumentName(documentId) : null;
            typeId = tree.HasValue ? (int)tree.Value : 0;
            return !string.IsNullOrEmpty(nameString);
        }

        public string GetINumber()
        {
            return dbCommands.GetINumber();
        }

        public bool UpdateINumber(string newINumber)
        {
            return dbCommands.UpdateINumber(newINumber);
        }

        #endregion

        #region Requests

        public void ProcessDocumentListRequest(SingleFeederDocumentListRequest request, ref SingleFeederResponse response)
        {
            ProcessRequestSimple(request, ref response);
        }

        /// <summary>
        /// The user picks name and place; FrameMaker then writes the MIF file into the temp folder.
        /// </summary>
        public void ProcessSaveAsRequest(SingleFeederSaveAsRequest request, ref SingleFeederResponse response)
        {
            ProcessRequestSimple(request, ref response);
            var saveAs = response as SingleFeederSaveAsResponse;
            string path = saveAs != null ? saveAs.MIFPath : null;
            if (saveAs != null && FMTempFileManager.ChangeToMIFTempPath(ref path))
                saveAs.MIFPath = path;
        }

        /// <summary>
        /// Stores the MIF file written by FrameMaker as the FrameMaker document of the document.
        /// </summary>
        public void ProcessSaveMIFRequest(SingleFeederSaveMIFRequest request, ref SingleFeederResponse response)
        {
            string name;
            int typeId;
            if (!File.Exists(request.MIFPath) || !VerifyDocument(request.DocumentId, out name, out typeId))
            {
                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.MissingDocument);
                return;
            }
            string languageShort = string.IsNullOrEmpty(request.LanguageShort) ? dbCommands.GetBaseLanguageShort() : request.LanguageShort;
            using (var container = new MIFContainer(request.MIFPath, request.IsUpdate ? request.DocumentId : 0, request.Tree, true))
            {
                container.CreateInDB(request.DocumentId, request.Tree, languageShort);
                response = new SingleFeederSaveMIFResponse(request.DocumentId, container.FramemakerDocumentId, request.Tree);
            }
        }

        /// <summary>
        /// Writes the stored FrameMaker document as a MIF file into the request's temp folder.
        /// </summary>
        public void ProcessLoadMIFRequest(SingleFeederLoadMIFRequest request, ref SingleFeederResponse response)
        {
            int framemakerDocumentId = request.FrameMakerDocumentId > 0 ? request.FrameMakerDocumentId : dbCommands.GetFramemakerDocumentId(request.DocumentId);
            string name;
            int typeId;
            if (framemakerDocumentId <= 0 || !VerifyDocument(request.DocumentId, out name, out typeId))
            {
                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.MissingDocument);
                return;
            }
            string languageShort = string.IsNullOrEmpty(request.LanguageShort) ? dbCommands.GetBaseLanguageShort() : request.LanguageShort;
            string filePath = string.IsNullOrEmpty(request.DocumentName) ? name : request.DocumentName;
            if (!string.IsNullOrEmpty(request.TempPath))
                filePath = Path.Combine(request.TempPath, Path.GetFileNameWithoutExtension(filePath) + ".mif");
            else if (!FMTempFileManager.ChangeToMIFTempPath(ref filePath))
            {
                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.InvalidRequest);
                return;
            }
            using (var container = new MIFContainer(framemakerDocumentId, request.DocumentId, request.Tree ?? (DocumentTree)typeId, true))
            using (Stream stream = File.Create(filePath))
            {
                container.PrepareForExport(null, false, false, languageShort, filePath, null);
                container.GetBackAndWriteMIF(stream, false);
            }
            response = new SingleFeederLoadMIFResponse(request.DocumentId, framemakerDocumentId, name, languageShort, filePath);
        }

        /// <summary>
        /// Requests answered by a dialog of the main window only (lists, pictures, variables).
        /// </summary>
        public void ProcessRequestSimple(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            if (DatabaseConnectionValid || ProcessDatabaseRequest(request, ref response))
                response = RequestDialog(request, null);
        }

        private SingleFeederResponse RequestDialog(SingleFeederRequest request, SingleFeederResponse response)
        {
            dialogResponse = null;
            requestDialog(request, response);
            return dialogResponse;
        }

        private void mainWindow_DialogFinished(object sender, FrameMakerMainWindow.DialogEventArgs e)
        {
            dialogResponse = e.Response;
        }

        #endregion

        #region Variables

        /// <summary>
        /// The database variables of the document's FrameMaker variables (names and values paired
        /// by index), each with the stored value equal to the document's value selected. With
        /// onlyMatchingValues a variable whose value is not stored is excluded.
        /// </summary>
        public List<Variable> ConvertRequestVariables(string[] names, string[] values, string languageShort, bool onlyMatchingValues)
        {
            if (names == null || values == null)
                return null;
            var current = new Dictionary<string, string>();
            for (int i = 0; i < Math.Min(names.Length, values.Length); i++)
                current[names[i]] = values[i];
            string[] databaseNames = dbCommands.GetAllVariables()
                .Select(v => v.Name)
                .Where(n => current.ContainsKey(MIFVariableHelper.GetMIFVariableName(n) ?? string.Empty))
                .ToArray();
            if (databaseNames.Length == 0)
                return null;
            List<Variable> variables = dbCommands.GetVariablesAndValues(databaseNames, languageShort);
            foreach (Variable variable in variables)
            {
                string value = current[MIFVariableHelper.GetMIFVariableName(variable.Name)];
                variable.SelectedValue = variable.Values == null ? null : variable.Values.FirstOrDefault(v => v.Value == value);
                variable.Exclude = onlyMatchingValues && variable.SelectedValue == null;
            }
            return variables;
        }

        /// <summary>
        /// The FrameMaker names and the selected values of the variables the user changed; false if
        /// there are none.
        /// </summary>
        public bool ConvertResponseVariables(List<Variable> variables, out string[] changedNames, out string[] changedValues)
        {
            List<Variable> changed = variables.Where(v => v.IsDirty && !v.Exclude && v.SelectedValue != null).ToList();
            changedNames = changed.Select(v => MIFVariableHelper.GetMIFVariableName(v.Name)).ToArray();
            changedValues = changed.Select(v => v.SelectedValue.Value).ToArray();
            return changed.Count > 0;
        }

        #endregion

        #region Window position

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out NativeRect rect);

        /// <summary>
        /// The place that centres a window of the given size over FrameMaker's main window; false
        /// if FrameMaker's window is not found.
        /// </summary>
        public bool GetCenteredWindowLocation(Rect bounds, out Point location)
        {
            location = new Point();
            try
            {
                Process frameMaker = Process.GetProcessesByName("FrameMaker").FirstOrDefault(p => p.MainWindowHandle != IntPtr.Zero);
                NativeRect rect;
                if (frameMaker == null || !GetWindowRect(frameMaker.MainWindowHandle, out rect))
                    return false;
                location = new Point((rect.Left + rect.Right - bounds.Width) / 2, (rect.Top + rect.Bottom - bounds.Height) / 2);
                return true;
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                return false;
            }
        }

        #endregion
    }
}

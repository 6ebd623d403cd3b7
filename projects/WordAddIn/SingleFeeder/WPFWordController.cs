using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// The WPF side of the Word add-in. It opens the main window of an action on a thread of its
    /// own, hands the action's add-in steps to Word (WPFActionPerformed) and takes it back
    /// (PerformWPFAction), and keeps what the add-in found out about the active document for the
    /// window's controls. Events for the add-in are raised on the thread that created the
    /// controller (Word's).
    /// </summary>
    public class WPFWordController : INotifyPropertyChanged
    {
        /// <summary>
        /// The language an action works in: the ribbon's, or the document's where it has one.
        /// </summary>
        public enum LanguageMode
        {
            Ribbon,
            Available
        }

        #region Fields

        private readonly Thread vstoThread;
        private readonly SynchronizationContext vstoContext;
        private IDatabaseCommands dbCommands;
        private IConfigManager config;
        private IDOCXDataContainer docxData;
        private bool? numbersTriShown;

        /// <summary>
        /// The open WordMainWindow (kept as object, so that the class loads where WPF does not).
        /// </summary>
        private object window;
        private Thread windowThread;

        #endregion

        public WPFWordController()
        {
            vstoThread = Thread.CurrentThread;
            vstoContext = SynchronizationContext.Current;
        }

        #region Events

        public event EventHandler<WPFWordActionEventArgs> WPFActionPerformed;
        public event EventHandler RequestsDataContext;
        public event EventHandler WindowOpening;
        /// <summary>
        /// Carries the window's last action.
        /// </summary>
        public event EventHandler<WPFWordActionEventArgs> WindowClosed;
        /// <summary>
        /// The add-in's functions end for this Word start (the licence or trial was refused).
        /// </summary>
        public event EventHandler AppExit;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public int CurrentDocumentId { get; set; }
        public DocumentTree CurrentDocumentTree { get; set; }
        public string CurrentDocumentPath { get; set; }
        public string CurrentDocumentName { get; set; }
        public int CurrentDOCXDocumentId { get; set; }
        public string RibbonLanguageShort { get; set; }

        /// <summary>
        /// The language of a document opened from the database; empty for other documents.
        /// </summary>
        public string DocumentLanguageShort { get; set; }

        /// <summary>
        /// The answer of the trial window; it is shown once per Word start (null: not yet).
        /// </summary>
        public bool? NumbersTriShown
        {
            get { return numbersTriShown; }
            set
            {
                numbersTriShown = value;
                OnPropertyChanged("NumbersTriShown");
            }
        }

        public IDOCXDataContainer DOCXData
        {
            get
            {
                if (docxData == null)
                {
                    ResetDOCXData();
                }
                return docxData;
            }
        }

        private IDatabaseCommands DbCommands
        {
            get
            {
                SF_Resolver.ResolveOnce(ref dbCommands);
                return dbCommands;
            }
        }

        private IConfigManager Config
        {
            get
            {
                SF_Resolver.ResolveOnce(ref config);
                return config;
            }
        }

        #endregion

        #region Document data

        /// <summary>
        /// Called by the add-in once it has filled in the active document's data.
        /// </summary>
        public void ApplyDocumentProperties()
        {
            CurrentDOCXDocumentId = CurrentDocumentId > 0 ? DbCommands.GetDOCXDocumentId(CurrentDocumentId) : 0;
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Asks the add-in for the active document's data (RequestsDataContext).
        /// </summary>
        public void RequestDataContext()
        {
            OnWindowEvent(() => RequestsDataContext?.Invoke(this, EventArgs.Empty));
        }

        public string GetLanguage(LanguageMode languageMode)
        {
            return languageMode == LanguageMode.Ribbon ? RibbonLanguageShort : GetAvailableLanguage();
        }

        public string GetAvailableLanguage()
        {
            return string.IsNullOrEmpty(DocumentLanguageShort) ? RibbonLanguageShort : DocumentLanguageShort;
        }

        public void ResetDOCXData()
        {
            docxData = new DOCXRunDataContainer(false);
        }

        /// <summary>
        /// Deletes a DOCX exported for Word once Word has taken it in.
        /// </summary>
        public void CleanDocxFilePath(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion

        #region Threads

        /// <summary>
        /// Runs function on Word's thread and returns its result; on Word's thread, or without a
        /// synchronization context there, it runs directly.
        /// </summary>
        public object RunInVSTOThread(Func<object, object> function, object argument)
        {
            if (vstoContext == null || Thread.CurrentThread == vstoThread)
            {
                return function(argument);
            }
            object result = null;
            vstoContext.Send(state => result = function(argument), null);
            return result;
        }

        /// <summary>
        /// True while the add-in's window (or the trial window before it) is open.
        /// </summary>
        public bool IsWaiting()
        {
            return windowThread != null && windowThread.IsAlive;
        }

        #endregion

        #region Window

        /// <summary>
        /// Opens the main window for the action, with nextAction to start in it at once. The window
        /// runs on a thread of its own; there the licence is checked first (the trial window).
        /// </summary>
        public void CallWPFMainWindow(WordAction action, string windowTitle, WPFWordActionEventArgs nextAction)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (IsWaiting())
            {
                return;
            }
            windowThread = new Thread(() =>
            {
                try
                {
                    ShowMainWindow(action, windowTitle, nextAction);
                }
                catch (Exception ex)
                {
                    window = null;
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            });
            windowThread.SetApartmentState(ApartmentState.STA);
            windowThread.IsBackground = true;
            windowThread.Start();
        }

        /// <summary>
        /// Hands the action back to the window after its add-in step.
        /// </summary>
        public void PerformWPFAction(WPFWordActionEventArgs actionEventArgs)
        {
            if (window != null)
            {
                ContinueInWindow(actionEventArgs);
            }
        }

        public void CloseWindow(WPFWordActionEventArgs actionEventArgs)
        {
            if (window != null)
            {
                CloseMainWindow();
            }
        }

        /// <summary>
        /// Word closes: the window goes with it.
        /// </summary>
        public void Shutdown()
        {
            CloseWindow(null);
        }

        /// <summary>
        /// Called by the window at an add-in step: Word performs it.
        /// </summary>
        internal void OnWPFActionPerformed(WPFWordActionEventArgs actionEventArgs)
        {
            OnWindowEvent(() => WPFActionPerformed?.Invoke(this, actionEventArgs));
        }

        private void OnWindowEvent(Action raise)
        {
            RunInVSTOThread(argument =>
            {
                raise();
                return null;
            }, null);
        }

        private void ShowMainWindow(WordAction action, string windowTitle, WPFWordActionEventArgs nextAction)
        {
            if (!CheckNumbers())
            {
                OnWindowEvent(() => AppExit?.Invoke(this, EventArgs.Empty));
                return;
            }
            WordMainWindow mainWindow = new WordMainWindow(this, action, windowTitle, nextAction);
            window = mainWindow;
            OnWindowEvent(() => WindowOpening?.Invoke(this, EventArgs.Empty));
            mainWindow.ShowDialog();
            window = null;
            OnWindowEvent(() => WindowClosed?.Invoke(this, mainWindow.CurrentAction));
        }

        /// <summary>
        /// A valid licence, or the trial window's consent, once per Word start.
        /// </summary>
        private bool CheckNumbers()
        {
            NumbersDocument numbers;
            if (new NumbersValidator(DbCommands.GetNumber, Config.getDBServer, Config.getDBName).GetNumbers(out numbers))
            {
                return true;
            }
            if (NumbersTriShown == null)
            {
                NumbersTriShown = new NumberWindow(false, false, DbCommands.GetINumber, DbCommands.UpdateINumber).ShowNumberWindow();
            }
            return NumbersTriShown == true;
        }

        private void ContinueInWindow(WPFWordActionEventArgs actionEventArgs)
        {
            ((WordMainWindow)window).ContinueAction(actionEventArgs);
        }

        private void CloseMainWindow()
        {
            WordMainWindow mainWindow = (WordMainWindow)window;
            mainWindow.Dispatcher.BeginInvoke(new Action(mainWindow.Close));
        }

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

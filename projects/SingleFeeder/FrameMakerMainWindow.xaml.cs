/*
 * Hosts the program's main window in one of two modes chosen at construction. In code-generator
 * mode a one-shot timer asks for two header files, runs CPPCodeGenerator and closes. Otherwise the
 * window hides in the system tray, and a startup timer creates the FrameMaker worker, a CommandIO
 * and a TcpListenerWrapper that listens on its own thread. Listener state events update the status
 * text, restart the listener, arm shutdown and toggle the controls. Requests from the listener
 * thread are marshalled onto the UI thread with Dispatcher.Invoke, matched to a dialog by request
 * type, and reported back through DialogFinished. Closing only hides the window unless shutdown
 * was armed or the generator mode is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Serialization;
using Application = System.Windows.Application;
using MenuItem = System.Windows.Forms.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for FrameMakerMainWindow.xaml
    /// </summary>
    public partial class FrameMakerMainWindow : Window
    {
        /// <summary>
        /// Carries the response a dialog produced to DialogFinished subscribers; ShowNotfication
        /// raises it with a null response.
        /// </summary>
        public class DialogEventArgs : EventArgs
        {
            public SingleFeederResponse Response { get; private set; }
            public DialogEventArgs(SingleFeederResponse response)
            {
                Response = response;
            }
        }

        #region Fields

        /// <summary>
        /// The DispatcherTimer constructor used below starts the timer at once, so only timers
        /// explicitly set to IsEnabled = false stay idle until armed.
        /// </summary>
        private Timer generateCPPTimer;
        private Timer startListenerTimer;
        private Timer shutdownTimer;
        private Timer enableControlsTimer;
        /// <summary>
        /// Half a second for the generator, listener-start and shutdown timers; the controls timer
        /// uses its own two-second interval.
        /// </summary>
        private TimeSpan timerInterval = TimeSpan.FromSeconds (0.5);

        /// <summary>
        /// Replaced each time startListenerTimer_Tick runs, which happens again after every
        /// Disconnected state.
        /// </summary>
        private TcpListenerWrapper tcpListener;
        private Thread tcpListenerThread;
        // object, which deals with events and executes actions
        private CommandIO commandIO;
        // object with methods for requests from FrameMakerClient to FrameMaker
        private FMClientGUIWorker worker;

        /// <summary>
        /// Created in both modes but only given an icon in InitTrayIcon, so in generator mode its
        /// Icon stays unset and enableControls leaves it alone.
        /// </summary>
        private NotifyIcon nIcon = new NotifyIcon();
        private ContextMenu nMenu;
        private MenuItem mItemStatus;

        /// <summary>
        /// Set only by ShutdownTimer_Tick; together with generateCPP it decides whether
        /// Window_Closing really closes or just hides.
        /// </summary>
        private bool shutdown = false;
        private bool generateCPP = false;
        /// <summary>
        /// Reset before each database connection dialog and set by its SettingsChanged event, so it
        /// reflects only the latest dialog.
        /// </summary>
        bool databaseSettingsChanged = false;

        /// <summary>
        /// Both stay null in generator mode, where no listener is started.
        /// </summary>
        private ISingleFeederRegistry registry = null;
        private IConfigManager config;

        #endregion


        #region Window Properties

        /// <summary>
        /// Set by SetShowing; true while the window is visible to the user.
        /// </summary>
        public bool Showing { get; private set; }

        #endregion


        #region Window Events

        /// <summary>
        /// Raised on the thread that called RequestDialog or ShowNotfication, after the synchronous
        /// Dispatcher.Invoke has returned.
        /// </summary>
        public event EventHandler<DialogEventArgs> DialogFinished;

        #endregion


        #region Window Constructor

        public FrameMakerMainWindow (bool generateCPP = false)
        {
            InitializeComponent();
            // The assignment inside the condition stores the flag and chooses the mode in one
            // step.
            if ((this.generateCPP = generateCPP))
            {
                // Starts immediately, so the generator dialogs appear about half a second after
                // the window's dispatcher begins running.
                generateCPPTimer = new Timer(timerInterval, DispatcherPriority.Normal, generateCPPTimer_Tick, this.Dispatcher);
            } else {
                // The registry is checked before any listener exists, so the port lookup in
                // startListenerTimer_Tick works on a checked registry.
                registry = SF_Resolver.Resolve<ISingleFeederRegistry> ();
                // don't send any messages if registry is not complete
                registry.CheckOrRetryAsAdmin();
                config = SF_Resolver.Resolve<IConfigManager>();
                // Left running, so the listener is started about half a second after construction.
                startListenerTimer = new Timer(timerInterval, DispatcherPriority.Normal, startListenerTimer_Tick, this.Dispatcher);
                // Kept idle until mItemShutdown_Click or a DisconnectedGoodbye state arms it.
                shutdownTimer = new Timer(timerInterval, DispatcherPriority.Normal, ShutdownTimer_Tick, this.Dispatcher) { IsEnabled = false };
                // Kept idle until a non-Action listener state arms it; it then re-enables the
                // controls after two seconds.
                enableControlsTimer = new Timer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, EnableControlsTimer_Tick, this.Dispatcher) { IsEnabled = false };
                InitTrayIcon();
                // Starts hidden in the tray; SetShowing also enables the tray context menu because
                // the window is not visible.
                SetShowing(false);
            }
        }

        private void generateCPPTimer_Tick (object sender, EventArgs e)
        {
            // Disabled first so the tick runs only once, even though the modal dialogs below keep
            // pumping dispatcher messages.
            generateCPPTimer.IsEnabled = false;
            var headerName = string.Format (FMClient.Msg_CodeGeneratorDirectory_Format,
                                            "cliResponse.h",
                                            FMClient.DirectoryFrameMakerClientIO_Caption);
            var sourceName = string.Format (FMClient.Msg_CodeGeneratorDirectory_Format,
                                            "SFLocalization.h",
                                            FMClient.DirectoryFrameMakerClient_Caption);
            MessageBox.Show (FMClient.Msg_CodeGeneratorActive + Environment.NewLine + headerName + Environment.NewLine + sourceName, FMClient.Msg_CodeGenerator);
            Microsoft.Win32.OpenFileDialog headerDialog = new Microsoft.Win32.OpenFileDialog();
            headerDialog.FileName = "cliResponse.h"; // Default file name
            headerDialog.Title    = headerName;
            headerDialog.CheckFileExists = true;

            Microsoft.Win32.OpenFileDialog sourceDialog = new Microsoft.Win32.OpenFileDialog();
            sourceDialog.FileName = "SFLocalization.h"; // Default file name
            sourceDialog.Title = sourceName;
            sourceDialog.CheckFileExists = true;

            // Both file names must match exactly; if either dialog is cancelled or a different
            // file is chosen, nothing is generated and the window just closes.
            if (headerDialog.ShowDialog() == true && Path.GetFileName(headerDialog.FileName) == "cliResponse.h")
            {
                if (sourceDialog.ShowDialog() == true && Path.GetFileName(sourceDialog.FileName) == "SFLocalization.h")
                {
                    string headerDirectory = Path.GetDirectoryName (headerDialog.FileName);
                    string sourceDirectory = Path.GetDirectoryName (sourceDialog.FileName);
                    // The generator gets only the directories; the chosen files serve to locate
                    // them.
                    var generator = new CPPCodeGenerator(headerDirectory, sourceDirectory);
                    MessageBoxImage img;
                    if (generator.Generate())
                    {
                        img = MessageBoxImage.Asterisk;
                        FGMessageBox.Show(FMClient.Msg_CodeGeneratorSuccess, FMClient.Msg_Success, MessageBoxButton.OK, img, MessageBoxResult.OK);
                    } else
                    {
                        img = MessageBoxImage.Hand;
                        FGMessageBox.Show(FMClient.Msg_CodeGeneratorError, null, MessageBoxButton.OK, img, MessageBoxResult.OK);
                    }
                }
            }
            // Window_Closing lets this through because generateCPP is true.
            Close();
        }

        #endregion


        #region Startup

        /// <summary>
        /// Runs once at startup and again after every Disconnected listener state, each time
        /// building a new worker, CommandIO, listener and thread.
        /// </summary>
        private void startListenerTimer_Tick(object sender, EventArgs e)
        {
            // only run once
            startListenerTimer.Stop();

            // init worker for communication with frameMaker
            worker = new FMClientGUIWorker(this);
            // note: no need for background worker to react on command in case of shutdown

            // init worker for communication with FrameMakerClient
            commandIO = new CommandIO(worker);

            // The listener is tied to commandIO, which wraps the worker, so commands received over
            // TCP reach FrameMaker through the worker.
            tcpListener = new TcpListenerWrapper(commandIO, registry.GetFrameMakerClientPort(30169));
            // configure listener to emit status changing events, which should be caught and displayed for testing
            tcpListener.StateChanged += tcpListener_StateChanged;
            // run FrameMakerClientListenerWorker
            tcpListenerThread = new Thread(tcpListener.Listen);
            // Named so the listener thread can be told apart from the UI thread while debugging.
            tcpListenerThread.Name = "FrameMakerMainWindow.tcpListenerThread";
            tcpListenerThread.Start();
        }

        /// <summary>
        /// Called on the listener thread, so every UI change here goes through the Dispatcher.
        /// </summary>
        private void tcpListener_StateChanged (object sender, TcpListenerEventArgs e)
        {
            // synchronize method calls from new thread with UI Thread:
            // use delegate to avoid cross-threading-problems
            PropertyInfo prop = typeof(FMClient).GetProperty("Status_" + e.ListenerState);
            // The status text is looked up by name as a static property of FMClient, e.g. state
            // Action reads "Status_Action"; a state without such a property leaves the text
            // unchanged.
            if (prop != null)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    tbStatus.Text = prop.GetValue(null, null) as string;
                }));
            }
            // on restart of listener: recreate robust connection
            if (e.ListenerState == TcpListenerEventArgs.State.Disconnected && startListenerTimer != null)
            {
                // A plain disconnect restarts the startup timer, which rebuilds the whole listener
                // chain half a second later.
                startListenerTimer.Start();
                // but not if user wishes to quit
            } else if (e.ListenerState == TcpListenerEventArgs.State.DisconnectedGoodbye && shutdownTimer != null) {
                // The null check matters because ShutdownTimer_Tick clears shutdownTimer; a
                // goodbye after shutdown started arms nothing.
                shutdownTimer.IsEnabled = true;
            }
            // disable controls until communication finished
            if (e.ListenerState == TcpListenerEventArgs.State.Action)
            {
                // While a command is being handled, any pending re-enable is cancelled and the
                // buttons and tray menu are locked.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    enableControlsTimer.IsEnabled = false;
                    enableControls (false, false);
                }));
            } else
            {
                // Every other state arms the two-second timer, whose tick turns the controls back
                // on.
                enableControlsTimer.IsEnabled = true;
            }
        }

        #endregion


        #region Show Window

        /// <summary>
        /// Visibility is updated before enableControls runs, because enableControls hands the tray
        /// menu out only when the window is not visible.
        /// </summary>
        private void SetShowing (bool showing)
        {
            Showing = showing;
            if (!Showing)
            {
                Hide();
            }
            Visibility = showing ? Visibility.Visible : Visibility.Hidden;
            bool allButtons = true;
            // With allButtons true the buttons stay enabled either way; only the tray menu depends
            // on the state: hidden gives nMenu, shown gives an empty menu.
            enableControls(!showing, allButtons);
            ShowInTaskbar = showing;
        }

        #endregion


        #region Tray Icon

        /// <summary>
        /// Any exception is logged and swallowed, which can leave the icon partly configured;
        /// enableControls then skips it if no Icon was set.
        /// </summary>
        private void InitTrayIcon()
        {
            try
            {
                nIcon.Icon = Properties.Resources.Logo;

                nIcon.Text = FMClient.ProductName;
                //The visible status can also be changed to show/hide the tray icon
                nIcon.Visible = true;

                //Call this if you want to show the pop-up notification which would appear.
                nIcon.ShowBalloonTip (5000, FMClient.Msg_Starting_Header, FMClient.Msg_Starting, ToolTipIcon.Info);

                // only double click should change visibility of window
                nIcon.DoubleClick += new EventHandler(nIcon_DoubleClick);

                // add Context Menu
                mItemStatus = new MenuItem { Text = FMClient.MItem_Status, DefaultItem = true };
                // The status entry shares the double-click handler, so both show the window.
                mItemStatus.Click += new EventHandler (nIcon_DoubleClick);
                MenuItem mItemConnection = new MenuItem { Text = FMClient.MItem_DbConnection };
                mItemConnection.Click += new EventHandler (mItemDbConnection_Click);
                MenuItem mItemShutdown = new MenuItem { Text = FMClient.MItem_Shutdown };
                mItemShutdown.Click += new EventHandler (mItemShutdown_Click);
                // Built once and kept in nMenu so enableControls can swap it in and out of the
                // icon.
                nMenu = new ContextMenu();
                nMenu.MenuItems.AddRange (new MenuItem[]
              {
                  mItemStatus, mItemConnection, mItemShutdown
              });
                nIcon.ContextMenu = nMenu;
            } catch (Exception e)
            {
                SimpleHelper.LogExceptionAndMethod (e);
            }
        }

        //Double Click
        private void nIcon_DoubleClick (object sender, EventArgs e)
        {
            SetShowing(true);
        }

        /// <summary>
        /// The controls stay locked while the modal connection dialog is open.
        /// </summary>
        private void mItemDbConnection_Click (object sender, EventArgs e)
        {
            enableControls (false, false);
            AddInDatabaseConnectionWindow connectionDialog = new AddInDatabaseConnectionWindow();
            // store and check if there are any changes
            databaseSettingsChanged = false;
            connectionDialog.SettingsChanged += connectionDialog_SettingsChanged;
            connectionDialog.ShowDialog();
            // if something was changed reset command Pipe
            if (!shutdown && databaseSettingsChanged)
            {
                // After a settings change the worker resets its database connection and an open
                // TCP connection is ended with Quit(false), unlike Quit(true) used when closing.
                worker.ResetDatabaseConnection();
                if (tcpListener.Connected)
                {
                    tcpListener.Quit (false);
                }
            }
            // Unlocks only the controls; buttonsEnabled stays false.
            enableControls (true, false);
        }

        #region Buttons

        // do not allow changes to the connection while listening on the port
        // do not allow window to be hidden while listening
        private void enableControls(bool isEnabled, bool buttonsEnabled = false)
        {
            // Skipped during shutdown and whenever the tray icon has no Icon, as in generator mode
            // or after a failed InitTrayIcon.
            if (!shutdown && nIcon != null && nIcon.Icon != null)
            {
                // disable Context menu while listening
                nIcon.ContextMenu =  isEnabled && Visibility != Visibility.Visible ? nMenu : new ContextMenu();
            }
            // Buttons are enabled if either flag is true, e.g. enableControls(false, true) from
            // SetShowing(true) keeps them usable.
            btnDbConnection.IsEnabled = btnCancel.IsEnabled = btnShutdown.IsEnabled = isEnabled || buttonsEnabled;
        }

        /// <summary>
        /// One-shot: disables itself before unlocking the controls.
        /// </summary>
        private void EnableControlsTimer_Tick(object sender, EventArgs e)
        {
            enableControlsTimer.IsEnabled = false;
            enableControls (true, false);
        }

        /// <summary>
        /// Shared click handler for the three window buttons; it picks the action by comparing the
        /// sender.
        /// </summary>
        private void buttonClick (object sender, RoutedEventArgs e)
        {
            if (btnDbConnection.Equals (sender))
            {
                mItemDbConnection_Click (sender, e);
            } else if (btnShutdown.Equals (sender)) {
                mItemShutdown_Click (sender, e);
            } else if (btnCancel.Equals (sender)) {
                // Cancel only hides the window, because Window_Closing cancels the close unless
                // shutdown is set.
                Close();
            }
        }

        private void connectionDialog_SettingsChanged (object sender, EventArgs e)
        {
            databaseSettingsChanged = true;
        }

        #endregion

        private void mItemShutdown_Click(object sender, EventArgs e)
        {
            // Shutdown is delayed to the timer tick instead of closing inside the menu click.
            shutdownTimer.Start();
        }

        private void ShutdownTimer_Tick(object sender, EventArgs e)
        {
            // The flag must be set before Close so Window_Closing tears everything down instead of
            // hiding.
            shutdown = true;
            shutdownTimer.IsEnabled = false;
            // Cleared so a later DisconnectedGoodbye state cannot re-arm it.
            shutdownTimer = null;
            Close();
        }

        //Closing
        private void Window_Closing (object sender, CancelEventArgs e)
        {
            // quit only, if markers from armed mItemShutdown are found:
            if (shutdown || generateCPP)
            {
                //      1. FrameMakerClientListener ends
                if (tcpListener != null)
                {
                    // no need to listen to TCP anymore
                    tcpListener.Quit (true);
                }
                //      2. Tray Icon is disposed
                if (nIcon != null)
                {
                    // Runs after the listener is told to quit.
                    DisposeTrayIcon();
                }
                //      3. Dispose and Close all Windows in the applications Windowlist 
                // but generate could result in System Window being present
                CloseAbandonedWindows();
            }
            // otherwise the program continues to run in background: Thus: do not close
            else
            {
                // Hides the window and cancels the close so the program keeps running in the tray.
                SetShowing(false);
                e.Cancel = true;
            }
        }

        private void DisposeTrayIcon()
        {
            // Hidden before disposal so the icon leaves the tray.
            nIcon.Visible = false;
            nIcon.Dispose();
        }

        #endregion


        #region FrameMakerClientListenerWorker Calls (Delegates)

        /// <summary>
        /// Blocks the calling listener thread until the modal notification is closed, then raises
        /// DialogFinished with no response.
        /// </summary>
        internal void ShowNotfication (string message, string header)
        {
            // Uses the fully qualified dispatcher types, the same as the aliased
            // DispatcherPriority and ThreadStart used elsewhere.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
            {
                FMNotificationWindow window = new FMNotificationWindow(this, message, header);
                window.ShowDialog();
            }));
            FireDialogFinished(null);
        }

        /// <summary>
        /// The closure updates the captured response, so after the synchronous Invoke the value
        /// passed to FireDialogFinished is whatever the dialogs set.
        /// </summary>
        internal void RequestDialog (SingleFeederRequest request, SingleFeederResponse response)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                try
                {
                    // Response checks run first, so a database error is handled before any request
                    // dialog; if neither claims the call, the request is rejected as unknown.
                    if (!CallDialogForResponse(ref response) && !CallDialogForRequest(request, ref response))
                    {
                        response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.UnknownRequest);
                    }
                } catch (Exception e) {
                    SimpleHelper.LogExceptionAndMethod (e);
                    // Any exception from a dialog is logged and turned into a RemoteError
                    // rejection instead of reaching the listener thread.
                    response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.RemoteError);
                }
            }));
            FireDialogFinished(response);
        }

        private bool CallDialogForRequest (SingleFeederRequest request, ref SingleFeederResponse response)
        {
            // The first handler that recognises the request wins; the two variable handlers both
            // take SingleFeederInsertVariableRequest and are told apart by an empty or set
            // VariableName.
            return ShowDocumentListWindow(request, ref response)
                || ShowSaveAsWindow(request, ref response)
                || ShowPictureListWindow(request, ref response)
                || ShowVariableOverviewWindow(request, ref response)
                || ShowVariableValueWindow(request, ref response)
                || ShowVariableSelectionWindow(request, ref response);
        }

        private bool CallDialogForResponse (ref SingleFeederResponse response)
        {
            return ShowDatabaseErrorMessage(ref response);
        }

        /// <summary>
        /// Handles database responses: a positive VersionId shows the old-version message, a
        /// redirect configuration shows the redirect message, and otherwise the user may fix the
        /// connection.
        /// </summary>
        private bool ShowDatabaseErrorMessage (ref SingleFeederResponse response)
        {
            SingleFeederDatabaseResponse dbResponse = response as SingleFeederDatabaseResponse;
            if (dbResponse != null)
            {
                string message = null;
                string header = null;
                bool showRedirectMessage = true;
                if (dbResponse.VersionId > 0)
                {
                    message = SharedTextResources.Message_OldDbVersion;
                    header = SharedTextResources.Message_OldDbVersion_Header;
                } else if (config.GetIsRedirect())
                {
                    message = SharedTextResources.Message_PluginNoDbConnectionRedirect;
                    header = SharedTextResources.Message_PluginNoDbConnection_Header;
                } else
                {
                    // ask user to change the settings
                    showRedirectMessage = false;
                    var connectionDialog = new AddInDatabaseConnectionWindow();
                    new FMWindowCentering (this, connectionDialog);
                    // If the new settings give a valid connection, the response as updated by
                    // CheckDatabase is kept and true is returned.
                    if (connectionDialog.ShowDialog() == true)
                    {
                        // check again
                        worker.CheckDatabase (ref response);
                        if (worker.DatabaseConnectionValid)
                        {
                            return true;
                        }
                    }
                }
                if (showRedirectMessage)
                {
                    var errorWindow = new FMNotificationWindow(this, message, header);
                    errorWindow.ShowDialog();
                }
                // Every other path ends in a cancel, including a declined connection dialog, which
                // shows no extra message.
                response = new SingleFeederCanceledResponse();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callable from any thread; returns null when the database connection is invalid and only
        /// a warning is shown.
        /// </summary>
        public bool? ShowNumbersTri()
        {
            bool? dialogResult = null;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
            {
                if (worker.DatabaseConnectionValid)
                {
                    var numberWindow = new NumberWindow(false, false, worker.GetINumber, worker.UpdateINumber);
                    new FMWindowCentering (this, numberWindow);
                    dialogResult = numberWindow.ShowDialog();
                } else
                {
                    FGMessageBox.Show(SharedTextResources.Message_InvalidNumbersAddIn, SharedTextResources.Message_InvalidNumbersAddIn_Header, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }));
            return dialogResult;
        }

        /// <summary>
        /// Accepts five Tree/Next pairs; any other pair, including Document with Import or a null
        /// value, is rejected as unknown.
        /// </summary>
        private bool ShowDocumentListWindow(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            var req = request as SingleFeederDocumentListRequest;
            if (req != null)
            {
                string caption = null;
                DocumentTree? tree = req.Tree;
                SingleFeederDocumentListRequest.NextAction? next = req.Next;
                if (tree == DocumentTree.Document && next == SingleFeederDocumentListRequest.NextAction.Open)
                {
                    caption = FMClient.FMChooseMIF_OpenDocument_title;
                } else if (tree == DocumentTree.Module && next == SingleFeederDocumentListRequest.NextAction.Open)
                {
                    caption = FMClient.FMChooseMIF_OpenModule_title;
                } else if (tree == DocumentTree.TextBlock && next == SingleFeederDocumentListRequest.NextAction.Open)
                {
                    caption = FMClient.FMChooseMIF_OpenTextBlock_title;
                } else if (tree == DocumentTree.Module && next == SingleFeederDocumentListRequest.NextAction.Import)
                {
                    caption = FMClient.FMChooseMIF_ImportModule_title;
                } else if (tree == DocumentTree.TextBlock && next == SingleFeederDocumentListRequest.NextAction.Import)
                {
                    caption = FMClient.FMChooseMIF_ImportTextBlock_title;
                } else
                {
                    Console.WriteLine("FrameMakerMainWindow.ShowDocumentListWindow(): Combination of Tree {0} and Next {1} is not supported.", tree, next);
                    response = new SingleFeederRejectedResponse (SingleFeederRejectedResponse.RejectionCause.UnknownRequest);
                    return true;
                }
                // present dialog
                var docWindow = new FMChooseMIFWindow(this, caption, (DocumentTree)tree, (SingleFeederDocumentListRequest.NextAction)next);
                if (ShowDialog (docWindow) == true)
                {
                    response = new SingleFeederLoadMIFResponse (docWindow.DocumentId, docWindow.FramemakerDocumentId, docWindow.DocumentName, docWindow.LanguageShort);
                } else
                {
                    response = new SingleFeederCanceledResponse();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the Save As dialog from the request's current path, tree and document id.
        /// </summary>
        private bool ShowSaveAsWindow(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            var req = request as SingleFeederSaveAsRequest;
            if (req != null)
            {
                string currentPath = req.CurrentPath;
                DocumentTree? tree = req.Tree;
                int? updatedId = req.UpdateDocumentId;
                // init a few values
                string currentName;
                if (!string.IsNullOrEmpty(currentPath))
                {
                    // Only the bare name is shown, e.g. a path ending in "Manual.fm" becomes
                    // "Manual"; an empty path uses FMClient.EmptyDocumentName.
                    currentName = Path.GetFileNameWithoutExtension(currentPath);
                } else
                {
                    currentName = FMClient.EmptyDocumentName;
                }
                // present dialog
                var saveAsWindow = new FMSaveAsWindow(this, currentName, (DocumentTree)tree, (int)updatedId);
                if (ShowDialog (saveAsWindow) == true)
                {
                    // The last argument is true when the saved document id equals the id the
                    // request asked to update.
                    response = new SingleFeederSaveAsResponse(saveAsWindow.CurrentDocumentName,
                        saveAsWindow.DocumentId,
                        saveAsWindow.CurrentDocumentTree.GetValueOrDefault(),
                        saveAsWindow.CurrentDocumentName,
                        (int)updatedId == saveAsWindow.DocumentId);
                } else
                {
                    response = new SingleFeederCanceledResponse();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the picture chooser for the request's language; a confirmed choice returns the
        /// picture path.
        /// </summary>
        private bool ShowPictureListWindow(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            var req = request as SingleFeederPictureListRequest;
            if (req != null)
            {
                // present dialog
                var pictureWindow = new FMChoosePictureWindow(this, req.LanguageShort);
                if (ShowDialog (pictureWindow) == true)
                {
                    response = new SingleFeederImportPictureResponse (pictureWindow.PicturePath);
                } else
                {
                    response = new SingleFeederCanceledResponse();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles insert-variable requests without a name, where the user first picks a variable.
        /// </summary>
        private bool ShowVariableOverviewWindow(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            var req = request as SingleFeederInsertVariableRequest;
            if (req != null && string.IsNullOrEmpty (req.VariableName))
            {
                // present dialog
                var selectVariableWindow = new FMVariableOverviewWindow(this);
                if (ShowDialog (selectVariableWindow) == true)
                {
                    string variableName = selectVariableWindow.VariableName;
                    if (!string.IsNullOrEmpty (variableName))
                    {
                        // Sends both the chosen name and its MIF form from MIFVariableHelper.
                        response = new SingleFeederInsertVariableResponse (variableName, MIFVariableHelper.GetMIFVariableName(variableName));
                    } else
                    {
                        Console.WriteLine ("ERROR: ShowVariableOverviewWindow(): Dialog has no variable name");
                        // A confirmed dialog with no name counts as an error, not a cancel.
                        response = new SingleFeederRejectedResponse (SingleFeederRejectedResponse.RejectionCause.RemoteError);
                    }
                } else
                {
                    response = new SingleFeederCanceledResponse();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles insert-variable requests that already name a variable, where only its value is
        /// edited.
        /// </summary>
        private bool ShowVariableValueWindow(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            var req = request as SingleFeederInsertVariableRequest;
            if (req != null && !string.IsNullOrEmpty (req.VariableName))
            {
                // present dialog
                var valueWindow = new FMVariableEditorWrapper(this, req.VariableName, req.ExistingValue);
                if (valueWindow.ShowDialog() == true)
                {
                    string variableValue = valueWindow.SelectedVariableValue;
                    if (!string.IsNullOrEmpty (variableValue))
                    {
                        // The response is built from the original request plus the chosen value.
                        response = new SingleFeederInsertVariableResponse (req, variableValue);
                    } else
                    {
                        Console.WriteLine ("ERROR: ShowVariableValueWindow(): Dialog has no variable value");
                        response = new SingleFeederRejectedResponse (SingleFeederRejectedResponse.RejectionCause.RemoteError);
                    }
                } else
                {
                    response = new SingleFeederCanceledResponse();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts the request's variable names and values for the request language, or the base
        /// language when none is given.
        /// </summary>
        private bool ShowVariableSelectionWindow(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            var req = request as SingleFeederUpdateVariablesRequest;
            if (req != null)
            {
                List<Variable> availableVariables = worker.ConvertRequestVariables (req.CurrentVariableNames, req.CurrentVariableValues, req.LanguageShort ?? SFSpan.GetBaseLanguageShort(), false);
                // With no variables the user is told so and the request is cancelled without
                // opening the selection dialog.
                if (availableVariables == null || availableVariables.Count == 0)
                {
                    new FMNotificationWindow (this, FMClient.Msg_NoVariables, SharedTextResources.ErrorHeader).ShowDialog();
                    response = new SingleFeederCanceledResponse();
                    return true;
                }
                // present dialog
                var variableWindow = new FMVariableSelectionWrapper(this, req.DocumentId, req.LanguageShort ?? SFSpan.GetBaseLanguageShort(), availableVariables);
                if (variableWindow.ShowDialog() == true)
                {
                    string[] changedNames;
                    string[] changedValues;
                    // The changed names and values are read back from availableVariables after the
                    // dialog; if conversion fails the request is cancelled.
                    if (worker.ConvertResponseVariables (availableVariables, out changedNames, out changedValues))
                    {
                        response = new SingleFeederUpdateVariablesResponse (changedNames, changedValues);
                        return true;
                    }
                }
                response = new SingleFeederCanceledResponse();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subscribers are checked first because raising an event with none attached would throw.
        /// </summary>
        private void FireDialogFinished (SingleFeederResponse response)
        {
            if (DialogFinished != null)
            {
                DialogFinished (this, new DialogEventArgs (response));
            }
        }

        #endregion


        #region Dialog

        /// <summary>
        /// Blocks the caller until the modal progress window closes.
        /// </summary>
        public void RunBackgroundWorkerInProgressWindow (BackgroundWorkerWrapper bgw, object startArgument, RunWorkerCompletedEventHandler complete)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                FMProgressWindow progressWindow = new FMProgressWindow(this, bgw, startArgument, complete);
                progressWindow.ShowDialog();
            }));
        }

        #endregion


        #region Util

        /// <summary>
        /// Shows the dialog modally and returns its DialogResult.
        /// </summary>
        private bool? ShowDialog (Window dialog)
        {
            return dialog.ShowDialog();
        }

        public void CenterWindowInFrameMaker (Window window)
        {
            // Uses the rendered size, so it is meaningful only once the window has been laid out.
            Rect bounds = new Rect (window.Left, window.Top, window.ActualWidth, window.ActualHeight);
            Point newLocation;
            // If the worker cannot compute a position, the window keeps its current location.
            if (worker.GetCenteredWindowLocation (bounds, out newLocation))
            {
                window.Left = newLocation.X;
                window.Top  = newLocation.Y;
            }
        }

        private void CloseAbandonedWindows ()
        {
            // on quitting the program: the main window is not visible
            // all other windows could still be present
            Window[] allWindows = Application.Current.Windows.OfType<Window>().Where(win => win != this).ToList().ToArray();
            foreach (Window openWindow in allWindows)
            {
                // Windows with a public parameterless ReleaseAndClose method are released through
                // it; all others are simply closed.
                var releaseMethod = openWindow.GetType().GetMethod("ReleaseAndClose", Type.EmptyTypes);
                if (releaseMethod != null)
                {
                    releaseMethod.Invoke (openWindow, null);
                } else
                {
                    openWindow.Close();
                }
            }
        }

        #endregion

    }
}

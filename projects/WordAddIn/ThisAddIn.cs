using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Tools.Word;
using SingleFeeder;
using Application = Microsoft.Office.Interop.Word.Application;
using Console = System.Console;
using Document = Microsoft.Office.Interop.Word.Document;
using Process = System.Diagnostics.Process;
using Thread = System.Threading.Thread;
using Variable = Microsoft.Office.Interop.Word.Variable;

namespace SingleFeederWordAddIn
{
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    [global::Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        public ThisAddIn(Microsoft.Office.Tools.Word.ApplicationFactory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        #region Fields

        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        internal Microsoft.Office.Tools.SmartTagCollection VstoSmartTags;
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        internal Microsoft.Office.Interop.Word.Application Application;
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private object missing = Type.Missing;
        private ISingleFeederRegistry registry;
        private IDatabaseCommands dbCommands;
        private IConfigManager config;
        private readonly WordAction[] NonWindowActions = { };
        private bool? numbersTriShown;
        private SingleFeederWordRibbon ribbon;
        private WordAction[] openActions = new[]
            { 
                WordAction.InsertVariableToDb,
                WordAction.InsertVariableFromDb,
                WordAction.Create,
                WordAction.CreateSaved
            };
        private WPFWordController controller;
        private AddInActionSelector actionSelector;
        private bool enabled;
        #endregion

        #region Startup/Shutdown Events

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = base.GetHostItem<Microsoft.Office.Interop.Word.Application>(typeof(Microsoft.Office.Interop.Word.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void InitializeData()
        {
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
            this.VstoSmartTags.BeginInit();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.VstoSmartTags.EndInit();
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
            this.VstoSmartTags = Globals.Factory.CreateSmartTagCollection(null, null, "VstoSmartTags", "VstoSmartTags", this);
        }
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            ((IDisposable)this.VstoSmartTags).Dispose();
            ((IDisposable)this.CustomTaskPanes).Dispose();
            base.OnShutdown();
        }

        private void InternalStartup()
        {
            this.Startup += ThisAddIn_Startup;
            this.Shutdown += ThisAddIn_Shutdown;
        }

        #endregion


        #region Properties

        public SingleFeederWordRibbon Ribbon
        {
            get
            {
                if (ribbon == null)
                {
                    ribbon = new SingleFeederWordRibbon();
                    ribbon.ButtonClick += OnRibbonButtonClick;
                }
                return ribbon;
            }
        }


        public WPFWordController Controller
        {
            get
            {
                SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
                if (controller == null)
                {
                    try
                    {
                        controller = new WPFWordController();
                        controller.WPFActionPerformed += PerformAddInAction;
                        controller.RequestsDataContext += controller_RequestsDataContext;
                        controller.WindowOpening += controller_WindowOpening;
                        controller.WindowClosed += controller_WindowClosed;
                        controller.AppExit += controller_AppExit;
                        controller.NumbersTriShown = numbersTriShown;
                        controller.PropertyChanged += controller_PropertyChanged;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(@"Error while getting WPFWordController: {0}", ex);
                    }
                }
                return controller;
            }
        }

        void controller_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NumbersTriShown")
            {
                numbersTriShown = Controller.NumbersTriShown;
            }
        }

        void controller_AppExit(object sender, EventArgs e)
        {
            Ribbon.SetEnabled(false, "", true);
        }

        public AddInActionSelector ActionSelector
        {
            get
            {
                if (actionSelector == null)
                {
                    actionSelector = new AddInActionSelector(this, Controller);
                }
                return actionSelector;
            }
        }

        public bool IsEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        // check if there are any open documents.
        public bool IsDocumentOpen
        {
            get
            {
                return Application.Documents.Count > 0;
            }
        }

        #endregion

        #region Events

        private void OnRibbonButtonClick(object sender, SFRibbonEventArgs e)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            FillDataContext();
            WordAction wordAction;
            if (e != null && Enum.TryParse(e.Action, out wordAction))
            {
                if (IsDocumentOpen || openActions.Contains(wordAction))
                {
                    if (NonWindowActions.Contains(wordAction))
                    {
                        var actionEventArgs = new WPFWordActionEventArgs() { Action = wordAction };
                        actionEventArgs.Start();
                        actionEventArgs.NextStep();
                        GetAddinActionAndPerform(actionEventArgs);
                    }
                    else
                    {
                        Controller.CallWPFMainWindow(wordAction, e.WindowTitle, null);
                    }
                }
                else
                {
                    MessageBoxShow(SharedTextResources.SFWordAddInThisAddIn_msgDocumentNoneOpen);
                }
            }
        }
        private void FillDataContext()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Controller.CurrentDocumentId = 0;
            controller.CurrentDocumentTree = DocumentTree.Document;
            Controller.RibbonLanguageShort = Ribbon.SelectedLanguage;
            Controller.DocumentLanguageShort = string.Empty;
            if (IsDocumentOpen)
            {
                Controller.CurrentDocumentPath = Application.ActiveDocument.Path;
                Controller.CurrentDocumentName = Path.GetFileNameWithoutExtension(Application.ActiveDocument.Name);
                Variable variable;
                bool variableExists, variableEquals;
                CheckDatabaseIdVariable(out variable, out variableExists, out variableEquals);
                if (variableExists && variableEquals)
                {
                    int id;
                    if (BindVariable(SFDocVariableType.DSID, out variable) && int.TryParse(variable.Value, out id))
                    {
                        Controller.CurrentDocumentId = id;
                    }
                    else if (BindVariable(SFDocVariableType.DSSFID, out variable) && int.TryParse(variable.Value, out id))
                    {
                        Controller.CurrentDocumentId = id;
                    }

                    int type;
                    if (BindVariable(SFDocVariableType.DSTreeGroup, out variable) && int.TryParse(variable.Value, out type))
                    {
                        Controller.CurrentDocumentTree = (DocumentTree)type;
                    }
                }
                if (BindVariable(SFDocVariableType.Language, out variable) && CheckLanguageShort(variable.Value))
                {
                    controller.DocumentLanguageShort = variable.Value;
                }
            }
            Controller.ApplyDocumentProperties();
        }
        void controller_RequestsDataContext(object sender, EventArgs e)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            FillDataContext();
        }

        private void PerformAddInAction(object sender, WPFWordActionEventArgs actionEventArgs)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (actionEventArgs != null && !actionEventArgs.IsStopped)
            {
                GetAddinActionAndPerform(actionEventArgs);
                if (!NonWindowActions.Contains(actionEventArgs.Action))
                {
                    Controller.PerformWPFAction(actionEventArgs);
                }
            }
            else
            {
                Controller.CloseWindow(actionEventArgs);
            }
        }
        private void GetAddinActionAndPerform(WPFWordActionEventArgs actionEventArgs)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            var action = ActionSelector.GetAction(actionEventArgs.Action);
            if (action != null)
            {
                action.PerformAction(actionEventArgs);
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Controller.Shutdown();
            Thread.Sleep(2000);
        }

        private bool CheckWordInstances()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            Process[] instances = Process.GetProcessesByName(processName);
            return instances.Length == 1;
        }
        private void MessageAndDisableRibbon(string message, string messageHeader,
            bool enableSettings = true, bool showRestart = true)
        {
            var caption = String.Format(SharedTextResources.Message_WordStartErrorHeader_Format, messageHeader);
            string text;
            if (showRestart)
            {
                text = String.Format(SharedTextResources.Message_WordStartError_Format, message);
            }
            else
            {
                text = message;
            }
            var icon = System.Windows.Forms.MessageBoxIcon.Exclamation;
            ThisAddIn.MessageBoxShow(text, caption, System.Windows.Forms.MessageBoxButtons.OK, icon);
            Ribbon.SetEnabled(false, caption, enableSettings);
        }

        private void InitLogging()
        {
            ConsoleLogger.InitLogging("SingleFeederWordAddin.txt", "SingleFeederWordAddinError.txt");
        }

        private void _Application_DocumentBeforeClose(Document Doc, ref bool Cancel)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (Ribbon.IsEnabled)
            {
                if (Application.Documents.Count == 1)
                {
                    RibbonNoDocuments();
                }
            }
        }

        private void RibbonNoDocuments()
        {
            string caption = SharedTextResources.SFWordAddInThisAddIn_msgFunctionDeactivated;
            Ribbon.SetEnabledDocument(false, caption);
            Ribbon.SetEnabledSavedDocument(false, caption);
        }

        private void _Application_WindowActivate(Document Doc, Window Wn)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (Ribbon.IsEnabled)
            {
                if (IsDocumentOpen)
                {
                    Ribbon.SetEnabledDocument(true, "");
                    UpdateRibbonForDocument(Doc);
                }
                else
                {
                    RibbonNoDocuments();
                }
            }
        }

        public void UpdateRibbonForDocument()
        {
            if (IsDocumentOpen)
            {
                Ribbon.SetEnabledDocument(true, "");
                UpdateRibbonForDocument(Application.ActiveDocument);
            }
            else
            {
                RibbonNoDocuments();
            }
        }
        private void UpdateRibbonForDocument(Document document)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool enablesSaveDocument = false;
            bool enableBaseLanguageOnly = true;
            DocumentTree? documentTree = null;
            if (document != null)
            {
                if (IsEnabled)
                {
                    Variable variable;
                    if (BindVariable(SFDocVariableType.DSDatabaseId, out variable))
                    {
                        var databaseId = dbCommands.GetDatabaseId(false).ToString();
                        if (variable.Value == databaseId)
                        {
                            if (BindVariable(SFDocVariableType.DSSFID, out variable))
                            {
                                enablesSaveDocument = true;
                            }
                            if (enablesSaveDocument && !BindVariable(SFDocVariableType.DSID, out variable))
                            {
                                enableBaseLanguageOnly = false;
                            }
                        }
                    }
                    if (BindVariable(SFDocVariableType.Language, out variable) && CheckLanguageShort(variable.Value))
                    {
                        Ribbon.SetSelectedLanguage(variable.Value);
                    }
                    int dcumentTreedInt;
                    if (BindVariable(SFDocVariableType.DSTreeGroup, out variable)
                        && int.TryParse(variable.Value, out dcumentTreedInt))
                    {
                        documentTree = (DocumentTree)dcumentTreedInt;
                    }
                }
            }
            if (enablesSaveDocument)
            {
                Ribbon.SetEnabledSavedDocument(true, "");
            }
            else
            {
                Ribbon.SetEnabledSavedDocument(false, SharedTextResources.SFWordAddinThisAddIn_FunctionDeactivated);
            }
            if (enableBaseLanguageOnly)
            {
                Ribbon.SetEnabledBaseLanguageOnly(true, "");
            }
            else
            {
                Ribbon.SetEnabledBaseLanguageOnly(false, SharedTextResources.SFWordAddinThisAddIn_NotOpendInOriginalLanguage);
            }
            if ((!enablesSaveDocument && enableBaseLanguageOnly != false)
                && Ribbon.SelectedLanguage != SFSpan.GetBaseLanguageShort())
            {
                Ribbon.SetEnabledBaseLanguageOnly(false, SingleFeederWordRibbon.MsgSaveBaseLanguageOnly);
            }
            Ribbon.SetEnabledNotForModule(true, "");
            Ribbon.SetEnabledNotForTextBlock(true, "");
            if (documentTree != null)
            {
                switch (documentTree)
                {
                    case DocumentTree.Module:
                        Ribbon.SetEnabledNotForModule(false, SharedTextResources.SFWordAddinThisAddIn_FunctionNotAvailableForModules);
                        break;
                    case DocumentTree.TextBlock:
                        Ribbon.SetEnabledNotForTextBlock(false, SharedTextResources.SFWordAddinThisAddIn_FunctionNotAvailableForTextBlocks);
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region Environment

        ///<param name="variableExists">True for existing variables. False for non-existing variables.</param>
        public void CheckDatabaseIdVariable(out Variable variable, out bool variableExists, out bool variableEquals)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Guid guid;
            if (variableExists = BindVariable(SFDocVariableType.DSDatabaseId, out variable))
            {
                if (Guid.TryParse(variable.Value, out guid))
                {
                    variableEquals = guid == dbCommands.GetDatabaseId(false);
                    return;
                }
            }
            variableEquals = false;
        }

        public void ApplyDatabaseIdVariable()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool variableExists, variableEquals;
            Variable variable;
            CheckDatabaseIdVariable(out variable, out variableExists, out variableEquals);
            if (variableEquals)
            {
                return;
            }
            var databaseId = dbCommands.GetDatabaseId(false).ToString();
            if (variableExists)
            {
                variable.Value = databaseId;
            }
            else
            {
                AddVariable(SFDocVariableType.DSDatabaseId, databaseId);
            }
        }

        public void ApplyDocumentIdVariable(int documentId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Variable variable;
            if (BindVariable(SFDocVariableType.DSID, out variable))
            {
                if (documentId > 0)
                {
                    string wordId = documentId.ToString();
                    if (variable.Value != wordId)
                    {
                        variable.Value = wordId;
                    }
                }
                else
                {
                    variable.Delete();
                }
            }
            else if (documentId > 0)
            {
                AddVariable(SFDocVariableType.DSID, documentId);
            }
        }

        public void AddVariable<T>(SFDocVariableType type, T value) where T : struct
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            AddVariable(type, value.ToString());
        }

        public void AddVariable(SFDocVariableType type, string value)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            object obj = value;
            Application.ActiveDocument.Variables.Add(type.ToString(), ref obj);
        }

        public bool CheckLanguageShort(string languageShort)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return !String.IsNullOrEmpty(dbCommands.GetLanguageLong(languageShort));
        }
        #endregion

        #region Helpers

        private bool PrepareEnvironment(out bool error)
        {
            error = false;
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += SF_Resolver.CurrentDomain_AssemblyResolve;
                SF_Resolver.Mode = SF_Resolver.ResolverMode.ForceResolve;
                registry = SF_Resolver.Resolve<ISingleFeederRegistry>();
                registry.Check();
                config = SF_Resolver.Resolve<IConfigManager>();
                dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
                SetXamlInterfaceDelegates();
                return true;
            }
            catch (Exception ex)
            {
                error = true;
                SimpleHelper.LogExceptionAndMethod(ex);
            }
            return false;
        }

        internal bool IsWaiting()
        {
            return controller.IsWaiting();
        }

        public static DialogResult MessageBoxShow(string text, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {

            return MessageBox.Show(text, caption, buttons, icon, defaultButton, MessageBoxOptions.DefaultDesktopOnly);
        }

        private void NextActionTimerCallback(object state)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            WPFWordActionEventArgs actionEventArgs = state as WPFWordActionEventArgs;
            if (actionEventArgs != null)
            {
                WPFWordActionEventArgs nextAction = actionEventArgs.NextAction;
                controller.CallWPFMainWindow(actionEventArgs.Action, null, nextAction);
            }
        }

        private void DocumentBeforeCloseCancel(Document Doc, ref bool Cancel)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Cancel = true;
        }

        internal bool CloseCurrentDocument()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            try
            {
                object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
                object missing = System.Reflection.Missing.Value;
                object originalFormat = System.Reflection.Missing.Value;
                ((_Document)this.Application.ActiveDocument).Close(ref saveChanges, ref missing,
                    ref originalFormat);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Can't close active Word Window: 
{0}", ex);
                return false;
            }
        }
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            SFConstants.SetTestCulture();
            return Globals.Factory.GetRibbonFactory().CreateRibbonManager(new Microsoft.Office.Tools.Ribbon.IRibbonExtension[] {
                        this.Ribbon});
        }

        #endregion

    }

    [WordAction(WordAction.InsertFileSystemImage)]
    class InsertFileSystemImageWordAction : ActionBase, IAddInAction
    {
        public InsertFileSystemImageWordAction(ThisAddIn addIn, WPFWordController controller)
            : base(addIn, controller)
        {
        }
        public void PerformAction(WPFWordActionEventArgs actionArgs)
        {
            switch (actionArgs.Step)
            {
                case SFAddInStep.FirstAddInStep:
                    Document doc = addIn.Application.ActiveDocument;
                    object linkToFile = true;
                    object saveWithDocument = false;
                    object missing = System.Reflection.Missing.Value;
                    doc.InlineShapes.AddPicture(actionArgs.ImageFileName, ref linkToFile, ref saveWithDocument, ref missing);
                    actionArgs.Finish();
                    break;
                default:
                    actionArgs.Finish();
                    break;
            }
        }
        public bool BeforeNextAction(WPFWordActionEventArgs actionArgs)
        {
            return true;
        }
    }
}

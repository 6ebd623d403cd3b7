using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using SingleFeeder;
using Variable = Microsoft.Office.Interop.Word.Variable;

namespace SingleFeederWordAddIn
{
    public sealed partial class ThisAddIn
    {
        #region Fields

        /// <summary>
        /// Starts the next action of a finished one, once its window has closed.
        /// </summary>
        private Timer nextActionTimer;
        private const int NextActionDelay = 500;

        #endregion

        #region Startup

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The log files are opened for this process alone; a second Word would fail on them.
            if (CheckWordInstances())
            {
                InitLogging();
            }
            bool error;
            if (!PrepareEnvironment(out error) || dbCommands.ResetConnection() <= 0 || dbCommands.GetDatabaseId() == Guid.Empty)
            {
                MessageAndDisableRibbon(SharedTextResources.Message_PluginNoDbConnectionWord, typeof(ThisAddIn).Assembly.GetName().Name);
                return;
            }
            Application.DocumentBeforeClose += _Application_DocumentBeforeClose;
            Application.WindowActivate += _Application_WindowActivate;
            IsEnabled = true;
            Ribbon.SetEnabled(true, "", true);
            Ribbon.SetSelectedLanguage(dbCommands.GetBaseLanguageShort());
            UpdateRibbonForDocument();
        }

        /// <summary>
        /// The shared conversion classes (spans, translations, pictures) read the database through
        /// static delegates.
        /// </summary>
        private void SetXamlInterfaceDelegates()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            SFSpan.SetDatabaseDelegates(dbCommands.GetSpansAndStylesSingle, dbCommands.GetBaseLanguageShort, dbCommands.GetBaseLanguageLong);
            BookTranslationWrapper.SetDatabaseDelegates(dbCommands.IsSpanChangeAllowed);
            SFImageInline.SetDatabaseDelegates(dbCommands);
            PictureTranslationHelper.SetDatabaseDelegates(dbCommands.GetAllPictureSetIdsAndNames);
        }

        #endregion

        #region Events

        /// <summary>
        /// While the window works on the active document, Word keeps its documents open.
        /// </summary>
        private void controller_WindowOpening(object sender, EventArgs e)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Application.DocumentBeforeClose += DocumentBeforeCloseCancel;
        }

        /// <summary>
        /// e is the last action of the window; an action to follow starts in a new window once the
        /// add-in's action agrees (it may close the document first).
        /// </summary>
        private void controller_WindowClosed(object sender, WPFWordActionEventArgs e)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Application.DocumentBeforeClose -= DocumentBeforeCloseCancel;
            if (e != null && e.NextAction != null)
            {
                IAddInAction action = ActionSelector.GetAction(e.Action);
                if (action == null || action.BeforeNextAction(e))
                {
                    nextActionTimer = new Timer(NextActionTimerCallback, e, NextActionDelay, Timeout.Infinite);
                }
            }
            UpdateRibbonForDocument();
        }

        #endregion

        #region Environment

        /// <summary>
        /// The variable of the active document that the add-in keeps under the type's name.
        /// </summary>
        private bool BindVariable(SFDocVariableType type, out Variable variable)
        {
            variable = null;
            if (IsDocumentOpen)
            {
                variable = Application.ActiveDocument.Variables.Cast<Variable>().FirstOrDefault(v => v.Name == type.ToString());
            }
            return variable != null;
        }

        #endregion
    }
}

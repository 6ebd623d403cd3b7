/*
 * Hosts the insert-variable step in a Word add-in window, forwarding events raised by a variable
 * overview to the host window. ApplyContext stores the window and controller that both handlers
 * use, so it has to run before either event fires.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for WordInsertVariableUC.xaml
    /// </summary>
    [WordAction(WordAction.InsertVariable)]
    public partial class WordInsertVariableUC : UserControl, IWordActionUC
    {
        /// <summary>
        /// Null until ApplyContext assigns it; both event handlers dereference it.
        /// </summary>
        private WordMainWindow window;
        private WPFWordController controller;

        public WordInsertVariableUC()
        {
            InitializeComponent();
        }

        private void varOverview_InsertVariable(object sender, VariableEventArgs e)
        {
            // Starts an InsertVariable action carrying the picked variable's name and the
            // controller's language, leaving the insertion itself to the window.
            window.StartAction(new WPFWordActionEventArgs() { Action = WordAction.InsertVariable, VariableName = e.Variable.Name, Language = controller.GetAvailableLanguage() });
        }

        private void varOverview_CloseWindow(object sender, EventArgs e)
        {
            window.Close();
        }

        #region IWordActionUC Members

        public void ApplyContext(WPFWordController controller, WordMainWindow window, WPFWordActionEventArgs nextAction)
        {
            this.window = window;
            this.controller = controller;
        }

        public void GetWindowSizing(out SizeToContent sizeToContent, out ResizeMode resizeMode, out double width, out double height, out bool hide)
        {
            // Requests a fixed 600 by 600 window that the user can resize by grip and that stays
            // visible.
            sizeToContent = SizeToContent.Manual;
            resizeMode = ResizeMode.CanResizeWithGrip;
            width = 600;
            height = 600;
            hide = false;
        }

        /// <summary>
        /// Later steps need no reaction here.
        /// </summary>
        public void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action)
        {
        }

        #endregion

        public void Close()
        {
        }
    }
}

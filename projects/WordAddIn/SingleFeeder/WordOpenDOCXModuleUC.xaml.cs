/*
 * Hosts the UI for opening a DOCX module. The constructor builds a WordWPFOpenHelper over choose
 * for the module tree in ribbon language mode, and ApplyContext later hands that helper the
 * controller and window. The window opens at 600 by 600, manually sized, resizable by grip and not
 * hidden, and the step and close hooks do nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.OpenDOCXModule)]
    public partial class WordOpenDOCXModuleUC : UserControl, IWordActionUC
    {
        private WordWPFOpenHelper helper;

        public WordOpenDOCXModuleUC()
        {
            // InitializeComponent runs first so that choose has been created when it is handed to
            // the helper.
            InitializeComponent();

            helper = new WordWPFOpenHelper(choose, DocumentTree.Module, WordAction.OpenDOCXModule,
                                           WPFWordController.LanguageMode.Ribbon);
        }

        public void ApplyContext(WPFWordController controller, WordMainWindow window, WPFWordActionEventArgs nextAction)
        {
            helper.Controller = controller;
            helper.Window = window;
        }

        public void GetWindowSizing(out SizeToContent sizeToContent, out ResizeMode resizeMode, out double width, out double height, out bool hide)
        {
            sizeToContent = SizeToContent.Manual;
            resizeMode = ResizeMode.CanResizeWithGrip;
            width = 600;
            height = 600;
            hide = false;
        }

        public void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action)
        {

        }

        public void Close()
        {
        }
    }
}

/*
 * User control for inserting a DOCX document. It delegates its work to a WordWPFOpenHelper that is
 * bound to the control's choose element and the document tree, and uses the Available language
 * mode. It opens in a manually sized, resizable 600 by 600 window. Step notifications and closing
 * need no handling here.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for WordInsertDOCXDocumentUC.xaml
    /// </summary>
    [WordActionAttribute(WordAction.InsertDOCXDocument)]
    public partial class WordInsertDOCXDocumentUC : UserControl, IWordActionUC
    {

        /// <summary>
        /// Receives its controller and window only in ApplyContext, so it cannot act before the
        /// control is given a context.
        /// </summary>
        private WordWPFOpenHelper helper;

        public WordInsertDOCXDocumentUC()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because choose is a XAML element and is null until
            // the markup is loaded.
            this.helper = new WordWPFOpenHelper(this.choose, DocumentTree.Document, WordAction.InsertDOCXDocument, WPFWordController.LanguageMode.Available);
        }

        public void ApplyContext(WPFWordController controller, WordMainWindow window, WPFWordActionEventArgs nextAction)
        {
            // nextAction is not used by this control; only the controller and window are passed on
            // to the helper.
            this.helper.Controller = controller;
            this.helper.Window = window;

        }

        public void GetWindowSizing(out SizeToContent sizeToContent, out ResizeMode resizeMode, out double width, out double height, out bool hide)
        {
            sizeToContent = SizeToContent.Manual;
            resizeMode = ResizeMode.CanResizeWithGrip;
            width = 600;
            height = 600;
            hide = false;
        }

        /// <summary>
        /// Broadcast that a new step is performing.
        /// Allows swaping header of window.
        /// </summary>
        public void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action)
        {
        }
        public void Close()
        {

        }
    }
}

/*
 * User control for opening a DOCX document, built like the insert control but using the Ribbon
 * language mode. The open action's shared instance is reset every time a new control is created.
 * Its work goes through a WordWPFOpenHelper that receives its controller and window in
 * ApplyContext. It sets a manually sized, resizable 600 by 600 window.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.OpenDOCXDocument)]
    public partial class WordOpenDOCXDocumentUC : UserControl, IWordActionUC
    {
        IConfigManager configManager = SF_Resolver.Resolve<IConfigManager>();

        private WordWPFOpenHelper helper;

        public WordOpenDOCXDocumentUC()
        {
            this.InitializeComponent();
            // The reset happens before the helper is built, so the helper never meets state left
            // over from an earlier open.
            WordOpenDOCXDocumentWPFAction.ResetInstance();
            helper = new WordWPFOpenHelper(choose, DocumentTree.Document, WordAction.OpenDOCXDocument, WPFWordController.LanguageMode.Ribbon);
        }

        public void ApplyContext(WPFWordController controller, WordMainWindow window, WPFWordActionEventArgs nextAction)
        {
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

        public void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action)
        {
        }

        public void Close()
        {
        }
    }
}

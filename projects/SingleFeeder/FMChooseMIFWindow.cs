using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// Lets the user pick a stored FrameMaker document (module, text block) and the language in
    /// which it is to be opened or imported.
    /// </summary>
    class FMChooseMIFWindow : Window
    {
        private FMWindowCentering centering;
        private ListBox lbDocuments = new ListBox { Height = 300, Margin = new Thickness(0, 0, 0, 10) };
        private ComboBox cbLanguages = new ComboBox { Margin = new Thickness(0, 0, 0, 10) };
        private Dictionary<int, int> framemakerDocumentIds = new Dictionary<int, int>();

        public int DocumentId { get; private set; }
        public int FramemakerDocumentId { get; private set; }
        public string DocumentName { get; private set; }
        public string LanguageShort { get; private set; }

        public FMChooseMIFWindow(FrameMakerMainWindow parent, string caption, DocumentTree tree, SingleFeederDocumentListRequest.NextAction next)
        {
            centering = new FMWindowCentering(parent, this);
            Title = caption;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            var dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            foreach (Dictionary<Enum, object> document in dbCommands.GetDocumentIdsNamesAndCategorys(DocumentType.MIF, tree, null, null))
            {
                int id = Convert.ToInt32(document[DocumentDetails.id_document]);
                framemakerDocumentIds[id] = Convert.ToInt32(document[DocumentDetails.id_framemaker_document]);
                lbDocuments.Items.Add(new DocumentInfo(id, document[DocumentDetails.name] as string));
            }
            List<LanguageWrapper> languages = dbCommands.GetAllLanguages();
            cbLanguages.ItemsSource = languages;
            cbLanguages.SelectedItem = languages.FirstOrDefault(l => l.IsBaseLanguage) ?? languages.FirstOrDefault();
            // importing into a document takes the document's language
            cbLanguages.Visibility = next == SingleFeederDocumentListRequest.NextAction.Open ? Visibility.Visible : Visibility.Collapsed;
            lbDocuments.MouseDoubleClick += (sender, e) => Accept();
            Content = FMSaveAsWindow.DialogPanel(this, Accept, lbDocuments, cbLanguages);
        }

        private void Accept()
        {
            var document = lbDocuments.SelectedItem as DocumentInfo;
            var language = cbLanguages.SelectedItem as LanguageWrapper;
            if (document == null)
                return;
            DocumentId = document.DocumentId;
            FramemakerDocumentId = framemakerDocumentIds[document.DocumentId];
            DocumentName = document.Name;
            LanguageShort = language != null ? language.LanguageShort : null;
            DialogResult = true;
        }
    }
}

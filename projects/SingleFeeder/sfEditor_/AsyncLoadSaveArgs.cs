using System;
using System.Collections.Generic;
using System.Windows.Input;
using sfEditor_.Assist;
using SingleFeeder;

namespace sfEditor_
{
    /// <summary>
    /// What the editor's background loads and saves hand from the starting call through DoWork to
    /// RunWorkerCompleted: the document, its XAML before and after validation, the tab and the
    /// validator.
    /// </summary>
    class AsyncLoadSaveArgs
    {
        public int BookId { get; set; }
        public string BookName { get; set; }
        public DocumentTree Tree { get; set; }
        public DocumentTypeInfo DocTypeInfo { get; set; }
        public string Langshort { get; set; }

        /// <summary>The XAML as stored or as written to the database.</summary>
        public string IntermediateXaml { get; set; }
        /// <summary>The XAML validated in Langshort, to be shown.</summary>
        public string DisplayXaml { get; set; }
        public XamlValidator XamlValidator { get; set; }
        /// <summary>True when the validation found translation units whose stored formatting does not fit their text.</summary>
        public bool Error { get; set; }

        public tabManagement TabManagement { get; set; }
        public tabObject TabObject { get; set; }
        public Action<string, bool, string, int, DocumentTree, bool, tabObject> RecallFunction { get; set; }
        public Cursor CurrentCursor { get; set; }
        public BackgroundWorkerWrapper wrapper { get; set; }

        /// <summary>The pictures merged while saving, by CRC, for the container's picture set ids.</summary>
        public Dictionary<string, List<string>> CrcsOfMergedImages { get; set; }
        /// <summary>Set when a language change waits for this save; handed on to SavedTabAsync.</summary>
        public EventArgs LanguageChangedEventArgs { get; set; }
    }
}

// Stands in for Telerik's WPF controls (Telerik.Windows.Controls…): each derives from the WPF control that fits; nothing renders or prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls.ColorEditor;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.RichTextBoxUI.Menus;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents.UI;
using Telerik.Windows.Documents.UI.Layers;

namespace Telerik.Windows.Controls
{
    #region RadRichTextBox

    /// <summary>Holds a document and edits it through a RadDocumentEditor; no view, no dialogs, no printing.</summary>
    public class RadRichTextBox : Control, IDocumentEditor
    {
        private RadDocument document = new RadDocument();

        public RadRichTextBox() { Commands = new CommandsCollection(this); }

        public RadDocument Document
        {
            get => document;
            set { document = value ?? new RadDocument(); DocumentChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>The box edits its own document; there is no header or footer editor.</summary>
        public IDocumentEditor ActiveDocumentEditor => this;
        public IDocumentEditorPresenter ActiveEditorPresenter { get; set; }
        public CommandsCollection Commands { get; }
        public DocumentLayoutMode LayoutMode { get; set; }
        public UILayersBuilder UILayersBuilder { get; set; }
        public DocumentSpellChecker SpellChecker { get; set; } = new DocumentSpellChecker();
        public EditingContext CurrentEditingContext { get; } = new EditingContext();
        public bool IsInHeaderFooterEditMode { get; set; }
        public ScrollBar VerticalScrollBar { get; } = new ScrollBar();
        public double VerticalOffset { get; private set; }
        public int CurrentVisiblePage { get; set; } = 1;
        public bool ShowComments { get; set; }
        public AnnotationRangeStart SelectedComment { get; set; }

        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;
        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;
        public event EventHandler<ActiveDocumentEditorChangedEventArgs> ActiveDocumentEditorChanged;
        public event EventHandler DocumentChanged;
        public event EventHandler DocumentContentChanged;
        public event EventHandler SelectionChanged;

        internal bool RaiseExecuting(RichTextBoxCommandBase command, object parameter)
        {
            CommandExecutingEventArgs args = new CommandExecutingEventArgs { Command = command, CommandParameter = parameter };
            CommandExecuting?.Invoke(this, args);
            return !args.Cancel;
        }

        internal void RaiseExecuted(RichTextBoxCommandBase command) => CommandExecuted?.Invoke(this, new CommandExecutedEventArgs { Command = command });

        #region Editing

        private RadDocumentEditor Editor => new RadDocumentEditor(Document);

        public void Insert(string text) => Editor.Insert(text);
        public void InsertFragment(DocumentFragment fragment) => Editor.InsertFragment(fragment);
        public void InsertAnnotationRange(AnnotationRangeStart start, AnnotationRangeEnd end) => Editor.InsertAnnotationRange(start, end);
        public void InsertTable(Table table) => Editor.InsertTable(table);
        public void InsertPageBreak() => Editor.Insert("\f");
        public void InsertImage(Stream stream, string extension) => Editor.InsertImage(stream, extension);
        public void DeleteTable(Table table) => Editor.DeleteTable(table);
        public void Cut() => Editor.Cut();
        public void Paste() => Editor.Paste();
        /// <summary>
        /// Undo grouping, Undo and Redo do nothing in this stub, unlike Telerik, whose box records
        /// edits and reverts or reapplies them.
        /// </summary>
        public void BeginUndoGroup() { }
        public void EndUndoGroup() { }
        public void Undo() { }
        public void Redo() { }
        /// <summary>
        /// Alignment is not changed here: each selected paragraph only gets its Tag set again,
        /// while Telerik sets the paragraphs' text alignment.
        /// </summary>
        public void ChangeTextAlignment(RadTextAlignment alignment) { foreach (Paragraph p in Document.Selection.GetSelectedParagraphs()) p.Tag = p.Tag; }
        /// <summary>
        /// Deleting all comments and moving between comments do nothing here, whereas Telerik
        /// removes the document's comments or moves to the neighbouring comment.
        /// </summary>
        public void DeleteAllComments() { }
        public void GoToNextComment() { }
        public void GoToPreviousComment() { }
        public void ToggleComments() => ShowComments = !ShowComments;

        #endregion

        #region View, dialogs, print: nothing to show here

        public void ScrollToVerticalOffset(double offset) => VerticalOffset = offset;
        public void UpdateEditorLayout(bool invalidate = true) { }
        /// <summary>
        /// Print throws in this stub, whereas Telerik prints the document.
        /// </summary>
        public void Print(PrintSettings settings) => throw new NotSupportedException("The Telerik stand-in does not print.");
        public string GetContent(string format) => throw new NotSupportedException("The Telerik stand-in does not convert documents.");
        /// <summary>
        /// These dialog methods open nothing in this stub, while Telerik opens the matching dialog.
        /// </summary>
        public void ShowInsertCaptionDialog() { }
        public void ShowInsertCrossReferenceWindow() { }
        public void ShowInsertHyperlinkDialog() { }
        public void ShowInsertTableDialog() { }
        public void ShowManageBookmarksDialog() { }

        #endregion
    }

    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }
        public CultureInfo Culture { get; set; }
        public ResourceManager ResourceManager { get; set; }
    }

    public static class ItemCollectionExtensions
    {
        public static void AddRange(this ItemCollection items, System.Collections.IEnumerable values)
        {
            foreach (object value in values) items.Add(value);
        }
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>The element's descendants in the visual tree that are of type T.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T t) yield return t;
                foreach (T inner in child.ChildrenOfType<T>()) yield return inner;
            }
        }
    }

    #endregion

    #region Tabs, ribbon, galleries

    public class RadTabControl : TabControl { }
    public class RadTabItem : TabItem { }
    public class RadRichTextBoxRibbonUI : ItemsControl
    {
        public static readonly DependencyProperty RichTextCommandProperty =
            DependencyProperty.RegisterAttached("RichTextCommand", typeof(RichTextBoxCommandBase), typeof(RadRichTextBoxRibbonUI));

        public static RichTextBoxCommandBase GetRichTextCommand(DependencyObject element) => (RichTextBoxCommandBase)element.GetValue(RichTextCommandProperty);
        public static void SetRichTextCommand(DependencyObject element, RichTextBoxCommandBase value) => element.SetValue(RichTextCommandProperty, value);
    }

    public enum ButtonSize { Small, Medium, Large }

    public class RadRibbonTab : HeaderedItemsControl { }
    public class RadRibbonGroup : HeaderedItemsControl { }

    public class RadRibbonButton : Button
    {
        public string Text { get; set; }
        public ButtonSize Size { get; set; }
        public ImageSource SmallImage { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class RadRibbonToggleButton : RadToggleButton
    {
        public string Text { get; set; }
        public ButtonSize Size { get; set; }
        public ImageSource SmallImage { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class RadRibbonSplitButton : RadRibbonButton { }
    public class RadRibbonDropDownButton : RadRibbonButton { public object DropDownContent { get; set; } }
    public class RadRibbonContextualGroup : Control
    {
        public string Header { get; set; }
        public bool IsActive { get; set; }
    }
    public class RadToggleButton : ToggleButton { }
    public class RadRibbonComboBox : ComboBox { }
    public class RadRibbonComboBoxItem : ComboBoxItem { }
    public class RadComboBox : ComboBox { }
    public class RadListBox : ListBox { }
    public class RadListBoxItem : ListBoxItem { }
    public class RadGallery : ItemsControl { public double ItemHeight { get; set; } }
    public class RadGalleryItem : ListBoxItem { }
    public class RadGroupHeader : ContentControl { }
    public class PanelBarPanel : StackPanel { }
    public class Label : System.Windows.Controls.Label { }
    public class DocumentRuler : ContentControl { }
    public class RadPdfViewer : Control
    {
        private object documentSource;

        public double ScaleFactor { get; set; }
        public object DocumentSource
        {
            get => documentSource;
            set { documentSource = value; DocumentChanged?.Invoke(this, EventArgs.Empty); }
        }

        public event EventHandler DocumentChanged;
    }

    public static class ScreenTip
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached("Title", typeof(string), typeof(ScreenTip));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached("Description", typeof(string), typeof(ScreenTip));
    }

    public class StylesGallery : Control { public RadRichTextBox AssociatedRichTextBox { get; set; } }

    #endregion

    #region Color editor, grid view

    public class RadColorEditor : Control
    {
        public Color SelectedColor { get; set; }
        public Color InitialColor { get; set; }
        public ActiveSectionTypes ActiveSections { get; set; }

        /// <summary>
        /// Neither event is raised anywhere in this stub, whereas Telerik's editor raises them as
        /// the colour or its mode changes.
        /// </summary>
        public event EventHandler<ColorChangeEventArgs> SelectedColorChanged;
        public event EventHandler<ColorModeEventArgs> ColorModeChanged;
    }

    public enum ExportFormat { Csv, ExcelML, Html, Text }

    public class RadGridView : DataGrid
    {
        public event EventHandler<GridViewElementExportingEventArgs> ElementExporting;

        /// <summary>
        /// Export throws in this stub, whereas Telerik writes the grid to the stream in the chosen
        /// format.
        /// </summary>
        public void Export(Stream stream, GridViewExportOptions options) => throw new NotSupportedException("The Telerik stand-in does not export grids.");
    }

    #endregion
}

namespace Telerik.Windows.Controls.ColorEditor
{
    [Flags]
    public enum ActiveSectionTypes { None = 0, Palette = 1, HexInput = 2, ColorComponents = 4, ColorModeSelector = 8, ColorField = 16 }

    public class ColorChangeEventArgs : EventArgs
    {
        public ColorChangeEventArgs(object source, Color? oldColor, Color newColor) { Source = source; OldColor = oldColor; NewColor = newColor; }

        public object Source { get; }
        public Color? OldColor { get; }
        public Color NewColor { get; }
    }
    public class ColorModeEventArgs : EventArgs { }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewExportOptions
    {
        public ExportFormat Format { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public bool ShowColumnFooters { get; set; }
        public bool ShowGroupFooters { get; set; }
    }

    public class GridViewElementExportingEventArgs : EventArgs { public object Value { get; set; } }
}

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    /// <summary>Builds the menu's groups of items; the stand-in itself adds none.</summary>
    public class ContextMenuContentBuilder
    {
        public ContextMenuContentBuilder(RadRichTextBox radRichTextBox) { RadRichTextBox = radRichTextBox; }

        public RadRichTextBox RadRichTextBox { get; set; }

        public virtual ContextMenuGroupCollection Construct() => new ContextMenuGroupCollection();
    }

    public class ContextMenuGroup : List<MenuItem> { }
    public class ContextMenuGroupCollection : List<ContextMenuGroup> { }

    /// <summary>On opening: Showing, then the builder's items.</summary>
    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
        public ContextMenuContentBuilder ContentBuilder { get; set; }
        public event EventHandler<Menus.ContextMenuEventArgs> Showing;

        protected override void OnOpened(RoutedEventArgs e)
        {
            Showing?.Invoke(this, new Menus.ContextMenuEventArgs());
            Items.Clear();
            if (ContentBuilder != null)
                Items.AddRange(ContentBuilder.Construct().SelectMany(group => group));
            base.OnOpened(e);
        }
    }

    public class HighlightColorPicker : Control
    {
        public Color SelectedColor { get; set; }
        public object AdditionalContent { get; set; }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI.Menus
{
    public class ContextMenuEventArgs : EventArgs { }
}

namespace Telerik.Windows.Documents.Proofing
{
    public class RadDictionary
    {
        public List<string> Words { get; } = new List<string>();

        public void Load(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
                Words.AddRange(reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public class DocumentSpellChecker
    {
        private readonly Dictionary<CultureInfo, object> dictionaries = new Dictionary<CultureInfo, object>();

        public CultureInfo SpellCheckingCulture { get; set; }

        public object GetDictionary(CultureInfo culture) => dictionaries.TryGetValue(culture, out object d) ? d : null;
        public void AddDictionary(object dictionary, CultureInfo culture) => dictionaries[culture] = dictionary;
    }
}

namespace Telerik.Windows.Documents.DocumentStructure
{
    /// <summary>Nothing lays out: no box has a neighbour.</summary>
    public static class DocumentStructureCollection
    {
        public static LayoutBox GetNextElementOfType(LayoutBox box, Type type) => null;
        public static LayoutBox GetPreviousElementOfType(LayoutBox box, Type type) => null;
    }
}

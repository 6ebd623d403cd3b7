// Stand-in for Microsoft.Office.Interop.Word: an in-memory Word with documents, selection, fields and variables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdFieldType { wdFieldSet, wdFieldDocProperty, wdFieldIncludeText }

    public enum WdSelectionType { wdNoSelection, wdSelectionIP, wdSelectionNormal }

    public enum WdGoToItem { wdGoToLine, wdGoToField }

    public enum WdGoToDirection { wdGoToFirst, wdGoToNext }

    public enum WdUnits { wdParagraph }

    public enum WdSaveOptions { wdDoNotSaveChanges, wdSaveChanges }

    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);

    /// <summary>
    /// The Word the add-in runs in: the host adds documents (Documents.Add); the last one added or
    /// selected is active.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
            Options = new Options();
        }

        public Documents Documents { get; }
        public Options Options { get; }
        public Selection Selection { get; internal set; }

        public Document ActiveDocument
        {
            get { return Documents.Items.LastOrDefault(); }
        }

        /// <summary>
        /// Raised by Document.Close; a handler that sets Cancel keeps the document open.
        /// </summary>
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        /// <summary>
        /// Raised when Documents.Add makes a document active.
        /// </summary>
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;

        internal bool OnDocumentBeforeClose(Document document)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(document, ref cancel);
            return cancel;
        }

        internal void OnWindowActivate(Document document)
        {
            WindowActivate?.Invoke(document, new Window());
        }
    }

    public class Options
    {
        public bool Overtype { get; set; }
    }

    public class Window
    {
    }

    public class Documents : IEnumerable
    {
        private readonly Application application;

        internal Documents(Application application)
        {
            this.application = application;
        }

        internal List<Document> Items { get; } = new List<Document>();

        public int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Opens the document in the host (a host's own Document subclass may be given) and makes it active.
        /// </summary>
        public Document Add(Document document = null)
        {
            document = document ?? new Document();
            document.Application = application;
            Items.Remove(document);
            Items.Add(document);
            application.Selection = new Selection(new Range(document, 0, 0));
            application.OnWindowActivate(document);
            return document;
        }

        /// <summary>
        /// Opens a .docx file as the active document; a missing file throws, as in Word.
        /// </summary>
        public Document Open(object FileName)
        {
            string path = System.IO.Path.GetFullPath((string)FileName);
            if (!File.Exists(path))
                throw new FileNotFoundException("No such document.", path);
            return Add(new Document(path));
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    /// <summary>
    /// The text of the document, paragraphs ending in '\r', with fields at character positions;
    /// Save and SaveAs2 write it, with its variables, as a plain .docx, and a .docx opened brings its
    /// variables. The members with ref parameters are those of the add-in's own _Document.
    /// </summary>
    public class Document
    {
        private string fullName;

        public Document(string FullName = null)
        {
            fullName = FullName;
            Text = FullName != null && File.Exists(FullName) ? Docx.Read(FullName, Variables) : "\r";
            Fields = new Fields(this);
        }

        internal Application Application { get; set; }
        internal string Text { get; set; }

        public string Name
        {
            get { return fullName == null ? "Document1" : System.IO.Path.GetFileName(fullName); }
        }

        public string Path
        {
            get { return fullName == null ? string.Empty : System.IO.Path.GetDirectoryName(fullName); }
        }

        public object BuiltInDocumentProperties { get; } = new DocumentProperties("Title", "Subject", "Author", "Keywords", "Comments");
        public object CustomDocumentProperties { get; } = new DocumentProperties();
        public Fields Fields { get; }
        public Variables Variables { get; } = new Variables();
        public InlineShapes InlineShapes { get; } = new InlineShapes();
        public bool EnforceStyle { get; set; }

        public Range Range(object Start = null, object End = null)
        {
            return new Range(this, Start == null ? 0 : Convert.ToInt32(Start), End == null ? Text.Length : Convert.ToInt32(End));
        }

        public Range Range(ref object Start, ref object End)
        {
            return Range(Start, End);
        }

        /// <summary>
        /// The start of the document (wdGoToLine, wdGoToFirst); the selection moves there.
        /// </summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            Application.Selection = new Selection(Range(0, 0));
            return Range(0, 0);
        }

        public void Select()
        {
            Application.Selection = new Selection(Range());
        }

        /// <summary>
        /// A document never saved has no file to save to: it throws.
        /// </summary>
        public void Save()
        {
            if (fullName == null)
                throw new IOException("The document has no file yet.");
            Docx.Write(fullName, Text, Variables.Items);
        }

        public void SaveAs2(ref object FileName, params object[] options)
        {
            fullName = System.IO.Path.GetFullPath((string)FileName);
            Save();
        }

        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode)
        {
            SaveAs2(ref FileName);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (Application.OnDocumentBeforeClose(this))
                return;
            if (SaveChanges is WdSaveOptions save && save == WdSaveOptions.wdSaveChanges)
                Save();
            Application.Documents.Items.Remove(this);
        }
    }

    public class Selection
    {
        internal Selection(Range range)
        {
            Range = range;
        }

        public Range Range { get; }

        public WdSelectionType Type
        {
            get { return Range.Start == Range.End ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal; }
        }

        /// <summary>
        /// There is no clipboard in the host: nothing happens.
        /// </summary>
        public void Copy()
        {
        }
    }

    public class Range
    {
        private readonly Document document;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            Start = start;
            End = end;
        }

        public int Start { get; }
        public int End { get; private set; }

        private readonly string codeText;

        /// <summary>
        /// The code of a field, which is no part of the document text.
        /// </summary>
        internal Range(string codeText)
        {
            this.codeText = codeText;
        }

        public string Text
        {
            get { return document == null ? codeText : document.Text.Substring(Start, End - Start); }
        }

        /// <summary>
        /// The fields that start within the range.
        /// </summary>
        public Fields Fields
        {
            get { return new Fields(document, Start, End); }
        }

        /// <summary>
        /// Moves the end past the next paragraph mark (wdParagraph, once).
        /// </summary>
        public int MoveEnd(ref object Unit, ref object Count)
        {
            int mark = document.Text.IndexOf('\r', Math.Min(End, document.Text.Length - 1));
            int moved = mark < 0 ? 0 : mark + 1 - End;
            End += moved;
            return moved;
        }

        /// <summary>
        /// The next field after the range start whose code starts with Name (wdGoToField, wdGoToNext);
        /// the range start itself when there is none.
        /// </summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            string name = Name as string ?? string.Empty;
            Field next = document.Fields.All.Where(f => f.Position > Start && f.Code.Text.StartsWith(name)).OrderBy(f => f.Position).FirstOrDefault();
            int at = next?.Position ?? Start;
            return new Range(document, at, at);
        }

        /// <summary>
        /// Inserts the text of the .docx file at the range start.
        /// </summary>
        public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment)
        {
            string text = Docx.Read(FileName).TrimEnd('\r');
            document.Text = document.Text.Insert(Start, text);
            document.Fields.Shift(Start, text.Length);
        }
    }

    public class Field
    {
        internal Field(int position, WdFieldType type, string code)
        {
            Position = position;
            Type = type;
            Code = new Range(code);
        }

        internal int Position { get; set; }
        public WdFieldType Type { get; }
        public Range Code { get; }
    }

    /// <summary>
    /// The fields of a document or of a range of it, 1-based.
    /// </summary>
    public class Fields
    {
        private readonly Document document;
        private readonly int start, end;

        internal Fields(Document document, int start = 0, int end = int.MaxValue)
        {
            this.document = document;
            this.start = start;
            this.end = end;
        }

        internal List<Field> All { get; } = new List<Field>();

        private List<Field> Within
        {
            get { return document.Fields.All.Where(f => f.Position >= start && f.Position <= end).OrderBy(f => f.Position).ToList(); }
        }

        public int Count
        {
            get { return Within.Count; }
        }

        public Field this[int Index]
        {
            get { return Within[Index - 1]; }
        }

        /// <summary>
        /// Replaces the text of Range by a field whose code is the type's keyword and Text
        /// (e.g. "DOCPROPERTY name").
        /// </summary>
        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting)
        {
            var type = (WdFieldType)Type;
            string keyword = type == WdFieldType.wdFieldSet ? "SET" : type == WdFieldType.wdFieldDocProperty ? "DOCPROPERTY" : "INCLUDETEXT";
            document.Text = document.Text.Remove(Range.Start, Range.End - Range.Start);
            document.Fields.Shift(Range.Start, Range.Start - Range.End);
            var field = new Field(Range.Start, type, keyword + " " + Text);
            document.Fields.All.Add(field);
            return field;
        }

        /// <summary>
        /// Moves the fields after a text inserted (by &gt; 0) or removed (by &lt; 0) at a position.
        /// </summary>
        internal void Shift(int at, int by)
        {
            foreach (Field field in All.Where(f => f.Position > at || (by > 0 && f.Position == at)))
                field.Position = Math.Max(at, field.Position + by);
        }
    }

    public class Variable
    {
        private readonly Variables owner;

        internal Variable(Variables owner, string name, string value)
        {
            this.owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; set; }

        public void Delete()
        {
            owner.Items.Remove(this);
        }
    }

    public class Variables : IEnumerable
    {
        internal List<Variable> Items { get; } = new List<Variable>();

        public int Count
        {
            get { return Items.Count; }
        }

        public Variable Add(string Name, ref object Value)
        {
            var variable = new Variable(this, Name, Convert.ToString(Value));
            Items.Add(variable);
            return variable;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class InlineShape
    {
    }

    /// <summary>
    /// Pictures are counted, not placed.
    /// </summary>
    public class InlineShapes
    {
        private readonly List<InlineShape> shapes = new List<InlineShape>();

        public int Count
        {
            get { return shapes.Count; }
        }

        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            var shape = new InlineShape();
            shapes.Add(shape);
            return shape;
        }
    }
}

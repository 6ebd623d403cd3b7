/*
 * Holds the data of one dropped database item (ids, name, language, XAML, image stream) and
 * inserts module documents into a RadRichTextBox, either as plain content or wrapped in a
 * moduleRangeStart/moduleRangeEnd annotation pair carrying the item's name and id. importModule
 * picks the route. Documents with more than one section are appended as whole sections after the
 * editor's content. Single-section documents are inserted as a fragment at the editor's position.
 * Linked items go through setAnnotation and addSemanticRange to get the markers. The static
 * AddModuleXamlToDocumentXaml overloads work on XAML strings, marking each module document with a
 * tagged range and inserting it wherever the target document has a range start with that module
 * id.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using System.Collections.Generic;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Module = sfEditor_.Module;
using System.IO;

namespace SingleFeeder
{
    public class SFDropContainer
    {
        #region Fields
        private int id;
        private int setId;
        private int katId;
        private string xaml;
        private string name;
        private string langShort;
        private int treeId;
        private int depth;


        private string _extension;
        private string _editorLangShort;
        private List<int> _ancestorIds;
        private List<int> _resultingTranslationSetIds;
        private DatabaseNode _node;
        private bool _isLink = false;
        private Stream _imageStream;
        #endregion

        #region Properties
        public string Extension { get => _extension; set => _extension = value; }
        public string EditorLangShort { get => _editorLangShort; set => _editorLangShort = value; }
        public List<int> AncestorIds { get => _ancestorIds; set => _ancestorIds = value; }
        public List<int> ResultingTranslationSetIds { get => _resultingTranslationSetIds; set => _resultingTranslationSetIds = value; }
        public DatabaseNode Node { get => _node; set => _node = value; }

        #endregion

        public override string ToString()
        {
            // Builds a file-like name from the fields, e.g. name "Intro", id 5, setId 2, katId 7,
            // treeId 9, langShort "de" give "Intro_5_2_7_9_de_.jpg"; the ".jpg" ending is fixed
            // and does not use Extension.
            return this.name + "_" + this.id + "_" + this.setId + "_" + this.katId + "_" + this.treeId + "_" + this.langShort + "_.jpg";
        }

        /// <summary>
        /// This is the only place the data type is set, since DataType has no setter, so an
        /// instance keeps the type it was built with.
        /// </summary>
        public SFDropContainer(DatabaseItemType dataType)
        {
            this.dataType = dataType;
        }

        #region Properties
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int KatId
        {
            get { return katId; }
            set { katId = value; }
        }

        public int SetId
        {
            get { return setId; }
            set { setId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string XAML
        {
            get { return xaml; }
            set { xaml = value; }
        }

        public string LangShort
        {
            get { return langShort; }
            set { langShort = value; }
        }

        public int TreeId
        {
            get { return treeId; }
            set { treeId = value; }
        }
        #endregion

        #region Additionals
        DatabaseItemType dataType = DatabaseItemType.Unknow;
        public DatabaseItemType DataType
        {
            get
            {
                return dataType;
            }
        }

        /// <summary>
        /// Joins name and Extension with a dot, e.g. "logo" and "png" give "logo.png"; a null
        /// Extension gives "logo." because string.Format renders null as empty.
        /// </summary>
        public string ImageName
        {
            get
            {
                return string.Format("{0}.{1}", name, Extension);
            }
        }

        public bool IsLink { get => _isLink; set => _isLink = value; }
        public Stream ImageStream { get => _imageStream; set => _imageStream = value; }
        public int Depth { get => depth; set => depth = value; }
        #endregion

        /// <summary>
        /// Resolved once, when the type is first used, and shared by all instances.
        /// </summary>
        static IDatabaseCommands dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();

        /// <summary>
        /// Returns the first inline of the first direct child paragraph that has any inlines; empty
        /// paragraphs are skipped, and null comes back when the section has none.
        /// </summary>
        private Inline getNextInlineFromSection(Section sec)
        {
            foreach (Paragraph par in sec.Children.OfType<Paragraph>())
            {
                foreach (Inline inline in par.Children)
                {
                    return inline;
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the whole imported document as one fragment and inserts it at the editor's current
        /// position.
        /// </summary>
        private void insertFragment(RadRichTextBox editor, RadDocument toImport)
        {
            //Add to editor
            DocumentFragment fragmend = new DocumentFragment(toImport);
            editor.Document.InsertFragment(fragmend);
        }

        /// <summary>
        /// Linear scan that returns the section directly after sec, e.g. sections A, B, C with sec
        /// B give C; null when sec is last or not in doc.
        /// </summary>
        private Section getSectionAfter(Section sec, RadDocument doc)
        {
            bool getNext = false;

            foreach (var subSec in doc.Sections)
            {
                if (getNext)
                {
                    return subSec;
                }

                if (sec.Equals(subSec))
                {
                    getNext = true;
                }
            }

            return null;
        }

        /// <summary>
        /// Each section is deep-copied so toImport keeps its own sections; the copies are appended
        /// in order after the editor's last section.
        /// </summary>
        private void addSections(RadRichTextBox editor, RadDocument toImport)
        {
            foreach (Section sec in toImport.Sections)
            {
                Section copyOf = sec.CreateDeepCopy() as Section;
                editor.Document.Sections.Add(copyOf);
            }
        }

        /// <summary>
        /// Adds toImport to the editor with module markers around it and returns true in both
        /// modes, even when no range could be placed.
        /// </summary>
        private bool setAnnotation(RadRichTextBox editor, bool singleSection, RadDocument toImport)
        {
            DocumentPosition posStart = null;
            DocumentPosition posEnd = null;

            if (!singleSection)
            {
                Section lastSection = null;
                // The editor's current last section is remembered before addSections runs, because
                // afterwards Last would point into the imported content; it marks the boundary
                // between old and new sections.
                if ((toImport.Sections.Last) != null)
                {
                    lastSection = editor.Document.Sections.Last;
                }
                //add modules
                addSections(editor, toImport);
                // Layout is brought up to date after the sections are added, before positions are
                // created over the new content.
                editor.Document.UpdateLayout();

                if (lastSection != null)
                {
                    //find treadmarks
                    posStart = new DocumentPosition(editor.Document);
                    posEnd = new DocumentPosition(editor.Document);

                    // The section after the remembered boundary is the first imported one, so the
                    // range from its first inline to the document end covers every imported
                    // section; if its paragraphs have no inlines, no range is added.
                    Section newSection = getSectionAfter(lastSection, editor.Document);
                    Inline nextInline = getNextInlineFromSection(newSection);
                    if (nextInline != null)
                    {
                        posStart.MoveToInline(nextInline);
                        posEnd.MoveToLastPositionInDocument();
                        addSemanticRange(posStart, posEnd, editor);
                    }

                }
                return true;
            }
            else
            {
                //Add to editor
                RadRichTextBox editorIn = new RadRichTextBox();
                editorIn.Document = toImport;

                posStart = new DocumentPosition(editorIn.Document);
                posEnd = new DocumentPosition(editorIn.Document);
                posStart.MoveToFirstPositionInDocument();
                posEnd.MoveToLastPositionInDocument();
                addSemanticRange(posStart, posEnd, editorIn);
                insertFragment(editor, editorIn.Document);
                return true;
            }
        }

        /// <summary>
        /// Inserts a SemanticRange with the Data of this instance into the given paragraph
        /// </summary>
        /// <param name="posStart">Position of the beginning of SemanticMarkers</param>
        /// <param name="posEnd">Position of the end of SemanticMarkers</param>
        /// <param name="editor"></param>
        private void addSemanticRange(DocumentPosition posStart, DocumentPosition posEnd, RadRichTextBox editor)
        {
            // The selection gives InsertAnnotationRange the span to wrap; it is cleared afterwards
            // so later editing does not act on it.
            editor.Document.Selection.AddSelectionStart(posStart);
            editor.Document.Selection.AddSelectionEnd(posEnd);

            //Create markers           
            moduleRangeEnd modEnd = new moduleRangeEnd();
            // The start is created from the end so the two are paired; only the start carries this
            // item's Name and ModuleID.
            moduleRangeStart modStart = (moduleRangeStart)modEnd.CreatePairedStart();
            modStart.Name = this.name;
            modStart.ModuleID = this.id;

            editor.InsertAnnotationRange(modStart, modEnd);

            editor.Document.Selection.Clear();
        }

        /// <summary>
        /// Returns false only when the multi-section route throws, after writing the message and
        /// stack trace to standard error; the single-section route has no such guard.
        /// </summary>
        public bool importModule(RadDocument toImport, RadRichTextBox editor)
        {
            if (toImport.Sections.Count > 1)
            {
                //Module is multi section -> is not allowed to be placed inside a paragraph
                try
                {
                    if (IsLink)
                    {
                        return this.setAnnotation(editor, false, toImport);
                    }
                    else
                    {
                        addSections(editor, toImport);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.Write(e.Message + " at " + e.StackTrace);
                    return false;
                }
            }
            else
            {
                //Module is single section -> Module will be inserted inside a paragraph

                if (this.IsLink)
                {
                    // The result of setAnnotation is not checked here. Every range start in the
                    // whole editor that still has a null Name then gets this item's name and id,
                    // including starts from earlier imports.
                    this.setAnnotation(editor, true, toImport);
                    editor.Document.Selection.SelectAll();
                    List<moduleRangeStart> selectedStarts = Module.selectModule.GetSelectedAnnotationRangeStarts<moduleRangeStart>(editor.Document);
                    foreach (moduleRangeStart start in selectedStarts)
                    {
                        if (start.Name == null)
                        {
                            start.Name = this.name;
                            start.ModuleID = this.id;
                        }
                    }
                    editor.Document.Selection.Clear();
                    return true;
                }
                else
                {
                    insertFragment(editor, toImport);
                    return true;
                }
            }
        }

        /// <summary>
        /// Overload resolution prefers the three-argument RadDocument overload for the inner call,
        /// because it needs no default argument, so this is no recursion. Callers get a string only
        /// by passing getString, whose value is never read.
        /// </summary>
        public static string AddModuleXamlToDocumentXaml(string documentXaml, Dictionary<int, string> moduleXamls, Dictionary<int, string> moduleNames, bool getString = true)
        {
            var formatProvider2 = new XamlFormatProvider();
            return formatProvider2.Export(AddModuleXamlToDocumentXaml(documentXaml, moduleXamls, moduleNames));
        }

        /// <summary>
        /// Replaces a module markers in a given xaml with the module xaml which is provided in the module xaml dictionary
        /// </summary>
        /// <param name="documentXaml">Target xaml</param>
        /// <param name="moduleXamls">Moduleid and module xaml</param>
        static public RadDocument AddModuleXamlToDocumentXaml(string documentXaml, Dictionary<int, string> moduleXamls, Dictionary<int, string> moduleNames)
        {
            int copyFrom, copyTil;
            Dictionary<int, string> moduleRangeS = new Dictionary<int, string>();
            Dictionary<int, RadDocument> tempDocs = new Dictionary<int, RadDocument>();

            //start creation of  documents and ranges
            foreach (var id in moduleXamls.Keys)
            {
                // Each module is imported, fully selected and wrapped in a range whose start is
                // tagged with the id as text, so the same start can be found again after it is
                // copied into the target.
                RadDocument tempDoc = new XamlFormatProvider().Import(moduleXamls[id]);
                DocumentPosition posStart = new DocumentPosition(tempDoc);
                DocumentPosition posEnd = new DocumentPosition(tempDoc);
                posStart.MoveToFirstPositionInDocument();
                posEnd.MoveToLastPositionInDocument();
                tempDoc.Selection.AddSelectionStart(posStart);
                tempDoc.Selection.AddSelectionEnd(posEnd);

                moduleRangeEnd modEnd = new moduleRangeEnd();
                moduleRangeStart modStart = (moduleRangeStart)modEnd.CreatePairedStart();
                modStart.Tag = id.ToString();
                RadDocumentEditor cEditor = new RadDocumentEditor(tempDoc);
                cEditor.InsertAnnotationRange(modStart, modEnd);
                tempDocs.Add(id, tempDoc);

                //copy from module xaml
                string rawXaml = new XamlFormatProvider().Export(tempDoc);
                // Keeps the XAML text from the first "<custom1:moduleRange" tag through the end of
                // the next such tag in the exported module.
                moduleRangeS.Add(id, ExtractModuleRangeAsString(rawXaml, 0, out copyFrom, out copyTil));
            }

            RadDocument radDocOut = new XamlFormatProvider().Import(documentXaml); //Used to enumerate over ids
            RadDocumentEditor editor = new RadDocumentEditor(radDocOut);


            // The starts are copied into an array first, because inserting fragments adds new
            // starts and deleting ranges removes them while the loop runs.
            foreach (moduleRangeStart moduleRange in radDocOut.EnumerateChildrenOfType<moduleRangeStart>().ToArray())
            {
                // The caret is placed at the old range start so the module fragment is inserted at
                // that spot.
                radDocOut.CaretPosition.MoveToInline(moduleRange);
                int moduleId = moduleRange.ModuleID;
                if (tempDocs.ContainsKey(moduleId))
                {
                    editor.InsertFragment(new DocumentFragment(tempDocs[moduleRange.ModuleID]));
                    editor.DeleteAnnotationRange(moduleRange);
                    editor.Delete(true);

                    // Finds the start that came in with the fragment by its id tag, then clears
                    // the tag. If the same module id occurs again later in the target, the newly
                    // inserted copy is then the only start with that tag.
                    moduleRangeStart insertedRange = radDocOut.EnumerateChildrenOfType<moduleRangeStart>().First(range => range.Tag == moduleId.ToString());
                    insertedRange.Tag = null;
                    insertedRange.ModuleID = moduleId;
                    // The name is set only when moduleNames has the id; otherwise the inserted
                    // start keeps whatever Name it had, as the module loop set only its Tag.
                    if (moduleNames.ContainsKey(moduleId))
                    {
                        insertedRange.Name = moduleNames[moduleId];
                    }

                    insertedRange.ModuleID = moduleId;

                }
            }

            return radDocOut;
        }

        /// <summary>
        /// Finds the first "&lt;custom1:moduleRange" at or after startPos and the next one after
        /// it, and returns the text from the first through the '&gt;' that closes the second. It
        /// returns an empty string when either tag is missing or startPos is negative; only the
        /// negative case sets both outs to -1.
        /// </summary>
        private static string ExtractModuleRangeAsString(string xaml, int startPos, out int copyFrom, out int copyTil)
        {
            if (startPos < 0)
            {
                copyFrom = -1;
                copyTil = -1;
                return string.Empty;
            }

            copyFrom = xaml.IndexOf("<custom1:moduleRange", startPos);
            copyTil = xaml.IndexOf("<custom1:moduleRange", copyFrom + 1);
            if (copyTil >= 0)
            {
                // copyTil is moved onto the '>' so the second tag is included; it is an inclusive
                // index, matching the +1 in the substring length.
                copyTil = xaml.IndexOf('>', copyTil);

                if (copyFrom >= 0 && copyFrom < copyTil && copyTil < xaml.Length)
                {
                    return ExtractModuleRangeAsString(xaml, copyFrom, copyTil);
                }
            }

            return string.Empty;
        }

        private static string ExtractModuleRangeAsString(string xaml, int copyFrom, int copyTil)
        {
            // Both ends are inclusive, e.g. copyFrom 10 and copyTil 20 give 11 characters.
            string subString = xaml.Substring(copyFrom, copyTil - copyFrom + 1);
            return subString;
        }

        private static string RemoveModuleRangeFromString(string xaml, int removeFrom, int removeTil)
        {
            // Inclusive like the extraction, e.g. removeFrom 4 and removeTil 6 remove three
            // characters.
            return xaml.Remove(removeFrom, removeTil - removeFrom + 1);
        }

        private static string InsertModuleRangeString(string documentXaml, string moduleRange, int insertFrom, out int insertedTill)
        {
            // insertedTill is the index just past the inserted text, e.g. insertFrom 5 and a range
            // of length 8 give 13.
            insertedTill = insertFrom + moduleRange.Length;
            return documentXaml.Insert(insertFrom, moduleRange);
        }

        /// <summary>
        /// Loads the spans for this Id in EditorLangShort. It returns false and leaves the fields
        /// untouched when no language is set. It returns false and sets the name to "not_found"
        /// when nothing is found. Otherwise it sets the name to "Translation" and the XAML to the
        /// joined spans, and returns true.
        /// </summary>
        public bool LoadTranslation()
        {
            if (string.IsNullOrEmpty(EditorLangShort))
            {
                return false;
            }
            var spans = SFSpan.LoadFromDB(this.Id, EditorLangShort, false);
            if (spans.IsNotFound())
            {
                name = "not_found";
                return false;
            }
            name = "Translation";
            xaml = SFSpan.ListToString(spans);
            return true;
        }
    }
}

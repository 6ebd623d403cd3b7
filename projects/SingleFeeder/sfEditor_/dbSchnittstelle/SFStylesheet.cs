/*
 * Moves the stylesheet of a Telerik RadDocument into database rows through IDatabaseCommands and
 * rebuilds it from them. To save, PrepareStylesheetForInsertion pulls the document's styles, list
 * styles and list serialization data into wrapper lists. AddElementsToStylesheet then writes those
 * lists and turns based-on and linked style names into row ids, and LinkToBook attaches the
 * stylesheet to a book. An update deletes the child rows and writes them again under the same
 * stylesheet id. Loading reads the id lists back, rebuilds the Telerik objects through
 * StyleBuilder and can apply them to the document. StylesheetId is -1 until an insert or load sets
 * it, and the database methods act only when it is positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using System.Windows;

using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;



using System.Xml.XPath;
using System.Diagnostics;
using System.Xml.Serialization;

using System.Windows.Controls;

using Microsoft.Win32;
using System.Windows.Documents;

using SingleFeeder;

namespace sfEditor_.dbSchnittstelle {
    class SFStylesheet {


        #region fields
        /// <summary>
        /// Wrappers for the document's style definitions. PrepareStylesheetForInsertion refills
        /// this list, and AddElementsToStylesheet writes database ids into its entries.
        /// </summary>
        private List<SFStylesheetElement> elements;
        private List<SFListstyle> listStyles;
        private List<SFListSerializationData> listSerialzations;

        /// <summary>
        /// Working Telerik stylesheet. The insert path extracts into it from doc, and
        /// LoadStylesheetFromDb replaces it with a freshly built one.
        /// </summary>
        private Stylesheet style;

        /// <summary>
        /// The document is both the source for extraction and the target when a loaded stylesheet
        /// is applied.
        /// </summary>
        private RadDocument doc;
        /// <summary>
        /// Stays 0 unless a constructor that takes a book id sets it, and LinkToBook does nothing
        /// for values that are not positive.
        /// </summary>
        private int bookId;
        /// <summary>
        /// Set only by the name constructor, and InsertStylesheetIntoDb needs it to be non-empty.
        /// </summary>
        private string stylesheetName;
        private int stylesheet_id;


        #endregion
        #region
        public List<SFStylesheetElement> Elements {
            get {
                return elements;
            }
        }

        public List<SFListstyle> ListStyles {
            get { return listStyles; }

        }
        public int StylesheetId {
            get { return stylesheet_id; }
            set { stylesheet_id = value; }
        }
        #endregion

        private IDatabaseCommands dbmanager = null;

        #region ctor
        public SFStylesheet(RadDocument doc) {
            // An exception here is only written to the console, so the object is still built, but
            // any field assigned after the failing step keeps its default.
            try {
                dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
                this.doc = doc;
                style = new Stylesheet();
                elements = new List<SFStylesheetElement>();
                listStyles = new List<SFListstyle>();
                listSerialzations = new List<SFListSerializationData>();
                // -1 marks a stylesheet with no database row yet, and every check elsewhere tests
                // for a value above 0.
                StylesheetId = -1;
            }
            catch (Exception e) {
                Console.WriteLine(e.Message+" at "+e.StackTrace);
            }
        }

        /// <summary>
        /// Use this constructor to insert a new stylesheet under the given name.
        /// </summary>
        public SFStylesheet(RadDocument doc, string stylesheetName, int bookId) : this(doc) {
            this.stylesheetName = stylesheetName;
            this.bookId = bookId;
        }
        /// <summary>
        /// Use this constructor to update or load a stylesheet that already exists by id. Without a
        /// name, InsertStylesheetIntoDb does nothing.
        /// </summary>
        public SFStylesheet(RadDocument doc, int stylesheetId, int bookId) : this(doc) {
            this.StylesheetId = stylesheetId;
            this.bookId = bookId;
        }
        #endregion

        #region Db-Interface

        #region insert
        /// <summary>
        /// Clears the lists first, so each call holds only the styles, list styles and list
        /// settings of the current document.
        /// </summary>
        private void PrepareStylesheetForInsertion() {
            elements.Clear();
            listStyles.Clear();
            listSerialzations.Clear();
            // Fills style.Styles, style.ListStyles and style.Lists from the current document, and
            // the loops below wrap these.
            style.ExtractStylesheetFromDocument(doc, false);

            SFStylesheetElement element;
            // styles
            foreach (StyleDefinition st in style.Styles) {
                element = new SFStylesheetElement(st);
                elements.Add(element);
            }
            // list styles
            SFListstyle ls;
            foreach (ListStyle list in style.ListStyles) {
                ls = new SFListstyle(list);
                listStyles.Add(ls);
            }
            // list serializations data
            SFListSerializationData listSerialization;
            foreach (ListSerializationData list in style.Lists) {
                listSerialization = new SFListSerializationData(list);
                listSerialzations.Add(listSerialization);
            }


        }
        /// <summary>
        /// insert stylesheet elements into database
        /// </summary>
        public void InsertStylesheetIntoDb() {

            if (!string.IsNullOrEmpty(stylesheetName)) {
                PrepareStylesheetForInsertion();
                // AddStyleSheet returns the new row id, and any value of 0 or below is treated as
                // failure, so nothing else is written.
                StylesheetId = dbmanager.AddStyleSheet(stylesheetName);
                if (StylesheetId > 0) {
                    AddElementsToStylesheet();
                    // The book is linked only when AddStyleSheet returned a valid id.
                    LinkToBook();
                }
            }
        }
        #endregion

        #region update
        /// <summary>
        /// Works as delete and re-insert: the stylesheet row and its id stay, but every child row
        /// is recreated. Returns false when no id is set or the delete failed, and in that case
        /// nothing is written.
        /// </summary>
        public bool UpdateStylesheetInDb() {
            if (StylesheetId > 0) {
                bool success = dbmanager.DeleteStylesheetChildren(StylesheetId);
                if (success) {
                    PrepareStylesheetForInsertion();
                    AddElementsToStylesheet();
                    LinkToBook();
                    return true;
                }
            }
            return false;
        }
        #endregion

        public void LinkToBook() {
            if (bookId > 0) {
                dbmanager.UpdateDocumentStyleSheet(bookId, StylesheetId);
            }
        }
        #region elements

        /// <summary>
        /// stores all elements to current stylesheet
        /// </summary>
        private void AddElementsToStylesheet() {
            int insertedStyle;
            foreach (SFStylesheetElement element in elements) {
                // The returned id is stored on the element, because the name-to-id pass below
                // reads it from the target elements.
                insertedStyle = dbmanager.AddStyleToStyleSheet<StyleDefAttribute>(StylesheetId, element.Style);
                element.Id = insertedStyle;
                // An empty dictionary holds no foreign keys, so every property group present on
                // the style is inserted, never updated.
                UpsertStyleDefinitionProperties(element, insertedStyle, new Dictionary<string, int>());
            }

            //link style pointers
            SFStylesheetElement stylesheetStyle;
            // Runs only after every style has its id. For example, if "Normal" was stored as 12
            // and "Heading1" has BasedOnName "Normal", this pass sets Heading1.BasedOnId to 12. A
            // name that matches no element leaves the id as it was.
            foreach (SFStylesheetElement target in elements) {
                foreach (SFStylesheetElement linked in elements.Where(src => src.LinkedStyleName == target.Name)) {
                    stylesheetStyle = linked;
                    stylesheetStyle.LinkedStyleId = target.Id;
                }
                foreach (SFStylesheetElement basedOn in elements.Where(src => src.BasedOnName == target.Name)) {
                    stylesheetStyle = basedOn;
                    stylesheetStyle.BasedOnId = target.Id;
                }            
            }

            // Only styles with at least one resolved reference are sent, and a reference that is
            // not positive is passed as null so that column stays empty.
            foreach (SFStylesheetElement e in elements.Where(src => src.BasedOnId > 0 || src.LinkedStyleId > 0)) {
                stylesheetStyle = e;
                int? basedOnId = null;
                if (stylesheetStyle.BasedOnId > 0) {
                    basedOnId = stylesheetStyle.BasedOnId;
                }
                int? linkedStyleId = null;
                if (stylesheetStyle.LinkedStyleId > 0) {
                    linkedStyleId = stylesheetStyle.LinkedStyleId;
                }
                dbmanager.LinkStyleDefinition(stylesheetStyle.Id, basedOnId, linkedStyleId);
            }

            foreach (SFListstyle list in listStyles) {
                // List styles are stored with their levels as child rows, and each level's span
                // properties as rows under that level. If an insert returns an id of 0 or below,
                // its children are skipped.
                int insertedListStyle = dbmanager.AddStyleToStyleSheet<ListStyleAttribute>(StylesheetId, list.Style);
                if(insertedListStyle > 0) {
                    list.DatabaseId = insertedListStyle;
                    foreach (SFListLevelStyle lvlStyle in list.Levels) {
                        // The level is stored against the parent list style's new id, and that
                        // level's own id is then the parent for its span properties.
                        int insertedListLevelStyle = dbmanager.AddStyleValues<ListLevelStyleAttribute>(lvlStyle.Style,StyleValuesRelatedTo.ListStyle, insertedListStyle);
                        if (insertedListLevelStyle > 0) {
                            lvlStyle.DatabaseId = insertedListLevelStyle;
                            if(lvlStyle.SpanProperties != null) {
                                dbmanager.AddStyleValues<SpanStyleAttribute>(lvlStyle.SpanProperties.Style, StyleValuesRelatedTo.ListLevelStyle, insertedListLevelStyle);
                            }
                        }
                    }
                }
            }
            foreach (SFListSerializationData listData in listSerialzations) {
                // List serialization data has no child rows, and only its returned id is kept.
                int insertedListSerializationData = dbmanager.AddStyleToStyleSheet<ListSerializationDataAttribute>(StylesheetId, listData.Style);
                if(insertedListSerializationData > 0) {
                    listData.DatabaseId = insertedListSerializationData;
                }
            }

        }
        /// <summary>
        /// For each of the five property groups that is set: if foreignKeys has no entry for that
        /// group's key, or the entry is negative, a new row is inserted for styleDefID. Otherwise
        /// the existing row with that id is updated. For example, {style_span_id: 7} updates span
        /// row 7 and inserts the other groups present.
        /// </summary>
        private void UpsertStyleDefinitionProperties(SFStylesheetElement styleSheetElement, int styleDefID, Dictionary<string, int> foreignKeys) {
            // paragraph properties 
            if (styleSheetElement.ParagraphProperties != null) {
                if (!foreignKeys.ContainsKey(StyleDefinitionForeignKeys.style_paragraph_id.ToString()) || foreignKeys[StyleDefinitionForeignKeys.style_paragraph_id.ToString()] < 0) {
                    dbmanager.AddStyleValues<ParagraphStyleAttribute>(styleSheetElement.ParagraphProperties.Style, StyleValuesRelatedTo.StyleDefinition, styleDefID);
                }
                else {
                    dbmanager.UpdateStyleValues<ParagraphStyleAttribute>(foreignKeys[StyleDefinitionForeignKeys.style_paragraph_id.ToString()], styleSheetElement.ParagraphProperties.Style);
                }
            }
            // span properties
            if (styleSheetElement.SpanProperties != null) {
                if (!foreignKeys.ContainsKey(StyleDefinitionForeignKeys.style_span_id.ToString()) || foreignKeys[StyleDefinitionForeignKeys.style_span_id.ToString()] < 0) {
                    dbmanager.AddStyleValues<SpanStyleAttribute>(styleSheetElement.SpanProperties.Style, StyleValuesRelatedTo.StyleDefinition, styleDefID);
                }
                else {
                    dbmanager.UpdateStyleValues<SpanStyleAttribute>(foreignKeys[StyleDefinitionForeignKeys.style_span_id.ToString()], styleSheetElement.SpanProperties.Style);
                }
            }
            // table cell properties
            if (styleSheetElement.TableCellProperties != null) {
                if (!foreignKeys.ContainsKey(StyleDefinitionForeignKeys.style_tablecell_id.ToString()) || foreignKeys[StyleDefinitionForeignKeys.style_tablecell_id.ToString()] < 0) {
                    dbmanager.AddStyleValues<TableCellStyleAttribute>(styleSheetElement.TableCellProperties.Style, StyleValuesRelatedTo.StyleDefinition, styleDefID);
                }
                else {
                    dbmanager.UpdateStyleValues<TableCellStyleAttribute>(foreignKeys[StyleDefinitionForeignKeys.style_tablecell_id.ToString()], styleSheetElement.TableCellProperties.Style);
                }
            }
            // table row properties
            if (styleSheetElement.TableRowProperties != null) {
                if (!foreignKeys.ContainsKey(StyleDefinitionForeignKeys.style_tablerow_id.ToString()) || foreignKeys[StyleDefinitionForeignKeys.style_tablerow_id.ToString()] < 0) {
                    dbmanager.AddStyleValues<TableRowStyleAttribute>(styleSheetElement.TableRowProperties.Style, StyleValuesRelatedTo.StyleDefinition, styleDefID);
                }
                else {
                    dbmanager.UpdateStyleValues<TableRowStyleAttribute>(foreignKeys[StyleDefinitionForeignKeys.style_tablerow_id.ToString()], styleSheetElement.TableRowProperties.Style);
                }
            }
            // table properties
            if (styleSheetElement.TableProperties != null) {
                if (!foreignKeys.ContainsKey(StyleDefinitionForeignKeys.style_table_id.ToString()) || foreignKeys[StyleDefinitionForeignKeys.style_table_id.ToString()] < 0) {
                    dbmanager.AddStyleValues<TableStyleAttribute>(styleSheetElement.TableProperties.Style, StyleValuesRelatedTo.StyleDefinition, styleDefID);
                }
                else {
                    dbmanager.UpdateStyleValues<TableStyleAttribute>(foreignKeys[StyleDefinitionForeignKeys.style_table_id.ToString()], styleSheetElement.TableProperties.Style);
                }
            }

        }


        #endregion

        #region load

        /// <summary>
        /// Load a stylesheet from database into a new stylesheet item.
        /// The stylesheet will be loaded using the stylesheet id.
        /// </summary>
        /// <param name="stylesheetId">Id of the stylesheet</param>
        public Stylesheet LoadStylesheetFromDb(int stylesheetId) {
            // Replaces the working stylesheet, so an earlier extraction or load is no longer held
            // in this object.
            style = new Stylesheet();

            style.Styles = new List<StyleDefinition>();
            List<int> styleIds, listStyleIds, listSerializationIds;
            // Returns three separate id lists for style definitions, list styles and list
            // serialization data of the given stylesheet.
            dbmanager.GetStyleIds(stylesheetId, out styleIds, out listStyleIds, out listSerializationIds);
            Dictionary<StyleDefAttribute, Object> attributeToValue;

            if (styleIds.Count > 0) {
                // Styles are built in ascending id order, which is also the order in which
                // AddElementsToStylesheet inserted them.
                styleIds = styleIds.OrderBy(p => p).ToList();
                foreach (int si in styleIds) {
                    // Load style definitions 
                    attributeToValue = dbmanager.GetStyleValues<StyleDefAttribute>(si);
                    style.Styles.Add(StyleBuilder.BuildStyleObject<StyleDefinition, StyleDefAttribute>(attributeToValue));
                }
                // Runs once, after every definition exists, so references between styles can point
                // to objects built later in the loop.
                StyleBuilder.LinkStyleDefinitions(style.Styles);
            }

            // load list styles
            Dictionary<ListStyleAttribute, object> attributeToValueList;
            if (listStyleIds.Count > 0) {
                foreach (int li in listStyleIds) {
                    attributeToValueList = dbmanager.GetStyleValues<ListStyleAttribute>(li);
                    style.ListStyles.Add(StyleBuilder.BuildStyleObject<ListStyle, ListStyleAttribute>(attributeToValueList));
                }
            }


            // load list serialization settings
            Dictionary<ListSerializationDataAttribute, object> attributeToValueListSerial;
            if (listSerializationIds.Count > 0) {
                foreach (int lsi in listSerializationIds) {
                    attributeToValueListSerial = dbmanager.GetStyleValues<ListSerializationDataAttribute>(lsi);
                    style.Lists.Add(StyleBuilder.BuildStyleObject<ListSerializationData, ListSerializationDataAttribute>(attributeToValueListSerial));
                }
            }

            // From here on, this instance refers to the loaded stylesheet, so a later
            // UpdateStylesheetInDb or LinkToBook acts on it.
            StylesheetId = stylesheetId;
            return style;
        }
        /// <summary>
        ///  Load a stylesheet from database into a new stylesheet item.
        /// The stylesheet will be loaded using the book id.
        /// </summary>
        /// <param name="bookId">The id of the book.</param>
        public Stylesheet LoadStylesheetFromDb(int bookId, bool isDocument) {
            // Looks up the stylesheet id stored for the book and loads it through the id overload,
            // which also sets StylesheetId.
            int loadedStylesheetId = dbmanager.GetStylesheetIdFromDocument(bookId);
            return LoadStylesheetFromDb(loadedStylesheetId);
        }

        public void LoadStylesheetIntoDocument() {
            // Does nothing when there is no document or no stored id, as after the name
            // constructor before an insert.
            if (doc != null && StylesheetId > 0) {
                Stylesheet loadedStyle = LoadStylesheetFromDb(StylesheetId);

                loadedStyle.ApplyStylesheetToDocument(doc);
                // Stores the stylesheet id in the document's Tag in the string form of
                // SFDocumentTag.
                doc.Tag = new SFDocumentTag(StylesheetId).ToString();
            }
        }
        #endregion
        #endregion
    }
}

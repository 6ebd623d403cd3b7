/*
 * Flattens multi-column text, laid out as a table in the rich text editor, back into ordinary
 * flowing text, and builds the gallery the user picks the column layout from. Helpers climb from a
 * paragraph, element or layout box to the outermost enclosing table or cell. Other helpers move
 * the caret to the end of a cell or build selections that span the cells of a table's first row.
 * Cut and paste helpers move cell content through the editor's clipboard, and an overflow routine
 * uses each layout box's page number to cut the part of a cell that runs onto a later page. All of
 * these work through the editor's one caret and one document selection, so each step depends on
 * where the step before it left them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using SingleFeeder;

using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Selection;

namespace sfEditor_
{
    public partial class Editor : UserControl, IEditorImageClient
    {

        #region MultiColumnsPart

        /// <summary>
        /// Click handler of the first gallery item, which turns multi-column text into
        /// single-column text. It hides the gallery and asks for confirmation. It collects one
        /// MultiColumnText per top-level table, either at the caret or under the selection. For
        /// each one, it pastes every column's content just before the table and then deletes the
        /// table. All of this runs inside one undo group, so a single undo reverts the whole
        /// operation.
        /// </summary>
        private void setMultiColumnsTo_1(object sender, MouseButtonEventArgs e)
        {
            sp_multicolumns.Visibility = Visibility.Collapsed;

            MessageBoxResult res = MessageBox.Show(SharedTextResources.Editor_msgFormatingStartCanTakeMinutes, SharedTextResources.Editor_msgFormatingStartCanTakeMinutes_Title, MessageBoxButton.YesNo);
            if (res != MessageBoxResult.Yes) { return; }

            string statCallId = "tab_formatting/group_page_setup/set_multicolumn_text_1";
            main().setStatusLabelAndStatusProgress(null, true, true, log_target.status);
            richTextBox_editor.ActiveDocumentEditor.BeginUndoGroup();

            try
            {

                List<MultiColumnText> multiColumnTexts = new List<MultiColumnText>();

                // check if selection
                DocumentSelection sel = richTextBox_editor.ActiveDocumentEditor.Document.Selection;
                // A missing selection, or one with no ranges, means only the table around the
                // caret is handled.
                if (sel == null || sel.Ranges.Count <= 0)
                {
                    // no selection, format the (first) multiColumnText at current cursorPos

                    Paragraph p = getCurrentParagraph();
                    // Each early return closes the undo group and resets the status first, as the
                    // normal end of the method does. Without that, the undo group would stay open.
                    if (p == null) { richTextBox_editor.ActiveDocumentEditor.EndUndoGroup(); main().setStatusLabelAndStatusProgress(null, false, false, log_target.status); return; } // no marked paragraph

                    Table t = GetTopLevelTable(p);
                    if (t != null)
                    {
                        // A table with no parent element stops the whole operation, not just this
                        // table.
                        DocumentElement de = t.GetParentOfType<DocumentElement>();
                        if (de == null) { richTextBox_editor.ActiveDocumentEditor.EndUndoGroup(); main().setStatusLabelAndStatusProgress(null, false, false, log_target.status); return; } // can only handle multi-culumn text at top level by splitting its columns

                        MultiColumnText mct = new MultiColumnText(t);
                        // A table is kept only when MultiColumnText finds a first table in it.
                        // Other tables at the caret are ignored.
                        if (mct.GetFirstTable() != null) { multiColumnTexts.Add(mct); }
                    }
                }
                else
                {
                    // selection present, format every multicolumntext that is partially selected

                    // get "all" paragraphs involved in the selection

                    IEnumerable selectedParagraphs = sel.GetSelectedParagraphs();

                    // Paragraphs of one table come one after another in the selection, so
                    // comparing against the previous table stops a table from being added once per
                    // paragraph.
                    Table lastTopLevelTable = null;
                    foreach (Paragraph p in selectedParagraphs)
                    {
                        Table t = GetTopLevelTable(p);
                        if (t != null && t != lastTopLevelTable)
                        {
                            DocumentElement de = t.GetParentOfType<DocumentElement>();
                            if (de == null) { richTextBox_editor.ActiveDocumentEditor.EndUndoGroup(); main().setStatusLabelAndStatusProgress(null, false, false, log_target.status); return; } // can only handle multi-culumn text at top level by splitting its columns

                            MultiColumnText mct = new MultiColumnText(t);
                            if (mct.GetFirstTable() != null)
                            {
                                multiColumnTexts.Add(mct);
                            }
                            lastTopLevelTable = t;
                        }
                    }
                }

                // format every multicolumntext

                foreach (MultiColumnText mct in multiColumnTexts)
                {
                    MultiColumnText mct2 = mct;
                    Table t2 = mct2.GetFirstTable();
                    // Columns are handled left to right, and each is pasted just before the table.
                    // For 3 columns, column 1's text is pasted first, then column 2's after it,
                    // then column 3's, so the text keeps reading order above the now empty table.
                    for (int col = 1; col <= mct2.GetColumnCount(); col++)
                    {
                        CutFromTableCell(sel, t2, col);

                        // Moving to the table start and then one position back puts the caret just
                        // before the table, outside it, so the paste lands in the flow and not in
                        // a cell.
                        richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToStartOfDocumentElement(t2);
                        richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToPrevious();
                        richTextBox_editor.ActiveDocumentEditor.Paste();
                    }
                    // The table is deleted only after every column has been cut out of it.
                    richTextBox_editor.ActiveDocumentEditor.DeleteTable(t2);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and shown, and the method then goes on to close the undo
                // group and reset the status below.
                SimpleHelper.LogExceptionAndMethod(ex);
                MessageBox.Show(ex.Message);
            }

            // Reached after success and after a caught exception alike, so the undo group opened
            // above is always closed on these paths.
            richTextBox_editor.ActiveDocumentEditor.EndUndoGroup();
            main().setStatusLabelAndStatusProgress(null, false, false, log_target.status);
        }

        /// <summary>
        /// Opens the column gallery with the current layout marked. It defaults to item 1 unless
        /// MultiColumnText finds a first table at the caret, in which case it marks that table's
        /// column count. Example: the caret is in a 2-column text, so item 2 is marked.
        /// </summary>
        private void RadRibbonDropDownButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Paragraph p = getCurrentParagraph();
            if (p == null) { return; } // no marked paragraph

            Table t = GetTopLevelTable(p);

            MultiColumnText mct = new MultiColumnText(t);
            int col_index = 1;
            if (mct.GetFirstTable() != null)
            {
                col_index = mct.GetColumnCount();
            }

            // true clears the panel first, so reopening the gallery does not stack a second copy
            // under the first.
            add_multicolum_buttons(true, col_index);

            sp_multicolumns.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Builds a header and a gallery of four items. Items 1 to 3 pair an image with a label for
        /// one, two or three columns. Item 4 is a text-only entry. A marked_index of 1, 2 or 3
        /// preselects the matching item, and any other value leaves none selected.
        /// </summary>
        public void add_multicolum_buttons(bool removeOldRadGallery, int marked_index)
        {

            RadGroupHeader myRadGroupHeader = new RadGroupHeader();
            RadGallery myRadGallery = new RadGallery();

            RadGalleryItem myRadGalleryItem1 = new RadGalleryItem();
            RadGalleryItem myRadGalleryItem2 = new RadGalleryItem();
            RadGalleryItem myRadGalleryItem3 = new RadGalleryItem();
            RadGalleryItem myRadGalleryItem4 = new RadGalleryItem();

            StackPanel myStackPanel1 = new StackPanel();
            StackPanel myStackPanel2 = new StackPanel();
            StackPanel myStackPanel3 = new StackPanel();
            StackPanel myStackPanel4 = new StackPanel();

            Image myImage1 = new Image();
            Image myImage2 = new Image();
            Image myImage3 = new Image();

            // The pack URIs are built from the executing assembly's name, so the images are loaded
            // from that assembly's resources.
            BitmapImage white_col_1 = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/multicolumn_1.png"));
            BitmapImage white_col_2 = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/multicolumn_2.png"));
            BitmapImage white_col_3 = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/multicolumn_3.png"));

            ImageSource imgsrc_col_1 = white_col_1;
            ImageSource imgsrc_col_2 = white_col_2;
            ImageSource imgsrc_col_3 = white_col_3;

            TextBlock myTextBlock1 = new TextBlock();
            TextBlock myTextBlock2 = new TextBlock();
            TextBlock myTextBlock3 = new TextBlock();
            TextBlock myTextBlock4 = new TextBlock();

            #region RadGroupHeader
            myRadGroupHeader.Content = SharedTextResources.Editor_rdhMultiColumns;
            #endregion

            #region RadGallery
            // Fixed item height shared by all four entries.
            myRadGallery.ItemHeight = 54;
            #endregion

            #region RadGalleryItem
            myRadGalleryItem1.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            myRadGalleryItem2.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            myRadGalleryItem3.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            myRadGalleryItem4.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            myRadGalleryItem1.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            myRadGalleryItem2.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            myRadGalleryItem3.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            myRadGalleryItem4.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;

            // Preview events fire before the gallery processes the click, so the handlers run even
            // when the clicked item is already selected.
            myRadGalleryItem1.PreviewMouseLeftButtonDown += setMultiColumnsTo_1;
            myRadGalleryItem2.PreviewMouseLeftButtonDown += setMultiColumnsTo_2;
            myRadGalleryItem3.PreviewMouseLeftButtonDown += setMultiColumnsTo_3;
            myRadGalleryItem4.PreviewMouseLeftButtonDown += UpdateMcts;

            // Only values 1 to 3 mark an item. The fourth entry is never preselected.
            if (marked_index == 1) { myRadGalleryItem1.IsSelected = true; } else if (marked_index == 2) { myRadGalleryItem2.IsSelected = true; } else if (marked_index == 3) { myRadGalleryItem3.IsSelected = true; }
            #endregion

            #region Image
            myImage1.Source = imgsrc_col_1;
            myImage2.Source = imgsrc_col_2;
            myImage3.Source = imgsrc_col_3;
            #endregion

            #region TextBlock
            myTextBlock1.VerticalAlignment = VerticalAlignment.Center;
            myTextBlock2.VerticalAlignment = VerticalAlignment.Center;
            myTextBlock3.VerticalAlignment = VerticalAlignment.Center;
            myTextBlock4.VerticalAlignment = VerticalAlignment.Center;
            myTextBlock1.FontWeight = FontWeights.Bold;
            myTextBlock2.FontWeight = FontWeights.Bold;
            myTextBlock3.FontWeight = FontWeights.Bold;
            myTextBlock4.FontWeight = FontWeights.Bold;
            myTextBlock1.Margin = new Thickness(8, 0, 0, 0);
            myTextBlock2.Margin = new Thickness(8, 0, 0, 0);
            myTextBlock3.Margin = new Thickness(8, 0, 0, 0);
            myTextBlock4.Margin = new Thickness(8, 0, 0, 0);

            myTextBlock1.Text = SharedTextResources.Editor_tbMultiColumn1;
            myTextBlock2.Text = SharedTextResources.Editor_tbMultiColumn2;
            myTextBlock3.Text = SharedTextResources.Editor_tbMultiColumn3;
            myTextBlock4.Text = SharedTextResources.Editor_tbUpdateMcts;
            #endregion

            #region StackPanel
            myStackPanel1.Orientation = Orientation.Horizontal;
            myStackPanel2.Orientation = Orientation.Horizontal;
            myStackPanel3.Orientation = Orientation.Horizontal;
            myStackPanel4.Orientation = Orientation.Horizontal;

            myStackPanel1.Children.Add(myImage1);
            myStackPanel2.Children.Add(myImage2);
            myStackPanel3.Children.Add(myImage3);
            myStackPanel1.Children.Add(myTextBlock1);
            myStackPanel2.Children.Add(myTextBlock2);
            myStackPanel3.Children.Add(myTextBlock3);
            // The fourth panel gets only a label. No image is created for it.
            myStackPanel4.Children.Add(myTextBlock4);

            myRadGalleryItem1.Content = myStackPanel1;
            myRadGalleryItem2.Content = myStackPanel2;
            myRadGalleryItem3.Content = myStackPanel3;
            myRadGalleryItem4.Content = myStackPanel4;
            #endregion

            #region GalleryInGallery
            myRadGallery.Items.Add(myRadGalleryItem1);
            myRadGallery.Items.Add(myRadGalleryItem2);
            myRadGallery.Items.Add(myRadGalleryItem3);
            myRadGallery.Items.Add(myRadGalleryItem4);
            #endregion

            // With removeOldRadGallery false, the new header and gallery are appended after
            // whatever the panel already holds.
            if (removeOldRadGallery) sp_multicolumns.Children.Clear();
            sp_multicolumns.Children.Add(myRadGroupHeader);
            sp_multicolumns.Children.Add(myRadGallery);
        }

        /// <summary>
        /// Starts at the table behind the layout box and climbs while a parent table exists, so it
        /// returns the outermost table. A table nested in a cell of another table resolves to the
        /// outer one. Returns null for a null box or a box with no table.
        /// </summary>
        private Table GetTopLevelTable(TableLayoutBox tlb)
        {
            if (tlb == null) { return null; }

            Table t = tlb.AssociatedTable;
            if (t != null)
            {
                while (t.GetParentOfType<Table>() != null)
                {
                    t = t.GetParentOfType<Table>();
                }
            }
            return t;
        }

        /// <summary>
        /// Starts at the element itself when it is a table, otherwise at its nearest enclosing
        /// table, then climbs to the outermost one. Returns null when the element is not inside any
        /// table.
        /// </summary>
        private Table GetTopLevelTable(DocumentElement de)
        {
            if (de == null) { return null; }

            Table t = null;
            if (de is Table) { t = de as Table; } else { t = de.GetParentOfType<Table>(); }

            if (t != null)
            {
                while (t.GetParentOfType<Table>() != null)
                {
                    t = t.GetParentOfType<Table>();
                }
            }
            return t;
        }

        /// <summary>
        /// Same climb as GetTopLevelTable, but for cells: it returns the outermost cell containing
        /// the element, so a position inside a nested table maps to the cell of the top-level
        /// table.
        /// </summary>
        private TableCell GetTopLevelTableCell(DocumentElement de)
        {
            if (de == null) { return null; }

            TableCell tc = null;
            if (de is TableCell) { tc = de as TableCell; } else { tc = de.GetParentOfType<TableCell>(); }

            if (tc != null)
            {
                while (tc.GetParentOfType<TableCell>() != null)
                {
                    tc = tc.GetParentOfType<TableCell>();
                }
            }
            return tc;
        }

        /// <summary>
        /// Expects the caret to be inside a table cell. Leaves the caret at the very end of the
        /// cell's content.
        /// </summary>
        private void MoveToLastPositionInTableCell()
        {
            // Throws if the caret is not in a cell (no cell box) or the cell holds no paragraph
            // (Last on an empty sequence).
            Paragraph pp = richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.GetCurrentTableCellBox().AssociatedTableCell.EnumerateChildrenOfType<Paragraph>().Last();
            // An empty paragraph has no last inline, so the caret is placed at the paragraph start
            // instead. Either way, the next call then moves it to the paragraph's end.
            if (pp.Inlines.Last != null) { richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToInline(pp.Inlines.Last); }
            else { richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToStartOfDocumentElement(pp); }
            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToLastPositionInParagraph();
        }

        /// <summary>
        /// Cuts the content of the given column (1-based) of the multi-column text built from the given table
        /// </summary>
        private void CutFromTableCell(DocumentSelection sel, Table tableIn, int col)
        {
            MultiColumnText mct = new MultiColumnText(tableIn);
            Table t = mct.GetFirstTable();
            if (t == null) return;

            // Out-of-range columns return without touching the caret or the selection.
            if (col < 1 || col > mct.GetColumnCount()) return; // requested column does not exist in table



            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToStartOfDocumentElement(t);
            for (int c = 1; c < col; c++)
            {
                MoveToLastPositionInTableCell(); // At end of table cell -> move to next cell...
                richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();
            }

            // If the hops left the table, nothing is selected or cut.
            if (richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.IsPositionInsideTable)
            {
                // Copies are taken because the caret moves on the next line. The selection needs
                // the position from before the move.
                DocumentPosition start = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                MoveToLastPositionInTableCell();
                DocumentPosition lastEnd = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);

                // Clearing first makes the cut cover only this cell's range, not anything selected
                // before.
                sel.Clear();
                sel.AddSelectionStart(start);
                sel.AddSelectionEnd(lastEnd);
                richTextBox_editor.ActiveDocumentEditor.Cut();
            }
        }

        /// <summary>
        /// Returns exactly two positions, [0] at the start and [1] at the end of the cell. They are
        /// fresh positions on the document, independent of the caret.
        /// </summary>
        private List<DocumentPosition> GetPositionsInTableCell(TableCell tableCell)
        {
            List<DocumentPosition> lpos = new List<DocumentPosition>();
            DocumentPosition start = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
            start.MoveToStartOfDocumentElement(tableCell);
            DocumentPosition end = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
            end.MoveToEndOfDocumentElement(tableCell);
            lpos.Add(start);
            lpos.Add(end);
            return lpos;
        }

        /// <summary>
        /// col is a 0-based index into the first row's cells, unlike the 1-based col of
        /// CutFromTableCell. An index past the last cell throws.
        /// </summary>
        private List<DocumentPosition> GetPositionsInTableCell(Table table, int col)
        {
            TableCell tableCell = table.Rows.First.Cells.ToList()[col];
            return GetPositionsInTableCell(tableCell);
        }

        /// <summary>
        /// Cuts first-row content of the table as one multi-range selection. With no posSource,
        /// every first-row cell is taken whole. With posSource, the range starts at posSource in
        /// its own cell and then takes every later first-row cell whole. Example: 3 cells and
        /// posSource in the middle of cell 2 gives ranges (posSource to end of cell 2) and (all of
        /// cell 3), leaving cell 1 alone. Returns true only when something was cut.
        /// </summary>
        private bool CutTableContent(Table table, DocumentPosition posSource)
        {
            DocumentSelection sel = richTextBox_editor.ActiveDocumentEditor.Document.Selection;
            sel.Clear();

            if (posSource == null)
            {
                foreach (TableCell tableCell in table.Rows.First.Cells)
                {
                    List<DocumentPosition> lpos = GetPositionsInTableCell(tableCell);
                    sel.AddSelectionStart(lpos[0]);
                    sel.AddSelectionEnd(lpos[1]);
                }
            }
            else
            {
                Inline inl = posSource.GetCurrentInline();
                // The outermost cell is used, so posSource may lie in a nested table. The check
                // below then requires table to be the top-level table holding that cell.
                TableCell tcell = GetTopLevelTableCell(inl);
                if (tcell.GetParentOfType<Table>() != table)
                {
                    return false;
                }
                else
                {
                    // fIn becomes true at the cell holding posSource, and every cell after it is
                    // then taken whole.
                    bool fIn = false;
                    foreach (TableCell tableCell in table.Rows.First.Cells)
                    {
                        if (tableCell == tcell || fIn)
                        {
                            List<DocumentPosition> lpos = GetPositionsInTableCell(tableCell);

                            if (fIn)
                            {
                                sel.AddSelectionStart(lpos[0]);
                            }
                            else
                            {
                                sel.AddSelectionStart(posSource);
                            }
                            sel.AddSelectionEnd(lpos[1]);
                            fIn = true;
                        }
                    }
                }
            }

            // An empty selection, e.g. when no cell after the source matched, cuts nothing and
            // reports false.
            if (!sel.IsEmpty)
            {
                richTextBox_editor.ActiveDocumentEditor.Cut();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same choice of cells as CutTableContent, but each cell range is cut and pasted on its
        /// own at posDest. Returns false when posDest is null or posSource lies outside this table;
        /// otherwise true, even if every range was empty.
        /// </summary>
        private bool CutPasteTableContent(Table table, DocumentPosition posSource, DocumentPosition posDest)
        {
            if (posDest == null) { return false; }

            if (posSource == null)
            {
                foreach (TableCell tableCell in table.Rows.First.Cells)
                {
                    List<DocumentPosition> lpos = GetPositionsInTableCell(tableCell);
                    DocumentSelection sel = richTextBox_editor.ActiveDocumentEditor.Document.Selection;
                    sel.Clear();
                    sel.AddSelectionStart(lpos[0]);
                    sel.AddSelectionEnd(lpos[1]);
                    richTextBox_editor.ActiveDocumentEditor.Cut();
                    richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToPosition(posDest);
                    richTextBox_editor.ActiveDocumentEditor.Paste();
                    // After a paste the caret sits after the inserted content, so moving posDest
                    // there keeps the cells' content in their original order: cell 1, then cell 2,
                    // and so on.
                    posDest = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                }
            }
            else
            {
                Inline inl = posSource.GetCurrentInline();
                TableCell tcell = GetTopLevelTableCell(inl);
                if (tcell.GetParentOfType<Table>() != table)
                {
                    return false;
                }
                else
                {
                    bool fIn = false;
                    foreach (TableCell tableCell in table.Rows.First.Cells)
                    {
                        if (tableCell == tcell || fIn)
                        {
                            List<DocumentPosition> lpos = GetPositionsInTableCell(tableCell);
                            DocumentSelection sel = richTextBox_editor.ActiveDocumentEditor.Document.Selection;
                            sel.Clear();
                            if (fIn)
                            {
                                sel.AddSelectionStart(lpos[0]);
                            }
                            else
                            {
                                sel.AddSelectionStart(posSource);
                            }
                            sel.AddSelectionEnd(lpos[1]);
                            richTextBox_editor.ActiveDocumentEditor.Cut();
                            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToPosition(posDest);
                            richTextBox_editor.ActiveDocumentEditor.Paste();
                            posDest = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                            // Set only after the first matching cell, so only that cell's range
                            // starts at posSource.
                            fIn = true;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Needs the caret inside a table cell. It selects from columnStartPos to the end of the
        /// caret's cell and reads the inline layout boxes of that range. If those boxes all sit on
        /// one page it returns false. Otherwise it finds where the cell's content moves to the next
        /// page, cuts from there to the cell end, and returns true; the cut content is left on the
        /// clipboard.
        /// </summary>
        private bool TableCellCutOverlapping(DocumentSelection sel, PointF columnStartPos)
        {
            if (!richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.IsPositionInsideTable)
            {
                return false;
            }
            else
            {
                MoveToLastPositionInTableCell();
                DocumentPosition lastEnd = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                DocumentPosition startPos = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
                startPos.SetPosition(columnStartPos);

                // dummyTbl is the table whose cell holds columnStartPos. Boxes whose parent table
                // is dummyTbl sit directly in the cell; others sit in nested tables.
                TableCell dummyTc = startPos.GetCurrentTableCellBox().AssociatedDocumentElement as TableCell;
                Table dummyTbl = dummyTc.GetParentOfType<Table>();

                sel.Clear();
                sel.AddSelectionStart(startPos);
                sel.AddSelectionEnd(lastEnd);
                List<InlineLayoutBox> inlines = sel.GetSelectedBoxes().ToList();
                if (inlines.Count == 0) { return false; }

                LayoutBox db = null;
                db = inlines[0].Parent;
                // Climbs the layout tree to the section box, which carries the page number the box
                // is laid out on.
                while (!(db is SectionLayoutBox)) { db = db.Parent; }
                int firstPagenumber = (db as SectionLayoutBox).PageNumber;

                // A single box cannot span two pages.
                if (inlines.Count <= 1) { return false; }
                db = inlines[inlines.Count - 1].Parent;
                while (!(db is SectionLayoutBox)) { db = db.Parent; }
                int lastPagenumber = (db as SectionLayoutBox).PageNumber;

                if (firstPagenumber == lastPagenumber) { return false; }

                Table embedder = null;
                // Looks at no more than the first two boxes. embedder is left as the result for
                // the last one looked at: null if it sits directly in dummyTbl, otherwise the
                // nested table just one level under dummyTbl.
                for (int ii = 0; ii < inlines.Count && ii < 2; ii++)
                {
                    embedder = inlines[ii].AssociatedDocumentElement.GetParentOfType<Table>();
                    if (embedder == dummyTbl) { embedder = null; }
                    else
                    {
                        while (embedder.GetParentOfType<Table>() != dummyTbl) { embedder = embedder.GetParentOfType<Table>(); }
                    }
                }

                // li holds the first box of the current run of boxes inside a nested table.
                // lastAddedli is the box seen just before.
                bool cuted = false;
                InlineLayoutBox li = null;
                InlineLayoutBox lastAddedli = null;
                foreach (var item in inlines)
                {
                    #region get corresponding pagenumber
                    db = item.Parent;
                    while (!(db is SectionLayoutBox)) { db = db.Parent; }
                    #endregion

                    #region check if embedded in a deeper row.cells than in a previous inline
                    TableCell rCell = item.AssociatedDocumentElement.GetParentOfType<TableCell>();
                    Table embedderItem = rCell.GetParentOfType<Table>();
                    // A box directly in dummyTbl that follows an earlier box ends any nested run,
                    // so the run start and the embedder are reset.
                    if (embedderItem != dummyTbl) { if (li == null) { li = item; } }
                    else
                    {
                        if (lastAddedli != null) { li = null; embedder = null; }
                    }
                    lastAddedli = item;
                    #endregion

                    #region stop when we see the next box of this row.cells on this page
                    // The first box laid out on a different page than the first box marks where
                    // the overflow begins.
                    if (firstPagenumber != (db as SectionLayoutBox).PageNumber)
                    {
                        #region cut our row.cell on next Page
                        // No nested run is open, so the cut starts at this box itself.
                        if (li == null)
                        {
                            startPos.SetPosition(item.GetPositionHandler().Location);

                            DocumentPosition beginPattern = new DocumentPosition(startPos);
                            beginPattern.MoveToFirstPositionInParagraph();
                            // When the overflowing box begins its paragraph, the start steps back
                            // to the previous inline if both lie in the same table, so the cut
                            // also takes the boundary before this paragraph.
                            if (startPos.Location == beginPattern.Location)
                            {
                                beginPattern.MoveToPreviousInline();
                                if (startPos.GetCurrentInline().GetParentOfType<Table>() == beginPattern.GetCurrentInline().GetParentOfType<Table>())
                                    startPos = beginPattern;
                            }
                            else
                            {
                                // A hyperlink start just before the cut point is pulled into the
                                // cut as well.
                                if (startPos.GetPreviousInline() is HyperlinkRangeStart)
                                    startPos.MoveToPreviousInline();
                            }

                            cuted = true;
                            break;
                        }
                        #endregion

                        #region go above one embedding level
                        // Inside a nested run with no embedder, the cut starts at the run's first
                        // box. That nested content then moves as a whole, not split at the page
                        // break.
                        if (embedder == null)
                        {
                            startPos.SetPosition(li.GetPositionHandler().Location);

                            cuted = true;
                            break;
                        }
                        #endregion
                    }
                    #endregion
                }
                if (cuted == true)
                {
                    // The selection is cleared here, so the cut covers only startPos to the end
                    // of the cell.
                    sel.Clear();
                    sel.AddSelectionStart(startPos);
                    sel.AddSelectionEnd(lastEnd);
                    richTextBox_editor.ActiveDocumentEditor.Cut();
                }

                return cuted;
            }
        }

        /// <summary>
        /// Places the caret at columnStartPos and pastes the clipboard there only if that point is
        /// in a table. It then cuts whatever now overflows onto a later page, leaving that overflow
        /// on the clipboard. Returns false when columnStartPos is outside a table or nothing
        /// overflows.
        /// </summary>
        private bool PasteIntoTableCellAndCutOverlapping(DocumentSelection sel, PointF columnStartPos)
        {
            DocumentPosition startPos = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
            startPos.SetPosition(columnStartPos);

            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToPosition(startPos);
            if (richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.IsPositionInsideTable)
            {
                richTextBox_editor.ActiveDocumentEditor.Paste();
                // The overflow check runs after the paste, so it measures the cell as it is laid
                // out with the new content.
                return TableCellCutOverlapping(sel, columnStartPos);
            }
            else
            {
                return false;
            }
        }
        #endregion

    }


}

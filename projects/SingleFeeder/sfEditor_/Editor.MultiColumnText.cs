using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Xml.Linq;
using SingleFeeder;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;

using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Selection;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Controls.RichTextBoxUI;
using Path = System.IO.Path;
using System.Windows.Threading;
using System.Net.Mime;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Spreadsheet;
using System.Xml.Serialization;

namespace sfEditor_
{
    /// <summary>
    /// Interaction logic for Editor.xaml
    /// </summary>
    public partial class Editor : UserControl, IEditorImageClient
    {
        #region Multi-column text, styles and editor events

        /// <summary>
        /// Gets the page number from any layout box. 
        /// </summary>
        /// <param name="lb"></param>
        /// <returns>The page number of first page = 0.</returns>
        private int GetPageNr(LayoutBox lb)
        {
            // This walks up the parents until a section box is found. It assumes every layout box
            // has a SectionLayoutBox ancestor; a root without one would make Parent null and throw
            // here.
            while (!(lb is SectionLayoutBox))
            {
                lb = lb.Parent;
            }
            return (lb as SectionLayoutBox).PageNumber;

        }

        /// <summary>
        /// Method to evaluate if a line (in a multicolumt texts table <paramref name="table"/>) has overlapped into the next page.
        /// </summary>
        /// <param name="table"></param>
        /// <returns>True, if line has overlapped into the next page</returns>
        private bool isTableOverlapping(Table table)
        {
            if (table == null)
                return false;
            bool tableOverlapping = false;
            // The page of the table's first layout box is the reference page. ElementAt(0) throws
            // if the table has no layout boxes yet, for example before layout has run.
            int actLine = GetPageNr(table.GetAssociatedLayoutBoxes().ElementAt(0));
            DocumentPosition dp = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
            // If anyone is overlapping, all are overlapping!!

            foreach (TableCell tableCell in table.Rows.First.Cells)
            {
                        // The end of each cell marks where the last line of that column falls. If
                        // that line lies on a later page than the table start, the column has run
                        // past the page.
                        dp.MoveToEndOfDocumentElement(tableCell);
                        // This assumes the inline at a cell end is a DocumentElement with layout
                        // boxes; a null inline would throw here.
                        IEnumerable<LayoutBox> li = (dp.GetCurrentInline() as DocumentElement).GetAssociatedLayoutBoxes();
                        foreach (InlineLayoutBox lb in li)
                        {
                            // Page numbers start at 0, so any value above the start page means the
                            // text crossed at least one page break.
                            if (GetPageNr(lb) > actLine)
                            {
                                tableOverlapping = true;
                                break;
                            }

                        }
                        if (tableOverlapping)
                            break;

            }

            return tableOverlapping;
        }

        /// <summary>
        /// Method to evaluate if a  celline  (in a multicolumt texts table <paramref name="tableCell"/>) has overlapped into the next page.
        /// </summary>
        /// <param name="tableCell"></param>
        /// <returns>True, if celline has overlapped into the next page</returns>
        private bool isTableCellOverlapping(TableCell tableCell)
        {
            if (tableCell == null)
                return false;


            bool tableCellOverlapping = false;
            // This uses the same test as isTableOverlapping, but for one cell only. The reference
            // page is the page of the cell's first layout box.
            int actLine = GetPageNr(tableCell.GetAssociatedLayoutBoxes().ElementAt(0));
           
                DocumentPosition dp = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
                dp.MoveToEndOfDocumentElement(tableCell);
                IEnumerable<LayoutBox> li = (dp.GetCurrentInline() as DocumentElement).GetAssociatedLayoutBoxes();
                foreach (InlineLayoutBox lb in li)
                {
                    if (GetPageNr(lb) > actLine)
                    {
                        tableCellOverlapping = true;
                        break;
                    }
                }
            
            return tableCellOverlapping;
        }



        /// <summary>
        /// Method to evaluate if the current table, or its top structure table is a valid Multi Columns text table.
        /// </summary>
        private Table ActualMultiColumnTextTable()
        {
            Paragraph currentParagraph = getCurrentParagraph();

            // Only the outermost table is checked, so a caret inside a table nested in a column
            // still finds the multi-column table around it.
            Table toplevelTable = GetTopLevelTable(currentParagraph);
            if (toplevelTable == null) return null;

            MultiColumnText mct = new MultiColumnText(toplevelTable);
            // GetFirstTable returns null when the table does not have a multi-column layout. That
            // null result is how callers tell the case apart.
            if (mct.GetFirstTable() != null) return toplevelTable;

            return null;
        }

        /// <summary>
        /// Method to evaluate if the current table cell, or its top structure table cell is a valid Multi Columns text table cell.
        /// </summary>
        private TableCell ActualMultiColumnTextTableCell()
        {
            Paragraph currentParagraph = getCurrentParagraph();

            TableCell toplevelTableCell = GetTopLevelTableCell(currentParagraph);
            if (toplevelTableCell == null) return null;

            // The top cell's parent table decides validity. The cell is returned, not the table.
            MultiColumnText mct = new MultiColumnText(toplevelTableCell.GetParentOfType<Table>());
            if (mct.GetFirstTable() != null) return toplevelTableCell;

            return null;
        }


        /// <summary>
        /// Method to analyze a table and return the of columms included in <paramref name="table"/>
        /// if <paramref name="table"/> is not a MultiColumns text, 0 will be returned.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private int GetMultiColumnCount(Table table)
        {
            MultiColumnText mct = new MultiColumnText(table);
            // The comment on the method says 0 means the table is not a multi-column text.
            // GetAllMulticolumnTextTables also treats 1 as "not multi-column".
            return mct.GetColumnCount();
        }

        /// <summary>
        /// Method to get a list with all the multi columns text tables in current documennt.
        /// (It is also possible, that a multicolumns text is build with subsequent tables or in differente list,..)
        /// </summary>
        /// <returns></returns>
        private List<MultiColumnText> GetAllMulticolumnTextTables()
        {
            List<MultiColumnText> MCTextTableList = new List<MultiColumnText>();

            MultiColumnText currMCText = null;
            Block previousBlock = null;
            int numOfColumns = 0;

            Section section;
            Table currTable;
            int columnCount;
            foreach (DocumentElement sectionpart in richTextBox_editor.ActiveDocumentEditor.Document.Children)
            {
                section = (Section)sectionpart;
                foreach (Block block in section.Blocks)
                {
                    // We search for any way to start a multiColumn text
                    if (block is Table)
                    {
                        currTable = (block as Table);
                        // Only counts above 1 start or extend a multi-column text.
                        columnCount = GetMultiColumnCount(currTable); // always 1 column <= 1
                        if (columnCount > 1)
                        { if (columnCount == numOfColumns) currMCText.AddTable(currTable);
                        else
                        {
                                if (currMCText != null) MCTextTableList.Add(currMCText);
                                currMCText = new MultiColumnText(currTable);
                            numOfColumns = columnCount;
                        }
                    }
                }
                else if (block is Paragraph)
                {
                        // In this structure a multicolumn Text is determinate only with subsecuents tables,
                        // without any paragraph or other kind of block, between them. The only exception is
                        // an `empties paragraph between two tables`. So, if a block was an `no-empty paragraph` and
                        // the previous block was NOT an non-empty paragraph we reset the actual.
                    if (!((block as Paragraph).IsEmpty) || previousBlock is Paragraph)
                        {
                        if (currMCText != null) MCTextTableList.Add(currMCText);
                        currMCText = null;
                            numOfColumns = 0;
                        }

                    }

                    // previousBlock is set for tables too, so a table between two empty paragraphs
                    // resets the "paragraph before" check.
                    previousBlock = block;
                }
            }

            // the las or only one
            if (currMCText != null) MCTextTableList.Add(currMCText);
            return MCTextTableList;
        }

        /// <summary>
        /// Method to resize (split <paramref name="table"/> in sub pieces) a multicolumn text (also called resize).
        /// </summary>
        /// <param name="table"></param>
        private void TrimTable(Table table)
        {
            
            // Only a table that MultiColumnText recognises as a multi-column text is split. A null
            // first table means the table is left untouched.
            MultiColumnText mc = new MultiColumnText(table);
            if (mc.GetFirstTable() == null) return; // it is not a multicolumn text at the moment

            DocumentSelection olds = richTextBox_editor.ActiveDocumentEditor.Document.Selection;

            DocumentPosition dp = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
            MoveToLastPositionInTableCell();
            // The caret has already been moved to the last position in the current cell, so the
            // first cut is made from there. A false result means nothing ran past the page and no
            // cell needs filling.
            bool TableNotYetProcessed = TableCellCutOverlapping(olds, dp.Location);

            


            foreach (TableCell tablecell in table.Rows.First.Cells.Skip(1))
            {
                // Each MoveToNext steps the caret into the next cell of the first row, so this
                // loop visits the remaining columns left to right. It stops pasting as soon as one
                // paste reports no more overflow.
                richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();
                dp.MoveToPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                if (TableNotYetProcessed)
                    TableNotYetProcessed = PasteIntoTableCellAndCutOverlapping(olds, dp.Location);
            }

            // Each pass appends one more column table after the current one and keeps filling
            // cells with the cut text until no cell overflows. Every pass needs at least one paste
            // to return false, or the loop never ends.
            while (TableNotYetProcessed)
            {
                // FIRST silently we move the caret after the table (because the area it is busy, also after the overlapped area)
                richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();

                // The new table comes from the same MultiColumnText, so it has the same column
                // count as the table being split.
                Table newtable = mc.AddNewTable();

                richTextBox_editor.ActiveDocumentEditor.InsertTable(newtable);

                dp.MoveToPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                // The first cell of the new table is filled before the loop below. That loop then
                // moves the caret on once per remaining cell before each paste.
                TableNotYetProcessed = PasteIntoTableCellAndCutOverlapping(olds, dp.Location);
                
                foreach (TableCell tablecell in newtable.Rows.First.Cells.Skip(1))
                {
                    richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();
                    dp.MoveToPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                    if (TableNotYetProcessed)
                        TableNotYetProcessed = PasteIntoTableCellAndCutOverlapping(olds, dp.Location);
                }
            }
        }

        /// <summary>
        /// Method to optimize al the multi-column text in document
        /// </summary>
        private void TrimAllTables()
        {
            DocumentPosition dp = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
            // The list is built once, before any table is split. Tables added by the loop below
            // are appended through mc.AddNewTable, not found by a new scan.
            List<MultiColumnText> mclist = GetAllMulticolumnTextTables();
            bool pagebreak;
            foreach (MultiColumnText mc in mclist)
            {
                // For every multicolumn text...
                pagebreak = false;
                DocumentPosition dps = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
                    DocumentSelection ds = richTextBox_editor.ActiveDocumentEditor.Document.Selection;

                foreach (Table table in mc.GetTables())
                {
                    // Move the caret to the start of the table
                    richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToStartOfDocumentElement(table);

                    foreach (TableCell tablecell in table.Rows.First.Cells)
                    {
                    dps.MoveToPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                        // Once one cell has overflowed, the next cells receive pasted text and are
                        // cut again. Before that, cells are only cut.
                        if (pagebreak)
                            pagebreak = PasteIntoTableCellAndCutOverlapping(ds, dps.Location);
                        else
                            pagebreak = TableCellCutOverlapping(ds, dps.Location);


                        richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();
                    }

                }
                
                while (pagebreak)
                {
                    // InsertTable inserts at the caret. After the loops above the caret stands
                    // after the last cell visited, so the new table follows the group.
                    Table newtable = mc.AddNewTable();
                    richTextBox_editor.ActiveDocumentEditor.InsertTable(newtable);

                    foreach (TableCell tablecell in newtable.Rows.First.Cells)
                    {
                        
                        dps.MoveToPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
                        if (pagebreak)
                        {
                            pagebreak = PasteIntoTableCellAndCutOverlapping(ds, dps.Location);
                        richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();
                    }
                }
                }


            }

            // The saved position may no longer exist after tables were split and inserted. A
            // failure here is logged and the caret is left where it is.
            try
            {
                // And finally we move the caret in after the last changed position
                if (dp.IsPositionInsideTable) richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToPosition(dp);

            }
            catch (Exception e) { SimpleHelper.LogExceptionAndMethod(e); }
        }

        /// <summary>
        /// Method to save and return the start position of every table cell in a 
        /// multicolumn text <paramref name="table"/> .
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private List<PointF> CreateColumnsStartPoints(Table table)
        {
            List<PointF> columnsstartpoints = new List<PointF>();
            PointF np;
            foreach (TableCell tablecell in table.Rows.First.Cells)
            {
                // This reads the caret location while stepping cell by cell. It requires the caret
                // to stand at the start of the first cell, and it leaves the caret after the last
                // cell.
                np = richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.Location;
                columnsstartpoints.Add(np);
                richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();
            }
            return columnsstartpoints;
        }

        /// <summary>
        /// Method to set any block that is selected to the number <paramref name="n"/>
        /// of columns in a multicolumn text.
        /// </summary>
        /// <param name="n">Number of columns.</param>
        private void setMultiColumnsTo(int n) // formating
        {
        #region Init gerenal data
        // ipage is read from the caret before anything changes.
        SectionLayoutBox secLayoutBox = richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.GetCurrentSectionBox();
        int ipage = secLayoutBox.PageNumber; // current page when we start

        /*
        1 a) Get the selection activeDocument
        */
        DocumentSelection ds = richTextBox_editor.ActiveDocumentEditor.Document.Selection;

        /*
        1 a) Initial matter
        */
        MultiColumnText mct = new MultiColumnText(n);
        Table table = mct.GetFirstTable();
        #endregion

        /*
        1 a) Get the selection activeDocument
        */
        List<Block> blocks = mct.mct_GetSelectedBlocks(ds);

        #region special reactions
        // With no selection, an empty multi-column table is inserted at the caret. Nothing happens
        // when the caret is already inside a table.
        if (ds == null || ds.Ranges.Count == 0 || blocks.Count == 0)
        {
            Paragraph p = getCurrentParagraph();
            if (p == null) return; // Really is impossible?

            Table toplevelTable = GetTopLevelTable(p);
            if (toplevelTable != null) return; // notselect empty actual MTableText to change number of columns (mcset_02)

            richTextBox_editor.ActiveDocumentEditor.InsertTable(table);
        }
        else
        {
            // NOT multicolumn in selection start
            if (blocks.First() is Table && new MultiColumnText(blocks.First() as Table).GetFirstTable() != null
                || blocks.First().GetParentOfType<Table>() != null && new MultiColumnText(blocks.First().GetParentOfType<Table>()).GetFirstTable() != null
            ) return; // notselect MTableText as first selection to format (mcset_03)
        #endregion

            // The selection is rebuilt to cover whole blocks, from the start of the first block to
            // the end of the last, so the cut never leaves partial paragraphs.
            ds.Clear();
            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToStartOfDocumentElement(blocks.First());
            DocumentPosition dp = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
            ds.AddSelectionStart(dp);
            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToEndOfDocumentElement(blocks.Last());
            // To avoid lose table as last block.. move caret a little more. Hopefull not so if selection
            // end in a paragraph followed by another paragraph. EVer dare to trim...
            if (blocks.Last() is Table) richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();


            DocumentPosition dpe = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition);
            ds.AddSelectionEnd(dpe);
            // The cut text goes to the clipboard and is pasted back, column by column, by
            // PasteIntoTableCellAndCutOverlapping.
            richTextBox_editor.ActiveDocumentEditor.Cut();



            richTextBox_editor.ActiveDocumentEditor.InsertTable(table);
            // now we enter in table

            List<PointF> columnsstartpoints = CreateColumnsStartPoints(table);

            dp = new DocumentPosition(richTextBox_editor.ActiveDocumentEditor.Document);
            // The caret is placed at the first column's start point, which was recorded before
            // CreateColumnsStartPoints moved the caret past the table.
            dp.SetPosition(columnsstartpoints.First());


            richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToPosition(dp);

            bool pagebreak;
            Table currentTopLevelTable = GetTopLevelTable(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.GetCurrentTableBox());

            // This checks that the caret actually landed inside the newly inserted table before
            // pasting. Otherwise nothing is pasted and the cut text stays only on the clipboard.
            if (richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.IsPositionInsideTable
                    && GetTopLevelTable(richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.GetCurrentTableBox()) == currentTopLevelTable)
            {
                pagebreak = PasteIntoTableCellAndCutOverlapping(ds, columnsstartpoints[0]);


                if (pagebreak)
                {
                    // Column 0 was already filled, so the loop starts at 1 and stops at the first
                    // paste that leaves no overflow.
                    for (int i = 1; i < mct.GetColumnCount(); i++) // All cellens in firs table
                    {
                        if (pagebreak) pagebreak = PasteIntoTableCellAndCutOverlapping(ds, columnsstartpoints[i]);
                    }
                }

                while (pagebreak)
                {
                    // add new table for multicolumn and iterate over it
                    richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.MoveToNext();

                    Table nexttable = mct.AddNewTable();
                    richTextBox_editor.ActiveDocumentEditor.InsertTable(nexttable);
                    columnsstartpoints = CreateColumnsStartPoints(nexttable);
                    pagebreak = PasteIntoTableCellAndCutOverlapping(ds, columnsstartpoints[0]);

                    if (pagebreak)
                    {
                        for (int i = 1; i < mct.GetColumnCount(); i++) // All cellens in firs table
                        {
                            if (pagebreak) pagebreak = PasteIntoTableCellAndCutOverlapping(ds, columnsstartpoints[i]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Event to define the number of columns with 2.
    /// So the the multicolumn text will be set to <code>delay 2</code>.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void setMultiColumnsTo_2(object sender, MouseButtonEventArgs e)
        {
            sp_multicolumns.Visibility = Visibility.Collapsed;
            DocumentSelection ds = richTextBox_editor.ActiveDocumentEditor.Document.Selection;
            // Large selections can take minutes to format, so the user confirms first. 1000 is the
            // number of selected layout boxes, not characters.
            if (ds.GetSelectedBoxes().Count() > 1000)
            {
                var answer = MessageBox.Show(SharedTextResources.Editor_msgFormatingStartCanTakeMinutes, SharedTextResources.Editor_msgFormatingStartCanTakeMinutes_Title, MessageBoxButton.YesNo);
                if (answer != MessageBoxResult.Yes) return;
            }

            string tabName = "tab_formatting/group_page_setup/set_multicolumn_text_2";


            // Special operations, so heavy working process show progressBars and locklayout
            main.Invoke().setStatusLabelAndStatusProgress(null, true, true);
            // The undo group wraps the whole change, so one undo reverts it. EndUndoGroup also
            // runs after an exception, because the exception is caught above it.
            richTextBox_editor.ActiveDocumentEditor.BeginUndoGroup();
            try
            {
                setMultiColumnsTo(2);
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                MessageBox.Show(ex.Message);
            }

            richTextBox_editor.ActiveDocumentEditor.EndUndoGroup();


            main.Invoke().setStatusLabelAndStatusProgress(null, false, false);

        }

        /// <summary>
        /// Event to define the number of columns with 3.
        /// So the the multicolumn text will be set to <code>delay 3</code>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setMultiColumnsTo_3(object sender, MouseButtonEventArgs e)
        {
            sp_multicolumns.Visibility = Visibility.Collapsed;
            DocumentSelection ds = richTextBox_editor.ActiveDocumentEditor.Document.Selection;
            if (ds.GetSelectedBoxes().Count() > 1000)
            {
                var answer = MessageBox.Show(SharedTextResources.Editor_msgFormatingStartCanTakeMinutes, SharedTextResources.Editor_msgFormatingStartCanTakeMinutes_Title, MessageBoxButton.YesNo);
                if (answer != MessageBoxResult.Yes) return;
            }

            string tabName = "tab_formatting/group_page_setup/set_multicolumn_text_3";

            // Special operations, so heavy working process show progressBars and locklayout

            main.Invoke().setStatusLabelAndStatusProgress(null, true, true);
            richTextBox_editor.ActiveDocumentEditor.BeginUndoGroup();
            try
            {
                setMultiColumnsTo(3);
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                MessageBox.Show(ex.Message);
            }

            richTextBox_editor.ActiveDocumentEditor.EndUndoGroup();

            main.Invoke().setStatusLabelAndStatusProgress(null, false, false);
        }


        /// <summary>
        /// Method to update all multicolumn text tables.
        /// This method is necessary, when a row is deleted in a multicolumn text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateMcts(object sender, MouseButtonEventArgs e)
        {
            sp_multicolumns.Visibility = Visibility.Collapsed;

            // This always asks, because it reflows every multi-column text in the document.
            var answer = MessageBox.Show(SharedTextResources.Editor_msgFormatingStartCanTakeMinutes, SharedTextResources.Editor_msgFormatingStartCanTakeMinutes_Title, MessageBoxButton.YesNo);
            if (answer != MessageBoxResult.Yes) return;

            string tabName = "tab_formatting/group_page_setup/set_update_mcts";


            // Special operations, so heavy working process show progressBars and locklayout

            main.Invoke().setStatusLabelAndStatusProgress(null, true, true);
            richTextBox_editor.ActiveDocumentEditor.BeginUndoGroup();
            try
            {
                TrimAllTables();
                // Borders are set after trimming, so the tables added by TrimAllTables get them as
                // well.
                SetMultiColumnTextTableBorders(EditMode.ALL);
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                MessageBox.Show(ex.Message);
            }

            richTextBox_editor.ActiveDocumentEditor.EndUndoGroup();

            main.Invoke().setStatusLabelAndStatusProgress(null, false, false);
        }

        public string get_current_tab_name()
        {
            RadTabItem currentTab = (RadTabItem)tab_documents.Items[tab_documents.SelectedIndex];

            string result = "";
            // The tab caption is the text of the first TextBlock inside the tab. The result is an
            // empty string when there is none.
            var textBlocks = currentTab.ChildrenOfType<TextBlock>();
            foreach (TextBlock tb in textBlocks)
            {
                result = tb.Text;
                break;
            }
            return result;
        }


        private void styleItem_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            string currentDocumentXaml = getXaml(richTextBox_editor.Document);
            string designThemeXaml = dbmanager.GetDesignXaml((string)(sender as RadListBoxItem).Content);
            // This cast assumes the sender is also a RadGalleryItem; with only a RadListBoxItem,
            // `as` gives null and Name throws.
            string stylesetXaml = dbmanager.GetDesignXaml((sender as RadGalleryItem).Name);

            XmlDocument documentComposition = new XmlDocument();
            // A null XmlResolver stops external entities and DTDs in the stored XAML from being
            // resolved.
            documentComposition.XmlResolver = null;
            documentComposition.LoadXml(currentDocumentXaml);
            List<XmlNode> currentParagraphs = new List<XmlNode>();
            XmlElement documentCompositionRoot = documentComposition.DocumentElement;
            //Pulling out the paragraph nodes of our xaml file
            foreach (XmlNode node in documentCompositionRoot.ChildNodes)
            {
                // Only paragraphs directly under a section are carried over. Tables and other
                // blocks are dropped from the themed document.
                if (node.Name == "t:Section")
                {
                    foreach (XmlNode node2 in node.ChildNodes)
                    {
                        if (node2.Name == "t:Paragraph")
                        {
                            currentParagraphs.Add(node2);
                        }
                    }
                }
            }



            XmlDocument stylesetComposition = new XmlDocument();
            stylesetComposition.XmlResolver = null;
            stylesetComposition.LoadXml(designThemeXaml);
            XmlElement stylesetCompositionRoot = stylesetComposition.DocumentElement;
            foreach (XmlNode node in stylesetCompositionRoot.ChildNodes)
            {
                if (node.Name == "t:Section")
                {
                    foreach (XmlNode item in currentParagraphs)
                    {
                        // Nodes must be imported into the target document before AppendChild, or
                        // XmlDocument throws for a node from another document.
                        XmlNode xn1 = stylesetComposition.ImportNode(item, true);
                        node.AppendChild(xn1);
                    }
                }
            }

            currentDocumentXaml = stylesetComposition.OuterXml;
            richTextBox_editor.Document = setXaml(currentDocumentXaml);
            var stylenames = getStyleNames(currentDocumentXaml);
            // Styles that the new XAML does not name are hidden from the primary style list. They
            // are not removed.
            foreach (StyleDefinition item in richTextBox_editor.Document.StyleRepository)
            {
                if (!stylenames.Contains(item.Name))
                {
                    item.IsPrimary = false;
                }
            }

        }

        private void Create_Designtheme(object sender, RoutedEventArgs e)
        {

        }

        private void richTextBox_editor_MouseMove(object sender, MouseEventArgs e)
        {
            updatePageNum();
            Point p = this.richTextBox_editor.ActiveEditorPresenter.GetDocumentPointFromViewPoint(e.GetPosition(this.richTextBox_editor));
            LayoutBox lb = this.richTextBox_editor.Document.GetLayoutBoxByPosition(new Telerik.Windows.Documents.Model.PointF((float)p.X, (float)p.Y));
        }

        /// <summary>
        /// Handles commands before they are executed. Most commands are cancelled if IsReadOnlyDocumentOrSpecialType==true.
        /// </summary>
        private void richTextBox_editor_CommandExecuting(object sender, CommandExecutingEventArgs e)
        {
            // For read-only or special documents, every command except copy, find and toggling
            // formatting symbols is cancelled.
            if (IsReadOnlyDocumentOrSpecialType && !(e.Command is CopyCommand
                 || e.Command is ShowFindReplaceDialogCommand
                 || e.Command is ToggleFormattingSymbolsCommand)
                )
                e.Cancel = true; // Only copy, find and formatting symbols are allowed
            else
            {
                if (e.Command is ShowFindReplaceDialogCommand)
                {
                    ShowFindReplaceDialogCommand c = (e.Command as ShowFindReplaceDialogCommand);
                }

                if (e.Command is PasteCommand)
                {
                    DataObject clipInfo = (DataObject)Clipboard.GetDataObject();
                    // The branch for a null clipboard object is intentionally empty: the paste
                    // goes ahead unchanged.
                    if (clipInfo == null) { }
                    else if (clipInfo.GetData("SelectedParagraphs") is String && !String.IsNullOrEmpty(clipInfo.GetData("SelectedParagraphs") as String))
                    {
                        //pasting from multipage selection
                        e.Cancel = true;
                        // Content copied across several pages is carried as XAML under a custom
                        // format. It is imported and inserted as a fragment, so the built-in paste
                        // is cancelled.
                        RadDocument clipDoc = XamlFormatProvider.Import(clipInfo.GetData("SelectedParagraphs") as String);
                        richTextBox_editor.InsertFragment(new DocumentFragment(clipDoc));
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(clipInfo.GetText(TextDataFormat.Rtf)))
                        {
                            // The question is asked only for RTF content. Answering No inserts
                            // Unicode text, falling back to ANSI text; with no text at all an
                            // error is shown, and the paste is cancelled in both cases.
                            if (MessageBox.Show(SharedTextResources.Editor_msgKeepFormat, SharedTextResources.Editor_msgKeepFormat_Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            {
                                string txtClipBoard = string.Empty;

                                //get text from Unicode ClipBoard
                                if (!String.IsNullOrEmpty(clipInfo.GetText(TextDataFormat.UnicodeText)))
                                {
                                    txtClipBoard = clipInfo.GetText(TextDataFormat.UnicodeText);
                                }
                                else if (!String.IsNullOrEmpty(clipInfo.GetText(TextDataFormat.Text)))
                                {
                                    txtClipBoard = clipInfo.GetText(TextDataFormat.Text);
                                }

                                if (!String.IsNullOrEmpty(txtClipBoard))
                                {
                                    richTextBox_editor.Insert(txtClipBoard);
                                }
                                else
                                {
                                    MessageBox.Show(SharedTextResources.Editor_msgUnformatedTextNotFoundInClipboard, SharedTextResources.ErrorHeader, MessageBoxButton.OK, MessageBoxImage.Error);

                                }
                                e.Cancel = true;
                            }
                        }
                    }
                }
                else if (e.Command is ShowInsertTableOfContentsDialogCommand)
                {
                    SFRangeHelper toc = new SFRangeHelper(richTextBox_editor.Document);
                    // Heading paragraphs are marked before the table of contents dialog runs, so
                    // they can show up in it.
                    toc.MarkHeadingParagraphsForToc();
                }
            }
        }

        private void bookmarkButton_Click(object sender, RoutedEventArgs e)
        {
            // The first column switches between 300 and 50. Any other width counts as closed, so
            // it opens to 300 and rebuilds the outline tree.
            if (grid_tools_layout.ColumnDefinitions[0].Width.Value == 300)
                grid_tools_layout.ColumnDefinitions[0].Width = new GridLength(50);
            else
            {
                grid_tools_layout.ColumnDefinitions[0].Width = new GridLength(300);
                TocHelper toc = new TocHelper(this);
                toc.setTreeview();
            }
        }

        #endregion
    }
}

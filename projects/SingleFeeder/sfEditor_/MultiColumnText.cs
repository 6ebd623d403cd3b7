/*
 * Treats a borderless, one-row Telerik table as a set of side-by-side text columns, one cell per
 * column, and moves document content into and out of those cells. The table's Tag string records
 * the column count and per-column block counts, and the constructors rebuild state from it.
 * Content enters through mct_SetParagraphs or mct_SetDocumentElements. mct_SetParagraphs splits
 * text by character count, while mct_SetDocumentElements calls mct_DistributeBlocks to balance
 * whole blocks by layout height. Both write into the first table's row, so a table must exist
 * before they are called. The getters read, detach or deep-copy the cells' blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Selection;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Controls.Spreadsheet;

namespace sfEditor_
{
    class MultiColumnText
    {
        /// <summary>
        /// Column count shared by every held table; 0 means nothing usable was built or parsed.
        /// </summary>
        int iColumnsCount_;
        List<Table> listTables_;
        /// <summary>
        /// First-row cells of every held table, appended in table order, so index i is column i
        /// only for the first table.
        /// </summary>
        List<TableCell> listCells_;
        /// <summary>
        /// One recorded block count per column per table, kept parallel to listCells_ and checked
        /// against it by the list constructor.
        /// </summary>
        List<int> BlockCount_;

        /// <summary>
        /// A count of zero or less leaves the object empty with no table, so GetFirstTable returns
        /// null.
        /// </summary>
        public MultiColumnText(int iColCount)
        {
            InitData();
            if (iColCount <= 0) return;

            iColumnsCount_ = iColCount;
            listTables_.Add(CreateNewTable());
        }
        /// <summary>
        /// Adopts the table only if its Tag starts with the marker and its second field parses as a
        /// column count. Otherwise the column count is left at 0 and the table is not kept.
        /// </summary>
        public MultiColumnText(Table table)
        {
            InitData();
            if (table == null || table.Tag == null || table.Tag == "")
            {
                iColumnsCount_ = 0;
                return;
            }
            string[] taginfo = table.Tag.Split(',');
            if (taginfo[0] == "MultiColumnTable" && taginfo.Length > 1)
            {
                int iColumn = 0;
                if (int.TryParse(taginfo[1], out iColumn))
                {
                    listTables_.Add(table);
                    iColumnsCount_ = iColumn;
                    int iVal = 0;

                    // Per-column counts are read from field 3 onward, as laid out by
                    // CreateNewTable. A missing or unparseable field becomes 0. For example,
                    // "MultiColumnTable,2,,5" gives counts 5 and 0.
                    for (int i = 0; i < iColumn; ++i)
                    {
                        if (3 + i < taginfo.Length && int.TryParse(taginfo[3 + i], out iVal))
                        {
                            BlockCount_.Add(iVal);
                        }
                        else
                        {
                            BlockCount_.Add(0);
                        }
                    }

                    // First() throws if the table has no rows.
                    foreach (TableCell cell in table.Rows.First().Cells)
                    {
                        listCells_.Add(cell);
                    }
                    return;
                }
            }

            iColumnsCount_ = 0;
        }
        /// <summary>
        /// Collects every tagged table in list order. Untagged tables and tables with an
        /// unparseable column count are skipped.
        /// </summary>
        public MultiColumnText(List<Table> tables)
        {
            InitData();
            if (tables == null) return;
            foreach (Table table in tables)
            {
                if (table == null || table.Tag == null || table.Tag == "")
                    continue;
                string[] taginfo = table.Tag.Split(',');
                if (taginfo[0] == "MultiColumnTable" && taginfo.Length > 1)
                {
                    int iColumn = 0;
                    if (int.TryParse(taginfo[1], out iColumn))
                    {
                        if (listTables_.Count > 0)
                        {
                            // Stops at the first table whose count differs from the ones already
                            // taken. The tables collected so far are kept, and the count check at
                            // the end is not reached.
                            if (iColumnsCount_ != iColumn)
                                return;
                        }
                        listTables_.Add(table);
                        iColumnsCount_ = iColumn;
                        int iVal = 0;

                        for (int i = 0; i < iColumn; ++i)
                        {
                            if (3 + i < taginfo.Length && int.TryParse(taginfo[3 + i], out iVal))
                            {
                                BlockCount_.Add(iVal);
                            }
                            else
                            {
                                BlockCount_.Add(0);
                            }
                        }

                        foreach (TableCell cell in table.Rows.First().Cells)
                        {
                            listCells_.Add(cell);
                        }
                    }
                }
            }
            // Each table adds one count per tagged column but one cell per actual first-row cell.
            // If any table's row width disagrees with its tag, the totals differ and all state is
            // discarded.
            if (BlockCount_.Count != listCells_.Count)
            {
                ClearData();
            }
        }

        /// <summary>
        /// Checks only the marker prefix; the column count field is not parsed or validated.
        /// </summary>
        public bool isMultiColumnText(Table table)
        {
            if (table == null || table.Tag == null || table.Tag == "")
            {
                return false;
            }
            string[] taginfo = table.Tag.Split(',');
            if (taginfo[0] != "MultiColumnTable")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds with the current column count. Each call also appends that table's new cells and
        /// zero counts to listCells_ and BlockCount_.
        /// </summary>
        public Table AddNewTable()
        {
            Table table = CreateNewTable();
            listTables_.Add(table);
            return table;
        }
        /// <summary>
        /// Only records the table; its cells and block counts are not added to listCells_ or
        /// BlockCount_.
        /// </summary>
        public bool AddTable(Table table)
        {
            if (isMultiColumnText(table) == true)
                listTables_.Add(table);
            else
                return false;
            return true;
        }
        void InitData()
        {
            iColumnsCount_ = 0;
            listTables_ = new List<Table>();
            listCells_ = new List<TableCell>();
            BlockCount_ = new List<int>();
        }
        void ClearData()
        {
            iColumnsCount_ = 0;
            listTables_.Clear();
            BlockCount_.Clear();
            listCells_.Clear();
        }
        /// <summary>
        /// The table's Tag has an empty third field followed by one 0 per column, for example
        /// "MultiColumnTable,3,,0,0,0". Count fields for more columns than three are not written
        /// here.
        /// </summary>
        Table CreateNewTable()
        {
            Table newTable = new Table();
            newTable.Tag = "MultiColumnTable," + iColumnsCount_.ToString() + ",,0,0,0";

            newTable.Borders = new TableBorders(new Border(BorderStyle.None));
            newTable.LayoutMode = TableLayoutMode.Fixed;
            newTable.CellPadding = new Padding(0, 0, 0, 0);
            newTable.CellSpacing = 0;
            newTable.ColumnBandSize = 0;

            newTable.Rows.Add(new TableRow());
            for (int i = 0; i < iColumnsCount_; ++i)
            {
                TableGridColumn tgc = new TableGridColumn();
                // Integer percent, so 3 columns get 33% each and the widths can total less than
                // 100.
                tgc.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Percent, 100/iColumnsCount_);
                newTable.Grid.Columns.Add(tgc);

                TableCell cell = new TableCell();
                listCells_.Add(cell);
                // Inner edges get 10 units of padding, giving a gutter of 20 between neighbours
                // and none at the outer edges. A single column takes the first branch, so it gets
                // right padding only.
                if (i == 0)
                    cell.Padding = new Padding(0, 0, 10, 0);
                else if (i + 1 == iColumnsCount_)
                    cell.Padding = new Padding(10, 0, 0, 0);
                else
                    cell.Padding = new Padding(10, 0, 10, 0);
                newTable.Rows.First().Cells.Add(cell);
                BlockCount_.Add(0);
            }

            return newTable;
        }

        public Table GetFirstTable()
        {
            if (listTables_.Count > 0)
                return listTables_.First();
            return null;
        }

        public List<Table> GetTables()
        {
            return listTables_;
        }

        public int GetColumnCount()
        {
            return iColumnsCount_;
        }

        /// <summary>
        /// Column is 1-based. Zero or a value above the column count returns false without adding
        /// anything. Only the first table's row is used.
        /// </summary>
        public bool mct_AddParagraphToCol(int column, Paragraph newParagraph)
        {
            if (column > iColumnsCount_ || column == 0) return false;
            int col = 0;
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                if (++col == column)
                    cell.Blocks.Add(newParagraph);
            }
            return true;
        }

        /// <summary>
        /// Clears the first table's cells and refills them by splitting span text so each column
        /// holds about an equal share of characters.
        /// </summary>
        public void mct_SetParagraphs(List<Paragraph> paragraphs)
        {
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                cell.Blocks.Clear();
            }

            // Only Span text counts toward the total; other inline elements add nothing.
            int iAllLength = 0;
            foreach (Paragraph p in paragraphs)
            {
                foreach (DocumentElement e in p.Children)
                {
                    if (e is Span)
                    {
                        iAllLength += (e as Span).Text.Length;
                    }
                }
            }



            int iCount = 0;
            int iColCount = 1;
            // Integer division gives the per-column target. For example, 100 characters in 2
            // columns gives a target of 50.
            int iBlockLength = iAllLength / iColumnsCount_;
            Paragraph newParagraph = null;
            foreach (Telerik.Windows.Documents.Model.Paragraph p in paragraphs)
            {
                // Each source paragraph gets a fresh paragraph built from it. Only spans are
                // copied into it, and hyperlink markers and other inlines are dropped.
                newParagraph = new Telerik.Windows.Documents.Model.Paragraph(p);

                foreach (DocumentElement e in p.Children)
                {
                    if (e is Span)
                    {
                        Span span = e as Span;
                        if (span.Text.Length == 0)
                        {
                            continue;
                        }
                        Span spanTmp = new Span(span);
                        string sTmpText = span.Text;

                        if (iCount + sTmpText.Length > iBlockLength)
                        {
                            while (iCount + sTmpText.Length > iBlockLength)
                            {

                                // Looks for a space at or after the point where the column would
                                // reach its target. Suppose iCount is 0, the target is 50 and a
                                // span is 70 characters long. If the first space at or after index
                                // 50 is at index 53, the first 53 characters close column 1. The
                                // space is dropped, and the remaining 16 characters continue in
                                // column 2 with iCount at 16.
                                int iIdx = sTmpText.IndexOf(' ', Math.Max(0, iBlockLength - iCount));
                                // With no space found, or a space only at index 0, splitting stops
                                // and the whole remainder stays in the current column, overrunning
                                // the target.
                                if (iIdx > 0)
                                {
                                    spanTmp.Text = sTmpText.Substring(0, iIdx);
                                    newParagraph.Inlines.Add(spanTmp);
                                    mct_AddParagraphToCol(iColCount, newParagraph);
                                    newParagraph = new Paragraph(p);
                                    spanTmp = new Span(span);
                                    sTmpText = sTmpText.Substring(iIdx + 1);
                                    ++iColCount;
                                    iCount = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (sTmpText.Length > 0)
                        {
                            spanTmp.Text = sTmpText;
                            iCount += spanTmp.Text.Length;
                            newParagraph.Inlines.Add(spanTmp);
                        }

                    }
                    else if (e is HyperlinkRangeStart)
                    {
                        continue;
                    }
                    else if (e is HyperlinkRangeEnd)
                    {
                        continue;
                    }
                }
                // Adds the last part of the paragraph, which was not already placed by a split.
                if (newParagraph != null && newParagraph.Children.Count > 0)
                {
                    mct_AddParagraphToCol(iColCount, newParagraph);
                }
            }
        }

        /// <summary>
        /// Returns each top-level Paragraph or Table touched by the selection, in order of the
        /// selected boxes. A block is added only when it differs from the block added last.
        /// </summary>
        public List<Block> mct_GetSelectedBlocks(DocumentSelection sel)
        {
            List<Block> blocks = new List<Block>();
            if (sel == null) return blocks;
            Block currentBlock = null;
            Block lastAddedBlock = null;

            foreach (InlineLayoutBox ilb in sel.GetSelectedBoxes())
            {
                currentBlock = ilb.AssociatedDocumentElement.GetParentOfType<Block>();
                if (currentBlock != null)
                {
                    if (currentBlock != lastAddedBlock)
                    {
                        // Climbs until the next Block parent is a Section or there is none, so
                        // nested content is reported as its outermost block.
                        while (currentBlock.GetParentOfType<Block>() != null &&
                            currentBlock.GetParentOfType<Block>() is Section == false)
                            currentBlock = currentBlock.GetParentOfType<Block>();

                        if (currentBlock is Paragraph || currentBlock is Table)
                        {
                            if (currentBlock != lastAddedBlock)
                            {
                                blocks.Add(currentBlock);
                                lastAddedBlock = currentBlock;
                            }
                        }
                    }
                }
            }
            return blocks;
        }

        /// <summary>
        /// Like mct_GetSelectedBlocks, but stops at the block that sits directly in a table cell,
        /// so it returns the content of a column rather than the column table itself.
        /// </summary>
        public List<Block> mct_GetSelectedBlocksFromTableCell(DocumentSelection sel)
        {
            List<Block> blocks = new List<Block>();
            if (sel == null) return blocks;
            Block currentBlock = null;
            Block lastAddedBlock = null;

            foreach (InlineLayoutBox ilb in sel.GetSelectedBoxes())
            {
                currentBlock = ilb.AssociatedDocumentElement.GetParentOfType<Block>();
                if (currentBlock != null)
                {
                    if (currentBlock != lastAddedBlock)
                    {
                        Table table;
                        do
                        {
                            while (currentBlock.GetParentOfType<Block>() != null &&
                                currentBlock.GetParentOfType<Block>() is TableCell == false)
                                currentBlock = currentBlock.GetParentOfType<Block>();

                            // If the cell's table is itself nested in another table, the inner
                            // table becomes the current block and the climb repeats. The result is
                            // the block directly inside a cell of the outermost table.
                            table = currentBlock.GetParentOfType<Table>();
                            if (table != null && table.GetParentOfType<Table>() != null)
                            {
                                currentBlock = table;
                            }
                        } while (table != null && table.GetParentOfType<Table>() != null);

                        if (currentBlock is Paragraph || currentBlock is Table)
                        {
                            if (currentBlock != lastAddedBlock)
                            {
                                blocks.Add(currentBlock);
                                lastAddedBlock = currentBlock;
                            }
                        }
                    }
                }
            }
            return blocks;
        }

        /// <summary>
        /// Assigns the selected column content to columns by summing the height of each block's
        /// layout boxes. It returns exactly one list per column, even when the selection is null.
        /// </summary>
        public List<List<Block>> mct_GetSelectedBlocksPerColumn(DocumentSelection sel)
        {
            List<Block> blocks = mct_GetSelectedBlocksFromTableCell(sel);

            List<List<Block>> listBlocksPerColumn = new List<List<Block>>();
            for (int i = 0; i < iColumnsCount_; ++i)
                listBlocksPerColumn.Add(new List<Block>());
            if (sel == null) return listBlocksPerColumn;


            // tính toán tổng chiều cao của tất cả các block
            ///

            float fAllHeight = 0;
            foreach (Block b in blocks)
            {
                // Tables are switched to AutoFit before their heights are read.
                if (b is Table)
                    (b as Telerik.Windows.Documents.Model.Table).LayoutMode =
                        TableLayoutMode.AutoFit;
                IEnumerable<LayoutBox> layoutBoxes_Block =
                    b.GetAssociatedLayoutBoxes();
                float fBlockHeight = 0;
                float fBlockMinHeight = b.FirstLayoutBox.Size.Height;
                foreach (LayoutBox box in layoutBoxes_Block)
                {
                    fBlockHeight += box.Size.Height;
                }
                fAllHeight += fBlockHeight;
            }

            // Tìm chiều cao trung bình.
            ///
            float fAverageHeightPerCol = fAllHeight / iColumnsCount_;


            // Phân bố nội dung vào trong các cột
            // dựa vào chiều cao trung bình.
            ///
            float fNowHeight = 0;
            int iNowCol = 0;
            foreach (Block b in blocks)
            {
                IEnumerable<LayoutBox> layoutBoxes_Block =
                    b.GetAssociatedLayoutBoxes();
                float fBlockHeight = 0;
                foreach (LayoutBox box in layoutBoxes_Block)
                {
                    fBlockHeight += box.Size.Height;
                }
                // The block is added first and the column advances only after the running height
                // passes the average. The last column takes whatever remains. For example, heights
                // 30, 30 and 40 in 2 columns give an average of 50: the first two blocks go to
                // column 1 (60 > 50), and the 40 goes to column 2.
                listBlocksPerColumn[iNowCol].Add(b);
                fNowHeight += fBlockHeight;
                if (fNowHeight > fAverageHeightPerCol)
                {
                    if (iNowCol + 1 < iColumnsCount_)
                        ++iNowCol;
                    fNowHeight = 0;
                }

            }

            int iCnt = 0;
            // Rebuilds the Tag as marker, count, and then one field per cell of the first table.
            // The counts are the cells' current contents, not the lists returned here.
            GetFirstTable().Tag = "MultiColumnTable," + iColumnsCount_.ToString();
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                GetFirstTable().Tag = GetFirstTable().Tag + ","
                    + cell.Blocks.Count();
                BlockCount_[iCnt++] = cell.Blocks.Count();
            }
            return listBlocksPerColumn;
        }

        /// <summary>
        /// Appends only the fragment's top-level elements, those with no parent, to the first
        /// column, then redistributes them across all columns.
        /// </summary>
        public void mct_SetDocumentElements(DocumentFragment frag)
        {
            foreach (DocumentElement te in frag.EnumerateChildrenOfType<DocumentElement>())
            {
                if (te.Parent == null)
                {
                    GetFirstTable().Rows.First().Cells.First().Blocks.Add(te as Block);
                }
            }
            mct_DistributeBlocks();
        }
        public void mct_SetDocumentElements(List<Block> listBlocks)
        {
            foreach (Block block in listBlocks)
            {
                Section section = block.GetParentOfType<Section>();
                // Each block is taken out of its section before being appended to the first
                // column.
                section.Blocks.Detach(block);

                GetFirstTable().Rows.First().Cells.First().Blocks.Add(block);
            }
            mct_DistributeBlocks();
        }

        public void mct_DeleteSelection(DocumentSelection sel)
        {
            if (sel == null)
                return;
            // Blocks are gathered before sel.Clear(), because gathering reads the selection's
            // boxes.
            List<Block> blocks = mct_GetSelectedBlocks(sel);
            sel.Clear();
            foreach (Block block in blocks)
            {
                Section bSec = block.GetParentOfType<Section>();
                bSec.Children.Remove(block);
            }
        }

        /// <summary>
        /// Empties every column of the first table into one ordered list, then refills the columns
        /// so each holds roughly the same total height.
        /// </summary>
        public void mct_DistributeBlocks()
        {

            bool blockChanged = true;
            int i = 0;
            while (i < iColumnsCount_)
            {
                if (listCells_[i].Blocks.Count != BlockCount_[i])
                    blockChanged = true;
                ++i;
            }
            if (!blockChanged)
                return;


            float fAllHeight = 0;
            List<DocumentElement> listBlocks = new List<DocumentElement>();

            List<TableCell> listTables = new List<TableCell>();


            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                listTables.Add(cell);

                bool isAllDetached = true;

                // The blocks are copied to a separate list first, because Detach changes
                // cell.Blocks while it is being walked.
                List<Block> listTmpBlock = new List<Block>();
                foreach (Block b in cell.Blocks)
                {
                    listTmpBlock.Add(b);
                }

                foreach (Block b in listTmpBlock)
                {
                    if (cell.Blocks.Detach(b) == true)
                    {
                        listBlocks.Add(b);
                        // Only each block's first layout box is measured, unlike
                        // mct_GetSelectedBlocksPerColumn, which sums all of a block's boxes.
                        fAllHeight += b.FirstLayoutBox.Size.Height;
                    }
                    else
                    {
                        isAllDetached = false;
                    }
                }
                listTmpBlock.Clear();
                if (isAllDetached == true)
                    cell.Blocks.Clear();

            }


            float fAverageHeightPerCol = fAllHeight / iColumnsCount_;
            float fNowHeight = 0;
            int iNowCol = 0;
            foreach (DocumentElement de in listBlocks)
            {
                // A block moves to the next column when more than half of it would pass the
                // average, and that column's height starts with this block. For example, with an
                // average of 100, a running height of 80 and a 30-high block, 80 + 15 = 95 keeps
                // the block in the column and the height becomes 110. A following 20-high block
                // gives 110 + 10 > 100, so it opens the next column.
                if ((fNowHeight + de.FirstLayoutBox.Size.Height / 2) > fAverageHeightPerCol)
                {
                    if (iNowCol + 1 < iColumnsCount_)
                        ++iNowCol;
                    fNowHeight = de.FirstLayoutBox.Size.Height;
                }
                else
                {
                    fNowHeight += de.FirstLayoutBox.Size.Height;
                }

                // Placement goes through listCells_, whose first entries are the first table's
                // cells in column order.
                listCells_[iNowCol].Blocks.Add(de as Block);
            }

            int iCnt = 0;
            GetFirstTable().Tag = "MultiColumnTable," + iColumnsCount_.ToString();
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                GetFirstTable().Tag = GetFirstTable().Tag + ","
                    + cell.Blocks.Count();
                // BlockCount_ is rewritten by position, so it needs at least as many entries as
                // the first table has cells.
                BlockCount_[iCnt++] = cell.Blocks.Count();
            }
        }


        public List<Paragraph> mct_GetParagraphs()
        {
            List<Paragraph> paragraphs = new List<Paragraph>();
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                // Casts every column block to Paragraph, so a Table or other block in a column
                // throws an InvalidCastException.
                foreach (Paragraph paragraph in cell.Blocks)
                {
                    paragraphs.Add(paragraph);
                }
            }
            return paragraphs;
        }

        public List<Block> mct_GetBlocks()
        {
            List<Block> blocks = new List<Block>();
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                foreach (Block block in cell.Blocks)
                {
                    blocks.Add(block);
                }
            }
            return blocks;
        }

        /// <summary>
        /// Detaches blocks one at a time from the front of each cell. After the first failed
        /// detach, the shared flag stops work in that cell and in every later cell, and only the
        /// blocks already removed are returned.
        /// </summary>
        public List<Block> mct_GetDetachedBlocks()
        {
            List<Block> blocks = new List<Block>();
            bool bIsAllDetached = true;
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                while (cell.Blocks.Count > 0 && bIsAllDetached)
                {
                    Block block = cell.Blocks.First();
                    if (cell.Blocks.Detach(block) == true)
                    {
                        blocks.Add(block);
                        continue;
                    }
                    bIsAllDetached = false;
                }
            }
            return blocks;
        }
        /// <summary>
        /// Deep copies leave the column table and its contents unchanged.
        /// </summary>
        public List<Block> mct_GetCopiedBlocks()
        {
            List<Block> blocks = new List<Block>();
            foreach (TableCell cell in GetFirstTable().Rows.First().Cells)
            {
                foreach (Block block in cell.Blocks)
                {
                    blocks.Add(block.CreateDeepCopy() as Block);
                }
            }
            return blocks;
        }
    }
}

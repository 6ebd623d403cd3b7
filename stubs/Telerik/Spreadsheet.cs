// Stands in for Telerik's spreadsheet control and model (Telerik.Windows.Documents.Spreadsheet, Telerik.Windows.Controls.Spreadsheet): cells keep their values.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public interface ICellValue { string RawValue { get; } }

    public class TextCellValue : ICellValue
    {
        public TextCellValue(string value) { RawValue = value; }
        public string RawValue { get; }
    }

    public class RangePropertyValue<T>
    {
        public RangePropertyValue(T value) { Value = value; }
        public T Value { get; }
    }

    public class ColumnWidth
    {
        public ColumnWidth(double value, bool isCustom) { Value = value; IsCustom = isCustom; }
        public double Value { get; }
        public bool IsCustom { get; }
    }

    public class CellRange
    {
        public CellRange(int fromRow, int fromColumn, int toRow, int toColumn) { FromRow = fromRow; FromColumn = fromColumn; ToRow = toRow; ToColumn = toColumn; }

        public int FromRow { get; }
        public int FromColumn { get; }
        public int ToRow { get; }
        public int ToColumn { get; }
        public int RowCount => ToRow - FromRow + 1;
    }

    public class CellSelection
    {
        private readonly Worksheet sheet;
        private readonly CellRange range;

        internal CellSelection(Worksheet sheet, CellRange range) { this.sheet = sheet; this.range = range; }

        public void SetValue(string value)
        {
            for (int r = range.FromRow; r <= range.ToRow; r++)
                for (int c = range.FromColumn; c <= range.ToColumn; c++)
                    sheet.Set(r, c, value);
        }

        /// <summary>
        /// Gives the first cell's string as a text value, or null for a cell never set; Telerik
        /// gives typed values such as numbers and formulas.
        /// </summary>
        public RangePropertyValue<ICellValue> GetValue() => new RangePropertyValue<ICellValue>(new TextCellValue(sheet.Get(range.FromRow, range.FromColumn)));
        /// <summary>
        /// Does nothing; Telerik turns text wrapping on or off for the cells.
        /// </summary>
        public void SetIsWrapped(bool isWrapped) { }
    }

    public class Cells
    {
        private readonly Worksheet sheet;

        internal Cells(Worksheet sheet) { this.sheet = sheet; }

        public CellSelection this[int row, int column] => new CellSelection(sheet, new CellRange(row, column, row, column));
        public CellSelection this[CellRange range] => new CellSelection(sheet, range);
    }

    public class Worksheet
    {
        private readonly Dictionary<Tuple<int, int>, string> values = new Dictionary<Tuple<int, int>, string>();

        public Worksheet() { Cells = new Cells(this); }

        public Cells Cells { get; }

        /// <summary>From the first cell to the last row and column that hold a value.</summary>
        public CellRange UsedCellRange
        {
            get
            {
                int rows = 0, columns = 0;
                foreach (Tuple<int, int> key in values.Keys) { rows = Math.Max(rows, key.Item1); columns = Math.Max(columns, key.Item2); }
                return new CellRange(0, 0, rows, columns);
            }
        }

        internal void Set(int row, int column, string value) => values[Tuple.Create(row, column)] = value;
        internal string Get(int row, int column) => values.TryGetValue(Tuple.Create(row, column), out string v) ? v : null;
    }

    public class Workbook
    {
        public Worksheet ActiveWorksheet { get; set; } = new Worksheet();
    }
}

namespace Telerik.Windows.Controls.Spreadsheet.Worksheets
{
    /// <summary>
    /// Column widths and cell selections are not kept by these stub classes; Telerik applies them
    /// to the sheet.
    /// </summary>
    public class ColumnSelection { public void SetWidth(ColumnWidth width) { } }

    public class Selection
    {
        public ColumnSelection Columns { get; } = new ColumnSelection();
        public void Select(CellRange range, bool clearSelection) { }
        public void Select(int fromRow, int fromColumn, int toRow, int toColumn, bool clearSelection) { }
    }

    public class RadWorksheetEditor { public Selection Selection { get; } = new Selection(); }
}

namespace Telerik.Windows.Controls
{
    public class RadSpreadsheet : Control
    {
        public Workbook Workbook { get; set; } = new Workbook();
        public Worksheet ActiveWorksheet => Workbook.ActiveWorksheet;
        public object ActiveSheetEditor { get; } = new RadWorksheetEditor();
    }
}

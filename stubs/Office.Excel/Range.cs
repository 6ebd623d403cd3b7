// Stand-in for Microsoft.Office.Interop.Excel.Range: a block of cells of an EPPlus worksheet.
using System;
using System.Globalization;
using OfficeOpenXml;
using XlCharacters = Microsoft.Office.Interop.Excel.Characters;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Values behave as Excel hands them through COM: numbers come back as double, several cells as
    /// a 1-based object[,]; a text written that reads as a number is stored as a number, one that
    /// starts with "'" as text without it, one that starts with "=" as a formula.
    /// </summary>
    public class Range
    {
        private readonly Worksheet sheet;

        internal Range(Worksheet sheet, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            this.sheet = sheet;
            FromRow = fromRow;
            FromColumn = fromColumn;
            ToRow = toRow;
            ToColumn = toColumn;
        }

        internal static Range Parse(Worksheet sheet, string address)
        {
            var a = new ExcelAddressBase(address);
            return new Range(sheet, a.Start.Row, a.Start.Column, a.End.Row, a.End.Column);
        }

        internal int FromRow { get; }
        internal int FromColumn { get; }
        internal int ToRow { get; }
        internal int ToColumn { get; }

        internal ExcelRange Cells
        {
            get { return sheet.Sheet.Cells[FromRow, FromColumn, ToRow, ToColumn]; }
        }

        private ExcelRange Cell(int row, int column)
        {
            return sheet.Sheet.Cells[row, column];
        }

        #region Cells and values

        /// <summary>
        /// The cell at RowIndex, ColumnIndex (1-based, counted from the range's first cell).
        /// </summary>
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                int row = FromRow + Convert.ToInt32(RowIndex) - 1;
                // A single index counts down the first column, so [3] on A1:B2 gives A3; Excel
                // counts the cells row by row and gives A2.
                int column = FromColumn + (ColumnIndex == null ? 0 : Convert.ToInt32(ColumnIndex) - 1);
                return new Range(sheet, row, column, row, column);
            }
        }

        public int Row
        {
            get { return FromRow; }
        }

        public dynamic Value2
        {
            get { return Read(false); }
            set { Write(value); }
        }

        public dynamic Value
        {
            get { return Read(true); }
            set { Write(value); }
        }

        public dynamic Text
        {
            get
            {
                Calculate(FromRow, FromColumn);
                return Cell(FromRow, FromColumn).Text;
            }
        }

        /// <summary>
        /// "=" and the formula of the first cell, or its value as text.
        /// </summary>
        public dynamic Formula
        {
            get
            {
                string formula = Cell(FromRow, FromColumn).Formula;
                return string.IsNullOrEmpty(formula) ? Convert.ToString(Read(false), CultureInfo.CurrentCulture) ?? string.Empty : "=" + formula;
            }
            set { Write(value); }
        }

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null,
            object External = null, object RelativeTo = null)
        {
            // The arguments are ignored and the address is always absolute, such as $A$1:$B$2;
            // Excel gives relative and R1C1 forms when asked.
            string first = ExcelCellBase.GetAddress(FromRow, FromColumn, true);
            return FromRow == ToRow && FromColumn == ToColumn ? first : first + ":" + ExcelCellBase.GetAddress(ToRow, ToColumn, true);
        }

        private object Read(bool dates)
        {
            if (FromRow == ToRow && FromColumn == ToColumn)
                return ReadCell(FromRow, FromColumn, dates);
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { ToRow - FromRow + 1, ToColumn - FromColumn + 1 }, new[] { 1, 1 });
            for (int r = FromRow; r <= ToRow; r++)
                for (int c = FromColumn; c <= ToColumn; c++)
                    values[r - FromRow + 1, c - FromColumn + 1] = ReadCell(r, c, dates);
            return values;
        }

        private object ReadCell(int row, int column, bool dates)
        {
            // Formulas are recalculated on each read whatever Application.Calculation holds; Excel
            // in manual mode returns the last calculated value.
            Calculate(row, column);
            object value = sheet.Sheet.GetValue(row, column);
            if (value is DateTime date)
                return dates ? (object)date : date.ToOADate();
            if (value == null || value is string || value is bool || value is ExcelErrorValue)
                return value;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private void Calculate(int row, int column)
        {
            if (!string.IsNullOrEmpty(Cell(row, column).Formula))
                Cell(row, column).Calculate();
        }

        /// <summary>
        /// A 2-dimensional array fills the cells from the first one on; any other value goes to every cell.
        /// </summary>
        private void Write(object value)
        {
            // The array's own size sets the cells written, even past the range's end; Excel fills
            // only the range, cutting a larger array and writing #N/A where a smaller one runs
            // out.
            if (value is Array array && array.Rank == 2)
            {
                int lower0 = array.GetLowerBound(0), lower1 = array.GetLowerBound(1);
                for (int i = lower0; i <= array.GetUpperBound(0); i++)
                    for (int j = lower1; j <= array.GetUpperBound(1); j++)
                        WriteCell(FromRow + i - lower0, FromColumn + j - lower1, array.GetValue(i, j));
                return;
            }
            for (int r = FromRow; r <= ToRow; r++)
                for (int c = FromColumn; c <= ToColumn; c++)
                    WriteCell(r, c, value);
        }

        private void WriteCell(int row, int column, object value)
        {
            ExcelRange cell = Cell(row, column);
            cell.Style.QuotePrefix = false;
            if (value is string text)
            {
                if (text.StartsWith("'"))
                {
                    cell.Value = text.Substring(1);
                    cell.Style.QuotePrefix = true;
                    return;
                }
                if (text.StartsWith("=") && text.Length > 1)
                {
                    cell.Formula = text.Substring(1);
                    return;
                }
                // Only numbers are converted; a text such as 50% or a date stays text, where Excel
                // turns it into a number.
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number))
                    value = number;
                else if (text.Length == 0)
                    value = null;
            }
            else if (value != null && !(value is bool) && !(value is DateTime))
            {
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            cell.Value = value;
        }

        #endregion

        #region Format

        public Font Font
        {
            get { return Font.OfCells(Cells); }
        }

        public Interior Interior
        {
            get { return new Interior(Cells); }
        }

        public Indexed<XlCharacters> Characters
        {
            get { return new Indexed<XlCharacters>(get_Characters); }
        }

        /// <summary>
        /// Start is 1-based; without Length the characters run to the end of the first cell.
        /// </summary>
        public XlCharacters get_Characters(object Start = null, object Length = null)
        {
            int start = Start == null || Start == Type.Missing ? 1 : Convert.ToInt32(Start);
            int? length = Length == null || Length == Type.Missing ? (int?)null : Convert.ToInt32(Length);
            return new XlCharacters(Cell(FromRow, FromColumn), start, length);
        }

        public FormatConditions FormatConditions
        {
            get { return new FormatConditions(Cells); }
        }

        public dynamic WrapText
        {
            get { return Cells.Style.WrapText; }
            set { Cells.Style.WrapText = (bool)value; }
        }

        public dynamic Locked
        {
            get { return Cells.Style.Locked; }
            set { Cells.Style.Locked = (bool)value; }
        }

        /// <summary>
        /// Width of the first column, in characters.
        /// </summary>
        public dynamic ColumnWidth
        {
            get { return sheet.Sheet.Column(FromColumn).Width; }
            set
            {
                for (int c = FromColumn; c <= ToColumn; c++)
                    sheet.Sheet.Column(c).Width = Convert.ToDouble(value);
            }
        }

        /// <summary>
        /// Width of all columns in points (a character taken as 5.25 points).
        /// </summary>
        public dynamic Width
        {
            get
            {
                double width = 0;
                for (int c = FromColumn; c <= ToColumn; c++)
                    width += sheet.Sheet.Column(c).Width * 5.25;
                return width;
            }
        }

        /// <summary>
        /// Fits the columns to the cells that hold values.
        /// </summary>
        public void AutoFit()
        {
            // Fits every column of the sheet's used range, not just this range's columns as
            // Excel's AutoFit does.
            if (sheet.Sheet.Dimension != null)
                sheet.Sheet.Cells[sheet.Sheet.Dimension.Address].AutoFitColumns();
        }

        #endregion

        #region Rows and columns

        public Range EntireColumn
        {
            get { return new Range(sheet, 1, FromColumn, ExcelPackage.MaxRows, ToColumn); }
        }

        public Range EntireRow
        {
            get { return new Range(sheet, FromRow, 1, ToRow, ExcelPackage.MaxColumns); }
        }

        private bool IsRows
        {
            get { return FromColumn == 1 && ToColumn == ExcelPackage.MaxColumns; }
        }

        private bool IsColumns
        {
            get { return FromRow == 1 && ToRow == ExcelPackage.MaxRows; }
        }

        /// <summary>
        /// Whole rows or columns only.
        /// </summary>
        public void Delete(object Shift = null)
        {
            if (IsRows)
                sheet.Sheet.DeleteRow(FromRow, ToRow - FromRow + 1);
            else if (IsColumns)
                sheet.Sheet.DeleteColumn(FromColumn, ToColumn - FromColumn + 1);
            else
                throw new NotSupportedException("Delete of part of a row or column");
        }

        /// <summary>
        /// Whole rows or columns only; the new ones stay unformatted.
        /// </summary>
        public void Insert(object Shift = null, object CopyOrigin = null)
        {
            if (IsRows)
                sheet.Sheet.InsertRow(FromRow, ToRow - FromRow + 1);
            else if (IsColumns)
                sheet.Sheet.InsertColumn(FromColumn, ToColumn - FromColumn + 1);
            else
                throw new NotSupportedException("Insert of part of a row or column");
        }

        /// <summary>
        /// Fills Destination from this range's first cell: its formula with relative references moved,
        /// or its value; the format goes along.
        /// </summary>
        public void AutoFill(Range Destination, XlAutoFillType Type = XlAutoFillType.xlFillDefault)
        {
            ExcelRange source = Cell(FromRow, FromColumn);
            ExcelRange target = Destination.Cells;
            // Only the first cell goes to every destination cell, so no series grows; Excel turns
            // 1, 2 into 3, 4 and Item1 into Item2, Item3.
            if (string.IsNullOrEmpty(source.Formula))
                target.Value = source.Value;
            else
                target.FormulaR1C1 = source.FormulaR1C1;
            target.StyleID = source.StyleID;
        }

        #endregion
    }
}

// Stand-in for Microsoft.Office.Interop.Excel.Worksheet: a sheet of an EPPlus package, found by its name.
using System;
using System.Reflection;
using OfficeOpenXml;
using XlRange = Microsoft.Office.Interop.Excel.Range;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// An indexed property of the interop (Range[Cell1, Cell2], Characters[Start, Length]).
    /// </summary>
    public sealed class Indexed<T>
    {
        private readonly Func<object, object, T> get;

        internal Indexed(Func<object, object, T> get)
        {
            this.get = get;
        }

        public T this[object first, object second = null]
        {
            get { return get(first, second); }
        }
    }

    public class Worksheet
    {
        private readonly Workbook workbook;
        private string name;

        internal Worksheet(Workbook workbook, string name)
        {
            this.workbook = workbook;
            this.name = name;
        }

        internal ExcelWorksheet Sheet
        {
            get { return workbook.Package.Workbook.Worksheets[name]; }
        }

        public string Name
        {
            get { return name; }
            set { Sheet.Name = value; name = value; }
        }

        /// <summary>
        /// Range["A1"], Range["A1:D5"], Range["B:B"] or Range[corner1, corner2] (addresses or ranges).
        /// </summary>
        public Indexed<XlRange> Range
        {
            get { return new Indexed<XlRange>(get_Range); }
        }

        public XlRange get_Range(object Cell1, object Cell2 = null)
        {
            XlRange first = Cell1 as XlRange ?? XlRange.Parse(this, (string)Cell1);
            if (Cell2 == null || Cell2 == Missing.Value || Cell2 == Type.Missing)
                return first;
            XlRange second = Cell2 as XlRange ?? XlRange.Parse(this, (string)Cell2);
            return new XlRange(this, Math.Min(first.FromRow, second.FromRow), Math.Min(first.FromColumn, second.FromColumn),
                Math.Max(first.ToRow, second.ToRow), Math.Max(first.ToColumn, second.ToColumn));
        }

        public XlRange Cells
        {
            get { return new XlRange(this, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns); }
        }

        public XlRange Columns
        {
            get { return Cells; }
        }

        /// <summary>
        /// Copies this sheet into the workbook of Before, in front of it (named "Name (2)" when taken).
        /// </summary>
        public void Copy(object Before = null, object After = null)
        {
            // Only Before is read and must be a sheet; After is ignored. Excel also accepts After
            // alone, and with neither argument it copies the sheet into a new workbook.
            var target = ((Worksheet)Before).workbook;
            var sheets = target.Package.Workbook.Worksheets;
            string copyName = name;
            for (int n = 2; sheets[copyName] != null; n++)
                copyName = string.Format("{0} ({1})", name, n);
            sheets.Add(copyName, Sheet);
            sheets.MoveBefore(copyName, ((Worksheet)Before).name);
        }

        public void Delete()
        {
            workbook.Package.Workbook.Worksheets.Delete(name);
        }

        /// <summary>
        /// Protects the sheet; of the options only Password and AllowFormattingCells are kept.
        /// </summary>
        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null,
            object UserInterfaceOnly = null, object AllowFormattingCells = null, params object[] options)
        {
            Sheet.Protection.IsProtected = true;
            if (Password is string password && password.Length > 0)
                Sheet.Protection.SetPassword(password);
            if (AllowFormattingCells is bool allow)
                Sheet.Protection.AllowFormatCells = allow;
        }

        public void Unprotect(object Password = null)
        {
            // The password is ignored, so a sheet protected with one is unprotected anyway. Excel
            // needs the matching password for that.
            Sheet.Protection.IsProtected = false;
        }
    }
}

// Stand-in for Microsoft.Office.Interop.Excel._Workbook, Workbook and Sheets: one EPPlus package each.
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Workbook
    {
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    public class Workbook : _Workbook
    {
        private readonly Workbooks owner;
        private string fullName;

        internal Workbook(Workbooks owner, string path)
        {
            this.owner = owner;
            fullName = path;
            if (path == null)
            {
                Package = new ExcelPackage();
                // the default font, of the Normal style and of every cell without a font of its own
                var font = Package.Workbook.Styles.Fonts[0];
                font.Name = owner.Application.StandardFont;
                font.Size = (float)owner.Application.StandardFontSize;
                var normal = Package.Workbook.Styles.NamedStyles.First(style => style.Name == "Normal").Style.Font;
                normal.Name = font.Name;
                normal.Size = font.Size;
                Package.Workbook.Worksheets.Add("Sheet1");
            }
            else
            {
                Package = new ExcelPackage(new MemoryStream(File.ReadAllBytes(path)));
            }
            Worksheets = new Sheets(this);
        }

        internal ExcelPackage Package { get; private set; }

        public Sheets Worksheets { get; }

        public Sheets Sheets
        {
            get { return Worksheets; }
        }

        /// <summary>
        /// The folder of the file, empty while the workbook was never saved.
        /// </summary>
        public string Path
        {
            get { return fullName == null ? string.Empty : System.IO.Path.GetDirectoryName(fullName); }
        }

        public string Name
        {
            get { return fullName == null ? "Book1" : System.IO.Path.GetFileName(fullName); }
        }

        /// <summary>
        /// Writes the workbook as .xlsx to Filename; the other arguments are ignored.
        /// </summary>
        public void SaveAs(object Filename, params object[] options)
        {
            fullName = System.IO.Path.GetFullPath((string)Filename);
            Save();
        }

        /// <summary>
        /// Writes the workbook to the file it came from; EPPlus closes a saved package, so it is read
        /// again from the written bytes.
        /// </summary>
        public void Save()
        {
            if (fullName == null)
                throw new IOException("The workbook has no file yet.");
            byte[] bytes = Package.GetAsByteArray();
            File.WriteAllBytes(fullName, bytes);
            Package = new ExcelPackage(new MemoryStream(bytes));
        }

        /// <summary>
        /// Saves first only when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (SaveChanges is bool save && save)
                Save();
            owner.Items.Remove(this);
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// Index is 1-based, or a sheet name.
        /// </summary>
        public Worksheet this[object Index]
        {
            get
            {
                var sheets = workbook.Package.Workbook.Worksheets;
                ExcelWorksheet sheet = Index is string name ? sheets[name] : sheets[System.Convert.ToInt32(Index)];
                return sheet == null ? null : new Worksheet(workbook, sheet.Name);
            }
        }

        /// <summary>
        /// Adds an empty worksheet before the first one and returns it.
        /// </summary>
        public Worksheet Add()
        {
            var sheets = workbook.Package.Workbook.Worksheets;
            int n = sheets.Count + 1;
            while (sheets.Any(s => s.Name == "Sheet" + n))
                n++;
            ExcelWorksheet sheet = sheets.Add("Sheet" + n);
            if (sheets.Count > 1)
                sheets.MoveToStart(sheet.Name);
            return new Worksheet(workbook, sheet.Name);
        }
    }
}

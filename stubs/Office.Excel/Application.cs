// Stand-in for Microsoft.Office.Interop.Excel.Application and Workbooks: workbooks held as EPPlus packages.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Keeps the settings the code sets; nothing is shown and nothing is calculated in the background.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public bool EnableEvents { get; set; } = true;
        public bool DisplayStatusBar { get; set; } = true;
        public string StandardFont { get; set; } = "Calibri";
        public double StandardFontSize { get; set; } = 11;

        /// <summary>
        /// A range of the first sheet of the workbook added or opened last.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            return Workbooks.Items.Last().Worksheets[1].get_Range(Cell1, Cell2);
        }

        /// <summary>
        /// Closes every open workbook without saving.
        /// </summary>
        public void Quit()
        {
            foreach (Workbook workbook in Workbooks.Items.ToArray())
                workbook.Close();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> workbooks = new List<Workbook>();

        internal Workbooks(Application application)
        {
            Application = application;
        }

        internal Application Application { get; }

        internal List<Workbook> Items
        {
            get { return workbooks; }
        }

        /// <summary>
        /// A new workbook with one empty worksheet, in the application's standard font.
        /// </summary>
        public Workbook Add(object Template = null)
        {
            var workbook = new Workbook(this, null);
            workbooks.Add(workbook);
            return workbook;
        }

        /// <summary>
        /// Reads the .xlsx file at Filename; the file is not kept open. The other arguments are ignored.
        /// </summary>
        public Workbook Open(string Filename, params object[] options)
        {
            var workbook = new Workbook(this, Filename);
            workbooks.Add(workbook);
            return workbook;
        }
    }
}

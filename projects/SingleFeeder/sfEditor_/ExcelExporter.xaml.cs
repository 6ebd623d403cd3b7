using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Collections.ObjectModel;


namespace sfEditor_
{
    /// <summary>
    /// Interaction logic for ExcelExporter.xaml
    /// </summary>
    public partial class ExcelExporter : Window
    {
        public ExcelExporter()
        {
            InitializeComponent();

            ObservableCollection<DemoClass> list = new ObservableCollection<DemoClass>();
            // Fills 2000 sample rows: even ids get the "Super" company, every fourth is complete,
            // and due dates run from tomorrow to 2000 days ahead.
            for (int i = 1; i <= 2000; i++)
            {
                DemoClass item = new DemoClass();
                item.ID = i;
                item.Name = "Person " + i.ToString();
                item.Company = (i % 2 == 0) ? "Super Company " + i.ToString() : "Sub-par company " + i.ToString();
                item.IsComplete = (i % 4 == 0) ? true : false;
                item.DueDate = DateTime.Today.AddDays(i);
                list.Add(item);
            }

            radGridView1.ItemsSource = list;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // configure SaveFileDialog object
            string ext = "xls";
            SaveFileDialog save = new SaveFileDialog();
            save.DefaultExt = ext;
            // Format arguments are swapped on purpose: {0} is the extension and {1} the label,
            // giving "Excel files (*.xls)|*.xls|All files(*.*)|*.*".
            save.Filter = string.Format("{1} files (*.{0})|*.{0}|All files(*.*)|*.*", ext, "Excel");
            save.FilterIndex = 1;

            // if window was closed with OK button
            if (save.ShowDialog() == true)
            {
                // save document	   
                using (Stream output = save.OpenFile())
                    radGridView1.Export(output, new GridViewExportOptions()
                    {
                        Format = ExportFormat.Text,
                        ShowColumnHeaders = true,
                        ShowColumnFooters = true,
                        ShowGroupFooters = false,
                    });
            }

        }




        /// <summary>
        /// Escapes every string cell as it is written out, so reserved characters reach the file as
        /// entities.
        /// </summary>
        private void radGridView1_ElementExporting(object sender, GridViewElementExportingEventArgs e)
        {
            if (e.Value is string)
            {
                e.Value = XmlEscapeSpecialCharacters((string)e.Value);
            }
        }

        /// <summary>
        /// Escape the xml reserved characters. Instead of including "&lt;![CDATA" in the export file.
        /// </summary>
        /// <param name="content">string to be escaped</param>
        /// <returns>the escaped string</returns>
        public static string XmlEscapeSpecialCharacters(string content)
        {
            // The ampersand is replaced first; replacing it later would turn the "&" of entities
            // already produced into "&amp;".
            return content.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }
    }

}

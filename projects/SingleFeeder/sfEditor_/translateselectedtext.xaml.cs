/*
 * Window that shows sentences beside an empty target column in a spreadsheet so the user can enter
 * translations. The constructor writes the two language labels into row 0 and one sentence per row
 * below them. Window_Loaded then widens the used columns and wraps their text. Saving reads both
 * columns back row by row. userChoice starts as Cancel and is set to Success for each row with
 * non-blank source and target, or to Failure when a row throws, so the last such row decides the
 * result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Telerik.Windows.Controls;


using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model.Styles;
using System.Windows.Input;
using System.Xml.Xsl;
using System.Diagnostics;
using sfEditor_.Assist;
using System.ComponentModel;
using SingleFeeder;
using sfEditor_.Windows;
using System.Timers;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace sfEditor_
{
    public partial class translateSelectedText : Window
    {
        SingleFeeder.IDatabaseCommands dbmanager = null;

        public enum user_choice { Success, Cancel, Failure };
        public user_choice userChoice;

        /// <summary>
        /// Short language codes cut from the display names in the constructor.
        /// </summary>
        private string sourceLangShort = "";
        private string targetLangShort = "";
        private Editor main;
        public translateSelectedText(Editor main, List<string> Sentences, string sourceLang, string targetLang)
        {
            InitializeComponent();

            dbmanager = SingleFeeder.SF_Resolver.Resolve<SingleFeeder.IDatabaseCommands>();

             // Takes the last four characters and strips the parentheses; for example "English
             // (en)" gives "(en)" and then "en". A name shorter than four characters makes
             // Substring throw.
             sourceLangShort =  sourceLang.Substring(sourceLang.Length-4,4).Replace("(","").Replace(")",""); 
             targetLangShort = targetLang.Substring(targetLang.Length - 4, 4).Replace("(", "").Replace(")", "");
             radSpreadsheet.Workbook.ActiveWorksheet.Cells[0,0].SetValue(sourceLang);
             radSpreadsheet.Workbook.ActiveWorksheet.Cells[0, 1].SetValue(targetLang );

             // Row i holds sentence i-1, since row 0 carries the language headers.
             for (int i = 1; i < Sentences.Count+1; i++)
             {
                 radSpreadsheet.Workbook.ActiveWorksheet.Cells[i, 0].SetValue(Sentences[i-1]);
             }
            userChoice = user_choice.Cancel;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            userChoice = user_choice.Cancel;
            this.Close();
        }


        /// <summary>
        /// The loop starts at row 1 to skip the headers. Because of the headers the used range
        /// begins at row 0, so RowCount - 1 is the last used row.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            List<string> Targets = new List<string>();
            List<string> Sources = new List<string>();
         
            for (int i = 1; i < radSpreadsheet.Workbook.ActiveWorksheet.UsedCellRange.RowCount; i++)
            {
                Sources.Add(getValueFromCell(0, i));
                Targets.Add(getValueFromCell(1, i));
            }

            for (int i = 0; i < Sources.Count; i++)
            {
                try
                {
                    // Rows missing either text are skipped and leave userChoice unchanged.
                    if (!string.IsNullOrWhiteSpace(Sources[i]) && !string.IsNullOrWhiteSpace(Targets[i]))
                    {
                        // Double quotes and apostrophes in the target are replaced with escape
                        // text before the row counts as a success.
                        Targets[i] = Targets[i].Replace("\"","&quot;");
                        Targets[i] = Targets[i].Replace("'", "(#.Ä555HHHÖHDDDÜß#.)");

                        this.userChoice = user_choice.Success;

                    }
                }
                catch (Exception ex)
                {
                    this.userChoice = user_choice.Failure;
                    MessageBox.Show(SharedTextResources.translateSelectedText_msgImportingSentenceError + Sources[i] + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                    Console.WriteLine("Fehler beim Importieren des Satzes: "+Sources[i]);
                    SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
                    // A failing row is shown to the user and logged, and the loop carries on with
                    // the next row.
                    continue;
                }
            }
            // Resets the cursor to the arrow before closing, whether or not any row succeeded.
            Mouse.OverrideCursor = Cursors.Arrow;
            this.Close();

        }
        /// <summary>
        /// x is the column and y the row, the reverse of the order the Cells indexer takes; the
        /// method returns the cell's raw value as text.
        /// </summary>
        private string getValueFromCell(int x,int y)
        {
            CellSelection cell = radSpreadsheet.Workbook.ActiveWorksheet.Cells[y, x];
            RangePropertyValue<ICellValue> values = cell.GetValue();

            
            return values.Value.RawValue;
        }

        /// <summary>
        /// Selects the used range so that all its columns get a custom width of 300 and its cells
        /// wrap, then moves the selection back to cell A1. Nothing happens when no worksheet editor
        /// or worksheet is active yet.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if ((radSpreadsheet.ActiveSheetEditor != null) && radSpreadsheet.ActiveWorksheet != null)
            {
                ((radSpreadsheet.ActiveSheetEditor as RadWorksheetEditor).Selection).Select(this.radSpreadsheet.ActiveWorksheet.UsedCellRange, true);
                (radSpreadsheet.ActiveSheetEditor as RadWorksheetEditor).Selection.Columns.SetWidth(new ColumnWidth(300d,true));
                radSpreadsheet.ActiveWorksheet.Cells[radSpreadsheet.ActiveWorksheet.UsedCellRange].SetIsWrapped(true);
                (radSpreadsheet.ActiveSheetEditor as RadWorksheetEditor).Selection.Select(0, 0,0,0,true);
            }
        }
    }
}

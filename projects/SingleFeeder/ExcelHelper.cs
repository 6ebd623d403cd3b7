/*
 * Drives Excel through COM interop and OfficeOpenXml: it starts or reuses an Excel instance, opens
 * or copies first worksheets, saves and closes workbooks, and writes simple spreadsheets with one
 * column per list. The private initExcel and killExcel bracket each CreateSimpleExcelFile call.
 * initExcel starts a hidden new Excel with a fresh one-sheet workbook and the speed-up switches.
 * The public method then fills cells column by column from A. killExcel saves to the path, quits,
 * releases the COM objects and forces a garbage collection. Intermediate COM collections are
 * released as soon as they are no longer needed, and text helpers and "name;id" identifier parsing
 * complete the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using system = System;
using Excel = Microsoft.Office.Interop.Excel;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using OfficeOpenXml;

namespace SingleFeeder
{
    public class ExcelHelper
    {
        /// <summary>
        /// Filled lazily: the Helper getter passes this field by reference to
        /// SF_Resolver.ResolveOnce before returning it.
        /// </summary>
        private static IHelperFunctions _helper;
        private static IHelperFunctions Helper
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _helper);
                return _helper;
            }
        }

        /// <summary>
        /// With reUseExcel, first tries to attach to a running Excel through
        /// Marshal.GetActiveObject, and any failure falls back to a new instance. If no application
        /// was obtained, it shows an error and returns false. Otherwise it sets visibility and the
        /// standard font (Verdana at SFSpan.StandardFontSizeD) and returns true.
        /// </summary>
        public static bool OpenExcelApp(bool isVisible, bool reUseExcel, out Excel.Application xlApp)
        {
            xlApp = null;
            //try to create an instance of Excel
            bool createNew = false;

            if (reUseExcel)
            {
                try
                {
                    xlApp = (Excel.Application)Marshal.GetActiveObject("Excel.Application");
                }
                catch (Exception)
                {
                    createNew = true;
                }
            }

            // Reached when reuse was not requested or attaching threw.
            if (!reUseExcel || createNew)
            {
                // Excel.Application stands for Excel's class (CLSID 00024500-0000-0000-C000-000000000046).
                xlApp = new Excel.Application();
            }

            //check if Excel could be started
            if (xlApp == null)
            {
                FGMessageBox.Show(SharedTextResources.ExcelHelper_msgExcelCouldNotBeFound, null, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Console.WriteLine("EXCEL could not be started. Check that your office installation and project references are correct.");
                return false;
            }

            //parametrize Excel
            xlApp.Visible = isVisible;
            xlApp.StandardFont = "Verdana";
            xlApp.StandardFontSize = SFSpan.StandardFontSizeD;
            return true;
        }

        /// <summary>
        /// Excel collections are 1-based, so index 1 is the first sheet. The Sheets collection is
        /// released at once, and the worksheet itself stays with the caller. The as cast gives null
        /// when the first sheet is not a Worksheet, which leads to the error message and false.
        /// </summary>
        public static bool OpenFirstWorksheet(Excel.Workbook workbook, out Excel.Worksheet worksheet)
        {
            Excel.Sheets xlSheets = workbook.Worksheets;
            worksheet = xlSheets[1] as Excel.Worksheet;
            ReleaseComObject(xlSheets);

            //check if worksheet could be opened
            if (worksheet == null)
            {
                FGMessageBox.Show(SharedTextResources.ExcelHelper_msgExcelCouldNotBeOpened, null, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Console.WriteLine("Worksheet could not be created. Check that your office installation and project references are correct.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a workbook built from the single-worksheet template, copies the source sheet into
        /// it and deletes the blank placeholder, so the copy ends up as sheet 1. The caller owns
        /// wbTarget and wsTarget and must release them.
        /// </summary>
        public static void CopyWorkbookAndFirstSheet(Excel.Application xlApp, Excel.Workbook wbSource, Excel.Worksheet wsSource, out Excel.Workbook wbTarget, out Excel.Worksheet wsTarget)
        {
            Excel.Workbooks wbts = xlApp.Workbooks;
            wbTarget = wbts.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            Excel.Sheets wsts = wbTarget.Worksheets;
            Excel.Worksheet sheet = wsts[1];
            // Copy with one argument inserts the copy before the placeholder, so after the
            // placeholder is deleted the copy is at index 1.
            wsSource.Copy(sheet);
            sheet.Delete();

            wsTarget = wsts[1];
            // The name is set only after the placeholder is gone, so it cannot clash with it.
            wsTarget.Name = wsSource.Name;

            ExcelHelper.ReleaseComObject(sheet);
            ExcelHelper.ReleaseComObject(wsts);
            ExcelHelper.ReleaseComObject(wbts);
        }

        /// <summary>
        /// Works on a copy of the file. The copy's name is path plus the smallest counter whose
        /// file does not exist: "a.xlsx" gives "a.xlsx0", or "a.xlsx1" if "a.xlsx0" already exists.
        /// tempPath is handed back so the caller can delete the copy. If opening fails, a message
        /// naming the copy is shown, sheet is null, ep stays null and the result is false. An error
        /// in File.Copy is not caught here.
        /// </summary>
        public static bool OpenExcelPackageSheet(string path, out ExcelPackage ep, out ExcelWorksheet sheet, out string tempPath)
        {
            int i = 0;
            while (File.Exists(path + i))
            {
                i++;
            }

            tempPath = path + i;
            File.Copy(path, tempPath);

            ep = null;

            //try to open the copied document
            try
            {
                ep = new ExcelPackage(new FileStream(tempPath, FileMode.Open, FileAccess.ReadWrite));
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format(SharedTextResources.ExcelHelper_msgExcelDocumentIsalreadyOpen_Format, tempPath));
                sheet = null;
                return false;
            }

            sheet = ep.Workbook.Worksheets[1];
            return true;
        }

        /// <summary>
        /// Closes a workbook without keeping a file. It saves to a new GUID-named .xlsx in the temp
        /// folder ("B" format puts braces round the GUID), closes the workbook, then deletes that
        /// file.
        /// </summary>
        public static void CloseWorkbook(Excel.Workbook wb)
        {
            string destinationFilepath = Path.Combine(TempFileManager.GetTempPath(), Guid.NewGuid().ToString("B") + ".xlsx");
            SaveAndCloseWorkbook(wb, destinationFilepath);
            SimpleHelper.DeleteTempFile(destinationFilepath);
        }

        /// <summary>
        /// Saves in .xlsx format, resolving conflicts with xlLocalSessionChanges, then closes with
        /// default arguments. The workbook object is not released here.
        /// </summary>
        public static void SaveAndCloseWorkbook(Excel.Workbook wb, string destinationFilepath)
        {
            wb.SaveAs(destinationFilepath, Excel.XlFileFormat.xlOpenXMLWorkbook, System.Type.Missing, System.Type.Missing,
                      false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                      System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            wb.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        }

        //Helper functions -------------------------------

        public static void ReleaseComObject(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                // Only one reference count is dropped; callers release every intermediate
                // collection they fetched so Excel can exit. Objects that are not COM objects
                // hold no reference to drop.
                Marshal.ReleaseComObject(o);
            }
        }

        /// <summary>
        /// Releases each argument in order; null entries and non-COM objects are skipped by
        /// ReleaseComObject.
        /// </summary>
        public static void ReleaseComObjects(params object[] objects)
        {
            foreach (var o in objects)
            {
                ReleaseComObject(o);
            }
        }

        /// <summary>
        /// Strings are returned as they are, and any other value goes through ToString, so a
        /// numeric 3 comes back as "3". An empty cell has a null Value2, and the ToString call then
        /// throws.
        /// </summary>
        public static string GetStringValue(Excel.Range textRange)
        {
            if (textRange.Value2 is string)
                return textRange.Value2;
            else
                return textRange.Value2.ToString();
        }

        /// <summary>
        /// Writes back only when a CR or LF was found, so cells without line breaks are left
        /// untouched.
        /// </summary>
        public static void RemoveLineBreaks(Excel.Range textRange)
        {
            string value = GetStringValue(textRange);
            if (value.Contains('\r') || value.Contains('\n'))
            {
                textRange.Value2 = RemoveLineBreaks(value);
            }
        }

        /// <summary>
        /// Pads only values made entirely of spaces. It returns the input unchanged at the first
        /// non-space character. For example, "  " with spaceAmound 4 becomes "    ", "" with 3
        /// becomes "   ", and " a" is returned as is. All-space values already at or beyond
        /// spaceAmound are not shortened.
        /// </summary>
        public static string checkForMissingSpaces(string value, int spaceAmound)
        {
            int countSpaces = 0;
            foreach(char item in value)
            {
                if (item == ' ') countSpaces++;
                else return value;
            }
         
            if(countSpaces < spaceAmound)
            {
                for (int i = countSpaces; i < spaceAmound; i++)
                {
                    value = value + " ";
                }
            }
            return value;
        }

        /// <summary>
        /// The order of replacements matters. Space-prefixed breaks go first, so "end \r\nnext"
        /// becomes "end next" with one space, not two. Two-character pairs go before the single
        /// characters, so "a\r\nb" becomes "a b" rather than "a  b".
        /// </summary>
        public static string RemoveLineBreaks(string value)
        {
            if (value.Contains('\r') || value.Contains('\n'))
            {
                //remove the other line breaks in the sentence (these are soft line breaks that were added at end of line)
                value = value.Replace(" \r\n", " ");
                value = value.Replace(" \n\r", " ");
                value = value.Replace(" \r", " ");
                value = value.Replace(" \n", " ");
                value = value.Replace("\r\n", " ");
                value = value.Replace("\n\r", " ");
                value = value.Replace("\r", " ");
                value = value.Replace("\n", " ");
            }
            return value;
        }

        public enum SwapProgressCommand : int
        {
            ReportTranslationsCount = -1,
            ReportFilesCount = -2,
            ReportFileProgress = -3
        }

        /// <summary>
        /// Turns off screen updating, automatic calculation, events and the status bar for bulk
        /// cell writes; ApplyStandardSwitches turns them back on.
        /// </summary>
        public static void ApplySpeedUpSwitches(Excel.Application xlApp)
        {
            xlApp.ScreenUpdating = false;
            xlApp.Calculation = Excel.XlCalculation.xlCalculationManual;
            xlApp.EnableEvents = false;
            xlApp.DisplayStatusBar = false;
        }

        /// <summary>
        /// Counterpart of ApplySpeedUpSwitches, for an instance that keeps running after a bulk
        /// write.
        /// </summary>
        public static void ApplyStandardSwitches(Excel.Application xlApp)
        {
            xlApp.ScreenUpdating = true;
            xlApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            xlApp.EnableEvents = true;
            xlApp.DisplayStatusBar = true;
        }

        /// <summary>
        /// Starts a hidden Excel and adds a workbook from the xlWBATWorksheet template, which has a
        /// single worksheet. The Workbooks collection is released right away. On a false result the
        /// ref parameters may already hold partly created objects.
        /// </summary>
        private static bool initExcel(bool reUseExcel, ref Excel.Application xlApp, ref Excel.Workbook wb, ref Excel.Worksheet ws)
        {
            //try to create an instance of Excel
            if (!OpenExcelApp(false, reUseExcel, out xlApp))
            {
                return false;
            }

            //create a new worksheet
            Excel.Workbooks wbts = xlApp.Workbooks;
            wb = wbts.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            ReleaseComObject(wbts);

            if (!OpenFirstWorksheet(wb, out ws))
            {
                return false;
            }

            //apply speedup switches
            ApplySpeedUpSwitches(xlApp);
            return true;
        }

        /// <summary>
        /// Saves, closes and releases everything; returns false when the workbook could not be saved.
        /// </summary>
        private static bool killExcel(Excel.Application xlApp, Excel.Workbook wb, Excel.Worksheet ws, string path)
        {
            // saved turns true right after Save, before Close and Quit, so a failure while closing
            // or quitting still reports the file as saved. Whatever happens, the worksheet,
            // workbook and application are then released in that order. GC.Collect and
            // WaitForPendingFinalizers let any remaining runtime callable wrappers be finalized,
            // and the 3-second sleep gives Excel time to end.
            bool saved = false;
            //save and close the worksheet
            try
            {
                wb.SaveAs(path, Excel.XlFileFormat.xlOpenXMLWorkbook, System.Type.Missing, System.Type.Missing,
                      false, false, Excel.XlSaveAsAccessMode.xlNoChange, System.Type.Missing,
                      System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                wb.Save();
                saved = true;
                wb.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                //quit and release
                xlApp.Quit();

            }
            catch (Exception er)
            {
                // The branch for this message has no statements, so every exception is absorbed
                // alike and only the saved flag reports the outcome.
                if (er.Message == "Ausnahme von HRESULT: 0x800A03EC")
                {
                }
            }
            ReleaseComObject(ws);
            ReleaseComObject(wb);
            ReleaseComObject(xlApp);

            // Only the local parameter is cleared; the caller's variable still holds its
            // reference.
            xlApp = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();
            System.Threading.Thread.Sleep(3000);
            return saved;
        }
        
        /// <summary>
        /// Writes one column per outer list, starting at column A. Row 1 holds
        /// headers[fileCounter], and rows 2 onward hold the text of each inner span list, formatted
        /// through TranslationSFToExcelFormatConverter. headers needs at least one entry per outer
        /// list. Returns false if Excel could not be started; otherwise it returns killExcel's save
        /// result.
        /// </summary>
        public static bool CreateSimpleExcelFile(List<List<List<SFSpan>>> spans, string path, List<string> headers, bool replaceHardSpaces)
        {
            Excel.Application xlApp = null;
            Excel.Workbook wb = null;
            Excel.Worksheet ws = null;
            // A failed start of Excel or of the worksheet ends here with false.
            if (!initExcel(false, ref xlApp, ref wb, ref ws))
            {
                return false;
            }

            int fileCounter = 0;
            char columnIndex = 'A';
            foreach (List<List<SFSpan>> span in spans)
            {
                //HeaderManagement
                int index = 1;
                string address = "" + columnIndex + index;
                Excel.Range cell = ws.Range[address, address];
                // A value starting with "=" is wrapped, e.g. "=SUM" becomes "'=SUM'". The leading
                // apostrophe makes Excel store it as text rather than a formula. This rewrites the
                // caller's headers list in place.
                if(headers[fileCounter].StartsWith("=")) headers[fileCounter] = "'" + headers[fileCounter] + "'";
                cell.Value2 = headers[fileCounter];
                cell.Locked = true;
                index++;

                //Translated sentences
                foreach (List<SFSpan> mosaicSpan in span)
                {
                    string text = SFSpan.TextFromList(mosaicSpan);
                    address = "" + columnIndex + index;
                    // The previous cell is released before the next one is fetched, so only one
                    // cell wrapper is held at a time; the last one is released after the loop.
                    ExcelHelper.ReleaseComObject(cell);
                    cell = ws.Range[address, address];
                    if(text.StartsWith("=")) text = "'" + text + "'";
                    cell.Value2 = text;
                    cell.Locked = true;

                    TranslationSFToExcelFormatConverter toExcelConverter = new TranslationSFToExcelFormatConverter();
                    List<SFSpan> spansInCell = new List<SFSpan>();
                    // cell is passed by reference, and whatever it holds afterwards is the object
                    // released on the next pass or after the loop.
                    toExcelConverter.FormatCell(mosaicSpan, spansInCell, ref cell, false, 0, false);

                    index++;
                }
                ExcelHelper.ReleaseComObject(cell);
                fileCounter++;
                columnIndex++;
            }

            // Column widths are fitted only after every cell is written, so they match the final
            // content.
            Excel.Range range = ws.Columns;
            range.AutoFit();
            ReleaseComObject(range);

            return killExcel(xlApp, wb, ws, path);
        }

        /// <summary>
        /// Each inner list fills one column from row 1 downward, with no header row and no span
        /// formatting. The same "=" escape applies, and each cell is released as soon as it is
        /// written.
        /// </summary>
        public static bool CreateSimpleExcelFile(List<List<string>> entrys, string path)
        {
            Excel.Application xlApp = null;
            Excel.Workbook wb = null;
            Excel.Worksheet ws = null;
            if (!initExcel(false, ref xlApp, ref wb, ref ws))
            {
                return false;
            }

            char columnIndex = 'A';
            foreach (List<string> aline in entrys)
            {
                int index = 1;
                foreach (string item in aline)
                {
                    string address = "" + columnIndex + index;
                    Excel.Range cell = ws.Range[address, address];
                    string text = item;
                    if(text.StartsWith("=")) text = "'" + text + "'";
                    cell.Value2 = text;
                    cell.Locked = true;
                    ReleaseComObject(cell);
                    index++;
                }
                columnIndex++;
            }

            return killExcel(xlApp, wb, ws, path);
        }

        /// <summary>
        /// Moves the file into an "Eingelesen" subfolder next to it, creating the folder when
        /// needed, and returns null on success. On an IOException it logs the error and returns a
        /// message: Part1 plus one of Part2, Part3 or Part4, chosen by the exception's HRESULT.
        /// Exceptions of other types are not caught here.
        /// </summary>
        public static string MoveFileToFinishedFolderReturnMessage(string fileName)
        {
            String returnString = null;
            String subpath = "Eingelesen";
            String targetPath = Path.Combine(Path.GetDirectoryName(fileName), subpath);
            try
            {
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                File.Move(fileName, Path.Combine(targetPath, Path.GetFileName(fileName)));
            }
            catch (IOException ioe)
            {
                Console.WriteLine("Error moving File \"{0}\" to \"{1}\":\r\n{2}", fileName, targetPath, ioe);
                int hr = Marshal.GetHRForException(ioe);
                String problemPart = String.Format(SharedTextResources.ExcelHelper_msgMoveFile_Format_Part1, Path.GetFileName(fileName), subpath);
                if (hr == -2147024713)
                    returnString = problemPart + SharedTextResources.ExcelHelper_msgMoveFile_Format_Part2;
                else if (hr == -2147024864)
                    returnString = problemPart + SharedTextResources.ExcelHelper_msgMoveFile_Format_Part3;
                else
                    returnString = problemPart + SharedTextResources.ExcelHelper_msgMoveFile_Format_Part4;
            }
            return returnString;
        }

        /// <summary>
        /// 1-based and single-letter: 1 gives 'A' and 3 gives 'C'.
        /// </summary>
        internal static char GetColumnLetter(int columnIndex)
        {
            return (char)((int)'A' + (columnIndex - 1));
        }

        /// <summary>
        /// Same .xlsx SaveAs as in SaveAndCloseWorkbook, but with the default conflict resolution,
        /// and the workbook stays open.
        /// </summary>
        public static void SaveWorkbookAs(Excel.Workbook wb, string filename)
        {
            wb.SaveAs(filename, Excel.XlFileFormat.xlOpenXMLWorkbook, System.Type.Missing, System.Type.Missing,
                      false, false, Excel.XlSaveAsAccessMode.xlNoChange, System.Type.Missing,
                      System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
        }

        /// <summary>
        /// For example, column 2 with rows 5 and 9 gives "B5:B9".
        /// </summary>
        public static string GetAddressOfArea(int column, int firstRowNumber, int lastRowNumber)
        {
            return String.Format("{0}{1}:{0}{2}", GetColumnLetter(column), firstRowNumber, lastRowNumber);
        }

        /// <summary>
        /// For example, column 3 and row 7 give "C7".
        /// </summary>
        public static string GetAddress(int column, int row)
        {
            return String.Format("{0}{1}", GetColumnLetter(column), row);
        }

        enum VariableValueIdentifier { VariableName, VariableValueId }

        /// <summary>
        /// Matches the whole string: word characters, a semicolon, then digits. The named groups
        /// take the names of the enum members. GetVariableValueIdentifier produces this form, e.g.
        /// name Color with id 12 gives "Color;12", and it parses back only when the name is made of
        /// word characters.
        /// </summary>
        static Regex regexVariableValueIdentifier = new Regex(string.Format(@"\A(?<{0}>\w+);(?<{1}>\d+)\z", VariableValueIdentifier.VariableName, VariableValueIdentifier.VariableValueId), RegexOptions.Compiled);

        public static string GetVariableValueIdentifier(VariableValue variableValue)
        {
            return string.Join(";", variableValue.Variable.Name, variableValue.VariableValueId);
        }

        /// <summary>
        /// Returns false and leaves both ref values unchanged when the identifier is not a string
        /// or does not match. The digit group goes through int.Parse, so a digit run too large for
        /// an int throws OverflowException.
        /// </summary>
        public static bool ParseVariableValueIdentifier(object identifier, ref string variableName, ref int variableValueId)
        {
            string v;
            Match match;
            if ((v = identifier as string) != null && (match = regexVariableValueIdentifier.Match(v)).Success)
            {
                variableName = SharedExtensions.Groups(match, VariableValueIdentifier.VariableName).Value;
                variableValueId = int.Parse(SharedExtensions.Groups(match, VariableValueIdentifier.VariableValueId).Value);
                return true;
            }
            return false;
        }
    }
}

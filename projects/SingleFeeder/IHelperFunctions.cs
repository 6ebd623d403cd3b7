/*
 * Declares general helpers for the WPF client: string checksums, safe file names, data grid cell
 * lookup, conversions between points, centimetres and pixels, file dialogs, the temp folder, file
 * lock checks, file name building and image loading.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Imaging;

namespace SingleFeeder
{
    public interface IHelperFunctions
    {
        //Helper
        string CRC32OfString(string s);


        //filenames
        string GetSafeFileName(string unsafeFileName, bool preserveAsterisk);

        string GetSafeFileName(string unsafeFileName);

        //GridHelpers
        DataGridCell GetCell(DataGrid grid, int row, int column, bool scroll);

        //unit conversion
        double PointsToPixels(double fontSizePoints);
        double ToPixels(double size, SizeUnit unit);
        /// <summary>
        /// The Format variants return strings, and PixelsToPoints takes its pixel value as a
        /// string, unlike the conversions that use double.
        /// </summary>
        string FormatPointsToPixels(double fontSizePoints);
        double PixelsToPoints(string fontSizePixels);
        double CentimetresToPixels(double cm);
        string FormatCentimetresToPixels(double cm);

        //AddBox
        void AddItemsToBox<TControl, TTag>(TControl control, List<TTag> tags, List<string> texts) where TControl : ItemsControl;

        //TempFolder
        string GetTempFolderName();

        //SpaceTab
        string ReplaceSpaceAndTab(string text);

        string RevertSpaceAndTab(string text);

        //FileDialog
        OpenFileDialog SafeOpenFileDialog(string title, string filter, bool showDialog);

        /// <summary>
        /// Each overload adds one argument to the one before it: first initialDirectory, then
        /// defaultExt.
        /// </summary>
        OpenFileDialog SafeOpenFileDialog(string title, string filter, bool showDialog, string initialDirectory);

        OpenFileDialog SafeOpenFileDialog(string title, string filter, bool showDialog, string initialDirectory, string defaultExt);


        SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog);

        SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog, string initialDirectory);

        SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog, string initialDirectory, string defaultExt);

        /// <summary>
        /// Only the save dialog has an overload that takes fileName, which comes before defaultExt.
        /// </summary>
        SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog, string initialDirectory, string fileName, string defaultExt);


        //CheckDirectory
        bool checkIfDirectoryExists(string filename);

        //MemoryHelper
        void ClearAndGarbageCollect<T>(ref T value);

        // set of public functions that can help my code look shorter
        bool ParseHexWord(string word, out byte[] bytes);

        //file state checks
        bool IsFileLocked(FileInfo file);


        // file formatting
        string BuildFileName(string documentName, string language);
        string BuildFileName(string documentName, IEnumerable<string> versions, string language);

        //image extraction
        BitmapImage LoadImage(byte[] imageData, int decodePixelWidth = -1, int decodedPixelHeight = -1);
        void ConvertMetafile(Stream streamIn, Stream streamOut);

    }
}

using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Ninject;
using Ninject.Modules;

namespace SingleFeeder
{
    /// <summary>
    /// The module behind IHelperFunctions (modules\HelperFunctions.dll).
    /// </summary>
    public class HelperFunctionsModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IHelperFunctions>().To<HelperFunctions>().InSingletonScope();
        }
    }

    /// <summary>
    /// IHelperFunctions: the jobs of HelperFunctionsBase and those that need WPF (grid cells,
    /// item boxes, file dialogs, bitmaps). IHelperFunctions names WPF types, so Mono, which has no
    /// WPF, cannot load this class; the module above still loads, and only resolving
    /// IHelperFunctions fails there.
    /// </summary>
    public class HelperFunctions : HelperFunctionsBase, IHelperFunctions, IInitializable
    {
        #region IInitializable

        public void Initialize()
        {
            // Nothing to prepare: every member works on its arguments alone.
        }

        #endregion

        #region Images

        /// <summary>
        /// Null for no data; -1 leaves a decode size open. The image is frozen for other threads.
        /// </summary>
        public BitmapImage LoadImage(byte[] imageData, int decodePixelWidth = -1, int decodedPixelHeight = -1)
        {
            return new SimpleImageHelper().LoadImage(imageData, decodePixelWidth, decodedPixelHeight);
        }

        #endregion

        #region Controls

        /// <summary>
        /// The cell of the row and column, or null when the row does not exist or is not shown;
        /// scroll brings the row into view first.
        /// </summary>
        public DataGridCell GetCell(DataGrid grid, int row, int column, bool scroll)
        {
            if (row < 0 || row >= grid.Items.Count)
                return null;
            var rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (rowContainer == null && scroll)
            {
                grid.ScrollIntoView(grid.Items[row]);
                grid.UpdateLayout();
                rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            }
            if (rowContainer == null)
                return null;
            var presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
            return presenter == null ? null : presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
        }

        private static T FindVisualChild<T>(Visual parent) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i) as Visual;
                T found = child as T ?? (child == null ? null : FindVisualChild<T>(child));
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Adds one item per text, with the tag of the same index, as a ComboBoxItem, a ListBoxItem
        /// or a plain ContentControl after the kind of box.
        /// </summary>
        public void AddItemsToBox<TControl, TTag>(TControl control, List<TTag> tags, List<string> texts) where TControl : ItemsControl
        {
            for (int i = 0; i < texts.Count; i++)
            {
                ContentControl item = control is ComboBox ? new ComboBoxItem() : control is ListBox ? new ListBoxItem() : new ContentControl();
                item.Content = texts[i];
                item.Tag = i < tags.Count ? (object)tags[i] : null;
                control.Items.Add(item);
            }
        }

        #endregion

        #region File dialogs

        public OpenFileDialog SafeOpenFileDialog(string title, string filter, bool showDialog)
        {
            return SafeOpenFileDialog(title, filter, showDialog, null, null);
        }

        public OpenFileDialog SafeOpenFileDialog(string title, string filter, bool showDialog, string initialDirectory)
        {
            return SafeOpenFileDialog(title, filter, showDialog, initialDirectory, null);
        }

        /// <summary>
        /// A dialog with the settings given; a folder that does not exist is left out. With
        /// showDialog it is shown at once and returned only when the user chose a file, else null.
        /// </summary>
        public OpenFileDialog SafeOpenFileDialog(string title, string filter, bool showDialog, string initialDirectory, string defaultExt)
        {
            var dialog = new OpenFileDialog();
            SetUpDialog(dialog, title, filter, initialDirectory, null, defaultExt);
            return !showDialog || dialog.ShowDialog() == true ? dialog : null;
        }

        public SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog)
        {
            return SafeSaveFileDialog(title, filter, showDialog, null, null, null);
        }

        public SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog, string initialDirectory)
        {
            return SafeSaveFileDialog(title, filter, showDialog, initialDirectory, null, null);
        }

        public SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog, string initialDirectory, string defaultExt)
        {
            return SafeSaveFileDialog(title, filter, showDialog, initialDirectory, null, defaultExt);
        }

        public SaveFileDialog SafeSaveFileDialog(string title, string filter, bool showDialog, string initialDirectory, string fileName, string defaultExt)
        {
            var dialog = new SaveFileDialog();
            SetUpDialog(dialog, title, filter, initialDirectory, fileName, defaultExt);
            return !showDialog || dialog.ShowDialog() == true ? dialog : null;
        }

        private void SetUpDialog(FileDialog dialog, string title, string filter, string initialDirectory, string fileName, string defaultExt)
        {
            dialog.Title = title ?? string.Empty;
            dialog.Filter = filter ?? string.Empty;
            if (!string.IsNullOrEmpty(initialDirectory) && Directory.Exists(initialDirectory))
                dialog.InitialDirectory = initialDirectory;
            if (!string.IsNullOrEmpty(fileName))
                dialog.FileName = GetSafeFileName(fileName);
            if (!string.IsNullOrEmpty(defaultExt))
                dialog.DefaultExt = defaultExt;
        }

        #endregion
    }
}

/*
 * Dialog that asks for a stylesheet name, either typed or picked from a list that also holds an
 * insert item. It asks for confirmation before the name of a different existing stylesheet is
 * reused. The caller may preset ExistingStylesheetId, which also selects that entry in the list.
 * On OK the property is overwritten with the id the list reports for the typed name, so the caller
 * reads it after the dialog closes with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for SaveStylesheetDlg.xaml
    /// </summary>
    public partial class SaveStylesheetDlg : Window
    {
        public string StylesheetName
        {
            get
            {
                return tbStylesheetName.Text;
            }
        }

        /// <summary>
        /// Setting this also remembers the preset id, so saving under the stylesheet that was
        /// opened with the dialog needs no confirmation.
        /// </summary>
        public int ExistingStylesheetId
        {
            get
            {
                return existingStylesheetId;
            }
            set
            {
                existingStylesheetId = value;
                firstSelectedStylesheetId = value;
                stylesheetList.SelectedId = value;
            }
        }

        private int existingStylesheetId = -1;
        private int firstSelectedStylesheetId = -1;

        public SaveStylesheetDlg()
        {
            InitializeComponent();

            stylesheetList.LoadData();
            stylesheetList.AddInsertItem();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbStylesheetName.Focus();
            // Focus sets logical focus; Keyboard.Focus also gives the box keyboard focus so typing
            // lands there immediately.
            Keyboard.Focus(tbStylesheetName);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string stylesheetName = tbStylesheetName.Text;
            if (string.IsNullOrEmpty(stylesheetName))
            {
                MessageBox.Show(SharedTextResources.SaveStylesheetDlg_msgEnterAName);
            }
            else
            {
                // check whether stylesheet already exists
                existingStylesheetId = stylesheetList.GetIdFromList(stylesheetName);
                // Only a positive id counts as an existing stylesheet. Answering No returns
                // without closing, which keeps the typed name for editing.
                if (existingStylesheetId > 0 
                    && existingStylesheetId != firstSelectedStylesheetId)
                {
                    if (MessageBox.Show(string.Format(SharedTextResources.SaveStylesheetDlg_msgStylesheetalreadyExistsFormat, stylesheetName), 
                        SharedTextResources.SaveStylesheetDlg_msgStylesheetalreadyExistsFormatTitle,
                        MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                DialogResult = true;
                Close();
            }
        }

        private void stylesheetList_ItemDoubleClick(object sender, EventArgs e)
        {
            // Double-click and Return reuse the OK path; the handler never reads its event
            // arguments, so null is passed.
            btnOk_Click(sender, null);
        }

        private void tbStylesheetName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnOk_Click(sender, null);
            }
        }

        private void stylesheetList_Selected(object sender, StylesheetListSelectedEventArgs e)
        {
            // A selection with a non-positive id clears the name box instead of copying a name
            // into it.
            if (e.SelectedStylesheetId > 0)
            {
                tbStylesheetName.Text = e.SelectedStylesheetName;
            }
            else
            {
                tbStylesheetName.Text = string.Empty;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

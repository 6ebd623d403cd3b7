using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    #region EnterNameDialog Class
    /// <summary>
    /// A small modal window that asks for a new name (renaming a category or a stylesheet).
    /// DialogResult is true and NewName is set when a name that differs from the old one was
    /// accepted.
    /// </summary>
    public class EnterNameDialog : Window
    {
        public enum EnterNameUsage
        {
            CategoryRename,
            RenameStylesheet
        }

        #region _constructor_
        public EnterNameDialog(string name, EnterNameUsage usage)
        {
            oldName = name;
            string what = usage == EnterNameUsage.CategoryRename ? DatabaseItemType.Category.GetLabel() : SharedTextResources.Stylesheet;
            Title = string.Format(SharedTextResources.EnterNameDialog_TitleRename_Format, what);
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;

            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            panel.Children.Add(new Label() { Content = SharedTextResources.EnterNameDialog_lblName });
            txtName = new TextBox() { Text = name, MinWidth = 250 };
            panel.Children.Add(txtName);
            Button btnOk = new Button() { Content = SharedTextResources.EnterNameDialog_btn_addRename, IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
            btnOk.Click += btnOk_Click;
            panel.Children.Add(btnOk);
            Content = panel;
            Loaded += (sender, e) => { txtName.Focus(); txtName.SelectAll(); };
        }
        #endregion

        /// <summary>
        /// The trimmed name entered; null until accepted.
        /// </summary>
        public string NewName { get; private set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            if (name.Length == 0)
                MessageBox.Show(SharedTextResources.EnterNameDialog_msgEnterName);
            else if (name == oldName)
                MessageBox.Show(SharedTextResources.EnterNameDialog_msgNamesAreEqual);
            else
            {
                NewName = name;
                DialogResult = true;
            }
        }

        #region _variables_
        private string oldName;
        private TextBox txtName;
        #endregion
    }
    #endregion
}

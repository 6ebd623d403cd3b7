using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    #region EnterNameDialog Class
    /// <summary>
    /// A small modal window that asks for a new name (a new category, or renaming a category, a
    /// book or a stylesheet).
    /// DialogResult is true and NewName is set when a name that differs from the old one was
    /// accepted.
    /// </summary>
    public class EnterNameDialog : Window
    {
        public enum EnterNameUsage
        {
            CategoryRename,
            RenameStylesheet,
            CategoryNew,
            BookRename
        }

        #region _constructor_
        /// <param name="tree">BookRename: the tree of the book, which names it in the title</param>
        public EnterNameDialog(string name, EnterNameUsage usage, DocumentTree tree = DocumentTree.Document)
        {
            oldName = name;
            string what = usage == EnterNameUsage.RenameStylesheet ? SharedTextResources.Stylesheet
                : usage == EnterNameUsage.BookRename ? tree.GetBookLabel() : DatabaseItemType.Category.GetLabel();
            bool isNew = usage == EnterNameUsage.CategoryNew;
            Title = string.Format(isNew ? SharedTextResources.EnterNameDialog_TitleNew_Format : SharedTextResources.EnterNameDialog_TitleRename_Format, what);
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;

            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            panel.Children.Add(new Label() { Content = SharedTextResources.EnterNameDialog_lblName });
            txtName = new TextBox() { Text = name, MinWidth = 250 };
            panel.Children.Add(txtName);
            Button btnOk = new Button() { Content = isNew ? SharedTextResources.EnterNameDialog_btn_addNew : SharedTextResources.EnterNameDialog_btn_addRename, IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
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

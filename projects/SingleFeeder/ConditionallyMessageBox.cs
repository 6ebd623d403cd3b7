using System;
using System.Windows;
using System.Windows.Input;

namespace SingleFeeder
{
    /// <summary>
    /// Shows a message box to the user 'Ok' button only, with an option to not show the message again (for that persistency is needed to remember this option, e.g. a config file has to remember ignor = true/false)
    /// </summary>
    public partial class ConditionallyMessageBox : Window
    {
        string key;
        bool canShow;
        IConfigManager config;
        public bool CanShow { get { return canShow; } }

        private ConditionallyMessageBox(string key, string message, string caption, bool allowCancel)
        {
            InitializeComponent();
            config = SF_Resolver.Resolve<IConfigManager>();
            this.key = key;
            // Assignment inside the condition: the config decides whether the box may show, and
            // the controls are only filled when it may.
            if (canShow = config.CanShowMessage(this.key))
            {
                tbMessage.Text = message;
                this.Title = caption;
                btnCancel.Visibility = allowCancel ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Dialog result is only used as a convinience, I call this function like a messageDialog and always ask if the OK was clicked to proceed e.g. to check in a document

            if (btnOk.Equals(sender))
            {
                // Only OK stores the choice; Cancel or closing the window leaves the setting
                // unchanged. An unchecked or indeterminate box keeps the message showing.
                config.SetShouldMessageShowAgain(key, !(cbDontShowAnymore.IsChecked.HasValue && cbDontShowAnymore.IsChecked.Value));
                DialogResult = true;
            }
            else if (btnCancel.Equals(sender))
                DialogResult = false;
        }
        /// <summary>
        /// Shows the message in a box to the user
        /// </summary>
        /// <param name="message">The message</param>
        /// <returns>true if OK has been clicked, false if Cancel has been click, null if no dialog was shown (it has been indicated to ignore the message) </returns>
        public static bool? Show(string key, string message, string caption, bool allowCancel = false)
        {
            bool? result = true;
            ConditionallyMessageBox cmsgBox = new ConditionallyMessageBox(key, message, caption, allowCancel);
            if (cmsgBox.canShow)
            {
                // Clears a wait cursor while the modal dialog is open so the user sees a normal
                // pointer, and restores it afterward.
                Cursor oldCursor = null;
                if (Mouse.OverrideCursor != null)
                {
                    oldCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = null;
                }
                result = cmsgBox.ShowDialog();
                if (oldCursor != null)
                    Mouse.OverrideCursor = oldCursor;
            }
            return result;
        }
    }
}

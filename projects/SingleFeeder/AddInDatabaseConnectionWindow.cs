/*
 * Lets the user either enter database connection settings in an embedded login dialog or redirect
 * the configuration to the main application's folder, which the registry locates. Toggling the
 * redirect check box first updates the configuration through the config manager and then refreshes
 * the controls. This order means the UI reads the box after any failure has unchecked it. A
 * successful change raises SettingsChanged. The window ends as a dialog: a successful database
 * change or the redirect OK button sets DialogResult to true, and closing the login dialog
 * otherwise sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for AddInDatabaseConnectionWindow.xaml
    /// </summary>
    public partial class AddInDatabaseConnectionWindow : Window
    {
        IConfigManager cfgmanager;
        IDatabaseCommands dbmanager;
        ISingleFeederRegistry registry;

        /// <summary>
        /// Raised after a connection is saved or a redirect change succeeds; a failed redirect does
        /// not raise it.
        /// </summary>
        public event EventHandler SettingsChanged;

        private void SaveDatabaseConnection(string server, string name, string pass, string port, string user)
        {
            cfgmanager.SaveDatabaseConnection(server, name, pass, port, user);
            FireSettingsChanged();
        }

        private void FireSettingsChanged()
        {
            if (SettingsChanged != null)
            {
                SettingsChanged(this, EventArgs.Empty);
            }
        }

        private void cbConfigRedirect_Click(object sender, RoutedEventArgs e)
        {
            UpdateRedirectInConfig();
            UpdateRedirectUI();
        }

        private void UpdateRedirectInConfig()
        {
            // The path prefers the registry's settings folder and falls back to the main app
            // folder when that is null or empty. When the box is unchecked, the path stays null
            // and is passed to SetRedirectPath as is.
            bool selected = (cbConfigRedirect.IsChecked == true);
            bool redirectFailed = false;
            string path = null;
            if (selected)
            {
                bool installed = registry.Check();
                if (installed)
                {
                    string registryPath = registry.GetMainAppPath();
                    string registrySettingsPath = registry.GetMainSettingsPath();
                    path = String.IsNullOrEmpty(registrySettingsPath) ? registryPath : registrySettingsPath;
                    try
                    {
                        // Directory.Exists returns false rather than throwing for a null or
                        // missing path, so a missing registry value ends here as not installed.
                        installed = Directory.Exists(path);
                        if (!installed)
                        {
                            Console.WriteLine("ConfigManager: Path to MainApp found in registry does not exist: '{0}'", path);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ConfigManager: Invalid path to MainApp found in registry: '{0}'.\r\nCaused Exception:\r\n{1}\r\n\r\n", path, ex);
                        redirectFailed = true;
                    }
                }
                if (!installed)
                {
                    redirectFailed = true;
                }
            }

            // A false return from SetRedirectPath and a failure reported afterwards by the config
            // manager both count as failed.
            if (!redirectFailed)
            {
                if (cfgmanager.SetRedirectPath(path))
                {
                    redirectFailed = cfgmanager.GetHasRedirectFailed();
                }
                else
                {
                    redirectFailed = true;
                }
            }

            if (redirectFailed)
            {
                // Unchecking here lets UpdateRedirectUI, which runs next, re-enable the login
                // dialog and hide the OK button.
                cbConfigRedirect.IsChecked = false;
                MessageBoxImage msgImg = MessageBoxImage.Error;
                FGMessageBox.Show(SharedTextResources.Message_MainAppNotFound,
                    SharedTextResources.Message_MainAppNotFound_Header, MessageBoxButton.OK, msgImg, MessageBoxResult.OK);
            }
            else
            {
                if (selected)
                {
                    // With redirect on, the connection is tested with a success message and the
                    // result is handed to the dialog; with redirect off, the settings reload
                    // asynchronously instead.
                    databaseLoginDialog.LoadAndShowCurrentSettings(InitDb(true));
                }
                else
                {
                    databaseLoginDialog.LoadAndShowCurrentSettingsAsync();
                }
                FireSettingsChanged();
            }
        }

        public bool InitDb(bool showMessageIfSucceeded = true)
        {

            bool serverOK;
            bool dbOK;
            bool currentSettingsRedirect = cfgmanager.GetIsRedirect();
            // The first argument is true only when not redirecting.
            dbmanager.TestConnection(!currentSettingsRedirect, out serverOK, out dbOK);


            // Messages appear only in redirect mode. Only serverOK is returned, so a reachable
            // server with a failing database still returns true, although the error message is
            // shown.
            if (currentSettingsRedirect)
            {
                if (!serverOK || !dbOK)
                {
                    MessageBoxImage msgImg = MessageBoxImage.Error;
                    FGMessageBox.Show(SharedTextResources.Message_PluginNoDbConnectionRedirect,
                        SharedTextResources.Message_PluginNoDbConnection_Header, MessageBoxButton.OK, msgImg, MessageBoxResult.OK);
                }
                else if (showMessageIfSucceeded)
                {
                    MessageBoxImage msgImg = MessageBoxImage.Information;
                    FGMessageBox.Show(SharedTextResources.Message_PluginDbRedirectSuccess,
                        SharedTextResources.Message_PluginDbRedirectSuccess_Header, MessageBoxButton.OK, msgImg, MessageBoxResult.OK);
                }
            }

            return serverOK;
        }

        private void UpdateRedirectUI()
        {
            bool selected = (cbConfigRedirect.IsChecked == true);

            databaseLoginDialog.IsEnabled = !selected;
            btnRedirectOk.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnRedirectOk_Click(object sender, RoutedEventArgs e)
        {
            if (cbConfigRedirect.IsChecked == true)
            {
                // Setting DialogResult on a window shown with ShowDialog closes it.
                this.DialogResult = true;
            }
        }

        private void databaseLoginDialog_databaseChanged(object sender, DatabaseEventArgs e)
        {
            if (e.Success)
            {
                this.DialogResult = true;
            }
        }

        private void databaseLoginDialog_closing(object sender, ClosingEventArgs e)
        {
            // Keeps an explicit true from an earlier success and otherwise records false.
            if (!this.DialogResult.HasValue)
            {
                this.DialogResult = false;
            }
        }
    }
}

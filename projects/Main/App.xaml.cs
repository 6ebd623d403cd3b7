using System;
using System.ComponentModel;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// The main program: logging, the resolver in Main mode, the registry and the settings as the
    /// FrameMaker client starts them; then the database connection, the licence or trial
    /// (NumberWindow) and the main window. Every exit path either shows the main window or calls
    /// Shutdown.
    /// </summary>
    public partial class App : Application
    {
        private IDatabaseCommands dbCommands;
        private IConfigManager config;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                ConsoleLogger.InitLogging("SingleFeeder.NET.txt", "SingleFeeder.NET.Error.txt");

                SF_Resolver.Mode = SF_Resolver.ResolverMode.Main;

                SF_Resolver.Resolve<ISingleFeederRegistry>().CheckOrRetryAsAdmin();
                config = SF_Resolver.Resolve<IConfigManager>();
                dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

                if (!ConnectDatabase() || !CheckNumbers())
                {
                    this.Shutdown();
                    return;
                }

                var window = new MainWindow();
                this.MainWindow = window;
                this.ShutdownMode = ShutdownMode.OnMainWindowClose;
                window.Show();
            }
            catch (Exception ex)
            {
                FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                SimpleHelper.LogExceptionAndMethod(ex);
                this.Shutdown();
            }
        }

        #region Database

        /// <summary>
        /// Opens the connection of the settings; where it fails, the login dialog asks for other
        /// settings until a database can be used. False if the user cancels.
        /// </summary>
        private bool ConnectDatabase()
        {
            while (!TryResetConnection())
            {
                var window = new Window
                {
                    Title = SharedTextResources.MainWindow_ctorSFStartNoDBConnection,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                var login = new DatabaseLoginDialog { Margin = new Thickness(10) };
                // a usable database chosen in the dialog is saved as the connection
                login.databaseChanged += (s, args) =>
                {
                    if (args.Success)
                    {
                        config.SaveDatabaseConnection(args.newDbIp, args.newDbName, args.newDbPass, args.newDbPort, args.newDbUser);
                        window.DialogResult = true;
                    }
                };
                login.closing += (s, args) => window.DialogResult = false;
                window.Content = login;
                login.LoadAndShowCurrentSettingsAsync();
                if (window.ShowDialog() != true)
                {
                    return false;
                }
                // the connection string is read anew from the saved settings
                dbCommands.HasConnectionStringChanged();
            }
            return true;
        }

        private bool TryResetConnection()
        {
            try
            {
                return dbCommands.ResetConnection() > 0;
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                return false;
            }
        }

        #endregion

        #region Licence

        /// <summary>
        /// A valid licence number of the database lets the program go on; else the trial window
        /// (NumberWindow with the database's trial number) decides, and a number entered there
        /// is checked before it is stored with its limits.
        /// </summary>
        private bool CheckNumbers()
        {
            NumbersDocument numbers;
            if (new NumbersValidator(dbCommands.GetNumber, config.getDBServer, config.getDBName).GetNumbers(out numbers))
            {
                return true;
            }
            var numberWindow = new NumberWindow(true, false, dbCommands.GetINumber, dbCommands.UpdateINumber);
            numberWindow.regLic += numberWindow_regLic;
            return numberWindow.ShowNumberWindow();
        }

        private void numberWindow_regLic(object sender, CancelEventArgs e)
        {
            var numberWindow = (NumberWindow)sender;
            NumbersDocument numbers;
            if (new NumbersValidator(config.getDBServer, config.getDBName, numberWindow.LicNr).GetNumbers(out numbers)
                && dbCommands.UpdateNumber(numberWindow.LicNr) && dbCommands.SetLicenseLimits(numbers.Database.GetNumbers()))
            {
                return;
            }
            MessageBox.Show(SharedTextResources.NumberWindow_warning_invalidNumber, SharedTextResources.HintHeader, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            numberWindow.FocusTbNumber();
            e.Cancel = true;
        }

        #endregion
    }
}

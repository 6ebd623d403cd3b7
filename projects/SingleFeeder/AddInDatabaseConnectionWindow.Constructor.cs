namespace SingleFeeder
{
    /// <summary>
    /// The constructor of AddInDatabaseConnectionWindow.
    /// </summary>
    public partial class AddInDatabaseConnectionWindow
    {
        public AddInDatabaseConnectionWindow()
        {
            InitializeComponent();
            cfgmanager = SF_Resolver.Resolve<IConfigManager>();
            dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
            registry = SF_Resolver.Resolve<ISingleFeederRegistry>();
            // a usable database chosen in the dialog is saved as the connection
            databaseLoginDialog.databaseChanged += (sender, e) =>
            {
                if (e.Success)
                    SaveDatabaseConnection(e.newDbIp, e.newDbName, e.newDbPass, e.newDbPort, e.newDbUser);
            };
            cbConfigRedirect.IsChecked = cfgmanager.GetIsRedirect();
            UpdateRedirectUI();
            databaseLoginDialog.LoadAndShowCurrentSettingsAsync();
        }
    }
}

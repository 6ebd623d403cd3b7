namespace SingleFeeder {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Configuration.Install;

	/// <summary>
	/// This class is run for Setup Projects
	/// </summary>
	[RunInstaller(true)]
	public class SatelliteInstaller : Installer {
		private InstallHelper installHelper = new InstallHelper();
		public SatelliteInstaller() {
			InitializeComponent();
			ConsoleLogger.InitLogging("SatelliteSetup.txt","SatelliteSetup.Error.txt");
		}

		#region Install
		/// <summary>
		/// Install is used for verifying the MySQL connector, prior to changing files out
		/// </summary>
		public override void Install(IDictionary stateSaver) {
			// Install only checks the connector and records into stateSaver. The configuration
			// file is changed later in Commit, which the installer framework runs only after every
			// Install step has succeeded.
			base.Install(stateSaver);
			Console.WriteLine("Install()");
			try {
				if (!InstallHelper.ValidateContextParameters<InstallParameterKey>(Context.Parameters))
					InstallHelper.FatalError();
				// The setup parameter name is the enum member name, so renaming the member changes
				// the parameter the setup must pass.
				string connectorAssemblyPath = Context.Parameters[InstallParameterKey.connectorAssemblyPath.ToString()];
				installHelper.CheckMySQLConnector(connectorAssemblyPath, stateSaver);
			}
			catch (SFInstallerException) {
				throw;
			} catch (Exception ex) {
				SimpleHelper.LogExceptionAndMethod(ex);
				InstallHelper.FatalError();
			}
		}
		private enum InstallParameterKey {
			connectorAssemblyPath
		};
		#endregion

		#region Commit
		/// <summary>
		/// Commit is used for updating the configuration file
		/// </summary>
		public override void Commit(IDictionary savedState) {
			// Commit has no catch block, so any exception here goes straight to the installer
			// framework.
			base.Commit(savedState);
			Console.WriteLine("Commit()");
			
			if (!InstallHelper.ValidateContextParameters<CommitParameterKey>(Context.Parameters))
				InstallHelper.FatalError();
			
			string configFilePath = Context.Parameters[CommitParameterKey.configFilePath.ToString()];
			// Both steps write the same configuration file; the version redirect uses the state
			// Install saved.
			installHelper.RedirectMySqlConnectorVersion(configFilePath, savedState);
			installHelper.ApplyDatabaseConnectionXmlConfig(configFilePath, Context.Parameters);
		}
		private enum CommitParameterKey {
			configFilePath
		};
		#endregion
		
		#region Dispose
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Default Designer Generated Code
		/// <summary>
		/// The container of components
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Sets up the installer
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}

/*
 * Registers the collection service with the Windows installer, running it under the LocalSystem
 * account and starting it automatically. InitializeComponent builds the installers, and the
 * service name is set equal to the display name built from Product.ProductName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
	/// <summary>
	/// The attribute lets InstallUtil find and run this installer.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		internal System.ServiceProcess.ServiceProcessInstaller ServiceProcessInstaller1;
		internal System.ServiceProcess.ServiceInstaller ServiceInstaller1;
		/// <summary>
		/// Carries the same service name that the installer registers, but is not added to
		/// Installers.
		/// </summary>
		internal System.ServiceProcess.ServiceController ServiceController1;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public ProjectInstaller()
		{
            InitializeComponent();
		}

		// Overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		// NOTE: The following procedure is required by the Component Designer
		// It can be modified using the Component Designer.  
		// Do not modify it using the code editor.
		private void InitializeComponent()
		{
            this.ServiceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.ServiceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.ServiceController1 = new System.ServiceProcess.ServiceController();
            //
            // ServiceProcessInstaller1
            //
            this.ServiceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.ServiceProcessInstaller1.Password = null;
            this.ServiceProcessInstaller1.Username = null;
            //
            // ServiceInstaller1
            //
            this.ServiceInstaller1.Description = String.Format("This service handles the scheduled collection for {0}.", Product.ProductName);
            this.ServiceInstaller1.DisplayName = String.Format("{0} Collection Service", Product.ProductName);
            this.ServiceInstaller1.ServiceName = this.ServiceInstaller1.DisplayName;
            this.ServiceInstaller1.StartType = ServiceStartMode.Automatic;
            //
            // ServiceController1
            //
            this.ServiceController1.ServiceName = String.Format("{0} Collection Service", Product.ProductName);
            //
            // ProjectInstaller
            //
            this.Installers.AddRange(new System.Configuration.Install.Installer[] { this.ServiceProcessInstaller1, this.ServiceInstaller1 });
		}
	}
}

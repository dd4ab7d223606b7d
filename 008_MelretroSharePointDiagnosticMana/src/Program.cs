/*
 * Starts the management console: configures TracerX from its XML settings, opens file logging,
 * assigns a named logger to Globals.TraceLog and logs the assembly version, then runs Form_Main.
 * The order ensures TraceLog is set before the form is constructed.
 */
using System;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using System.Reflection;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            BBS.TracerX.Logger.Xml.Configure();
            BBS.TracerX.Logger.FileLogging.Open();
            Globals.TraceLog = BBS.TracerX.Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.ManagementConsole");
            Globals.TraceLog.InfoFormat("Started {0} - Version: {1}", "Melretro SharePoint diagnostic manager", Assembly.GetExecutingAssembly().GetName().Version.ToString());

            Application.EnableVisualStyles();
            // This has to come before any window is created, or WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_Main());
        }
    }
}

using System;
using System.ServiceProcess;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
	/// <summary>
	/// Windows service host that guards against a second running instance with a named mutex and
	/// starts and stops the shared ServiceEngine. Main can run it under the service control manager
	/// or from a console.
	/// </summary>
	public class CoreService : System.ServiceProcess.ServiceBase
	{
		private Logger logX = null;
		public static ServiceEngine serviceEngine = null;
		private System.Threading.Mutex serverMutex;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// This method will initialize logging for the Collection Service service. When the Collection Service
        /// runs interactively (or with "true" as the first argument), it runs in console mode and log entries
        /// are also written to the console window. This method will also read in the application settings to
        /// load properties for the service.
        /// 
        /// Note that we are initializing the Collection Service logging into one file for all logging for 
        /// configuration/management and data collection. The purpose for this is to make 
        /// troubleshooting easier for the client to send us if they were having any issues.
        /// </summary>
        /// <param name="args"></param>
		static void Main(string[] args)
		{
            bool         initialized = false;
            Logger       appLogger = null;
            CoreService  CollectionService;

            // Initialize logging.
            while (initialized == false)
            {
                // Retries once per second with no limit, so Main does not continue until logging
                // is configured. Each failure goes to the Windows event log because the file log
                // may not be open yet.
                try
                {
                    Logger.EventLogging.EventLog = new System.Diagnostics.EventLog("Application", ".", Product.ProductName);
                    // Event log entries carry only the message text.
                    Logger.EventLogging.FormatString = "{msg}";
                    // Must run before FileLogging.Open so the file settings it reads apply to the
                    // log that is opened.
                    Logger.Xml.Configure();              // Read the logging setup from the standard file.
                    Logger.FileLogging.Open();

                    appLogger = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CollectionService.Main");
                    Logger  rootLogger = Logger.GetLogger("Root");
                    // Only Fatal entries from the root logger reach the Windows event log.
                    rootLogger.EventLogTraceLevel = TraceLevel.Fatal;
                    // The doubled braces survive the first format as a placeholder for InfoFormat.
                    // For a product named "X", String.Format yields "Started X Collection Service
                    // - Version: {0}", which InfoFormat then fills with the assembly version.
                    appLogger.InfoFormat(String.Format("Started {0} Collection Service - Version: {{0}}", Product.ProductName), System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    initialized = true;
                }
                catch (Exception e)
                {
                    CoreServices.EventLogger.Instance.Write(String.Format("{0} - Error Initializing logging: {1}", Product.ProductName, e.Message), CoreServices.EventLogger.Severity.Info);
                    System.Threading.Thread.Sleep(1000);
                }
            }
            // Load the properties that are in the app.config.
            loadProperties();
            // Check for console mode.
            bool     consoleMode = Environment.UserInteractive || (args.Length > 0 && args[0].ToLower().Equals("true")) ? true : false;
            try
            {
                using (appLogger.InfoCall())
                {
                    // The service is disposed only after the console session or ServiceBase.Run
                    // has returned.
                    using (CollectionService = new CoreService())
                    {
                        // Code to support running from a command prompt (console mode).
                        if (consoleMode == true)
                        {
                            try
                            {
                                // Direct log entries to console window.
                                Logger.GetLogger("Root").ConsoleTraceLevel = TraceLevel.Verbose;
                                // Console mode calls OnStart directly and bypasses the service
                                // control manager.
                                CollectionService.OnStart(args);
                                Console.WriteLine("CoreService started and Scheduler is active.");
                                Console.WriteLine(Environment.NewLine + "Press Enter to exit...");
                                Console.ReadLine();
                            }
                            finally
                            {
                                // Runs even when OnStart threw, so OnStop must cope with a mutex
                                // that was never created.
                                CollectionService.OnStop();
                            }
                        }
                        else
                        {
                            // Code to support running as a service.
                            ServiceBase.Run(CollectionService);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged and then rethrown, so a startup failure still ends the process with the
                // exception.
                appLogger.Error(String.Format("Melretro.SharePoint.DiagnosticManager.Collection Service.Main: {0}\n{1}\n{2}", e.Message, e.StackTrace, e.Source));
                throw;
            }
		}

        /// <summary>
        /// This method will read in the Collection Service properties from the app.config file. We are
        /// setting the properties in the static CoreGlobals class, so we can 
        /// reference them in other code throughout the application.
        /// </summary>
		protected static void loadProperties()
		{
            Logger  appLogger = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CollectionService");

            using (appLogger.InfoCall())
            {
                // Discards cached values so the reads below come from the current config file.
                Properties.Settings.Default.Reload();

                CoreServices.CoreGlobals.RepositoryDatabase = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.RepositoryDatabase;
                CoreServices.CoreGlobals.RepositoryHost = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.RepositoryHost;
                CoreServices.CoreGlobals.RepositoryUser = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.RepositoryUser;
                CoreServices.CoreGlobals.RepositoryPassword = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.RepositoryPassword;
                CoreServices.CoreGlobals.CollectionService_DefaultTcpPort = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DefaultTcpPort;
                CoreServices.CoreGlobals.CollectionService_DefaultTcpPortSecure = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DefaultTcpPortSecure;
				CoreServices.CoreGlobals.CollectionService_MaxJobThreads = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.MaxJobThreads;
                CoreServices.CoreGlobals.CollectionService_MaxServerPerfThreads = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.MaxServerPerfThreads;
                CoreServices.CoreGlobals.CollectionService_JobTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.JobTimeout;
                CoreServices.CoreGlobals.CollectionService_DBFragmentationTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DBFragmentationTimeout;
                CoreServices.CoreGlobals.CollectionService_SharePointObjectJobTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.SharePointObjectJobTimeout;
                CoreServices.CoreGlobals.CollectionService_AddFarmTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.AddFarmTimeout;
                CoreServices.CoreGlobals.CollectionService_SqlCommandTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.SqlCommand_Timeout;
                if (CoreServices.CoreGlobals.CollectionService_AddFarmTimeout < 1) // Zero would work out to 'no timeout', so disallow it in the UI and here.
                {
                    // For example, a configured value of 0 or -5 becomes 60.
                    CoreServices.CoreGlobals.CollectionService_AddFarmTimeout = 60;
                }
                CoreServices.CoreGlobals.CollectionService_CollectVersionInformation = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.CollectVersionInformation;
				// ListItemsRowLimit is a string setting and is copied without parsing or range
				// checks.
				CoreServices.CoreGlobals.CollectionService_ListItemsRowLimit = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.ListItemsRowLimit;
				CoreServices.CoreGlobals.InstAndServerNameMatch = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.InstAndServerNameMatch;
				CoreServices.CoreGlobals.CollectionService_SkipWfes = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.SkipWfes;
                // Write the queried settings values to the log.
                appLogger.InfoFormat("Property RepositoryDatabase = {0}", CoreServices.CoreGlobals.RepositoryDatabase);
                appLogger.InfoFormat("Property RepositoryHost = {0}", CoreServices.CoreGlobals.RepositoryHost);
                appLogger.InfoFormat("Property RepositoryUser = \"{0}\"", CoreServices.CoreGlobals.RepositoryUser);
                appLogger.InfoFormat("Property DefaultTcpPort = {0}", CoreServices.CoreGlobals.CollectionService_DefaultTcpPort);
                appLogger.InfoFormat("Property DefaultTcpPortSecure = {0}", CoreServices.CoreGlobals.CollectionService_DefaultTcpPortSecure);
                appLogger.InfoFormat("Property MaxJobThreads = {0}", CoreServices.CoreGlobals.CollectionService_MaxJobThreads);
                appLogger.InfoFormat("Property MaxServerPerfThreads = {0}", CoreServices.CoreGlobals.CollectionService_MaxServerPerfThreads);
                appLogger.InfoFormat("Property JobTimeout = {0}", CoreServices.CoreGlobals.CollectionService_JobTimeout);
                appLogger.InfoFormat("Property DBFragmentationTimeout = {0}", CoreServices.CoreGlobals.CollectionService_DBFragmentationTimeout);
                appLogger.InfoFormat("Property SharePointObjectJobTimeout = {0}", CoreServices.CoreGlobals.CollectionService_SharePointObjectJobTimeout);
                appLogger.InfoFormat("Property SqlCommandTimeout = {0}", CoreServices.CoreGlobals.CollectionService_SqlCommandTimeout);
                appLogger.InfoFormat("Property AddFarmTimeout = {0}", CoreServices.CoreGlobals.CollectionService_AddFarmTimeout);
				// The quotes make an empty or padded value visible in the log.
				appLogger.InfoFormat("Property InstAndServerNameMatch = \"{0}\"", CoreServices.CoreGlobals.InstAndServerNameMatch);
				appLogger.InfoFormat("Property CollectVersionInformation = \"{0}\"", CoreServices.CoreGlobals.CollectionService_CollectVersionInformation);
				appLogger.InfoFormat("Property ListItemsRowLimit = \"{0}\"", CoreServices.CoreGlobals.CollectionService_ListItemsRowLimit);
            }
		}

        /// <summary>
        /// Default constructor...which initializes the Collection Service.
        /// </summary>
        public CoreService()
        {
            try
            {
                logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CollectionService");
                using (logX.InfoCall())
                {
    	            InitializeComponent();
                    // The engine is a static singleton shared by every CoreService instance, and
                    // OnStop clears this reference.
                    serviceEngine = ServiceEngine.Instance;
		            // Stops ServiceBase from writing its own start and stop entries to the event
		            // log. Logging is handled through TracerX instead.
		            this.AutoLog = false;
				}
            }
            catch (Exception e)
            {
                logX.Error(String.Format("Melretro.SharePoint.DiagnosticManager.DiagnosticManager constructor: {0}\n{1}\n{2}", e.Message, e.StackTrace, e.Source));
                throw;
            }
        }

        /// <summary>
        /// This method will start the Collection Service. We need to handle the use case if the Collection Service service
        /// is already running with the Mutex.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            try
            {
                using (logX.InfoCall())
                {
                    bool    result;

					// The mutex name is fixed per product, so every instance competes for the same
					// one. If the mutex already exists, this process does not own it. It then
					// waits up to 5000 ms for the holder to release it before startup is aborted.
					serverMutex = new System.Threading.Mutex(true, Product.ProductName + " Collection Service", out result);					
					if (!result)
					{
						result = serverMutex.WaitOne(5000, false);
						if (!result)
						{
							throw new Exception("Another instance of the Collection Service is already running. Only one instance may be run at a time. Aborting service startup.");
						}
					}
                    // The engine starts only once this process holds the mutex.
                    serviceEngine.Start();
				}
            }
            catch (Exception e)
            {
                logX.Error(String.Format("Melretro.SharePoint.DiagnosticManager.CollectionService.OnStart: {0}\n{1}\n{2}", e.Message, e.StackTrace, e.Source));
                // Rethrowing makes the service control manager report the start as failed.
                throw;
            }
        }

        /// <summary>
        /// This method will start the service engine for the Collection Service.
        /// </summary>
        private void StartServer()
        {
            try
            {
                using (logX.InfoCall())
                {
                    serviceEngine.Start();
                }
            }
            catch (Exception e)
            {
                logX.Error(String.Format("Melretro.SharePoint.DiagnosticManager.CollectionService.StartServer: {0}\n{1}\n{2}", e.Message, e.StackTrace, e.Source));
                throw;
            }
        }

        /// <summary>
        /// This method will stop the service engine and gracefully shutdown the Collection Service.
        /// </summary>
        protected override void OnStop()
        {
            using (logX.InfoCall())
            {
                // The engine is stopped before the mutex handle is closed. This keeps another
                // instance from taking the mutex while collection is still running.
                serviceEngine.Stop();
	            // A null or already closed mutex, as after a failed start, raises here and is
	            // ignored so shutdown still completes.
	            try
	            {
		            serverMutex.Close();
		            serverMutex = null;                 
	            }
	            catch (Exception)
	            {
		            // nothing to do here
	            }
                serviceEngine = null;
            }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            this.ServiceName = "CollectionService";
        }
		#endregion
	}
}

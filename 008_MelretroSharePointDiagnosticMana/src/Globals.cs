/*
 * Holds the management console's shared state as static fields: constant UI text and a registry
 * path, default values for refresh, graph, window and connection options, per-view filter flags
 * and saved tab and area indexes, and shared caches and metric dictionaries. ReadInitialOptions
 * replaces part of those defaults with values from the application's saved settings and then has
 * the MRU list load itself, so anything read before that call sees the field initializers. Two
 * helpers turn schedule group numbers into descriptive text. DisplayHelp builds a path to a
 * compiled help file under the application folder, opens a topic in it and reports any failure
 * through Messaging.ShowException.
 */
using System;
using System.Collections.Generic;
using BBS.TracerX;
using Microsoft.Win32;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class Globals
    {
        #region constants

        /// <summary>
        /// A subkey path with no hive; combined with OptionsRootKey it resolves under the current
        /// user's registry.
        /// </summary>
        public const string OptionsRegistryKey = @"Software\Melretro\SharePointDiagnosticManager";
        public const string Error_CantAccessPageDisplayName = "Error Accessing Page";
        public const string Error_SolutionNotInstalled = "Error Loading Data";

        /// <summary>
        /// The doubled \r\n puts a blank line before the question; Confirm_ClearAlertTitle supplies
        /// the matching dialog caption.
        /// </summary>
        public const string Confirm_ClearAlert = "Clearing an alert will cause SharePoint diagnostic manager to ignore this alert as long as the metric remains at the same alert severity. Once cleared, the metric will be treated as being in OK status for the purpose of calculating server and farm status. \r\n\r\nAre you sure you wish to clear this alert?";
        public const string Confirm_ClearAlertTitle = "Clear alert?";

        #endregion
        #region fields

        /// <summary>
        /// Starts null; nothing in this class creates the logger, so any use before it is assigned
        /// elsewhere sees null.
        /// </summary>
        public static Logger TraceLog = null;
        public static Form_Main mainform = null;

        public static bool readonlyMode = false;

        public static string urlBuyNow = "http://www.vendor.example/Purchase/28/";
        /// <summary>
        /// Holds two composite-format slots, {0} and {1}, that string.Format fills in order.
        /// </summary>
        public static string urlCheckUpdates = "http://www.vendor.example/webscripts/VersionCheck.aspx?productid={0}&v={1}";

        public static string productID = "sharepointdiagnosticmanager";
        public static string productVersion = "20701";

        public static string urlKnowledgeBase = "http://www.vendor.example/support/Service.aspx";
        public static string urlSupport = "http://www.vendor.example/ecommSupport/";


        // about dialog urls
        public static string urlAboutProducts = "http://www.vendor.example/Content/Products.aspx";
        public static string urlAboutSharePointProducts = "http://www.vendor.example/Products/SharePoint/";

        /// <summary>
        /// HKEY_CURRENT_USER, so options stored under OptionsRegistryKey are per user rather than
        /// per machine.
        /// </summary>
        public static RegistryKey OptionsRootKey = Registry.CurrentUser;

        public static UIObjectCache uiObjectCache = new UIObjectCache();

        // repository fields
        public static CoreServices.Objects.SPOverallStatistics overallStatistics = new CoreServices.Objects.SPOverallStatistics();

        /// <summary>
        /// Built with 10; its Read call is the last step of ReadInitialOptions.
        /// </summary>
        public static PageMru PageMruList = new PageMru(10);

        /// <summary>
        /// Unlike the dictionaries and lists below, this starts null rather than empty, so readers
        /// must handle null until it is filled.
        /// </summary>
        public static List<CoreServices.Objects.SPMessageText> helpMessages = null;
        public static MetricInfoDictionary metricInfoDictionary = new MetricInfoDictionary();
        public static MetricMetaDataDictionary metaDataDictionary = new MetricMetaDataDictionary();
        /// <summary>
        /// These three id lists start empty and nothing in this class adds to them.
        /// </summary>
        public static List<int> serverMetricInfoList = new List<int>();
        public static List<int> pageMetricInfoList = new List<int>();
        public static List<int> farmMetricInfoList = new List<int>();

        public static int AllPageMetricsFilter = 100000;
        public static int AllServerMetricsFilter = 125000;
        public static int AllServerOrPageMetricsFilter = 175000;
        public static int AllContentSummaryMetricsFilter = 200000;

        // graph page object
        public static Views.Graphs.GraphTypeCollection GraphTypeCollection = new Views.Graphs.GraphTypeCollection();

        // filter options
        public static bool serverFilterShowOK = true;
        /// <summary>
        /// Every server filter flag defaults to true, so all statuses and both server kinds show
        /// until a flag is cleared.
        /// </summary>
        public static bool serverFilterShowWarning = true;
        public static bool serverFilterShowCritical = true;
        public static bool serverFilterShowDisabled = true;
        public static bool serverFilterShowWfes = true;
        public static bool serverFilterShowNonWfes = true;

        /// <summary>
        /// Page filters follow the same rule: all statuses show by default.
        /// </summary>
        public static bool pagesFilterShowOK = true;
        public static bool pagesFilterShowWarning = true;
        public static bool pagesFilterShowCritical = true;
        public static bool pagesFilterShowDisabled = true;

        // threshold type - to edit
        public enum ThresholdScopeType
        {
            /// <summary>
            /// None is the first member, so it is the value an unassigned ThresholdScopeType field
            /// holds.
            /// </summary>
            None,
            Defaults,
            ContentSummary,
            Server,
            Page
        }

        //state
        public static bool liveRefreshEnabled = true;
        public static int liveRefreshInterval = 15;

        public static bool showCurrentData = true;
        /// <summary>
        /// DateTime.Now is evaluated once, when the class initializes, and is local time.
        /// </summary>
        public static DateTime historicalAsOf = DateTime.Now;

        public static int detailsGraphPeriod = 4;
        public static int graphPeriod = 4;
        public static int graphInterval = 0;

        public static bool keepServerState = true;
        public static int serverTab = 0;
        /// <summary>
        /// Each area array has a fixed length of 10 and starts as all zeros, so valid indexes are 0
        /// to 9.
        /// </summary>
        public static int[] serverArea = new int[10];
        public static bool keepFarmState = true;
        public static int farmTab = 0;
        public static int[] farmArea = new int[10];
        public static bool keepContentState = true;
        public static int contentTab = 0;
        public static int[] contentArea = new int[10];

        //user options
        public static bool initialWindowMaximized = false;
        /// <summary>
        /// These size defaults apply only until ReadInitialOptions overwrites them from the stored
        /// window size.
        /// </summary>
        public static int initialWindowWidth = 1000;
        public static int initialWindowHeight = 750;

        // management service
        public static int collectionServicePort = 5292;
        /// <summary>
        /// With the port above this is the fallback endpoint; ReadInitialOptions replaces both from
        /// settings.
        /// </summary>
        public static string collectionServiceHost = "localhost";

        // live graph
        public static int initialLiveGraphPoints = 10;
        public static int maximumLiveGraphPoints = 40;

        // alert buffer
        public static int maximumAlertsDisplayed = 1500;

        // current ssl connection match string - typically the CS instance name and server name - raw
        public static string csInstAndServerNameMatch = "";

        #endregion
        #region public methods

        /// <summary>
        /// Copies saved settings into the static fields one by one; fields it does not touch, such
        /// as filters and tab state, keep their initial values.
        /// </summary>
        public static void ReadInitialOptions()
        {
            // window position

            Globals.initialWindowMaximized = (Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.MainFormWindowState == (int)System.Windows.Forms.FormWindowState.Maximized);
            Globals.initialWindowWidth = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.MainFormWindowSize.Width;
            Globals.initialWindowHeight = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.MainFormWindowSize.Height;

            // state - global flags
            Globals.liveRefreshEnabled = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.liveRefreshEnabled;
            Globals.liveRefreshInterval = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.liveRefreshInterval;
            Globals.maximumAlertsDisplayed = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.maximumAlertsDisplayed;

            // management service
            Globals.collectionServicePort = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.managementServicePortSecure;
            Globals.collectionServiceHost = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.managementService;

            // live graph
            Globals.initialLiveGraphPoints = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.liveGraphPointsInitial;
            Globals.maximumLiveGraphPoints = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.liveGraphPointsMax;

            // alert
            Globals.maximumAlertsDisplayed = Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Settings.Default.maximumAlertsDisplayed; ;

            // Runs after every settings copy, so the MRU list loads last.
            PageMruList.Read();
        }

        /// <summary>
        /// Group 3 maps to 15 minutes and 2 to 60 minutes; any other number, including 0, 1 or a
        /// negative value, falls through to the 4 hour text.
        /// </summary>
        public static string GetPageDetailsScheduleGroup(int group)
        {
            if (group == 3)
            {
                return "page component analysis every 15 minutes";
            }
            else if (group == 2)
            {
                return "page component analysis every 60 minutes";
            }
            else
            {
                return "page component analysis every 4 hours";
            }
        }

        /// <summary>
        /// Same mapping shape as the component analysis helper: 3 gives every minute, 2 gives 15
        /// minutes, anything else gives 60 minutes.
        /// </summary>
        public static string GetPageLoadScheduleGroup(int group)
        {
            if (group == 3)
            {
                return "page load time every minute";
            }
            else if (group == 2)
            {
                return "page load time every 15 minutes";
            }
            else
            {
                return "page load time every 60 minutes";
            }
        }

        #endregion
    }
    public class DisplayHelp
    {
        #region public methods

        /// <summary>
        /// Opens the given topic in the help file, shown relative to control; every failure ends in
        /// an error message instead of an exception reaching the caller.
        /// </summary>
        public static void ShowHelp(
            System.Windows.Forms.Control control,
            string topic
            )
        {
            // create the path to the help file
            //
            string helpfilename = AppDomain.CurrentDomain.BaseDirectory;

            if ("Documentation".Length > 0)
            {
                helpfilename = System.IO.Path.Combine(
                    helpfilename,
                    "Documentation"
                );
            }

            // Path.Combine adds a separator only where one is missing, so a trailing backslash on
            // the base directory does not double up.
            helpfilename = System.IO.Path.Combine(
                helpfilename,
                @"Melretro SharePoint diagnostic manager Help.chm"
            );

            try
            {
                // does the help file exist - simple error checking
                //
                if (!System.IO.File.Exists(helpfilename))
                {
                    // Turning a missing file into an exception sends it through the same catch,
                    // and the same message, as a failure inside ShowHelp.
                    throw new Exception("The help file does not exist.");
                }

                // HelpNavigator.Topic makes topic a page path inside the compiled help file rather
                // than an index keyword.
                System.Windows.Forms.Help.ShowHelp(
                    control,
                    helpfilename,
                    System.Windows.Forms.HelpNavigator.Topic,
                    topic
                );
            }
            catch (Exception ex)
            {
                string msg = string.Format(
                    "Unable to display the Melretro SharePoint diagnostic manager help file: {0}",
                    helpfilename
                );

                // The message names the full path that was tried, which shows where the file was
                // expected.
                Messaging.ShowException(msg, ex);
            }
        }

        #endregion
    }
}

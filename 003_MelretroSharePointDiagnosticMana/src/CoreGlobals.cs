using System;
using System.Collections.Generic;
using System.Net;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using System.Security.Principal;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// Contains globally defined data.
    /// </summary>
    public class CoreGlobals
    {
        /// <summary>
        /// The constructor is private so that the class is never instantiated; every member is
        /// static or const and is reached through the type name.
        /// </summary>
        private CoreGlobals()
        {
        }

        /// <summary>
        /// When beta is false, the two beta fields that follow do not apply unless other code reads
        /// them regardless.
        /// </summary>
        public static bool beta = false;
        public static DateTime betaDropDeadDate = new DateTime(2011, 3, 1);
        public static string betaName = "Beta Release";
        /// <summary>
        /// This starts true and is meant to be cleared after the first no-farms message, so the
        /// message is not logged on every pass.
        /// </summary>
        public static bool logNoFarmsFirstTime = true;

        /// <summary>
        /// This starts false and is meant to be set once the security list below has been loaded,
        /// so code can tell a list that is not loaded yet from one that is empty.
        /// </summary>
        public static bool securityInitialized = false;
        /// <summary>
        /// Is securing enabled?
        /// </summary>
        public static bool securityEnabled = false;
        /// <summary>
        /// Holds the list of securing tokens aka sid, token type(local,domain,group) and access type (read/write - determines what they can do with the Management Console. 
        /// </summary>
        public static List<SecurityToken> securityList = new List<SecurityToken>();
        /// <summary>
        /// Specifies a connection string
        /// </summary>
        public static string RepositoryConnectionString
        {
            // The connection string is rebuilt on every read from the current RepositoryHost and
            // RepositoryDatabase. A change to either field therefore takes effect on the next
            // read, and no cached copy has to be refreshed.
            get
            {
                // Both values are read at the moment of the call. The host defaults to the local
                // machine name, taken when the type is initialized.
                return SQLHelpers.CreateRepositoryConnectionString(RepositoryHost, RepositoryDatabase);
            }
        }
        /// <summary>
        /// Specifies the name of the management database.
        /// </summary>
        public static string RepositoryDatabase = "ISPDMRepository";
        /// <summary>
        /// Specifies the name/IP of the management database server.
        /// </summary>
        public static string RepositoryHost = Dns.GetHostName();
        /// <summary>
        /// The SQL login of the repository connection; empty keeps the service account's Windows login.
        /// </summary>
        public static string RepositoryUser = "";
        public static string RepositoryPassword = "";
        /// <summary>
        /// Specifies the secure TCP port used by the Collection Service. Can be reset if need be.
        /// </summary>
        public static int CollectionService_DefaultTcpPortSecure = 5294;
        /// <summary>
        /// Specifies the unsecure TCP port used by the Collection Service. Can be reset if need be.
        /// </summary>
        public static int CollectionService_DefaultTcpPort = 5292;
        /// <summary>
        /// Specifies the delay, in milliseconds, between attempts by the Collection Service job scheduler to connect with the repository.
        /// </summary>
        public const int CollectionService_SchedulerRetryInterval = 1000;
        /// <summary>
        /// Sets the number of simultaneous jobs to run.
        /// </summary>
        public static int CollectionService_MaxJobThreads = 10;
        /// <summary>
        /// Sets the number of seconds to allow an individual collection job to run before timing out. Default value is 240 (seconds = 4 minutes)
        /// </summary>
        public static int CollectionService_JobTimeout = 240;
        /// <summary>
        /// Sets the number of seconds to allow an individual collection of DB Fragmentation to run before timing out. Default value is 24000 seconds (6 hours 40 minutes)
        /// </summary>
        public static int CollectionService_DBFragmentationTimeout = 24000;
        /// <summary>
        /// Sets the number of seconds to allow an individual collection of SharePoint Object jos to run before timing out. This includes Gathering Site Data and Gathering Topology Via WP. The default value is 10800 seconds (3 hours)
        /// </summary>
        public static int CollectionService_SharePointObjectJobTimeout = 10800;
        /// <summary>
        /// Specifies the number of seconds to allow a call by AddFarm to return. Default value is 60 (seconds = 1 minute)
        /// </summary>
        public static int CollectionService_AddFarmTimeout = 60;
        /// <summary>
        /// Specifies the command timeout, in seconds, for SQL commands carried out by the Collection Service.
        /// </summary>
        public static int CollectionService_SqlCommandTimeout = 300;
        /// <summary>
        /// Specifies the maximum number of threads to use when collecting Windows performance data.
        /// </summary>
        public static int CollectionService_MaxServerPerfThreads = 10;
        /// <summary>
        /// Specifies if WFEs should be skipped when gathering Windows performance data.
        /// </summary>
        public static bool CollectionService_SkipWfes = true;
        /// <summary>
        /// Specifies if version information should be collected.
        /// </summary>
        public static bool CollectionService_CollectVersionInformation = true;
        /// <summary>
        /// Specifies how many list items should be added/updated by the gather site data job. Default value is 50000.
        /// </summary>
        public static string CollectionService_ListItemsRowLimit = "50000";
        /// <summary>
        /// Defines the regular expression string to use to determine relationship between computer names and SQL server names
        /// </summary>
        public static string InstAndServerNameMatch = "";

        /// <summary>
        /// Specifies the readable name of the company. Used for user-visible text.
        /// </summary>
        public const string CompanyName = "Melretro";
        /// <summary>
        /// Specifies the readable name of the product. Used for user-visible text.
        /// </summary>
        public const string ProductName = "Melretro SharePoint diagnostic manager";
        /// <summary>
        /// Unique product identifier.
        /// </summary>
        public const int ProductId = 3000;
        /// <summary>
        /// Specifies the default readable name of the management web UI application. Used for user-visible text.
        /// </summary>
        public const string DefaultApplicationName = "MelretroSharePointDiagnosticManager";
        /// <summary>
        /// Specifies the readable name of the Management Console program. Used for user-visible text.
        /// </summary>
        public const string ManagementConsoleName = "Melretro SharePoint diagnostic manager Management Console";
        /// <summary>
        /// Specifies the readable name of the Collection Service program. Used for user-visible text.
        /// </summary>
        public const string CollectionServiceName = "Melretro SharePoint diagnostic manager Collection Service";

        /// <summary>
        /// Specifies the exception message to throw when attempting to start the Collection Service and another instance is already running.
        /// </summary>
        public const string Exception_ServerAlreadyRunning = "Another instance of the Collection Service is already running. Only one instance may be run at a time. Aborting service startup.";
        /// <summary>
        /// Specifies the exception message to throw when loading settings from the registry fails.
        /// </summary>
        public const string Exception_ErrorLoadingPreferences = "An error occurred reading the Collection Service settings from the registry.";

        /// <summary>
        /// Configure timeout for SQL commands. To disable timeout, set this to zero
        /// </summary>
        public static int SqlCommandTimeout = CoreGlobals.CollectionService_SqlCommandTimeout;

        /// <summary>
        /// Configure timeout for SQL Delete commands. To disable timeout, set this to zero
        /// </summary>
        public static int SqlCommandDeleteTimeout = 0;

        /// <summary>
        /// SQL Connection string application name
        /// </summary>
        public static string SqlApplicationName = "MelretroSharePointDiagnosticManager";

        /// <summary>
        /// Sets the WMI connection timeout in seconds.
        /// </summary>
        public static int wmiConnectionTimeout = 20;

        /// <summary>
        /// The numeric values are part of the serialized form, so renumbering a member changes what
        /// previously serialized data reads back as. Zero is kept for Invalid so that a default or
        /// unset field is never taken for a real role.
        /// </summary>
        [Serializable]
        public enum ServerRole : int
        {
            /// <summary>
            /// Not set.
            /// </summary>
            Invalid = 0,
            /// <summary>
            /// Server is a Web Front End.
            /// </summary>
            WebFrontEnd = 1,
            /// <summary>
            /// Server is an Application Server.
            /// </summary>
            Application = 2,
            /// <summary>
            /// The only server in the farm.
            /// </summary>
            SingleServer = 3
        }
        /// <summary>
        /// Enum describing the display quality of rendered images.
        /// </summary>
        public enum RenderQuality : int
        {
            /// <summary>
            /// High quality rendering.
            /// </summary>
            Good = 1,
            /// <summary>
            /// Fast rendering of images.
            /// </summary>
            Fair = 2,
            /// <summary>
            /// Fastest rendering of images, possibly lower image quality.
            /// </summary>
            Poor = 3
        }

        /// <summary>
        /// The values run without gaps from 0 to 13. Callers may store or pass them as integers, so
        /// a new statistic should be added at the end rather than inserted.
        /// </summary>
        public enum ReportingStatType : int
        {
            /// <summary>
            /// Server Performance related statistic - CPU
            /// </summary>
            CPUStatistic = 0,
            /// <summary>
            /// Server Performance related statistic - Disk
            /// </summary>
            DiskStatistic = 1,
            /// <summary>
            /// Server Performance related statistic - Memory
            /// </summary>
            MemoryStatistic = 2,
            /// <summary>
            /// Server Performance related statistic - IIS
            /// </summary>
            IISStatistic = 3,
            /// <summary>
            /// Server Perfomance related statistic - Alerts
            /// </summary>
            TopServerAlerts = 4,
            /// <summary>
            /// Server Performance related statistic - CPU
            /// </summary>
            TopServerCPU = 5,
            /// <summary>
            /// Server Performance related statistic - Disk
            /// </summary>
            TopServerDisk = 6,
            /// <summary>
            /// Server Performance related statistic - Memory
            /// </summary>
            TopServerMemory = 7,
            /// <summary>
            /// Server Performance related statistic - IIS
            /// </summary>
            TopServerIIS = 8,
            /// <summary>
            /// Page Performance related statistic - Alerts
            /// </summary>
            TopPagesAlerts = 9,
            /// <summary>
            /// Page Performance related statistic - Load
            /// </summary>
            TopPagesLoad = 10,
            /// <summary>
            /// Page Performance related statistic - Down Time
            /// </summary>
            TopPagesDownTime = 11,
            /// <summary>
            /// Page Performance related statistic - Stats
            /// </summary>
            PageStats = 12,
            /// <summary>
            /// Page Performance related statistic - by WFE Stats
            /// </summary>
            PageByWfeStats = 13
        }

        /// <summary>
        /// Because this is a [Flags] enum, members combine with bitwise OR to form a filter. For
        /// example, OK | Critical = 0x1 | 0x4 = 5. A new single state must take an unused bit so
        /// that the combinations stay unambiguous.
        /// </summary>
        [Flags]
        public enum MonitoredStateFlags
        {
            /// <summary>
            /// None is zero, so a filter built from no states matches nothing, and a HasFlag(None)
            /// test is always true.
            /// </summary>
            None = 0,
            OK = 0x1,
            Warning = 0x2,
            Critical = 0x4,
            Disabled = 0x8,
            /// <summary>
            /// All sets every bit in the low byte (0xFF), so it matches OK, Warning, Critical and
            /// Disabled together and also any state added later in bits up to 0x80.
            /// </summary>
            All = 0xFF,

            // The names the console uses for these states.
            Ok = OK,
            Success = OK,
            Unknown = None,
            Fail = Critical,
            Error = Critical,
            MONITORED__OK = OK,
            MONITORED__WARNING = Warning,
            MONITORED__CRITICAL = Critical
        }

        /// <summary>
        /// The numeric values identify a transition between two monitored states, from the state
        /// before the underscore to the state after it.
        /// </summary>
        public enum StateEvent : int
        {
            OK_OK = 0x00,
            /// <summary>
            /// Each state event adds a prefix for the previous state to a suffix for the new state.
            /// For example, WARNING_CRITICAL is 0x20 + 0x04 = 0x24 (36) and CRITICAL_WARNING is
            /// 0x40 + 0x02 = 0x42 (66). A new member must keep both parts so that its value stays
            /// distinct.
            /// </summary>
            OK_WARNING = 0x10 + 0x02,
            OK_CRITICAL = 0x10 + 0x04,
            OK_DISABLED = 0x10 + 0x06,

            WARNING_OK = 0x20 + 0x01,
            WARNING_WARNING = 0x20 + 0x02,
            WARNING_CRITICAL = 0x20 + 0x04,
            WARNING_DISABLED = 0x20 + 0x06,

            CRITICAL_OK = 0x40 + 0x01,
            CRITICAL_WARNING = 0x40 + 0x02,
            CRITICAL_CRITICAL = 0x40 + 0x04,
            CRITICAL_DISABLED = 0x40 + 0x06,

            DISABLED_OK = 0x50 + 0x01,
            DISABLED_WARNING = 0x50 + 0x02,
            DISABLED_CRITICAL = 0x50 + 0x04,
            DISABLED_DISABLED = 0x50 + 0x06,

            /// <summary>
            /// No transition: the alert was not stored, so no previous state was compared.
            /// </summary>
            NOT_APPLICABLE = 0xFF,

            // The first state of a metric, with no state before it (prefix 0x00).
            InitialOK = 0x00 + 0x01,
            InitialWarning = 0x00 + 0x02,
            InitialCritical = 0x00 + 0x04,
            InitialDisabled = 0x00 + 0x06,

            // The names the console uses for the transitions.
            OKToOK = OK_OK,
            OkToWarning = OK_WARNING,
            OKToCritical = OK_CRITICAL,
            OKToDisabled = OK_DISABLED,
            WarningToOk = WARNING_OK,
            WarningToWarning = WARNING_WARNING,
            WarningToCritical = WARNING_CRITICAL,
            WarningToDisabled = WARNING_DISABLED,
            CriticalToOK = CRITICAL_OK,
            CriticalToWarning = CRITICAL_WARNING,
            CriticalToCritical = CRITICAL_CRITICAL,
            CriticalToDisabled = CRITICAL_DISABLED
        }

        /// <summary>
        /// The four diagnostic areas of a server's status; each value is the metric group of the
        /// area (Metric_Group_UIArea_*).
        /// </summary>
        public enum DiagnosticAreaId : int
        {
            OSCounters = Metric_Group_UIArea_Resources,
            UsageAnalysis = Metric_Group_UIArea_Web,
            DatabaseInformation = Metric_Group_UIArea_SQL,
            SharePointDiagnostics = Metric_Group_UIArea_SharePoint
        }

        /// <summary>
        /// The page metrics under the names the page jobs check them by.
        /// </summary>
        public enum PerformanceMetricNames : int
        {
            PageLoadTime = Metric_PageLoadTime,
            PageResponsiveness = Metric_PageUnavailable,
            PageDetailLoadTime = Metric_PageDetailLoadTime,
            PageDetailWebControlLoadTime = Metric_PageDetailWebControlLoadTime,
            PageDetailWebPartLoadTime = Metric_PageDetailWebPartLoadTime,
            PageDetailHTMLControlLoadTime = Metric_PageDetailHTMLControlLoadTime,
            PageDetailResponsiveness = Metric_PageDetailLoadFailed,
            WebPartMissing = Metric_PageDetailWebPartMissing,
            WebPartError = Metric_PageDetailWebPartError,
            AlternateAccessMissing = Metric_PageDetailAAMissing
        }

        /// <summary>
        /// The on/off metrics of a SQL database (see SPSQLInstance); RecoveryModel is reported
        /// under the database status metric.
        /// </summary>
        public enum SQLDatabase_Perf_Counters : int
        {
            IsAutoCreateStatistics = Metric_SQL_IsAutoCreateStatistics,
            IsAutoShrink = Metric_SQL_IsAutoShrink,
            IsAutoUpdateStatistics = Metric_SQL_IsAutoUpdateStatistics,
            IsInStandby = Metric_SQL_IsInStandby,
            RecoveryModel = Metric_SQL_Status,
            UserAccess = Metric_SQL_UserAccess,
            FragCollectionSucceeded = Metric_SQL_FragmentationFailed
        }

        // Group previously mis-named "Server"
        public const int Metric_Group_Server = 1;
        // New grouping to differentiate Page Metrics from Pages Metrics
        public const int Metric_Group_PageLoad = 2;
        /// <summary>
        /// These group identifiers are const, so each value is compiled into every assembly that
        /// uses it. Changing a number takes effect only when those assemblies are rebuilt, and it
        /// must still match whatever the number is compared against outside this code.
        /// </summary>
        public const int Metric_Group_PageDetails = 3;
        public const int Metric_Group_Page = 4;

        public const int Metric_Group_ServerCPU = 5;
        public const int Metric_Group_ServerMemory = 6;
        public const int Metric_Group_ServerDisk = 7;
        public const int Metric_Group_ServerIIS = 8;
        public const int Metric_Group_ServerProcess = 9;
        public const int Metric_Group_ServerNetwork = 10;

        public const int Metric_Group_ServerSQL = 12;
        public const int Metric_Group_ServerSPSearch = 13;
        public const int Metric_Group_ServerSPSearchIndexer = 14;
        public const int Metric_Group_ServerSPExcelCalc = 15;
        public const int Metric_Group_ServerSPExcelWeb = 16;

        public const int Metric_Group_SPServices = 27;
        public const int Metric_Group_SQLServices = 28;
        public const int Metric_Group_IISServices = 29;

        public const int Metric_Group_UIArea_Resources = 17;
        public const int Metric_Group_UIArea_Web = 18;
        public const int Metric_Group_UIArea_SQL = 19;
        public const int Metric_Group_UIArea_SharePoint = 20;
        public const int Metric_Group_UIArea_Pages = 30;

        public const int Metric_Group_UIButton_Resources = 21;
        public const int Metric_Group_UIButton_SQL = 22;
        public const int Metric_Group_UIButton_SharePoint = 23;
        public const int Metric_Group_UIButton_Network = 24;
        public const int Metric_Group_UIButton_IIS = 25;
        public const int Metric_Group_UIButton_WebServices = 26;
        public const int Metric_Group_UIButton_Pages = 31;

        public const int Metric_Group_ContentSummary = 32;


        /// <summary>
        /// Metric identifiers are listed by topic, not by value. When you add one, search the whole
        /// list for the number first, because neighbouring lines do not show which numbers are
        /// already taken.
        /// </summary>
        public const int Metric_OSServerUnavailable = 31000;
        public const int Metric_MetricUnavailable = 31027;
        public const int Metric_MissingSPCounters = 31118;
        public const int Metric_MissingIISCounters = 31119;
        public const int Metric_MissingSQLCounters = 31120;

        /// <summary>
        /// As with the group identifiers, these const values are copied into the callers at compile
        /// time. A renumbered metric is seen only by assemblies rebuilt afterwards.
        /// </summary>
        public const int Metric_OSMemoryUsage = 31001;
        public const int Metric_OSPaging = 31002;
        public const int Metric_FreePhysicalMemory = 31023;
        public const int Metric_FreeVirtualMemory = 31024;
        public const int Metric_TotalVirtualMemorySize = 31025;
        public const int Metric_TotalPhysicalMemory = 31026;
        public const int Metric_PagingFile_PercentUsage = 31041;
        public const int Metric_PagingFile_Bytes = 31042;
        public const int Metric_PagingFile_PercentUsagePeak = 31113;

        public const int Metric_OSProcessorTime = 31003;
        public const int Metric_OSPrivilegedTime = 31004;
        public const int Metric_OSUserTime = 31005;
        public const int Metric_OSProcessorQueueLength = 31006;
        public const int Metric_OSProcessorInterrupts = 31030;

        public const int Metric_Process_ProcessorTime = 31031;
        public const int Metric_Process_PrivilegedTime = 31032;
        public const int Metric_Process_UserTime = 31033;
        public const int Metric_Process_ThreadCount = 31034;
        public const int Metric_Process_HandleCount = 31035;
        public const int Metric_Process_WorkingSet = 31036;
        public const int Metric_Process_PrivateBytes = 31037;
        public const int Metric_Process_PageFileBytes = 31038;
        public const int Metric_Process_PageFaultsPersec = 31039;
        public const int Metric_Process_PoolNonpagedBytes = 31040;

        public const int Metric_OSDiskTime = 31007;
        public const int Metric_OSAverageDiskQueueLength = 31008;
        public const int Metric_OSDiskReadPerSecond = 31009;
        public const int Metric_OSDiskWritePerSecond = 31010;
        public const int Metric_OSDiskSize = 31043;
        public const int Metric_OSDiskFree = 31044;
        public const int Metric_OSDiskPercentFree = 31045;
        public const int Metric_OSDiskPercentUsed = 31046;
        public const int Metric_OSDiskUsed = 31047;
        public const int Metric_OSDiskIdleTimePercent = 31048;
        public const int Metric_OSDiskSecPerRead = 31077;
        public const int Metric_OSDiskSecPerWrite = 31078;
        public const int Metric_OSDiskSecPerTransfer = 31079;

        public const int Metric_OSServices_SP2007 = 31073;
        public const int Metric_OSServices_SQLServer = 31075;
        public const int Metric_OSServices_IIS = 31076;

        public const int Metric_NetRedirector_ServerSessions = 31050;
        public const int Metric_NetRedirector_ServerSessionsHung = 31051;
        public const int Metric_Network_BytesReceivedPersec = 31052;
        public const int Metric_Network_BytesSentPersec = 31053;
        public const int Metric_Network_BytesTotalPersec = 31054;
        public const int Metric_Network_PacketsPersec = 31055;

        public const int Metric_IISRequestsPerSecond = 31011;
        public const int Metric_IISCurrentConnections = 31012;
        public const int Metric_IISRequestsQueued = 31028;
        public const int Metric_IISRequestsRejected = 31029;

        public const int Metric_IISASPCacheHits = 31056;
        public const int Metric_IISASPCacheMisses = 31057;
        public const int Metric_IISASPCacheMissRatio = 31058;
        public const int Metric_IISASPCacheHitRatio = 31059;
        public const int Metric_IISASPCacheTotalEntries = 31060;
        public const int Metric_IISASPWorkerProcessRestarts = 31061;
        public const int Metric_APPPoolRecycles = 31062;

        public const int Metric_IISASP_RequestExecutionTime = 31063;
        public const int Metric_IISASP_RequestWaitTime = 31064;
        public const int Metric_IISASP_RequestsExecuting = 31065;
        public const int Metric_IISASP_ApplicationRestarts = 31066;

        public const int Metric_IISMaxConnections = 31080;

        public const int Metric_WebService_BytesReceivedPersec = 31067;
        public const int Metric_WebService_BytesSentPersec = 31068;
        public const int Metric_WebService_BytesTotalPersec = 31069;
        public const int Metric_WebService_ConnectionAttemptsPersec = 31070;
        public const int Metric_WebService_CurrentConnections = 31071;
        public const int Metric_WebService_TotalMethodRequests = 31072;

        public const int Metric_SQL_ActiveTransactions = 31081;
        public const int Metric_SQL_DataFilesSize = 31082;
        public const int Metric_SQL_LogFilesSize = 31083;
        public const int Metric_SQL_TransactionsPerSec = 31084;
        public const int Metric_SQL_ActiveTransactions_Total = 31114;
        public const int Metric_SQL_DataFilesSize_Total = 31115;
        public const int Metric_SQL_LogFilesSize_Total = 31116;
        public const int Metric_SQL_TransactionsPerSec_Total = 31117;
        public const int Metric_SQL_GrowthLimit = 31085;
        public const int Metric_SQL_FillFactor = 31086;
        public const int Metric_SQL_UserConnections = 31087;
        public const int Metric_SQL_LoginsPerSec = 31088;
        public const int Metric_SQL_LogoutsPerSec = 31089;
        public const int Metric_SQL_LockRequestsPerSec = 31090;
        public const int Metric_SQL_LockWaitsPerSec = 31091;
        public const int Metric_SQL_NumberDeadlocksPerSec = 31092;
        public const int Metric_SQL_LatchWaitsPerSec = 31093;
        public const int Metric_SQL_BufferCacheHitRatio = 31126;
        public const int Metric_SQL_CacheHitRatio = 31127;
        public const int Metric_SQL_TotalDatabases = 31121;
        public const int Metric_SQL_TotalSPDatabases = 31122;
        public const int Metric_SQL_MaxServerMem = 31123;
        public const int Metric_SQL_MinServerMem = 31124;
        public const int Metric_SQL_NetworkPacketSize = 31125;

        public const int Metric_SQL_IsAutoCreateStatistics = 31128;
        public const int Metric_SQL_IsAutoShrink = 31129;
        public const int Metric_SQL_IsAutoUpdateStatistics = 31130;
        public const int Metric_SQL_IsInStandby = 31131;
        public const int Metric_SQL_Status = 31132;
        public const int Metric_SQL_UserAccess = 31133;
        public const int Metric_SQL_Fragmentation = 31134;
        public const int Metric_SQL_FragmentationFailed = 31135;

        public const int Metric_SPSearch_BlockedDocs = 31094;
        public const int Metric_SPSearch_IdleThreads = 31095;
        public const int Metric_SPSearch_ProcessedDocsRate = 31096;
        public const int Metric_SPSearch_RetriesPerSec = 31097;
        public const int Metric_SPSearch_WaitingDocs = 31098;

        public const int Metric_SPSearchIndexer_ActiveConnections = 31099;
        public const int Metric_SPSearchIndexer_DocumentsFiltered = 31100;
        public const int Metric_SPSearchIndexer_IndexSize = 31101;
        public const int Metric_SPSearchIndexer_QueriesFailed = 31102;
        public const int Metric_SPSearchIndexer_QueriesSucceeded = 31103;

        public const int Metric_SPExcelCalc_ActiveRequests = 31104;
        public const int Metric_SPExcelCalc_AverageRequestProcessingTime = 31105;
        public const int Metric_SPExcelCalc_AverageSessionTime = 31106;
        public const int Metric_SPExcelCalc_RequestsWithErrorsPerSecond = 31107;
        public const int Metric_SPExcelCalc_RequestsReceivedPerSecond = 31108;
        public const int Metric_SPExcelCalc_SessionsPerSecond = 31109;

        public const int Metric_SPExcelWeb_ActiveRequests = 31110;
        public const int Metric_SPExcelWeb_AverageRequestProcessingTime = 31111;
        public const int Metric_SPExcelWeb_Requestspersecond = 31112;

        public const int Metric_PageLoadTime = 31013;
        public const int Metric_PageUnavailable = 31014;

        // Page Details Metrics
        public const int Metric_PageDetailLoadTime = 31015;
        public const int Metric_PageDetailWebControlLoadTime = 31016;
        public const int Metric_PageDetailWebPartLoadTime = 31017;
        public const int Metric_PageDetailHTMLControlLoadTime = 31018;
        public const int Metric_PageDetailLoadFailed = 31019;
        public const int Metric_PageDetailWebPartMissing = 31020;
        public const int Metric_PageDetailWebPartError = 31021;
        public const int Metric_PageDetailAAMissing = 31022;

        // Content Summary Metrics
        public const int Metric_ContentSummary_Failed = 31200;
        /// <summary>
        /// The content summary identifiers form their own block starting at 31200, apart from the
        /// server and page metrics. For example, SiteCollection_Incomplete takes 31243, the next
        /// number after Doc_NewWithSize (31242), even though it is listed among the failure
        /// metrics.
        /// </summary>
        public const int Metric_ContentSummary_Farm_Failed = 31201;
        public const int Metric_ContentSummary_WebApp_Failed = 31202;
        public const int Metric_ContentSummary_SiteCollection_Failed = 31203;
        public const int Metric_ContentSummary_SiteCollection_Incomplete = 31243;
        public const int Metric_ContentSummary_Site_Failed = 31204;
        public const int Metric_ContentSummary_Farm_NewWebApps = 31205;
        public const int Metric_ContentSummary_Farm_TotalWebApps = 31206;
        public const int Metric_ContentSummary_Farm_TotalDBSize = 31207;
        public const int Metric_ContentSummary_Farm_TotalDocSize = 31208;
        public const int Metric_ContentSummary_Farm_TotalDBSize_Growth = 31209;
        public const int Metric_ContentSummary_Farm_TotalDocSize_Growth = 31210;
        public const int Metric_ContentSummary_WebApp_NewSC = 31211;
        public const int Metric_ContentSummary_WebApp_TotalSC = 31212;
        public const int Metric_ContentSummary_WebApp_TotalDBSize = 31213;
        public const int Metric_ContentSummary_WebApp_TotalDocSize = 31214;
        public const int Metric_ContentSummary_WebApp_TotalDBSize_Growth = 31215;
        public const int Metric_ContentSummary_WebApp_TotalDocSize_Growth = 31216;
        public const int Metric_ContentSummary_SC_NewSites = 31217;
        public const int Metric_ContentSummary_SC_TotalSites = 31218;
        public const int Metric_ContentSummary_SC_TotalDBSize = 31219;
        public const int Metric_ContentSummary_SC_TotalDocSize = 31220;
        public const int Metric_ContentSummary_SC_TotalDBSize_Growth = 31221;
        public const int Metric_ContentSummary_SC_TotalDocSize_Growth = 31222;
        public const int Metric_ContentSummary_SC_NewLists = 31223;
        public const int Metric_ContentSummary_SC_TotalLists = 31224;
        public const int Metric_ContentSummary_SC_NewListItems = 31225;
        public const int Metric_ContentSummary_SC_TotalListItems = 31226;
        public const int Metric_ContentSummary_SC_NewLibraries = 31227;
        public const int Metric_ContentSummary_SC_TotalLibraries = 31228;
        public const int Metric_ContentSummary_SC_NewFolders = 31229;
        public const int Metric_ContentSummary_SC_TotalFolders = 31230;
        public const int Metric_ContentSummary_SC_NewDocuments = 31231;
        public const int Metric_ContentSummary_SC_TotalDocuments = 31232;
        public const int Metric_ContentSummary_CDB_TotalDBSize = 31233;
        public const int Metric_ContentSummary_CDB_SiteCountIsWarning = 31234;
        public const int Metric_ContentSummary_CDB_SiteCountIsCritical = 31235;
        public const int Metric_ContentSummary_CDB_SiteCountCloseToCritical = 31236;
        public const int Metric_ContentSummary_Site_TotalLibraries = 31237;
        public const int Metric_ContentSummary_Site_TotalDocuments = 31238;
        public const int Metric_ContentSummary_Site_TotalDocSize = 31239;
        public const int Metric_ContentSummary_List_TotalDocuments = 31240;
        public const int Metric_ContentSummary_List_TotalDocSize = 31241;
        public const int Metric_ContentSummary_Doc_NewWithSize = 31242;

        /// <summary>
        /// Help identifiers are numbered separately from metric groups. For example, Help_AreaSQL
        /// is 3 while Metric_Group_UIArea_SQL is 19, so the two sets must not be used in place of
        /// each other.
        /// </summary>
        public const int Help_AreaResources = 1;
        public const int Help_AreaWeb = 2;
        public const int Help_AreaSQL = 3;
        public const int Help_AreaSharePoint = 4;
        public const int Help_AreaMonitoredPages = 5;
        public const int Help_ButtonResources = 6;
        public const int Help_ButtonSQL = 7;
        public const int Help_ButtonSharePoint = 8;
        public const int Help_ButtonMonitoredPages = 9;
        public const int Help_ButtonNetwork = 10;
        public const int Help_ButtonWeb = 11;
        public const int Help_ButtonIIS = 12;

        /// <summary>
        /// The scheduling groups rise in value with frequency: Low is 1 and High is 3. Any
        /// comparison that orders pages by group depends on this order.
        /// </summary>
        public const int PageSchedulingGroup_Low = 1;
        public const int PageSchedulingGroup_Medium = 2;
        public const int PageSchedulingGroup_High = 3;


        // Grooming options
        public const string Grooming_OSStatsMaxDays = "ISPDM.Grooming.OSStatsMaxDays";
        /// <summary>
        /// These strings are keys for stored settings. Changing a key's text makes lookups miss any
        /// value already saved under the old text.
        /// </summary>
        public const string Grooming_OSStatsEnabled = "ISPDM.Grooming.OSStatsEnabled";
        public const string Grooming_IISStatsMaxDays = "ISPDM.Grooming.IISStatsMaxDays";
        public const string Grooming_IISStatsEnabled = "ISPDM.Grooming.IISStatsEnabled";
        public const string Grooming_PageLoadStatsMaxDays = "ISPDM.Grooming.PageLoadStatsMaxDays";
        public const string Grooming_PageLoadStatsEnabled = "ISPDM.Grooming.PageLoadStatsEnabled";
        public const string Grooming_DetailLoadStatsMaxDays = "ISPDM.Grooming.DetailLoadStatsMaxDays";
        public const string Grooming_DetailLoadStatsEnabled = "ISPDM.Grooming.DetailLoadStatsEnabled";
        public const string Grooming_AlertsMaxDays = "ISPDM.Grooming.AlertsMaxDays";
        public const string Grooming_AlertsEnabled = "ISPDM.Grooming.AlertsEnabled";
        public const string Grooming_ContentSummaryMaxDays = "ISPDM.Grooming.ContentSummaryMaxDays";
        public const string Grooming_ContentSummaryEnabled = "ISPDM.Grooming.ContentSummaryEnabled";
        public const string Grooming_SqlStatsMaxDays = "ISPDM.Grooming.SqlStatsMaxDays";
        public const string Grooming_SqlStatsEnabled = "ISPDM.Grooming.SqlStatsEnabled";
        // SSL
        public const string SSL_IgnoreCertChain = "ISPDM.SSL.IgnoreCertChain";

        // E-Mail alerting options
        public const string Global_ServerEMail = "ISPDM.Global.ServerEMail";
        /// <summary>
        /// Each alert source has four keys, made from e-mail or event log crossed with critical or
        /// warning. A new alert source should add all four.
        /// </summary>
        public const string Global_ServerEventLog = "ISPDM.Global.ServerEventLog";
        public const string Global_ServerWarnEMail = "ISPDM.Global.ServerWarnEMail";
        public const string Global_ServerWarnEventLog = "ISPDM.Global.ServerWarnEventLog";
        public const string Global_PageEMail = "ISPDM.Global.PageEMail";
        public const string Global_PageEventLog = "ISPDM.Global.PageEventLog";
        public const string Global_PageWarnEMail = "ISPDM.Global.PageWarnEMail";
        public const string Global_PageWarnEventLog = "ISPDM.Global.PageWarnEventLog";
        public const string Global_ComponentAnalysisEMail = "ISPDM.Global.ComponentAnalysisEMail";
        public const string Global_ComponentAnalysisEventLog = "ISPDM.Global.ComponentAnalysisEventLog";
        public const string Global_ComponentAnalysisWarnEMail = "ISPDM.Global.ComponentAnalysisWarnEMail";
        public const string Global_ComponentAnalysisWarnEventLog = "ISPDM.Global.ComponentAnalysisWarnEventLog";
        public const string Global_ContentEMail = "ISPDM.Global.ContentEMail";
        public const string Global_ContentEventLog = "ISPDM.Global.ContentEventLog";
        public const string Global_ContentWarnEMail = "ISPDM.Global.ContentWarnEMail";
        public const string Global_ContentWarnEventLog = "ISPDM.Global.ContentWarnEventLog";
        public const string Global_DisableMetricThresholdOnInvalidClass = "ISPDM.Global.DisableMetricThresholdOnInvalidClass";
        // Security settings
        public const string Global_SecurityCount = "ISPDM.Global.ServerStatusCount";
        /// <summary>
        /// This key and the count key above are read as a pair, the count giving how many security
        /// entries are stored under the settings key. Their text differs from their field names, so
        /// search by the string value.
        /// </summary>
        public const string Global_SecuritySettings = "ISPDM.Global.ServerStatus";
        // SMTP Mail server options
        public const string EMail_SMTPServerName = "ISPDM.EMail.SMTPServerName";
        /// <summary>
        /// As with the other option keys, the text after "ISPDM.EMail." identifies the stored
        /// value, and it does not always match the field name.
        /// </summary>
        public const string EMail_SMTPPortNumber = "ISPDM.EMail.SMTPPortNumber";
        public const string EMail_UseSSL = "ISPDM.EMail.UseSSL";
        public const string EMail_UserName = "ISPDM.EMail.UserName";
        public const string EMail_Password = "ISPDM.EMail.UserOther";
        public const string EMail_FromAddr = "ISPDM.EMail.FromAddr";
        public const string EMail_ReplyToAddr = "ISPDM.EMail.ReplyToAddr";
        public const string EMail_ToList = "ISPDM.EMail.ToList";
        public const string EMail_CCList = "ISPDM.EMail.CCList";
        public const string EMail_Footer = "ISPDM.EMail.Footer";
        // SNMP Trap Notification options
        public const string SNMP_ServerName = "ISPDM.SNMP.ServerName";
        /// <summary>
        /// The SNMP keys follow the same naming pattern as the e-mail keys. Renaming one orphans
        /// any value saved under it.
        /// </summary>
        public const string SNMP_PortNumber = "ISPDM.SNMP.PortNumber";
        public const string SNMP_Community = "ISPDM.SNMP.Community";

        // ISPDM Jobs
        public const string Jobs_GatherTopology = "Gather Topology";
        /// <summary>
        /// Job names are plain display strings and are likely matched by exact text, so a change in
        /// case or spacing makes the old name stop matching.
        /// </summary>
        public const string Jobs_GatherTopologyRemotely = "Gather Topology Remotely";
        public const string Jobs_GatherTopologyViaWebPart = "Gather Topology Via WebPart";

        /// <summary>
        /// There is one job per scheduling group (High, Medium, Low), matching
        /// PageSchedulingGroup_High, _Medium and _Low above. A new group would need both a job name
        /// here and a group value.
        /// </summary>
        public const string Jobs_GatherPageDetailsHigh = "Gather Page Detail Load Times - High Frequency Group";
        public const string Jobs_GatherPageDetailsMedium = "Gather Page Detail Load Times - Medium Frequency Group";
        public const string Jobs_GatherPageDetailsLow = "Gather Page Detail Load Times - Low Frequency Group";

        public const string Jobs_GatherPageLoadHigh = "Gather Page Load Times - High Frequency Group";
        public const string Jobs_GatherPageLoadMedium = "Gather Page Load Times - Medium Frequency Group";
        public const string Jobs_GatherPageLoadLow = "Gather Page Load Times - Low Frequency Group";

        public const string Jobs_GatherServerPerformance = "Gather Server Stats";

        public const string Jobs_GatherFarmItemCounts = "Gather Farm Item Counts";

        public const string Jobs_GroomDatabase = "Groom Database";

        public const string Jobs_GatherSiteData = "Gather Site Data";

        public const string Jobs_GatherDatabaseFragmentation = "Gather Database Fragmentation";

        // ServerConfig informational items
        public const string ServerConfig_ServerHost = "ServerHost";
        /// <summary>
        /// These are keys of informational server configuration items. ServerPort-Secure is the
        /// only one with a hyphen, so build or compare it only through this constant.
        /// </summary>
        public const string ServerConfig_ServerVersion = "ServerVersion";
        public const string ServerConfig_ServerPort = "ServerPort";
        public const string ServerConfig_ServerPortSecure = "ServerPort-Secure";
        public const string ServerConfig_ServerOS = "ServerOS";

        // ISPDM Reporting info
        public const string ServerConfig_RepositoryVersion = "RepositoryVersion";
        /// <summary>
        /// These are repository keys under the same scheme. The names line up with the
        /// RepositoryDatabase and RepositoryHost fields, but these are key strings and not the
        /// values themselves.
        /// </summary>
        public const string ServerConfig_RepositoryDatabase = "RepositoryDatabase";
        public const string ServerConfig_RepositoryHost = "RepositoryHost";
        public const string ServerConfig_RepositoryHostVersion = "RepositoryHostVersion";

        /// <summary>
        /// The names of the standard reports are plain text, which may be shown to users or matched
        /// on lookup, so wording changes should be made with care.
        /// </summary>
        public const string CannedCustomReport_CPUStatistics = "CPU Statistics";
        public const string CannedCustomReport_DiskStatistics = "Disk Statistics";
        public const string CannedCustomReport_MemoryStatistics = "Memory Statistics";

    }
}

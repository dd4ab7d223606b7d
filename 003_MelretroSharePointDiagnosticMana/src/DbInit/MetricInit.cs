/*
 * Seeds the diagnostic repository with a built-in catalogue of metric groups and metrics.
 * InitDBInfo runs inside one TracerX logging call scope and calls a fixed sequence of
 * initialisers: Init_Metric_Groups first, then one routine per metric across the server, page and
 * content-summary regions, then RollOutNewMetrics and GatherTopology.RollOutScheduleRecords, a
 * read of MetricCache.Instance, and finally the repository info values and default alert
 * responses. Both metric routines written out here follow the same path: build an SPMetricInfo and
 * write it, tie its number to a group, then write a message-template row and a threshold metadata
 * row keyed by that same number. The routines keep no state of their own and are linked only by
 * the order of their repository writes. The static AddSPMetricInfoExtension writes one extension
 * record that pairs a metric number with a WMI object name and counter.
 */
using System;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
public partial class MetricInit
    {
    //---------------------------------------------------------






    public MetricInit()
        {

        }





    /// <summary>
    /// Runs every initialiser in a fixed order with no try/catch, so an exception thrown by any
    /// step skips all the steps after it. The logging scope is still closed because it is a using
    /// block. Init_Metric_Groups comes first so that group numbers are written before any metric
    /// routine ties a metric to one. For example, both availability routines further down tie to
    /// group 1, which is written in the first block of Init_Metric_Groups.
    /// </summary>
    public void InitDBInfo()
        {

        // TracerX's InfoCall logs entry to this method and returns a disposable whose disposal
        // logs the exit. The whole seeding run, including every nested initialiser, therefore
        // shows up as a single logged call.
        using ( logX.InfoCall() )
            {

#region MetricGroups
//-----------------------------------------------------------
Init_Metric_Groups();

#endregion

#region Server Metrics

// The two availability metrics, numbered 31000 and 31027, are the first metrics written. Both tie
// to group 1 and both use a 0..1 value range with only the critical level enabled.
Init_Metric_ServerUnavailable();
Init_Metric_MetricUnavailable();

// Calls within each region run strictly top to bottom. A routine that only ties a metric to an
// existing group can be placed anywhere after Init_Metric_Groups without changing what that tie
// refers to.
Init_Metric_MissingIISCounters();
Init_Metric_MissingSPCounters();
Init_Metric_MissingSQLCounters();

Init_Metric_OSMemoryUsage();
Init_Metric_OSPaging();
Init_Metric_FreePhysicalMemory();
Init_Metric_FreeVirtualMemory();
Init_Metric_TotalVirtualMemorySize();
Init_Metric_TotalPhysicalMemory();
Init_Metric_PagingFile_PercentUsage();
Init_Metric_PagingFile_Bytes();
Init_Metric_PagingFile_PercentUsagePeak();


Init_Metric_OSProcessorTime();
Init_Metric_OSPrivilegedTime();
Init_Metric_OSUserTime();
Init_Metric_OSProcessorQueueLength();
Init_Metric_OSProcessorInterrupts();
Init_Metric_Process_ProcessorTime();
Init_Metric_Process_PrivilegedTime();
Init_Metric_Process_UserTime();
Init_Metric_Process_ThreadCount();
Init_Metric_Process_HandleCount();
Init_Metric_Process_WorkingSet();
Init_Metric_Process_PrivateBytes();
Init_Metric_Process_PageFileBytes();
Init_Metric_Process_PageFaultsPersec();
Init_Metric_Process_PoolNonpagedBytes();

Init_Metric_OSDiskTime();
Init_Metric_OSAverageDiskQueueLength();
Init_Metric_OSDiskReadPerSecond();
Init_Metric_OSDiskWritePerSecond();
Init_Metric_OSDiskSize();
Init_Metric_OSDiskFree();
Init_Metric_OSDiskPercentFree();
Init_Metric_OSDiskPercentUsed();
Init_Metric_OSDiskUsed();
Init_Metric_OSDiskIdleTimePercent();
Init_Metric_OSDiskSecPerRead();
Init_Metric_OSDiskSecPerWrite();
Init_Metric_OSDiskSecPerTransfer();

Init_Metric_OSServices_SP2007();
Init_Metric_OSServices_SQLServer();
Init_Metric_OSServices_IIS();

Init_Metric_NetRedirector_ServerSessions();
Init_Metric_NetRedirector_ServerSessionsHung();

Init_Metric_Network_BytesReceivedPersec();
Init_Metric_Network_BytesSentPersec();
Init_Metric_Network_BytesTotalPersec();
Init_Metric_Network_PacketsPersec();

Init_Metric_IISRequestsPerSecond();
Init_Metric_IISCurrentConnections();
Init_Metric_IISMaxConnections();
Init_Metric_IISRequestsQueued();
Init_Metric_IISRequestsRejected();

Init_Metric_IISASPCacheHits();
Init_Metric_IISASPCacheMisses();
Init_Metric_IISASPCacheMissRatio();
Init_Metric_IISASPCacheHitRatio();
Init_Metric_IISASPCacheTotalEntries();

Init_Metric_IISASPWorkerProcessRestarts();
Init_Metric_APPPoolRecycles();

Init_Metric_IISASP_RequestExecutionTime();
Init_Metric_IISASP_RequestWaitTime();
Init_Metric_IISASP_RequestsExecuting();
Init_Metric_IISASP_ApplicationRestarts();

Init_Metric_WebService_BytesReceivedPersec();
Init_Metric_WebService_BytesSentPersec();
Init_Metric_WebService_BytesTotalPersec();
Init_Metric_WebService_ConnectionAttemptsPersec();
Init_Metric_WebService_CurrentConnections();
Init_Metric_WebService_TotalMethodRequests();

Init_Metric_SQL_ActiveTransactions();
Init_Metric_SQL_DataFilesSize();
Init_Metric_SQL_LogFilesSize();
Init_Metric_SQL_TransactionsPerSec();
Init_Metric_SQL_ActiveTransactions_Total();
Init_Metric_SQL_DataFilesSize_Total();
Init_Metric_SQL_LogFilesSize_Total();
Init_Metric_SQL_TransactionsPerSec_Total();
Init_Metric_SQL_UserConnections();
Init_Metric_SQL_LoginsPerSec();
Init_Metric_SQL_LogoutsPerSec();
Init_Metric_SQL_LockRequestsPerSec();
Init_Metric_SQL_LockWaitsPerSec();
Init_Metric_SQL_NumberDeadlocksPerSec();
Init_Metric_SQL_LatchWaitsPerSec();
Init_Metric_SQL_BufferCacheHitRatio();
Init_Metric_SQL_CacheHitRatio();
Init_Metric_SQL_TotalDatabases();
Init_Metric_SQL_MaxServerMem();
Init_Metric_SQL_MinServerMem();
Init_Metric_SQL_NetworkPacketSize();
Init_Metric_SQL_FillFactor();
Init_Metric_SQL_IsAutoCreateStatistics();
Init_Metric_SQL_IsAutoShrink();
Init_Metric_SQL_IsAutoUpdateStatistics();
Init_Metric_SQL_IsInStandby();
Init_Metric_SQL_Status();
Init_Metric_SQL_UserAccess();
Init_Metric_SQL_Fragmentation();
Init_Metric_SQL_FragmentationFailed();

Init_Metric_SPSearch_BlockedDocs();
Init_Metric_SPSearch_IdleThreads();
Init_Metric_SPSearch_ProcessedDocsRate();
Init_Metric_SPSearch_RetriesPerSec();
Init_Metric_SPSearch_WaitingDocs();

Init_Metric_SPSearchIndexer_ActiveConnections();
Init_Metric_SPSearchIndexer_DocumentsFiltered();
Init_Metric_SPSearchIndexer_IndexSize();
Init_Metric_SPSearchIndexer_QueriesFailed();
Init_Metric_SPSearchIndexer_QueriesSucceeded();

Init_Metric_SPExcelCalc_ActiveRequests();
Init_Metric_SPExcelCalc_AverageRequestProcessingTime();
Init_Metric_SPExcelCalc_AverageSessionTime();
Init_Metric_SPExcelCalc_RequestsWithErrorsPerSecond();
Init_Metric_SPExcelCalc_RequestsReceivedPerSecond();
Init_Metric_SPExcelCalc_SessionsPerSecond();

Init_Metric_SPExcelWeb_ActiveRequests();
Init_Metric_SPExcelWeb_AverageRequestProcessingTime();
Init_Metric_SPExcelWeb_Requestspersecond();
#endregion

#region Page Metrics
// The page region runs only after every call in the server region has returned, so its writes come
// after all of those writes.
Init_Metric_PageLoadTime();
Init_Metric_PageUnavailable();
Init_Metric_PageDetailLoadTime();
Init_Metric_PageDetailWebControlLoadTime();
Init_Metric_PageDetailWebPartLoadTime();
Init_Metric_PageDetailHTMLControlLoadTime();
Init_Metric_PageDetailLoadFailed();
Init_Metric_PageDetailWebPartMissing();
Init_Metric_PageDetailWebPartError();
Init_Metric_PageDetailAAMissing();
#endregion

#region Content Summary Metrics
// The content-summary region is the last block of metric routines. Anything added here still runs
// before both roll-out calls below.
Init_Metric_ContentSummary_Failed();

Init_Metric_ContentSummary_Farm_Failed();

Init_Metric_ContentSummary_WebApp_Failed();

Init_Metric_ContentSummary_SiteCollection_Failed();
Init_Metric_ContentSummary_SiteCollection_Incomplete();

Init_Metric_ContentSummary_Site_Failed();

Init_Metric_ContentSummary_Farm_NewWebApps();
Init_Metric_ContentSummary_Farm_TotalWebApps();
Init_Metric_ContentSummary_Farm_TotalDBSize();
Init_Metric_ContentSummary_Farm_TotalDocSize();
Init_Metric_ContentSummary_Farm_TotalDBSize_Growth();
Init_Metric_ContentSummary_Farm_TotalDocSize_Growth();

Init_Metric_ContentSummary_WebApp_NewSC();
Init_Metric_ContentSummary_WebApp_TotalSC();
Init_Metric_ContentSummary_WebApp_TotalDBSize();
Init_Metric_ContentSummary_WebApp_TotalDocSize();
Init_Metric_ContentSummary_WebApp_TotalDBSize_Growth();
Init_Metric_ContentSummary_WebApp_TotalDocSize_Growth();

Init_Metric_ContentSummary_SC_NewSites();
Init_Metric_ContentSummary_SC_TotalSites();
Init_Metric_ContentSummary_SC_TotalDBSize();
Init_Metric_ContentSummary_SC_TotalDocSize();
Init_Metric_ContentSummary_SC_TotalDBSize_Growth();
Init_Metric_ContentSummary_SC_TotalDocSize_Growth();
Init_Metric_ContentSummary_SC_NewLists();
Init_Metric_ContentSummary_SC_TotalLists();
Init_Metric_ContentSummary_SC_NewListItems();
Init_Metric_ContentSummary_SC_TotalListItems();
Init_Metric_ContentSummary_SC_NewLibraries();
Init_Metric_ContentSummary_SC_TotalLibraries();
Init_Metric_ContentSummary_SC_NewFolders();
Init_Metric_ContentSummary_SC_TotalFolders();
Init_Metric_ContentSummary_SC_NewDocuments();
Init_Metric_ContentSummary_SC_TotalDocuments();

Init_Metric_ContentSummary_CDB_TotalDBSize();
Init_Metric_ContentSummary_CDB_SiteCountIsWarning();
Init_Metric_ContentSummary_CDB_SiteCountIsCritical();
Init_Metric_ContentSummary_CDB_SiteCountCloseToCritical();

Init_Metric_ContentSummary_Site_TotalLibraries();
Init_Metric_ContentSummary_Site_TotalDocuments();
Init_Metric_ContentSummary_Site_TotalDocSize();

Init_Metric_ContentSummary_List_TotalDocuments();
Init_Metric_ContentSummary_List_TotalDocSize();

Init_Metric_ContentSummary_Doc_NewWithSize();
#endregion

// RollOutNewMetrics is called only after every Init_Metric_ routine above has returned. It
// therefore runs with all of the metric rows this method writes already in place.
RollOutNewMetrics();
// Static call on the GatherTopology job type, made directly after RollOutNewMetrics. Moving it
// above that call would run it before RollOutNewMetrics has done its work.
Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherTopology.RollOutScheduleRecords();








//===========================================================
MetricCache dummy = MetricCache.Instance;

// Reached only after both roll-out calls and the read of MetricCache.Instance on the line above.
// The repository info values and alert responses are therefore written after the whole metric
// catalogue.
Init_SPRepositoryInfo_Values();
// Last step of the run. If it throws, every earlier write has already been made, because nothing
// here rolls them back.
Init_DefaultAlertResponses();
            }

        }



#region Server Metric Added Statement

/// <summary>
/// Writes 31 group rows, one per block, each with Priority 1 and the same Help text. The local is
/// reused, but every block assigns a fresh SPMetricGroup before setting fields, so no value can
/// carry over from the previous group. The MetricGroup numbers are set out of numeric order and do
/// not form a dense range (11 is absent). Code that walks groups should therefore use the numbers
/// written here rather than assume 1..n.
/// </summary>
protected void Init_Metric_Groups()
    {
    Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricGroup metric = null;

    metric = new SPMetricGroup();
    // Group 1 is the group that both Init_Metric_ServerUnavailable and
    // Init_Metric_MetricUnavailable name in AddSPMetricGroupTie(metric.Metric, 1).
    metric.MetricGroup = 1; metric.Priority = 1; metric.Name = "Server Metrics"; metric.Description = "Collection of metrics applicable to any server."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Group 4 is written before groups 2 and 3. The write order in this method does not follow the
    // group numbers.
    metric.MetricGroup = 4; metric.Priority = 1; metric.Name = "Page Overall Metrics"; metric.Description = "Collection of metrics applicable to all pages."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 2; metric.Priority = 1; metric.Name = "Page Load Metrics"; metric.Description = "Collection of metrics used for Page Load Time analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 3; metric.Priority = 1; metric.Name = "Component Analysis Metrics"; metric.Description = "Collection of metrics used for Component Analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 5; metric.Priority = 1; metric.Name = "Server CPU Metrics"; metric.Description = "Collection of metrics used for server CPU analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 6; metric.Priority = 1; metric.Name = "Server Memory Metrics"; metric.Description = "Collection of metrics used for server Memory analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 7; metric.Priority = 1; metric.Name = "Server Disk Metrics"; metric.Description = "Collection of metrics used for server Disk analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 8; metric.Priority = 1; metric.Name = "Server IIS Metrics"; metric.Description = "Collection of metrics used for server IIS analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 9; metric.Priority = 1; metric.Name = "Server Processes"; metric.Description = "Collection of metrics used for server process analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 10; metric.Priority = 1; metric.Name = "Server Networking"; metric.Description = "Collection of metrics used for server networking analysis."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Groups 27 to 29 are written between groups 10 and 12. This is another case where the write
    // order departs from numeric order.
    metric.MetricGroup = 27; metric.Priority = 1; metric.Name = "SharePoint Services"; metric.Description = "Collection of metrics used for windows services monitoring of SharePoint services."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 28; metric.Priority = 1; metric.Name = "SQL Services"; metric.Description = "Collection of metrics used for windows services monitoring of SQL Server services."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 29; metric.Priority = 1; metric.Name = "IIS Services"; metric.Description = "Collection of metrics used for windows services monitoring of IIS services."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 12; metric.Priority = 1; metric.Name = "Server SQL"; metric.Description = "Collection of metrics used for SQL Server monitoring."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 13; metric.Priority = 1; metric.Name = "SharePoint Search"; metric.Description = "Collection of metrics used for SharePoint search monitoring."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 14; metric.Priority = 1; metric.Name = "SharePoint Search Indexer"; metric.Description = "Collection of metrics used for SharePoint search indexer monitoring."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 15; metric.Priority = 1; metric.Name = "SharePoint Excel Calculation"; metric.Description = "Collection of metrics used for SharePoint Excel calculation services monitoring."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 16; metric.Priority = 1; metric.Name = "SharePoint Excel Web"; metric.Description = "Collection of metrics used for SharePoint Excel web monitoring."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Groups 17 to 20 are described as GUI tabs, while groups 21 to 26 further down are described
    // as rollup buttons.
    metric.MetricGroup = 17; metric.Priority = 1; metric.Name = "Resource Metrics"; metric.Description = "Collection of metrics displayed in the GUI in the Resources tab."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 18; metric.Priority = 1; metric.Name = "Web Metrics"; metric.Description = "Collection of metrics displayed in the GUI in the Web tab."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Group 19 has the same Name as group 22, so only the MetricGroup number distinguishes the two
    // rows.
    metric.MetricGroup = 19; metric.Priority = 1; metric.Name = "SQL Server Metrics"; metric.Description = "Collection of metrics displayed in the GUI in the SQL tab."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Group 20 has the same Name as group 23. As with 19 and 22, the number is the only
    // distinguishing value.
    metric.MetricGroup = 20; metric.Priority = 1; metric.Name = "SharePoint Metrics"; metric.Description = "Collection of metrics displayed in the GUI in the SharePoint tab."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Groups 30 and 31 carry an identical Name and Description. Anything that has to tell them
    // apart can only use MetricGroup.
    metric.MetricGroup = 30; metric.Priority = 1; metric.Name = "Monitored Page Status"; metric.Description = "Collection of monitored page status as displayed on the pages tab."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 21; metric.Priority = 1; metric.Name = "Computer Metrics"; metric.Description = "Collection of metrics for a rollup button called Resources in the GUI."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 22; metric.Priority = 1; metric.Name = "SQL Server Metrics"; metric.Description = "Collection of metrics for a rollup button called SQL in the GUI."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 23; metric.Priority = 1; metric.Name = "SharePoint Metrics"; metric.Description = "Collection of metrics for a rollup button called SharePoint in the GUI."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 24; metric.Priority = 1; metric.Name = "Network Metrics"; metric.Description = "Collection of metrics for a rollup button called Network in the GUI."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 25; metric.Priority = 1; metric.Name = "IIS Metrics"; metric.Description = "Collection of metrics for a rollup button called IIS in the GUI."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 26; metric.Priority = 1; metric.Name = "Web Services Metrics"; metric.Description = "Collection of metrics for a rollup button called WebServices in the GUI."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    metric.MetricGroup = 31; metric.Priority = 1; metric.Name = "Monitored Page Status"; metric.Description = "Collection of monitored page status as displayed on the pages tab."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);

    metric = new SPMetricGroup();
    // Group 32 is the last group written. It is the highest number in this method.
    metric.MetricGroup = 32; metric.Priority = 1; metric.Name = "Content Summary"; metric.Description = "Collection of SharePoint Content Summary metrics."; metric.Help = "Need content here - contact Pat.";
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroup(metric);
    }

/// <summary>
/// Writes metric 31000 as four rows in a fixed order: the info row, the tie to group 1, a message
/// row, and a metadata row, all keyed by metric.Metric. The message row uses MessageID 0, which
/// matches the metadata's DefaultMessageID 0. Each of its three templates carries one {0}
/// placeholder. In the metadata the range is 0..1 and both default thresholds are 1. A reading of 1
/// equals both thresholds, but WarningEnabled is false and CriticalEnabled is true, so only the
/// critical level is enabled.
/// </summary>
protected void Init_Metric_ServerUnavailable()
    {
    Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo metric = null;

    metric = new SPMetricInfo();
    // Category "Server", Rank 50 and Type Failure are the same as on metric 31027. Every later
    // call in this method reads metric.Metric rather than repeating the literal, so changing the
    // number here carries through to all four rows.
    metric.Metric = 31000; metric.Name = "Server Is Not Available"; metric.Url = "http://www.vendor.example/"; metric.Category = "Server"; metric.Rank = 50; metric.Type = SPMetricInfo.MetricType.Failure;
    metric.Description = "The SharePoint Server did not respond when requesting performance metrics.";
    metric.NeverTurnOff = true;
    // The info row is written before the tie, message and metadata rows that refer to its number.
    // The metadata row goes through AddSPMetricMetaData_NoUpdate, while this row goes through
    // AddSPMetricInfo.
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(metric);
    // Ties the metric to group 1, the "Server Metrics" group written first in Init_Metric_Groups.
    // DoNotifications and AlertEnabledDefault are both true in the metadata that follows.
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

    //- Message
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage()
        {
        Metric = metric.Metric,
        MessageID = 0, EventID = 0, HeaderTemplate = "Server {0} did not respond", BodyTemplate = "SharePoint Server {0} - did not respond when collection service requested performance metrics.", TodoTemplate = "SharePoint Server {0} - unresponsive"
        });

    //- Metadata
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
        {
        Metric = metric.Metric,
        MinValue = 0, MaxValue = 1, DefaultWarningValue = 1, DefaultCriticalValue = 1,
        DoNotifications = true, DefaultMessageID = 0,
        AlertEnabledDefault = true, WarningEnabled = false, CriticalEnabled = true
        });

    }




/// <summary>
/// Public and static with no instance state, so it can be called without a MetricInit. It copies
/// its four arguments into a new SPMetricInfoExtension as given, with no null or range checks. It
/// then writes the record through RepositoryHelper and returns that same object to the caller.
/// </summary>
public static
SPMetricInfoExtension AddSPMetricInfoExtension(int Metric, string UsedFor, string WMIObjectName, string WMIObjectCounter)
    {
    // A new extension object is built on every call, so two calls with the same arguments produce
    // two separate objects and two separate write calls.
    Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfoExtension ext = new SPMetricInfoExtension();
    ext.Metric = Metric;
    ext.UsedFor = UsedFor;

    ext.WMIObjectName = WMIObjectName;
    ext.WMIObjectCounter = WMIObjectCounter;

    // The write happens before the return. If AddSPMetricInfoExtension throws, the exception
    // propagates and the caller receives no object.
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfoExtension(ext);

    return  ext;
    }





/// <summary>
/// Mirrors Init_Metric_ServerUnavailable for metric 31027, with the same four-row order, the group
/// 1 tie, and MessageID 0 matching DefaultMessageID 0. Only the number, the name and the text
/// differ. The thresholds are identical: a 0..1 range, defaults of 1, and critical-only alerting.
/// </summary>
protected void Init_Metric_MetricUnavailable()
    {
    Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo metric = null;

    metric = new SPMetricInfo();
    // Shares Category "Server", Rank 50 and Type Failure with 31000. Its number is the only thing
    // the following rows use to refer to it.
    metric.Metric = 31027; metric.Name = "Metric Is Not Available"; metric.Url = "http://www.vendor.example/"; metric.Category = "Server"; metric.Rank = 50; metric.Type = SPMetricInfo.MetricType.Failure;
    metric.Description = "The SharePoint Server responded with an error when requesting a specific performance metric.";
    metric.NeverTurnOff = true;
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(metric);
    // Tied to group 1 like 31000, so both availability metrics end up in the same group.
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

    //- Message
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage()
        {
        Metric = metric.Metric,
        MessageID = 0, EventID = 0, HeaderTemplate = "Server {0} responded with an error when requesting a specific performance metric.", BodyTemplate = "SharePoint Server {0} - responded with an error when requesting a specific performance metric", TodoTemplate = "SharePoint Server {0} - error accessing metric."
        });

    //- Metadata
    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
        {
        Metric = metric.Metric,
        MinValue = 0, MaxValue = 1, DefaultWarningValue = 1, DefaultCriticalValue = 1,
        DoNotifications = true, DefaultMessageID = 0,
        AlertEnabledDefault = true, WarningEnabled = false, CriticalEnabled = true
        });
    }
#endregion

    }
}

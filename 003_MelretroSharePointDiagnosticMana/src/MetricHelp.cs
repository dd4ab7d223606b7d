/*
 * Maps numeric metric IDs to help-topic pages and builds a help link for one metric.
 * GetMetricHelpUrl asks GetMetricHelpTopic for a "<categoryFolder>/<metricName>.htm" path from the
 * static metricHelpList table. It then has ReadWebIniSettings read the ONLINE and VERSION keys
 * from WebMetrics.ini in the executing assembly's directory, and fills the {version} and {topic}
 * placeholders of the ONLINE template. When the metric is unknown, either key is missing or empty,
 * or reading the file throws, the fixed default link is returned instead, with an error note
 * appended in the throwing case. The shown methods only read the static table and never change it.
 */
using System.Collections.Generic;
using System;
using BBS.TracerX;
using System.IO;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// Each instance is one row of metricHelpList: a metric ID plus the folder and file-name stem
    /// of its help page, grouped in the table by category folder.
    /// </summary>
    public class MetricHelp
    {
        /// <summary>
        /// Used here only by GetMetricHelpUrl, to record a failure while locating or reading the
        /// ini file.
        /// </summary>
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");
        // Metric help.
        public static MetricHelp[] metricHelpList = 
            {
                new MetricHelp(31032, "CPU", "ProcessPrivilegedTimePercent"),
                new MetricHelp(31031, "CPU", "ProcessTotalPercent"),
                new MetricHelp(31033, "CPU", "ProcessUserTimePercent"),
                new MetricHelp(31004, "CPU", "TotalPrivilegedTimePercent"),
                new MetricHelp(31005, "CPU", "TotalUserTimePercent"),
                new MetricHelp(31003, "CPU", "TotalUsagePercent"),
                new MetricHelp(31030, "CPU", "InterruptsPerSecond"),
                new MetricHelp(31006, "CPU", "QueueLength"),
                new MetricHelp(31236, "CS-ContentDB", "SiteCount"),
                new MetricHelp(31235, "CS-ContentDB", "SiteCountCritical"),
                new MetricHelp(31234, "CS-ContentDB", "SiteCountWarning"),
                new MetricHelp(31242, "CS-DB", "DocExceedsSize"),
                new MetricHelp(31200, "CS-Farm", "CS-LicenseWarning"),
                new MetricHelp(31201, "CS-Farm", "CS-CollectionFailedF"),
                new MetricHelp(31205, "CS-Farm", "NewWebApplicationsF"),
                new MetricHelp(31207, "CS-Farm", "TotalDBSizeF"),
                new MetricHelp(31209, "CS-Farm", "TotalDBGrowthF"),
                new MetricHelp(31208, "CS-Farm", "TotalDocSizeF"),
                new MetricHelp(31210, "CS-Farm", "TotalDocSizeGrowthF"),
                new MetricHelp(31206, "CS-Farm", "TotalWebApplicationsF"),
                new MetricHelp(31241, "CS-List", "TotalDocSizeL"),
                new MetricHelp(31240, "CS-List", "TotalDocCountL"),
                new MetricHelp(31203, "CS-SiteColl", "CS-CollectionFailedSC"),
                new MetricHelp(31231, "CS-SiteColl", "NewDocCountSC"),
                new MetricHelp(31229, "CS-SiteColl", "NewFolderCountSC"),
                new MetricHelp(31227, "CS-SiteColl", "NewLibraryCountSC"),
                new MetricHelp(31225, "CS-SiteColl", "NewListItemCountSC"),
                new MetricHelp(31223, "CS-SiteColl", "NewListCountSC"),
                new MetricHelp(31217, "CS-SiteColl", "NewSiteCountSC"),
                new MetricHelp(31233, "CS-SiteColl", "TotalDBSizeCDB-SC"),
                new MetricHelp(31219, "CS-SiteColl", "TotalDBSizeSC"),
                new MetricHelp(31221, "CS-SiteColl", "TotalDBGrowthSC"),
                new MetricHelp(31220, "CS-SiteColl", "TotalDocSizeSC"),
                new MetricHelp(31222, "CS-SiteColl", "TotalDocSizeGrowthSC"),
                new MetricHelp(31232, "CS-SiteColl", "TotalDocCountSC"),
                new MetricHelp(31230, "CS-SiteColl", "TotalFolderCountSC"),
                new MetricHelp(31228, "CS-SiteColl", "TotalLibraryCountSC"),
                new MetricHelp(31226, "CS-SiteColl", "TotalListItemCountSC"),
                new MetricHelp(31224, "CS-SiteColl", "TotalListCountSC"),
                new MetricHelp(31218, "CS-SiteColl", "TotalSiteCountSC"),
                new MetricHelp(31202, "CS-WebApp", "CS-CollectionFailedWA"),
                new MetricHelp(31211, "CS-WebApp", "NewSiteCollectionCountWA"),
                new MetricHelp(31213, "CS-WebApp", "TotalDBSizeWA"),
                new MetricHelp(31215, "CS-WebApp", "TotalSizeGrowthWA"),
                new MetricHelp(31214, "CS-WebApp", "TotalDocSizeWA"),
                new MetricHelp(31216, "CS-WebApp", "TotalDocSizeGrowthWA"),
                new MetricHelp(31212, "CS-WebApp", "TotalSCCountWA"),
                new MetricHelp(31204, "CS-WebSite", "CS-CollectionFailedWS"),
                new MetricHelp(31239, "CS-WebSite", "TotalDocSizeWS"),
                new MetricHelp(31238, "CS-WebSite", "TotalDocCountWS"),
                new MetricHelp(31237, "CS-WebSite", "TotalLibraryCountWS"),
                new MetricHelp(31008, "Disk", "AvgDiskQueueLength"),
                new MetricHelp(31077, "Disk", "AvgSecondsPerRead"),
                new MetricHelp(31079, "Disk", "AvgSecondsPerTransfer"),
                new MetricHelp(31078, "Disk", "AvgSecondsPerWrite"),
                new MetricHelp(31045, "Disk", "FreePercent"),
                new MetricHelp(31044, "Disk", "FreeSpaceMB"),
                new MetricHelp(31048, "Disk", "IdleTimePercent"),
                new MetricHelp(31009, "Disk", "ReadsPerSecond"),
                new MetricHelp(31043, "Disk", "SizeMB"),
                new MetricHelp(31047, "Disk", "SizeInUseMB"),
                new MetricHelp(31007, "Disk", "DiskTimePercent"),
                new MetricHelp(31046, "Disk", "UsedPercent"),
                new MetricHelp(31010, "Disk", "WritesPerSecond"),
                new MetricHelp(31062, "IIS", "AppPoolRecycles"),
                new MetricHelp(31066, "IIS", "ASPAppRestarts"),
                new MetricHelp(31059, "IIS", "ASPCacheHitPercent"),
                new MetricHelp(31056, "IIS", "ASPCacheHitCount"),
                new MetricHelp(31058, "IIS", "ASPCacheMissPercent"),
                new MetricHelp(31057, "IIS", "ASPCacheMissCount"),
                new MetricHelp(31060, "IIS", "ASPCacheTotalEntries"),
                new MetricHelp(31063, "IIS", "ASPRequestExecutionTime"),
                new MetricHelp(31064, "IIS", "ASPRequestWaitTime"),
                new MetricHelp(31065, "IIS", "ASPRequestsExecuting"),
                new MetricHelp(31061, "IIS", "ASPWorkerRestarts"),
                new MetricHelp(31012, "IIS", "IISCurrentConnectionCount"),
                new MetricHelp(31080, "IIS", "IISMaximumConnectonCount"),
                new MetricHelp(31011, "IIS", "IISRequestsPerSecond"),
                new MetricHelp(31028, "IIS", "IISRequestsQueued"),
                new MetricHelp(31029, "IIS", "IISRequestsRejected"),
                new MetricHelp(31076, "IIS", "IISServicesUnavailable"),
                new MetricHelp(31023, "Memory", "FreePhysicalMemorySize"),
                new MetricHelp(31024, "Memory", "FreeVirtualMemorySize"),
                new MetricHelp(31002, "Memory", "PagesPerSecond"),
                new MetricHelp(31001, "Memory", "MemoryUsagePercent"),
                new MetricHelp(31035, "Memory", "ProcessHandleCount"),
                new MetricHelp(31037, "Memory", "ProcessMemoryUsageSize"),
                new MetricHelp(31039, "Memory", "ProcessPageFaultsPerSecond"),
                new MetricHelp(31040, "Memory", "ProcessPoolNonPagedBytes"),
                new MetricHelp(31034, "Memory", "ProcessThreadCount"),
                new MetricHelp(31036, "Memory", "ProcessWorkingSetSize"),
                new MetricHelp(31026, "Memory", "TotalPhysicalMemorySize"),
                new MetricHelp(31025, "Memory", "TotalVirtualMemorySize"),
                new MetricHelp(31052, "Network", "NetBytesReceivedPerSecond"),
                new MetricHelp(31053, "Network", "NetBytesSentPerSecond"),
                new MetricHelp(31054, "Network", "NetBytesTotalPerSecond"),
                new MetricHelp(31055, "Network", "NetPacketsPerSecond"),
                new MetricHelp(31050, "Network", "RedirectorSessionsCount"),
                new MetricHelp(31051, "Network", "HungRedirectorSessionsCount"),
                new MetricHelp(31022, "Page-Component", "AltAccessMappingMissing"),
                new MetricHelp(31018, "Page-Component", "HTMLControlRenderTime"),
                new MetricHelp(31021, "Page-Component", "SPDMWebPartError"),
                new MetricHelp(31020, "Page-Component", "SPDMWebPartNotInstalled"),
                new MetricHelp(31019, "Page-Component", "PageComponentLoadFailed"),
                new MetricHelp(31015, "Page-Component", "PageRenderTime"),
                new MetricHelp(31016, "Page-Component", "WebControlRenderTime"),
                new MetricHelp(31017, "Page-Component", "WebPartRenderTime"),
                new MetricHelp(31013, "Page-Load", "PageLoadTime"),
                new MetricHelp(31014, "Page-Load", "PageUnavailable"),
                new MetricHelp(31041, "Paging-File", "PagingFileUsagePercent"),
                new MetricHelp(31113, "Paging-File", "PagingFilePeakUsagePercent"),
                new MetricHelp(31042, "Paging-File", "PagingFileSize"),
                new MetricHelp(31038, "Paging-File", "ProcessPageFileSize"),
                new MetricHelp(31027, "Server", "MetricUnavailable"),
                new MetricHelp(31119, "Server", "MissingIISCounters"),
                new MetricHelp(31118, "Server", "MissingSPCounters"),
                new MetricHelp(31120, "Server", "MissingSQLCounters"),
                new MetricHelp(31000, "Server", "ServerUnavailable"),
                new MetricHelp(31104, "SP-Excel-Calc Serv", "ActiveRequestCount"),
                new MetricHelp(31105, "SP-Excel-Calc Serv", "AvgReqProcessTime"),
                new MetricHelp(31106, "SP-Excel-Calc Serv", "AvgSessionTime"),
                new MetricHelp(31108, "SP-Excel-Calc Serv", "RequestsReceivedPerSecond"),
                new MetricHelp(31107, "SP-Excel-Calc Serv", "RequestsErrorsPerSecond"),
                new MetricHelp(31109, "SP-Excel-Calc Serv", "SessionsPerSecond"),
                new MetricHelp(31110, "SP-Excel-Serv", "WFEActiveRequestCount"),
                new MetricHelp(31111, "SP-Excel-Serv", "WFEAvgRequestProcessTime"),
                new MetricHelp(31112, "SP-Excel-Serv", "WFERequestsPerSecond"),
                new MetricHelp(31094, "SP-Search", "BlockedDocumentCount"),
                new MetricHelp(31095, "SP-Search", "IdleThreadCount"),
                new MetricHelp(31096, "SP-Search", "ProcessedDocsPerSecond"),
                new MetricHelp(31097, "SP-Search", "RetriesPerSecond"),
                new MetricHelp(31098, "SP-Search", "WaitingDocCount"),
                new MetricHelp(31099, "SP-Search-Index", "ActiveConnectionCount"),
                new MetricHelp(31100, "SP-Search-Index", "DocumentsFilteredCount"),
                new MetricHelp(31101, "SP-Search-Index", "IndexSizeCount"),
                new MetricHelp(31102, "SP-Search-Index", "QueriesFailedCount"),
                new MetricHelp(31103, "SP-Search-Index", "QueriesSuccessfulCount"),
                new MetricHelp(31073, "SP-Status", "SPServiceStatus"),
                new MetricHelp(31114, "SQL", "TotalActiveTransactionsCount"),
                new MetricHelp(31126, "SQL", "BufferCacheHitPercent"),
                new MetricHelp(31127, "SQL", "CacheHitPercent"),
                new MetricHelp(31115, "SQL", "DataFileTotalSize"),
                new MetricHelp(31086, "SQL", "DefaultFillFactorPercent"),
                new MetricHelp(31093, "SQL", "LatchWaitsPerSecond"),
                new MetricHelp(31090, "SQL", "LockRequestsPerSecond"),
                new MetricHelp(31091, "SQL", "LockWaitsPerSecond"),
                new MetricHelp(31116, "SQL", "LogFilesTotalSize"),
                new MetricHelp(31088, "SQL", "LoginsPerSecond"),
                new MetricHelp(31089, "SQL", "LogoutsPerSecond"),
                new MetricHelp(31123, "SQL", "MaxServerMemorySize"),
                new MetricHelp(31124, "SQL", "MinServerMemorySize"),
                new MetricHelp(31125, "SQL", "PacketSize"),
                new MetricHelp(31092, "SQL", "DeadlocksPerSecond"),
                new MetricHelp(31075, "SQL", "SQLServicesStatus"),
                new MetricHelp(31121, "SQL", "TotalDBCount"),
                new MetricHelp(31117, "SQL", "TotalTransactionsPerSecond"),
                new MetricHelp(31087, "SQL", "UserConnectionCount"),
                new MetricHelp(31081, "SQL-DB", "ActiveTransactionCount"),
                new MetricHelp(31128, "SQL-DB", "AutoCreateStatistics"),
                new MetricHelp(31129, "SQL-DB", "AutoShrinkEnabled"),
                new MetricHelp(31130, "SQL-DB", "AutoUpdateStatistics"),
                new MetricHelp(31082, "SQL-DB", "DataFileSize"),
                new MetricHelp(31132, "SQL-DB", "DBOffline"),
                new MetricHelp(31135, "SQL-DB", "GatherDBFragFailed"),
                new MetricHelp(31131, "SQL-DB", "StandbyMode"),
                new MetricHelp(31083, "SQL-DB", "LogFileSize"),
                new MetricHelp(31134, "SQL-DB", "DBFragmentationPercent"),
                new MetricHelp(31084, "SQL-DB", "TransactionsPerSecond"),
                new MetricHelp(31133, "SQL-DB", "UserAccessSingleUser"),
                new MetricHelp(31067, "Web-Service", "WebSvcBytesReceivedPerSecond"),
                new MetricHelp(31068, "Web-Service", "WebSvcBytesSentPerSecond"),
                new MetricHelp(31069, "Web-Service", "WebSvcTotalBytesPerSecond"),
                new MetricHelp(31070, "Web-Service", "WebSvcConnectAttemptsPerSecond"),
                new MetricHelp(31071, "Web-Service", "WebSvcCurrentConnectionCount"),
                new MetricHelp(31072, "Web-Service", "WebSvcTotalMethodReqCount")
            }; // metricHelpList

        /// <summary>
        /// Metric ID compared for equality against the input of GetMetricHelpTopic, for example
        /// 31003.
        /// </summary>
        private int metric;
        /// <summary>
        /// First segment of the topic path, for example "CPU" for 31003.
        /// </summary>
        private string categoryFolder;
        /// <summary>
        /// File stem of the topic page, for example "TotalUsagePercent", which gives
        /// "CPU/TotalUsagePercent.htm".
        /// </summary>
        private string metricName;

        // Constructors
        public MetricHelp(int _metric, string _categoryFolder, string _metricName)
        {
            // No checks are made; a null folder or name would be concatenated as an empty string
            // when the topic is built.
            metric = _metric;
            categoryFolder = _categoryFolder;
            metricName = _metricName;
        }

        /// <summary>
        /// Returns either a link built from the ini template or the default link below. Topic
        /// lookup never throws, but finding the assembly path or reading the file may, and that is
        /// caught here rather than passed to the caller.
        /// </summary>
        public static string GetMetricHelpUrl(int _inMetric)
        {
            // Default result, returned unchanged unless topic, online and version all end up
            // non-empty.
            string url = "http://www.vendorhelp.example";
            // Looked up before the try block so the topic is available to the error log if reading
            // the file fails.
            string topic = GetMetricHelpTopic(_inMetric);

            // Start empty so the check below sees missing values if an exception occurs before
            // ReadWebIniSettings assigns its out parameters.
            String online = "";
            String version = "";

            string codeBase = "";
            string dir = "";
            string iniPath = "";

            try
            {
                // Get the directory this assembly is running under
                codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                // CodeBase is a file URI; AbsolutePath keeps only the path part, still
                // percent-escaped (a space as %20), and the next line unescapes it so the path
                // matches the file system.
                codeBase = new Uri(codeBase).AbsolutePath;
                codeBase = Uri.UnescapeDataString(codeBase);

                // The ini file is expected beside the executing assembly, not in the process's
                // working directory.
                dir = System.IO.Path.GetDirectoryName(codeBase);

                iniPath = System.IO.Path.Combine(dir, "WebMetrics.ini");
                // Throws if the file is missing or unreadable; the catch below then turns that
                // into the default link.
                ReadWebIniSettings(iniPath, out online, out version);
            }
            catch (Exception ex)
            {
                logX.ErrorFormat("GetMetricHelpUrl Topic:{0} Path: {1} Error: {2}", topic, iniPath, ex.Message);
                // The caller gets the default link followed by a line break and the exception
                // message, not an exception.
                url += "\r\nError accessing Knowledge Base: " + ex.Message;
                // Clearing the topic forces the default branch below even if online and version
                // were already filled before the failure.
                topic = "";
            }
            // All three parts are required; an unknown metric gives an empty topic and so the
            // default link.
            if (topic != "" && online != "" && version != "")
            {
                // Only the text before the first '|' is used as the template; for
                // "A/{version}/{topic}|B" the template becomes "A/{version}/{topic}".
                int pos = online.IndexOf('|');
                if (pos != -1)
                {
                    online = online.Substring(0, pos);
                }
                // Replace substitutes every occurrence; with version "5" and metric 31003 the
                // template above becomes "A/5/CPU/TotalUsagePercent.htm". A template without
                // placeholders is returned as written.
                url = online.Replace("{version}", version);
                url = url.Replace("{topic}", topic);
            }
            return url;
        }

        /// <summary>
        /// Linear scan of metricHelpList; the first entry whose ID matches wins, and an unknown ID
        /// returns "", which GetMetricHelpUrl treats as no topic.
        /// </summary>
        public static string GetMetricHelpTopic(int _inMetric)
        {
            string topic = "";
            foreach (MetricHelp metricHelp in metricHelpList)
            {
                if (metricHelp.metric == _inMetric)
                {
                    // Topic name is <categoryFolder>/<metricName>.htm
                    topic = metricHelp.categoryFolder + "/" + metricHelp.metricName + ".htm";
                    // Stops at the first match, so a later entry with the same ID would never be
                    // used.
                    break;
                }
            }
            return topic;
        }

        /// <summary>
        /// Reads simple key=value lines and keeps only ONLINE and VERSION; any other key or line is
        /// ignored.
        /// </summary>
        private static void ReadWebIniSettings(string inifile, out string online, out string version)
        {
            // Out parameters get "" first so a key absent from the file is reported as empty
            // rather than left unassigned.
            online = "";
            version = "";
            using (StreamReader sr = new StreamReader(inifile))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Blank and whitespace-only lines are skipped.
                    if (line.Trim().Length != 0)
                    {
                        // Tabs anywhere on the line, including inside a value, become spaces
                        // before splitting.
                        line = line.Replace('\t', ' ');
                        // The split is on the first '=' only, so a value that itself contains '='
                        // is kept whole.
                        string[] words = line.Split(new char[] { '=' }, 2);
                        // A line without '=' yields one element and is ignored.
                        if (words.Length > 1)
                        {
                            // The key is trimmed and upper-cased, so "online", " Online " and
                            // "ONLINE" all match; if a key appears twice, the later line
                            // overwrites the earlier value.
                            if (words[0].Trim().ToUpper() == "ONLINE")
                            {
                                online = words[1].Trim();
                            }
                            else if (words[0].Trim().ToUpper() == "VERSION")
                            {
                                version = words[1].Trim();
                            }
                        }
                    }
                    // Reading stops when ReadLine returns null at end of file.
                    line = sr.ReadLine();
                }
                sr.Close();
            }
        }
    }
}

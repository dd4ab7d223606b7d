/*
 * Registers four SharePoint Search performance metrics by filling an SPMetricInfo and passing it,
 * and the rows that go with it, to RepositoryHelper. Each value is read from a WMI
 * formatted-performance class. Every method runs the same sequence: store the metric definition,
 * tie it to groups 1, 13, 20 and 23, add one WMI class and counter pair for each of the version
 * keys "2007", "2010" and "2010F", then add one message-template set and one threshold record. All
 * of these rows are keyed by the id in metric.Metric, which is set once at the top of each method
 * and reused below.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        /// <summary>
        /// Counts blocked documents from the archival plugin class across every instance. The
        /// defaults put the warning level at 1 and the critical level at 5, inside a 0 to 10000000
        /// range.
        /// </summary>
        protected void Init_Metric_SPSearch_BlockedDocs()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            // This explicit id is 31094, and the next three methods use 31095, 31096 and 31097.
            // Every later call reads it through metric.Metric, so changing the number here moves
            // all rows of this metric together.
            metric.Metric = 31094;
            metric.Name = "Blocked Documents (Count)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SharePoint Search";
            metric.Rank = 50;
            metric.Description = "Blocked Documents in the Search process on the SharePoint Server.";
            metric.IsWMICounter = true;
            metric.CounterType = 4260864;
            // The base class and counter are the same pair as the "2007" extension added below.
            // IsDynamicWMI and the named function go with the version-keyed alternatives rather
            // than this pair alone.
            metric.WMIObjectName = "Win32_PerfFormattedData_WSSArpi_SharePointSearchArchivalPlugin";
            metric.WMIObjectCounter = "Blockeddocuments";
            metric.WMIGatherAllInstances = true;
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPSearchVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 13);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);

            // Adds one extension for each version key, each holding a class name and a counter
            // name. For this metric only the class differs between versions; the counter name is
            // the same in all three.
            AddSPMetricInfoExtension(metric.Metric, "2007",
                "Win32_PerfFormattedData_WSSArpi_SharePointSearchArchivalPlugin",
                "Blockeddocuments");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchArchivalPlugin",
                "Blockeddocuments");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchArchivalPlugin",
                "Blockeddocuments");

            // In these templates {0} sits where the server name reads and {1} where the value
            // reads. For a server named SP01 with 3 blocked documents, composite formatting of the
            // body gives "SharePoint Server SP01 - Search Blocked Documents is 3.".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Search Blocked Documents is {1}",
                BodyTemplate = "SharePoint Server {0} - Search Blocked Documents is {1}.",
                TodoTemplate = "SharePoint Search Blocked Documents is {1} on Server {0}",
            });

            // MinValue and MaxValue bound the accepted range to 0 to 10000000. The warning default
            // of 1 is below the critical default of 5, and alerting starts enabled.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 5,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Idle gatherer threads are read from one instance instead of gathering all of them, and
        /// this metric starts with alerting disabled.
        /// </summary>
        protected void Init_Metric_SPSearch_IdleThreads()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31095;
            metric.Name = "Idle Threads (Count)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SharePoint Search";
            metric.Rank = 50;
            metric.Description = "Idle Threads in the Search process on the SharePoint Server.";
            metric.IsWMICounter = true;
            metric.CounterType = 4260864;
            metric.WMIObjectName = "Win32_PerfFormattedData_WSSGTHRSVC_SharePointSearchGatherer";
            metric.WMIObjectCounter = "IdleThreads";
            // Unlike the other three search metrics, WMIGatherAllInstances is false here. The
            // instance fields below then decide which single row is read, and the instance name is
            // overridden to "_Total".
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPSearchVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 13);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);

            AddSPMetricInfoExtension(metric.Metric, "2007",
                "Win32_PerfFormattedData_WSSGTHRSVC_SharePointSearchGatherer",
                "IdleThreads");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchGatherer",
                "IdleThreads");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchGatherer",
                "IdleThreads");
            
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Search Idle Threads  is {1}",
                BodyTemplate = "SharePoint Server {0} - Search Idle Threads is {1}.",
                TodoTemplate = "SharePoint Search Idle Threads is {1} on Server {0}",
            });

            // The defaults put warning at 50 and critical at 100. AlertEnabledDefault is false,
            // the only one of the four search metrics that starts with alerts off.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,                
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 50,
                DefaultCriticalValue = 100,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Reads the rate of processed documents from the gatherer-projects class, gathering all
        /// instances, with warning and critical defaults of 25 and 50.
        /// </summary>
        protected void Init_Metric_SPSearch_ProcessedDocsRate()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31096;
            metric.Name = "Processed Documents per second (Count)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SharePoint Search";
            metric.Rank = 50;
            metric.Description = "Documents Processed per second in the Search process on the SharePoint Server.";
            metric.IsWMICounter = true;
            metric.CounterType = 4260864;
            metric.WMIObjectName = "Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects";
            metric.WMIObjectCounter = "ProcessedDocumentsRate";
            metric.WMIGatherAllInstances = true;
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPSearchVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;
            
            RepositoryHelper.AddSPMetricInfo(metric);
            
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 13);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);

            AddSPMetricInfoExtension(metric.Metric, "2007",
                "Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects",
                "ProcessedDocumentsRate");
            // The counter name changes with the version. "2007" uses ProcessedDocumentsRate, but
            // "2010" and "2010F" use DocumentsProcessedRate, so each extension must carry its own
            // counter name and not only its class.
            AddSPMetricInfoExtension(metric.Metric, "2010",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchGathererProjects",
                "DocumentsProcessedRate");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchGathererProjects",
                "DocumentsProcessedRate");
            
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Search Processed Documents Rate is {1}",
                BodyTemplate = "SharePoint Server {0} - Search processed documents rate is {1}.",
                TodoTemplate = "SharePoint Search Processed Documents Rate is {1} on Server {0}",
            });

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 25,
                DefaultCriticalValue = 50,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Reads retries per second from the same gatherer-projects class as the
        /// processed-documents rate. It registers the same group ties and the same threshold
        /// defaults.
        /// </summary>
        protected void Init_Metric_SPSearch_RetriesPerSec()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31097;
            metric.Name = "Retries per second (Count)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SharePoint Search";
            metric.Rank = 50;
            metric.Description = "Retries per second in the Search process on the SharePoint Server.";
            metric.IsWMICounter = true;
            metric.CounterType = 4260864;
            metric.WMIObjectName = "Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects";
            metric.WMIObjectCounter = "RetriesRate";
            metric.WMIGatherAllInstances = true;
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPSearchVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 13);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);

            // RetriesRate is the counter name under all three version keys, and only the class
            // name differs between them.
            AddSPMetricInfoExtension(metric.Metric, "2007",
                "Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects",
                "RetriesRate");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchGathererProjects",
                "RetriesRate");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchGathererProjects",
                "RetriesRate");
            
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Search Retries Rate is {1}",
                BodyTemplate = "SharePoint Server {0} - Search retries rate is {1}.",
                TodoTemplate = "SharePoint Search Retries Rate is {1} on Server {0}",
            });

            // These defaults match the processed-documents rate: range 0 to 10000000, warning 25,
            // critical 50, and alerting enabled.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 25,
                DefaultCriticalValue = 50,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }
    }
}

/*
 * Registers counter metrics in the repository. Each Init_Metric_* method here, except the miss
 * ratio, hands fixed names, a WMI class and counter, groups, templates and thresholds to
 * AddCounterMetric. That helper writes the metric row, its group ties, ASP.NET version extensions
 * when the class is the raw ASP.NET one, a message row and default metadata, in that order. The
 * miss ratio builds its rows by hand as a calculated metric with no WMI fields. The group arrays,
 * the aspNetClasses table and the constants are shared by all calls and only read. A null instance
 * selects per-database collection, and any other instance selects one fixed instance.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    /// <summary>
    /// The ASP.NET, application pool, web service and per-database SQL counters that InitDBInfo
    /// registers, written like their neighbours in MetricInit.NetworkAndIIS and .SQLPerformance:
    /// the metric row, its group ties, its message and its default thresholds.
    /// </summary>
    public partial class MetricInit
    {
        // IIS and ASP.NET metrics go to the default, IIS, web server area and IIS button groups;
        // web service metrics to the web services button; SQL database metrics to the SQL ones.
        private static readonly int[] iisGroups = { CoreGlobals.Metric_Group_Server, CoreGlobals.Metric_Group_ServerIIS, CoreGlobals.Metric_Group_UIArea_Web, CoreGlobals.Metric_Group_UIButton_IIS };
        private static readonly int[] webServiceGroups = { CoreGlobals.Metric_Group_Server, CoreGlobals.Metric_Group_ServerIIS, CoreGlobals.Metric_Group_UIArea_Web, CoreGlobals.Metric_Group_UIButton_WebServices };
        private static readonly int[] sqlGroups = { CoreGlobals.Metric_Group_Server, CoreGlobals.Metric_Group_ServerSQL, CoreGlobals.Metric_Group_UIArea_SQL, CoreGlobals.Metric_Group_UIButton_SQL };

        // The ASP.NET counter classes of each framework version and bitness, as for 31028.
        private static readonly string[,] aspNetClasses =
        {
            { "IISPlain", "Win32_PerfRawData_ASPNET_ASPNET" },
            { "IIS2.0", "Win32_PerfRawData_ASPNET2050727_ASPNETv2050727" },
            { "IIS4.0", "Win32_PerfRawData_ASPNET4030319_ASPNETv4030319" },
            { "IISPlain 64", "Win32_PerfRawData_ASPNET_64_ASPNET" },
            { "IIS2.0 64", "Win32_PerfRawData_ASPNET_64_2050727_ASPNETv2050727" },
            { "IIS4.0 64", "Win32_PerfRawData_ASPNET_64_4030319_ASPNETv4030319" }
        };

        /// <summary>
        /// Registers one counter metric. A wmiClass containing "ASPNET_ASPNET" gets the ASP.NET
        /// version extensions and is resolved at run time by the IIS version.
        /// </summary>
        private static void AddCounterMetric(int metric, string name, string category, string description,
            string wmiClass, string counter, uint counterType, string instance, int[] groups,
            string header, string body, int warning, int critical, int max, bool alertEnabled, bool upperLimit = true)
        {
            // Every counter fills the same field set. Rank 50 and zero decimal places are fixed
            // here, so a counter that needs other values needs its own code, as the miss ratio has
            // for one decimal place.
            SPMetricInfo info = new SPMetricInfo();
            info.Metric = metric;
            info.Name = name;
            info.Url = "http://www.vendor.example/";
            info.Category = category;
            info.Rank = 50;
            info.Description = description;
            info.IsWMICounter = true;
            info.CounterType = counterType;
            info.WMIObjectName = wmiClass;
            info.WMIObjectCounter = counter;
            info.DisplayDecimalPlaces = 0;
            // Among the calls below, only the two SQL database metrics pass null. Every other call
            // passes an instance name, so only the database counters take this branch.
            if (instance == null)
            {
                // One value per database, the "_Total" row left out.
                info.WMIGatherAllInstances = true;
                // Excluding the aggregate row keeps every stored value tied to one database, which
                // the database slot {2} in the SQL templates is filled with.
                info.WMIObjectInstanceExclude = "_Total";
                info.IsDynamicWMI = true;
                // The function name and the "^" pattern are only stored as strings; this method
                // neither calls nor applies them.
                info.DynamicWMIFunction = "GetSQLServerInstances";
                info.WMIInstanceNameRegEx = "^";
            }
            else
            {
                info.WMIGatherAllInstances = false;
                info.WMIObjectInstance = instance;
            }
            // This is an exact string match, so the formatted ASPNETApplications class used by the
            // cache and requests-executing metrics does not match. Those metrics get no extensions
            // and no IIS-version function.
            bool aspNet = wmiClass == "Win32_PerfRawData_ASPNET_ASPNET";
            if (aspNet)
            {
                // This runs after the instance branch, so for the raw ASP.NET class these values
                // replace the instance and any dynamic settings chosen above. The shown ASP.NET
                // callers never pass null, so the two dynamic functions never compete.
                info.WMIInstanceNameOverride = "_Total";
                info.IsDynamicWMI = true;
                info.DynamicWMIFunction = "UseIISVersionToDetermineWMI";
            }
            // The metric row goes in before its ties, extensions, message and metadata, which all
            // refer back to it by info.Metric.
            RepositoryHelper.AddSPMetricInfo(info);

            // Adds one tie per constant in the array passed in, which is four ties for each of the
            // shown group arrays.
            foreach (int group in groups)
                RepositoryHelper.AddSPMetricGroupTie(info.Metric, group);

            if (aspNet)
            {
                // The table has six rows, so each raw ASP.NET metric gets six extensions that pair
                // a version label with its class and reuse this metric's counter. For
                // WorkerProcessRestarts, the second row gives "IIS2.0",
                // "Win32_PerfRawData_ASPNET2050727_ASPNETv2050727" and "WorkerProcessRestarts".
                for (int i = 0; i < aspNetClasses.GetLength(0); i++)
                    AddSPMetricInfoExtension(info.Metric, aspNetClasses[i, 0], aspNetClasses[i, 1], counter);
            }

            // MessageID and EventID are zero for every metric. The to-do text is the header with a
            // server slot added, so "ASP.NET Cache Hits is {1}" becomes "ASP.NET Cache Hits is {1}
            // on {0}".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage()
            {
                Metric = info.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = header,
                BodyTemplate = body,
                TodoTemplate = header + " on {0}"
            });

            // MinValue is always 0 and MaxValue is the caller's max. DoNotifications and
            // AlertEnabledDefault both take alertEnabled, so a metric either notifies and alerts
            // by default or does neither. upperLimit defaults to true, and only the hit ratio
            // passes false.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = info.Metric,
                MinValue = 0,
                MaxValue = max,
                DefaultWarningValue = warning,
                DefaultCriticalValue = critical,
                ThresholdIsUpperLimit = upperLimit,
                DoNotifications = alertEnabled,
                DefaultMessageID = 0,
                AlertEnabledDefault = alertEnabled
            });
        }

        // ASP.NET application cache, read for all applications together.
        private const string AspNetApplications = "Win32_PerfFormattedData_ASPNET_ASPNETApplications";
        /// <summary>
        /// This is the instance name for the ASP.NET applications class; the application pool and
        /// web service classes are read at "_Total" instead.
        /// </summary>
        private const string AllApplications = "__Total__";
        private const string AspNet = "Win32_PerfRawData_ASPNET_ASPNET";
        /// <summary>
        /// Passed as the counter type. In every call below, Formatted goes with a PerfFormattedData
        /// class and RawCount with the raw ASP.NET class.
        /// </summary>
        private const uint Formatted = 4260864;
        private const uint RawCount = 65536;

        /// <summary>
        /// Warning 100000000 and critical 1000000000 within a 2000000000 maximum, with alerts off;
        /// the misses metric and the total method requests metric repeat these values.
        /// </summary>
        protected void Init_Metric_IISASPCacheHits()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASPCacheHits, "ASP.NET Cache Hits (Count)", "IIS",
                "Total number of hits in the ASP.NET cache of the applications on the SharePoint web front end.",
                AspNetApplications, "CacheTotalHits", Formatted, AllApplications, iisGroups,
                "ASP.NET Cache Hits is {1}", "SharePoint Server {0} - The ASP.NET cache hits count is {1}.",
                100000000, 1000000000, 2000000000, false);
        }

        protected void Init_Metric_IISASPCacheMisses()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASPCacheMisses, "ASP.NET Cache Misses (Count)", "IIS",
                "Total number of misses in the ASP.NET cache of the applications on the SharePoint web front end.",
                AspNetApplications, "CacheTotalMisses", Formatted, AllApplications, iisGroups,
                "ASP.NET Cache Misses is {1}", "SharePoint Server {0} - The ASP.NET cache misses count is {1}.",
                100000000, 1000000000, 2000000000, false);
        }

        /// <summary>
        /// The miss ratio is the complement of the hit ratio (31059), calculated, not collected.
        /// </summary>
        protected void Init_Metric_IISASPCacheMissRatio()
        {
            // Built by hand rather than through AddCounterMetric. No WMI class, counter, instance,
            // extensions or ThresholdIsUpperLimit are set, and the value is taken from the hit
            // ratio metric named in CalculationMetric1.
            SPMetricInfo info = new SPMetricInfo();
            info.Metric = CoreGlobals.Metric_IISASPCacheMissRatio;
            info.Name = "ASP.NET Cache Miss Ratio (Percent)";
            info.Url = "http://www.vendor.example/";
            info.Category = "IIS";
            info.Rank = 50;
            info.Description = "Percentage of ASP.NET cache requests of the applications on the SharePoint web front end that missed the cache.";
            info.IsCalculatedValue = true;
            info.CalculationType = SPMetricInfo.CALCULATION_INVERSE_PERCENT;
            info.CalculationMetric1 = CoreGlobals.Metric_IISASPCacheHitRatio;
            // One decimal place, where every counter metric gets none.
            info.DisplayDecimalPlaces = 1;
            RepositoryHelper.AddSPMetricInfo(info);
            foreach (int group in iisGroups)
                RepositoryHelper.AddSPMetricGroupTie(info.Metric, group);
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage()
            {
                Metric = info.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "ASP.NET Cache Miss Ratio is {1}%",
                BodyTemplate = "SharePoint Server {0} - The ASP.NET cache miss ratio is {1}%.",
                TodoTemplate = "ASP.NET Cache Miss Ratio is {1}% on {0}"
            });
            // Warning 50 and critical 80 on a 0 to 100 range, with notifications and default
            // alerts off. ThresholdIsUpperLimit is left unset here.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = info.Metric,
                MinValue = 0,
                MaxValue = 100,
                DefaultWarningValue = 50,
                DefaultCriticalValue = 80,
                DoNotifications = false,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Passes warning 50 and critical 20 with upperLimit false, so the warning value lies above
        /// the critical one, which is the reverse of every other call here. The miss ratio above is
        /// calculated from this metric.
        /// </summary>
        protected void Init_Metric_IISASPCacheHitRatio()
        {
            // A low hit ratio is the problem, so the thresholds are lower limits.
            AddCounterMetric(CoreGlobals.Metric_IISASPCacheHitRatio, "ASP.NET Cache Hit Ratio (Percent)", "IIS",
                "Percentage of ASP.NET cache requests of the applications on the SharePoint web front end that hit the cache.",
                AspNetApplications, "CacheTotalHitRatio", Formatted, AllApplications, iisGroups,
                "ASP.NET Cache Hit Ratio is {1}%", "SharePoint Server {0} - The ASP.NET cache hit ratio is {1}%.",
                50, 20, 100, false, false);
        }

        protected void Init_Metric_IISASPCacheTotalEntries()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASPCacheTotalEntries, "ASP.NET Cache Total Entries (Count)", "IIS",
                "Number of entries in the ASP.NET cache of the applications on the SharePoint web front end.",
                AspNetApplications, "CacheTotalEntries", Formatted, AllApplications, iisGroups,
                "ASP.NET Cache Total Entries is {1}", "SharePoint Server {0} - The ASP.NET cache holds {1} entries.",
                100000, 500000, 10000000, false);
        }

        /// <summary>
        /// Uses the raw ASP.NET class, so AddCounterMetric also sets the _Total override, marks the
        /// metric dynamic and adds the six version extensions. The request execution time, request
        /// wait time and application restarts metrics take the same path.
        /// </summary>
        protected void Init_Metric_IISASPWorkerProcessRestarts()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASPWorkerProcessRestarts, "ASP.NET Worker Process Restarts (Count)", "IIS",
                "Number of times the ASP.NET worker process has restarted on the SharePoint web front end.",
                AspNet, "WorkerProcessRestarts", RawCount, "", iisGroups,
                "ASP.NET Worker Process Restarts is {1}", "SharePoint Server {0} - The ASP.NET worker process has restarted {1} times.",
                5, 20, 1000, true);
        }

        /// <summary>
        /// This is the only metric on the application pool class; it is read at its _Total instance
        /// with alerts on.
        /// </summary>
        protected void Init_Metric_APPPoolRecycles()
        {
            AddCounterMetric(CoreGlobals.Metric_APPPoolRecycles, "Application Pool Recycles (Count)", "IIS",
                "Number of times the IIS application pools have been recycled on the SharePoint web front end.",
                "Win32_PerfFormattedData_APPPOOLCountersProvider_APPPOOLWAS", "TotalApplicationPoolRecycles", Formatted, "_Total", iisGroups,
                "Application Pool Recycles is {1}", "SharePoint Server {0} - The IIS application pools have been recycled {1} times.",
                10, 50, 1000, true);
        }

        protected void Init_Metric_IISASP_RequestExecutionTime()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASP_RequestExecutionTime, "ASP.NET Request Execution Time (ms)", "IIS",
                "Time in milliseconds that the most recent ASP.NET request took to execute on the SharePoint web front end.",
                AspNet, "RequestExecutionTime", RawCount, "", iisGroups,
                "ASP.NET Request Execution Time is {1} ms", "SharePoint Server {0} - The last ASP.NET request took {1} ms to execute.",
                5000, 15000, 600000, true);
        }

        protected void Init_Metric_IISASP_RequestWaitTime()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASP_RequestWaitTime, "ASP.NET Request Wait Time (ms)", "IIS",
                "Time in milliseconds that the most recent ASP.NET request waited in the queue on the SharePoint web front end.",
                AspNet, "RequestWaitTime", RawCount, "", iisGroups,
                "ASP.NET Request Wait Time is {1} ms", "SharePoint Server {0} - The last ASP.NET request waited {1} ms in the queue.",
                1000, 5000, 600000, true);
        }

        /// <summary>
        /// Uses the formatted applications class, not the raw one, so unlike the request time
        /// metrics it gets no version extensions and keeps its fixed instance.
        /// </summary>
        protected void Init_Metric_IISASP_RequestsExecuting()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASP_RequestsExecuting, "ASP.NET Requests Executing (Count)", "IIS",
                "Number of ASP.NET requests executing on the SharePoint web front end.",
                AspNetApplications, "RequestsExecuting", Formatted, AllApplications, iisGroups,
                "ASP.NET Requests Executing is {1}", "SharePoint Server {0} - {1} ASP.NET requests are executing.",
                50, 200, 10000, true);
        }

        protected void Init_Metric_IISASP_ApplicationRestarts()
        {
            AddCounterMetric(CoreGlobals.Metric_IISASP_ApplicationRestarts, "ASP.NET Application Restarts (Count)", "IIS",
                "Number of times the ASP.NET applications have restarted on the SharePoint web front end.",
                AspNet, "ApplicationRestarts", RawCount, "", iisGroups,
                "ASP.NET Application Restarts is {1}", "SharePoint Server {0} - The ASP.NET applications have restarted {1} times.",
                10, 50, 1000, true);
        }

        /// <summary>
        /// Shared by the six web service metrics below, each read at _Total, tied to
        /// webServiceGroups and registered with alerts off.
        /// </summary>
        private const string WebService = "Win32_PerfFormattedData_W3SVC_WebService";

        protected void Init_Metric_WebService_BytesReceivedPersec()
        {
            AddCounterMetric(CoreGlobals.Metric_WebService_BytesReceivedPersec, "Web Service Bytes Received/sec", "IIS",
                "Bytes per second the IIS web service receives on the SharePoint web front end.",
                WebService, "BytesReceivedPersec", Formatted, "_Total", webServiceGroups,
                "Web Service Bytes Received is {1}/s", "SharePoint Server {0} - The IIS web service receives {1} bytes per second.",
                10000000, 50000000, 1000000000, false);
        }

        protected void Init_Metric_WebService_BytesSentPersec()
        {
            AddCounterMetric(CoreGlobals.Metric_WebService_BytesSentPersec, "Web Service Bytes Sent/sec", "IIS",
                "Bytes per second the IIS web service sends on the SharePoint web front end.",
                WebService, "BytesSentPersec", Formatted, "_Total", webServiceGroups,
                "Web Service Bytes Sent is {1}/s", "SharePoint Server {0} - The IIS web service sends {1} bytes per second.",
                10000000, 50000000, 1000000000, false);
        }

        protected void Init_Metric_WebService_BytesTotalPersec()
        {
            AddCounterMetric(CoreGlobals.Metric_WebService_BytesTotalPersec, "Web Service Bytes Total/sec", "IIS",
                "Bytes per second the IIS web service sends and receives on the SharePoint web front end.",
                WebService, "BytesTotalPersec", Formatted, "_Total", webServiceGroups,
                "Web Service Bytes Total is {1}/s", "SharePoint Server {0} - The IIS web service transfers {1} bytes per second.",
                20000000, 100000000, 1000000000, false);
        }

        protected void Init_Metric_WebService_ConnectionAttemptsPersec()
        {
            AddCounterMetric(CoreGlobals.Metric_WebService_ConnectionAttemptsPersec, "Web Service Connection Attempts/sec", "IIS",
                "Connections per second attempted to the IIS web service on the SharePoint web front end.",
                WebService, "ConnectionAttemptsPersec", Formatted, "_Total", webServiceGroups,
                "Web Service Connection Attempts is {1}/s", "SharePoint Server {0} - {1} connections per second are attempted to the IIS web service.",
                500, 2000, 100000, false);
        }

        /// <summary>
        /// It has the smallest maximum of the six web service metrics, 10000, with warning 1500 and
        /// critical 5000 inside it.
        /// </summary>
        protected void Init_Metric_WebService_CurrentConnections()
        {
            AddCounterMetric(CoreGlobals.Metric_WebService_CurrentConnections, "Web Service Current Connections (Count)", "IIS",
                "Connections the IIS web service holds open on the SharePoint web front end.",
                WebService, "CurrentConnections", Formatted, "_Total", webServiceGroups,
                "Web Service Current Connections is {1}", "SharePoint Server {0} - The IIS web service has {1} connections open.",
                1500, 5000, 10000, false);
        }

        protected void Init_Metric_WebService_TotalMethodRequests()
        {
            AddCounterMetric(CoreGlobals.Metric_WebService_TotalMethodRequests, "Web Service Total Method Requests (Count)", "IIS",
                "Requests the IIS web service has served since it started on the SharePoint web front end.",
                WebService, "TotalMethodRequests", Formatted, "_Total", webServiceGroups,
                "Web Service Total Method Requests is {1}", "SharePoint Server {0} - The IIS web service has served {1} requests.",
                100000000, 1000000000, 2000000000, false);
        }

        /// <summary>
        /// The null instance sends this metric through the per-database branch, so one value is
        /// kept per database, and {2} in its templates stands where the database name reads.
        /// </summary>
        protected void Init_Metric_SQL_ActiveTransactions()
        {
            AddCounterMetric(CoreGlobals.Metric_SQL_ActiveTransactions, "Active Transactions (Count)", "SQL Server Database",
                "Number of active transactions for a SQL Server database on the SharePoint Server.",
                "Win32_PerfFormattedData_?Databases", "ActiveTransactions", Formatted, null, sqlGroups,
                "SQL Active Transactions is {1} for Database {2}", "SharePoint Server {0} - SQL Server database {2} Active Transactions count is {1}.",
                1000, 5000, 10000000, true);
        }

        /// <summary>
        /// Takes the same per-database path as active transactions, but its values are in KB and
        /// its alerts are off.
        /// </summary>
        protected void Init_Metric_SQL_DataFilesSize()
        {
            AddCounterMetric(CoreGlobals.Metric_SQL_DataFilesSize, "Data Files Size (KB)", "SQL Server Database",
                "Size of the data files for a SQL Server database on the SharePoint Server.",
                "Win32_PerfFormattedData_?Databases", "DataFilesSizeKB", Formatted, null, sqlGroups,
                "SQL Data Files Size is {1} KB for Database {2}", "SharePoint Server {0} - SQL Server database {2} Data Files Size is {1} KB.",
                1000000, 5000000, 10000000, false);
        }
    }
}

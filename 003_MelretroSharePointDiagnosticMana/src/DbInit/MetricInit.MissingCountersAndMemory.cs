/*
 * Registers eleven server health metrics by filling in a record for each and handing it to
 * RepositoryHelper. Three of them flag missing WMI counter sets, and eight track memory and
 * paging-file figures. Each method runs the same steps: build an SPMetricInfo with a fixed numeric
 * Metric ID and pass it to AddSPMetricInfo, tie that ID to several group numbers, add one message
 * record with header, body and to-do templates, then add threshold metadata through
 * AddSPMetricMetaData_NoUpdate. The Metric ID is the only link between these calls, so every
 * record a method writes reuses spMetricInfo.Metric rather than repeating the literal. The
 * memory-usage metric is computed from other metric IDs instead of read, and its first input is
 * the free-physical-memory ID registered further down.
 */
using System;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {        
        /// <summary>
        /// Sets up the flag raised when a server lacks the WMI counters the SharePoint metrics
        /// depend on. Unlike the IIS and SQL variants below, it stores alerting, warning and
        /// critical all switched off by default.
        /// </summary>
        protected void Init_Metric_MissingSPCounters()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            // This ID keys every later call in this method. The eleven IDs set in this file are
            // all distinct, and the three missing-counter metrics take the consecutive values
            // 31118, 31119 and 31120.
            spMetricInfo.Metric = 31118;
            spMetricInfo.Name = "Missing SharePoint Counters";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Server";
            spMetricInfo.Rank = 50;
            // Only the three missing-counter metrics set Type to Failure. The memory and paging
            // metrics leave Type at whatever SPMetricInfo gives it by default.
            spMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            spMetricInfo.Description = "The SharePoint Server WMI counters required for SharePoint metrics were missing.";
            // Every metric in this file sets NeverTurnOff to true.
            spMetricInfo.NeverTurnOff = true;

            // The info record is passed first, so the ties, message and metadata that follow all
            // refer to an ID already handed to the repository.
            RepositoryHelper.AddSPMetricInfo(spMetricInfo);            
            
            // Each tie pairs this metric's ID with one group number, so a metric can sit in
            // several groups; here it has four. Group 1 is tied to every metric in this file.
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 13);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 23);

            // MessageID 0 here matches DefaultMessageID 0 in the metadata below, and it is the
            // only message the method adds. All three templates use only {0}, placed after
            // "Server", and have no {1} value slot because the metric is a two-state flag.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Server {0} is missing WMI counters for SharePoint metrics.",
                BodyTemplate = "SharePoint Server {0} is missing WMI counters for SharePoint metrics.",
                TodoTemplate = "SharePoint Server {0} is missing WMI counters for SharePoint metrics." });

            // A range of 0 to 1 with warning and critical both at 1 makes the value a two-state
            // flag: reaching 1 meets both thresholds at once.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = spMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false,
                WarningEnabled = false,
                CriticalEnabled = false
            });
        }

        /// <summary>
        /// Follows the same shape as the SharePoint variant, but ties to five groups and turns
        /// alerting and the critical level on by default while warning stays off. Warning and
        /// critical share the value 1, so with these defaults the value 1 meets only the enabled
        /// critical level.
        /// </summary>
        protected void Init_Metric_MissingIISCounters()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31119;
            spMetricInfo.Name = "Missing IIS Counters";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Server";
            spMetricInfo.Rank = 50;
            spMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            spMetricInfo.Description = "The SharePoint Server WMI counters required for monitoring IIS, ASP and Web Services were missing.";
            spMetricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            // The IIS flag has its own group set (1, 8, 18, 25, 26), which differs from the
            // SharePoint and SQL flags except for group 1.
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 8);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 18);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 25);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 26);
            
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Server {0} is missing WMI counters for IIS/ASP metrics.",
                BodyTemplate = "SharePoint Server {0} is missing WMI counters for IIS/ASP metrics.",
                TodoTemplate = "SharePoint Server {0} is missing WMI counters for IIS/ASP metrics." });

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = spMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true,
                WarningEnabled = false,
                CriticalEnabled = true
            });
        }
        /// <summary>
        /// Uses the same alert defaults as the IIS variant (alerts and critical on, warning off).
        /// It differs only in ID, groups and message text.
        /// </summary>
        protected void Init_Metric_MissingSQLCounters()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31120;
            spMetricInfo.Name = "Missing SQL Counters";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Server";
            spMetricInfo.Rank = 50;
            spMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            spMetricInfo.Description = "The SharePoint Server SQL Server WMI counters required for monitoring were missing.";
            spMetricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 22);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Server {0} is missing WMI counters for SQL Server metrics.",
                BodyTemplate = "SharePoint Server {0} is missing WMI counters for SQL Server metrics.",
                TodoTemplate = "SharePoint Server {0} is missing WMI counters for SQL Server metrics." });

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = spMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true,
                WarningEnabled = false,
                CriticalEnabled = true
            });
        }
        /// <summary>
        /// Defines memory use as a derived value. IsCalculatedValue marks it as computed from the
        /// two metric IDs below rather than read from WMI, which is why it sets no WMI class or
        /// property.
        /// </summary>
        protected void Init_Metric_OSMemoryUsage()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31001;
            spMetricInfo.Name = "Memory Usage (Percent)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Memory";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Percentage of total memory used on the SharePoint server.";
            spMetricInfo.NeverTurnOff = true;
            spMetricInfo.IsCalculatedValue = true;
            spMetricInfo.CounterType = 65536u;
            // CalculationType picks how the two input metrics combine, and its value is used as
            // given. The first input, 31023, is the metric that Init_Metric_FreePhysicalMemory
            // registers, so changing that ID means changing it in both places.
            spMetricInfo.CalculationType = 1;
            spMetricInfo.CalculationMetric1 = 31023;
            spMetricInfo.CalculationMetric2 = 31026;
            

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            // These templates use {0} for the server and {1} for the value. For example, filling
            // them with a server named SRV01 and the value 82 gives the header "Memory used is
            // 82%" and the to-do text "Memory used is 82% on SRV01".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Memory used is {1}%",
                BodyTemplate = "SharePoint Server {0} - The operating system has {1}% of memory in use.",
                TodoTemplate = "Memory used is {1}% on {0}" });

            // Thresholds rise with the value on a 0–100 scale: warning at 75 and critical at 90,
            // so a reading of 82 is past warning but short of critical. WarningEnabled and
            // CriticalEnabled are not set here, so they keep SPMetricMetaData's defaults.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 100, 
                DefaultWarningValue = 75, DefaultCriticalValue = 90, DoNotifications = 
                true, DefaultMessageID = 0, AlertEnabledDefault = true });
        }
        /// <summary>
        /// Reads the paging rate from a raw performance class. Raw WMI performance data holds an
        /// uncooked running count for rate counters, so turning it into a per-second figure takes
        /// two samples and the counter type.
        /// </summary>
        protected void Init_Metric_OSPaging()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31002;
            spMetricInfo.Name = "Memory Pages Per Second (Count)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Memory";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Page fault rate for all processes on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 272696320u;
            spMetricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_Memory";
            spMetricInfo.WMIObjectCounter = "PagesPersec";
            // The memory performance class has a single object rather than named instances.
            // Gathering all instances is therefore off, and the one value is reported under the
            // override name _Total.
            spMetricInfo.WMIGatherAllInstances = false;
            spMetricInfo.WMIObjectInstance = "";
            spMetricInfo.WMIInstanceNameOverride = "_Total";
            spMetricInfo.NeverTurnOff = true; 

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Memory paging is {1} pages/second",
                BodyTemplate = "SharePoint Server {0} - The operating system is paging at {1} pages/second.",
                TodoTemplate = "Memory paging is {1} pages/second on {0}" });

            // The scale runs from 0 to 10000 pages/second, with critical (1000) set ten times
            // higher than warning (100).
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 10000, 
                DefaultWarningValue = 100, DefaultCriticalValue = 1000, DoNotifications = true, 
                DefaultMessageID = 0, AlertEnabledDefault = true });
        }
        /// <summary>
        /// Reads from a formatted class, which returns values already computed, so no second sample
        /// is needed for a percentage. Every paging-file instance is gathered, so each page file
        /// yields its own reading, named in the templates through {2}.
        /// </summary>
        protected void Init_Metric_PagingFile_PercentUsage()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31041;
            spMetricInfo.Name = "Paging File Percent Usage (Percent)";
            spMetricInfo.Url = "http://www.vendor.example/";
            // The four paging-file metrics share the Category "Paging File", apart from the
            // "Memory" category used by the other operating-system metrics here.
            spMetricInfo.Category = "Paging File";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Paging File usage on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 4260864u;
            spMetricInfo.WMIObjectName = "Win32_PerfFormattedData_PerfOS_PagingFile";
            spMetricInfo.WMIObjectCounter = "PercentUsage";
            spMetricInfo.WMIGatherAllInstances = true;
            spMetricInfo.WMIObjectInstance = "";
            // The pattern is anchored at the start and matches the four literal characters
            // backslash, ?, ?, backslash. With an empty replacement, an instance name such as
            // \??\C:\pagefile.sys would come out as C:\pagefile.sys. The same pattern is repeated
            // in the other two paging-file metrics, so all three report matching names.
            spMetricInfo.WMIInstanceNameRegEx = @"^\\\?\?\\";
            spMetricInfo.WMIInstanceNameRegExReplaceWith = "";
            spMetricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            // {2} carries the instance name. A page file at 40% named C:\pagefile.sys would give
            // the header "PageFile Usage is 40% for C:\pagefile.sys".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0, 
                HeaderTemplate = "PageFile Usage is {1}% for {2}",
                BodyTemplate = "SharePoint Server {0} - The operating system page file usage is {1}% for {2}.",
                TodoTemplate = "PageFile Usage is {1}% for {2} on {0}" });

            // Warning at 50 and critical at 90 on a 0–100 scale. This is a lower warning level
            // than the peak metric below uses.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 100, 
                DefaultWarningValue = 50, DefaultCriticalValue = 90, DoNotifications = true, 
                DefaultMessageID = 0, AlertEnabledDefault = true });
        }
        /// <summary>
        /// Uses the same class, instance gathering and name cleanup as the current-usage metric,
        /// but reads the peak property. It is stored with a higher warning level of 80 and with
        /// AlertEnabledDefault false.
        /// </summary>
        protected void Init_Metric_PagingFile_PercentUsagePeak()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31113;
            spMetricInfo.Name = "Paging File Percent Usage Peak (Percent)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Paging File";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Paging File Peak usage on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 4260864u;
            spMetricInfo.WMIObjectName = "Win32_PerfFormattedData_PerfOS_PagingFile";
            spMetricInfo.WMIObjectCounter = "PercentUsagePeak";
            spMetricInfo.WMIGatherAllInstances = true;
            spMetricInfo.WMIObjectInstance = "";
            spMetricInfo.WMIInstanceNameRegEx = @"^\\\?\?\\";
            spMetricInfo.WMIInstanceNameRegExReplaceWith = "";
            spMetricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "PageFile Usage Peak is {1}% for {2}",
                BodyTemplate = "SharePoint Server {0} - The operating system page file usage peak is {1}% for {2}.",
                TodoTemplate = "PageFile Usage Peak is {1}% for {2} on {0}" });

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 100, 
                DefaultWarningValue = 80, DefaultCriticalValue = 90, DoNotifications = true, 
                DefaultMessageID = 0, AlertEnabledDefault = false });
        }
        /// <summary>
        /// Reports page-file size from the raw class's PercentUsage_Base property, which is the
        /// denominator paired with PercentUsage in raw performance data, rather than a percentage.
        /// DisplayDecimalPlaces 0 shows the figure as a whole number.
        /// </summary>
        protected void Init_Metric_PagingFile_Bytes()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31042;
            spMetricInfo.Name = "Paging File Size (KB)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Paging File";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Paging File size on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 1073939459u;
            spMetricInfo.DisplayDecimalPlaces = 0;
            spMetricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_PagingFile";
            // This counter comes from the raw class, while the two percentage metrics above read
            // the formatted class. The instance gathering and regex cleanup are still identical,
            // so each page file's readings share one name across the three metrics.
            spMetricInfo.WMIObjectCounter = "PercentUsage_Base";
            spMetricInfo.WMIGatherAllInstances = true;
            spMetricInfo.WMIObjectInstance = "";
            spMetricInfo.WMIInstanceNameRegEx = @"^\\\?\?\\";
            spMetricInfo.WMIInstanceNameRegExReplaceWith = "";
            spMetricInfo.NeverTurnOff = true; 

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "PageFile Size is {1} KB for {2}",
                BodyTemplate = "SharePoint Server {0} - The page file size is {1} KB for {2}.",
                TodoTemplate = "PageFile Size is {1} KB for {2} on {0}" });

            // DoNotifications and AlertEnabledDefault are both false, so this metric is stored
            // with notifications off. The 64000000 ceiling and the 10000000 and 20000000 levels
            // are on the same KB scale the templates print.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 64000000,
                DefaultWarningValue = 10000000, DefaultCriticalValue = 20000000, DoNotifications = false, 
                DefaultMessageID = 0, AlertEnabledDefault = false });
        }        
        /// <summary>
        /// Win32_OperatingSystem exposes FreePhysicalMemory in kilobytes as a property of its
        /// single instance, so one value per server is read and labelled _Total. The memory-usage
        /// metric above uses this ID as its first calculation input.
        /// </summary>
        protected void Init_Metric_FreePhysicalMemory()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31023;
            spMetricInfo.Name = "Free Physical Memory (KB)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Memory";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Amount of free memory on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 4260864u;
            spMetricInfo.WMIObjectName = "Win32_OperatingSystem";
            spMetricInfo.WMIObjectCounter = "FreePhysicalMemory";
            spMetricInfo.WMIGatherAllInstances = false;
            spMetricInfo.WMIObjectInstance = "";
            spMetricInfo.WMIInstanceNameOverride = "_Total";
            spMetricInfo.NeverTurnOff = true;
            // Zero decimal places keeps kilobyte counts as whole numbers, since they arrive as
            // integers.
            spMetricInfo.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Free Physical Memory is {1} KB",
                BodyTemplate = "SharePoint Server {0} - The amount of free physical memory is {1} KB.",
                TodoTemplate = "Free Memory is {1} KB on {0}" });

            // ThresholdIsUpperLimit is false, and warning (100000) is set above critical (1000),
            // ordering the levels for a falling scale. For instance, 50000 KB free lies below the
            // warning level but above the critical one. Notifications and alerting stay off by
            // default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 100000000, 
                DefaultWarningValue = 100000, DefaultCriticalValue = 1000, DoNotifications = false, 
                DefaultMessageID = 0, AlertEnabledDefault = false, ThresholdIsUpperLimit = false });
        }
        /// <summary>
        /// Same single-instance read as free physical memory, but of the FreeVirtualMemory
        /// property, with the same threshold layout and notifications off.
        /// </summary>
        protected void Init_Metric_FreeVirtualMemory()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31024;
            spMetricInfo.Name = "Free Virtual Memory (KB)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Memory";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Amount of free virtual memory on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 4260864u;
            spMetricInfo.WMIObjectName = "Win32_OperatingSystem";
            spMetricInfo.WMIObjectCounter = "FreeVirtualMemory";
            spMetricInfo.WMIGatherAllInstances = false;
            spMetricInfo.WMIObjectInstance = "";
            spMetricInfo.WMIInstanceNameOverride = "_Total";
            spMetricInfo.NeverTurnOff = true;
            spMetricInfo.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Free Virtual Memory is {1} KB",
                BodyTemplate = "SharePoint Server {0} - The operating system free virtual memory is {1} KB.",
                TodoTemplate = "Free Virtual Memory is {1} KB on {0}" });

            // Mirrors the free-physical-memory thresholds exactly, including ThresholdIsUpperLimit
            // false, so both free-memory metrics order their levels the same way.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 100000000, 
                DefaultWarningValue = 100000, DefaultCriticalValue = 1000, DoNotifications = false, 
                DefaultMessageID = 0, AlertEnabledDefault = false, ThresholdIsUpperLimit = false });
        }
        /// <summary>
        /// Reads total virtual memory size from the same single-instance class. Unlike the two
        /// free-memory metrics, it sets neither DisplayDecimalPlaces nor ThresholdIsUpperLimit, so
        /// both keep their defaults.
        /// </summary>
        protected void Init_Metric_TotalVirtualMemorySize()
        {
            SPMetricInfo spMetricInfo = new SPMetricInfo();
            spMetricInfo.Metric = 31025;
            spMetricInfo.Name = "Total Virtual Memory (KB)";
            spMetricInfo.Url = "http://www.vendor.example/";
            spMetricInfo.Category = "Memory";
            spMetricInfo.Rank = 50;
            spMetricInfo.Description = "Amount of Virtual Memory on the SharePoint server.";
            spMetricInfo.IsWMICounter = true;
            spMetricInfo.CounterType = 4260864u;
            spMetricInfo.WMIObjectName = "Win32_OperatingSystem";
            spMetricInfo.WMIObjectCounter = "TotalVirtualMemorySize";
            spMetricInfo.WMIGatherAllInstances = false;
            spMetricInfo.WMIObjectInstance = "";
            spMetricInfo.WMIInstanceNameOverride = "_Total";
            spMetricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(spMetricInfo);

            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 6);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 17);
            RepositoryHelper.AddSPMetricGroupTie(spMetricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage { Metric = spMetricInfo.Metric, MessageID = 0, EventID = 0,
                HeaderTemplate = "Total Virtual Memory is {1} KB",
                BodyTemplate = "SharePoint Server {0} - The operating system total virtual memory is {1} KB.",
                TodoTemplate = "Total Virtual Memory is {1} KB on {0}" });

            // Here warning (100000) sits below critical (800000), the reverse of the free-memory
            // metrics. Notifications and alerting are off by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData { Metric = spMetricInfo.Metric, MinValue = 0, MaxValue = 100000000, 
                DefaultWarningValue = 100000, DefaultCriticalValue = 800000, DoNotifications = false, 
                DefaultMessageID = 0, AlertEnabledDefault = false });
        }
    }
}

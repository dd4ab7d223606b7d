/*
 * Registers ten metric definitions in the repository: six Excel Services counters read through WMI
 * and four page load and page component metrics that carry no WMI settings. Each method builds a
 * local SPMetricInfo, stores it with RepositoryHelper.AddSPMetricInfo, ties its id to group
 * numbers, and, for WMI metrics, adds one extension per version key naming a raw-data WMI class
 * and counter. Each then stores a message template set and threshold metadata. Every call after
 * the first keys only on metric.Metric, so the id set near the top of each method is the only link
 * between the rows it creates. The methods share no fields and nothing in this file calls them.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        #region "Metric Definition Initialization Routines"

        //----------------------------- Excel Calc Services---------------------------------------------------

        protected void Init_Metric_SPExcelCalc_RequestsWithErrorsPerSecond()
        {
            // Each call builds a new local definition, so nothing set here leaks into the other
            // metric methods; this one covers the Excel Calculation Services error rate.
            SPMetricInfo metric = new SPMetricInfo();

            // The id ties together every row this method creates. The Excel metrics here use 31107
            // to 31112 and the page metrics below use 31013 to 31016. Reusing an id would send the
            // ties, extensions, message and metadata below to whichever metric already holds it.
            metric.Metric = 31107;
            metric.Name = "Requests With Errors Per Second (Count)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "SharePoint Excel Calculation Services";
            metric.Rank = 50;
            metric.Description = "Requests with errors per second in the Excel Calculation service on the SharePoint Server.";
            //WMI counter settings
            metric.IsWMICounter = true;
            // The three Excel Calculation metrics and the front end requests-per-second metric
            // share this counter type value, while ActiveRequests and AverageRequestProcessingTime
            // each use a different one.
            metric.CounterType = 0x10410400;
            // The default source is a formatted-data WMI class, while every version extension
            // below names a Win32_PerfRawData class instead, so the default and per-version
            // sources differ in kind.
            metric.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelCalculationServices";
            metric.WMIObjectCounter = "RequestsWithErrorsPerSecond";
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            // With WMIGatherAllInstances false, a single instance is read, and the override picks
            // _Total, the Windows performance counter instance that aggregates all instances of
            // the object.
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            // The dynamic lookup routine is identified only by this string, so the compiler does
            // not check it; all six Excel metrics in this file name the same routine.
            metric.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            // Stored first; the group ties, extensions, message and metadata that follow refer to
            // it only through metric.Metric.
            RepositoryHelper.AddSPMetricInfo(metric);
            // One tie per group number. The Excel Calculation metrics use 1, 15, 20 and 23, and
            // the web front end metrics use 16 in place of 15.
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 15);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);
            //WMI Metric Extensions
            AddSPMetricInfoExtension(metric.Metric, "2007",
                                     "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices",
                                     "RequestsWithErrorsPerSecond");
            // Extensions are keyed by a version string, then the WMI class and counter name. The
            // 2010 and 2010F entries carry the same class and counter and differ only in the key.
            // The counter name matches WMIObjectCounter above.
            AddSPMetricInfoExtension(metric.Metric, "2010",
                                     "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices",
                                     "RequestsWithErrorsPerSecond");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                                                 "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices",
                                                 "RequestsWithErrorsPerSecond");
            // Templates use composite-format placeholders: {0} sits where the text names the
            // server and {1} holds the reading. For example, a value of 12 renders the header as
            // "Excel Calc Services Requests With Errors is 12/s". MessageID 0 is the same value
            // passed as DefaultMessageID in the metadata below.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Excel Calc Services Requests With Errors is {1}/s",
                BodyTemplate = "SharePoint Server {0} - Excel Calculation Services requests with errors is {1}/s.",
                TodoTemplate = "SharePoint Excel Calculation Services Requests With Errors is {1}/s on Server {0}"
            });
            // The range is 0 to 10,000,000 with warning at 10 and critical at 100, so critical is
            // ten times the warning level. Notifications are on but AlertEnabledDefault is false,
            // as for every Excel metric here.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 10,
                DefaultCriticalValue = 100,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Requests received per second follows the same sequence as the error-rate metric; only
        /// the id, names, counter, templates and thresholds change.
        /// </summary>
        protected void Init_Metric_SPExcelCalc_RequestsReceivedPerSecond()
        {
            SPMetricInfo metric = new SPMetricInfo();

            // Next id after 31107; the six Excel ids run consecutively from 31107 to 31112.
            metric.Metric = 31108;
            metric.Name = "Requests Received Per Second (Count)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "SharePoint Excel Calculation Services";
            metric.Rank = 50;
            metric.Description = "Requests received per second in the Excel Calculation service on the SharePoint Server.";
            //WMI counter settings
            metric.IsWMICounter = true;
            metric.CounterType = 0x10410400;
            metric.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelCalculationServices";
            // The counter name is repeated verbatim in all three extensions below, so a rename
            // must change all four strings together.
            metric.WMIObjectCounter = "RequestsReceivedPerSecond";
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 15);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);
            //WMI Metric Extensions
            AddSPMetricInfoExtension(metric.Metric, "2007",
                                     "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices",
                                     "RequestsReceivedPerSecond");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                                     "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices",
                                     "RequestsReceivedPerSecond");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                                                 "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices",
                                                 "RequestsReceivedPerSecond");
            // The header for a reading of 250 reads "Excel Calc Services Requests Received is
            // 250/s"; the body and to-do texts place the server in {0}.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Excel Calc Services Requests Received is {1}/s",
                BodyTemplate = "SharePoint Server {0} - Excel Calculation Services requests received is {1}/s.",
                TodoTemplate = "SharePoint Excel Calculation Services Requests Received is {1}/s on Server {0}"
            });
            // The thresholds are far higher than the error metric's 10 and 100 on the same 0 to
            // 10,000,000 range: warning at 1,000,000 and critical at 5,000,000, with critical at
            // five times warning.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 1000000,
                DefaultCriticalValue = 5000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Sessions per second uses the same object, instance override and dynamic routine as the
        /// other Excel Calculation metrics.
        /// </summary>
        protected void Init_Metric_SPExcelCalc_SessionsPerSecond()
        {
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31109;
            metric.Name = "Sessions Per Second (Count)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "SharePoint Excel Calculation Services";
            metric.Rank = 50;
            metric.Description = "Sessions per second in the Excel Calculation service on the SharePoint Server.";
            //WMI counter settings
            metric.IsWMICounter = true;
            metric.CounterType = 0x10410400;
            metric.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelCalculationServices";
            // SessionsPerSecond is the only part of the WMI source that differs from the two
            // request metrics above; the class and instance settings are identical.
            metric.WMIObjectCounter = "SessionsPerSecond";
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 15);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);
            //WMI Metric Extensions
            AddSPMetricInfoExtension(metric.Metric, "2007",
                                     "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices",
                                     "SessionsPerSecond");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                                     "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices",
                                     "SessionsPerSecond");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                                                 "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices",
                                                 "SessionsPerSecond");
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Excel Calc Services Sessions is {1}/s",
                BodyTemplate = "SharePoint Server {0} - Excel Calculation Services sessions is {1}/s.",
                TodoTemplate = "SharePoint Excel Calculation Services Sessions is {1}/s on Server {0}"
            });
            // Warning at 100 and critical at 500 sessions per second, the same pair used by the
            // front end Requestspersecond metric.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 100,
                DefaultCriticalValue = 500,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }
        //----------------------------- Excel WFE---------------------------------------------------
        protected void Init_Metric_SPExcelWeb_ActiveRequests()
        {
            // Starts the Excel Services web front end metrics, which read a different WMI object
            // from the calculation metrics and use group 16 instead of 15.
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31110;
            metric.Name = "Web Front End Active Requests (Count)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "SharePoint Excel Services";
            metric.Rank = 50;
            metric.Description = "Active requests in the Excel services web front end on the SharePoint Server.";
            //WMI counter settings
            metric.IsWMICounter = true;
            // This counter type differs from the per-second metrics because the value is a current
            // count rather than a rate.
            metric.CounterType = 0x00010000;
            // The default class ends in ExcelServicesWebFrontEnd, as does the 2007 extension,
            // while the 2010 extensions below name ExcelServicesApplicationWebFrontEnd. This
            // class-name change across versions is why separate extension entries exist.
            metric.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelServicesWebFrontEnd";
            metric.WMIObjectCounter = "ActiveRequests";
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            // Group 16 replaces the 15 used by the calculation metrics; 1, 20 and 23 are shared by
            // all six Excel metrics.
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 16);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);
            //WMI Metric Extensions
            AddSPMetricInfoExtension(metric.Metric, "2007",
                                     "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelServicesWebFrontEnd",
                                     "ActiveRequests");
            // The 2010 and 2010F keys both point at the renamed ApplicationWebFrontEnd class with
            // the unchanged ActiveRequests counter.
            AddSPMetricInfoExtension(metric.Metric, "2010",
                                     "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelServicesApplicationWebFrontEnd",
                                     "ActiveRequests");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                                                 "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelServicesApplicationWebFrontEnd",
                                                 "ActiveRequests");
            // No "/s" appears in these templates because the reading is a count; a value of 40
            // renders as "Excel Service WFE Active Requests is 40".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Excel Service WFE Active Requests is {1}",
                BodyTemplate = "SharePoint Server {0} - Excel Services Web Front End active requests is {1}.",
                TodoTemplate = "SharePoint Excel Service Web Front End Active Requests is {1} on Server {0}"
            });
            // Warning at 500 and critical at 1000 active requests, so critical is double warning,
            // on the shared 0 to 10,000,000 range.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 500,
                DefaultCriticalValue = 1000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Average processing time for the front end; its name gives the unit as seconds, unlike
        /// the per-second and count metrics.
        /// </summary>
        protected void Init_Metric_SPExcelWeb_AverageRequestProcessingTime()
        {
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31111;
            metric.Name = "Web Front End Average Request Processing Time (Seconds)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "SharePoint Excel Services";
            metric.Rank = 50;
            metric.Description = "Average request processing time in the Excel services web front end on the SharePoint Server.";
            //WMI counter settings
            metric.IsWMICounter = true;
            // A third counter type value, used only by this metric in this file.
            metric.CounterType = 0x30020400;
            metric.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelServicesWebFrontEnd";
            // The counter name is repeated unchanged in the 2007, 2010 and 2010F extensions below.
            metric.WMIObjectCounter = "AverageRequestProcessingTime";
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 16);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);
            //WMI Metric Extensions
            AddSPMetricInfoExtension(metric.Metric, "2007",
                                     "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelServicesWebFrontEnd",
                                     "AverageRequestProcessingTime");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                                     "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelServicesApplicationWebFrontEnd",
                                     "AverageRequestProcessingTime");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                                                 "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelServicesApplicationWebFrontEnd",
                                                 "AverageRequestProcessingTime");
            // The templates print {1} with no unit, so a reading of 30 renders as "... Average
            // Request Processing Time is 30".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Excel Service WFE Average Request Processing Time is {1}",
                BodyTemplate = "SharePoint Server {0} - Excel Services Web Front End average request processing time is {1}.",
                TodoTemplate = "SharePoint Excel Service Web Front End Average Request Processing Time is {1} on Server {0}"
            });
            // Read against the seconds unit in the name, warning at 120 is two minutes and
            // critical at 600 is ten minutes.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 120,
                DefaultCriticalValue = 600,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Front end request rate; it shares the counter type of the calculation per-second
        /// metrics.
        /// </summary>
        protected void Init_Metric_SPExcelWeb_Requestspersecond()
        {
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31112;
            metric.Name = "Web Front End Requests Per Second (Count)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "SharePoint Excel Services";
            metric.Rank = 50;
            metric.Description = "Requests per second in the Excel services web front end on the SharePoint Server.";
            //WMI counter settings
            metric.IsWMICounter = true;
            metric.CounterType = 0x10410400;
            metric.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelServicesWebFrontEnd";
            // The counter name uses the lowercase spelling Requestspersecond, and the three
            // extensions below repeat it exactly.
            metric.WMIObjectCounter = "Requestspersecond";
            metric.WMIGatherAllInstances = false;
            metric.WMIObjectInstance = "";
            metric.WMIInstanceNameOverride = "_Total";
            metric.IsDynamicWMI = true;
            metric.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 16);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 23);
            //WMI Metric Extensions
            AddSPMetricInfoExtension(metric.Metric, "2007",
                                     "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelServicesWebFrontEnd",
                                     "Requestspersecond");
            AddSPMetricInfoExtension(metric.Metric, "2010",
                                     "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelServicesApplicationWebFrontEnd",
                                     "Requestspersecond");
            AddSPMetricInfoExtension(metric.Metric, "2010F",
                                                 "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelServicesApplicationWebFrontEnd",
                                                 "Requestspersecond");
            // A reading of 80 renders the header as "Excel Service WFE Requests is 80/s".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Excel Service WFE Requests is {1}/s",
                BodyTemplate = "SharePoint Server {0} - Excel Services Web Front End requests is {1}/s.",
                TodoTemplate = "SharePoint Excel Service Web Front End Average Requests is {1}/s on Server {0}"
            });
            // Same warning 100 and critical 500 pair as SessionsPerSecond.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 10000000,
                DefaultWarningValue = 100,
                DefaultCriticalValue = 500,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Page load time carries no WMI settings and no version extensions, so none of the
        /// IsWMICounter, class, counter or dynamic routine fields are set.
        /// </summary>
        protected void Init_Metric_PageLoadTime()
        {
            SPMetricInfo metric = new SPMetricInfo();

            // Page metric ids sit in the 31013 to 31016 range, separate from the 311xx Excel ids.
            metric.Metric = 31013;
            metric.Name = "Page Load Time (ms)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "Page Load";
            metric.Rank = 50;
            metric.Description = "Time that it takes to load a single page on the SharePoint farm.";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            // Ties to groups 4, 2, 30 and 31. Page Unavailable uses the same set, while the two
            // component-analysis metrics below use 3 in place of 2.
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 4);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 2);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 30);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 31);
           
            // Adds a {2} placeholder for the page, beside {0} for the server and {1} for the
            // reading; a 1500 ms load renders the header as "Page Load Time is 1500 ms".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Page Load Time is {1} ms",
                BodyTemplate = "SharePoint Server {0} - The Page Load Time is {1} ms for page {2}",
                TodoTemplate = "Page Load Time is {1} ms on {0} for page {2}"
            });
            // Values are in milliseconds: warning at 1000 (one second) and critical at 4000 (four
            // seconds), on a 0 to 1,000,000 range. AlertEnabledDefault is true here, unlike the
            // Excel metrics.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 1000000,
                DefaultWarningValue = 1000,
                DefaultCriticalValue = 4000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// This is the only metric in this file with a Type set, marking it as a failure rather
        /// than a measured value. It also sets no DisplayDecimalPlaces and no WMI fields.
        /// </summary>
        protected void Init_Metric_PageUnavailable()
        {
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31014;
            metric.Name = "Page Unavailable";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "Page Load";
            metric.Rank = 50;
            // Failure is set only here; every other method leaves Type at whatever SPMetricInfo
            // defaults to.
            metric.Type = SPMetricInfo.MetricType.Failure;
            metric.Description = "The requested page was unavailable to load from the SharePoint farm.";
      
            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 4);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 2);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 30);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 31);
            
            // The header has no placeholder and the body and to-do texts use only {0} and {2}, so
            // the reading itself never appears in the message.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Page is Unavailable",
                BodyTemplate = "SharePoint Server {0} - The page could not be loaded: {2}",
                TodoTemplate = "Page {2} is unavailable on SharePoint server {0}"
            });
            // The range is 0 to 1 and both thresholds are 1, so a single value of 1 meets both
            // levels. WarningEnabled false and CriticalEnabled true, set only in this method,
            // leave just the critical level active.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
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
        /// Overall render time from the detailed component analysis of a page, in the Page
        /// Component Analysis category.
        /// </summary>
        protected void Init_Metric_PageDetailLoadTime()
        {
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31015;
            metric.Name = "Page Render Time (ms)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "Page Component Analysis";
            metric.Rank = 50;
            // The description is built from two literals joined with "+"; the second begins with
            // "a single page", so the first keeps its trailing space.
            metric.Description = "Overall Time that it takes to run a detailed component analysis of "+
                "a single page from the SharePoint farm.";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 4);
            // Group 3 replaces the 2 used by the Page Load metrics.
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 3);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 30);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 31);

            // A 3000 ms render on page {2} gives the header "Page Render Time is 3000 ms".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Page Render Time is {1} ms",
                BodyTemplate = "SharePoint Server {0} - The Page Render Time is {1} ms for Page {2}",
                TodoTemplate = "Page {2} Render Time is {1} ms on {0}"
            });
            // Warning at 2500 ms and critical at 10000 ms on a range capped at 100,000, one tenth
            // of the page load cap. Alerting is off by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 100000,
                DefaultWarningValue = 2500,
                DefaultCriticalValue = 10000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// Per-control render time from the same component analysis, sharing the groups of the
        /// overall render metric.
        /// </summary>
        protected void Init_Metric_PageDetailWebControlLoadTime()
        {
            SPMetricInfo metric = new SPMetricInfo();

            metric.Metric = 31016;
            metric.Name = "Web Control Render Time (ms)";
            metric.Url = "http://www.monitor-vendor.example/";
            metric.Category = "Page Component Analysis";
            metric.Rank = 50;
            metric.Description = "Time that it takes to render a single web control on a page on the SharePoint farm.";
            metric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metric);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 4);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 3);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 30);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 31);

            // The header has no placeholder, and the body ends with a colon and carries no {1},
            // while the to-do template still reports the value in ms.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,    //not used
                HeaderTemplate = "Web Control Render Time",
                BodyTemplate = "SharePoint Server {0} - The following Web controls " + 
                    "on page {2} exceeded the Metric Thresholds:",
                TodoTemplate = "Page {2} Web Control Render Time is {1} ms on {0}"
            });
            // Warning at 500 ms and critical at 1000 ms, half the overall render thresholds'
            // scale, on the same 0 to 100,000 range. AlertEnabledDefault is true, as for the Page
            // Load metrics.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 100000,
                DefaultWarningValue = 500,
                DefaultCriticalValue = 1000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }


        #endregion
    }
}

/*
 * Seeds the diagnostics repository with memory and disk metric definitions, one protected method
 * per metric. Each method builds an SPMetricInfo that names the WMI performance class, counter and
 * instances to sample. Every method then follows the same sequence: store the definition, tie its
 * id to four groups, add one message with header, body and to-do templates, and finally add
 * metadata with the value range and default warning and critical thresholds. The methods share no
 * fields. They connect only through the hard-coded metric id passed to each repository call, and
 * the message is written before the metadata in every method.
 */
using System;

using System.Collections.Generic;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        //31036
        protected void Init_Metric_Process_WorkingSet()
        {
            // The five per-process metrics (31036 to 31040) all read
            // Win32_PerfRawData_PerfProc_Process and share the same group ties. They differ in
            // counter, instance filter, whether a calculation is set, and thresholds, so a change
            // to one should be checked against the other four.
            SPMetricInfo metricInfo = new SPMetricInfo();
            // Every later call in this method reads the id back from metricInfo.Metric instead of
            // repeating the literal. This assignment alone decides which metric the group ties,
            // message, metadata and CalculationMetric1 refer to.
            metricInfo.Metric = 31036;
            metricInfo.Name = "Per-Process Working Set (MB)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Memory";
            metricInfo.Rank = 50;
            metricInfo.Description = "Amount of memory a single process is using on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            // CounterType is written as a literal, not derived from the counter. The byte counters
            // here use 65792, while the page-fault, pool and disk counters below each carry their
            // own value, so a new counter needs the value that belongs to it.
            metricInfo.CounterType = 65792;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
            metricInfo.WMIObjectCounter = "WorkingSet";
            // False here goes with the explicit instance list and exclude list that follow. The
            // disk metrics set it to true and give no instance list.
            metricInfo.WMIGatherAllInstances = false;
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;
            // Process instance names are separated by commas without spaces. _Total is in this
            // list, so the summed figure appears next to the individual processes. The page-file
            // method moves _Total into the exclude list instead.
            metricInfo.WMIObjectInstance = "_Total,w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            metricInfo.WMIObjectInstanceExclude = "Idle";
            //Calculations
            metricInfo.IsCalculatedValue = true;
            // IsCalculatedValue and CalculationType mark the stored figure as derived. The three
            // lines go together; the page-fault and pool methods set none of them.
            metricInfo.CalculationType = 3;
            // The calculation's first input is this same metric id rather than another metric, so
            // the working-set reading feeds its own calculated value.
            metricInfo.CalculationMetric1 = metricInfo.Metric;
            // The definition is stored first; the ties, message and metadata written after it
            // refer to it only by id.
            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            // The process metrics tie to groups 1, 9, 17 and 21; the disk metrics below use 7 in
            // place of 9.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 9);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata written at the end sets a range of 0 to 64000 with warning 200 below
            // critical 1400, so higher readings are the worse ones. A reading of 500 lies between
            // the two levels. DoNotifications is true, but AlertEnabledDefault is false, so
            // alerting starts switched off.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            // From the template wording, {0} is the server, {1} the measured value and {2} the
            // process instance. MessageID 0 matches the DefaultMessageID 0 given in the metadata
            // below.
            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Per-Process Working Set is {1} MB for process {2}",
                    BodyTemplate = "SharePoint Server {0} - The working set is {1} MB for process {2}.",
                    TodoTemplate = "Working Set is {1} MB on {0} for process {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 64000,
                    DefaultWarningValue = 200,
                    DefaultCriticalValue = 1400,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        //31037
        protected void Init_Metric_Process_PrivateBytes()
        {
            // Mirrors the working-set method step for step. Only the id, name, description,
            // counter and message wording change; the instance lists, calculation, groups and
            // thresholds are the same.
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31037;
            metricInfo.Name = "Per-Process Memory Usage(MB)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Memory";
            metricInfo.Rank = 50;
            metricInfo.Description = "Amount of memory a single process is holding on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 65792;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
            // PrivateBytes is read from the same process class as WorkingSet, with the same
            // CounterType.
            metricInfo.WMIObjectCounter = "PrivateBytes";
            metricInfo.WMIGatherAllInstances = false;
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;
            metricInfo.WMIObjectInstance = "_Total,w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            metricInfo.WMIObjectInstanceExclude = "Idle";
            //Calculations
            metricInfo.IsCalculatedValue = true;
            metricInfo.CalculationType = 3;
            // As with working set, the calculation takes this metric's own id as its input.
            metricInfo.CalculationMetric1 = metricInfo.Metric;
            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 9);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end repeats the working-set range 0 to 64000 and thresholds 200
            // and 1400, with alerts off by default.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            // Same placeholder layout as the working-set message, with {2} naming the process
            // instance.
            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Per-Process Private Bytes is {1} MB for process {2}",
                    BodyTemplate = "SharePoint Server {0} - The private bytes is {1} MB for process {2}.",
                    TodoTemplate = "Private Bytes is {1} MB on {0} for process {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 64000,
                    DefaultWarningValue = 200,
                    DefaultCriticalValue = 1400,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        //31038
        protected void Init_Metric_Process_PageFileBytes()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31038;
            metricInfo.Name = "Per-Process Page File Bytes (MB)";
            metricInfo.Url = "http://www.vendor.example/";
            // Category is "Paging File", not "Memory" as in the other four process metrics, so
            // this metric is filed separately even though it samples the same WMI class.
            metricInfo.Category = "Paging File";
            metricInfo.Rank = 50;
            metricInfo.Description = "Amount of memory a single process is holding on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 65792;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
            metricInfo.WMIObjectCounter = "PageFileBytes";
            metricInfo.WMIGatherAllInstances = false;
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;
            // Unlike the other process metrics, _Total is left out of the include list.
            metricInfo.WMIObjectInstance = "w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            // _Total is added to the exclude list alongside Idle, so only the named processes are
            // meant to be reported for page-file bytes.
            metricInfo.WMIObjectInstanceExclude = "Idle,_Total";
            //Calculations
            metricInfo.IsCalculatedValue = true;
            metricInfo.CalculationType = 3;
            metricInfo.CalculationMetric1 = metricInfo.Metric;
            // The self-referencing calculation and the four group ties match the working-set and
            // private-bytes methods.
            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 9);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end keeps the same 0 to 64000 range and 200 and 1400 thresholds
            // as the other byte-based process metrics.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Per-Process Page File Bytes is {1} MB for process {2}",
                    BodyTemplate = "SharePoint Server {0} - The page file bytes is {1} MB for process {2}.",
                    TodoTemplate = "Page File Bytes is {1} MB on {0} for process {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 64000,
                    DefaultWarningValue = 200,
                    DefaultCriticalValue = 1400,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        //31039
        protected void Init_Metric_Process_PageFaultsPersec()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31039;
            metricInfo.Name = "Per-Process Page Faults Per Second (Count)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Memory";
            metricInfo.Rank = 50;
            metricInfo.Description = "Number of Page Faults a single process is causing on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            // This CounterType differs from the byte counters above and is the same value the disk
            // reads and writes methods use for their per-second counters.
            metricInfo.CounterType = 272696320;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
            metricInfo.WMIObjectCounter = "PageFaultsPersec";
            metricInfo.WMIGatherAllInstances = false;
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;
            metricInfo.WMIObjectInstance = "_Total,w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            // The instance filter is the same as for working set: _Total included, Idle excluded.
            metricInfo.WMIObjectInstanceExclude = "Idle";

            // No calculation is set before storing, unlike the three byte metrics above, so this
            // metric's value is taken without a CalculationMetric1 source.
            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 9);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end uses a narrower range of 0 to 5000, with warning 200 and
            // critical 800 faults per second. A process at 300 would sit between the two.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            // The templates print {1} with a "/s" suffix instead of "MB", matching a per-second
            // count.
            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Per-Process Page Faults is {1}/s for process {2}",
                    BodyTemplate = "SharePoint Server {0} - The page faults is {1}/s for process {2}.",
                    TodoTemplate = "Page Faults is {1}/s on {0} for process {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 5000,
                    DefaultWarningValue = 200,
                    DefaultCriticalValue = 800,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        //31040
        protected void Init_Metric_Process_PoolNonpagedBytes()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31040;
            metricInfo.Name = "Per-Process Pool Non-paged Bytes (Count)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Memory";
            metricInfo.Rank = 50;
            metricInfo.Description = "Number of Pool Non-paged Bytes a single process is using on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            // This CounterType is different again from both the byte counters and the per-second
            // counters above.
            metricInfo.CounterType = 65536;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
            metricInfo.WMIObjectCounter = "PoolNonpagedBytes";
            metricInfo.WMIGatherAllInstances = false;
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;
            metricInfo.WMIObjectInstance = "_Total,w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            metricInfo.WMIObjectInstanceExclude = "Idle";

            // No calculation is set, and the message templates carry no MB suffix, so this value
            // is shown in the counter's own units.
            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 9);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end is scaled to those units: range 0 to 16000000, warning
            // 1000000, critical 10000000. These are far larger than the MB thresholds of the other
            // process metrics.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            // {1} is printed without a unit here, unlike the MB and /s templates above.
            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Per-Process Pool Non-paged Bytes is {1} for process {2}",
                    BodyTemplate = "SharePoint Server {0} - The pool non-paged bytes is {1} for process {2}.",
                    TodoTemplate = "Pool Non-paged Bytes is {1} on {0} for process {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 16000000,
                    DefaultWarningValue = 1000000,
                    DefaultCriticalValue = 10000000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        /// <summary>
        /// Starts the disk metrics, which are ids 31007 to 31010 plus 31043 and 31044. They are not
        /// numbered in sequence with the process metrics above, and each id must stay distinct from
        /// those.
        /// </summary>
        protected void Init_Metric_OSDiskTime()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31007;
            metricInfo.Name = "Disk Time (Percent)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Disk";
            metricInfo.Rank = 50;
            metricInfo.Description = "Percentage of elapsed time that all the disks were busy servicing read and write requests on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 542573824;
            // The physical-disk class is used for disk time, queue length, reads and writes; the
            // size and free-space methods read logical-disk classes.
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_PhysicalDisk";
            metricInfo.WMIObjectCounter = "PercentDiskTime";
            // True is used with no instance list, so every disk instance the class returns is in
            // scope, not a named subset.
            metricInfo.WMIGatherAllInstances = true;
            metricInfo.WMIInstanceNameRegEx = "";
            metricInfo.WMIInstanceNameRegExReplaceWith = "";
            // DisplayDecimalPlaces is not set here or for queue length, while the reads, writes,
            // size and free-space metrics set it to 0.
            metricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 7);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end uses range 0 to 500 with warning 75 and critical 90, so a
            // disk 80% busy sits between the two. Alerts start disabled.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            // For the disk metrics, {2} is the disk instance name, not a process.
            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Disk time is currently {1}% for {2}",
                    BodyTemplate = "SharePoint Server {0} - The operating system physical disk {2} is {1}% busy.",
                    TodoTemplate = "Disk time is currently {1}% on {0} for {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 500,
                    DefaultWarningValue = 75,
                    DefaultCriticalValue = 90,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        /// <summary>
        /// Same shape as disk time, but with a different counter and CounterType, and with alerting
        /// enabled by default.
        /// </summary>
        protected void Init_Metric_OSAverageDiskQueueLength()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31008;
            metricInfo.Name = "Average Disk Queue Length (Count)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Disk";
            metricInfo.Rank = 50;
            metricInfo.Description = "Average number of both read and write requests that were queued for all the disks on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 5571840;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_PhysicalDisk";
            metricInfo.WMIObjectCounter = "AvgDiskQueueLength";
            // All physical-disk instances are gathered, as for disk time.
            metricInfo.WMIGatherAllInstances = true;
            metricInfo.WMIInstanceNameRegEx = "";
            metricInfo.WMIInstanceNameRegExReplaceWith = "";
            metricInfo.NeverTurnOff = true;

            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 7);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end sets range 0 to 999 with warning 6 and critical 10 queued
            // requests. AlertEnabledDefault is true, unlike every metric above this one.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Average disk queue length is {1} for disk {2}",
                    BodyTemplate = "SharePoint Server {0} - The operating system average disk queue length is {1} for disk {2}.",
                    TodoTemplate = "Average disk queue length is {1} on {0} for disk {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 999,
                    DefaultWarningValue = 6,
                    DefaultCriticalValue = 10,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                }
            );

        }

        /// <summary>
        /// Read-request rate across all physical disks. It shares its CounterType with the
        /// page-fault method.
        /// </summary>
        protected void Init_Metric_OSDiskReadPerSecond()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31009;
            metricInfo.Name = "Disk Reads Per Second (Count)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Disk";
            metricInfo.Rank = 50;
            metricInfo.Description = "Number of Read requests per second that were handled for all the disks on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 272696320;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_PhysicalDisk";
            metricInfo.WMIObjectCounter = "DiskReadsPersec";
            metricInfo.WMIGatherAllInstances = true;
            metricInfo.WMIInstanceNameRegEx = "";
            metricInfo.WMIInstanceNameRegExReplaceWith = "";
            metricInfo.NeverTurnOff = true;
            // Whole-number display, matching the count in the metric name.
            metricInfo.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 7);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end sets range 0 to 100000 with warning 200 and critical 500
            // reads per second. Alerts are enabled by default, as for queue length.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Disk Reads Per Second value is {1} for disk {2}",
                    BodyTemplate = "SharePoint Server {0} - The operating system disk read per second count is {1} for disk {2}.",
                    TodoTemplate = "Disk Reads Per Second value is {1} on {0} for disk {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 100000,
                    DefaultWarningValue = 200,
                    DefaultCriticalValue = 500,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                }
            );

        }

        /// <summary>
        /// Write-request counterpart of the reads method. Only the id, counter, names and message
        /// text differ; class, CounterType, groups and thresholds are the same.
        /// </summary>
        protected void Init_Metric_OSDiskWritePerSecond()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31010;
            metricInfo.Name = "Disk Writes Per Second (Count)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Disk";
            metricInfo.Rank = 50;
            metricInfo.Description = "Number of Write requests per second that were handled for all the disks on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 272696320;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_PhysicalDisk";
            // DiskWritesPersec comes from the same physical-disk class as DiskReadsPersec.
            metricInfo.WMIObjectCounter = "DiskWritesPersec";
            metricInfo.WMIGatherAllInstances = true;
            metricInfo.WMIInstanceNameRegEx = "";
            metricInfo.WMIInstanceNameRegExReplaceWith = "";
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 7);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // Thresholds at the end match the reads method: 0 to 100000, warning 200, critical
            // 500, alerts on by default.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Disk Writes Per Second value is {1} for disk {2}",
                    BodyTemplate = "SharePoint Server {0} - The operating system disk write per second count is {1} for disk {2}.",
                    TodoTemplate = "Disk Writes Per Second value is {1} on {0} for disk {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 100000,
                    DefaultWarningValue = 200,
                    DefaultCriticalValue = 500,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                }
            );

        }

        /// <summary>
        /// Disk size comes from the logical-disk raw class rather than the physical-disk class the
        /// four methods above use.
        /// </summary>
        protected void Init_Metric_OSDiskSize()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31043;
            metricInfo.Name = "Disk Size (MB)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Disk";
            metricInfo.Rank = 50;
            metricInfo.Description = "Disk Size in MB on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 1073939457;
            metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_LogicalDisk";
            // The counter read is PercentFreeSpace_Base, not a size-named counter. Its value is
            // what this metric stores as disk size.
            metricInfo.WMIObjectCounter = "PercentFreeSpace_Base";
            metricInfo.WMIGatherAllInstances = true;
            // No instance list is given, so every logical-disk instance is in scope.
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 7);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end sets DoNotifications to false as well as leaving alerts off.
            // Its thresholds of 30000 and 50000 within 0 to 500000 are stored but not set up to
            // notify.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Disk Size value is {1} MB for disk {2}",
                    BodyTemplate = "SharePoint Server {0} - The disk size is {1} MB for disk {2}.",
                    TodoTemplate = "Disk Size value is {1} MB on {0} for disk {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 500000,
                    DefaultWarningValue = 30000,
                    DefaultCriticalValue = 50000,
                    DoNotifications = false,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
            );

        }

        /// <summary>
        /// Free space is the only metric here whose thresholds treat low values as worse.
        /// </summary>
        protected void Init_Metric_OSDiskFree()
        {
            SPMetricInfo metricInfo = new SPMetricInfo();
            metricInfo.Metric = 31044;
            metricInfo.Name = "Disk Free Space (MB)";
            metricInfo.Url = "http://www.vendor.example/";
            metricInfo.Category = "Disk";
            metricInfo.Rank = 50;
            metricInfo.Description = "Disk Free Space in MB on the SharePoint server.";
            metricInfo.IsWMICounter = true;
            metricInfo.CounterType = 4260864;
            // This reads the formatted-data logical-disk class, not a raw-data class like every
            // other metric here, and it uses its own CounterType.
            metricInfo.WMIObjectName = "Win32_PerfFormattedData_PerfDisk_LogicalDisk";
            // FreeMegabytes is already in MB, matching the MB in the name and templates without
            // any calculation being set.
            metricInfo.WMIObjectCounter = "FreeMegabytes";
            metricInfo.WMIGatherAllInstances = true;
            metricInfo.NeverTurnOff = true;
            metricInfo.DisplayDecimalPlaces = 0;


            RepositoryHelper.AddSPMetricInfo(metricInfo);
            //groups
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 1);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 7);
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 17);
            // The metadata at the end sets ThresholdIsUpperLimit to false and puts warning 10000
            // above critical 1000. Free space falling toward zero is the worse direction, so a
            // disk with 5000 MB free is past the warning level but not yet critical. Notifications
            // and alerts both start off.
            RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, 21);

            RepositoryHelper.AddSPMetricMetaDataMessage
            (
                new SPMetricMetaDataMessage()
                {
                    Metric = metricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Disk Free Space value is {1} MB for disk {2}",
                    BodyTemplate = "SharePoint Server {0} - The disk free space is {1} MB for disk {2}.",
                    TodoTemplate = "Disk Free Space value is {1} MB on {0} for disk {2}"

                }
            );

            //note when the metric meta data is added
            //it creates a cached alert property in the resource file so
            // its is important to order messages before the meta data
            //is written to the DB
            RepositoryHelper.AddSPMetricMetaData_NoUpdate
            (
                new SPMetricMetaData()
                {
                    Metric = metricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 500000,
                    DefaultWarningValue = 10000,
                    DefaultCriticalValue = 1000,
                    DoNotifications = false,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false,
                    ThresholdIsUpperLimit = false
                }
            );

        }

    }

}

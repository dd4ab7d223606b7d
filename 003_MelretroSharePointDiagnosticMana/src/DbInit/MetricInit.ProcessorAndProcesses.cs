/*
 * Seeds the repository with eleven metric definitions: total physical memory, system-wide CPU
 * usage, processor queue length, interrupts, and per-process CPU time, thread counts and handle
 * counts. Each method fills an SPMetricInfo that names a WMI class, counter and instance selection
 * and stores it through RepositoryHelper. It then ties the metric to its display groups, adds one
 * default message whose templates take {0} for the server, {1} for the value and, for per-process
 * metrics, {2} for the process. Last it adds the default thresholds. The methods share no fields;
 * each reuses metricInfo.Metric as the key for every row it writes.
 */
using System;
using System.Collections.Generic;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{

		/// <summary>
		/// Defines total physical memory, read from the single Win32_ComputerSystem object rather
		/// than a raw performance class. It is the only metric here with a calculation setting, the
		/// only one tied to OSGlobal, and the only one that turns notifications off.
		/// </summary>
		protected void Init_Metric_TotalPhysicalMemory()
		{
			// The fields set below make up the whole definition; any field not assigned keeps
			// whatever SPMetricInfo gives it by default, so DisplayDecimalPlaces stays at that
			// default here.
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_TotalPhysicalMemory;
			metricInfo.Name = "Total Physical Memory (KB)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "Memory";
			metricInfo.Rank = 50;
			metricInfo.Description = "Total physical memory on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = (uint)WMICounterType.PerfSampleCounter;
			// Win32_ComputerSystem yields one object per machine, so no instance name is selected;
			// the empty WMIObjectInstance is paired with an override that labels the value
			// "_Total", matching the instance name the processor metrics select directly.
			metricInfo.WMIObjectName = "Win32_ComputerSystem";
			metricInfo.WMIObjectCounter = "TotalPhysicalMemory";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "";
			metricInfo.WMIInstanceNameOverride = "_Total";
			metricInfo.IsCalculatedValue = true;
			metricInfo.CalculationType = SPCalculationType.ArithmeticSum;
			metricInfo.CalculationMetric1 = CoreGlobals.Metric_TotalPhysicalMemory;
			// Every metric in this file sets NeverTurnOff and leaves WMIGatherAllInstances false,
			// so a new metric added here should keep both to match.
			metricInfo.NeverTurnOff = true;

			// The definition row is written first; the group ties, message and thresholds below
			// all reuse metricInfo.Metric as their key, so a change to the CoreGlobals constant
			// re-keys all of them together.
			RepositoryHelper.AddSPMetricInfo( metricInfo );

			// Each metric in this file is tied to CPU, OSObservedValues and OSServerHealth; the
			// fourth tie varies, and here it is OSGlobal rather than OSDetailed or OSPerf.
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSGlobal );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			// MessageID 0 is the value the threshold row's DefaultMessageID points at below;
			// EventID 0 is used by every message in this file.
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "Total Physical Memory is {1} KB";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The operating system total physical memory is {1} KB.";
			messageInfo.TodoTemplate = "Total Physical Memory is {1} KB on {0}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			// The range is 0 to 100,000,000 with warning at 100,000 and critical at 800,000, so
			// warning stays below critical inside the range, as in every threshold row here.
			metaData.MaxValue               = 100000000;
			metaData.DefaultWarningValue    = 100000;
			metaData.DefaultCriticalValue   = 800000;
			// The only metric in this file that sets DoNotifications to false; AlertEnabledDefault
			// is false as well.
			metaData.DoNotifications        = false;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = false;
			// Thresholds go through the _NoUpdate variant, unlike the info, tie and message calls,
			// which use plain Add methods.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Defines system-wide CPU usage from the "_Total" instance of the raw processor class; it
		/// is one of three metrics here, with queue length and interrupts, whose alerts start
		/// enabled.
		/// </summary>
		protected void Init_Metric_OSProcessorTime()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_OSProcessorTime;
			metricInfo.Name = "CPU Usage Total (Percent)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Percentage of CPU time used by all processes on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			// Raw PercentProcessorTime is an inverse 100-nanosecond timer, which is why this
			// metric alone uses Perf100NSecTimerInverse; the privileged and user siblings read
			// different counters and use another type.
			metricInfo.CounterType = (uint)WMICounterType.Perf100NSecTimerInverse;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_Processor";
			metricInfo.WMIObjectCounter = "PercentProcessorTime";
			metricInfo.WMIGatherAllInstances = false;
			// "_Total" selects the aggregate instance across all processors instead of one row per
			// core.
			metricInfo.WMIObjectInstance = "_Total";
			metricInfo.NeverTurnOff = true;
			// Two decimals suit percentages; the count metrics below use zero.
			metricInfo.DisplayDecimalPlaces = 2;

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			// OS-level CPU metrics take OSDetailed as their fourth group, while the per-process
			// ones take OSPerf.
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSDetailed );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			// With a value of 82.5 the header reads "CPU usage is 82.5%"; the literal percent sign
			// follows the {1} placeholder, so the value must arrive without its own unit.
			messageInfo.HeaderTemplate = "CPU usage is {1}%";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The operating system CPU usage is {1}%.";
			messageInfo.TodoTemplate = "CPU usage is {1}% on {0}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			metaData.MaxValue               = 100;
			// Within 0 to 100, warning at 75 and critical at 90; the five other CPU percentage
			// metrics in this file reuse the same three numbers.
			metaData.DefaultWarningValue    = 75;
			metaData.DefaultCriticalValue   = 90;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			// Enabled by default here, while the privileged and user breakdowns below keep alerts
			// off by default even though notifications are on.
			metaData.AlertEnabledDefault    = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Same shape as total CPU usage, reading PercentPrivilegedTime from the same class and
		/// "_Total" instance, with alerts off by default.
		/// </summary>
		protected void Init_Metric_OSPrivilegedTime()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_OSPrivilegedTime;
			metricInfo.Name = "CPU Usage Total - Privileged Time (Percent)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Percentage of CPU time spent by all processes executing in privileged mode on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			// Uses PerfCounterRawFractionRebased, the same type as the user-time and per-process
			// CPU metrics, not the inverse timer used for total CPU.
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawFractionRebased;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_Processor";
			metricInfo.WMIObjectCounter = "PercentPrivilegedTime";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "_Total";
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 2;

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSDetailed );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "Privileged CPU usage is {1}%";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The operating system privileged CPU usage is {1}%.";
			messageInfo.TodoTemplate = "Privileged CPU usage is {1}% on {0}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			metaData.MaxValue               = 100;
			metaData.DefaultWarningValue    = 75;
			metaData.DefaultCriticalValue   = 90;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			// DoNotifications is true but AlertEnabledDefault is false, so this pair differs from
			// total CPU usage only in the default alert setting.
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Mirrors the privileged-time metric field for field except for the counter,
		/// PercentUserTime, and its names and message texts.
		/// </summary>
		protected void Init_Metric_OSUserTime()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_OSUserTime;
			metricInfo.Name = "CPU Usage Total - User Time (Percent)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Percentage of CPU time spent by all processes executing in user mode on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			// Shares the counter type, class, instance and thresholds with the privileged-time
			// metric above; keep them together when changing either.
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawFractionRebased;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_Processor";
			metricInfo.WMIObjectCounter = "PercentUserTime";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "_Total";
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 2;

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSDetailed );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "User CPU usage is {1}%";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The operating system user CPU usage is {1}%.";
			messageInfo.TodoTemplate = "User CPU usage is {1}% on {0}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			metaData.MaxValue               = 100;
			metaData.DefaultWarningValue    = 75;
			metaData.DefaultCriticalValue   = 90;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Defines the number of ready threads waiting for a processor, a plain count read from the
		/// system-wide performance class.
		/// </summary>
		protected void Init_Metric_OSProcessorQueueLength()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_OSProcessorQueueLength;
			metricInfo.Name = "Processor Queue Length (Count)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Number of ready threads in the processor queue on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			// PerfCounterRawCount marks a value used as read, unlike the CPU metrics whose raw
			// numbers are timers or fractions.
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawCount;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_System";
			metricInfo.WMIObjectCounter = "ProcessorQueueLength";
			metricInfo.WMIGatherAllInstances = false;
			// The system class has no named instances, so the instance selector is empty and the
			// override supplies "_Total" as the label, the same pairing used for total physical
			// memory.
			metricInfo.WMIObjectInstance = "";
			metricInfo.WMIInstanceNameOverride = "_Total";
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 0;

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSDetailed );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "Processor queue length is {1}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The operating system processor queue length is {1}.";
			messageInfo.TodoTemplate = "Processor queue length is {1} on {0}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			// The range 0 to 999 is wide, but the defaults are small: warning at 3 ready threads
			// and critical at 5.
			metaData.MaxValue               = 999;
			metaData.DefaultWarningValue    = 3;
			metaData.DefaultCriticalValue   = 5;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			// One of the three metrics in this file whose alerts start enabled.
			metaData.AlertEnabledDefault    = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Defines interrupts per second from the "_Total" processor instance.
		/// </summary>
		protected void Init_Metric_OSProcessorInterrupts()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_OSProcessorInterrupts;
			metricInfo.Name = "Processor Interrupts per Second (Count)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Number of interrupts per second for the processor on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			// PerfCounterCounter is used only here; it suits a per-second rate, in contrast to
			// PerfCounterRawCount for the queue length and the thread and handle counts.
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterCounter;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfOS_Processor";
			metricInfo.WMIObjectCounter = "InterruptsPersec";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "_Total";
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 0;

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSDetailed );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "Processor interrupts per second is {1}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The operating system processor interrupts per second is {1}.";
			messageInfo.TodoTemplate = "Processor interrupts per second is {1} on {0}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			// Range 0 to 100,000, warning at 10,000 and critical at 90,000, with alerts enabled by
			// default.
			metaData.MaxValue               = 100000;
			metaData.DefaultWarningValue    = 10000;
			metaData.DefaultCriticalValue   = 90000;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Defines CPU usage per process: instead of one aggregate value it selects the named
		/// processes listed below, so each message names the process at {2}.
		/// </summary>
		protected void Init_Metric_Process_ProcessorTime()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_Process_ProcessorTime;
			metricInfo.Name = "CPU Usage - Per-Process Total (Percent)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Percent of CPU a single process is consuming on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawFractionRebased;
			// All five per-process metrics read Win32_PerfRawData_PerfProc_Process; only the
			// counter and the instance rules differ.
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
			metricInfo.WMIObjectCounter = "PercentProcessorTime";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.NeverTurnOff = true;

			// w3wp        = 'Internet Information Services (IIS)'
            // OWS         = 'Windows SharePoint Services'
			// wss         = 'Windows SharePoint Services'
            // sqlserv     = 'SQL Server'
            // mssearch    = 'Search Gatherer'
			metricInfo.WMIObjectInstance = "w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            // Excluding "Idle" and "_Total" keeps the idle pseudo-process and the aggregate row
            // out of the per-process CPU values; thread and handle counts below exclude only
            // "Idle".
            metricInfo.WMIObjectInstanceExclude = "Idle,_Total";
            // The filter fields are set only on the three per-process CPU metrics; thread and
            // handle counts leave ApplyFilter unset.
            metricInfo.ApplyFilter = true;
			metricInfo.FilterType = (int)Enums.PerfmonFilterType.Process_Name;
			metricInfo.FilterValue = 5; // % cpu usage

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSPerf );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			// With 91 and a process named w3wp the header reads "Per-Process CPU usage is 91% for
			// Process w3wp"; the three templates use {2} and must receive the process name in that
			// slot.
			messageInfo.HeaderTemplate = "Per-Process CPU usage is {1}% for Process {2}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The CPU usage is {1}% for process {2}.";
			messageInfo.TodoTemplate = "CPU usage is {1}% on {0} for Process {2}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			metaData.MaxValue               = 100;
			metaData.DefaultWarningValue    = 75;
			metaData.DefaultCriticalValue   = 90;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			// Same 75 and 90 thresholds as the system-wide CPU metrics, with alerts off by
			// default.
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Same instance list, exclusions and filter as per-process CPU usage, reading
		/// PercentPrivilegedTime instead.
		/// </summary>
		protected void Init_Metric_Process_PrivilegedTime()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_Process_PrivilegedTime;
			metricInfo.Name = "CPU Usage - Per-Process Privileged Time (Percent)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Percent of Privileged CPU a single process is consuming on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawFractionRebased;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
			metricInfo.WMIObjectCounter = "PercentPrivilegedTime";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.NeverTurnOff = true;

			// w3wp        = 'Internet Information Services (IIS)'
            // OWS         = 'Windows SharePoint Services'
			// wss         = 'Windows SharePoint Services'
            // sqlserv     = 'SQL Server'
            // mssearch    = 'Search Gatherer'
			metricInfo.WMIObjectInstance = "w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            // Same exclusions as the other per-process CPU metrics: the aggregate and idle rows
            // are dropped.
            metricInfo.WMIObjectInstanceExclude = "Idle,_Total";
            metricInfo.ApplyFilter = true;
			metricInfo.FilterType = (int)Enums.PerfmonFilterType.Process_Name;
			// The filter value matches the per-process total; if one of the three CPU metrics
			// changes its filter, the other two keep the old value unless changed with it.
			metricInfo.FilterValue = 5; // % cpu usage

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSPerf );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "Per-Process Privileged CPU usage is {1}% for Process {2}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The Privileged CPU usage is {1}% for process {2}.";
			messageInfo.TodoTemplate = "Privileged CPU usage is {1}% on {0} for Process {2}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			metaData.MaxValue               = 100;
			metaData.DefaultWarningValue    = 75;
			metaData.DefaultCriticalValue   = 90;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Matches the per-process privileged-time metric except for the PercentUserTime counter
		/// and the wording of its texts.
		/// </summary>
		protected void Init_Metric_Process_UserTime()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_Process_UserTime;
			metricInfo.Name = "CPU Usage - Per-Process User Time (Percent)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "CPU";
			metricInfo.Rank = 50;
			metricInfo.Description = "Percent of User CPU a single process is consuming on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawFractionRebased;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
			metricInfo.WMIObjectCounter = "PercentUserTime";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.NeverTurnOff = true;

			// w3wp        = 'Internet Information Services (IIS)'
            // OWS         = 'Windows SharePoint Services'
			// wss         = 'Windows SharePoint Services'
            // sqlserv     = 'SQL Server'
            // mssearch    = 'Search Gatherer'
			metricInfo.WMIObjectInstance = "w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
            metricInfo.WMIObjectInstanceExclude = "Idle,_Total";
            metricInfo.ApplyFilter = true;
			metricInfo.FilterType = (int)Enums.PerfmonFilterType.Process_Name;
			// Same filter type and value as the two per-process CPU siblings above.
			metricInfo.FilterValue = 5; // % cpu usage

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSPerf );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			messageInfo.HeaderTemplate = "Per-Process User CPU usage is {1}% for Process {2}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The User CPU usage is {1}% for process {2}.";
			messageInfo.TodoTemplate = "User CPU usage is {1}% on {0} for Process {2}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			metaData.MaxValue               = 100;
			metaData.DefaultWarningValue    = 75;
			metaData.DefaultCriticalValue   = 90;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );
		}

		/// <summary>
		/// Defines threads per process; its Category is "Memory" although its group ties start with
		/// CPU, like every metric here.
		/// </summary>
		protected void Init_Metric_Process_ThreadCount()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_Process_ThreadCount;
			metricInfo.Name = "Per-Process Thread Count (Count)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "Memory";
			metricInfo.Rank = 50;
			metricInfo.Description = "Number of threads a single process has spawned on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			// A raw count needs no rate or fraction conversion, so zero decimal places follow.
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawCount;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
			metricInfo.WMIObjectCounter = "ThreadCount";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 0;

			// w3wp        = 'Internet Information Services (IIS)'
            // OWS         = 'Windows SharePoint Services'
			// wss         = 'Windows SharePoint Services'
            // sqlserv     = 'SQL Server'
            // mssearch    = 'Search Gatherer'
            metricInfo.WMIObjectInstance = "_Total,w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
			// Only "Idle" is excluded, and "_Total" is first in the instance list, so the
			// machine-wide aggregate is recorded beside each named process.
			metricInfo.WMIObjectInstanceExclude = "Idle";

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSPerf );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			// With 150 threads in w3wp the header reads "Per-Process Thread Count is 150 for
			// process w3wp".
			messageInfo.HeaderTemplate = "Per-Process Thread Count is {1} for process {2}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The thread count is {1} for process {2}.";
			messageInfo.TodoTemplate = "Thread Count is {1} on {0} for process {2}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			// Range 0 to 10,000 with warning at 200 and critical at 9000, alerts off by default.
			metaData.MaxValue               = 10000;
			metaData.DefaultWarningValue    = 200;
			metaData.DefaultCriticalValue   = 9000;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );

		}

		/// <summary>
		/// Defines open handles per process, built the same way as the thread-count metric above
		/// with its own counter and thresholds.
		/// </summary>
		protected void Init_Metric_Process_HandleCount()
		{
			SPMetricInfo metricInfo = new SPMetricInfo();

			// Needed to define the metric:
			metricInfo.Metric = CoreGlobals.Metric_Process_HandleCount;
			metricInfo.Name = "Per-Process Handle Count (Count)";
			metricInfo.Url = "http://www.vendor.example/";
			metricInfo.Category = "Memory";
			metricInfo.Rank = 50;
			metricInfo.Description = "Number of handles a single process has open on the SharePoint server.";

			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = (uint)WMICounterType.PerfCounterRawCount;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfProc_Process";
			metricInfo.WMIObjectCounter = "HandleCount";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 0;

			// w3wp        = 'Internet Information Services (IIS)'
            // OWS         = 'Windows SharePoint Services'
			// wss         = 'Windows SharePoint Services'
            // sqlserv     = 'SQL Server'
            // mssearch    = 'Search Gatherer'
            metricInfo.WMIObjectInstance = "_Total,w3wp,OWS,sqlserv,mssearch,mssdmn,WSS,wss";
			// As with thread count, "_Total" stays in and only "Idle" is excluded, so both the
			// aggregate and the named processes are reported.
			metricInfo.WMIObjectInstanceExclude = "Idle";

			RepositoryHelper.AddSPMetricInfo( metricInfo );

			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.CPU );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSPerf );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSObservedValues );
			RepositoryHelper.AddSPMetricGroupTie( metricInfo.Metric, (int)SPMetricGroupType.OSServerHealth );

			// Metric Default Message Texts
			SPMetricMetaDataMessage messageInfo;

			// None
			messageInfo = new SPMetricMetaDataMessage();
			messageInfo.Metric = metricInfo.Metric;
			messageInfo.MessageID = 0;
			messageInfo.EventID = 0;
			// The three templates follow the per-process pattern: server at {0}, count at {1},
			// process name at {2}.
			messageInfo.HeaderTemplate = "Per-Process Handle Count is {1} for Process {2}";
			messageInfo.BodyTemplate = "SharePoint Server {0} - The handle count is {1} for process {2}.";
			messageInfo.TodoTemplate = "Handle Count is {1} on {0} for Process {2}";
			RepositoryHelper.AddSPMetricMetaDataMessage( messageInfo );

			// Metric Default MetaData Thresholds
			SPMetricMetaData metaData;

			metaData = new SPMetricMetaData();
			metaData.Metric                 = metricInfo.Metric;
			metaData.MinValue               = 0;
			// Range 0 to 100,000 with warning at 2000 and critical at 90,000; the critical value
			// equals the interrupt metric's but the warning is five times lower.
			metaData.MaxValue               = 100000;
			metaData.DefaultWarningValue    = 2000;
			metaData.DefaultCriticalValue   = 90000;
			metaData.DoNotifications        = true;
			metaData.DefaultMessageID       = 0;
			metaData.AlertEnabledDefault    = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate( metaData );

		}
	}
}

/*
 * Registers seven disk metrics in the monitoring repository: free and used space as percentages,
 * used space in MB, idle time, and average read, write and transfer latency. Each method fills an
 * SPMetricInfo and passes its Metric id to RepositoryHelper four ways: it stores the definition,
 * ties the metric to four built-in groups, stores a message with header, body and to-do templates,
 * and stores default thresholds through AddSPMetricMetaData_NoUpdate. Every follow-up call reads
 * metricInfo.Metric rather than repeating the number, so a metric's id is set on one line only.
 * Three kinds are calculated rather than read as is: used percent, used MB, and the latency
 * metrics built from their own raw readings.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{
		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskPercentFree
		protected void Init_Metric_OSDiskPercentFree()
		{
			// Free-space percent is read straight from the formatted LogicalDisk class with no
			// calculation step, unlike 31046 and 31047, which mark themselves as calculated
			// values.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31045;
			metricInfo.Name = "Disk Free Percent (Percent)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Disk Free Space as a percentage on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			// All six WMI-backed disk metrics carry this same CounterType value, whether they read
			// the formatted or the raw LogicalDisk class.
			metricInfo.CounterType = 4260864u;
			metricInfo.WMIObjectName = "Win32_PerfFormattedData_PerfDisk_LogicalDisk";
			metricInfo.WMIObjectCounter = "PercentFreeSpace";
			// Gather-all is set and no WMIObjectInstance is given, the opposite of the service
			// metrics, which name their instances and turn gather-all off. The templates' {2} slot
			// names the disk a value belongs to.
			metricInfo.WMIGatherAllInstances = true;
			// Set on all seven disk metrics; the service and redirector metrics leave it unset.
			metricInfo.NeverTurnOff = true;
			metricInfo.DisplayDecimalPlaces = 0;

			// The definition is stored before the group ties, message and metadata, all of which
			// key on metricInfo.Metric.
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31045 ( OSDiskPercentFree) belongs to metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			// All seven disk metrics join the same four groups: All, WinOS, HC_All and
			// HardwareAlert.
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);
			

			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Disk Free Space Percent is {1}% for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The disk free space is {1}% for disk {2}.",
					TodoTemplate = @"Disk Free Space percent is {1}% on {0} for disk {2}"
				});

			// ThresholdIsUpperLimit is false, and warning 20 sits above critical 10, the reverse
			// order of the other disk metrics, so the levels are read from the low end: a disk at
			// 15% free lies between them. Notifications are off while the alert is enabled by
			// default.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 100,
					DefaultWarningValue = 20,
					DefaultCriticalValue = 10,
					DoNotifications = false,
					DefaultMessageID = 0,
					AlertEnabledDefault = true,
					ThresholdIsUpperLimit = false
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskPercentUsed
		protected void Init_Metric_OSDiskPercentUsed()
		{
			// Used-space percent reads the same PercentFreeSpace counter as 31045 and marks itself
			// as calculated with the Complement type, so the stored figure is the derived one, not
			// the raw free value.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31046;
			metricInfo.Name = "Disk Used (Percent)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Disk Used Space as a percentage on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = 4260864u;
			metricInfo.WMIObjectName = "Win32_PerfFormattedData_PerfDisk_LogicalDisk";
			metricInfo.WMIObjectCounter = "PercentFreeSpace";
			metricInfo.WMIGatherAllInstances = true;
			metricInfo.NeverTurnOff = true;
			metricInfo.IsCalculatedValue = true;
			metricInfo.CalculationType = (int)RepositoryHelper.METRIC_CALCULATION_TYPE.Complement;
			// The calculation input is named through STANDARD_METRIC.OSDiskPercentUsed, whereas
			// the latency metrics point their input at metricInfo.Metric directly.
			metricInfo.CalculationMetric1 = (int)RepositoryHelper.STANDARD_METRIC.OSDiskPercentUsed;
			
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31046 ( OSDiskPercentUsed) belongs to metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);

			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Disk Used Space Percent is {1}% for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The disk used space is {1}% for disk {2}.",
					TodoTemplate = @"Disk Used Space percent is {1}% on {0} for disk {2}"
				});

			// Thresholds here rise, with warning 80 and critical 90, mirroring 31045's 20 and 10.
			// ThresholdIsUpperLimit is left unset, and notifications are on while alerting starts
			// off by default.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 100,
					DefaultWarningValue = 80,
					DefaultCriticalValue = 90,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = false
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskUsed
		protected void Init_Metric_OSDiskUsed()
		{
			// Used space in MB sets no WMI class or counter. The definition's only source for its
			// value is the DifferenceDividedByDivisor calculation over the disk-size and
			// free-percent standard metrics named below.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31047;
			metricInfo.Name = "Disk Size in use (MB)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Disk Usage in MB on the SharePoint server.";
			metricInfo.NeverTurnOff = true;
			metricInfo.IsCalculatedValue = true;
			metricInfo.CalculationType = (int)RepositoryHelper.METRIC_CALCULATION_TYPE.DifferenceDividedByDivisor;
			metricInfo.CalculationMetric1 = (int)RepositoryHelper.STANDARD_METRIC.OSDiskSize;
			metricInfo.CalculationMetric2 = (int)RepositoryHelper.STANDARD_METRIC.OSDiskPercentFree;
			metricInfo.DisplayDecimalPlaces = 0;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31047 ( OSDiskUsed) belongs to metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);
			
			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Disk Space in use is {1} MB for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The disk space in use is {1} MB for disk {2}.",
					TodoTemplate = @"Disk Space in use value is {1} MB on {0} for disk {2}"
				});

			// The range runs to 5,000,000 MB, with warning at 300,000 and critical at 1,000,000,
			// so a disk using 500,000 MB falls between the two levels. Alerting starts off by
			// default.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 5000000,
					DefaultWarningValue = 300000,
					DefaultCriticalValue = 1000000,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = false
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskIdleTimePercent
		protected void Init_Metric_OSDiskIdleTimePercent()
		{
			// Idle-time percent is read directly from the formatted LogicalDisk class through
			// PercentIdleTime, with no calculation step.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31048;
			metricInfo.Name = "Disk Idle Time (Percent)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Disk Idle Time as a percentage on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = 4260864u;
			metricInfo.WMIObjectName = "Win32_PerfFormattedData_PerfDisk_LogicalDisk";
			metricInfo.WMIObjectCounter = "PercentIdleTime";
			metricInfo.WMIGatherAllInstances = true;
			metricInfo.NeverTurnOff = true;
			
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31048 ( OSDiskIdleTimePercent) belongs to tunable metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21() 
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);


			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()

				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Disk Idle Time Percent is {1}% for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The disk idle time is {1}% for disk {2}.",
					TodoTemplate = @"Disk Idle Time percent is {1}% on {0} for disk {2}"
				});

			// Warning 75 and critical 90 are defined, but neither notifications nor default
			// alerting is turned on for this metric.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 100,
					DefaultWarningValue = 75,
					DefaultCriticalValue = 90,
					DoNotifications = false,
					DefaultMessageID = 0,
					AlertEnabledDefault = false
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskSecPerRead
		protected void Init_Metric_OSDiskSecPerRead()
		{
			// Average read latency is the first of three latency metrics built the same way. They
			// differ only in id, counter name and template wording.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31077;
			metricInfo.Name = "Average Disk Seconds Per Read (ms)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Average Disk Seconds per Read on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = 4260864u;
			// Unlike the space and idle metrics, the latency metrics read the raw LogicalDisk
			// class. Their values pass through the Seconds_To_Milliseconds calculation, matching
			// the ms unit in the name and templates.
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_LogicalDisk";
			metricInfo.WMIObjectCounter = "AvgDisksecPerRead";
			metricInfo.WMIGatherAllInstances = true;
			metricInfo.IsCalculatedValue = true;
			metricInfo.CalculationType = (int)RepositoryHelper.METRIC_CALCULATION_TYPE.Seconds_To_Milliseconds;
			// The calculation's single input is the metric itself, so its own reading is what gets
			// converted and no second metric is involved.
			metricInfo.CalculationMetric1 = metricInfo.Metric;
			metricInfo.NeverTurnOff = true;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31077 ( OSDiskSecondsPerRead) belongs to metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);

			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Average Disk seconds per read is {1} ms for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The average disk seconds per read is {1} ms for disk {2}.",
					TodoTemplate = @"Average Disk seconds per read is {1} on {0} for disk {2}",
				});

			// Thresholds are in ms: warning 10 and critical 20 within a range up to 10,000, so a
			// 15 ms average lands between them. The write and transfer metrics repeat these same
			// defaults.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 10000,
					DefaultWarningValue = 10,
					DefaultCriticalValue = 20,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = true
				});
		}



		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskSecPerWrite
		protected void Init_Metric_OSDiskSecPerWrite()
		{
			// Write latency mirrors the read metric, swapping in id 31078 and the
			// AvgDisksecPerWrite counter.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31078;
			metricInfo.Name = "Average Disk Seconds Per Write (ms)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Average Disk Seconds per Write on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = 4260864u;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_LogicalDisk";
			metricInfo.WMIObjectCounter = "AvgDisksecPerWrite";
			metricInfo.WMIGatherAllInstances = true;
			metricInfo.IsCalculatedValue = true;
			metricInfo.CalculationType = (int)RepositoryHelper.METRIC_CALCULATION_TYPE.Seconds_To_Milliseconds;
			metricInfo.CalculationMetric1 = metricInfo.Metric;
			metricInfo.NeverTurnOff = true;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31078 ( OSDiskSecondsPerWrite) belongs to metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);

			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Average Disk seconds per write is {1} ms for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The average disk seconds per write is {1} ms for disk {2}.",
					TodoTemplate = @"Average Disk seconds per write is {1} on {0} for disk {2}"
				});

			// These defaults match the read metric's. Editing one set without the others leaves
			// the three latency metrics alerting at different levels.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 10000,
					DefaultWarningValue = 10,
					DefaultCriticalValue = 20,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = true
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSDiskSecPerTransfer
		protected void Init_Metric_OSDiskSecPerTransfer()
		{
			// Transfer latency uses id 31079 and the AvgDisksecPerTransfer counter, and otherwise
			// matches the read and write metrics.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31079;
			metricInfo.Name = "Average Disk Seconds Per Transfer (ms)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Disk";
			metricInfo.Rank = 50;
			metricInfo.Description = "Average Disk Seconds per Transfer on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = 4260864u;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfDisk_LogicalDisk";
			metricInfo.WMIObjectCounter = "AvgDisksecPerTransfer";
			metricInfo.WMIGatherAllInstances = true;
			metricInfo.IsCalculatedValue = true;
			metricInfo.CalculationType = (int)RepositoryHelper.METRIC_CALCULATION_TYPE.Seconds_To_Milliseconds;
			metricInfo.CalculationMetric1 = metricInfo.Metric;
			metricInfo.NeverTurnOff = true;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31079 ( OSDiskSecondsPerTransfer) belongs to metric groups: 1(All), 7(OS - Disk Activity), 17(All - Historical Cruncher), 21()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.WinOS);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HardwareAlert);


			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Average Disk seconds per transfer is {1} ms for disk {2}",
					BodyTemplate = @"SharePoint Server {0} - The average disk seconds per transfer is {1} ms for disk {2}.",
					TodoTemplate = @"Average Disk seconds per transfer is {1} on {0} for disk {2}"
				});

			// Like the read and write metrics, this one has ms in its header and body templates
			// but not in its to-do template.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 10000,
					DefaultWarningValue = 10,
					DefaultCriticalValue = 20,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = true
				});
		}

	}
}

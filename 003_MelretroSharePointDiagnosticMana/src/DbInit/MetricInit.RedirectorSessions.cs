/*
 * Registers one network metric: the count of server sessions from the WMI PerfNet Redirector raw
 * class. Gather-all is off and the instance string is empty, with _Total given as an instance name
 * override instead of a list of instances. It follows the shared sequence: store the definition,
 * add four group ties, store a message template set, and store default thresholds.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{
		// Database Schema Version 2.7.1.2
		// OSNetworkRedirector_ServerSessions
		protected void Init_Metric_NetRedirector_ServerSessions()
		{
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31050;
			metricInfo.Name = "Redirector Sessions (Count)";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "Network";
			metricInfo.Rank = 50;
			metricInfo.Description = "Network Redirector Sessions on the SharePoint server.";
			metricInfo.IsWMICounter = true;
			metricInfo.CounterType = 65536u;
			metricInfo.WMIObjectName = "Win32_PerfRawData_PerfNet_Redirector";
			metricInfo.WMIObjectCounter = "ServerSessions";
			// Gather-all is off, as in the service metrics, yet no instance list is supplied; the
			// empty string and the _Total override below go together.
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "";
			metricInfo.WMIInstanceNameOverride = "_Total";
			// Shown with no decimals, since the value is a session count.
			metricInfo.DisplayDecimalPlaces = 0;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31050 ( OSNetworkRedirector_ServerSessions) belongs to metric groups:  1(All - SharePoint System), 10(Network), 17(All - Historical Cruncher), 24()
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.OS_Network);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_All);
			// Only this metric joins the System group, and it skips the WinOS and HardwareAlert
			// groups the disk metrics use.
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.System);
			
			// Add the MetricMetaDataMessage
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
				(new Objects.SPMetricMetaDataMessage()
				{
					Metric = metricInfo.Metric,
					MessageID = 0,
					EventID = 0,
					HeaderTemplate = @"Redirector Sessions is {1} for {2}",
					BodyTemplate = @"SharePoint Server {0} - The number of redirector sessions is {1} for {2}.",
					TodoTemplate = @"Redirector Sessions is {1} on {0} for {2}"
				});

			// The value is a count, not a percent: range 0 to 100 with warning 10 and critical 80,
			// so 30 sessions passes warning but not critical. Notifications are on while alerting
			// starts off.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 100,
					DefaultWarningValue = 10,
					DefaultCriticalValue = 80,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = false
				});
		}
	}
}

/*
 * Registers three failure metrics that check named Windows services through the WMI Win32_Service
 * class: SharePoint services, SQL Server services and IIS. Each gives its service names as one
 * comma-separated WMIObjectInstance string, reads six service properties, turns gather-all off and
 * flags itself as a Windows service. Each then stores the definition, ties four groups, stores a
 * message and stores default thresholds. The defaults are a 0 to 1 range with only the critical
 * level enabled at 1, so a reading of 1 reaches critical and there is no warning stage.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{
		// Database Schema Version 2.7.1.2
		// Init_Metric_OSServices_SP2007
		protected void Init_Metric_OSServices_SP2007()
		{
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31073;
			metricInfo.Name = "SharePoint Services Not Running";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "SharePoint Service Status";
			metricInfo.Rank = 50;
			// The Failure type is set on all three service metrics; the disk and redirector
			// metrics leave Type unset.
			metricInfo.Type = Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo.MetricType.Failure;
			metricInfo.Description = @"A required SharePoint windows service is not running on the server.";
			metricInfo.IsWMICounter = true;
			metricInfo.WMIObjectName = "Win32_Service";
			// Not one counter but six Win32_Service properties, held in a single comma-separated
			// string.
			metricInfo.WMIObjectCounter = "DisplayName,Started,StartMode,StartName,State,Status";
			metricInfo.WMIGatherAllInstances = false;
			// The services to check, in one comma-separated string; with gather-all off, only
			// these instances are named.
			metricInfo.WMIObjectInstance = "SPAdmin,SPSearch,SPTimer,SPTrace,SPWriter,SPUserCode,OSearch,DCLauncher,DCLoadBalancer";
			metricInfo.IsWindowsService = true;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31073 ( SharePointServices belongs to metric groups: 1(All), 27(), 20(SharePoint - All Servers), 23(Services - SharePoint)
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			// Besides All, this metric joins AllStdSPMetrics, AllSPSvers and HC_SvcAlerts; each
			// service metric has its own mix of groups.
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.AllStdSPMetrics);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.AllSPSvers);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_SvcAlerts);
			
			// The to-do template is a regular string, so \n\n becomes two real line breaks. The
			// verbatim header and body use only the {0} server slot.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
			(new Objects.SPMetricMetaDataMessage()
			{
				Metric = metricInfo.Metric,
				MessageID = 0,
				EventID = 0,
				HeaderTemplate = @"SharePoint Services Problem on server {0}",
				BodyTemplate = @"SharePoint Server {0} - There is a problem with one of the SharePoint services:",
				TodoTemplate = "SharePoint Services problem: {2}\n\n on server {0}"
				});

			// WarningEnabled is false and CriticalEnabled is true, with both levels at 1: a
			// reading of 1 is critical, and 0 reaches neither level.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 1,
					DefaultWarningValue = 1,
					DefaultCriticalValue = 1,
					WarningEnabled = false,
					CriticalEnabled = true,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = true
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSServices_SQLServer
		protected void Init_Metric_OSServices_SQLServer()
		{
			// The SQL Server service check is built like the SharePoint one, with its own
			// category, instance list and groups.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31075;
			metricInfo.Name = "SQL Server Services Not Running";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "SQL Server";
			metricInfo.Rank = 50;
			metricInfo.Type = Objects.SPMetricInfo.MetricType.Failure;
			metricInfo.Description = @"A required SQL Server windows service is not running on the server.";
			metricInfo.IsWMICounter = true;
			metricInfo.WMIObjectName = "Win32_Service";
			metricInfo.WMIObjectCounter = "DisplayName,Started,StartMode,StartName,State,Status";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "MSDTC,MsDtsServer,MSOLAP,MSSQL,ReportServer,SQLBrowser,SQLSERVERAGENT,SQLWriter,SQLAgent";
			metricInfo.IsWindowsService = true;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31075 ( SQLServerServices) belongs to metric groups: 1(All), 28(SQL - All Servers), 19(Services - SQL Servers), 22(SQL)
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			// It joins the SQL server group and the SQL-only service alert groups instead of the
			// SharePoint ones.
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.SQL_All_Servers);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.SvcAlertOnlySQL);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_SvcAlerts_SQLOnly);
			
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
			(new Objects.SPMetricMetaDataMessage()
			{
				Metric = metricInfo.Metric,
				MessageID = 0,
				EventID = 0,
				HeaderTemplate = @"SQL Server Services Problem on server {0}",
				BodyTemplate = @"SharePoint Server {0} - There is a problem with one of the SQL Server services:",
				TodoTemplate = "SQL Server Services problem: {2}\n\n on server {0}"
				});

			// Same critical-only defaults on a 0 to 1 range as the SharePoint service metric.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 1,
					DefaultWarningValue = 1,
					DefaultCriticalValue = 1,
					WarningEnabled = false,
					CriticalEnabled = true,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = true
				});
		}


		// Database Schema Version 2.7.1.2
		// Init_Metric_OSServices_IIS
		protected void Init_Metric_OSServices_IIS()
		{
			// The IIS check watches only two services, IISADMIN and W3SVC.
			Objects.SPMetricInfo metricInfo = new Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricInfo();
			metricInfo.Metric = 31076;
			metricInfo.Name = "IIS Server Services Not Running";
			metricInfo.Url = @"http://www.melretro.com/";
			metricInfo.Category = "IIS";
			metricInfo.Rank = 50;
			metricInfo.Type = Objects.SPMetricInfo.MetricType.Failure;
			metricInfo.Description = @"The Internet Information Services (IIS) windows service is not running on the server.";
			metricInfo.IsWMICounter = true;
			metricInfo.WMIObjectName = "Win32_Service";
			metricInfo.WMIObjectCounter = "DisplayName,Started,StartMode,StartName,State,Status";
			metricInfo.WMIGatherAllInstances = false;
			metricInfo.WMIObjectInstance = "IISADMIN,W3SVC";
			metricInfo.IsWindowsService = true;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(metricInfo);

			// Metric 31076 ( IISServices) belongs to metric groups: 1(All), 29(IIS - All Servers), 18(Services - SharePoint WFE Servers), 25(IIS)
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.All);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.IIS_Svr);
			// It is tied to the WFE service alert group rather than to a general SharePoint group.
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.SvcAlertOnlyWFE);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(metricInfo.Metric, (int)RepositoryHelper.BUILTIN_METRIC_GROUPS.HC_SvcAlertOnlyIIS);
			
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage
			(new Objects.SPMetricMetaDataMessage()
			{
				Metric = metricInfo.Metric,
				MessageID = 0,
				EventID = 0,
				HeaderTemplate = @"IIS Server Services Problem on server {0}",
				BodyTemplate = @"SharePoint Server {0} - There is a problem with one of the IIS Server services:",
				TodoTemplate = "IIS Server Services problem: {2}\n\n on server {0}"
				});


			// These critical-only defaults are the same as the other two service metrics'; a
			// change to one is not carried to the others.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(
				new Objects.SPMetricMetaData()
				{
					Metric = metricInfo.Metric,
					MinValue = 0,
					MaxValue = 1,
					DefaultWarningValue = 1,
					DefaultCriticalValue = 1,
					WarningEnabled = false,
					CriticalEnabled = true,
					DoNotifications = true,
					DefaultMessageID = 0,
					AlertEnabledDefault = true
				});
		}

	}
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;
using BBS.TracerX;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// This is the object that gets registered in Remoting and published in the config file. 
    /// This object exposes methods through remoting for client applications to call .
    /// This is also the object that checks for license as well as check if the client has necessary granular permissions for the method itself.
    /// NOTE : This is also the object that NEEDS to be operating under credentials that are privileged and can run out SharePoint Queries
    /// </summary>
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        #region Reports polling methods

        /// <summary>
        /// This returns 3 tables 
        /// Content, Storage, and Sites
        /// Content contains : Farm, Web Application, and Site Collection information
        /// </summary>
        /// <param name="farmID"></param>
        /// <param name="uTCStartDate"></param>
        /// <param name="uTCEndDate"></param>
        /// <returns></returns>
        public DataSet Report_FarmContentGraph(int farmID ,DateTime uTCStartDate, DateTime uTCEndDate)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // Assembles the farm content graph data for one farm between two UTC instants. Any
                // query failure reaches the client as a plain Exception that carries only the
                // combined message text.
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    // The try sits inside the impersonation block, so the service identity is
                    // released on both the success path and the failure path.
                    try
                    {
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetFarmContentGraph(farmID, uTCStartDate, uTCEndDate);
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing as a new plain Exception gives remoting clients the combined
                        // text of the whole inner-exception chain. The original exception type and
                        // stack trace are not carried to the client.
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }

                // The data set is returned only after the impersonation scope has closed, so
                // nothing after the query runs under the service identity.
                return ds;
            }
        }


        #region Alerts history
        /// <summary>
        /// Alert history for a whole farm over a caller-supplied date range. Both active and
        /// cleared alerts are included, because the filter turns off ShowOnlyActive and
        /// ShowCurrentAlerts.
        /// </summary>
        public DataSet Report_AlertHistoryFarms(int farmID, DateTime startDate, DateTime endDate)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // We want to return the underlying typed dataset.
                        // We use a dataset instead of our collections to reduce the size of the object that gets returned.

                        // Pass everything to a method in a helper that does the actual fetch for us.
                       ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPAlerts_byFilter(new Objects.SPAlertFilter
                       {
                           ShowOnlyActive = false,
                           ShowCurrentAlerts = false,
                           SPFarmID = farmID,
                            UseCustomDateRange = true,
                            CustomDateBegin = startDate,
                            CustomDateEnd = endDate
                       });
                        // Setting the DateTime mode to Unspecified stops DataSet serialization
                        // from shifting the times by the difference between the server's and the
                        // client's time zones. The clock values stored in the repository reach the
                        // client unchanged.
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        // The original exception type is replaced here, so callers can only tell
                        // failures apart by the message text.
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }

                return ds;
            }
        }
        /// <summary>
        /// Alert history narrowed to a farm, server and monitored page. The pageMetricsOnly
        /// argument is passed through as AllPageMetrics, and server-level and content-summary
        /// metric groups are always switched off for this report.
        /// </summary>
        public DataSet Report_AlertHistory(
            int farmID,
            int serverID,
            int pageId,
            bool pageMetricsOnly,
            DateTime startDate,
            DateTime endDate)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {                  
                        // Only the custom date range decides the time window here. The active and
                        // current-alert switches stay off so that historical alerts inside the
                        // range are included.
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPAlerts_byFilter(new Objects.SPAlertFilter
                        {
                            ShowOnlyActive = false,
                            ShowCurrentAlerts = false,
                            SPFarmID = farmID,
                            SPServerID = serverID,
                            SPMonitoredPageID = pageId,
                            AllPageMetrics = pageMetricsOnly,
                            AllServerMetrics = false,
                            AllContentSummaryMetrics = false,
                            UseCustomDateRange = true,
                            CustomDateBegin = startDate,
                            CustomDateEnd = endDate
                        });
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }

                return ds;
            }
        }

        /// <summary>
        /// Same filter as Report_AlertHistory, except that only content-summary metrics are
        /// switched on. Page and server metric groups are always off.
        /// </summary>
        public DataSet Report_AlertHistoryContentSummary(
           int farmID,
           int serverID,
           int pageId,
           DateTime startDate,
           DateTime endDate)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPAlerts_byFilter(new Objects.SPAlertFilter
                        {
                            ShowOnlyActive = false,
                            ShowCurrentAlerts = false,
                            SPFarmID = farmID,
                            SPServerID = serverID,
                            SPMonitoredPageID = pageId,
                            AllPageMetrics = false,
                            AllServerMetrics = false,
                            AllContentSummaryMetrics = true,
                            UseCustomDateRange = true,
                            CustomDateBegin = startDate,
                            CustomDateEnd = endDate
                        });
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }

                return ds;
            }
        }

        #endregion
        #region OS stats

        #region Reports

        /// <summary>
        /// Operating-system statistics for one server. UTCOffset and interval are passed to the
        /// repository helper unchanged, so their units are whatever that helper expects.
        /// </summary>
        public DataSet Report_OSStatistics(
            CoreGlobals.ReportingStatType statisticType,
            int serverID,
            DateTime startDate,
            DateTime endDate,
            int UTCOffset,
            int interval)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // We want to return the underlying typed dataset.
                        // We use a dataset instead of our collections to reduce the size of the object that gets returned.

                        // Pass everything to a method in a helper that does the actual fetch for us.
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetOSStatistics(
                            statisticType, serverID, startDate, endDate, UTCOffset, interval);
                        // The DateTime mode is fixed before the set leaves the service, so
                        // remoting does not re-interpret the row times in the client's time zone.
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        // A bare throw keeps the original exception type and stack trace. This is
                        // unlike the report methods that wrap the failure into a new Exception.
                        throw;
                    }
                }

                return ds;
            }
        }
		/// <summary>
		/// Returns one data set per metric of the chosen report, followed by one final set that
		/// holds all of those metrics together. For example, a report with 3 metrics yields 4 data
		/// sets, and the fourth contains the three combined. Callers that index into the list
		/// depend on this order.
		/// </summary>
		public List<DataSet> Report_CustomStats(bool builtinReport, int ReportID, int serverID, DateTime startDate, DateTime endDate, int UTCOffset, int interval)
		{
            List<DataSet> arrReturnList = new List<DataSet>();

			// Use TracerX diagnostic logging in all methods.
			using (logX.DebugCall())
			{
				DataSet ds = null;

				// Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
				CheckServerStateAndUserAccess();

				// This is very important.  The remoting object accesses outside services as though it were some user.  
				// Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
				// (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
				{
					try
					{
					 	// builtinReport picks which metric table the report ID is looked up in.
					 	// The same ReportID can therefore mean different reports depending on this
					 	// flag.
					 	List<Objects.SPCustomReportMetric> mets = null;
					    // Pass everything to a method in a helper that does the actual fetch for us.
                        if (builtinReport)
                            mets = Helpers.RepositoryHelper.GetSPBuiltinReportMetrics_byReportID(ReportID);
                        else
                            mets = Helpers.RepositoryHelper.GetSPCustomReportMetrics_byReportID(ReportID);

                        // A report with no metrics is treated as an error rather than returning an
                        // empty list. The exception is logged below and rethrown to the client.
                        if (mets == null || mets.Count == 0)
                            throw new Exception("Metric list not defined for custom report " + ReportID);

                        // The per-metric data sets are added in the same order as the metric list,
                        // so position i in the result matches mets[i].
                        for (int i = 0; i < mets.Count; i++)
                        {
                            ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPOSWMIStatistics(
                                serverID, startDate, endDate, UTCOffset, interval, mets[i].Metric);
                            SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                            arrReturnList.Add(ds);
                        }

                        // new add a dataset for combined ordered metrics
                        int[] arrMetrics = new int[mets.Count];
                        // The metric IDs are copied in list order so that the combined query
                        // receives them in the same order as the per-metric sets.
                        for (int i = 0; i < mets.Count; i++)
                        {
                            arrMetrics[i] = mets[i].Metric;
                        }

                        DataSet dsAll = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPOSWMIStatistics(
                            serverID, startDate, endDate, UTCOffset, interval, arrMetrics);
                        SetAllDataSetDateTime(dsAll, DataSetDateTime.Unspecified);
                        // The combined set is always added last, after every per-metric set.
                        arrReturnList.Add(dsAll);
					}
					catch (Exception ex)
					{
                        arrReturnList = null;
						logX.Error("Query Failed: " + ex);
						throw;
					}            
				}

				return arrReturnList;
			}
		}

        
        /// <summary>
        /// Statistics for any number of metric IDs in a single data set. With params, the caller
        /// can pass the metric IDs individually or as one array.
        /// </summary>
        public DataSet Report_SPOSWMIStatistics(
            int serverID,
            DateTime startDate,
            DateTime endDate,
            int UTCOffset,
            int interval,
            params int[] Metrics)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // We want to return the underlying typed dataset.
                        // We use a dataset instead of our collections to reduce the size of the object that gets returned.

                        // Pass everything to a method in a helper that does the actual fetch for us.
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPOSWMIStatistics(
                            serverID, startDate, endDate, UTCOffset, interval, Metrics);
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }

                return ds;
            }
        }


        /// <summary>
        /// Statistics for specific counter instances. Each metric and instance pair is queried on
        /// its own, and all the results are merged into one data set.
        /// </summary>
        public DataSet Report_SPOSWMIStatistics_byInstance(
            int serverID,
            DateTime startDate,
            DateTime endDate,
            int UTCOffset,
            int interval,
            params Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.DynamicCounter[] MetricInstances)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    // The result set is created before the loop. An empty MetricInstances array
                    // therefore returns an empty DataSet instead of null.
                    ds = new DataSet();
                    try
                    {
                        // A null MetricInstances array makes the foreach throw. That exception is
                        // logged and rethrown by the catch below.
                        foreach(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.DynamicCounter dc in MetricInstances)
                        {
                     
                            // Pass everything to a method in a helper that does the actual fetch for us.
                            DataSet data = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetSPOSWMIStatistics_byInstance(
                                serverID, startDate, endDate, UTCOffset, interval, dc.Metric, dc.Instance == null ? "" : dc.Instance);
                            // Merge adds the tables and rows of each result into ds. Where tables
                            // have primary keys, rows with a matching key are combined rather than
                            // duplicated.
                            ds.Merge(data);
                        }
                        
                        // We want to return the underlying typed dataset.
                        // We use a dataset instead of our collections to reduce the size of the object that gets returned.
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }

                return ds;
            }
        }



        #endregion Reports

        #endregion
        #region Top Servers Overview

        /// <summary>
        /// Runs four top-N queries for a farm and returns each through its own out parameter.
        /// numServers is handed to every query as the same limit.
        /// </summary>
        public void Report_TopServers(
            int farmID,
            DateTime startDate,
            DateTime endDate,
            int numServers,
            out DataSet alertsDataSet,
            out DataSet cpuDataSet,
            out DataSet diskDataSet,
            out DataSet memoryDataSet,
            out DataSet iisDataSet)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // Out parameters have to be assigned before the method can return normally, so
                // every set starts as null. A set that is never filled reaches the caller as null.
                alertsDataSet = null;
                cpuDataSet = null;
                diskDataSet = null;
                memoryDataSet = null;
                iisDataSet = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Pass everything to a method in a helper that does the actual fetch for us.
                        alertsDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopServerStats(
                            CoreGlobals.ReportingStatType.TopServerAlerts, farmID, startDate, endDate, numServers);

                        cpuDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopServerStats(
                            CoreGlobals.ReportingStatType.TopServerCPU, farmID, startDate, endDate, numServers);

                        diskDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopServerStats(
                            CoreGlobals.ReportingStatType.TopServerDisk, farmID, startDate, endDate, numServers);

                        memoryDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopServerStats(
                            CoreGlobals.ReportingStatType.TopServerMemory, farmID, startDate, endDate, numServers);

                        // Each set has its DateTime mode fixed separately, because the mode is set
                        // per data set.
                        SetAllDataSetDateTime(alertsDataSet, DataSetDateTime.Unspecified);
                        SetAllDataSetDateTime(cpuDataSet, DataSetDateTime.Unspecified);
                        SetAllDataSetDateTime(diskDataSet, DataSetDateTime.Unspecified);
                        SetAllDataSetDateTime(memoryDataSet, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the server overview object together with the summary data set for one server and
        /// date range.
        /// </summary>
        public void Report_ServerSummary(int serverID, DateTime startDate, DateTime endDate, int UTCOffset,
            out Objects.SPServerOverview serverOverview, out DataSet summaryDataSet)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                serverOverview = null;
                summaryDataSet = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The overview is loaded before the summary query. A failure here means
                        // the summary query is never run.
                        serverOverview = GetServerOverview(serverID, 1);

                        // Pass everything to a method in a helper that does the actual fetch for us.
                        summaryDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetServerSummary(
                            serverID, UTCOffset, startDate, endDate);

                        SetAllDataSetDateTime(summaryDataSet, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the farm summary table in memory, one row per monitored server, instead of
        /// reading it from a single stored query.
        /// </summary>
        public void Report_FarmSummary(int farmID, DateTime startDate, DateTime endDate, int UTCOffset, out Objects.SPFarmOverview farmOverview, out DataSet farmServers)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                farmOverview = null;
                farmServers = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Overview and server list are read first, and the per-server lookups
                        // below run inside the loop.
                        farmOverview = GetFarmOverview(farmID);

                        List<Objects.SPMonitoredServer> servers = GetServers(farmID);

                        // The order of these columns must match the order of the values passed to
                        // Rows.Add below. Changing one without the other puts values in the wrong
                        // columns or fails on the column types.
                        DataTable dtSummary = new DataTable();
                        dtSummary.Columns.Add("ServerID", typeof(int));
                        dtSummary.Columns.Add("ServerName", typeof(string));
                        dtSummary.Columns.Add("UsedAsWFEHost", typeof(string));
                        dtSummary.Columns.Add("UsedAsSQLHost", typeof(string));
                        dtSummary.Columns.Add("PhysicalCPUs", typeof(int));
                        dtSummary.Columns.Add("LogicalCPUs", typeof(int));
                        dtSummary.Columns.Add("PhysicalMemory", typeof(double));
                        dtSummary.Columns.Add("OSVersion", typeof(string));
                        dtSummary.Columns.Add("Severity", typeof(int));

                        // Each server costs two extra repository calls: one for the most recent
                        // counter value and one for its current alerts.
                        foreach (Objects.SPMonitoredServer srv in servers)
                        {
                            string os = srv.OperatingSystem;
                            string osVersion = Melretro.SharePoint.DiagnosticManager.CoreServices.Statics.GetOSVersionString(srv.OSVersion, srv.ServicePackMajorVersion, srv.ServicePackMinorVersion);
							double phMemory = 0.0;

							// Only the most recent sample is requested, and the code below uses
							// only the first entry.
							List<Objects.DynamicCounter> phMemCounter = Helpers.RepositoryHelper.GetSPOSWMIStats_bySPServerID_Metric_MostRecent(srv.SPServerID, 31026);

							// Physical memory stays at 0.0 when no sample is found. Otherwise the
							// value is divided by 1024*1024, which is 1,048,576. For example,
							// 8,589,934,592 becomes 8,192.
							if (phMemCounter.Count > 0)
								phMemory = phMemCounter[0].Cooked / (1024*1024);

                            // Severity reflects the alerts that are current at the time of the
                            // call.
                            List< Objects.SPAlert> currentAlerts = Helpers.RepositoryHelper.GetCurrentSPAlerts_byServer(srv.SPServerID);
                            Objects.SPServerMainStatus serverMainStatus = new Objects.SPServerMainStatus();
                            serverMainStatus.SetStatusFromAlerts(currentAlerts);

                            string serverName = srv.ServerName;
                            // Only the first matching label is applied. A server that is a URL
                            // host and also a cluster member is labelled only "(URL Host)".
                            if(srv.UsedAsURL)
                            {
                                serverName += " (URL Host)";
                            }
                            else if(srv.IsSQLClusterNode)
                            {
                                // A SQL cluster node shows the name of its cluster in parentheses
                                // after the server name.
                                serverName = serverName + " (" + srv.SQLClusterName + ")";
                            }
                            else if(srv.IsSQLClusterMain)
                            {
                                serverName += " (Cluster)";
                            }

                            // URL-host and SQL-cluster-main entries are shown with blank text and
                            // zero hardware columns, since those rows are not described by
                            // hardware values here. A cluster node that is not the main entry
                            // keeps its hardware values.
                            bool UsedAsUrlOrSqlClus = (srv.UsedAsURL || srv.IsSQLClusterMain);

                            // The severity comes from the overall status worked out from the
                            // current alerts, cast to an int so it can be stored in the int
                            // Severity column.
                            int severity = (int) serverMainStatus.Overall;
                            if (srv.IsSQLClusterMain)
                            {
                                severity = 999;       //  high value will show SQL cluster servers at top of list
                            }

                            // The values are given in column order, and each one must match its
                            // column's declared type: int, string, string, string, int, int,
                            // double, string, int.
                            dtSummary.Rows.Add(
                                srv.SPServerID,
                                serverName,
                                UsedAsUrlOrSqlClus ? "" : (srv.UsedAsWFEHost ? "Yes" : "No"),
                                UsedAsUrlOrSqlClus ? "" : (srv.UsedAsSQLHost ? "Yes" : "No"),
                                UsedAsUrlOrSqlClus ? 0 : srv.PhysicalCPUs,
                                UsedAsUrlOrSqlClus ? 0 : srv.LogicalCPUs,
                                UsedAsUrlOrSqlClus ? 0.0 : phMemory,
                                UsedAsUrlOrSqlClus ? "" : os + " (" + osVersion + ")",
                                severity
                                );
                        }
                        // The single summary table is wrapped in a data set with a fixed name, so
                        // the client receives the same shape as from the query-based reports.
                        farmServers = new DataSet("spGetFarmSummary");
                        farmServers.Tables.Add(dtSummary);

                        // The table has no DateTime columns, but the same setting is applied to
                        // keep all report results consistent.
                        SetAllDataSetDateTime(farmServers, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
        }

        #endregion Top Server Overview
        #region Top Pages / SharePoint Pages

        /// <summary>
        /// Three top-N page queries for a farm, each returned through its own out parameter.
        /// numPages is the same limit for all three.
        /// </summary>
        public void Report_TopPages(int farmID, DateTime startDate, DateTime endDate, int numPages,
            out DataSet alertsDataSet, out DataSet loadDataSet, out DataSet downTimeDataSet)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // All out parameters are given a value first, so that every one is assigned on a
                // normal return.
                alertsDataSet = null;
                loadDataSet = null;
                downTimeDataSet = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Pass everything to a method in a helper that does the actual fetch for us.
                        alertsDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopPagesStats(
                            CoreGlobals.ReportingStatType.TopPagesAlerts, farmID, startDate, endDate, numPages);

                        loadDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopPagesStats(
                            CoreGlobals.ReportingStatType.TopPagesLoad, farmID, startDate, endDate, numPages);

                        downTimeDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetTopPagesStats(
                            CoreGlobals.ReportingStatType.TopPagesDownTime, farmID, startDate, endDate, numPages);

                        SetAllDataSetDateTime(alertsDataSet, DataSetDateTime.Unspecified);
                        SetAllDataSetDateTime(loadDataSet, DataSetDateTime.Unspecified);
                        SetAllDataSetDateTime(downTimeDataSet, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
        }

        /// <summary>
        /// Page statistics overall and broken down by front-end server. The page title and address
        /// are returned alongside them.
        /// </summary>
        public void Report_PageStatistics(
            int pageID,
            DateTime startDate,
            DateTime endDate,
            int UTCOffset,
            int interval,
            out string pageName,
            out string pageAddress,
            out DataSet pageDataSet,
            out DataSet pageByWfeDataSet)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                pageDataSet = null;
                pageByWfeDataSet = null;
                // "N/A" is what the caller gets for the name and address when the page record is
                // not found. The statistics queries still run in that case.
                pageName = "N/A";
                pageAddress = "N/A";

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // A missing page does not stop the report. Only a null result is checked.
                        Objects.SPMonitoredPage page = Helpers.RepositoryHelper.GetSPMonitoredPage_byID(pageID);
                        if (page != null)
                        {
                            pageName = page.PageTitle;
                            pageAddress = page.PageURL;
                        }

                        // Pass everything to a method in a helper that does the actual fetch for us.
                        pageDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetPageStatistics(
                            CoreGlobals.ReportingStatType.PageStats, pageID, startDate, endDate, UTCOffset, interval);

                        // The same arguments are used as for the overall query. Only the statistic
                        // type differs, which selects the breakdown by front-end server.
                        pageByWfeDataSet = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetPageStatistics(
                            CoreGlobals.ReportingStatType.PageByWfeStats, pageID, startDate, endDate, UTCOffset, interval);

                        SetAllDataSetDateTime(pageDataSet, DataSetDateTime.Unspecified);
                        SetAllDataSetDateTime(pageByWfeDataSet, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
        }

        #endregion

        #region Content Summary -- Document Composition

        /// <summary>
        /// returns 3 datatables
        /// # of docs per extension type
        /// size of docs, per extension type
        /// count of docs, per web application
        /// </summary>
        /// <param name="sPFarmID"></param>
        /// <returns></returns>
        public DataSet Report_GetDocumentCompositionFarm(int sPFarmID)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // Document composition for a whole farm. A failure is rethrown with its original
                // type preserved.
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetDocumentCompositionFarm(sPFarmID);
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }

                return ds;
            }
        }

        /// <summary>
        /// returns 3 datatables
        /// # of docs per extension type
        /// size of docs, per extension type
        /// count of docs, per site collection
        /// </summary>
        /// <param name="webAppID"></param>
        /// <returns></returns>
        public DataSet Report_GetDocumentCompositionWebApplication(string webAppID)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // The web application is identified by a string ID, unlike the farm and site
                // collection reports, which take an int.
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetDocumentCompositionWebApplication(webAppID);
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }

                return ds;
            }
        }

        /// <summary>
        /// returns 3 datatables
        /// # of docs per extension type
        /// size of docs, per extension type
        /// </summary>
        /// <param name="siteCollectionID"></param>
        /// <returns></returns>
        public DataSet Report_GetDocumentCompositionSiteCollection(int siteCollectionID)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // Composition for one site collection. There is no per-child breakdown at this
                // level, unlike the farm and web application reports.
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetDocumentCompositionSiteCollection(siteCollectionID);
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }

                return ds;
            }
        }




        /// <summary>
        /// returns 3 tables
        /// Content, Storage, and Sites
        /// Content contains : Farm, Web Application, and Site Collection information
        /// </summary>
        /// <param name="sPFarmID"></param>
        /// <returns></returns>
        public DataSet Report_GetFarmStatistics(int sPFarmID)
        {
            // Use TracerX diagnostic logging in all methods.
            using (logX.DebugCall())
            {
                // Farm statistics with no date range. The result reflects whatever the repository
                // currently holds for the farm.
                DataSet ds = null;

                // Always call this first!  It throws an exception if the client's license or password is invalid.  Clients are required to catch the exception.
                CheckServerStateAndUserAccess();

                // This is very important.  The remoting object accesses outside services as though it were some user.  
                // Use this to do things that the user might not have permission to do.  Meta: This is why the user has no permission,
                // (so that they can't do these things), but we have to do these things.
                using (Helpers.Impersonate imp = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Impersonate(
                    ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.Reporting_GetFarmStatistics(sPFarmID); 
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        ds = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }

                return ds;
            }
        }
		#endregion

        #endregion

    }

}

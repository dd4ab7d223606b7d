using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlTypes;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// CoreServices Engine Remote Controller or "RCC".  This class provides the methods that the
    /// configuration tool uses to configure, and query the status of, the CoreServices Engine.
    /// </summary>
    /// <remarks>
    /// This is the centralized location for any and all configuration and control related NET Remoting
    /// services.
    /// </remarks>
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        #region Page Details

        /// <summary>
        /// Gets the list of all page detail stats for all existing page detail jobs from the REPO instead of in-memory objects
        /// </summary>
        /// <returns></returns>
        public List<SPPageDetailStats> GetPageDetailStatsForServer(int SPServerID, int SPMonitoredPageID, DateTime startDate, DateTime endDate, bool includeDetails)
        {
            // Every public method in this class follows the same order. It opens a debug call
            // scope, checks the server state and the user's access, and then impersonates the
            // service identity for repository work. The access check runs before impersonation, so
            // it is evaluated under the caller's own identity.
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The stats come from the repository, not from in-memory job objects. The
                        // start and end dates bound the range.
                        List<SPPageDetailStats> details = RepositoryHelper.GetSPPageDetailStats_bySPServerIDPageID_overRange(SPServerID, SPMonitoredPageID, startDate, endDate);

                        // Turning on includeDetails costs three extra repository calls for each
                        // stat row. For example, 50 rows mean 150 more queries.
                        if (includeDetails)
                            foreach (SPPageDetailStats item in details)
                            {
                                item.htmlControls = RepositoryHelper.GetSPPageDetailHTMLControl(item.SPDetailStatsID);
                                item.webControls = RepositoryHelper.GetSPPageDetailWebControl(item.SPDetailStatsID);
                                item.webParts = RepositoryHelper.GetSPPageDetailWebPart(item.SPDetailStatsID);
                            }

                        return details;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPageDetailStatsForServer", ex);
                        // Using a bare "throw" keeps the original stack trace for the remote
                        // caller after the error has been logged.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a SPPageDetailOverview object which describes the latest state of the Page Detail jobs with
        /// an AsOfUTC of now.
        /// </summary>
        /// <remarks>
        /// This method is deprecated and is now a wrapper around the overloaded version of the method that has
        /// an AsOfUTC parameter.
        /// </remarks>
        /// <returns></returns>
        public SPPageDetailsOverview GetPageDetailOverviewForServer(int SPServerID, int SPMonitoredPageID, int statCount)
        {
            // "Now" is taken in UTC, to match the AsOfUTC parameter of the overload.
            return GetPageDetailOverviewForServer(SPServerID, SPMonitoredPageID, statCount, DateTime.UtcNow);
        }

        /// <summary>
        /// Returns a SPPageDetailOverview object which describes the state of the Page Detail jobs with
        /// a limited number of PageDetailStats, and with stats as oldest as the one that stradles the AsOfUTC.
        /// </summary>
        /// <returns></returns>
        public SPPageDetailsOverview GetPageDetailOverviewForServer(int SPServerID, int SPMonitoredPageID, int statCount, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The constructor does all of the work, so any error it raises is logged
                        // here under this method's name.
                        SPPageDetailsOverview overview = new SPPageDetailsOverview(SPServerID, SPMonitoredPageID, statCount, AsOfUTC);
                        return overview;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPageDetailOverviewForServer", ex);
                        throw;
                    }
                }
            }
        }
        #endregion

        #region SPMessageText
        /// <summary>
        /// Returns a list of all SPMessageText records in the repository.
        /// </summary>
        /// <returns></returns>
        public List<SPMessageText> GetAllMessageTextRecords()
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetSPMessageText();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetAllMessageTextRecords", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the SPMessageText message at the specified ID.
        /// </summary>
        /// <param name="SPMessageTextID"></param>
        /// <returns></returns>
        public SPMessageText GetMessageTextRecordByID(int SPMessageTextID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetSPMessageText_byID(SPMessageTextID);
                    }
                    catch (Exception ex)
                    {
                        // The log tag names GetAllMessageTextRecords, so errors from this method
                        // appear under that name.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetAllMessageTextRecords", ex);
                        throw;
                    }
                }
            }
        }
        #endregion

        #region SPAlert
        /// <summary>
        /// Returns a list of all SPAlert records in the repository.
        /// </summary>
        /// <returns></returns>
        public List<SPAlert> GetAllAlerts()
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetSPAlerts();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetAllAlerts", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of all SPAlert current records in the repository.  Current alerts are the
        /// most recent alerts from each server/metric or farm/metric.  If a server's alert is set
        /// to cleared, which is the case with performance alerts that have returned to normal, then
        /// the current alert for that server isn't included in the list.
        /// </summary>
        /// <returns></returns>
        public List<SPAlert> GetCurrentAlerts()
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetCurrentSPAlerts();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCurrentAlerts", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of all SPAlert current records for the specified farm.  Current alerts are the
        /// most recent alerts from each server/metric or farm/metric.  If a server's alert is set
        /// to cleared, which is the case with performance alerts that have returned to normal, then
        /// the current alert for that server isn't included in the list.
        /// </summary>
        /// <returns></returns>
        public List<SPAlert> GetCurrentAlertsForFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetCurrentSPAlerts_byFarm(SPFarmID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCurrentAlertsForFarm", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of all SPAlert current records for the specified server.  Current alerts are the
        /// most recent alerts from each server/metric for the specified server.  If a server's alert 
        /// is set to cleared, which is the case with performance alerts that have returned to normal, 
        /// then the current alert for that server/metric isn't included in the list.
        /// </summary>
        /// <returns></returns>
        public List<SPAlert> GetCurrentAlertsForServer(int SPServerID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetCurrentSPAlerts_byServer(SPServerID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCurrentAlertsForServer", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of all SPAlert current records for the specified server and page.  Current alerts are the
        /// most recent alerts from each server/metric for the specified server and page.  If a server/page's alert 
        /// is set to cleared, which is the case with performance alerts that have returned to normal, 
        /// then the current alert for that server/metric isn't included in the list.
        /// </summary>
        /// <returns></returns>
        public List<SPAlert> GetCurrentAlertsForPage(int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetCurrentSPAlerts_byPage(SPMonitoredPageID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCurrentAlertsForPage", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// GetAlertsWithFilter.  Use the SPAlertFilter parameter to define a filter for the request.  Filter options are:
        /// SPFarmID:  Brings the alerts for the given farm.
        /// SPServerID:  Set to 0 for all servers or valid ID to get alerts for the specific server.
        /// SPMonitoredPageID:  Set to 0 for all pages or valid ID to get alerts for the specific page.
        /// RaisedMin:  Set to the minimum date and time by which to filter the alerts.
        /// RaisedMax:  Set to the maximum date and time by which to filter the alerts.
        /// MinSeverity:  Set to the minimum severity alert to return for the specific query.
        /// ShowCurrentAlerts:  Set to true to include current alerts or false to include historical alerts.
        /// </summary>
        /// <param name="filter">SPAlertFilter object</param>
        /// <returns>List of SPAlert objects.</returns>
        public List<SPAlert> GetAlertsWithFilter(SPAlertFilter filter)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // ShowCurrentAlerts picks between two queries: the latest alert per key,
                        // or the filtered history.
                        if (filter.ShowCurrentAlerts)
                            return RepositoryHelper.GetCurrentSPAlerts_byFilter(filter);
                        else
                            return RepositoryHelper.GetSPAlerts_byFilter(filter);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetAlertsWithFilter", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// GetAlertsWithFilter_NoMessages.  Use the SPAlertFilter parameter to define a filter for the request.  Filter options are:
        /// SPFarmID:  Brings the alerts for the given farm.
        /// SPServerID:  Set to 0 for all servers or valid ID to get alerts for the specific server.
        /// SPMonitoredPageID:  Set to 0 for all pages or valid ID to get alerts for the specific page.
        /// RaisedMin:  Set to the minimum date and time by which to filter the alerts.
        /// RaisedMax:  Set to the maximum date and time by which to filter the alerts.
        /// MinSeverity:  Set to the minimum severity alert to return for the specific query.
        /// ShowCurrentAlerts:  Set to true to include current alerts or false to include historical alerts.
        /// 
        /// This method intentionally returns alerts without messages, which are much faster.
        /// </summary>
        /// <param name="filter">SPAlertFilter object</param>
        /// <returns>List of SPAlert objects.</returns>
        public List<SPAlert> GetAlertsWithFilter_NoMessages(SPAlertFilter filter)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        List<SPAlert> alerts = null;
                        if (filter.ShowCurrentAlerts)
                        {
                            alerts = RepositoryHelper.GetCurrentSPAlerts_byFilter(filter);
                        }
                        else
                        {
                            alerts = RepositoryHelper.GetSPAlerts_byFilter(filter);
                        }

                        // Heading and Message are set to empty strings, not null. The alert list
                        // is assumed to be non-null, as it is in the sibling method.
                        foreach (SPAlert alert in alerts)
                        {
                            alert.Heading = "";
                            alert.Message = "";
                        }

                        return alerts;
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged under the GetAlertsWithFilter name.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetAlertsWithFilter", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the alert record to cleared.  If the ID is invalid, you'll get an error.
        /// </summary>
        /// <returns></returns>
        public void ClearAlert(int SPAlertID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        //first, let's get this alert
                        SPAlert alert = RepositoryHelper.GetSPAlert_byID(SPAlertID);
                        if (alert == null)
                            throw new Exception("Invalid Alert ID: " + SPAlertID);

                        // Alerts fall into three kinds, and each kind defines "current" by a
                        // different key. A server alert is keyed by server, metric and instance. A
                        // page alert is keyed by server, page and metric. A content summary alert
                        // is keyed by farm, metric and instance. The clear is refused whenever a
                        // newer alert exists under the same key, so a caller working from a stale
                        // list cannot clear an alert that has already been superseded.
                        if (!MetricCache.IsPageMetric(alert.Metric) && !MetricCache.IsContentSummaryMetric(alert.Metric))
                        {
                            //if it's a server alert, we wanna make sure this alert is the "current" alert for this server
                            List<SPAlert> alerts = RepositoryHelper.GetCurrentSPAlerts_byServer(alert.SPServerID);
                            foreach (SPAlert a in alerts)
                            {
                                // Instance names are compared without regard to case, so "Total"
                                // and "total" count as the same instance. The first current alert
                                // that matches on metric and instance decides the outcome. If none
                                // matches, nothing blocks the clear.
                                if (a.Metric == alert.Metric && String.Compare(alert.Instance, a.Instance, true) == 0)
                                {
                                    // For server alerts, any current alert whose ID differs is
                                    // treated as newer, not only one with a higher ID.
                                    if (a.AlertID != alert.AlertID)
                                        throw new Exception("A newer alert for this server and metric exists in the database.  Please refresh and clear the most current alert.");
                                    else
                                        break;
                                }
                            }
                        }
                        else if (MetricCache.IsPageMetric(alert.Metric))
                        {
                            //if it's a page alert, we wanna make sure this alert is the "current" alert for this server/page combo
                            List<SPAlert> alerts = RepositoryHelper.GetCurrentSPAlerts_byServerPage(alert.SPServerID, alert.SPMonitoredPageID);

                            // Only the metric is matched here, not the instance, and FindAlert
                            // returns at most one alert. If there is no current alert for this
                            // server and page, the clear goes ahead.
                            SPAlert item = SPAlert.FindAlert(alerts, alert.Metric);
                            // An ID higher than this alert's ID counts as newer. This assumes
                            // alert IDs rise as alerts are raised.
                            if (item != null && item.AlertID > alert.AlertID)
                                throw new Exception("A newer alert for this server and page exists in the database.  Please refresh and clear the most current alert.");
                        }
                        else if (MetricCache.IsContentSummaryMetric(alert.Metric))
                        {
                            // The filter sets only the farm and the metric. Every other filter
                            // field keeps the value given by the SPAlertFilter constructor.
                            SPAlertFilter filter = new SPAlertFilter();
                            filter.SPFarmID = alert.SPFarmID;
                            filter.Metric = alert.Metric;
                            List<SPAlert> alerts = RepositoryHelper.GetCurrentSPAlerts_byFilter(filter);
                            // Here the match is on instance alone. The metric is already fixed by
                            // the filter above.
                            SPAlert item = SPAlert.FindAlert(alerts, alert.Instance);
                            if (item != null && item.AlertID > alert.AlertID)
                                throw new Exception("A newer alert for this Farm, Metric and Instance exists in the database.  Please refresh and clear the most current alert.");
                        }

                        // This is reached only after the newer-alert check for the alert's kind
                        // has passed. If a metric is neither a page metric nor a content summary
                        // metric, it is handled as a server alert.
                        RepositoryHelper.ClearAlert(SPAlertID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.ClearAlert", ex);
                        throw;
                    }
                }
            }
        }
        #endregion
        #region Servers

        /// <summary>
        /// This method forces a server to report overview information live instead 
        /// of from the repository.
        /// </summary>
        /// <param name="SPServerID"></param>
        /// <returns></returns>
        public SPServerOverview GetLiveServerOverview(int SPServerID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Scheduler.RunWithTimeoutMethod runWithTimeoutMethod = null;
                        SPMonitoredServer server = RepositoryHelper.GetSPMonitoredServer_byID(SPServerID);

                        if (server == null)
                            throw new Exception("The requested server is unknown. Server ID = " + SPServerID);

                        // Live collection runs only when the server is active, the server holds an
                        // active license, and the global license has not expired. The license
                        // expiration is compared with local time, not UTC. If any of these
                        // conditions fails, the overview below is served from stored data without
                        // a refresh.
                        if (server.Active && server.HasActiveLicense && LicenseHelper.CurrentLicense.Expiration >= DateTime.Now)
                        {
                            try
                            {
                                string taskName = "GetLiveServerOverview - GetPerfMetrics";

                                // The job timeout setting is read as a number of seconds. For
                                // example, a setting of 90 gives a limit of 00:01:30.
                                TimeSpan jobTimeout = new TimeSpan(0, 0, CoreGlobals.CollectionService_JobTimeout);
                                // The method is always null at this point. Building the delegate
                                // here keeps the server captured from the lookup above.
                                if (runWithTimeoutMethod == null)
                                    runWithTimeoutMethod = () =>
                                    {
                                        GatherOneServerPerfMetrics job = new GatherOneServerPerfMetrics(server.SPFarmID, server);
                                        job.SubJobPerform();
                                    };
                                // using the scheduler to just for timing purposes. We don't really want to schedule it.
                                // We catch them here and log them, then rethrow the exception
                                Scheduler.RunWithTimeout(taskName, jobTimeout, runWithTimeoutMethod);
                            }
                            catch (Exception e)
                            {
                                logX.ErrorFormat("Error calling server for performance metrics: {0}", e.Message);
                                // Writing "throw e" instead of "throw" resets the stack trace to
                                // this line. The outer catch then logs the same exception a second
                                // time.
                                throw e;
                            }
                        }

                        // The overview is read after the live job has finished. Any metrics that
                        // job stored can therefore appear in the result.
                        return GetServerOverview(server.SPServerID, 0);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetLiveServerOverview", ex);
                        throw;
                    }
                }
            }
        }

        public void UpdateSPMonitoredServer(SPMonitoredServer server)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The repository's Add call is used both to insert and to save changes to
                        // an existing server.
                        RepositoryHelper.AddSPMonitoredServer(server);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.EditServer", ex);
                        throw;
                    }
                }
            }
        }

        public void UpdateSPMonitoredServers(List<SPMonitoredServer> servers)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Each server is saved on its own, so a failure part way through leaves
                        // the earlier servers already saved.
                        foreach (SPMonitoredServer server in servers)
                        {
                            RepositoryHelper.AddSPMonitoredServer(server);
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.EditServers", ex);
                        throw;
                    }
                }
            }
        }

        public void SetServerActive(int SPServerID, bool active)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPMonitoredServer server = RepositoryHelper.GetSPMonitoredServer_byID(SPServerID);
                        if (server == null)
                            throw new Exception("Invalid Server ID: " + SPServerID);

                        // The new active state is saved first, so the job started below sees the
                        // server as active.
                        server.Active = active;
                        RepositoryHelper.AddSPMonitoredServer(server);

                        if (active)
                        {
                            // Turning a server on starts performance gathering for the whole farm
                            // straight away, outside the normal schedule. Turning it off creates
                            // alerts that mark the server as disabled.
                            GatherServerPerfMetrics job = new GatherServerPerfMetrics(server.SPFarmID);
                            ServiceEngine.Instance.RunJobOutOfBounds(job);
                        }
                        else
                        {
                            server.CreateDisabledAlerts();
                        }

                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.SetServerActive", ex);
                        throw;
                    }
                }
            }
        }

        public void SetPageActive(int SPMonitoredPageID, bool Active, bool doLoadTime, bool doComponentLoadTime, int SPFarmID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPMonitoredPage page = RepositoryHelper.GetSPMonitoredPage_byID(SPMonitoredPageID);
                        if (page == null)
                            throw new Exception("Invalid Page ID: " + SPMonitoredPageID);

                        // The flags are saved before any job starts. Each enabled kind of
                        // measurement starts its own job, outside the normal schedule, for this
                        // page's scheduling group.
                        page.Active = Active;
                        page.DoLoadTime = doLoadTime;
                        page.DoComponentLoadTime = doComponentLoadTime;
                        RepositoryHelper.AddSPMonitoredPage(page);

                        if (Active)
                        {
                            if (page.DoLoadTime)
                            {
                                // The farm ID passed in by the caller is used here, not one read
                                // from the page record.
                                GatherPageLoadTimes job = new GatherPageLoadTimes(SPFarmID, page.PageLoadSchedulingGroup);
                                ServiceEngine.Instance.RunJobOutOfBounds(job);
                            }

                            if (page.DoComponentLoadTime)
                            {
                                // The component job uses the same PageLoadSchedulingGroup as the
                                // load-time job.
                                GatherPageDetailLoadTimes job = new GatherPageDetailLoadTimes(SPFarmID, page.PageLoadSchedulingGroup);
                                ServiceEngine.Instance.RunJobOutOfBounds(job);
                            }
                        }
                        else
                        {
                            page.CreateDisabledAlerts();
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.SetPageActive", ex);
                        throw;
                    }
                }
            }
        }

        public SPMonitoredPage AddPage(int SPFarmID, string URL, string Name, bool DoLoadTime, bool DoComponentLoadTime, bool RunAgainstAllWFEs, bool OnlyUseURLServer, int LoadSchedulingGroup, int ComponentSchedulingGroup, List<int> specificServers)
        {
            // This overload always passes false and then true for the two trailing arguments of
            // the full overload.
            return AddPage(SPFarmID, URL, Name, DoLoadTime, DoComponentLoadTime, RunAgainstAllWFEs, OnlyUseURLServer, LoadSchedulingGroup, ComponentSchedulingGroup, specificServers, false, true);
        }
        #endregion


    }
}

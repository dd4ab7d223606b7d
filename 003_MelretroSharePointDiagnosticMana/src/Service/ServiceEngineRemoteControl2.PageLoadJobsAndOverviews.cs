/*
 * Remote-control entry points on the service engine that run page-load collection jobs and
 * assemble status overviews for a server, a farm's servers and pages, and the home page. Every
 * public method except GetHomePageOverview has the same shape: it opens a debug call scope, calls
 * CheckServerStateAndUserAccess, impersonates the service identity, and does its repository work
 * inside a try block that logs and rethrows. The job methods build a five-worker WorkQueue, hand
 * it to a gather job, call Perform and then block on WaitAll. The overview methods read servers,
 * alerts and statistics through RepositoryHelper and compute status rollups from the current
 * alerts. They also null out history lists once they have copied the few fields they need.
 * GetHomePageOverview combines repository counts, an alert summary and the current license summary
 * into one statistics object.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using System.Security.Principal;
using System.Management;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using BlackHen.Threading;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;
using System.Security.Cryptography;   //HashAlgorithm
using System.Security.Cryptography.X509Certificates; //X509Certificate2
using System.Web.Services;
using System.IO.Compression;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        /// <summary>
        /// Runs the page-load gather job for a farm with level argument 3 and returns only after
        /// its queued work has finished. Access is checked before impersonation starts, so a caller
        /// who fails the check never runs anything under the service identity.
        /// </summary>
        public void RunJob_GatherPageLoadTimes_High(int SPFarmID)
        {
            // Disposing the CallEnder closes the debug call scope, including when an exception
            // leaves the block.
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                // Impersonation lasts only for this using block, so repository and job work below
                // runs as the service identity. It is reverted on dispose even when the job
                // throws.
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    
                    try
                    {
                        // Concurrency and worker threads are both capped at 5, so at most five
                        // queued tasks run at once whatever the size of the farm.
                        WorkQueue logtasks = new WorkQueue();
                        logtasks.ConcurrentLimit = 5;
                        logtasks.WorkerPool.MaxThreads = 5;
                        // The job is handed the queue to place its work on. The third argument is
                        // the only thing that differs between High (3), Medium (2) and Low (1).
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherPageLoadTimes x = new Jobs.GatherPageLoadTimes(SPFarmID, logtasks,3);
                        x.Perform();
                        // WaitAll blocks until the queue drains. Without it the method would
                        // return to the remote caller while queued work is still running.
                        logtasks.WaitAll();
                    }
                    catch (Exception ex)
                    {
                        // Logs and then rethrows with a bare throw, so the caller gets the
                        // original exception and stack trace. The same message text is used for
                        // all three levels, so the log does not tell them apart.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherPageLoadTimes", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the High variant, but passes level 2 to GatherPageLoadTimes.
        /// </summary>
        public void RunJob_GatherPageLoadTimes_Medium(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {

                    try
                    {
                        WorkQueue logtasks = new WorkQueue();
                        logtasks.ConcurrentLimit = 5;
                        logtasks.WorkerPool.MaxThreads = 5;
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherPageLoadTimes x = new Jobs.GatherPageLoadTimes(SPFarmID, logtasks,2);
                        x.Perform();
                        logtasks.WaitAll();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherPageLoadTimes", ex);
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Same as the High variant, but passes level 1 to GatherPageLoadTimes.
        /// </summary>
        public void RunJob_GatherPageLoadTimes_Low(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {

                    try
                    {
                        WorkQueue logtasks = new WorkQueue();
                        logtasks.ConcurrentLimit = 5;
                        logtasks.WorkerPool.MaxThreads = 5;
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherPageLoadTimes x = new Jobs.GatherPageLoadTimes(SPFarmID, logtasks,1);
                        x.Perform();
                        logtasks.WaitAll();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherPageLoadTimes", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Detail-load counterpart of the page-load jobs; it passes 3 to GatherPageDetailLoadTimes.
        /// Queue limits, waiting and error handling are identical.
        /// </summary>
        public void RunJob_GatherPageDetailLoadTimes_High(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {

                    try
                    {
                        WorkQueue logtasks = new WorkQueue();
                        logtasks.ConcurrentLimit = 5;
                        logtasks.WorkerPool.MaxThreads = 5;
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherPageDetailLoadTimes x = new Jobs.GatherPageDetailLoadTimes(SPFarmID, logtasks, 3);
                        x.Perform();
                        logtasks.WaitAll();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherPageDetailLoadTimes", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Detail-load job with level 2; otherwise the same as the High variant.
        /// </summary>
        public void RunJob_GatherPageDetailLoadTimes_Medium(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {

                    try
                    {
                        WorkQueue logtasks = new WorkQueue();
                        logtasks.ConcurrentLimit = 5;
                        logtasks.WorkerPool.MaxThreads = 5;
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherPageDetailLoadTimes x = new Jobs.GatherPageDetailLoadTimes(SPFarmID, logtasks, 2);
                        x.Perform();
                        logtasks.WaitAll();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherPageDetailLoadTimes", ex);
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Detail-load job with level 1; otherwise the same as the High variant.
        /// </summary>
        public void RunJob_GatherPageDetailLoadTimes_Low(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {

                    try
                    {
                        WorkQueue logtasks = new WorkQueue();
                        logtasks.ConcurrentLimit = 5;
                        logtasks.WorkerPool.MaxThreads = 5;
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherPageDetailLoadTimes x = new Jobs.GatherPageDetailLoadTimes(SPFarmID, logtasks, 1);
                        x.Perform();
                        logtasks.WaitAll();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherPageDetailLoadTimes", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a live overview of one server and throws "Server not found." when the ID has no
        /// record. It fills the service list, the query-success flag, IIS fields, current alerts,
        /// an OS snapshot, WMI services and two rollups, all computed against the present time.
        /// </summary>
        public Objects.SPServerOverview GetServerOverview(int SPServerID, int statsCount)
        { 
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Objects.SPServerOverview overview = new Objects.SPServerOverview();
                        overview.server = RepositoryHelper.GetSPMonitoredServer_byID(SPServerID);
                        if (overview.server == null)
                            throw new Exception("Server not found.");
                        overview.statusRollup = new Objects.SPServerMainStatus();
                        overview.pageStatusRollup = new Objects.SPPageStatusRollup();
                        // liveStatusRollup is left null in this overview.
                        overview.liveStatusRollup = null;
                        overview.server.services = RepositoryHelper.GetSPServerServices_bySPServerID(SPServerID);
                        
                        // Only the newest OS statistics record is fetched (max 1). Its
                        // ServerQuerySucceeded flag is copied and the list is then dropped, so the
                        // returned object carries no history. A missing record counts as a failed
                        // query.
                        overview.statHistory = RepositoryHelper.GetSPOSStatistics_bySPServerID_wMax(SPServerID, 1);
                        if (overview.statHistory == null || overview.statHistory.Count == 0)
                        {
                            overview.ServerQuerySucceeded = false;
                        }
                        else
                        {
                            overview.ServerQuerySucceeded = overview.statHistory[0].ServerQuerySucceeded;
                        }
                        overview.statHistory = null;
                        overview.iisHistory = RepositoryHelper.GetSPIISStatistics_bySPServerID_wMax(SPServerID, 1);
                        // The Count check guards the [0] index. With no IIS record, the version
                        // and state fields keep their defaults, and iisHistory stays as the empty
                        // list rather than being set to null.
                        if (overview.iisHistory.Count != 0)
                        {
                            overview.IISVersion = overview.iisHistory[0].IISVersion;
                            overview.IISServiceState = overview.iisHistory[0].IISServiceState;
                            overview.ASPNetVersion = overview.iisHistory[0].ASPNetVersion;
                            overview.iisHistory = null;
                        }
                        // Alerts are fetched once and shared by the OS snapshot, the status rollup
                        // and the page rollup, so all three reflect the same alert set.
                        overview.currentAlerts = RepositoryHelper.GetCurrentSPAlerts_byServer(SPServerID);
                        overview.osSnapshot = new Objects.SPStatCollection(overview.server.SPServerID, overview.currentAlerts);
                        overview.osServices = RepositoryHelper.GetSPOSWMIServices_bySPServerID_MostRecent(overview.server.SPServerID);
                        overview.statusRollup.SetStatusFromAlerts(overview.currentAlerts);
                        // The page rollup is evaluated at DateTime.UtcNow; the AsOf overload
                        // passes its AsOfUTC here instead.
                        overview.pageStatusRollup.SetStatusFromServer(overview.server, overview.currentAlerts, DateTime.UtcNow);

                        return overview;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetServerOverview", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Point-in-time variant: the OS statistics record, alerts, OS snapshot, WMI services and
        /// page rollup all use AsOfUTC instead of the present. The server record, service list and
        /// IIS fields are read the same way as in the live overload.
        /// </summary>
        public Objects.SPServerOverview GetServerOverview(int SPServerID, int statsCount, DateTime AsOfUTC)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Objects.SPServerOverview overview = new Objects.SPServerOverview();
                        overview.server = RepositoryHelper.GetSPMonitoredServer_byID(SPServerID);
                        if (overview.server == null)
                            throw new Exception("Server not found.");
                        overview.statusRollup = new Objects.SPServerMainStatus();
                        overview.pageStatusRollup = new Objects.SPPageStatusRollup();
                        overview.liveStatusRollup = null;
                        overview.server.services = RepositoryHelper.GetSPServerServices_bySPServerID(SPServerID);

                        // Newest OS statistics record as of AsOfUTC, again limited to one. An
                        // empty or null result sets ServerQuerySucceeded to false.
                        overview.statHistory = RepositoryHelper.GetSPOSStatistics_bySPServerID_AsOf_wMax(SPServerID, AsOfUTC, 1);
                        if (overview.statHistory == null || overview.statHistory.Count == 0)
                        {
                            overview.ServerQuerySucceeded = false;
                        }
                        else
                        {
                            overview.ServerQuerySucceeded = overview.statHistory[0].ServerQuerySucceeded;
                        }
                        overview.statHistory = null;
                        overview.iisHistory = RepositoryHelper.GetSPIISStatistics_bySPServerID_wMax(SPServerID, 1);
                        if (overview.iisHistory.Count != 0)
                        {
                            overview.IISVersion = overview.iisHistory[0].IISVersion;
                            overview.IISServiceState = overview.iisHistory[0].IISServiceState;
                            overview.ASPNetVersion = overview.iisHistory[0].ASPNetVersion;
                            overview.iisHistory = null;
                        }
                        overview.currentAlerts = RepositoryHelper.GetCurrentAsOfSPAlerts_byServer(SPServerID, AsOfUTC);
                        overview.osSnapshot = new Objects.SPStatCollection(overview.server.SPServerID, overview.currentAlerts, AsOfUTC);
                        overview.osServices = RepositoryHelper.GetSPOSWMIServices_bySPServerID_MostRecentAsOf(overview.server.SPServerID,AsOfUTC);
                        overview.statusRollup.SetStatusFromAlerts(overview.currentAlerts);
                        overview.pageStatusRollup.SetStatusFromServer(overview.server, overview.currentAlerts, AsOfUTC);

                        return overview;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetServerOverview", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the content databases of the server's farm that are hosted on this server, plus
        /// the farm's configuration database when it lives there too. An unknown server ID throws
        /// with the ID in the message.
        /// </summary>
        public List<Objects.SPWebAppContentDB> GetServerDatabases(int SPServerID, DateTime AsOfUTC)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Objects.SPMonitoredServer server = RepositoryHelper.GetSPMonitoredServer_byID(SPServerID);
                        if (server == null)
                            throw new Exception("Unknown server ID requested: " + SPServerID);

                        // All content databases of the farm are read first. Each then gets its
                        // current site count through one repository call, keyed by web application
                        // ID and database GUID.
                        List<Objects.SPWebAppContentDB> rtn = RepositoryHelper.GetSPWebAppContentDB_bySPFarmID(server.SPFarmID);
                        foreach (Objects.SPWebAppContentDB db in rtn)
                        {
                            db.CurrentSiteCount = RepositoryHelper.GetSPWebAppContentDB_SiteCount(db.WebAppID, db.DBGuid);
                        }

                        // The configuration database row comes from the newest farm statistics
                        // record; with no record, no config row is added. It is appended before
                        // the filter below, so it passes the same server-name test as the content
                        // databases.
                        List<Objects.SPFarmStats> fsHistory = RepositoryHelper.GetSPFarmStats_bySPFarmID_wMax(server.SPFarmID, 1);
                        if (fsHistory.Count != 0)
                        {
                            Objects.SPWebAppContentDB cfg = new Objects.SPWebAppContentDB();
                            cfg.DBName = fsHistory[0].ConfigDBName;
                            cfg.isConfigDB = true;
                            cfg.Server = fsHistory[0].ConfigDBServer;
                            cfg.Size = fsHistory[0].ConfigDBSizeInKB;
                            rtn.Add(cfg);
                        }

                        //filter out non-local DBs
                        for (int i = 0; i < rtn.Count; i++)
                        {
                            // Ordinal, case-insensitive match against the monitored server's name,
                            // so a database whose Server differs in naming form is dropped.
                            // A null Server on any entry, including the config DB
                            // row, throws here and fails the whole call.
                            if (!rtn[i].Server.Equals(server.ServerName, StringComparison.OrdinalIgnoreCase))
                            {
                                rtn.RemoveAt(i);
                                // RemoveAt shifts the next element into slot i, so i is stepped
                                // back to test it. For example, with [A, B] both remote, removing
                                // A at i=0 moves B to index 0, and the decrement makes the next
                                // pass check B instead of skipping it.
                                i--;
                            }
                        }

                        return rtn;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetServerDatabases", ex);
                        throw;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns one lightweight overview per server in the farm, skipping servers flagged
        /// UsedAsURL; an unknown farm ID throws. Unlike GetServerOverview, no services, IIS fields,
        /// OS snapshot or WMI services are loaded.
        /// </summary>
        public List<Objects.SPServerOverview> GetFarmServersOverview(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Objects.SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
                        if (farm == null)
                            throw new Exception("Farm not found.");
                        List<Objects.SPServerOverview> rtn = new List<Objects.SPServerOverview>();
                        List<Objects.SPMonitoredServer> servers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(SPFarmID);
                        foreach (Objects.SPMonitoredServer svr in servers)
                        {
                            if (!svr.UsedAsURL)
                            {
                                Objects.SPServerOverview overview = new Objects.SPServerOverview();
                                overview.server = svr;
                                overview.statusRollup = new Objects.SPServerMainStatus();
                                overview.pageStatusRollup = new Objects.SPPageStatusRollup();
                                // Each server's current alerts feed both rollups, which are
                                // computed against the present UTC time.
                                overview.currentAlerts = RepositoryHelper.GetCurrentSPAlerts_byServer(svr.SPServerID);
                               
                                overview.statusRollup.SetStatusFromAlerts(overview.currentAlerts);
                                overview.pageStatusRollup.SetStatusFromServer(overview.server, overview.currentAlerts, DateTime.UtcNow);

                                // As in GetServerOverview, only the newest OS statistics record is
                                // read for its success flag, and the list is then cleared before
                                // the overview is added.
                                overview.statHistory = RepositoryHelper.GetSPOSStatistics_bySPServerID_wMax(svr.SPServerID, 1);
                                if (overview.statHistory == null || overview.statHistory.Count == 0)
                                {
                                    overview.ServerQuerySucceeded = false;
                                }
                                else
                                {
                                    overview.ServerQuerySucceeded = overview.statHistory[0].ServerQuerySucceeded;
                                }
                                overview.statHistory = null;
                                rtn.Add(overview);
                            }
                        }
                        
                        return rtn;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetFarmServersOverview", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one overview per monitored page in the farm, with the page's current alerts, a
        /// rollup computed from them, and the time of the latest current page-load capture; an
        /// unknown farm ID throws.
        /// </summary>
        public List<Objects.SPPageOverview> GetFarmPagesOverview(int SPFarmID)
        {
            using (Logger.CallEnder logche = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Objects.SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
                        if (farm == null)
                            throw new Exception("Farm not found.");

                        List<Objects.SPPageOverview> rtn = new List<Objects.SPPageOverview>();
                        List<Objects.SPMonitoredPage> pages = RepositoryHelper.GetSPMonitoredPages_byFarmID(SPFarmID);
                        foreach (Objects.SPMonitoredPage pg in pages)
                        {
                            Objects.SPPageOverview overview = new Objects.SPPageOverview();
                            overview.page = pg;
                            overview.currentAlerts = RepositoryHelper.GetCurrentSPAlerts_byPage(pg.SPMonitoredPageID);
                            overview.pageStatusRollup = new Objects.SPPageStatusRollup();
                            // The page rollup is computed only from this page's current alerts,
                            // before the detail-load state is adjusted below.
                            overview.pageStatusRollup.DoRollupFromPageCurrentAlerts(overview.currentAlerts);

                            // serversForPage is left null, so callers get no per-server breakdown
                            // from this method.
                            overview.serversForPage = null;
                            List<Objects.SPServerPageOverview> items = RepositoryHelper.GetSPPageStatistics_CurrentbyPageID(pg.SPMonitoredPageID);
                            // mostRecentPageLoad starts at DateTime.MinValue and keeps the latest
                            // UTCCollectionDateTime among current captures. With no captures it
                            // stays at MinValue.
                            overview.mostRecentPageLoad = DateTime.MinValue;
                            foreach (Objects.SPServerPageOverview detail in items)
                            {
                                if (detail.capture.UTCCollectionDateTime > overview.mostRecentPageLoad)
                                    overview.mostRecentPageLoad = detail.capture.UTCCollectionDateTime;
                            }
                            // An OK detail-load state taken from alerts is lowered to None when
                            // the page has no current detail statistics, so a page with neither
                            // alerts nor detail data does not show OK. Warning and Critical states
                            // are not rechecked.
                            if (overview.pageStatusRollup.PageDetailLoad.State == CoreGlobals.MonitoredStateFlags.OK)
                            {
                                //make sure there has been a current detail load
                                List<Objects.SPServerPageOverview> details = RepositoryHelper.GetSPPageDetailStats_CurrentbyPageID(overview.page.SPMonitoredPageID);
                                if (details.Count == 0)
                                    overview.pageStatusRollup.PageDetailLoad.State = CoreGlobals.MonitoredStateFlags.None;
                            }
                           
                            rtn.Add(overview);
                        }

                        return rtn;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetFarmPagesOverview", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the home page summary: farm, server and page health counts, license state and an
        /// overall state. This method has no debug call scope or try/log block, so exceptions reach
        /// the caller without being logged here.
        /// </summary>
        public Objects.SPOverallStatistics GetHomePageOverview()
        {
            CheckServerStateAndUserAccess();
            using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
            {
                // Totals and disabled counts come from the repository; the alert-derived critical
                // and warning counts below are subtracted from these totals.
                Objects.SPOverallStatistics rtn = RepositoryHelper.GetSPOverviewCounts();

                //Get farm, server, page counts
                List<Objects.SPAlert> alerts = RepositoryHelper.GetCurrentSPAlerts();
                // The summary is built over every current alert in the repository, not over a
                // single farm.
                Objects.SPMetricRollup summary = new Objects.SPMetricRollup(true);
                summary.SummarizeAlerts(alerts);

                //Find out how many OK
                rtn.criticalFarms = summary.CriticalFarms;
                rtn.warningFarms = summary.WarningFarms;
                // OK farms are the total minus critical and warning farms. There is no floor at
                // zero here.
                rtn.okFarms = rtn.totalFarms - rtn.criticalFarms - rtn.warningFarms;

                rtn.criticalServers = summary.CriticalServers;
                rtn.warningServers = summary.WarningServers;
                // Disabled servers are also subtracted, and a negative result is clamped to 0. For
                // example, total 10, critical 2, warning 3, disabled 1 gives 4; total 3, critical
                // 2, warning 2, disabled 0 gives -1, which becomes 0.
                rtn.okServers = rtn.totalServers - rtn.criticalServers - rtn.warningServers - rtn.disabledServers;
                if (rtn.okServers < 0)
                    rtn.okServers = 0;

                rtn.criticalPages = summary.CriticalPages;
                rtn.warningPages = summary.WarningPages;
                // Pages follow the same rule as servers: subtract critical, warning and disabled
                // pages, then clamp at 0.
                rtn.okPages = rtn.totalPages - rtn.criticalPages - rtn.warningPages - rtn.disabledPages;
                if(rtn.okPages < 0)
                    rtn.okPages = 0;

                //License State
                LicenseHelper.CheckLicense(false);
                // CheckLicense(false) runs first and CurrentLicense is read afterwards, so the
                // fields below report whatever state that check leaves behind.
                LicenseSummary enterpriseSummary = LicenseHelper.CurrentLicense;
                
                // With no valid keys, the summary is marked expired and days, licensed farms and
                // licensed servers are forced to 0 whatever the summary holds; IsTrial is still
                // copied.
                if (enterpriseSummary.Status == LicenseStatus.NoValidKeys)
                {
                    rtn.isExpired = true;
                    rtn.isTrial = enterpriseSummary.IsTrial;
                    rtn.daysUntilExpires = 0;
                    rtn.licensedFarms = 0;
                    rtn.licensedServers = 0;
                }
                else
                {
                    // Otherwise isExpired is true only for the Expired status. Days to expiry and
                    // licensed servers come from the summary, and licensedFarms is 0 in this
                    // branch as well.
                    rtn.isExpired = enterpriseSummary.Status == LicenseStatus.Expired;
                    rtn.isTrial = enterpriseSummary.IsTrial;
                    rtn.daysUntilExpires = enterpriseSummary.DaysToExpire;
                    rtn.licensedFarms = 0;
                    rtn.licensedServers = enterpriseSummary.LicensedServers;
                }

                // Scope and license counts are copied in both branches, including when there are
                // no valid keys.
                rtn.licenseScope = enterpriseSummary.Repository;
                rtn.totalLicenses = enterpriseSummary.TotalLicenses;
                rtn.trialLicenses = enterpriseSummary.TrialLicenses;
                rtn.licensesAboutToExpire = enterpriseSummary.LicensesAboutToExpire;
                rtn.licensesExpired = enterpriseSummary.LicensesExpired;
                
                // hideWfeWarning mirrors the CollectionService_SkipWfes setting.
                rtn.hideWfeWarning = CoreGlobals.CollectionService_SkipWfes;
                
                //overall state
                if (rtn.criticalFarms != 0 || rtn.criticalServers != 0 || rtn.criticalPages != 0)
                    rtn.overallState = CoreGlobals.MonitoredStateFlags.Critical;
                else if (rtn.warningFarms != 0 || rtn.warningServers != 0 || rtn.warningPages != 0)
                    rtn.overallState = CoreGlobals.MonitoredStateFlags.Warning;
                else
                    rtn.overallState = CoreGlobals.MonitoredStateFlags.OK;

                // overallState, set just above, takes the worst category. Any critical farm,
                // server or page makes it Critical; otherwise any warning makes it Warning;
                // otherwise it is OK. Disabled counts and license status do not affect it.
                return rtn;
            }
        }
    }
}

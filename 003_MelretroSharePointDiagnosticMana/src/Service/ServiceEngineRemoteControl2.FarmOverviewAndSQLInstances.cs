/*
 * Remote-callable methods on a MarshalByRefObject that read SharePoint farm monitoring data from
 * the repository and write SQL database settings back to it. Each public method first calls
 * CheckServerStateAndUserAccess and then does its repository work inside an Impersonate scope for
 * ServiceEngine.Instance.serviceIdentity. GetFarmOverview gathers alerts, the farm record, page
 * and server rollups, the topology job's last run, database stats and object counts into one
 * SPFarmOverview, and derives an overall farm state from them. The SQL instance, database and file
 * methods pass their arguments through to RepositoryHelper, and the overloads without a time use
 * DateTime.UtcNow as the as-of point. All methods except GetFarmOverview log failures under a
 * fixed method tag and rethrow.
 */
using System;
using System.Collections.Generic;
using BBS.TracerX;
using HtmlAgilityPack;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Ionic.Zip;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// Remote Control for Service Engine 2.0
    /// - Uses ServiceEngine.Instance.serviceIdentity
    /// </summary>
    public partial class ServiceEngineRemoteControl2 : System.MarshalByRefObject
    {

        /// <summary>
        /// Builds the farm dashboard in one pass: it loads the raw records, tallies pages, servers
        /// and alerts into per-state counters, picks the farm state from those counters, then
        /// attaches timestamps, stats and snapshots. Unlike the other methods here it has no
        /// try/catch and no debug call scope, so exceptions reach the caller without being logged.
        /// </summary>
        public SPFarmOverview GetFarmOverview(int SPFarmID)
        {
            // The access check runs before the Impersonate object is created, so a rejected caller
            // never enters the impersonated scope.
            CheckServerStateAndUserAccess();
            // The using block disposes the impersonation on every exit path, including the "Farm
            // not found." throw below.
            using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
            {
                SPFarmOverview result = new SPFarmOverview();

                // Alerts are loaded before the farm is looked up, so an unknown SPFarmID still
                // costs this query before the throw. The list is scanned again in the alert loop
                // further down.
                result.currentAlerts = RepositoryHelper.GetCurrentSPAlerts_byFarm(SPFarmID);
                result.farm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
                // A missing farm ends the call with a plain Exception instead of a partial
                // overview, so every later line can read result.farm without a null check.
                if (result.farm == null)
                {
                    throw new Exception("Farm not found.");
                }
                // Runs on the fetched farm object before its product, version and build fields are
                // copied into the result.
                result.farm.CheckContentSummaryStats();


                result.sharePointProduct = result.farm.SPProduct;
                result.sharePointVersion = result.farm.SPVersion;
                result.sharePointBuild = result.farm.SPBuild;


                // List of pages
                var pagesOverview = GetFarmPagesOverview(SPFarmID);
                // An inactive page goes to pages_Disabled whatever its state. An active page goes
                // into the bucket for its PageOverall.State, and any state other than OK, Warning
                // or Critical is counted nowhere. Example: with 5 pages, one inactive, three
                // active OK and one active in another state, the result is pages_OK 3 and
                // pages_Disabled 1, and the counts add up to 4.
                foreach (var item in pagesOverview)
                {
                    if (item.page.Active)
                    {
                        if (item.pageStatusRollup.PageOverall.State == CoreGlobals.MonitoredStateFlags.OK)
                        {
                            result.pages_OK += 1;
                        }
                        else if (item.pageStatusRollup.PageOverall.State == CoreGlobals.MonitoredStateFlags.Warning)
                        {
                            result.pages_Warning += 1;
                        }
                        else if (item.pageStatusRollup.PageOverall.State == CoreGlobals.MonitoredStateFlags.Critical)
                        {
                            result.pages_Critical += 1;
                        }
                    }
                    else
                    {
                        result.pages_Disabled += 1;
                    }

                }

                // List of Servers
                var serversOverview = GetFarmServersOverview(SPFarmID);
                // The total counts every entry in the list, including disabled, URL-only and SQL
                // cluster main entries, so it can be larger than the sum of the per-state server
                // counters.
                result.servers_Total = serversOverview.Count;
                result.servers_WFE = 0;
                foreach (var item in serversOverview)
                {
                    // Only servers that are both active and licensed are classified. A server
                    // flagged UsedAsWFEHost adds to servers_WFE even if it is also UsedAsURL.
                    if (item.server.Active && item.server.HasActiveLicense)
                    {
                        if (item.server.UsedAsWFEHost) { result.servers_WFE += 1; }
                        // Entries used as a URL may still add to the WFE count, but they are kept
                        // out of the OK, Warning and Critical counters.
                        if (!item.server.UsedAsURL)
                        {
                            // An Overall value other than the three states tested here leaves the
                            // server out of every health counter.
                            if (item.statusRollup.Overall == CoreGlobals.MonitoredStateFlags.OK)
                            {
                                result.servers_OK += 1;
                            }
                            else if (item.statusRollup.Overall == CoreGlobals.MonitoredStateFlags.Warning)
                            {
                                result.servers_Warning += 1;
                            }
                            else if (item.statusRollup.Overall == CoreGlobals.MonitoredStateFlags.Critical)
                            {
                                result.servers_Critical += 1;
                            }
                        }
                    }
                    else if (!item.server.IsSQLClusterMain)
                    {
                        result.servers_Disabled += 1;
                    }
                }


                // Active Alerts
                result.cs_Critical = 0;
                // The three alert counters are set to zero here before the loop adds to them.
                result.cs_Warning = 0;
                result.cs_Disabled = 0;
                foreach (var item in result.currentAlerts)
                {
                    // The check is inclusive: an alert with Metric 31200 is counted, and one with
                    // Metric 31199 is skipped entirely, even as disabled.
                    if (item.Metric >= 31200) // Server Metrics to be skipped
                    {
                        // An inactive alert counts as disabled whatever its severity. An active
                        // alert with a severity other than Critical or Warning is not counted.
                        if (item.Active)
                        {
                            if (item.Severity == CoreGlobals.MonitoredStateFlags.Critical)
                            {
                                result.cs_Critical += 1;
                            }
                            else if (item.Severity == CoreGlobals.MonitoredStateFlags.Warning)
                            {
                                result.cs_Warning += 1;
                            }
                        }
                        else
                        {
                            result.cs_Disabled += 1;
                        }
                    }
                }

                // Critical in any of the three areas wins over Warning, and disabled counts never
                // affect the state. Example: servers_Warning 2 and pages_Critical 1 gives
                // Critical. A farm with no pages, servers or alerts falls through to OK.
                if (result.servers_Critical != 0 || result.pages_Critical != 0 || result.cs_Critical != 0)
                {
                    result.farmState = CoreGlobals.MonitoredStateFlags.Critical;
                }
                else if (result.servers_Warning != 0 || result.pages_Warning != 0 || result.cs_Warning != 0)
                {
                    result.farmState = CoreGlobals.MonitoredStateFlags.Warning;
                }
                else
                {
                    result.farmState = CoreGlobals.MonitoredStateFlags.OK;
                }


                //Support for tables collected by Topology job
                var gTask = new GatherTopologyRemotely(SPFarmID);
                // The topology job object is constructed only to read when it last ran, and that
                // time is copied onto the overview.
                result.lastTopologyRefresh = gTask.lastTimeRun();


                // Stats from Job Database Statistics
                var s = RepositoryHelper.GetSPFarmStats_bySPFarmID_wMax(SPFarmID, 1);
                // The stats query asks for at most one row. When the farm has none, currentStats
                // keeps whatever value SPFarmOverview starts with.
                if (s.Count > 0)
                {
                    result.currentStats = s[0];
                }

                // Summaries for SP object counts at the Farm
                result.ocsnapshot = new SPObjectCountsSnapshot();
                // This gives the same farm-level snapshot that GetSPObjectCountSnapshot returns
                // when SCID is 0 and WebAppID is empty.
                result.ocsnapshot.GetSnapshotByFarm(SPFarmID);


                result.caURL = result.farm.CentralAdminURL;

                return result;
            }
        }



        /// <summary>
        /// Get summary of SharePoint object counts at the Farm, Web App, or Site Collection level
        /// 
        /// LIVE DATA
        /// </summary>
        public SPObjectCountsSnapshot GetSPObjectCountSnapshot(int SPFarmID, string WebAppID, int SCID)
        {
            // The debug call scope wraps the access check as well, so a rejected call still opens
            // and closes this log scope.
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPObjectCountsSnapshot ocs = new SPObjectCountsSnapshot();

                        // The most specific filter given wins: a nonzero SCID takes precedence,
                        // then a non-empty WebAppID, and only then the farm. Example: SCID 7 with
                        // WebAppID "abc" returns the site collection snapshot and ignores both the
                        // web app and SPFarmID.
                        if (SCID != 0)
                        {
                            ocs.GetSnapshotBySiteCollection(SCID);
                        }
                        else if (string.IsNullOrEmpty(WebAppID) == false)
                        {
                            ocs.GetSnapshotByWebApp(WebAppID);
                        }
                        else
                        {
                            ocs.GetSnapshotByFarm(SPFarmID);
                        }

                        return ocs;
                    }
                    catch (Exception ex)
                    {

                        // The error is logged under a fixed tag, and the bare throw rethrows the
                        // same exception with its original stack trace.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPObjectCountsSnapshot", ex);
                        throw;

                    }
                }
            }
        }


        /// <summary>
        /// Returns the list of SQL Instances for this server.
        /// </summary>
        public List<SPSQLInstance> GetSQLInstancesForServer(int SPServerID)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Passes the current UTC time as the as-of point. The overload below takes
                        // the point in time from the caller instead.
                        var list = RepositoryHelper.GetSPSQLInstance_bySPServerID(SPServerID, DateTime.UtcNow);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstancesForServer", ex);
                        throw;
                    }
                }
            }
        }




        public List<SPSQLInstance> GetSQLInstancesForServer(int SPServerID, DateTime AsOfUTC)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The repository receives AsOfUTC unchanged. Callers should pass a UTC
                        // value, because nothing here converts it.
                        var list = RepositoryHelper.GetSPSQLInstance_bySPServerID(SPServerID, AsOfUTC);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstancesForServer", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DBs for this server. 
        /// </summary>
        public List<SPSQLInstanceDB> GetSQLInstanceDBsForServer(int SPServerID)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Returns the databases as of now in the order the repository gives them.
                        // No sort is applied here.
                        var list = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID(SPServerID, DateTime.UtcNow);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBsForServer", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DBs for this server. 
        /// </summary>
        public List<SPSQLInstanceDB> GetSQLInstanceDBsForServer(int SPServerID, DateTime AsOfUTC)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Same query as the overload above, but at the caller's point in time.
                        var list = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID(SPServerID, AsOfUTC);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBsForServer", ex);
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Merges the SQL Instance DBs into the repository.
        /// </summary>
        public void UpdateSQLInstanceDB(List<SPSQLInstanceDB> dbs)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Each item goes through the single-item overload, so the access check,
                        // impersonation and debug logging are repeated for every database. The
                        // first failure stops the loop, and the items already handled are not
                        // undone here. A null list throws inside this try and is logged under this
                        // method's tag.
                        foreach (var db in dbs)
                        {
                            UpdateSQLInstanceDB(db);
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSQLInstanceDB", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Merges the SQL Instance DB into the repository.
        /// </summary>
        public void UpdateSQLInstanceDB(SPSQLInstanceDB db)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The current state of the server's databases is read with cluster info so
                        // that the stored GatherFragmentation and isClustered values can be
                        // compared with the incoming values.
                        var list = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID_withClusterInfo(db.SPServerID, DateTime.UtcNow);
                        SPSQLInstanceDB UIdb = null;
                        for (int i = 0; i < list.Count; i++)
                        {
                            // The first entry matching server, instance and database name is used.
                            // String equality here is ordinal and case-sensitive, so "DB1" and
                            // "db1" do not match, and then no fragmentation update happens.
                            if (list[i].SPServerID == db.SPServerID && list[i].SqlInstance == db.SqlInstance && list[i].DBName == db.DBName)
                            {
                                UIdb = list[i];
                                break;
                            }
                        }

                        // If this is a clustered DB and its gather fragmentation setting changed, be sure to update it.
                        if (UIdb != null && UIdb.isClustered && UIdb.GatherFragmentation != db.GatherFragmentation)
                        {
                            RepositoryHelper.UpdateSPSQLInstanceDB_setGatherFragmentation(db);
                        }

                        // This runs for every call, whether or not a match was found, and after
                        // any fragmentation update.
                        RepositoryHelper.AddSPSQLInstanceDB(db);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSQLInstanceDB", ex);
                        throw;
                    }
                }
            }
        }




        /// <summary>
        /// Returns the list of SQL Instance DBs for this server and instance.
        /// </summary>
        public List<SPSQLInstanceDB> GetSQLInstanceDBsForServerInstance(int SPServerID, String SqlInstance)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Returns the instance's databases as of now. Unlike the timed overload
                        // below, this one does not sort the list.
                        var list = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID_Instance(SPServerID, SqlInstance, DateTime.UtcNow);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBsForServerInstance", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DBs for this server and instance, sorted by name.
        /// </summary>
        public List<SPSQLInstanceDB> GetSQLInstanceDBsForServerInstance(int SPServerID, String SqlInstance, DateTime AsOfUTC)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        var list = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID_Instance(SPServerID, SqlInstance, AsOfUTC);
                        // The list is sorted in place with the name comparer before it is
                        // returned.
                        list.Sort(new SPSQLInstanceDBComparerByName());
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBsForServerInstance", ex);
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the list of SQL Instance DBs over time
        /// </summary>
        public List<SPSQLInstanceDB> GetSQLInstanceDBsForServerInstanceDB_OverTime(int SPServerID, String SqlInstance, String DBName)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Returns the history of one database with no as-of filter, and sorts it
                        // with the same name comparer as the instance query above.
                        var list = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID_Instance_DB_OverTime(SPServerID, SqlInstance, DBName);
                        list.Sort(new SPSQLInstanceDBComparerByName());
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBsForServerInstanceDB_OverTime", ex);
                        throw;
                    }
                }
            }
        }




        /// <summary>
        /// Returns the list of SQL Instance DBs for this web app over time. 
        /// </summary>
        public List<SPSQLInstanceDB> GetSQLInstanceDBsForWebApp_OverTime(string WebAppID)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Returns the whole history for the web app, with no point-in-time
                        // argument and no sorting.
                        var list = RepositoryHelper.GetSPSQLInstanceDB_byWebAppID_OverTime(WebAppID);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBsForWebApp_OverTime", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DB files for this server. 
        /// </summary>
        public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServer(int SPServerID)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Database files for the whole server as of now. The overload below lets
                        // the caller choose the time.
                        var list = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID(SPServerID, DateTime.UtcNow);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServer", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DB files for this server. 
        /// </summary>
        public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServer(int SPServerID, DateTime AsOfUTC)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Same file query at the caller's UTC point in time.
                        var list = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID(SPServerID, AsOfUTC);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServer", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DB files for this server and instance.
        /// </summary>
        public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServerInstance(int SPServerID, String SqlInstance)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Narrows the file list to one SQL instance, as of now.
                        var list = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_Instance(SPServerID, SqlInstance, DateTime.UtcNow);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServerInstance", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DB files for this server and instance.
        /// </summary>
        public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServerInstance(int SPServerID, String SqlInstance, DateTime AsOfUTC)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Same instance-level file query at the caller's point in time.
                        var list = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_Instance(SPServerID, SqlInstance, AsOfUTC);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServerInstance", ex);
                        throw;
                    }
                }
            }
        }


        public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServerInstanceDB(int SPServerID, String SqlInstance, String DBName)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Narrows the file list to one database on one instance, as of now.
                        var list = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_Instance_DB(SPServerID, SqlInstance, DBName, DateTime.UtcNow);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServerInstanceDB", ex);
                        throw;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the list of SQL Instance DB files for this server, instance and database.
        /// </summary>
        public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServerInstanceDB(int SPServerID, String SqlInstance, String DBName, DateTime AsOfUTC)
        {
            using (Logger.CallEnder ce = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Same database-level file query at the caller's point in time, and like
                        // the other file queries it returns the repository's order without
                        // sorting.
                        var list = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_Instance_DB(SPServerID, SqlInstance, DBName, AsOfUTC);
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServerInstanceDB", ex);
                        throw;
                    }
                }
            }
        }
    }
}

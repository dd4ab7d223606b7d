/*
 * Collects server performance metrics for one farm by running one GatherOneServerPerfMetrics job
 * per eligible server on a bounded WorkQueue, then waiting for all of them. The farm's SharePoint
 * database list is read once per run by GetSharePointDatabases, which tags each database with its
 * monitored server. FilterSharePointDatabasesToServer then hands each server job only its own
 * databases. Both helpers are static and can be used without a job instance.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    using System;
    using System.Collections.Generic;

    using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
    using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

    using BBS.TracerX;

    using BlackHen.Threading;

    public class GatherServerPerfMetrics : JobParent
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        /// <summary>
        /// Replaced with a fresh queue on every run, so no jobs carry over between runs.
        /// </summary>
        protected WorkQueue _jobPool = null;

        public GatherServerPerfMetrics(int SPFarmID):base(SPFarmID)
        {
            _JobName = JobName();
        }
        public static string JobName()
        {
            return "Gather Server Stats";
        }

        public static SPMonitorConfig DefaultJobSchedule()
        {
            SPMonitorConfig job = new SPMonitorConfig();
            job.JobName = JobName();
            job.Active = true;
            job.RunEvery = 6;
            return job;

        }

        public override void SubJobPerform()
        {
            using(logX.DebugCall())
            {
                try
                {
                    timestampConfigDatabase();

                    SPMonitoredFarm spFarm = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);

                    if (! spFarm.Active)
                    {
                        logX.DebugFormat("Farm ID {0} Name {1} is not active.  Skipping collection.", spFarm.SPFarmID, spFarm.FarmName);
                        return;
                    }

                    List<SPMonitoredServer> monitoredServers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(spFarm.SPFarmID);

                    _jobPool = new WorkQueue();
                    // Queue concurrency and the pool's thread cap are both set from the same
                    // global limit.
                    _jobPool.ConcurrentLimit = CoreGlobals.CollectionService_MaxServerPerfThreads;
                    ((WorkThreadPool)_jobPool.WorkerPool).MaxThreads = CoreGlobals.CollectionService_MaxServerPerfThreads;

                    // Fetched once and shared by all server jobs below. On failure this is an
                    // empty list, so the server jobs still run but receive no databases.
                    List<SPSQLInstanceDB> spDBs = GetSharePointDatabases(spFarm.SPFarmID, _wmiAuthentication, _dbAuthentication);
                                        
                    foreach (SPMonitoredServer server in monitoredServers)
                    {
                        // An abort stops further servers from being queued; jobs already queued
                        // are still awaited by WaitAll.
                        if (ServiceEngine.Instance.aborting)
                        {
                            break;
                        }

                        // Servers that are inactive, unlicensed or marked UsedAsURL get no job.
                        if ((server.Active)&&(server.HasActiveLicense)&&(! server.UsedAsURL))
                        {
                            GatherOneServerPerfMetrics job = new GatherOneServerPerfMetrics(server.SPFarmID, server);
                            job.SharePointDatabases = FilterSharePointDatabasesToServer(spDBs, server);

                            _jobPool.Add(job);
                        }
                    }

                    // Blocks until every queued server job completes, so the run finishes only
                    // after all servers are collected.
                    _jobPool.WaitAll();
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Error caught getting server performance counters: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the configuration database's connection string from the farm's topology server and
        /// queries the database list there. Each entry's SPServerID is then set to the monitored
        /// server whose name matches case-insensitively. Any exception is logged and an empty list
        /// is returned.
        /// </summary>
        public static List<SPSQLInstanceDB> GetSharePointDatabases(int SPFarmID, AuthToken wmiAuth, AuthToken dbAuth)
        {
            try
            {
                SPMonitoredFarm spFarm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
                string SPConfigDBConnectString = GatherTopologyRemotely.GetConnectionStringFromConfigDatabase(spFarm.TopoServerName, wmiAuth);
                List<SPSQLInstanceDB> spDBs = GatherTopologyRemotely.QueryDBListFromConfigDatabase(SPConfigDBConnectString, spFarm.TopoServerName, dbAuth, wmiAuth);
                List<SPMonitoredServer> monitoredServers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(SPFarmID);
                foreach (SPSQLInstanceDB spDB in spDBs)
                {
                    bool foundit = false;
                    foreach (SPMonitoredServer server in monitoredServers)
                    {
                        // First match wins: a database on "SQL01" and a monitored server "sql01"
                        // compare equal after ToLower, and the inner loop breaks.
                        if (spDB.ServerName.ToLower().CompareTo(server.ServerName.ToLower()) == 0)
                        {
                            foundit = true;
                            spDB.SPServerID = server.SPServerID;
                            break;
                        }
                    }
                    if (!foundit)
                    {
                        spDB.SPServerID = 0;    // not associated with a monitored server
                    }
                }
                return spDBs;
            }
            catch (Exception ex)
            {
                logX.ErrorFormat("Error retrieving sharepoint databases: {0}", ex.Message);
                return new List<SPSQLInstanceDB>();
            }
        }

        /// <summary>
        /// Keeps databases tagged with this server's SPServerID. For a SQL cluster node it also
        /// keeps those whose server name matches the cluster name by Statics.HostsMatch. For
        /// example, a node with SQLClusterName "CL1" also receives databases on "CL1" that were
        /// tagged 0 because no monitored server has that name.
        /// </summary>
        public static List<SPSQLInstanceDB> FilterSharePointDatabasesToServer(List<SPSQLInstanceDB> allDBs, SPMonitoredServer server)
        {
            List<SPSQLInstanceDB> DBsForServer = new List<SPSQLInstanceDB>();
            foreach (SPSQLInstanceDB db in allDBs)
            {
                if ((db.SPServerID == server.SPServerID) || ((server.IsSQLClusterNode) && (Statics.HostsMatch(server.SQLClusterName, db.ServerName))))
                {
                    DBsForServer.Add(db);
                }
            }
            return DBsForServer;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Collections;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Management;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;

using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;

using BBS.TracerX;
using logX = BBS.TracerX.Logger;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    /// <summary>
    /// Gathers the topology of a SharePoint instance from its farm database.  This version gathers server information from WMI on SharePoint member servers, and is somewhat more reliable than the WebPart based version of the topology gathering job, but requires that the service account running the CollectionService has local admin access on all the member servers and remote admin access (or domain admin) on the WebApplications machines.
    /// </summary>
    public class GatherTopologyRemotely : JobParent
    {
        /// <summary>
        /// Holds the logger for this class.
        /// </summary>
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        /// <summary>
        /// Contains the currently used SQL connection string
        /// </summary>
        private string _remoteConnectionString;
        
        /// <summary>
        /// When false, web applications and site collections that are gone from the farm stay in
        /// the repository.
        /// </summary>
        public bool AllowDeletedContent;

        /// <summary>
        /// This supplies the named SQL text, such as GetClusterInfo, that runs against the SQL
        /// instances.
        /// </summary>
        DatabaseSchema _dbSchema = new DatabaseSchema();

        public GatherTopologyRemotely(int SPFarmID)
            : base(SPFarmID)
        {
            _JobName = GatherTopologyRemotely.JobName();
        }

        public static string JobName()
        {
            return "Gather Topology Remotely";
        }

        /// <summary>
        /// The default schedule is one run per day, and the job is active when the farm is added.
        /// </summary>
        public static SPMonitorConfig DefaultJobSchedule()
        {
            return new SPMonitorConfig()
            {
                JobName = GatherTopologyRemotely.JobName()
                ,
                Active = true
                ,
                RunEvery = 1440 // 24 hours in minutes
            };
        }

        // GUID class ids:
        const string SP_CLASSID_FARMSERVERS = "E77AAF47-3CAC-4001-BC6B-5BCCB6486318";
        const string SP_CLASSID_ADMINWEBAPPS = "4C0FA7BC-0812-4ED2-80AB-89D752898BC6";
        const string SP_CLASSID_CONTENTWEBAPPS = "113FB569-7520-4651-8FC4-E9F4F5887618";
        const string SP_CLASSID_ALTURLCOLLECTION = "9920F486-2FF4-4D10-9532-E01979826585";
        const string SP_CLASSID_DBSERVICEINSTANCE = "3112E92F-B97D-481E-8CEB-03FDE15ED1A7";

        /// <summary>
        /// The NOLOCK hints read the configuration database without taking shared locks, so rows
        /// may reflect uncommitted changes.
        /// </summary>
        const string SQL_GETSERVERSQUERY =
                @"select o.Id, o.Name, o.Properties from objects o with (nolock)
                where o.ClassId = '" + SP_CLASSID_FARMSERVERS + "'";

        /// <summary>
        /// The class id is formatted into the query text, so callers must pass only the class
        /// constants or escaped GUIDs.
        /// </summary>
        const string SQL_GETOBJECTSBYCLASS =
                @"select o.Id, o.ParentId, o.Name, o.Properties from objects o with (nolock)
                where o.ClassId = '{0}'";

        const string SQL_GETOBJECTBYID =
                @"select o.Id, o.Name, o.ParentId, o.ClassId, o.Properties from objects o with (nolock)
                where o.Id = '{0}'";

        const string SQL_GETOBJECTCHILDRENQUERY =
            @"select o.Id, o.Name, o.Properties from objects o with (nolock)
            where o.ParentId = '{0}'";

        const string SQL_GETWEBAPPLICATIONSQUERY =
            @"select o.Id, o.ClassId, o.Name, o.Properties from objects o WITH (NOLOCK)
            where o.ClassId in (
                '" + SP_CLASSID_ADMINWEBAPPS + @"',
                '" + SP_CLASSID_CONTENTWEBAPPS + @"') 
            ";

        const string SQL_GETSITEMAPQUERY =
            @"select Id, ApplicationId, DatabaseId, Path from SiteMap with (NOLOCK) ";

        /// <summary>
        /// The inner join drops site map rows whose database has no Objects row.
        /// </summary>
        const string SQL_GETSITECOLLECTIONSQUERY =
            @"select SiteMap.Id, SiteMap.ApplicationId, SiteMap.DatabaseId, 
              db.Name, SiteMap.Path, SiteMap.RedirectUrl from SiteMap with (NOLOCK), Objects db with (NOLOCK)
              where SiteMap.DatabaseId = db.Id ";


        /// <summary>
        /// This XPath is not used in this class.
        /// </summary>
        const string XPATH_GETSERVERROLE =  "/object/fld[@name=\"m_ServerRole\"]";

        private const string REG_SP2007CONFIGDB = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0\Secure\ConfigDB";
        private const string REG_SP2010CONFIGDB = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\14.0\Secure\ConfigDB";
        /// <summary>
        /// Name of registry subtree with SQL Server alias connections.
        /// </summary>
        private const string REG_SQLSERVERALIASES = @"SOFTWARE\Microsoft\MSSQLServer\Client\ConnectTo";

        /// <summary>
        /// Main method that governs the process of gathering the SharePoint topology
        /// </summary>
        public override void SubJobPerform()
        {
            using (logX.InfoCall())
            {
                try 
                {
                    // Record the timestamp of the connected configuration database.
                    //
                    timestampConfigDatabase();

                    SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);
                    // Inactive farms are skipped after the configuration database timestamp has
                    // already been recorded.
                    if (farm.Active == false)
                    {
                        logX.DebugFormat("Farm ID {0} Name {1} is not active.  Skipping collection.", farm.SPFarmID, farm.FarmName);
                        return;
                    }

                    // The order matters: GetFarmCreation sets _remoteConnectionString and the
                    // cluster fields that every later step reads.
                    GetFarmCreation( farm );
                    GetServers( farm );
                    GetWebApplications( farm );
                    GetSiteCollections( farm );
                }
                catch (Exception ex)
                {
                    // The exception is kept in _failedWith and not rethrown, so the scheduler sees
                    // a failed job, not a crash.
                    logX.ErrorFormat("Error caught gathering topology: " + ex.Message);
                    _jobSucceeded = false;
                    _failedWith = ex;
                }
            }
        }

        /// <summary>
        /// Gets the creation date of the SharePoint farm
        /// </summary>
        protected void GetFarmCreation( SPMonitoredFarm farm )
        {
            using (logX.DebugCall())
            {
                _remoteConnectionString = GetConnectionStringFromConfigDatabase(farm.TopoServerName, _wmiAuthentication);
                var connectionBuilder = new SqlConnectionStringBuilder(_remoteConnectionString);

                try
                {
                    List<SPMonitoredServer> serverList = new List<SPMonitoredServer>();

                    string connectionString = _remoteConnectionString;
                    string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");
                    // The database name is quote-escaped because it is concatenated into the
                    // query.
                    string cmdText = @"select name, crdate from master..sysdatabases where name = '" + connectionBuilder.InitialCatalog.Replace("'", "''") + "'";
                    AuthToken auth = _dbAuthentication;
                    int cmdTimeout = CoreGlobals.CollectionService_SqlCommandTimeout;
                    ReadDataReader processFunction = delegate(SqlDataReader reader)
                    {
                        while (reader.Read())
                        {
                            string dbName = reader["Name"].ToString();
                            farm.FarmCreationDate = (DateTime)reader["crdate"];
                        }
                    };

                    // postSql runs after the rows have been read, on the same connection, so the
                    // cluster info comes from the same instance.
                    RunPostSql postSql = delegate(SqlConnection conn)
                    {
                        using (SqlCommand cmd = new SqlCommand(_dbSchema.GetQuery("GetClusterInfo"), conn))
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                reader.Read();

                                // IsClustered must come back as an int; any other column type
                                // makes the cast fail.
                                farm.ConfigDBIsClustered = (int)reader["IsClustered"] == 1 ? true : false;
                                farm.ConfigDBPhysicalMachine = (string)reader["PhysicalName"];
                                farm.ConfigDBClusterName = (string)reader["MachineName"];

                                reader.Close();
                            }
                            cmd.Dispose();
                        }
                    };

                    ExecuteAuthenticatedSQL(connectionString, SQLProgramName, cmdText, auth, cmdTimeout, null, processFunction,
                        postSql);


                    // The admin URL is looked up with WMI credentials on the topology server,
                    // separately from SQL access.
                    farm.CentralAdminURL = GatherTopologyViaWebPart.GetSharePointAdminURL(farm.TopoServerName, _wmiAuthentication);
                    farm.ConfigDBName = connectionBuilder.InitialCatalog;
                    // The farm is saved only when all steps succeed. Any failure jumps to the
                    // catch, and nothing is written.
                    RepositoryHelper.UpdateSPMonitoredFarm(farm);
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Unable to retrieve SharePoint Farm Creation Date: {0}\n{1}", ex.Message, ex.StackTrace);
                    string msg = ex.Message;
                    Exception inE = ex;
                    while (inE.InnerException != null)
                    {
                        logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                        inE = inE.InnerException;

                        // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                        // we know what and where everything is coming from so we can more explicitly handle every 
                        // possible failure case.
                        msg = msg + " " + inE.InnerException;
                    }
                    string sErr;
                    // A data source containing "#SSEE" gets a different message pointing at
                    // embedded-edition setup.
                    if (connectionBuilder.DataSource.Contains("#SSEE"))
                    {
                        // This appears to be using SQL Server Embedded Edition
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint Farm Creation Date from config database.\r\n\r\nThe connection string: {0}\r\n\r\nindicates that this is a SQLServer Embedded Edition.  Please follow our guidelines for ensuring that we can access a SharePoint installation that utilizes SQLServer Embedded Edition.  Full exception:\r\n\r\n{1}",
                                _remoteConnectionString, msg);
                    }
                    else
                    {
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint Farm Creation Date from config database.\r\n\r\nConnection String: {0}\r\n\r\n{1}",
                                _remoteConnectionString, msg);
                    }

                    // This exception ends SubJobPerform before servers are gathered.
                    throw new Exception(sErr);
                }
            }
        }

        /// <summary>
        /// Gets the servers that are in the farm.  It also ensures that the servers that are written to the database are unique.
        /// </summary>
        protected void GetServers( SPMonitoredFarm farm )
        {
            using (logX.DebugCall())
            {
                List<SPMonitoredServer> localServerList = QueryServerListFromConfigDatabase( farm.TopoServerName, _remoteConnectionString, _dbAuthentication, _wmiAuthentication);

                //
                // If the config database is clustered, we need to make sure that the Physical Machine that is hosting the configuration
                // database gets factored in as a server.  Otherwise, we will ignore all monitoring of the server since the Cluster Machine
                // Name is never really a server that we can access.
                //
                if (farm.ConfigDBIsClustered)
                {
                    // The cluster nodes are added before the loop, so they are stored like
                    // ordinary servers.
                    AddConfigDBClusterNodes(farm, localServerList);
                }

                // NOTE@ - This does not take Continuous Alwasys On into effect, as there's no UI elements to assign multiple
                // servers to a given "main" server other just by the instance.  Currently, AutoDiscover would find the primary and
                // then you could manually add secondaries -
                //
                CheckOtherDBClusters(farm, localServerList);

                logX.InfoFormat("Looping through {0} servers in the local SPFarm.", localServerList.Count);
                int numNewServers = 0;
                foreach (SPMonitoredServer server in localServerList)
                {

                    // The cluster-main flags are set before the repository lookup. For a server
                    // that already exists and has changed, Active and LicenseAllocated are later
                    // copied back from the stored record, so the false values set here stick only
                    // for new rows.
                    if (farm.ConfigDBIsClustered && Statics.HostsMatch(server.ServerName, farm.ConfigDBClusterName))
                    {
                        // This server is the 'server' for the configuration database cluster
                        server.IsSQLClusterMain = true;
                        server.SQLClusterName = farm.ConfigDBClusterName;
                        // We don't attempt to monitor physical instances of SQL Server within a cluster, so set to inactive.
                        server.Active = false;
                        server.LicenseAllocated = false;
                    }

                    List<SPMonitoredServer> dbServerList =
                        RepositoryHelper.GetSPMonitoredServer_byName(farm.SPFarmID, server.ServerName);

                    if (dbServerList.Count > 0)
                    {
                        // Need to decide if we're refreshing this, even though it existed:
                        if (IsServerChanged(dbServerList[0], server) == false)
                        {
                            logX.InfoFormat("Skipping unchanged server: {0}", server.ServerName);
                            continue;
                        }

                        logX.InfoFormat("Updating server: {0}", server.ServerName);

                        // This will wipe out content that we put into fields not listed directly here, so copy them from the existing record.
                        server.Active = dbServerList[0].Active;
                        server.LicenseAllocated = dbServerList[0].LicenseAllocated;
                        server.SPFarmID = dbServerList[0].SPFarmID;
                        server.SPServerID = dbServerList[0].SPServerID;
                        server.SQLServerID = dbServerList[0].SQLServerID;
                        server.RegisteredDate = dbServerList[0].RegisteredDate;
                        // Hang on to whatever usage information we have already
                        server.UsedAsMailServer |= dbServerList[0].UsedAsMailServer;
                        server.UsedAsSPServer |= dbServerList[0].UsedAsSPServer;
                        server.UsedAsSQLHost |= dbServerList[0].UsedAsSQLHost;
                        server.UsedAsWFEHost |= dbServerList[0].UsedAsWFEHost;
                        // The dedicated-mail flag is AND-ed, the opposite of the flags above. It
                        // stays true only if both the stored and the new record say so; one
                        // sighting of another role clears it for good.
                        server.UsedAsDedicatedMailServer &= dbServerList[0].UsedAsDedicatedMailServer;
                    }

                    // Both new and changed servers reach this point. AddSPMonitoredServer is the
                    // single write path for insert and update, and the log text says "Adding" in
                    // both cases.
                    logX.InfoFormat("Adding server: {0}", server.ServerName);
                    server.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitoredServer(server);

                    if (server.services != null)
                    {
                        foreach (SPServerService service in server.services)
                        {
                            service.SPServerID = server.SPServerID;
                            RepositoryHelper.AddSPServerService(service);
                        }
                    }

                    // Threshold records are created only for servers that had no repository row.
                    // Changed servers keep their existing thresholds.
                    if (dbServerList.Count == 0)
                    {
                        numNewServers++;
                        GatherTopology.CreateInitialThresholdRecords(server.SPServerID);
                    }

                    // Initialize the standard "actively monitored" metric groups.
                    server.SetupMetricGroups();
                }

                // The license check and the out-of-band perf job run once per pass, however many
                // servers were new.
                if (numNewServers > 0)
                {
                    //
                    // Licensing - advice server that a new server has been added (since new servers require a new license):
                    //
                    LicenseHelper.CheckLicense(true);

                    // Try to avoid some unexpected problems including a long delay in detecting failed perf collection on specific counters:
                    // like so:

                    // ServerWide Metrics Only		(if they happened to enable paging counts)
                    // Paging file % Usage

                    // Server Wide IIS Metrics Only
                    // Requests Rejected (% per)
                    // Server Error Requests (% per)
                    // Not Found Rejected (% per) 
                    // Cancelled Requests (% per)
                    //
                    // These errors never went away once incurred, leading to constipated collection overall due to the data access level retry logic
                    // on a per-job basis + per metric basis when doing these out of bounds calls it appears.
                    
                    try
                    {
                        GatherServerPerfMetrics perfMetrics = new GatherServerPerfMetrics(SPFarmID);
                        ServiceEngine.Instance.RunJobOutOfBounds(perfMetrics);
                    }
                    catch (System.Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherServerPerfMetrics", ex);
                        // The rethrow stops the rest of GetServers. SubJobPerform then marks the
                        // job failed and skips web applications and site collections.
                        throw;
                    }
                }

            }
        }

        /// <summary>
        /// Returns true if new server detail is significantly different from old.  This function could check almost everything 
        /// about a server including farm Id, Guid, licensing etc and then the caller would decide if the differences were
        /// significant.  For now only the most relevant details are compared.
        /// </summary>
        /// <param name="oldServer"></param>
        /// <param name="newServer"></param>
        /// <returns></returns>
        protected bool IsServerChanged(SPMonitoredServer oldServer, SPMonitoredServer newServer)
        {
            // Check if anything changed that we feel is significant enough to update this 
            // server in the database.  Note that LicenseAllocated was excluded from this test because they should not
            // impact whether or not we attempt to re-collect the topology.

            if (oldServer.LogicalCPUs != newServer.LogicalCPUs 
                || oldServer.Manufacturer != newServer.Manufacturer 
                || oldServer.OperatingSystem != newServer.OperatingSystem 
                || oldServer.OSVersion != newServer.OSVersion 
                || oldServer.PhysicalCPUs != newServer.PhysicalCPUs 
                || oldServer.ServicePackMajorVersion != newServer.ServicePackMajorVersion 
                || oldServer.ServicePackMinorVersion != newServer.ServicePackMinorVersion
                || oldServer.UsedAsSQLHost != newServer.UsedAsSQLHost 
                || oldServer.UsedAsWFEHost != newServer.UsedAsWFEHost 
                || oldServer.UsedAsMailServer != newServer.UsedAsMailServer 
                || oldServer.UsedAsSPServer != newServer.UsedAsSPServer
                || oldServer.UsedAsDedicatedMailServer != newServer.UsedAsDedicatedMailServer
                || oldServer.IsSQLClusterMain != newServer.IsSQLClusterMain
                || oldServer.IsSQLClusterNode != newServer.IsSQLClusterNode
                || oldServer.UsedAsURL
                || oldServer.ManuallyAdded
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// If the farm database is clustered, then the PhysicalMachine that is hosting the farm database needs to be added as a server.  
        /// </summary>
        protected void AddConfigDBClusterNodes(SPMonitoredFarm farm, List<SPMonitoredServer> servers)
        {
            // This repeats the caller's check, so the method is safe to call for farms that are
            // not clustered.
            if (!farm.ConfigDBIsClustered)
                return;

            try
            {
                // The physical machine is where the cluster registry is read from, because the
                // cluster name itself cannot be reached over WMI.
                GetClusterNodes(farm.ConfigDBClusterName, farm.ConfigDBPhysicalMachine, _wmiAuthentication, servers);
            }
            catch (Exception ex)
            {
                logX.ErrorFormat("Unable to retrieve SharePoint Config DB Cluster Nodes: {0}\n{1}", ex.Message, ex.StackTrace);
                string msg = ex.Message;
                Exception inE = ex;
                while (inE.InnerException != null)
                {
                    logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                    inE = inE.InnerException;
                    // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                    // we know what and where everything is coming from so we can more explicitly handle every 
                    // possible failure case.
                    msg = msg + " " + inE.InnerException;
                }
                string sErr =
                    string.Format(
                        "Unable to retrieve cluster information SQL Server instance hosting the SharePoint configuration database. An attempt was made to access the data for cluster '{0}' from the registry on server '{1}'.\r\n\r\n Error: {2}",
                        farm.ConfigDBClusterName, farm.ConfigDBPhysicalMachine, msg);
                // This rethrow aborts GetServers before any server is saved.
                throw new Exception(sErr);
            }

        }

        /// <summary>
        /// Look for any other SQL Server machines that have SharePoint databases, cluster or not.  A subtle distinction is drawn in the check for local here, finding *any*
        /// local database and treating it that way.  Technically we need to track the configdb being remote vs local across jobs, but this is a 'temporary' fix, and we think
        /// it should work pretty well anyway.
        /// </summary>
        protected void CheckOtherDBClusters(SPMonitoredFarm farm, List<SPMonitoredServer> servers)
        {
            string state = "";
            string cmdString = "";
            string instanceName = null;
            string clusterName = null;
            string physicalName = null;

            try
            {
                state = "QueryDBList";
                List<SPSQLInstanceDB> dbs = QueryDBListFromConfigDatabase(_remoteConnectionString, farm.TopoServerName, _dbAuthentication, _wmiAuthentication);
                Dictionary<string, bool> found = new Dictionary<string, bool>();
                foreach (SPSQLInstanceDB db in dbs)
                {
                    // The configuration database is skipped here because AddConfigDBClusterNodes
                    // has already handled its server. The comparison is case-sensitive.
                    if (farm.ConfigDBName.CompareTo(db.DBName) != 0)
                    {

                        // found removes duplicate instances, so each SQL instance is contacted
                        // once however many databases it hosts. An instance is recorded only after
                        // its checks succeed.
                        instanceName = SQLHelpers.CreateServerInstanceString(db.ServerName, db.SqlInstance, false, null);
                        bool present;
                        bool contains = found.TryGetValue(instanceName, out present);
                        if(!contains)
                        {
                            // String to connect to database instance based on DB info
                            string connectString = instanceName;
                            if (!String.IsNullOrEmpty(db.SqlConnArgs))
                            {
                                connectString += "," + db.SqlConnArgs;
                            }

                            // Set up to connect with local settings if possible
                            string translatedSqlInstance = TranslateAliasedDataSource(instanceName, farm.TopoServerName, _wmiAuthentication);
                            if (!String.IsNullOrEmpty(translatedSqlInstance))
                            {
                                logX.DebugFormat("DB {0}: Using data source '{1}' instead of '{2}", db.DBName, translatedSqlInstance, connectString);
                                connectString = translatedSqlInstance;
                            }
                            else
                            {
                                logX.DebugFormat("DB {0}: Using original data source '{1}'", db.DBName, connectString);
                            }

                            // Retrieve information about cluster from SQL Server instance
                            state = "SPDatabaseQuery";
                            // This string names Integrated Security, but the stored database
                            // credentials are still passed separately to ExecuteAuthenticatedSQL.
                            string spDbConnString =
                                string.Format(
                                    "server={0};Connect Timeout=30;Integrated Security=SSPI;Packet Size=8000;",
                                    connectString);
                            // cmdString is kept so the error text can show which connection string
                            // failed.
                            cmdString = spDbConnString;
                            clusterName = null;
                            physicalName = null;
                            string clientComputer = null;
                            bool isClustered = false;

                            ExecuteAuthenticatedSQL(spDbConnString, string.Format("{0} - {1}", "Melretro SharePoint diagnostic manager", "GetClusterInfo"), _dbSchema.GetQuery("GetClusterInfo"), _dbAuthentication, CoreGlobals.CollectionService_SqlCommandTimeout, null, delegate(SqlDataReader reader)
                            {
                                // The cluster query is expected to return exactly one row for the
                                // instance.
                                reader.Read();
                                clientComputer = (string)reader["ClientComputer"];
                                clusterName = (string)reader["MachineName"];
                                physicalName = (string)reader["PhysicalName"];
                                isClustered = (int)reader["IsClustered"] == 1 ? true : false;
                            });

                            //
                            // If the SQL Server instance is clustered, we need to make sure that the Physical Machine 
                            // that is hosting the configuration database is added as a server, since the clustered machine
                            // isn't useful to us.
                            //
                            if (isClustered)
                            {
                                foreach (SPMonitoredServer server in servers)
                                {
                                    // Only the first matching server is marked as the cluster
                                    // main, and it is set inactive and unlicensed just as the
                                    // configuration database cluster is.
                                    if (Statics.HostsMatch(server.ServerName, clusterName))
                                    {
                                        // This is the new topology server, mark it.
                                        server.IsSQLClusterMain = true;
                                        server.Active = false;
                                        server.IsSQLClusterNode = false;
                                        server.SQLClusterName = clusterName;
                                        server.LicenseAllocated = false;
                                        break;
                                    }
                                }

                                state = "GetClusterNodes";
                                // Exceptions from node enumeration are handled inside
                                // GetClusterNodes, so state rarely stays "GetClusterNodes" when
                                // control reaches the catch.
                                GetClusterNodes(clusterName, physicalName, _wmiAuthentication, servers);

                            }
                            found.Add(instanceName, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                Exception inE = ex;
                while (inE.InnerException != null)
                {
                    logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                    inE = inE.InnerException;
                    // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                    // we know what and where everything is coming from so we can more explicitly handle every 
                    // possible failure case.
                    msg = msg + " " + inE.InnerException;
                }

                string sErr;
                // state records the step that failed, so the message shown to the user names the
                // right target: the configuration database, the instance or the cluster registry.
                if (state == "QueryDBList")
                    sErr =
                        string.Format(
                            "An error occurred connecting to the configuration database to retrieve a list of the content databases.\r\n\r\nFarm topology server: {0}\r\n\r\nConfiguration database connection string: {1}\r\n\r\nError: {2}",
                            farm.TopoServerName, _remoteConnectionString, msg);
                else if (state == "SPDatabaseQuery")
                    sErr =
                        string.Format(
                            "Unable to retrieve configuration information for SQL Server {0}. An attempt was made to connect to this SQL Server to check its configuration.\r\n\r\nConnection string: {1}\r\n\r\nError: {2}",
                            instanceName, cmdString, msg);
                else
                    sErr =
                        string.Format(
                            "Unable to retrieve SharePoint DB cluster configuration for server {0}. An attempt was made to access the cluster configuration in the registry on this machine via WMI.\r\n\r\nError: {1}",
                            instanceName, msg);
                logX.ErrorFormat("CheckOtherDBClusters: Visible Error: State: {0}\nException:{1}\n{2}", state, sErr, ex.StackTrace);
                // Any failure here aborts the whole scan of the other database servers, and the
                // servers found before it are kept in the list.
                throw new Exception(sErr);
            }
        }

        
        /// <summary>
        /// Gets the web applications that are in the farm.  This method updates rootURL with values from the AlternativeAccessMapping (AAM).
        /// Note that because of the AAM lookup, we MUST always have WFE access to gather this information.
        /// </summary>
        protected void GetWebApplications( SPMonitoredFarm farm )
        {
            using (logX.DebugCall())
            {
                List<SPWebApplication> localWebAppListfromspfarm = QueryWebAppListFromConfigDatabase(_remoteConnectionString, _dbAuthentication, farm.TopoServerName, _wmiAuthentication);
                logX.InfoFormat("Looping through {0} web apps in the local SPFarm.", localWebAppListfromspfarm.Count);

                // Keys are request URLs and values are the response URL of the same zone. A web
                // application whose RootURL matches a key is reported under its public URL.
                Dictionary<string, string> altAccessMap = GetAlternateAccessMapping();
                var webAppSet = new Dictionary<string, bool>();
                var dbSet = new List<string>();

                foreach (SPWebApplication webApp in localWebAppListfromspfarm)
                {
                    //first update the info about the alt memberinzation maps
                    if (altAccessMap.ContainsKey(webApp.RootURL))
                    {
                        webApp.RootURL = altAccessMap[webApp.RootURL];
                    }

                    webApp.SPFarmID = farm.SPFarmID;
                    // Add throws on a repeated WebAppID, which fails the whole web application
                    // pass.
                    webAppSet.Add(webApp.WebAppID, true);

                    // An existing row keeps the size and date values gathered elsewhere, because
                    // the configuration database does not hold them.
                    SPWebApplication webAppDB = RepositoryHelper.GetSPWebApplication(webApp.WebAppID);
                    if (webAppDB != null)
                    {
                        //update the one in the repository
                        //we only have this stuff from OWSTIMER.EXE
                        webApp.Created = webAppDB.Created;
                        webApp.CDBSizeSum = webAppDB.CDBSizeSum;
                        webApp.CDBCount = webAppDB.CDBCount;
                        webApp.DocumentSizeSum = webAppDB.DocumentSizeSum;
                        webApp.VersionSizeSum = webAppDB.VersionSizeSum;

                        logX.InfoFormat("Updating web application: {0}", webApp.WebAppID);
                        RepositoryHelper.AddSPWebApplication(webApp);
                    }
                    else
                    {
                        logX.InfoFormat("Adding web application: {0}", webApp.WebAppID);
                        RepositoryHelper.AddSPWebApplication(webApp);
                    }
                    if (webApp.ContentDatabases != null)
                    {
                        foreach (SPWebAppContentDB cdb in webApp.ContentDatabases)
                        {
                            // dbSet collects every content database seen in this pass. Anything in
                            // the repository missing from it is deleted below.
                            if (!dbSet.Contains(cdb.DBGuid))
                            {
                                dbSet.Add(cdb.DBGuid);
                            }
                            cdb.WebAppID = webApp.WebAppID;
                            //pulls from OWSTIMER.EXE performance counters
                            List<DynamicCounter> counters =
                                RepositoryHelper.GetSPOSWMIStats_bySPFarmID_Metric_Instance_MostRecent(
                                    farm.SPFarmID, 31082, cdb.DBName);
                            if (counters.Count != 0)
                            {
                                // The cast truncates the fraction of the stored value.
                                cdb.Size = (int)counters[0].Cooked;
                            }
                            counters =
                                RepositoryHelper.GetSPOSWMIStats_bySPFarmID_Metric_Instance_MostRecent(
                                    farm.SPFarmID, 31083, cdb.DBName);
                            if (counters.Count != 0)
                            {
                                cdb.LogSize = (int)counters[0].Cooked;
                            }
                            // EndDate is cleared so that a database which reappears is treated as
                            // current again.
                            cdb.EndDate = null;
                            RepositoryHelper.InsertSPWebAppContentDB(cdb);
                        }
                    }
                }
                // Web applications are deleted only when AllowDeletedContent is set.
                if (AllowDeletedContent)
                {
                    List<SPWebApplication> life = RepositoryHelper.GetSPWebApplications(farm.SPFarmID);
                    foreach (SPWebApplication webApp in life)
                    {
                        if (!webAppSet.ContainsKey(webApp.WebAppID))
                        {
                            webApp.DeleteThisWebApp();
                        }
                    }
                }

                // This content database removal runs whatever AllowDeletedContent is set to.
                List<SPWebAppContentDB> dbs = RepositoryHelper.GetSPWebAppContentDB_bySPFarmID(farm.SPFarmID);
                foreach (SPWebAppContentDB cdb in dbs)
                {
                    if (!dbSet.Contains(cdb.DBGuid))
                    {
                        cdb.DeleteThisContentDB();
                    }
                }
            }
        }

        protected void GetSiteCollections( SPMonitoredFarm farm )
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollection> jabbers = QuerySiteCollectionListFromConfigDatabase(_remoteConnectionString, _dbAuthentication);
                logX.InfoFormat("Looping through {0} site collections in the local SPFarm.", jabbers.Count);
                IDictionary<string, bool> found = new Dictionary<string, bool>();

                foreach (SPSiteCollection siteCollection in jabbers)
                {
                    SPSiteCollection dbSC =
                        RepositoryHelper.GetSPSiteCollection_byWebAppSCGUID(siteCollection.WebAppID,
                                                                            siteCollection.SiteCollectionGUID);
                    if (dbSC != null)
                    {
                        // We need to get the ID from the DB, since we don't retrieve it from config
                        logX.InfoFormat("Updating site collection: {0}", siteCollection.SiteCollectionGUID);
                        // SCID comes from the repository row because the configuration database
                        // has no such id. Without it the save would not update the existing row.
                        siteCollection.SCID = dbSC.SCID;
                        // We also need to hang on to stats, so new update routine doesn't blow them away
                        siteCollection.Created = dbSC.Created;
                        siteCollection.SiteCount = dbSC.SiteCount;
                        siteCollection.ListCount = dbSC.ListCount;
                        siteCollection.ListItemCount = dbSC.ListItemCount;
                        siteCollection.LibraryCount = dbSC.LibraryCount;
                        siteCollection.FolderCount = dbSC.FolderCount;
                        siteCollection.DocumentCount = dbSC.DocumentCount;
                        siteCollection.DocumentSize = dbSC.DocumentSize;
                        RepositoryHelper.AddSPSiteCollection(siteCollection);
                    }
                    else
                    {
                        logX.InfoFormat("Adding site collection: {0}", siteCollection.SiteCollectionGUID);
                        RepositoryHelper.AddSPSiteCollection(siteCollection);
                    }
                    // Add throws on a repeated site collection GUID and stops the pass.
                    found.Add(siteCollection.SiteCollectionGUID, true);
                }

                if (AllowDeletedContent)
                {
                    List<SPSiteCollection> life = RepositoryHelper.GetSPSiteCollections_byFarm(farm.SPFarmID);
                    foreach (SPSiteCollection siteCollection in life)
                    {
                        if (!found.ContainsKey(siteCollection.SiteCollectionGUID))
                        {
                            siteCollection.DeleteThisSiteCollection();
                        }
                    }
                }
            }
        }

        public Dictionary<string, string> GetAlternateAccessMapping()
        {
            using (logX.DebugCall())
            {
                // Always work off the configuration database for this
                if (_remoteConnectionString == null)
                {
                    SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);
                    _remoteConnectionString = GetConnectionStringFromConfigDatabase(farm.TopoServerName, _wmiAuthentication);
                }
                var connectionBuilder = new SqlConnectionStringBuilder(_remoteConnectionString);
                
                try
                {
                    List<SPMonitoredServer> serverList = new List<SPMonitoredServer>();

                    string connectionString = _remoteConnectionString;
                    string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");
                    string cmdText = string.Format(SQL_GETOBJECTSBYCLASS, SP_CLASSID_ALTURLCOLLECTION);
                    AuthToken auth = _dbAuthentication;
                    int cmdTimeout = CoreGlobals.CollectionService_SqlCommandTimeout;

                    var ret = new Dictionary<string, string>();
                    ReadDataReader processFunction = delegate(SqlDataReader reader)
                    {
                        while (reader.Read())
                        {
                            string name = reader["Name"].ToString();
                            string strProperties = reader["Properties"].ToString();

                            XmlDocument docxml = new XmlDocument();
                            docxml.LoadXml(strProperties);

                            // Get the zone data - this is the map to getting the correct url.
                            XmlElement responseUrls = XmlHelpers.FindChildWithNameAndAttribute(docxml.DocumentElement, "fld", "name", "m_ResponseUrls");
                            if (responseUrls != null)
                            {
                                List<XmlElement> urls = XmlHelpers.FindChildrenWithName(responseUrls, "fld");
                                // Map from the zone to the url
                                Dictionary<string, string> zoneUrl = new Dictionary<string, string>();
                                foreach (var url in urls)
                                {
                                    XmlElement child = XmlHelpers.FindChild(url, "object");
                                    if (child != null)
                                    {
                                        XmlElement urlNode = XmlHelpers.FindChildWithNameAndAttribute(child, "sFld", "name", "m_RequestUri");
                                        if (urlNode != null)
                                        {
                                            XmlElement zoneNode = XmlHelpers.FindChildWithNameAndAttribute(child, "fld", "name", "m_Zone");
                                            if (zoneNode != null)
                                            {
                                                // Add throws if a zone appears twice in
                                                // m_ResponseUrls, and the caller reports that as a
                                                // mapping failure.
                                                zoneUrl.Add(XmlHelpers.getElementText(zoneNode), XmlHelpers.getElementText(urlNode));
                                            }
                                        }
                                    }
                                }

                                XmlElement urlsArray = XmlHelpers.FindChildWithNameAndAttribute(docxml.DocumentElement, "fld", "name", "m_Urls");
                                if (urlsArray != null)
                                {
                                    urls = XmlHelpers.FindChildrenWithName(urlsArray, "fld");
                                    foreach (var url in urls)
                                    {
                                        XmlElement child = XmlHelpers.FindChild(url, "object");
                                        if (child != null)
                                        {
                                            XmlElement urlNode = XmlHelpers.FindChildWithNameAndAttribute(child, "sFld", "name", "m_RequestUri");
                                            if (urlNode != null)
                                            {
                                                XmlElement zoneNode = XmlHelpers.FindChildWithNameAndAttribute(child, "fld", "name", "m_Zone");
                                                if (zoneNode != null)
                                                {
                                                    string sUrl = XmlHelpers.getElementText(urlNode);
                                                    string zone = XmlHelpers.getElementText(zoneNode);
                                                    // The first mapping for a request URL is kept and
                                                    // later ones are ignored. URLs in zones without a
                                                    // response URL are not mapped.
                                                    if (zoneUrl.ContainsKey(zone) && !ret.ContainsKey(sUrl))
                                                    {
                                                        ret.Add(sUrl, zoneUrl[zone]);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    };

                    ExecuteAuthenticatedSQL(connectionString, SQLProgramName, cmdText, auth, cmdTimeout, null, processFunction);
                    return ret;
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Unable to retrieve SharePoint Alternate Access Mapping information: {0}\n{1}", ex.Message, ex.StackTrace);
                    string msg = ex.Message;
                    Exception inE = ex;
                    while (inE.InnerException != null)
                    {
                        logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                        inE = inE.InnerException;

                        // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                        // we know what and where everything is coming from so we can more explicitly handle every 
                        // possible failure case.
                        msg = msg + " " + inE.InnerException;
                    }
                    string sErr;
                    if (connectionBuilder.DataSource.Contains("#SSEE"))
                    {
                        // This appears to be using SQL Server Embedded Edition
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint Alternate Access Mapping from config database.\r\n\r\nThe connection string: {0}\r\n\r\nindicates that this is a SQLServer Embedded Edition.  Please follow our guidelines for ensuring that we can access a SharePoint installation that utilizes SQLServer Embedded Edition.  Full exception:\r\n\r\n{1}",
                                _remoteConnectionString, msg);
                    }
                    else
                    {
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint Alternate Access Mapping from config database.\r\n\r\nConnection String: {0}\r\n\r\n{1}",
                                _remoteConnectionString, msg);
                    }

                    throw new Exception(sErr);
                }
            }
        }

        /// <summary>
        /// This is a static version of the topology query Server *only* query, so other project components can call it in a 
        /// topoloigy independent way.
        /// </summary>
        /// <param name="hostname"></param>
        /// <param name="registryReadCredentials"></param>
        /// <param name="databaseConnectionCredentials"></param>
        /// <returns></returns>
        public static List<SPMonitoredServer> GetServersFromConfigDatabase( string hostname, AuthToken registryReadCredentials, AuthToken databaseConnectionCredentials)
        {
            using (logX.DebugCall())
            {
                
                // The connection string is resolved with the registry credentials, and the
                // database queries use the database credentials.
                string connectionString = GetConnectionStringFromConfigDatabase(hostname, registryReadCredentials);

                // The web application query runs only to test access. Its result is discarded, and
                // an exception here fails the whole call.
                List<SPWebApplication> dummyList = QueryWebAppListFromConfigDatabase(connectionString, databaseConnectionCredentials, hostname, registryReadCredentials);
                List<SPMonitoredServer> localServerList = QueryServerListFromConfigDatabase(hostname, connectionString, databaseConnectionCredentials, registryReadCredentials);

                //
                // Query must have succeeded if we got this far....
                //
                return localServerList;
            }
        }

        /// <summary>
        ///  Do a minimal attempt to try to access aliased SQL Server connections to make sure we can - appears to only be useful for corp stats, doubt it will help
        ///  most SharePoint admins since they're only working off the config DB and don't have a clean way to set these aliases from within SharePoint (as opposed to messing around
        ///  with local registry settings in best case).
        /// </summary>
        static public List<KeyValuePair<string, string>> TestSQLServerInstances(string hostname, AuthToken wmiCredentials, AuthToken dbCredentials, List<SPSQLInstanceDB> dbs)
        {
            List<KeyValuePair<string, string>> changes = new List<KeyValuePair<string, string>>();

            DatabaseSchema dbSchema = new DatabaseSchema();
            Dictionary<string, bool> found = new Dictionary<string, bool>();

            foreach (SPSQLInstanceDB db in dbs)
            {
                // Each instance is probed once. found is updated even when the probes fail, so an
                // error is reported only once per instance.
                string instanceName = SQLHelpers.CreateServerInstanceString(db.ServerName, db.SqlInstance, false, null);
                bool present;
                bool contains = found.TryGetValue(instanceName, out present);
              
                if (!contains)
                {
                    // String to connect to database instance based on DB info
                    string connectString = instanceName;
                    if (!String.IsNullOrEmpty(db.SqlConnArgs))
                    {
                        // Pick up various naming variations that cannot be FQDN + Netlib notation....
                        // such as a port number
                        //

                        connectString += "," + db.SqlConnArgs;
                    }

                    // Set up to connect with local settings if possible
                    string translatedSqlInstance = TranslateAliasedDataSource(instanceName, hostname, wmiCredentials);
                    if (!String.IsNullOrEmpty(translatedSqlInstance))
                    {
                        connectString = translatedSqlInstance;
                    }

                    string physicalName = null;
                    bool isClustered = false;

                    try
                    {
                        string spDbConnString =
                            string.Format(
                                "server={0};Connect Timeout=30;Integrated Security=SSPI;Packet Size=8000;",
                                connectString);
                        
                        // A failure here is collected as a message and does not stop the loop.
                        // isClustered stays false, which skips the WMI probe below.
                        ExecuteAuthenticatedSQL(spDbConnString, string.Format("{0} - {1}", "Melretro SharePoint diagnostic manager", "GetClusterInfo"), dbSchema.GetQuery("GetClusterInfo"), dbCredentials, CoreGlobals.CollectionService_SqlCommandTimeout, null, delegate(SqlDataReader reader)
                            {
                                reader.Read();
                                physicalName = (string)reader["PhysicalName"];
                                isClustered = (int)reader["IsClustered"] == 1 ? true : false;
                            });
                    }
                    catch (Exception exdb)
                    {
                        string err = string.Format("Failed to collect cluster configuration from the SQL Server instance {0}.", instanceName);
                        // For login failures only the text from "Login failed" onward is kept,
                        // followed by a hint.
                        if (exdb.Message.IndexOf("Login failed") != -1)
                        {
                            err = err + exdb.Message.Substring(exdb.Message.IndexOf("Login failed"))
                                  + "<br/>&nbsp;&nbsp;&nbsp;&nbsp;Double-check that the database allows \"SQL Server Authentication\" connections for this user.";

                        }
                        else
                        {
                            err += exdb.Message;
                        }
                        changes.Add(new KeyValuePair<string, string>("SharePoint Topology Access - Farm Topology Credentials", err));
                    }

                    //
                    // If the SQL Server instance is clustered, we need to make sure that we're able to access 
                    // the Physical Machine that is hosting the configuration database, since the back process for gathering
                    // performance data doesn't have a clean way (non-backdoor connection string + user configured aliases) find 
                    // out which instance is the primary for clustering.
                    //
                    if (isClustered)
                    {
                        // Try wmi 
                        try
                        {
                            // Instantiate a ConnectionOptions object used to set the connection authentication parameters
                            ConnectionOptions options = new ConnectionOptions();

                            // Ensure connection to remote computer does not wait indefinitely
                            options.Timeout = new System.TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout);

                            //Compose the string for the scoped path
                            string wmiScopePathStr = string.Format("\\\\{0}\\root\\default", physicalName);

                            // Instantiate a ManagementScope object
                            ManagementScope scope = new ManagementScope(wmiScopePathStr, options);

                            // Without credentials the call uses the service account, and the error
                            // text reflects that.
                            if (wmiCredentials != null)
                            {
                                scope.Options.Username = wmiCredentials.Username;
                                scope.Options.Password = wmiCredentials.Password;
                            }

                            //Connect to the remote computer using the specified options
                            scope.Connect();
                        }
                        catch (Exception exSQLWMI)
                        {
                            string err =
                                string.Format(
                                    "WMI connection to the node {0} of the SQL Server clustered instance {1} failed.",
                                    physicalName, instanceName);
                            string wmi = wmiCredentials != null ? wmiCredentials.Username : "Collection Service service account";
                            if (exSQLWMI.Message.IndexOf("E_ACCESSDENIED") != -1)
                            {
                                err += string.Format("<br/>&nbsp;&nbsp;&nbsp;&nbsp;Verify that {0} has permission to access the node using WMI.", wmi);
                            }
                            else
                            {
                                err = err + string.Format("<br/>&nbsp;&nbsp;&nbsp;&nbsp;Error:{0}.", exSQLWMI.Message)
                                        + string.Format("<br/>&nbsp;&nbsp;&nbsp;&nbsp;Double check that WMI is configured on the node, and {0} has permission to access the node using WMI.", wmi);
                            }
                            changes.Add(new KeyValuePair<string, string>("SharePoint Topology Access - Server Performance Credentials", err));
                        }


                    }
                    found.Add(instanceName, true);
                }
            }

            // An empty list means every instance and node was reachable.
            return changes;
        }

        // we need the connection string for three purposes:
        // 1) Update the monitored farm with farm creation info and install path
        // 2) Collect a list of servers that are in the farm
        // 3) Collect a list of web applications that are in the farm

        /// <summary>
        /// Gets the connection string from the configuration database
        /// </summary>
        /// <param name="hostname">Host name</param>
        /// <returns></returns>
        public static string GetConnectionStringFromConfigDatabase( string hostname, AuthToken impersonationCredentials)
        {
            using (logX.DebugCall())
            {
                string connectionString;

                try
                {
                    // don't use impersonation credentials if host is local
                    bool isLocalhost = hostname.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                                       || hostname.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                                       || hostname.Equals(".", StringComparison.OrdinalIgnoreCase);
                    if (isLocalhost)
                    {
                        impersonationCredentials = null;
                    }

                    // The 2010 (14.0) key is tried first, so if both versions are registered the
                    // 2010 farm is used.
                    connectionString =
                        WmiHelpers.GetRegistryStringValue(hostname, Microsoft.Win32.RegistryHive.LocalMachine,
                                                          REG_SP2010CONFIGDB, "dsn", impersonationCredentials);
                    if (connectionString == null)
                        connectionString =
                            WmiHelpers.GetRegistryStringValue(hostname, Microsoft.Win32.RegistryHive.LocalMachine,
                                                              REG_SP2007CONFIGDB, "dsn", impersonationCredentials);

                    if (connectionString == null)
                        throw new Exception("Unable to locate the SharePoint configuration database connection string in the registry on server " + hostname);

                    SqlConnectionStringBuilder cb = new SqlConnectionStringBuilder(connectionString);
                    // Credentials can already be null here for the local host.
                    string resolvedAlias = TranslateAliasedDataSource(cb.DataSource, hostname, impersonationCredentials);
                    if (!String.IsNullOrEmpty(resolvedAlias))
                    {
                        cb.DataSource = resolvedAlias;
                    }
                    //
                    // Refresh the connection string with the translated SQL Instance FQDN string (readers for connected server talk
                    // only in FQDN).
                    //
                    connectionString = cb.ToString();

                    return connectionString;
                }
                catch (Exception ex)
                {
                    string msg =
                        string.Format(
                            "Unable to retrieve the configuration database connection string.  The SharePoint server may be unavailable or the credentials supplied may be incorrect or may not have access to the SharePoint server.  This problem can also happen if a firewall is enabled on the SharePoint server.\r\n\r\n{0}",
                            ex.Message);
                    logX.ErrorFormat(msg);
                    // The original exception is turned into message text only, so its type and
                    // stack are lost to the caller.
                    throw new Exception(msg);
                }
            }
        }

        /// <summary>
        /// Checks if there's an alias definition on this machine for the provided data source, and the resolved alias is returned if there is one.
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="impersonationCredentials"></param>
        /// <returns></returns>
        private static string TranslateAliasedDataSource(string dataSource, string remoteMachine, AuthToken impersonationCredentials)
        {
            // The initial "" is the "no alias" answer that every caller checks for.
            string value = "";

            // Apparently even with all this work, it's not used for anything but corp statistics.  Also, could optimize this a lot by only calling it in the correct
            // cases - ie, only if the datasource is acutally short (an alias) and only if an alias with the short name supplied actually exists.
            string aliasHostRegistryValue = LookupAliasByInstance(remoteMachine, dataSource, impersonationCredentials);
            if (aliasHostRegistryValue != null)
            {
                string protocol, hostName, portOrPipeName;
                SQLHelpers.ParseAliasRegistryValue(aliasHostRegistryValue, out protocol, out hostName, out portOrPipeName);
                if (!String.IsNullOrEmpty(hostName))
                {
                    value = hostName;
                    // Only TCP aliases (DBMSSOCN) carry a port. For example,
                    // "DBMSSOCN,sqlhost,1433" gives "sqlhost,1433", and a named-pipe alias gives
                    // just the host name.
                    if (protocol.CompareTo("DBMSSOCN") == 0 && !String.IsNullOrEmpty(portOrPipeName))
                    {
                        value = hostName + "," + portOrPipeName;
                    }
                }
            }
            // The result is "" when there is no alias or it has no host, and callers test with
            // IsNullOrEmpty. Returning null instead would also work for those callers, but other
            // values would not.
            return value;
        }

        private static bool CheckIfAliasesExist(string topologyServer, AuthToken impersonationCredentials)
        {
            using (logX.DebugCall())
            {
                try
                {
                    // Instantiate a ConnectionOptions object used to set the connection authentication parameters
                    ConnectionOptions options = new ConnectionOptions();

                    // Ensure connection to remote computer does not wait indefinitely
                    options.Timeout = new System.TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout);

                    //Compose the string for the scoped path
                    string wmiScopePathStr = string.Format("\\\\{0}\\root\\default", topologyServer);

                    // Instantiate a ManagementScope object
                    ManagementScope scope = new ManagementScope(wmiScopePathStr, options);
                    if (impersonationCredentials != null)
                    {
                        scope.Options.Username = impersonationCredentials.Username;
                        scope.Options.Password = impersonationCredentials.Password;
                    }

                    //Connect to the remote computer using the specified options
                    scope.Connect();

                    // Try to look up the list of aliases on the remote host.
                    // If there are none, this will throw an exception to be handled below.
                    WmiHelpers.EnumRegistryKeys(scope, unchecked((UInt32) Microsoft.Win32.RegistryHive.LocalMachine), REG_SQLSERVERALIASES);
                    // Reaching this line only means the alias key could be enumerated. Any
                    // failure, including a missing key, access denied or a WMI timeout, is
                    // reported as "no aliases".
                    return true;
                }
                catch (Exception ex)
                {
                    logX.DebugFormat("Error accessing the SQL Server Connection aliases defined on host '{0}'.  This is usually because they don't exist.  Error Message:\n{1}", topologyServer, ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// The lookup key is the exact name as passed, instance part included. For example,
        /// "sql01\INST" matches only a value with that exact name.
        /// </summary>
        private static string LookupAliasByInstance(string topologyServer, string machineName, AuthToken impersonationCredentials)
        {
            using (logX.DebugCall())
            {
                try
                {
                    string alias = WmiHelpers.GetRegistryStringValue(topologyServer, Microsoft.Win32.RegistryHive.LocalMachine,
                                                                  REG_SQLSERVERALIASES, machineName,
                                                                  impersonationCredentials);
                    if (alias != null)
                    {
                        return alias;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    logX.DebugFormat("Error accessing the SQL Server Connection aliases defined on host '{0}'.  This is usually because they don't exist.  Error Message:\n{1}", topologyServer, ex.Message);
                    // Lookup errors are swallowed and treated as "no alias", so a registry read
                    // failure never stops discovery. The unaliased name is used instead.
                    return null;
                }
            }
        }

        private static List<string> LookupAliasByAliasHost(string topologyServer, string machineName, AuthToken impersonationCredentials)
        {
            using (logX.DebugCall())
            {
                List<string> aliasReg = new List<string>();
                try
                {
                    string[] instanceNames;
                    int[] aliasTypes;

                    WmiHelpers.EnumRegistryValues(topologyServer, impersonationCredentials,
                                                  unchecked((UInt32)Microsoft.Win32.RegistryHive.LocalMachine),
                                                  REG_SQLSERVERALIASES, out instanceNames, out aliasTypes);

                    if (instanceNames != null)
                    {
                        for (int i = 0; i < instanceNames.Length; i++)
                        {
                            // Only string values (type 1) are considered as alias definitions.
                            if (aliasTypes[i] == 1L)
                            {
                                string alias = WmiHelpers.GetRegistryStringValue(topologyServer, Microsoft.Win32.RegistryHive.LocalMachine, REG_SQLSERVERALIASES, instanceNames[i], impersonationCredentials);
                                if (alias != null)
                                {
                                    string aliasHostName = SQLHelpers.GetInstanceHost(instanceNames[i]);

                                    if (String.Compare(aliasHostName, machineName, StringComparison.OrdinalIgnoreCase) ==
                                        0)
                                    {
                                        // Exact match
                                        aliasReg.Add(alias);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors give back whatever was collected so far, possibly an empty list.
                    // Callers treat an empty list as "not an alias".
                    logX.DebugFormat("Error accessing the SQL Server Connection aliases defined on host '{0}'.  This is usually because they don't exist.  Error Message:\n{1}", topologyServer, ex.Message);
                }
                return aliasReg;
            }
        }

        /// <summary>
        /// instanceName is set only when an alias was resolved; otherwise it stays null.
        /// </summary>
        private static string GetMachineFromAlias(string topologyServer, string aliasName,
                                                    AuthToken impersonationCredentials, out string instanceName)
        {
            instanceName = null;
            using (logX.DebugCall())
            {

                // Lookup registry to see if this is an alias
                var aliasRegKey = LookupAliasByAliasHost(topologyServer, aliasName, impersonationCredentials);
                // When nothing matches, the name is returned unchanged, so callers can always
                // assign the result back to the server name.
                if (aliasRegKey == null || aliasRegKey.Count == 0)
                    // Hm, this wasn't an alias...
                    return aliasName;

                // Wow - this won't work with more than one (is there any way to?) named pipe or tcp/ip definition as an alias - for example, if you use
                // Named Pipes for some clients, and TCP/IP for others (even at different times)....  then we cance be in trouble, since we have
                // ambiguous aliases manually configured that must be this OR that to the resolver.
                //
                string aliasReg = SQLHelpers.GetInstanceFromAliasRegistryValue(aliasRegKey[0]);
                if (!String.IsNullOrEmpty(aliasReg))
                {
                    string machine;
                    SQLHelpers.ParseInstanceName(aliasReg, out machine, out instanceName);
                    logX.DebugFormat("returning machine name '{0}'", machine, instanceName);
                    return machine;
                }
                // A value with an unrecognised format also falls back to the original name rather
                // than failing.
                logX.WarnFormat("Unknown alias format --{0}--", aliasRegKey[0]);
                return aliasName;
            }
        }
        /// <summary>
        /// Enters into config database and runs the query to retrieve the list of servers.  Uses process function to process the result
        /// </summary>
        private static List<SPMonitoredServer> QueryServerListFromConfigDatabase(string topologyServer, string connectionString, AuthToken dbCredentials, AuthToken wmiCredentials )
        {
            using (logX.DebugCall())
            { 
                // The alias probe runs once per call, before the query. Alias resolution per row
                // is then skipped completely on hosts without an alias key.
                bool aliasesExist = CheckIfAliasesExist(topologyServer, wmiCredentials);

                var connectionBuilder = new SqlConnectionStringBuilder(connectionString);
                try
                {
                    List<SPMonitoredServer> serverList = new List<SPMonitoredServer>();

                    string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");

                    ExecuteAuthenticatedSQL(connectionString, SQLProgramName, SQL_GETSERVERSQUERY, dbCredentials,
                        CoreGlobals.CollectionService_SqlCommandTimeout, null,
                        // ProcessRow function
                        delegate(SqlDataReader reader)
                        {
                            while (reader.Read())
                            {
                                Guid spGuid = (Guid)reader["Id"];
                                string serverName = reader["Name"].ToString();
                                string strProperties = reader["Properties"].ToString();
                                logX.DebugFormat("Pulled server ({0}) out of the sp config database, analyzing properties.", serverName);

                                SPMonitoredServer server = new SPMonitoredServer();
                                server.ServerName = serverName;
                                if (aliasesExist)
                                {
                                    // Returned name *should* be both the server and the Instance format, for our convenience.  At least it ** should **.
                                    // Could also have received names with IP port differences, etc.... Eek.
                                    string aliasedInstance = null;
                                    // The server name may be replaced by the aliased machine. The
                                    // instance part that comes back is discarded.
                                    server.ServerName = GetMachineFromAlias(topologyServer, server.ServerName, wmiCredentials, out aliasedInstance);
                                }
                                // Set the farm guid for the server (used to identify main row that user chooses to adjust)
                                server.SharePointGUID = spGuid;
                                // Flag server as not yet used for SQL
                                server.SQLServerID = 0;
                                serverList.Add(server);
                            }
                        },
                        // postSql function
                        delegate(SqlConnection conn)
                        {
                            foreach (SPMonitoredServer server in serverList)
                            {
                                checkServerServices(server, conn);
                            }
                        }
                        );

                    // WMI discovery runs after the SQL connection is closed. A server that fails
                    // discovery is still returned, with only its configuration database fields
                    // set.
                    serverList.ForEach(delegate(SPMonitoredServer s)
                                            {
                                                try
                                                {
                                                    s.DiscoverServerConfiguration(wmiCredentials);
                                                    // found out whether the server is used as a dedicated mail server
                                                    if (s.UsedAsMailServer && !s.UsedAsSPServer && !s.UsedAsSQLHost &&
                                                        !s.UsedAsWFEHost)
                                                    {
                                                        s.UsedAsDedicatedMailServer = true;
                                                    }
                                                }
                                                catch (Exception eWmi)
                                                {
                                                    logX.WarnFormat("Error gathering initial server information.\nError: {0}\n{1}", eWmi.Message,eWmi.StackTrace);
                                                }
                                            });

                    return serverList;
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Unable to retrieve Sharepoint Server List: {0}\n{1}", ex.Message, ex.StackTrace);
                    string msg = ex.Message;
                    Exception inE = ex;
                    while (inE.InnerException != null)
                    {
                        logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                        inE = inE.InnerException;

                        // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                        // we know what and where everything is coming from so we can more explicitly handle every 
                        // possible failure case.
                        msg = msg + " " + inE.InnerException;
                    }
                    string sErr;
                    if (connectionBuilder.DataSource.Contains("#SSEE"))
                    {
                        // This appears to be using SQL Server Embedded Edition
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint server list from config database.\r\n\r\nThe connection string: {0}\r\n\r\nindicates that this is a SQLServer Embedded Edition.  Please follow our guidelines for ensuring that we can access a SharePoint installation that utilizes SQLServer Embedded Edition.  Full exception:\r\n\r\n{1}",
                                connectionString, msg);
                    }
                    else
                    {
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint server list from config database.\r\n\r\nConnection String: {0}\r\n\r\n{1}",
                                connectionString, msg);
                    }

                    throw new Exception(sErr);
                }
            }
        }

        /// <summary>
        /// Looks in the registry to see if specific services are running on a specific host.  We use this approach because there are some services that we want to end up 
        /// registering in the repository, but aren't important for having a server registered as a WFE (query service for instance).  There is not a one to one relationship
        /// between services found in the registry vs. these definitions that we've got D: None the less, we want to store "something" about all services found, even if
        /// maybe skipping a few.
        /// For an example of a mismatch, see Search & the Query service:
        /// Services that have one to one.....
        /// Assuming excel is started:
        /// Excel Calculation Services        		Microsoft.Office.Excel.Server.Services.ExcelServerWebService	Microsoft Office Excel		Started	2010-04-12 19:43:10.807	
        /// SPS-Farm                                 Microsoft.SharePoint.Portal.UserProfileService	User Profile Service	Started	2010-04-12 19:44:48.350	
        /// Services that do NOT
        /// SharePoint Server Search  		Microsoft.SharePoint.Search.Administration.SPSearchService	Search	Started	2010-04-18 05:05:17.713	
        
        /// </summary>
        /// <param name="server"></param>
        /// <param name="conn"></param>
        private static void checkServerServices(SPMonitoredServer server, SqlConnection conn)
        {
            using (logX.DebugCall())
            {

                // The services list is replaced on every call, so services from an earlier
                // discovery are never merged in.
                server.services = new List<SPServerService>();

                // Lookup the instances installed under this server
                string cmdText = string.Format(SQL_GETOBJECTCHILDRENQUERY, server.SharePointGUID);

                try
                {

                    using (SqlCommand command = new SqlCommand(cmdText, conn))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Guid spGuid = (Guid)reader["Id"];
                                string serviceName = reader["Name"].ToString();
                                string strProperties = reader["Properties"].ToString();
                                XmlDocument docXml = new XmlDocument();
                                docXml.LoadXml(strProperties);
                                // The "type" attribute of the root element identifies what service this is
                                string serviceInstanceType = docXml.DocumentElement.GetAttribute("type");
                                logX.VerboseFormat("type = {0}", serviceInstanceType);
                                // The trailing comma makes the prefix match the full type name
                                // only and not a longer name that starts the same way. The stored
                                // type is assembly-qualified, as in "Type.Name, Assembly...".
                                if (serviceInstanceType.StartsWith("Microsoft.SharePoint.Administration.SPWebServiceInstance,"))
                                {
                                    server.UsedAsWFEHost = true;
                                }
                                if (serviceInstanceType.StartsWith("Microsoft.SharePoint.Administration.SPDatabaseServiceInstance,"))
                                {
                                    server.UsedAsSQLHost = true;
                                }

                                // strip everything after the ,
                                SPServerService spss = new SPServerService();
                                // Only the type name is kept. For example,
                                // "Microsoft.SharePoint.Administration.SPWebServiceInstance,
                                // Microsoft.SharePoint" becomes
                                // "Microsoft.SharePoint.Administration.SPWebServiceInstance".
                                spss.ServiceTypeName = serviceInstanceType.Split(',')[0];

                                server.services.Add(spss);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logX.WarnFormat("Unable to retrieve Sharepoint Server Services List: {0}\n{1}", ex.Message, ex.StackTrace);
                    // Any failure here, including bad properties XML, escapes postSql and fails
                    // the whole server-list query.
                    throw new Exception(
                        string.Format("Unable to retrieve Sharepoint Server Services List.\r\nError: {0}",
                                      ex.Message));
                }
            }
        }

        /// <summary>
        /// Nodes are appended to the caller's list, and nothing is removed. Calling twice for the
        /// same cluster adds duplicate entries.
        /// </summary>
        public static void GetClusterNodes(string ClusterName, string ClusterPhysicalMachine, AuthToken wmiCredentials, List<SPMonitoredServer> servers)
        {
            logX.DebugFormat("Enumerating nodes of SQL Server clustered instance '{0}'", ClusterName);
            try
            {
                // Instantiate a ConnectionOptions object used to set the connection authentication parameters
                ConnectionOptions options = new ConnectionOptions();

                // Ensure connection to remote computer does not wait indefinitely
                options.Timeout = new System.TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout);

                //Compose the string for the scoped path
                string wmiScopePathStr = string.Format("\\\\{0}\\root\\default", ClusterPhysicalMachine);

                // Instantiate a ManagementScope object
                ManagementScope scope = new ManagementScope(wmiScopePathStr, options);
                if (wmiCredentials != null)
                {
                    scope.Options.Username = wmiCredentials.Username;
                    scope.Options.Password = wmiCredentials.Password;
                }

                //Connect to the remote computer using the specified options
                scope.Connect();

                // Get the clustered node names
                string[] nodesSubkeys = WmiHelpers.EnumRegistryKeys(scope, unchecked((UInt32)Microsoft.Win32.RegistryHive.LocalMachine),
                                                                    @"Cluster\Nodes");
                // Each subkey under Cluster\Nodes is one node. Its NodeName value is the machine
                // name, defaulting to "" when the value is absent.
                foreach (string nodeName in nodesSubkeys)
                {
                    string machineName = WmiHelpers.GetRegistryString(scope,
                                                                      unchecked((UInt32)Microsoft.Win32.RegistryHive.LocalMachine),
                                                                      @"Cluster\Nodes\" + nodeName, "NodeName", "");
                    logX.DebugFormat("Cluster Node {0} Name = {1}", nodeName, machineName);

                    SPMonitoredServer server = new SPMonitoredServer();
                    server.ServerName = machineName;
                    // Flag server as not yet used for SQL
                    server.SQLServerID = 0;
                    try
                    {
                        // A node that fails WMI discovery is still added, flagged as a SQL cluster
                        // node.
                        server.DiscoverServerConfiguration(wmiCredentials);
                    }
                    catch (Exception ex)
                    {
                        logX.WarnFormat("Error gathering initial server information.\nError: {0}\n{1}", ex.Message,
                                        ex.StackTrace);
                    }
                    server.UsedAsSQLHost = true;
                    server.IsSQLClusterNode = true;
                    server.SQLClusterName = ClusterName;
                    servers.Add(server);
                }
            }
            catch (Exception ex)
            {
                // If the cluster registry cannot be read, the physical machine alone is added as
                // the one known node. The method never throws to its caller.
                logX.ErrorFormat("GetClusterNodes call failed for cluster '{0}'. \nError: {1}\n{2}",
                                         ClusterName, ex.Message, ex.StackTrace);
                SPMonitoredServer server = new SPMonitoredServer();
                server.ServerName = ClusterPhysicalMachine;
                // Flag server as not yet used for SQL
                server.SQLServerID = 0;
                server.UsedAsSQLHost = true;
                server.IsSQLClusterNode = true;
                server.SQLClusterName = ClusterName;
                servers.Add(server);

            }
        }


        /// <summary>
        /// Returns one entry per database, with the server, instance and port already resolved
        /// through any aliases on the topology server.
        /// </summary>
        public static List<SPSQLInstanceDB> QueryDBListFromConfigDatabase(string connectionString, string topologyServer, AuthToken dbCredentials, AuthToken wmiCredentials )
        {
            using (logX.DebugCall())
            {
                var connectionBuilder = new SqlConnectionStringBuilder(connectionString);
                try
                {
                    bool aliasesExist = CheckIfAliasesExist(topologyServer, wmiCredentials);
                    List<SPSQLInstanceDB> dbServices = new List<SPSQLInstanceDB>();
                    string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");
                    ExecuteAuthenticatedSQL(connectionString, SQLProgramName, string.Format(SQL_GETOBJECTSBYCLASS, SP_CLASSID_DBSERVICEINSTANCE), dbCredentials,
                        CoreGlobals.CollectionService_SqlCommandTimeout, null,
                        delegate(SqlDataReader reader) // Process Function
                        {
                            while (reader.Read())
                            {
                                SPSQLInstanceDB service = new SPSQLInstanceDB();
                                service.SPGuid = reader["Id"].ToString();
                                // Some service-instance rows have an empty name. In that case the
                                // instance falls back to the parent server's name below.
                                service.SqlInstance = reader["Name"].ToString(); // Set this - if name is empty, we'll reset based on ParentId
                                                                                 // Will reset next loop to correct name if we can get the name from the parent
                                string ParentId = reader["ParentId"].ToString();
                                // NOTE@ - Why not just use the data we're already pulling from the database?
                                string serverName;
                                string classId;
                                string objectName;
                                // The parent object of a database service instance is the server
                                // object, and its name becomes ServerName.
                                GetObjectByID(connectionString, dbCredentials, ParentId, out objectName, out serverName,
                                    out classId);
                                service.ServerName = serverName;
                                if (service.SqlInstance.Length == 0)
                                {
                                    // MS bug where it was storing server names for x,1433 connections in the instance name....
                                    service.SqlInstance = service.ServerName;
                                }
                                dbServices.Add(service);

                            }
                        });

                    List<SPSQLInstanceDB> dbs = new List<SPSQLInstanceDB>();
                    foreach (SPSQLInstanceDB service in dbServices)
                    {
                        if (aliasesExist)
                        {
                            // See if this is an alias that we resolve to a different definition:
                            string instanceName = SQLHelpers.CreateServerInstanceString(service.ServerName,
                                service.SqlInstance, false, null);
                            string registryAliasValue = LookupAliasByInstance(topologyServer, instanceName, wmiCredentials);
                            if (!String.IsNullOrEmpty(registryAliasValue))
                            {
                                // Parse value and apply
                                string protocol;
                                string machineName;
                                string portOrPipe;
                                SQLHelpers.ParseAliasRegistryValue(registryAliasValue, out protocol, out machineName,
                                                                   out portOrPipe);

                                string newServerName = SQLHelpers.GetInstanceHost(machineName);
                                string newInstance = SQLHelpers.GetInstance(machineName);

                                // SqlConnArgs is cleared for every aliased instance, so a port is
                                // set only when the alias is TCP and specifies one.
                                service.SqlConnArgs = "";
                                if (protocol.CompareTo("DBMSSOCN") == 0 && !String.IsNullOrEmpty(portOrPipe))
                                {
                                    service.SqlConnArgs = portOrPipe;
                                }
                                // For example, an alias pointing at "host2\INST" replaces both
                                // parts. An alias pointing at "host2" replaces the instance only
                                // when the instance was just the server name, which is the
                                // default-instance case.
                                if (!String.IsNullOrEmpty(newInstance))
                                {
                                    // replace machine and instance
                                    service.ServerName = newServerName;
                                    service.SqlInstance = newInstance;
                                }
                                else if (String.Compare(service.ServerName, service.SqlInstance, true) == 0)
                                {
                                    // otherwise, leave the instance name alone (we just loaded it with whatever was found in config),
                                    // but swap machine name it it matches (if it doesn't, let it fail in the db connect stage later).
                                    service.ServerName = newServerName;
                                    service.SqlInstance = newServerName;
                                }
                                else
                                {
                                    // A named instance kept from the configuration database is
                                    // paired with the alias host here.
                                    service.ServerName = newServerName;
                                    // Left: the instance name
                                }
                            }
                        }

                        // The child objects of each service instance are its databases. Each one
                        // inherits the resolved server, instance and connection arguments.
                        ExecuteAuthenticatedSQL(connectionString, SQLProgramName, string.Format(SQL_GETOBJECTCHILDRENQUERY, service.SPGuid), dbCredentials, CoreGlobals.CollectionService_SqlCommandTimeout, null,
                            delegate(SqlDataReader reader)
                            {
                                while (reader.Read())
                                {
                                    SPSQLInstanceDB db = new SPSQLInstanceDB();
                                    db.SqlInstance = service.SqlInstance;
                                    db.ServerName = service.ServerName;
                                    db.SqlConnArgs = service.SqlConnArgs;
                                    db.DBName = reader["Name"].ToString();
                                    db.SPGuid = reader["Id"].ToString();
                                    db.isSharePoint = true;
                                    string strProperties = reader["Properties"].ToString();
                                    XmlDocument docxml = new XmlDocument();
                                    docxml.LoadXml(strProperties);
                                    // The stored type is assembly-qualified, so only the part
                                    // before the first comma is kept as SPType.
                                    db.SPType = docxml.DocumentElement.GetAttribute("type").Split(',')[0];
                                    dbs.Add(db);
                                }
                            });
                    }

                    // Only databases are returned. Service instances with no child rows add
                    // nothing.
                    return dbs;
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Unable to retrieve Sharepoint Database List: {0}\n{1}", ex.Message, ex.StackTrace);
                    string msg = ex.Message;
                    Exception inE = ex;
                    while (inE.InnerException != null)
                    {
                        logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                        inE = inE.InnerException;

                        // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                        // we know what and where everything is coming from so we can more explicitly handle every 
                        // possible failure case.
                        msg = msg + " " + inE.InnerException;
                    }
                    string sErr;
                    if (connectionBuilder.DataSource.Contains("#SSEE"))
                    {
                        // This appears to be using SQL Server Embedded Edition
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint database list from config database.\r\n\r\nThe connection string: {0}\r\n\r\nindicates that this is a SQLServer Embedded Edition.  Please follow our guidelines for ensuring that we can access a SharePoint installation that utilizes SQLServer Embedded Edition.  Full exception:\r\n\r\n{1}",
                                connectionString, msg);
                    }
                    else
                    {
                        sErr =
                            string.Format(
                                "Unable to retrieve SharePoint database list from config database.\r\n\r\nConnection String: {0}\r\n\r\n{1}",
                                connectionString, msg);
                    }

                    throw new Exception(sErr);
                }
            }
        }

        /// <summary>
        /// An exception from any of the Find methods, or from bad XML, fails the whole list.
        /// </summary>
        private static List<SPWebApplication> QueryWebAppListFromConfigDatabase(string connectionString, AuthToken impersonationCredentials, string topoServer, AuthToken wmiCredentials)
        {
            using (logX.DebugCall())
            {
                try
                {
                    List<SPWebApplication> serverList = new List<SPWebApplication>();

                    string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");

                    ExecuteAuthenticatedSQL(connectionString, SQLProgramName, SQL_GETWEBAPPLICATIONSQUERY, impersonationCredentials, CoreGlobals.CollectionService_SqlCommandTimeout, null,
                        delegate(SqlDataReader reader)
                        {
                            while (reader.Read())
                            {
                                Guid spGuid = (Guid)reader["Id"];
                                Guid classGuid = (Guid)reader["ClassId"];
                                string strGuid = spGuid.ToString();
                                string name = reader["Name"].ToString();
                                string strProperties = reader["Properties"].ToString();

                                logX.DebugFormat("Pulled server ({0}) out of the database, analyzing properties.", name);
                                SPWebApplication wapp = new SPWebApplication();
                                wapp.WebAppID = strGuid;
                                wapp.WebAppName = name;

                                Guid adminClassId = new Guid(SP_CLASSID_ADMINWEBAPPS);
                                // A Central Administration application can have an empty name in
                                // the configuration database, so it is given a readable one here.
                                // Content applications keep whatever name they have, even an empty
                                // one.
                                if (string.IsNullOrEmpty(name) && classGuid == adminClassId)
                                {
                                    wapp.WebAppName = "Central Administration";
                                }

                                XmlDocument docxml = new XmlDocument();
                                docxml.LoadXml(strProperties);

                                // Each Find method returns early and leaves the field at its
                                // default when its XML branch is missing. A partly described web
                                // application is still added.
                                FindWebApplicationPort(docxml, wapp);
                                FindAlternateURL(docxml, wapp, connectionString, impersonationCredentials);
                                FindManagedPaths(docxml, wapp);
                                FindContentDatabases(docxml, wapp, connectionString, impersonationCredentials, topoServer, wmiCredentials);

                                serverList.Add(wapp);
                            }
                        });

                    return serverList;
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Unable to retrieve Sharepoint Web Application List: {0}\n{1}", ex.Message, ex.StackTrace);
                    string msg = ex.Message;
                    Exception inE = ex;
                    while (inE.InnerException != null)
                    {
                        logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                        inE = inE.InnerException;

                        // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                        // we know what and where everything is coming from so we can more explicitly handle every 
                        // possible failure case.
                        msg = msg + " " + inE.InnerException;
                    }

                    string sErr = string.Format("Unable to retrieve SharePoint WebApplication list from config database.\r\n\r\nConnection String: {0}\r\n\r\n{1}", connectionString, msg);

                    throw new Exception(sErr);
                }
            }
        }

        public static void FindWebApplicationPort(XmlDocument doc, SPWebApplication wapp)
        {
            XmlElement elIISSettings = XmlHelpers.FindChildWithNameAndAttribute(doc.DocumentElement, "fld", "name", "m_IisSettings");
            if (elIISSettings == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no IisSettings.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elIisfld = XmlHelpers.FindChildWithNameAndAttributeContains(elIISSettings, "fld", "type", "Microsoft.SharePoint.Administration.SPIisSettings");
            if (elIisfld == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no Iis Fld under Settings.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elObject = XmlHelpers.FindChild(elIisfld, "object");
            if (elObject == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no Iis Object under Iis Fld.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elbindings = XmlHelpers.FindChildWithNameAndAttribute(elObject, "fld", "name", "m_ServerBindings");
            if (elbindings == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no server bindings.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elOneBinding = XmlHelpers.FindChildWithNameAndAttributeContains(elbindings, "fld", "type", "Microsoft.SharePoint.Administration.SPServerBinding");
            if (elOneBinding == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no server bindings field", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elOneBindingObj = XmlHelpers.FindChild(elOneBinding, "object");
            if (elOneBindingObj == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no server bindings object", wapp.WebAppID, wapp.WebAppName);
                return;
            }
            // Only the first server binding is read, so a web application bound to several ports
            // reports just one.
            wapp.Port = XmlHelpers.getChildNodeIntValue(elOneBindingObj, "sFld", "name", "m_port");
        }

        public static void FindManagedPaths(XmlDocument doc, SPWebApplication wapp)
        {
            XmlElement elPrefixes = XmlHelpers.FindChildWithNameAndAttribute(doc.DocumentElement, "fld", "name", "m_Prefixes");
            if (elPrefixes == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no m_Prefixes.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elPrefObject = XmlHelpers.FindChild(elPrefixes, "object");
            if (elPrefObject == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no Object under Prefixes.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elPrefObjFld = XmlHelpers.FindChildWithNameAndAttribute(elPrefObject, "fld", "name", "m_Prefixes");
            if (elPrefObjFld == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no Object/m_Prefixes.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            List<XmlElement> nodes = XmlHelpers.FindChildrenWithName(elPrefObjFld, "fld");
            // The count is the number of fld children under m_Prefixes/object/m_Prefixes. If any
            // level is missing, ManagedPathCount is left unchanged.
            wapp.ManagedPathCount = nodes.Count;
        }

        /// <summary>
        /// Each database takes three object lookups plus alias resolution, so the cost grows with
        /// the number of databases.
        /// </summary>
        public static void FindContentDatabases(XmlDocument doc, SPWebApplication wapp, string connectionString, AuthToken impersonationCredentials, string topoServer, AuthToken wmiCredentials)
        {
            XmlElement arrayCDB = XmlHelpers.FindChildWithNameAndAttribute(doc.DocumentElement, "fld", "name", "m_ContentDatabases");
            if (arrayCDB == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no m_ContentDatabases.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elCdb = XmlHelpers.FindChild(arrayCDB, "object");
            if (elCdb == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no Object under ContentDatabases.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elCdbObjFld = XmlHelpers.FindChildWithNameAndAttribute(elCdb, "fld", "name", "m_Databases");
            if (elCdbObjFld == null)
            {
                logX.WarnFormat("WebApplication {0} - {1} - had no Object/m_Databases.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            List<XmlElement> nodes = XmlHelpers.FindChildrenWithNameAndAttributeContains(elCdbObjFld, "fld", "type", "Microsoft.SharePoint.Administration.SPContentDatabase");

            // The list is created only after the XML path is found. A web application without
            // m_ContentDatabases keeps a null list, which GetWebApplications checks for.
            wapp.ContentDatabases = new List<SPWebAppContentDB>();
            foreach (XmlElement node in nodes)
            {
                SPWebAppContentDB cdb = new SPWebAppContentDB();
                cdb.WebAppID = wapp.WebAppID;
                 // Database Guid value
                cdb.DBGuid = XmlHelpers.getElementText(node);
                // Call with the databse guid object, which has a pointer to its database, server and sharepoint instance, and is used to determine Server (SqlInstance)
                // and Name (The DB name)
                GetContentDatabaseInfo(cdb, connectionString, impersonationCredentials);

                string instanceName = null;
                // The content database server name goes through the same alias resolution as farm
                // servers, so repository names match.
                cdb.Server = GetMachineFromAlias(topoServer, cdb.Server, wmiCredentials, out instanceName);
                wapp.ContentDatabases.Add(cdb);

            }
            wapp.CDBCount = wapp.ContentDatabases.Count;
        }

        public static void GetContentDatabaseInfo(SPWebAppContentDB cdb, string connectionString, AuthToken impersonationCredentials)
        {
            string dbObject;
            string strServerId;
            string strClassId;
            // The chain is database object, then parent service instance, then that instance's
            // parent, the server. strServerId is reused at each step, so after the third call
            // cdb.Server holds the server object's name.
            XmlDocument doc = GetObjectByID(connectionString, impersonationCredentials, cdb.DBGuid, out cdb.DBName, out strServerId, out strClassId);

            cdb.WarningSiteCount = XmlHelpers.getChildNodeIntValue(doc.DocumentElement, "sFld", "name", "m_nWarningSiteCount");
            cdb.MaxSiteCount = XmlHelpers.getChildNodeIntValue(doc.DocumentElement, "sFld", "name", "m_nMaximumSiteCount");

            // The name of the intermediate service instance is read into dbObject and not used.
            // Only its ParentId moves the chain forward.
            GetObjectByID(connectionString, impersonationCredentials, strServerId, out dbObject, out strServerId, out strClassId);
            GetObjectByID(connectionString, impersonationCredentials, strServerId, out cdb.Server, out strServerId, out strClassId);
        }

        public static void FindAlternateURL(XmlDocument doc, SPWebApplication wapp, string connectionString, AuthToken impersonationCredentials)
        {
            // problem in the following line: null string is returned from the XML.
            string guidAlternates = XmlHelpers.getChildNodeText(doc.DocumentElement, "fld", "name", "m_AlternateUrlCollection");

            // in some cases in SharePoint 2007 (where no alternate url has been configured for this web app) this alt url 
            // collection object doesn't actually exist at all in the database. So we better return out or things will blow 
            // up terribly.
            if (string.IsNullOrEmpty(guidAlternates)) { return; }

            string alternateName;
            string alternateParent;
            string alternateClass;
            XmlDocument docAlt = GetObjectByID(connectionString, impersonationCredentials, guidAlternates, out alternateName, out alternateParent, out alternateClass);

            XmlElement elUrlsFld = XmlHelpers.FindChildWithNameAndAttribute(docAlt.DocumentElement, "fld", "name", "m_Urls");
            if (elUrlsFld == null)
            {
                logX.WarnFormat("AlternateUrlCollection did not have a m_Urls node.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            // Only the first URL of the collection becomes RootURL. The zone mapping in
            // GetAlternateAccessMapping may later replace it.
            XmlElement elUrlFld = XmlHelpers.FindChild(elUrlsFld, "fld");
            if (elUrlFld == null)
            {
                logX.WarnFormat("AlternateUrlCollection did not have a m_Urls/fld node.", wapp.WebAppID, wapp.WebAppName);
                return;
            }

            XmlElement elUrlFldObj = XmlHelpers.FindChild(elUrlFld, "object");
            if (elUrlFldObj == null)
            {
                logX.WarnFormat("AlternateUrlCollection did not have a m_Urls/fld/object node.", wapp.WebAppID, wapp.WebAppName);
                return;
            }
            wapp.RootURL = XmlHelpers.getChildNodeText(elUrlFldObj, "sFld", "name", "m_RequestUri");
            // RootURL is never left null here, because GetWebApplications uses it as a dictionary
            // key.
            if (wapp.RootURL == null)
                wapp.RootURL = "";
        }

        /// <summary>
        /// The document returned is never null, but it is empty when no row matched, and callers
        /// reading DocumentElement then hit a null.
        /// </summary>
        public static XmlDocument GetObjectByID(string connectionString, AuthToken impersonationCredentials, string objectGUID, out string objectName, out string objectParentId, out string objectClassId)
        {

            XmlDocument xmlDoc = new XmlDocument();
            string objName = "";
            string objParentId = "";
            string objClassId = "";

            string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");
            // The GUID is quote-escaped and null becomes "", because it is formatted straight into
            // the query text.
            ExecuteAuthenticatedSQL(connectionString, SQLProgramName, string.Format(SQL_GETOBJECTBYID, (objectGUID ?? "").Replace("'", "''")), impersonationCredentials, CoreGlobals.CollectionService_SqlCommandTimeout, null,
                delegate(SqlDataReader reader)
                {
                    // If several rows match, the last one wins. If none match, the outputs are ""
                    // and the document is empty, with a null DocumentElement.
                    while (reader.Read())
                    {
                        string strProperties = reader["Properties"].ToString();

                        objName = reader["Name"].ToString();
                        objParentId = reader["ParentId"].ToString();
                        objClassId = reader["ClassId"].ToString();

                        xmlDoc.LoadXml(strProperties);
                    }
                });

            objectName = objName;
            objectParentId = objParentId;
            objectClassId = objClassId;

            return xmlDoc;
        }

        private static List<SPSiteCollection> QuerySiteCollectionListFromConfigDatabase(string connectionString, AuthToken impersonationCredentials)
        {
            using (logX.DebugCall())
            {
                try
                {
                    List<SPSiteCollection> siteCollectionList = new List<SPSiteCollection>();

                    string SQLProgramName = string.Format("{0} - Topology discovery", "Melretro SharePoint diagnostic manager");

                    ExecuteAuthenticatedSQL(connectionString, SQLProgramName, SQL_GETSITECOLLECTIONSQUERY, impersonationCredentials, CoreGlobals.CollectionService_SqlCommandTimeout, null,
                        // Process function
                        delegate(SqlDataReader reader)
                        {
                            while (reader.Read())
                            {
                                // The casts need non-null GUID columns and non-null Name and Path
                                // values. A NULL in any of them fails the whole site collection
                                // query.
                                Guid spGuid = (Guid)reader["Id"];
                                Guid spWebAppGuid = (Guid)reader["ApplicationId"];
                                Guid spDBGuid = (Guid)reader["DatabaseId"];
                                string strGuid = spGuid.ToString();
                                string strWebAppGuid = spWebAppGuid.ToString();
                                string strDBGuid = spDBGuid.ToString();
                                // Name comes from the joined Objects row, so it is the content
                                // database name, not the site name.
                                string name = (string)reader["Name"];
                                string url = (string)reader["Path"];
                                string redirectUrl = SPDataObject.getNullableString(reader, "RedirectUrl", "");

                                SPSiteCollection siteCol = new SPSiteCollection();
                                siteCol.WebAppID = strWebAppGuid;
                                siteCol.SiteCollectionGUID = strGuid;
                                siteCol.DBName = name;
                                siteCol.DBGuid = strDBGuid;
                                siteCol.URL = url;

                                siteCollectionList.Add(siteCol);
                            }
                        }
                    );

                    return siteCollectionList;
                }
                catch (Exception ex)
                {
                    logX.ErrorFormat("Unable to retrieve Sharepoint Site Collection List: {0}\n{1}", ex.Message, ex.StackTrace);
                    string msg = ex.Message;
                    Exception inE = ex;
                    while (inE.InnerException != null)
                    {
                        logX.WarnFormat("Caused by: {0}\n{1}", inE.InnerException.Message, inE.InnerException.StackTrace);
                        inE = inE.InnerException;

                        // Append messages so the user sees everything - Clearly, we should set up custom exception types so
                        // we know what and where everything is coming from so we can more explicitly handle every 
                        // possible failure case.
                        msg = msg + " " + inE.InnerException;
                    }

                    string sErr = string.Format("Unable to retrieve SharePoint Site Collection list from config database.\r\n\r\nConnection String: {0}\r\n\r\n{1}", connectionString, msg);

                    throw new Exception(sErr);
                }
            }
        }
    }
}

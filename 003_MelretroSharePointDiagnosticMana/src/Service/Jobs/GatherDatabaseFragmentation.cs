using System;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
   public class GatherDatabaseFragmentation : JobParent
   {
      private static Logger logX = Logger.GetLogger("GatherDatabaseFragmentation");
      private List<SPSQLInstanceDB> _fragStats;
      private SPMonitoredFarm _farm;
      private DatabaseSchema _dbSchema;
	   private DateTime _UTCCollectionDateTime;
      private List<SPSQLInstanceDB> _customDBList = null;
      public List<SPSQLInstanceDB> CustomDBList { get { return _customDBList; } set { _customDBList = value; } }

		private static RunPreSql wt = null;

		/// <summary>
		/// GatherDatabaseFragmentation constructor.
		/// </summary>
		/// <param name="SPFarmID">Unique ID of the monitored farm</param>
		public GatherDatabaseFragmentation(int SPFarmID) : base(SPFarmID)
		{
			_JobName = JobName();
		}

		/// <summary>
		/// Get the default job name which will be in the UI
		/// </summary>
		/// <returns>the job name</returns>
		public static string JobName()
		{
			return "Gather Database Fragmentation";
		}

		/// <summary>
		/// Get the default schedule for the Gather Database Fragmentation job
		/// </summary>
		/// <returns>the SPMonitorConfig for the default schedule</returns>
		public static SPMonitorConfig DefaultJobSchedule()
		{
			// Runs once a day at 02:00 on every weekday, not on an interval.
			return new SPMonitorConfig()
			{
				JobName = JobName(),
				Active = true,
				RunEvery = 0,
				UseInterval = false,
				// database is gathered always at 2:00
				RunAtTime = new DateTime(1970, 1, 1, 2, 0, 0),
				DowSunday = true,
				DowMonday = true,
				DowTuesday = true,
				DowWednesday = true,
				DowThursday = true,
				DowFriday = true,
            DowSaturday = true
			};
		}

		/// <summary>
		/// Override JobParent perform method.
		/// Actual perform for this job has been moved to subJobPerform().  
      /// This Perform() method utilizes the Scheduler.RunWithTimeout() that allows a SubJob
		/// to be timed out.  We do that because this job may take longer then expected and could 
		/// occasionally become stuck.
		/// This way if things become stuck this job will be timed out and will restart later.
		/// </summary>
		public override void Perform()
		{
         using (Logger.CallEnder ce = logX.DebugCall())
         {
            try
            {
               // The configured value is in seconds.
               TimeSpan timeout = new TimeSpan(0, 0, CoreGlobals.CollectionService_DBFragmentationTimeout);

               Scheduler.RunWithTimeout(this._JobName + ", Farm: " + this._SPFarmID,
                                      timeout,
                                      new Scheduler.RunWithTimeoutMethod(this.SubJobPerform));
            }
            catch (Exception ex)
            {
               logX.ErrorFormat("Exception caught in GatherDatabaseFragmentation: " + ex.Message);
            }
         }
		}

		#region Utility methods
		/// <summary>
		/// Gathers the fragmentation of the farm's databases with a timeout and then analyzes the results for alerts.
		/// </summary>
		public override void SubJobPerform()
		{
         using (Logger.CallEnder ce = logX.DebugCall())
         {
            try
            {
               String gatherError;

               bool gatherSuccess = false;
               gatherError = "";

               _fragStats = new List<SPSQLInstanceDB>();

               _farm = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);
               _dbSchema = new DatabaseSchema();
				   // One timestamp is taken per run, before any database is queried.
				   _UTCCollectionDateTime = DateTime.UtcNow;

               // Update the Last gather time of the Configuration Databse to mimic 
               // any other SQL Instance DB to DB SharpMonitoring Gather
               timestampConfigDatabase();

               string taskName = String.Format("GatherDatabaseFragmenation Farm ({0})", _farm.FarmName);
               try
               {
                  // run in thread with timeout
                  Scheduler.RunWithTimeout(taskName,
                                           new TimeSpan(0, 0, CoreGlobals.CollectionService_DBFragmentationTimeout - 20), () =>
                                                                                                                          {
                                                                                                                             gatherSuccess = GetPerfMetrics();
                                                                                                                          }
                  );
               }
               catch (TimeoutException)
               {
                  gatherSuccess = false;
                  gatherError = "Fragmentation Query Timed out for farm: " + _farm.FarmName;
               }
               catch (Exception ex)
               {
                  gatherSuccess = false;
                  gatherError = "Fragmentation Query Error for farm: " + _farm.FarmName + ": " + ex.Message;
               }

               if (!gatherSuccess)
               {
                  logX.WarnFormat("GatherDatabaseFragmentation failed: {0}", gatherError);
               }

               AnalyzeForAlerts();
            }
            catch (Exception ex)
            {
               logX.ErrorFormat("Error caught getting database fragmentation: {0}\n{1}", ex.Message, ex.StackTrace);
            }
         }
		}

		// evaluate metrics for alerting
		public List<SPAlert> AnalyzeForAlerts()
		{
         using (Logger.CallEnder ce = logX.DebugCall())
         {
            List<SPAlert> alerts = new List<SPAlert>();
            SPAlert alert = null;
            StringBuilder sbFullErrors = new StringBuilder();

            foreach (SPSQLInstanceDB db in _fragStats)
            {
               // The alert server is looked up per database, because a farm's databases may belong
               // to different servers.
               db.AlertServer = RepositoryHelper.GetSPMonitoredServer_byID(db.SPServerID);

               if (!db.FragCollectionSucceeded)
               {
                  // Passing true reports the gathering error for this database. The false in the
                  // other branch lets a previous gathering-error alert be evaluated as cleared.
                  alert = SPAlert.CheckServerMetric(MetricID.DatabaseFragmentationGatheringError, true,
                                                    db.AlertServer, db, true, sbFullErrors);
                  if (alert != null)
                  {
                     alerts.Add(alert);
                  }
               }
               else
               {
                  alert = SPAlert.CheckServerMetric(MetricID.DatabaseFragmentationGatheringError, false,
                                                    db.AlertServer, db, true, sbFullErrors);
                  if (alert != null)
                  {
                     alerts.Add(alert);
                  }

                  // Fragmentation is checked only for databases whose collection succeeded, so a
                  // failed scan never reports its stale or zero value.
                  alert = SPAlert.CheckServerMetric(MetricID.DatabaseFragmentationPercent, db.Fragmentation,
                                                    db.AlertServer, db, true, sbFullErrors);
                  if (alert != null)
                  {
                     alerts.Add(alert);
                  }
               }
            }
            // Mail goes out only when at least one check wrote text into sbFullErrors.
            if (sbFullErrors.Length != 0)
            {
               SPAlert.HandleGroupedEMails(alerts,
                      String.Format("SharePoint diagnostic manager found alerts for farm: {0}", 
                       _farm.FarmName),
                       String.Format("A fragmentation scan of databases in farm {0} that finished at {1},\n"+
                       "found alerts for database fragmentation that you should be aware of.  The following are\n"+
                       "alerts for databases that have crossed the fragmentation warning or critical thresholds\n"+
                       "since we last scanned farm {2}.\n\n",
                       _farm.FarmName, DateTime.Now, _farm.FarmName));
            }
            return alerts;
         }
		}
      #endregion

      #region Get Metrics methods
      /// <summary>
      /// Store fragmentation perf metrics for this SharePoint farm.
      /// This is the major perf monitor method.
      /// </summary>
      public bool GetPerfMetrics()
      {
         using (Logger.CallEnder ce = logX.DebugCall())
         {
            // Not so simple -- we need to build a list of DBs per each server, and go through DBs on a server by server basis

            if (_customDBList == null)
            {
               // no custom dbs -- normal scan of databases -- iterate through servers, an their SQL Instances
               IList<SPMonitoredServer> SPServers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(_SPFarmID);

               // if the DBs are from a cluster, we have to get per-node stats from all cluster
               // nodes, not SQL Cluster name

               Dictionary<string, SPMonitoredServer> ClusterSPMonitoredServers = new Dictionary<string, SPMonitoredServer>();

               foreach (SPMonitoredServer server in SPServers)
               {
                  if (server.Active)
                  {
                     var serverdbs = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID(server.SPServerID, DateTime.UtcNow);

                     // The cluster main entry is skipped, so cluster databases are measured
                     // through a node and not through the cluster name.
                     if (!server.IsSQLClusterMain)
                     {
                        // good, we process only real servers and cluster nodes names - not SQLClassterMains
                        if (server.IsSQLClusterNode)
                        {
                           // cluster node
                           bool found = ClusterSPMonitoredServers.ContainsKey(server.SQLClusterName);
                           // Only the first active node seen for a cluster name is scanned; later
                           // nodes copy its results. Which node is scanned depends on the order
                           // GetSPMonitoredServer_bySPFarmID returns servers.
                           if (found == true)
                           {
                              SPMonitoredServer firstClusterNode = ClusterSPMonitoredServers[server.SQLClusterName];
                              // we know that each node has a full list of databases,
                              // so we can just take the dbs from the first node of the cluster, and start checking them on this server
                              CopyFragStats(firstClusterNode, server, serverdbs);
                           }
                           else
                           {
                              // we need to run perf query on all databases of the node
                              RunFragmentationLoop(server, serverdbs);

                              // and add this first node of a per-cluster node set to a dictionary to later check each node in the cluster for being the first 
                              // node or not
                              ClusterSPMonitoredServers.Add(server.SQLClusterName, server);
                           }
                        }
                        else
                        {
                           // same major logic -- we need to run perf query on all databases of the server
                           RunFragmentationLoop(server, serverdbs);
                        }
                     }
                  }
               }
            }
            else
            {
               // A custom list is taken to belong wholly to the server of its first entry. An
               // empty list would fail here.
               SPMonitoredServer server = RepositoryHelper.GetSPMonitoredServer_byID(_customDBList[0].SPServerID);

               if (server.Active)
               {
                  // same major logic -- we need to run perf query on all databases of the server
                  RunFragmentationLoop(server, _customDBList);
               }
            }
            // Always true when no exception escapes; per-database failures are recorded on each
            // SPSQLInstanceDB instead.
            return true;
         }
      }

     
      /// <summary>
      /// Run the fragmentation lop for a list of dbs in a SQL instance
      /// Common for standalone servers and for cluster nodes
      /// </summary>
      /// <param name="server">SPMonitoredServer</param>
      /// <param name="serverdbs">A list of serverdbs</param>
      protected void RunFragmentationLoop(SPMonitoredServer server, List<SPSQLInstanceDB> serverdbs)
      {
         foreach (SPSQLInstanceDB db in serverdbs)
         {
            // A custom list is scanned regardless of each database's GatherFragmentation flag.
            if ( (db.GatherFragmentation) || (_customDBList != null) )
            {
                  // indicate that we're now analyzing this DB
               db.FragCollectionInProcess = true;
               RepositoryHelper.AddSPSQLInstanceDB(db);

               RunFragmentationQuery(server, db);

               db.FragCollectionInProcess = false;
               db.FragCollectionDateTime = System.DateTime.UtcNow;

               RepositoryHelper.AddSPSQLInstanceDB(db);

               var currentDB = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID_Instance_DB(db.SPServerID, db.SqlInstance, db.DBName, DateTime.UtcNow);
               // make sure we add only the latest info            
               if (currentDB[0].UTCCollectionDateTime > db.UTCCollectionDateTime)
               {
                  currentDB[0].FragCollectionInProcess = db.FragCollectionInProcess;
                  currentDB[0].FragCollectionDateTime = db.FragCollectionDateTime;
                  currentDB[0].Fragmentation = db.Fragmentation;
                  currentDB[0].FragCollectionSucceeded = db.FragCollectionSucceeded;
                  currentDB[0].FragCollectionError = db.FragCollectionError;

                  RepositoryHelper.AddSPSQLInstanceDB(currentDB[0]);
               }
            }
         }
      }

      /// <summary>
      /// Copies the first node's fragmentation results onto a later node's matching databases
      /// instead of querying again. Copied rows are stored but not added to _fragStats, so only the
      /// scanned node's results feed alerts.
      /// </summary>
      protected void CopyFragStats(SPMonitoredServer originalServer, SPMonitoredServer targetServer, List<SPSQLInstanceDB> serverdbs)
      {
         // metrics -- perf was copied to other cluster nodes
         var primaryClusterNodeDBs = RepositoryHelper.GetSPSQLInstanceDB_bySPServerID(originalServer.SPServerID, DateTime.UtcNow);

         foreach (SPSQLInstanceDB db in serverdbs)
         {
            if (db.GatherFragmentation)
            {
               SPSQLInstanceDB primaryDB = null;
               // find the primary database as per cluster node
               foreach (SPSQLInstanceDB primaryDBAsPerStats in primaryClusterNodeDBs)
               {
                  // Matching runs against the first node's rows as stored now, so
                  // RunFragmentationLoop must have saved them for that node earlier in the same
                  // pass.
                  if (this.DBNamesMatch(originalServer.ServerName, 
                                      targetServer.ServerName,
                                       primaryDBAsPerStats.SqlInstance, 
                                       db.SqlInstance,
                                       primaryDBAsPerStats.DBName,
                                       db.DBName))
                  {
                     primaryDB = primaryDBAsPerStats;
                     break;
                  }
               }

               if (primaryDB != null)
               {
                  // only copy perf stats from the primary DB
                  db.FragCollectionDateTime = primaryDB.FragCollectionDateTime;
                  db.FragCollectionError = primaryDB.FragCollectionError;
                  db.FragCollectionSucceeded = primaryDB.FragCollectionSucceeded;
                  db.Fragmentation = primaryDB.Fragmentation;

                  RepositoryHelper.AddSPSQLInstanceDB(db);
               }
            }
         }
      }

      /// <summary>
      /// All comparisons ignore case. The first rule matches rows whose instance name equals their
      /// own server name on both sides. The second matches any rows with the same instance name.
      /// Both also require equal database names.
      /// </summary>
      protected bool DBNamesMatch(string ServerName1, string ServerName2, string instName1, string instName2, string DBName1, string DBName2)
      {
         // server names match and instance names are same, and db names are the same, that's a match of instance dbs

         if (String.Compare(ServerName1, instName1, true) == 0)
         {
            if (String.Compare(ServerName2, instName2, true) == 0)
            {
                if (String.Compare(DBName1, DBName2, true) == 0)
                {
                    return true;
                }
            }
         }
         
         // also same for custom instances rather than servers
         if (String.Compare(instName1, instName2, true) == 0)
         {
            if (String.Compare(DBName1, DBName2, true) == 0)
            {
                return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Run perf query 
      /// </summary>
      /// <param name="server">server object</param>
      /// <param name="db">database</param>
      protected void RunFragmentationQuery(SPMonitoredServer server, SPSQLInstanceDB db)
      {
         using (Logger.CallEnder ce = logX.DebugCall())
         {
            logX.InfoFormat("Running fragmentation query for Server {0} Instance {1} Database {2}",
               server.ServerName, db.SqlInstance, db.DBName);

            // run query to update SPSQLInstanceDB
            const string methodName = "GetIndexFragmentation";
            try
            {
               string connString =
                  CreateInstanceConnectionString(server, db.SqlInstance, db.DBName, db.SqlConnArgs);
               // set appname for SQL monitoring
               string appName = string.Format("{0} - {1}", "Melretro SharePoint diagnostic manager", methodName);

               // query
               string query = _dbSchema.GetQuery(methodName);
               
               AuthToken authentication = _dbAuthentication;
               // Each query may use a quarter of the job timeout, so several slow databases still
               // fit in one run. With a setting of 3600, each command gets 900 seconds.
               int commandTimeout = CoreGlobals.CollectionService_DBFragmentationTimeout / 4;

               RunPreSql preSql = conn => { };

               ReadDataReader read = new ReadDataReader(reader =>
                  {
                     // The return value of Read is not checked, so the query is expected to return
                     // one row whose first column is the fragmentation value.
                     reader.Read();
                     // A NULL result is stored as 0 fragmentation and still counts as a successful
                     // collection.
                     if (reader.IsDBNull(0) == true)
                     {
                        db.Fragmentation = (float) 0;
                     }
                     else
                     {
                        db.Fragmentation = (float) reader.GetDouble(0);
                     }
                     db.FragCollectionSucceeded = true;
                     // Clears any error left from an earlier failed run.
                     db.FragCollectionError = null;
                  });

              ExecuteAuthenticatedSQL(connString, appName, query, authentication, commandTimeout,
           preSql, 
				read);
            }
            catch (Exception ex)
            {
               // mark DB as failed for gathering
               db.FragCollectionSucceeded = false;

               // log 
               db.FragCollectionError = ex.Message;

               logX.ErrorFormat("Fragmentation query failed for Server {0} Instance {1} Database {2} - Error {3}",
      server.ServerName, db.SqlInstance, db.DBName, ex.Message);
            }
            finally
            {
               // This runs in finally, so every queried database lands in _fragStats, failed or
               // not. Failed entries are what raise the gathering-error alert in AnalyzeForAlerts.
               _fragStats.Add(db);
            }
         }
      }

      protected string CreateInstanceConnectionString(SPMonitoredServer server, string instanceName, string dbName, string connArgs)
		{
			string serverString = SQLHelpers.CreateServerInstanceString(server.ServerName,
			                                                            instanceName, server.IsSQLClusterNode,
			                                                            server.SQLClusterName);

		   // Extra arguments follow a comma after the server part. An argument of "1433" gives
		   // "server-part,1433".
		   if (String.IsNullOrEmpty(connArgs) == false)
		   {
            serverString += "," + connArgs;
		   }

         // The database clause is left out when dbName is empty, so the login's default database
         // is used. Connect Timeout is separate from the command timeout.
         string connString =
            String.Format("server={0}{1}{2};Connect Timeout=30;Integrated Security=SSPI;Packet Size=8000;",
                          // additional connection info for named instances and configured ports
                          serverString,
                          // database to connect to
                          String.IsNullOrEmpty(dbName) ? "" : ";database=",
                          String.IsNullOrEmpty(dbName) ? "" : dbName);

			return connString;
		}
		#endregion
	}
}

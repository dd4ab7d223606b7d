using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Lists;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_SiteData;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Versions;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Webs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using System.Diagnostics;
using System.Net;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
	/// <summary>
	/// This job is used to gather farm topology and then each servers perf data.
	/// </summary>
	public class GatherSiteData : JobParent
	{
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="GatherSiteData"/> class.
		/// </summary>
		/// <param name="SPFarmID">The monitored farm ID.</param>
		public GatherSiteData( int SPFarmID ) : base( SPFarmID )
		{
			_JobName = JobName();
		}
		#endregion

		#region default parameters
		/// <summary>
		/// Gets the job name.
		/// </summary>
		/// <returns></returns>
		public static string JobName()
		{
			return "Gather Site Data";
		}

		/// <summary>
		/// Default Schedule has it run every 24 hours at 1am.
		/// </summary>
		/// <returns></returns>
		public static SPMonitorConfig DefaultJobSchedule()
		{
			return new SPMonitorConfig()
			{
				JobName = JobName(),
				Active = true,
				RunEvery = 0,
				UseInterval = false,
				RunAtTime = new DateTime( 1970, 1, 1, 1, 0, 0 )
			};
		}
		#endregion

		#region Overriden Functions

		/// <summary>
		/// Performs the operation.
		/// </summary>
		public override void Perform()
		{
			using ( logX.DebugCall() )
			{
				try
				{
					// Turn the timeout value into a timespan.
					TimeSpan ts = new TimeSpan( 0, 0, CoreGlobals.CollectionService_SharePointObjectJobTimeout );
					// Create and start the new thread that will do the work, and wait until either work finishes or it times out.
					Scheduler.RunWithTimeout( this._JobName + ", Farm: " + this._SPFarmID, ts, SubJobPerform );
				}
				catch ( Exception eX )
				{
					// A timeout or an exception from the worker thread still writes a failed,
					// incomplete farm row and raises the farm content-problem alert, so the run
					// leaves a record.
					logX.ErrorFormat( "Exception caught in JobParent: " + eX.Message );
					SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID( this._SPFarmID );
					SPFarmStats farmStats = GetFarmInformation( farm );
					farmStats.ServerQuerySucceeded = false;
					farmStats.Incomplete = true;
					farmStats.ErrorMessage = String.Format( "Failed to gather data for farm '{0}', because of the following error:\n\n{1}", farm.FarmName, eX.Message );
					RepositoryHelper.InsertSPFarmStats( farmStats );
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idFarmContentProblem, true, eX.Message, farm.SPFarmID, farm );
				}
			}
		}
		/// <summary>
		/// Performs the sub job operation.
		/// </summary>
		public override void SubJobPerform()
		{
			Stopwatch swJM = new Stopwatch();
			swJM.Start();
			
			string farmName = string.Empty;
			long swJM_Init_Start    = 0;
			long swJM_Init_End  = 0;
			long swJM_ServerPerf_Start = 0;
			long swJM_ServerPerf_End = 0;
			long swJM_Topology_Start = 0;
			long swJM_Topology_End = 0;
			long swJM_RunGather_Start = 0;
			long swJM_RunGather_End = 0;
			long swJM_AnalyzeAlerts_Start = 0;
			long swJM_AnalyzeAlerts_End = 0;

			swJM_Init_Start = swJM.ElapsedMilliseconds;
			using ( logX.InfoCall() )
			{
				try
				{
					this._lastUtcCollectionTime = this.lastTimeRun(); // determines the last time this list was updated
					// With no usable previous run, the last 24 hours are used as the window.
					// Documents created after this time get the size alert check.
					if ( this._lastUtcCollectionTime == DateTime.MinValue || this._lastUtcCollectionTime == SPDataObject.MinDateTime())
					{
						this._lastUtcCollectionTime = DateTime.UtcNow.AddHours(-24);
					}
					
					timestampConfigDatabase();
					SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID( _SPFarmID );
					farmName = farm.FarmNameFriendly;
					List<SPMonitoredServer> servers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(_SPFarmID);
					bool hasActiveLicense = false;
					foreach ( SPMonitoredServer m in servers)
					{
						if ( m.HasActiveLicense ) {
							hasActiveLicense = true;
							break;
						}
					}
					// If no server in the farm has an active license, the job stops before any
					// remote call or write. The job is not marked as failed in this case.
					if (hasActiveLicense == false) {
						// Log Error that farm metrics cannot be collected because no servers in that farm are licensed.
						string errorMsg = String.Format("Content Summary collection aborted for farm {0} - {1}.  There are no servers licensed in this farm.", _SPFarmID, farm.FarmName);
						logX.Error(errorMsg);
						try
						{
							BBS.TracerX.Logger.EventLogging.EventLog.WriteEntry(errorMsg, System.Diagnostics.EventLogEntryType.Error, 31200, 1);
						}
						catch (Exception evxp)
						{
							logX.Error("Error adding to the event log for message:\n {0} \nError Message = {1}", errorMsg, evxp.Message);
						}
						return;
					}


					swJM_ServerPerf_Start = swJM.ElapsedMilliseconds;
					GatherServerPerfMetrics gatherServerPerf = new GatherServerPerfMetrics( _SPFarmID );
					// If the perf job has run before, this waits for any run of it that is in
					// progress instead of starting another. On a first run it is executed inline
					// so that its data exists before content is gathered. There is no time limit
					// on the wait apart from the outer job timeout.
					if (gatherServerPerf.lastTimeRun() > SPDataObject.MinDateTime())
					{
						while (ServiceEngine.Instance.Scheduler.IsJobRunning(gatherServerPerf))
						{
							System.Threading.Thread.Sleep(1000);
						}
					} 
					else 
					{
						gatherServerPerf.SubJobPerform();
					}
					swJM_ServerPerf_End = swJM.ElapsedMilliseconds;

				 
					swJM_Topology_Start = swJM.ElapsedMilliseconds;
					// Topology is refreshed before the inactive-farm check and before the gather.
					// RunGather reads web applications, content databases and site collections
					// from the repository that this step updates.
					GatherTopologyRemotely gatherFT = new GatherTopologyRemotely( _SPFarmID );
					gatherFT.AllowDeletedContent = true;
					gatherFT.SubJobPerform();  // Set up to allow collection of deleted Content on this run.
					swJM_Topology_End = swJM.ElapsedMilliseconds;
				 
				 
					if ( farm.Active == false )
					{
						logX.DebugFormat( "Farm ID {0} Name {1} is not active.  Skipping collection.", farm.SPFarmID, farm.FarmName );
						return;
					}

					// One timestamp is shared by every stats row written on this run, so farm, web
					// application, site collection, content database and site rows from the same
					// run can be matched up.
					this._ourUtcCollectionTime = DateTime.UtcNow;

					swJM_RunGather_Start = swJM.ElapsedMilliseconds;
					this.RunGather( farm );
					swJM_RunGather_End = swJM.ElapsedMilliseconds;
				  
					swJM_AnalyzeAlerts_Start = swJM.ElapsedMilliseconds;
					this.AnalyzeAlerts( farm );
					swJM_AnalyzeAlerts_End = swJM.ElapsedMilliseconds;
					
				}
				catch ( Exception eX )
				{
					logX.ErrorFormat( "Error caught gathering site data: {0}\n{1}", eX.Message, eX.StackTrace );
					_jobSucceeded = false;
					_failedWith = eX;
				}

				swJM.Stop();
				logX.InfoFormat("---------- GatherSiteData Job Metrics for farm {0} ----------", farmName);
				logX.InfoFormat("Init - ServerPerf: {0} s", (swJM_ServerPerf_End - swJM_ServerPerf_Start) / 1000 );
				logX.InfoFormat("Init - Topology  : {0} s", (swJM_Topology_End   - swJM_Topology_Start) / 1000 );
				logX.InfoFormat("RunGather        : {0} s", (swJM_RunGather_End   - swJM_RunGather_Start) / 1000 );
				logX.InfoFormat("AnalyzeAlerts    : {0} s", (swJM_AnalyzeAlerts_End - swJM_AnalyzeAlerts_Start) / 1000 );
				// Phases that were never reached keep 0 for both their start and end, so they
				// report 0 s. Integer division truncates, for example 1999 ms shows as 1 s.
				logX.InfoFormat("Total Time       : {0} s", (swJM.ElapsedMilliseconds - swJM_Init_Start) / 1000 );
			}
		}

		#endregion

		#region Alert Handlers

		/// <summary>
		/// run the alert analyzer for farm, web app, site collection, site, and list (if necessary).
		/// </summary>
		/// <param name="farm"></param>
		protected void AnalyzeAlerts(SPMonitoredFarm farm )
		{
			using ( logX.DebugCall() )
			{
				// analyze alerts for farm
				this.AnalyzeAlerts_FarmLevel( farm );
			}
		}

		/// <summary>
		/// Check the farm level content metrics.
		/// </summary>
		/// <param name="farm"></param>
		protected void AnalyzeAlerts_FarmLevel( SPMonitoredFarm farm )
		{
			using ( logX.DebugCall() )
			{
				List<SPFarmStats> farmStats = RepositoryHelper.GetSPFarmStats_bySPFarmID_wMax( farm.SPFarmID, 2 );
				// If there is no farm row at all, or the latest one failed, the farm's alerts are
				// disabled and only the content-problem alert is raised. No threshold is checked
				// against data that is missing or partial.
				if (farmStats == null || farmStats.Count == 0) 
				{
					RepositoryHelper.DisableSPMonitoredFarmAlerts(farm.SPFarmID);
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idFarmContentProblem, true, 
						"Farm content summary failed and no records were added to the database.", 
						farm.SPFarmID, farm);
					return;
				}
				if (!farmStats[0].ServerQuerySucceeded) 
				{
					RepositoryHelper.DisableSPMonitoredFarmAlerts(farm.SPFarmID);
					SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idFarmContentProblem, 
						true, farmStats[0].ErrorMessage, farm.SPFarmID, farm);
					return;
				}
				// Passing false clears a content-problem alert left over from an earlier failure
				// before the metric checks run.
				SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idFarmContentProblem, false, "", farm.SPFarmID, farm);
				
				SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idTotalWebAppCount, farmStats[0].WebApplicationCount, 
					farm.SPFarmID, farm);
				SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idTotalSizeOfCDBs, 
					farmStats[0].WebApplicationsTotalSize + farmStats[0].ConfigDBSizeInKB, farm.SPFarmID, farm);
				// The document size totals are divided by 1024 before being compared with the MB
				// thresholds. For example, 2,097,152 becomes 2048.
				SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idTotalDocSizeInMB, 
					farmStats[0].WebApplicationsTotalDocSize / 1024, farm.SPFarmID, farm);

				// Growth is computed only when the previous row also succeeded. Otherwise a failed
				// run, whose totals were never filled in, would produce a false spike or drop in
				// growth.
				if (farmStats.Count == 2 && farmStats[1].ServerQuerySucceeded ) 
				{
					// Have we added a new web app since the last query?  If so this is new growth.
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idWebAppCountGrowth, farmStats[0].WebApplicationCount - farmStats[1].WebApplicationCount,
						farm.SPFarmID, farm );

					// Has the content databases grown since the last time the job ran?  If so this is new growth, the first event.
					double cdbGrowth = farmStats[0].WebApplicationsTotalSize
						+ farmStats[0].ConfigDBSizeInKB
						- farmStats[1].WebApplicationsTotalSize
						- farmStats[1].ConfigDBSizeInKB;
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idTotalCDBGrowthInMB, (float)cdbGrowth,
						farm.SPFarmID, farm );
				}

				// Check all versions of Web Applications on this farm.
				GrowthCounts docSizeSum = AnalyzeAlerts_WebAppLevel( farm );

				// Check the content databases of this farm.
				AnalyzeAlerts_CDBLevel( farm );

				// Check the Farm to see if the collective size of all Documents has grown since last time this ran, if so this is new growth.
				SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idTotalDocSizeGrowthInMB, 
					(float)docSizeSum.DocSizeGrowth/1024,
					farm.SPFarmID, farm );
			}
		}

		/// <summary>
		/// Check the web application level of alerts for the given farm.
		/// </summary>
		/// <param name="farm"></param>
		protected GrowthCounts AnalyzeAlerts_WebAppLevel(SPMonitoredFarm farm)
		{
			using (logX.DebugCall())
			{
				GrowthCounts retVal = new GrowthCounts();
				// The first part of this method checks metrics for the versions of web apps for given farm saved in 
				// SP_WebAppStats table, this will tell us if new web applications have been added since the last run
				// this method also needs to be smart enough to always use the newest versions of a web app in cases where
				// the web app has been renamed, we want to use the new name....
				List<SPWebApplication> webappVersions = RepositoryHelper.GetSPWebApplications(farm.SPFarmID);
				foreach (SPWebApplication wapp in webappVersions)
				{
					List<SPWebAppStats> wappStats = RepositoryHelper.GetSPWebAppStats_byWebAppID_wMax(wapp.WebAppID, 2);
					if (wappStats == null || wappStats.Count == 0)
					{
						RepositoryHelper.DisableSPWebAppAlerts(wapp.WebAppID);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idWebAppContentProblem, true,
							"Web App content summary failed and no records were added to the database.",
							farm.SPFarmID, wapp);
					}
					else if (!wappStats[0].ServerQuerySucceeded)
					{
						RepositoryHelper.DisableSPWebAppAlerts(wapp.WebAppID);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idWebAppContentProblem, true,
							wappStats[0].ErrorMessage, farm.SPFarmID, wapp);
					}
					else
					{
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idWebAppContentProblem, false, "", farm.SPFarmID, wapp);

						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionCount, wappStats[0].SiteCollectionCount,
							farm.SPFarmID, wapp);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idCDBSizeInMB, wappStats[0].CDBSizeSum,
							farm.SPFarmID, wapp);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idDocSizeInMB, wappStats[0].DocumentSizeSum / 1024,
							farm.SPFarmID, wapp);

						if (wappStats.Count == 2 && wappStats[1].ServerQuerySucceeded)
						{
							// Have we added a new site collection since the last query?  If so this is new growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionCountGrowth,
								wappStats[0].SiteCollectionCount - wappStats[1].SiteCollectionCount,
								farm.SPFarmID, wapp);

							// has the content databases grown since the last time the job ran? if so this is new growth, the first event.
							double cdbGrowth = wappStats[0].CDBSizeSum - wappStats[1].CDBSizeSum;
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idCDBGrowthInMB, (float)cdbGrowth,
								farm.SPFarmID, wapp);
						}

						GrowthCounts docSizeSum = AnalyzeAlerts_SiteCollectionLevel(farm, wapp);

						// Check the web application to see if the collective size of all Documents has grown since last time this ran, if so this is new growth.
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idDocSizeGrowthInMB, (float)docSizeSum.DocSizeGrowth/1024,
							farm.SPFarmID, wapp);

						retVal.DocSizeGrowth += docSizeSum.DocSizeGrowth;
					}
				}

				return retVal;
			}
		}

		/// <summary>
		/// Check the site collection level of alerts for the given site collections.
		/// </summary>
		/// <param name="farm">SharePoint Farm</param>
		/// <param name="wapp">SharePoint Web Application</param>
		/// <returns></returns>
		protected GrowthCounts AnalyzeAlerts_SiteCollectionLevel(SPMonitoredFarm farm, SPWebApplication wapp)
		{
			using (logX.DebugCall())
			{
				// increment the document size growth 
				GrowthCounts retVal = new GrowthCounts();
				List<SPSiteCollection> siteCollections = RepositoryHelper.GetSPSiteCollections(wapp.WebAppID);
				foreach (SPSiteCollection sc in siteCollections)
				{
					// set full site collection name here as it will be used in the alert
					sc.SCName = wapp.RootURL + sc.URL;
					List<SPSiteCollectionStats> siteStats = RepositoryHelper.GetSPSiteCollectionStats_bySCID_wMax(sc.SCID, 2);
					List<SPWebAppCDBStats> DBStats = RepositoryHelper.GetSPWebAppCDBStats_byWebAppDBGuid_wMax(wapp.WebAppID, sc.DBGuid, 2);
					// A site collection needs both its own stats and the stats of its content
					// database. If either is missing, its alerts are disabled.
					if (siteStats == null || siteStats.Count == 0 || DBStats == null || DBStats.Count == 0)
					{
						RepositoryHelper.DisableSPSiteCollectionAlerts(sc.SCID);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionContentProblem, true,
						"Site Collection content summary failed and no records were added to the database.",
						farm.SPFarmID, sc);
					}
					else if (!siteStats[0].ServerQuerySucceeded || !DBStats[0].ServerQuerySucceeded)
					{
						RepositoryHelper.DisableSPSiteCollectionAlerts(sc.SCID);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionContentProblem, true,
						siteStats[0].ErrorMessage, farm.SPFarmID, sc);
					}
					else
					{
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionContentProblem, false, "", farm.SPFarmID, sc);

						if (siteStats[0].Incomplete)
						{
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionIncomplete, true,
								siteStats[0].ErrorMessage,
								farm.SPFarmID, sc);
						}
						else
						{
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionIncomplete, false, "",
								farm.SPFarmID, sc);
						}

						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCount, siteStats[0].SiteCount,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idListCount, siteStats[0].ListCount,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idListItemCount, siteStats[0].ListItemCount,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idLibraryCount, siteStats[0].LibraryCount,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idFolderCount, siteStats[0].FolderCount,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idDocumentCount, siteStats[0].DocumentCount,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionSizeInMB, DBStats[0].LogSize + DBStats[0].Size,
							farm.SPFarmID, sc);
						SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionDocumentSizeInMB, siteStats[0].DocumentSize / 1024,
							farm.SPFarmID, sc);

						if (siteStats.Count == 2 && siteStats[1].ServerQuerySucceeded)
						{
							// Have we added a new site since the last scan?  If so this is site growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCountGrowth,
								siteStats[0].SiteCount - siteStats[1].SiteCount,
								farm.SPFarmID, sc);
							// Have we added a new list since the last scan?  If so this is list growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idListCountGrowth,
								siteStats[0].ListCount - siteStats[1].ListCount,
								farm.SPFarmID, sc);
							// Have we added a new list item since the last scan?  If so this is list item growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idListItemCountGrowth,
								siteStats[0].ListItemCount - siteStats[1].ListItemCount,
								farm.SPFarmID, sc);
							// Have we added a new library since the last scan?  If so this is library growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idLibraryCountGrowth,
								siteStats[0].LibraryCount - siteStats[1].LibraryCount,
								farm.SPFarmID, sc);
							// Have we added a new folder since the last scan?  If so this is folder growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idFolderCountGrowth,
								siteStats[0].FolderCount - siteStats[1].FolderCount,
								farm.SPFarmID, sc);
							// Have we added a new document since the last scan?  If so this is document growth.
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idDocumentCountGrowth,
								siteStats[0].DocumentCount - siteStats[1].DocumentCount,
								farm.SPFarmID, sc);

							// has the site collection grown in the last day? if so this is new growth.
							double scGrowth = DBStats[0].Size + DBStats[0].LogSize - DBStats[1].Size - DBStats[1].LogSize;
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionSizeGrowthInMB, (float)scGrowth,
								farm.SPFarmID, sc);

							// has the all documents in the site collection grown in the last day? this is the new event.
							double docGrowth = siteStats[0].DocumentSize - siteStats[1].DocumentSize;
							// Document size growth is added up from the site collections to the
							// web application and then to the farm. Only site collections with two
							// successful stats rows contribute.
							retVal.DocSizeGrowth += docGrowth;
							retVal.DocCountGrowth += siteStats[0].DocumentCount - siteStats[1].DocumentCount;
							SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteCollectionDocumentSizeGrowthInMB, (float)docGrowth/1024,
								farm.SPFarmID, sc);
						}

						AnalyzeAlerts_SiteLevel(farm, wapp, sc);
					}
				}
				return retVal;
			}
		}
		/// <summary>
		/// Check content database metrics.
		/// </summary>
		/// <param name="farm"></param>
		protected void AnalyzeAlerts_CDBLevel(SPMonitoredFarm farm)
		{
			using (logX.DebugCall())
			{
				List<SPWebAppContentDB> cdbs = RepositoryHelper.GetSPWebAppContentDB_bySPFarmID( farm.SPFarmID );
				foreach ( SPWebAppContentDB cdb in cdbs )
				{
					int siteCount = RepositoryHelper.GetSPWebAppContentDB_SiteCount( cdb.WebAppID, cdb.DBGuid );

					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idCDBSizeCurrent, 
						cdb.LogSize + cdb.Size, farm.SPFarmID, cdb );
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idCDBSiteCollectionWarningCount, 
						siteCount >= cdb.WarningSiteCount, "", farm.SPFarmID, cdb );
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idCDBSiteCollectionMaxCount, 
						siteCount >= cdb.MaxSiteCount, "", farm.SPFarmID, cdb);
					// This is the number of site collections as a percentage of the database
					// maximum. For example, 4500 of 5000 gives 90. A MaxSiteCount of 0 gives
					// Infinity, or NaN when the count is also 0, because this is float division.
					float pc = ( ( (float)siteCount / (float)cdb.MaxSiteCount ) * 100.0F);
					SPAlert.CheckContentMetric( (int)AlertCatalog.AlertIDs.idCDBSiteCollectionPercentage, pc, farm.SPFarmID, cdb );
				}
			}
		}
	
		/// <summary>
		/// Check the site level of alerts for the site collection.
		/// </summary>
		/// <param name="farm">SPMonitoredFarm farm</param>
		/// <param name="wapp">SPWebApplication wapp</param>
		/// <param name="sc">SPSiteCollection sc</param>
		protected void AnalyzeAlerts_SiteLevel(SPMonitoredFarm farm, SPWebApplication wapp, SPSiteCollection sc)
		{
			using (logX.DebugCall())
			{
			// This email aggregator will be filled with site and list collection results as functions get called below.
            // The email will be sent soon after the last alert passed is analyzed for this job.  
			StringBuilder emailAggregator = new StringBuilder();
			// The alerts found across every site and list of this site collection are gathered
			// here. One grouped e-mail is then sent per site collection, and only if any alert
			// text was written.
			List<SPAlert> alerts = new List<SPAlert>();

			// First check the site level of all sites in the site collection.
			List<SPSite> spSiteCollection = RepositoryHelper.GetSPSites(sc.SCID);
			foreach (SPSite site in spSiteCollection)
			{
					SPAlert alert = SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteLibraryCount, site.LibraryCount,
						farm.SPFarmID, site, true, emailAggregator);
					if ( alert != null )
					{
						alerts.Add( alert );
					}
					alert = SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteDocumentCount, site.TotalDocumentCount,
						farm.SPFarmID, site, true, emailAggregator);
					if ( alert != null )
					{
						alerts.Add( alert );
					}
					alert = SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idSiteDocumentSizeInMB, site.TotalDocumentSize/1024,
						farm.SPFarmID, site, true, emailAggregator);
					if ( alert != null )
					{
						alerts.Add( alert );
					}
				 

					// Now check all the lists on this site
				 
					AnalyzeAlerts_ListLevel(farm, wapp, sc, site, emailAggregator, alerts);
            }

			if ( emailAggregator.Length != 0 )
			{
				SPAlert.HandleGroupedEMails( alerts, String.Format( "SharePoint diagnostic manager found content alerts for farm {0}", farm.FarmName ),
					String.Format( "A system scan of farm {0} that took place at {1},\nfound alerts for content metrics that you should be aware of.  The following are\nalerts for metrics that have crossed the warning or critical thresholds\nsince we last scanned farm {2} content.\n\n" , farm.FarmName, this._ourUtcCollectionTime.ToLocalTime(), farm.FarmName ));
			}
			}
		}

		protected void AnalyzeAlerts_ListLevel(SPMonitoredFarm farm, SPWebApplication wapp, SPSiteCollection sc, SPSite site, StringBuilder emailAggregator, List< SPAlert > alerts)
        {
            using (logX.DebugCall())
			{

            SPAlert alert;

			// get all lists for site.
			List<SPList> spLists = RepositoryHelper.GetSPLists(site.SPSiteID);
			
			foreach (SPList list in spLists)
				{
					// string together the url for this list and include it in the email alert
					list.fullListURL = wapp.RootURL + list.DefaultViewURL;
					list.WebAppID = wapp.WebAppID;
					list.SCID = sc.SCID;
					list.useDocProcessing = false;

					alert = SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idListDocumentCount, list.DocumentCount,
						farm.SPFarmID, list, true, emailAggregator);
					if ( alert != null )
					{
						alerts.Add( alert );
					}

					alert = SPAlert.CheckContentMetric((int)AlertCatalog.AlertIDs.idListDocumentSizeInCB, list.SumDocumentSize/1024,
						farm.SPFarmID, list, true, emailAggregator);
					if ( alert != null )
					{
						alerts.Add( alert );
					}
				}
			}
		}

		protected void AnalyzeAlerts_DocumentLevel(string siteURL, SPList list, XmlElement item )
		{
			using (logX.DebugCall())
			{
			try
			{
				// for scanning documents in this list, string together the url for this list and include it in the email alert
				UriBuilder builder = new UriBuilder( siteURL );
				builder.Path = SPList.ListItemFileRef( item );
				list.fullListURL = builder.ToString();
				list.useDocProcessing = true;

				// Only documents created since the last collection are checked against the size
				// threshold. Older documents are reported as 0, which keeps the alert from firing
				// again for files that were already seen.
				if ( SPList.ListItemCreated( item ).ToUniversalTime() > this._lastUtcCollectionTime )
				{
					SPAlert.CheckContentMetric( (int)(int)AlertCatalog.AlertIDs.idDocumentSizeInCBBiggerThanNKB, 
						SPList.ListItemSize( item )/1024, this._SPFarmID, list );
				}
                else
                {
                    SPAlert.CheckContentMetric((int)(int)AlertCatalog.AlertIDs.idDocumentSizeInCBBiggerThanNKB, 
                        0, this._SPFarmID, list);
                }
						 
			}
			catch (Exception)
			{
                 // document processing error
			}
			}
        }
		#endregion

		#region GatherData

		/// <summary>
		/// Runs the gather for the specified farm.
		/// </summary>
		/// <param name="farm">The farm.</param>
		protected void RunGather( SPMonitoredFarm farm )
		{
			using (logX.DebugCall())
			{
				SPFarmStats farmStats = GetFarmInformation( farm );
				if ( farmStats.ServerQuerySucceeded )
				{
					try
					{
						List<SPWebApplication> webApps = RepositoryHelper.GetSPWebApplications( farm.SPFarmID );
						// The count includes any web application that is skipped below, so it can
						// be one higher than the number of web applications that were actually
						// gathered.
						farmStats.WebApplicationCount = webApps.Count;
						farmStats.ContentDBCount = 0;

						List<SiteDataError> webAppErrorList = new List<SiteDataError>();

						// Holds the max sizes for a given content database.
						// We can do one pass through each server and gather the max size of all content databases on that site.
						// Then we can use that value to pass into each web app.  We save having to traverse all number of servers * 2 collection calls = loots
						// of total calls and potential for web service failure / timeouts.
						Dictionary<string, long> contentDataFileSizes = new Dictionary<string,long> ();
						Dictionary<string, long> contentLogFileSizes = new Dictionary<string, long>();

						Stopwatch sw = new Stopwatch();

						foreach (SPWebApplication wapp in webApps)
						{
							using (logX.InfoCall("Web Application - '" + wapp.WebAppName + "'"))
							{
							// The Default Web Application is a web site for content to go into, however it is not considered one for the purposes of
							// allowing users to select it for monitoring or to count it in total content, we will not collect site data from it.
							if (wapp.WebAppName.CompareTo("Default Web Application") == 0)
							{
								logX.InfoFormat("Skipping default web application.");
								continue;
							}
							_webAppRetryCnt = 0;
							sw.Reset();
							sw.Start();
							wapp.ContentDatabases = RepositoryHelper.GetSPWebAppContentDB_byWebAppID( wapp.WebAppID );
							wapp.CDBCount = wapp.ContentDatabases.Count;
							wapp.DocumentSizeSum = 0;
							wapp.VersionSizeSum = 0;
							List<SiteDataError> siteCollectionErrorList = new List<SiteDataError>();
							List<SPSiteCollection> siteCollections = RepositoryHelper.GetSPSiteCollections( wapp.WebAppID );
							DateTime wappLowestCreatedDate = DateTime.MaxValue;
							foreach ( SPSiteCollection sc in siteCollections )
							{
								SPSiteCollectionStats siteStats = GetSiteInformation( farm, wapp, sc );
								siteStats.SCID = sc.SCID;
								siteStats.SiteCollectionGUID = sc.SiteCollectionGUID;
								siteStats.UTCCollectionDateTime = _ourUtcCollectionTime;
								RepositoryHelper.InsertSPSiteCollectionStats( siteStats );
								// A failed or incomplete site collection still has its stats row
								// saved, and its counts are added to the totals. It is also listed
								// so that the web application is marked incomplete.
								if (!siteStats.ServerQuerySucceeded || siteStats.Incomplete)
								{
									siteCollectionErrorList.Add(new SiteDataError( 
										wapp.RootURL + sc.URL, ""));
								}
								sc.SiteCount = siteStats.SiteCount;
								sc.ListCount = siteStats.ListCount;
								sc.ListItemCount = siteStats.ListItemCount;
								sc.LibraryCount = siteStats.LibraryCount;
								sc.FolderCount = siteStats.FolderCount;
								sc.DocumentCount = siteStats.DocumentCount;
								sc.DocumentSize = siteStats.DocumentSize;
								sc.VersionCount = siteStats.VersionCount;
								sc.VersionSize = siteStats.VersionSize;
								wapp.DocumentSizeSum += sc.DocumentSize;
								wapp.VersionSizeSum += sc.VersionSize;
								RepositoryHelper.AddSPSiteCollection( sc );

								// can we set created date from the site collection record?  If we can grab the lowest overall created date.
								if (sc.Created < wappLowestCreatedDate && sc.Created > SPDataObject.MinDateTime())
								{
									wappLowestCreatedDate = sc.Created;
								}

								// Determine the max data file/log file size for this content database
								long dbSize;
								 // The data and log sizes of each content database are looked up
								 // once per run and cached by database GUID. Site collections in
								 // the same database then reuse the cached value. If the
								 // repository has no row for a database, nothing is cached and it
								 // is queried again for the next site collection.
								 if (!contentDataFileSizes.TryGetValue(sc.DBGuid, out dbSize))
								{
									 List<SPSQLInstanceDB> cdb = RepositoryHelper.GetSPSQLInstanceDB_bySPFarmID_SPGuid(farm.SPFarmID, sc.DBGuid, DateTime.UtcNow);
									if (cdb.Count != 0)
									{
										contentDataFileSizes[sc.DBGuid] = (long)cdb[0].DataFileSize;
									}
								}

								if (!contentLogFileSizes.TryGetValue(sc.DBGuid, out dbSize))
								{
									 List<SPSQLInstanceDB> cdb = RepositoryHelper.GetSPSQLInstanceDB_bySPFarmID_SPGuid(farm.SPFarmID, sc.DBGuid, DateTime.UtcNow);
									if (cdb.Count != 0)
									{
										contentLogFileSizes[sc.DBGuid] = (long)cdb[0].LogFileSize;
									}
								}
							}


							// get web app stats and save it to db
							SPWebAppStats wappStats = new SPWebAppStats();
							wappStats.WebAppID = wapp.WebAppID;
							wappStats.UTCCollectionDateTime = _ourUtcCollectionTime;
							wappStats.ManagedPathCount = wapp.ManagedPathCount;
							wappStats.SiteCollectionCount = siteCollections.Count;
							if (siteCollectionErrorList.Count > 0)
							{
								wappStats.Incomplete = true;
								wappStats.ErrorMessage = formatErrorMessage( WebAppIncompleteMsgPrefix, siteCollectionErrorList );
								webAppErrorList.Add(new SiteDataError( wapp.WebAppName, ""));
							}
							wappStats.DocumentSizeSum = wapp.DocumentSizeSum;
							wappStats.VersionSizeSum = wapp.VersionSizeSum;

							farmStats.ContentDBCount += wapp.ContentDatabases.Count;
							wappStats.CDBCount = wapp.CDBCount;

							// loop through cdbs and save stats for them also
							foreach (SPWebAppContentDB cdb in wapp.ContentDatabases)
							{
								SPWebAppCDBStats cdbStats = new SPWebAppCDBStats();
								cdbStats.WebAppID = wapp.WebAppID;
								cdbStats.UTCCollectionDateTime = _ourUtcCollectionTime;
								cdbStats.DBGuid = cdb.DBGuid;
								// The cached SQL file sizes take priority, and the content
								// database's stored sizes are used only when nothing was cached
								// for that GUID.
								if (!contentDataFileSizes.TryGetValue(cdb.DBGuid, out cdbStats.Size))
								{
									cdbStats.Size = cdb.Size;
								}
								if (!contentLogFileSizes.TryGetValue(cdb.DBGuid, out cdbStats.LogSize))
								{
									cdbStats.LogSize = cdb.LogSize;
								}
								cdbStats.WarningSiteCount = cdb.WarningSiteCount;
								cdbStats.MaxSiteCount = cdb.MaxSiteCount;
								wappStats.CDBSizeSum += cdbStats.Size;
								wappStats.CDBSizeSum += cdbStats.LogSize;
								RepositoryHelper.InsertSPWebAppCDBStats( cdbStats );
							}

							RepositoryHelper.InsertSPWebAppStats( wappStats );
							// The web application record is rewritten only if at least one site
							// collection had a usable created date. Otherwise its Created and
							// CDBSizeSum are not updated.
							if ( wappLowestCreatedDate != DateTime.MaxValue )
							{
								wapp.Created = wappLowestCreatedDate;
								wapp.CDBSizeSum = wappStats.CDBSizeSum;
								RepositoryHelper.AddSPWebApplication( wapp );
							}
							farmStats.WebAppsTotalManagedPaths += wapp.ManagedPathCount;
							farmStats.WebApplicationsTotalSize += wappStats.CDBSizeSum;
							farmStats.WebApplicationsTotalDocSize += wappStats.DocumentSizeSum;
							farmStats.WebApplicationsTotalVersionSize += wappStats.VersionSizeSum;
							sw.Stop();
							logX.InfoFormat("...completed web application '{0}' in {1} seconds (retries:{2})", wapp.WebAppName, sw.ElapsedMilliseconds / 1000, _webAppRetryCnt );
							}
						}
						if (webAppErrorList.Count > 0)
						{
							farmStats.Incomplete = true;
							farmStats.ErrorMessage = formatErrorMessage( FarmIncompleteMsgPrefix, webAppErrorList );
						}
					}
					catch ( Exception eX )
					{
						farmStats.ServerQuerySucceeded = false;
						farmStats.ErrorMessage = String.Format( "Failed to gather data for farm '{0}', because of the following error:\n\n{1}", farm.FarmName, eX.Message );
						logX.WarnFormat(farmStats.ErrorMessage);
						for (Exception exInner = eX.InnerException; exInner != null; exInner = exInner.InnerException)
						{
							logX.WarnFormat("Caused by: {0}", exInner.Message);
						}
					}
				}
				farmStats.ConfigDBName = farm.ConfigDBName;
				farmStats.ConfigDBServer = farm.ConfigDBClusterName;
				RepositoryHelper.InsertSPFarmStats( farmStats );
			}
		}

		/// <summary>
		/// Gets the farm information.
		/// </summary>
		/// <param name="farm">The farm.</param>
		/// <returns></returns>
		protected SPFarmStats GetFarmInformation( SPMonitoredFarm farm )
		{
			using (logX.DebugCall())
			{
				SPFarmStats farmStats = new SPFarmStats();
				farmStats.UTCCollectionDateTime = _ourUtcCollectionTime;
				farmStats.SPFarmID = farm.SPFarmID;
				try
				{
					List<SPSQLInstanceDB> configs = RepositoryHelper.GetSPSQLInstanceDB_bySPFarmID_SPType( farm.SPFarmID, "Configuration", DateTime.UtcNow );
					// The configuration database is looked up first under the short type name and
					// then under the full class name. If neither is found, the stats are returned
					// with only the farm ID and the timestamp filled in.
					if (configs.Count == 0)
					{
						configs = RepositoryHelper.GetSPSQLInstanceDB_bySPFarmID_SPType(farm.SPFarmID, 
                                                                                        "Microsoft.SharePoint.Administration.SPConfigurationDatabase", 
                                                                                        DateTime.UtcNow );
						if ( configs.Count == 0 )
						{
							logX.WarnFormat("No databases of type SPConfigurationDatabase have been found for this farm.");
							return farmStats;
						}
					}
					farmStats.ConfigDBName = configs[0].DBName;
					SPMonitoredServer server = RepositoryHelper.GetSPMonitoredServer_byID( configs[0].SPServerID );
					farmStats.ConfigDBServer = server.ServerName;
					// This is the combined data and log file size of the configuration database.
					// It is added to the content database total for the farm size and growth
					// alerts.
					farmStats.ConfigDBSizeInKB = (long)configs[0].DataFileSize + (long)configs[0].LogFileSize;
				}
				catch ( Exception eX )
				{
					farmStats.ServerQuerySucceeded = false;
					farmStats.ErrorMessage = String.Format( "Error gathering farm information: {0}", eX.Message );
					logX.WarnFormat(farmStats.ErrorMessage);
					for (Exception exInner = eX.InnerException; exInner != null; exInner = exInner.InnerException)
					{
						logX.WarnFormat("Caused by: {0}", exInner.Message);
					}
				}
				return farmStats;
			}
		}

		/// <summary>
		/// Gets the site information.
		/// </summary>
		/// <param name="farm">The farm.</param>
		/// <param name="wapp">The web application.</param>
		/// <param name="sc">The site collection.</param>
		/// <returns></returns>
		protected SPSiteCollectionStats GetSiteInformation( SPMonitoredFarm farm, SPWebApplication wapp, SPSiteCollection sc )
		{
			using (logX.DebugCall())
			{
				SPSiteCollectionStats siteStats = new SPSiteCollectionStats();
				try
				{
					// The tracker is recreated for each site collection so that the deletion pass
					// below considers only sites visited under this collection.
					_siteTracker = new Dictionary<int,bool>();
					SPSite site = new SPSite();
					site.WebAppID = wapp.WebAppID;
					site.SCID = sc.SCID;
					site.SiteURL = wapp.RootURL + sc.URL;
					site.ParentSPSiteID = 0;
					List<SiteDataError> siteErrorList = new List<SiteDataError>();
					FillOutSiteInformation( site, siteStats, siteErrorList, true );
					sc.Created = site.CreatedUTC;
					if (siteErrorList.Count != 0)
					{
						siteStats.Incomplete = true;
						siteStats.ErrorMessage = formatErrorMessage(SiteCollectionIncompleteMsgPrefix, siteErrorList);
					}
					else
					{
						// delete any sites that we did not collect
						List<SPSite> spSites = RepositoryHelper.GetSPSites( sc.SCID );
						foreach ( SPSite spSite in spSites )
						{
							if ( !_siteTracker.ContainsKey( spSite.SPSiteID ) )
							{
								spSite.DeleteThisSite();
							}
						}
					}
				}
				catch ( Exception eX )
				{
					siteStats.ServerQuerySucceeded = false;
					siteStats.ErrorMessage = String.Format( "Failed to gather data for site collection '{0}', because of the following error:\n\n{1}", wapp.RootURL + sc.URL, eX.Message );
					logX.WarnFormat(siteStats.ErrorMessage);
				}  
				return siteStats;
			}
		}

		protected void GetSiteCollectionCreatedDate( SPWebApplication wapp, SPSiteCollection sc )
		{
			using (logX.DebugCall())
			{
			using ( SiteData siteDataSvc = new SiteData() )
			{
				siteDataSvc.Url = wapp.RootURL + sc.URL;
				// Add the SiteData.asmx web service to our site URL
				siteDataSvc.Url = siteDataSvc.Url + ( siteDataSvc.Url.EndsWith( "/" ) ? "" : "/" ) + "_vti_bin/" + "SiteData.asmx";
				SetServiceCredentials( siteDataSvc );
				// 10 minutes
				siteDataSvc.Timeout = WebSvcTimeOut;
				DateTime createdUTC = SPDataObject.MinDateTime();
				try 
				{
					string dummy1 = "";
					string xmlContentSite = siteDataSvc.GetContent( ObjectType.Site, sc.SiteCollectionGUID, "", "", false, false, ref dummy1 );
					XmlDocument siteDataDoc = new XmlDocument();
					siteDataDoc.InnerXml = xmlContentSite;
					createdUTC = ParseSiteCreatedDateTime( XmlHelpers.FindChild( siteDataDoc.DocumentElement, "Metadata" ).GetAttribute( "Created" ) ).ToUniversalTime();
				}
				catch (Exception ex)
				{
					logWebServiceException(ex, "GetSiteCollectionCreatedDate - SiteData.GetContent()", siteDataSvc.Url);
					createdUTC = SPDataObject.MinDateTime();
				}

				sc.Created = createdUTC;
				// This Dispose call repeats what the enclosing using block already does at its
				// end. Calling it twice has no further effect.
				siteDataSvc.Dispose();
			}
			}
		}

		/// <summary>
		/// Fills the out site information.
		/// </summary>
		/// <param name="site">The site.</param>
		/// <param name="siteCollectionStats">The site stats.</param>
		/// <param name="siteErrorList">The list of collection errors.</param>
		/// <param name="isSiteCollection">Whether the site is the site collection root.</param>
		protected void FillOutSiteInformation(SPSite site, SPSiteCollectionStats siteCollectionStats, List<SiteDataError> siteErrorList, bool isSiteCollection)
		{
			using (logX.DebugCall())
			{
			bool siteCallsSucceeded = true;
				siteCollectionStats.SiteCount += 1;

			_sWebWithTime[] subSites = null;
			using ( SiteData siteDataSvc = new SiteData() )
			{
				// Add the SiteData.asmx web service to our site URL
				string siteURL = site.SiteURL + ( site.SiteURL.EndsWith( "/" ) ? "" : "/" ) + "_vti_bin/" + "SiteData.asmx";
				siteDataSvc.Url = siteURL;
				SetServiceCredentials( siteDataSvc );
				// 10 minutes
				siteDataSvc.Timeout = WebSvcTimeOut;
				try
				{
					_sWebMetadata web = null;
					_sListWithTime[] lists = null;
					_sFPUrl[] FPUrls = null;
					String roles = null;
					string[] rolesUsers = null;
					string[] rolesGroups = null;
					 
					executeWebSvcCall(() => siteDataSvc.GetWeb( out web, out subSites, out lists, out FPUrls, out roles, out rolesUsers, out rolesGroups ),
									  "FillOutSiteInformation - SiteData.GetWeb()", 
									   siteDataSvc.Url,
									   5000);

					string dummy1 = "";
					string xmlContentSite = string.Empty;
					try
					{
						xmlContentSite = siteDataSvc.GetContent(ObjectType.Site, web.WebID, "", "", false, false, ref dummy1);
					}
					catch (Exception ex)
					{
						logWebServiceException(ex, "FillOutSiteInformation - SiteData.GetContent()", siteDataSvc.Url);
						throw;
					}
					XmlDocument siteDataDoc = new XmlDocument();
					siteDataDoc.InnerXml = xmlContentSite;
					DateTime createdUTC = ParseSiteCreatedDateTime( XmlHelpers.FindChild( siteDataDoc.DocumentElement, "Metadata" ).GetAttribute( "Created" ) ).ToUniversalTime();

					site.Title = web.Title;
					site.Name = web.Title;
					site.SharePointSiteID = web.WebID;
					site.CreatedUTC = createdUTC;
					site.ListCount = 0;
					site.ListItemCount = 0;
					site.LibraryCount = 0;
					site.TotalFileCount = 0;
					site.TotalFolderCount = 0;
					site.TotalDocumentCount = 0;
					site.TotalDocumentSize = 0;
					site.TotalVersionCount = 0;
					site.TotalVersionSize = 0;

					RepositoryHelper.AddSPSite( site );
					// Every site saved on this run is recorded here. GetSiteInformation later
					// deletes any stored site of the collection that is not in this tracker. This
					// happens only when no site or list errors occurred, so a partial run never
					// deletes anything.
					_siteTracker.Add( site.SPSiteID, true );

					Dictionary<int,SPListTemplate> listTemplates = GetListTemplates(site);

					// remember which lists were collected
					_listTracker = new Dictionary<int, bool>();

					XmlElement listCollection = (XmlElement)GetListCollection( site );

					List<XmlElement> lC = XmlHelpers.FindChildrenWithName( listCollection, "List" );
					foreach ( XmlElement child in lC )
					{
						// Hidden lists are left out of every count and are not stored. As a
						// result, any stored record for a hidden list is deleted by the sweep
						// below.
						if (child.GetAttribute("Hidden").CompareTo("True") == 0)
						{
							//This list is a sharepoint special list that should not be exposed to the users of the tool as it causes problems
							//when they are deleted as sharepoint has some predefined requirements for this lists to be part of a site.
							continue;
						}
						// Store this list
						SPList list = new SPList();
						list.SPSiteID = site.SPSiteID;
						list.SharePointListID = child.GetAttribute( "ID" );
						list.LastModified = ParseListDateTime( child.GetAttribute( "Modified" ) );
						list.Title = child.GetAttribute( "Title" );
						list.DefaultViewURL = child.GetAttribute( "DefaultViewUrl" );
						list.ListTemplate = XmlHelpers.getIntAttr( child, "ServerTemplate" );
						list.BaseType = XmlHelpers.getIntAttr( child, "BaseType" );

						SPListTemplate template = null;
						if (listTemplates.TryGetValue(list.ListTemplate, out template))
						{
							list.ListTemplateName = template.Name;
							list.ListTemplateDisplayName = template.DisplayName;
						}

						// Sum all the documents and folders recursively for this list
						list.ItemCount = XmlHelpers.getIntAttr( child, "ItemCount" );
						siteCollectionStats.ListCount += 1;
						site.ListCount += 1;
						siteCollectionStats.ListItemCount += list.ItemCount;
						site.ListItemCount += list.ItemCount;
						if ( list.BaseType == 1 ) // library
						{
							siteCollectionStats.LibraryCount += 1;
							site.LibraryCount += 1;
						}

						list.EnableVersioning = XmlHelpers.getBoolAttr( child, "EnableVersioning" );
						WalkListItems( list, site.SiteURL );
						siteCollectionStats.DocumentCount += list.DocumentCount;
						siteCollectionStats.VersionCount += list.VersionCount;
						site.TotalFileCount += list.DocumentCount;
						site.TotalDocumentCount += list.DocumentCount;
						site.TotalVersionCount += list.VersionCount;
						siteCollectionStats.FolderCount += list.FolderCount;
						site.TotalFolderCount += list.FolderCount;
						siteCollectionStats.DocumentSize += list.SumDocumentSize;
						siteCollectionStats.VersionSize += list.SumVersionSize;
						site.TotalDocumentSize += list.SumDocumentSize;
						site.TotalVersionSize += list.SumVersionSize;
						site.GatherSiteDataErrorCount += list.GatherSiteDataErrorCount;
						if (list.GatherSiteDataErrorCount != 0)
						{
							SiteDataError errRecord = new SiteDataError( site.SiteURL, String.Format("failed to gather '{0}' list data", list.Title ));
							siteErrorList.Add( errRecord );
						}
	
						RepositoryHelper.AddSPList( list );
						// Lists saved on this run are recorded here so that stored lists for this
						// site that were not seen, including hidden ones that were skipped, are
						// deleted below. This tracker is recreated for each site, so it must be
						// filled before the deletion pass that follows.
						_listTracker.Add( list.SPListID, true );

						if ( list.documentProfiles != null )
						{
							// The stored document profiles are replaced as a whole: the old ones
							// are deleted before the new ones are added, so profile types that
							// disappeared do not linger.
							RepositoryHelper.DeleteSPListDocumentProfile_bySPListID( list.SPListID );
							foreach ( String type in list.documentProfiles.Keys )
							{
								SPListDocumentProfile docProfile = list.documentProfiles[type];
								docProfile.SPListID = list.SPListID;
								RepositoryHelper.AddSPListDocumentProfile( docProfile );
							}
						}
					}

					// Delete all the list that weren't found
					List<SPList> rList = RepositoryHelper.GetSPLists( site.SPSiteID );
					foreach ( SPList rL in rList )
					{
						if ( !_listTracker.ContainsKey( rL.SPListID ) )
						{
							rL.DeleteThisList();
						}
					}

					// Refresh the site listing data after all these updates
					RepositoryHelper.AddSPSite( site );

					RepositoryHelper.InsertSiteStatistic( new SPSiteStatistic()
					{
						SPSiteID = site.SPSiteID,
						UTCCollectionDateTime = this._ourUtcCollectionTime,
						ListCount = site.ListCount,
						ListItemCount = site.ListItemCount,
						LibraryCount = site.LibraryCount,
						TotalFileCount = site.TotalFileCount,
						TotalFolderCount = site.TotalFolderCount,
						TotalDocumentCount = site.TotalDocumentCount,
						TotalDocumentSize = site.TotalDocumentSize,
						TotalVersionCount = site.TotalVersionCount,
						TotalVersionSize = site.TotalVersionSize,
						GatherSiteDataErrorCount = site.GatherSiteDataErrorCount
					} );
				}
				catch ( Exception eX )
				{
					siteCallsSucceeded = false;
					// For the site collection root, the failure is rethrown so that
					// GetSiteInformation marks the whole site collection as failed. For a subsite,
					// the failure is only added to the error list and collection continues.
					if (!isSiteCollection)
					{					
						// The stored message is cut to 80 characters so that each error record
						// stays short within the length-capped farm message.
						string errMsg = eX.Message.Length > 80 ? eX.Message.Substring(0,80) : eX.Message;
						SiteDataError errRecord = new SiteDataError(site.SiteURL, String.Format("failed to gather site data, error:{0}", errMsg));
						siteErrorList.Add(errRecord);
						logX.WarnFormat("Error collecting site data for '{0}'\nError:{1}", site.SiteURL, eX.Message );
					} 
					else
					{
						throw;
					}
				}
			siteDataSvc.Dispose();
			}
			// Subsites are visited only when this site's own calls all succeeded, because subSites
			// is filled by GetWeb and may still be null after a failure. A failed non-root site
			// records its error and skips its whole subtree. A failed root site rethrows before
			// this point.
			if ( siteCallsSucceeded )
			{
				// Gather data for each subsite
				foreach ( _sWebWithTime subSite in subSites )
				{
					SPSite subSPSite = new SPSite();
					subSPSite.WebAppID = site.WebAppID;
					subSPSite.SCID = site.SCID;
					subSPSite.SiteURL = subSite.Url;
					subSPSite.ParentSPSiteID = site.SPSiteID;
					FillOutSiteInformation( subSPSite, siteCollectionStats, siteErrorList,false );
				}
			}
			}
		}

		/// <summary>
		/// Parses the list date time.
		/// </summary>
		/// <param name="listDateTime">The list date time.</param>
		/// <returns></returns>
		protected DateTime ParseListDateTime( string listDateTime )
		{
			try
			{
				return DateTime.ParseExact( listDateTime, "yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture );
			}
			catch ( Exception eX )
			{
				logX.ErrorFormat( "String --{0}-- Did not parse as a valid date time.  Expected format is YYYYMMdd HH:mm:ss.\n" +
					"Exception is: {1}",
					listDateTime, eX.Message );
				return DateTime.UtcNow;
			}
		}
		protected DateTime ParseSiteCreatedDateTime( string siteCreatedDateTime )
		{
			try
			{
				return DateTime.ParseExact( siteCreatedDateTime, "yyyy-MM-dd HH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture );
			}
			catch ( Exception eX )
			{
				logX.ErrorFormat( "String --{0}-- Did not parse as a valid date time.  Expected format is yyyy-MM-dd HH:mm:ssZ.\n" +
					"Exception is: {1}",
					siteCreatedDateTime, eX.Message );
				return DateTime.UtcNow;
			}
		}


		/// <summary>
		/// Gets the list templates.
		/// </summary>
		/// <returns></returns>
		protected Dictionary<int, SPListTemplate> GetListTemplates(SPSite site)
		{
			using (logX.DebugCall())
			{
			Dictionary<int, SPListTemplate> retVal = new Dictionary<int, SPListTemplate>();

			using ( Webs svcWebs = new Webs() )
			{
				svcWebs.Url = site.SiteURL + ( site.SiteURL.EndsWith( "/" ) ? "" : "/" ) + "_vti_bin/" + "Webs.asmx";
				SetServiceCredentials( svcWebs );
				// 10 minutes
				svcWebs.Timeout = WebSvcTimeOut;
				XmlNode listTemplateCollection = null;
				try 
				{
					listTemplateCollection = svcWebs.GetListTemplates();
				}
				catch (Exception ex)
				{
					logWebServiceException(ex, "GetListTemplates - Webs.GetListTemplate()", svcWebs.Url);
					listTemplateCollection = null;
				}
				if ( listTemplateCollection == null )
				{
					return retVal;
				}

				List<XmlElement> lC = XmlHelpers.FindChildrenWithName( (XmlElement)listTemplateCollection, "ListTemplate" );
				foreach ( XmlElement child in lC )
				{
				   
					SPListTemplate aListTemplate = new SPListTemplate();
					aListTemplate.ID = XmlHelpers.getIntAttr(child, "Type");
					aListTemplate.Name = child.GetAttribute("Name");
					aListTemplate.DisplayName = child.GetAttribute("DisplayName");
					aListTemplate.BaseType = XmlHelpers.getIntAttr(child, "BaseTypeType");
					if (!retVal.ContainsKey(aListTemplate.ID)) {
						retVal.Add(aListTemplate.ID, aListTemplate);
					}
				}
				svcWebs.Dispose();
			}
			return retVal;
			}
		}
		
		/// <summary>
		/// Gets the list collection.
		/// </summary>
		/// <returns></returns>
		protected XmlNode GetListCollection( SPSite site )
		{
			using (logX.DebugCall())
			{
			XmlNode retVal = null;

			using ( Lists svcLists = new Lists() )
			{
				svcLists.Url = site.SiteURL + ( site.SiteURL.EndsWith( "/" ) ? "" : "/" ) + "_vti_bin/" + "Lists.asmx";
				SetServiceCredentials( svcLists );
				// 10 minutes
				svcLists.Timeout = WebSvcTimeOut;
				try 
				{
					retVal = svcLists.GetListCollection();
				}
				catch (Exception ex)
				{
					logWebServiceException(ex, "GetListCollection - Lists.GetContent()", svcLists.Url);
					throw;
				}
				svcLists.Dispose();
			}
			return retVal;
			}
		}

		/// <summary>
		/// Walks the list items.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <param name="siteURL">The site URL.</param>
		protected void WalkListItems(  SPList list, string siteURL )
		{
			using (logX.DebugCall())
			{
			using ( Lists listsSvc = new Lists() )
			{
				listsSvc.Url = siteURL + ( siteURL.EndsWith( "/" ) ? "" : "/" ) + "_vti_bin/" + "Lists.asmx";
				SetServiceCredentials( listsSvc );
				// 10 minutes
				listsSvc.Timeout = WebSvcTimeOut;

				 using ( Versions versionSvc = new Versions() )
				{
					versionSvc.Url = siteURL + ( siteURL.EndsWith( "/" ) ? "" : "/" ) + "_vti_bin/" + "Versions.asmx";
					SetServiceCredentials( versionSvc );
					versionSvc.Timeout = WebSvcTimeOut;

					try
					{
					
					XmlDocument doc = new XmlDocument();
					XmlNode xmlViewFields = (XmlNode)doc.CreateNode( XmlNodeType.Element, "ViewFields", "" );

					//http://msdn.microsoft.com/en-us/library/bb462316.aspx
					xmlViewFields.InnerXml = "<FieldRef Name='ID'/><FieldRef Name='UniqueId'/><FieldRef Name='BaseName'/><FieldRef Name='FullName'/><FieldRef Name='DocIcon'/><FieldRef Name='Suffix'/><FieldRef Name='FSObjType'/><FieldRef Name='Created'/><FieldRef Name='Modified'/><FieldRef Name='FileType'/><FieldRef Name='FileLeafRef'/><FieldRef Name='FileRef'/><FieldRef Name='FileSizeDisplay'/><FieldRef Name='ImageSize'/>";

					XmlNode xmlQueryOptions = (XmlNode)doc.CreateNode( XmlNodeType.Element, "QueryOptions", "" );
					xmlQueryOptions.InnerXml = string.Empty;
					bool doMoreRecords = true;
					while ( doMoreRecords )
					{
						logX.DebugFormat("Calling Lists.GetListItems() for: {0}, list {1}", listsSvc.Url, list.SharePointListID);
						XmlElement xmlListItems = null;
						executeWebSvcCall(() => xmlListItems = (XmlElement)listsSvc.GetListItems(list.SharePointListID, "", null, 
											xmlViewFields, CoreGlobals.CollectionService_ListItemsRowLimit, xmlQueryOptions, ""),
										   "WalkListItems - Lists.GetListItems()", 
										    listsSvc.Url,
										    5000);
						
						// If the response has no rs:data element, the loop exits only if
						// doMoreRecords is already false. As written, it stays true in that case
						// and the same request is sent again.
						XmlElement rsData = XmlHelpers.FindChild( xmlListItems, "rs:data" );
						if ( rsData != null )
						{
							List<XmlElement> zRows = XmlHelpers.FindChildrenWithName( rsData, "z:row" );
							foreach ( XmlElement zRow in zRows )
							{
								list.RecordListItem( versionSvc, zRow );

								//Each list contains folders that must be treated like sites collecting all information recursively so we also us folders
								//as we collect data.
								// is this item a folder?  Yes, dive into the folder tree and collect data.
								bool isFolder = SPList.isListItemFolder( zRow );
								if ( isFolder )
								{
									RecurseListFolder( siteURL, listsSvc, versionSvc, list, zRow, xmlViewFields, 1, rsData );
								}
								else
								{
									// document level alerts
									AnalyzeAlerts_DocumentLevel(siteURL, list, zRow);
								}
							}
						
							// SharePoint returns pages of at most the row limit. A non-empty
							// position token means more rows follow. The token is placed into a
							// Paging element, and "&" is escaped because the token is assigned as
							// raw XML.
							string listItemCollectionPositionNext = rsData.GetAttribute( "ListItemCollectionPositionNext" );
							if ( !String.IsNullOrEmpty( listItemCollectionPositionNext ) )
							{
								string paging = "<Paging ListItemCollectionPositionNext='" + listItemCollectionPositionNext + "'/>";
								paging = paging.Replace( "&", "&amp;" );
								xmlQueryOptions.InnerXml = paging;
								doMoreRecords = true;
							}
							else
							{
								doMoreRecords = false;
							}
						}
					}
					}
					catch ( Exception ex )
					{
						logX.WarnFormat( "Exception caught calling WalkListItem for URL: {0}\n{1}", listsSvc.Url, ex.Message );
						for (Exception exInner = ex.InnerException; exInner != null; exInner = exInner.InnerException)
						{
							logX.WarnFormat("Caused by: {0}", exInner.Message);
						}
						++list.GatherSiteDataErrorCount;
					}
					versionSvc.Dispose();
				}
				listsSvc.Dispose();
				}
			}
		}

		/// <summary>
		/// Recurses the list folder.
		/// </summary>
		/// <param name="siteURL">The site URL.</param>
		/// <param name="listsSvc">The lists service.</param>
		/// <param name="versionSvc">The versions service.</param>
		/// <param name="list">The list.</param>
		/// <param name="listItem">The folder item.</param>
		/// <param name="viewFields">The view fields.</param>
		/// <param name="tabLevel">The folder depth.</param>
		/// <param name="parentListItems">The parent list items.</param>
		protected void RecurseListFolder(string siteURL, Lists listsSvc, Versions versionSvc, SPList list, XmlElement listItem, XmlNode viewFields, int tabLevel, XmlElement parentListItems )
		{
			using (logX.DebugCall())
			{
			try
			{
				// The folder query uses the item's FileRef with a leading slash added. Each folder
				// found is walked by a recursive call, one level deeper, that shares the same
				// services and the same list totals.
				string ssQ = "<Folder>/" + SPList.ListItemFileRef( listItem ) + "</Folder>";
				XmlDocument doc = new XmlDocument();
				XmlNode xmlQueryOptions = (XmlNode)doc.CreateNode( XmlNodeType.Element, "QueryOptions", "" );
				xmlQueryOptions.InnerXml = ssQ;
				bool doMoreRecords = true;
				while ( doMoreRecords )
				{
					logX.DebugFormat("Calling Lists.GetListItems() for: {0}, list {1}", listsSvc.Url, list.SharePointListID);
					XmlElement xmlListItems = null;
					executeWebSvcCall(() => xmlListItems = (XmlElement)listsSvc.GetListItems(list.SharePointListID, "", null, viewFields,
														CoreGlobals.CollectionService_ListItemsRowLimit, xmlQueryOptions, ""),
													 "RecurseListFolder - Lists.GetListItems()", 
													  listsSvc.Url,
													  5000);
					
					XmlElement rsData = XmlHelpers.FindChild( xmlListItems, "rs:data" );
					if ( rsData != null )
					{
						List<XmlElement> zRows = XmlHelpers.FindChildrenWithName( rsData, "z:row" );
						foreach ( XmlElement zRow in zRows )
						{
							list.RecordListItem( versionSvc, zRow );
							
							// is this item a folder?  Yes, dive into the folder tree and collect data.
							bool isFolder = SPList.isListItemFolder( zRow );
							if ( isFolder )
							{
								RecurseListFolder( siteURL, listsSvc, versionSvc, list, zRow, viewFields, tabLevel + 1, rsData );
							}
							else
							{
								// document level alerts
								AnalyzeAlerts_DocumentLevel(siteURL, list, zRow);
							}
						}

						string listItemCollectionPositionNext = rsData.GetAttribute( "ListItemCollectionPositionNext" );
						if ( !String.IsNullOrEmpty( listItemCollectionPositionNext ) )
						{
							string paging = "<Paging ListItemCollectionPositionNext='" + listItemCollectionPositionNext + "'/>";
							paging = paging.Replace( "&", "&amp;" );
							// The folder filter must be kept when the paging token is added.
							// Otherwise later pages would return items from the list root instead
							// of from this folder.
							xmlQueryOptions.InnerXml = ssQ + paging;
							doMoreRecords = true;
						}
						else
						{
							doMoreRecords = false;
						}
					}
				}

			}
			catch ( Exception ex )
			{
				logX.WarnFormat( "Exception caught calling RecurseListFolder for URL: {0}\n{1}", listsSvc.Url, ex.Message );
				for (Exception exInner = ex.InnerException; exInner != null; exInner = exInner.InnerException)
				{
					logX.WarnFormat("Caused by: {0}", exInner.Message);
				}
				++list.GatherSiteDataErrorCount;
			}
			}
		}


		/// <summary>
		/// Compares the list items.
		/// </summary>
		/// <param name="listOne">The list one.</param>
		/// <param name="listTwo">The list two.</param>
		/// <returns></returns>
		protected bool CompareListItems( XmlElement listOne, XmlElement listTwo )
		{
			List<XmlElement> lO = XmlHelpers.FindChildrenWithName( listOne, "z:row" );
			// The rows are compared by position, so the same items in a different order count as
			// different.
			List<XmlElement> lT = XmlHelpers.FindChildrenWithName( listTwo, "z:row" );

			// check length
			if ( lO.Count != lT.Count )
			{
				return false;
			}

			// check unique id's
			int max = lO.Count;
			for ( int i = 0; i < max; i++ )
			{
				string uidO = SPList.ListItemUniqueId( lO[i] );
				string uidT = SPList.ListItemUniqueId( lT[i] );
				if ( uidO.CompareTo( uidT ) != 0 )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets the service credentials.
		/// </summary>
		/// <param name="service">The service.</param>
		protected void SetServiceCredentials( System.Web.Services.Protocols.SoapHttpClientProtocol service )
		{
			if (_webAuthentication == null)
			{
				// Without configured credentials, the service account's own network credentials
				// are used.
				service.Credentials = CredentialCache.DefaultNetworkCredentials;
			}
			else
			{
				NetworkCredential nc;
				if (_webAuthentication.Username.Contains(@"\"))
				{
					string[] domainAndUserName = _webAuthentication.Username.Split(new char[] { '\\' });
					nc = new NetworkCredential(domainAndUserName[1], _webAuthentication.Password, domainAndUserName[0]);
				}
				else
				{
					nc = new NetworkCredential(_webAuthentication.Username, _webAuthentication.Password);
				}
				CredentialCache cc = new CredentialCache();
				Uri serviceUri = new Uri(service.Url);
				// The same credential is registered for every auth scheme the server might offer,
				// all bound to this service URL. The URL must therefore be set before this method
				// is called.
				cc.Add(serviceUri, "NTLM", nc);
				cc.Add(serviceUri, "Negotiate", nc);
				cc.Add(serviceUri, "Kerberos", nc);
				cc.Add(serviceUri, "Basic", nc);
				service.Credentials = cc;
			}
			service.PreAuthenticate = true;
		}
		#endregion

        #region helper functions

        /// <summary>
        /// Logs a .NET WebService call.
        /// </summary>
        /// <param name="ex">Exception from web service call.</param>
        /// <param name="msgPrefix">Prefaces message.</param>
        /// <param name="url">URL to web service.</param>
        private void logWebServiceException(Exception ex, string msgPrefix, string url)
        {
            WebException wex = ex as WebException;
            if (wex != null && wex.Status == WebExceptionStatus.ProtocolError)
            {
                string logMsg = msgPrefix + " call failed for URL:{0}\nError:{1}\nStatus Code:{2}\nStatus Description:{3}";
                // A protocol error carries an HTTP response, so its status code and description
                // are added to the log.
                logX.WarnFormat(logMsg, url, ex.Message, ((HttpWebResponse)wex.Response).StatusCode,
                                        ((HttpWebResponse)wex.Response).StatusDescription);
            }
            else
            {
                string logMsg = msgPrefix + "call failed for URL:{0}\nError:{1}";
                logX.WarnFormat(logMsg, url, ex.Message);
            }
        }
        /// <summary>
        /// Formats an error message that is stored in the SharePoint Farm metrics reporting on this failure.
        /// </summary>
        /// <param name="msgPrefix">A message prefix</param>
        /// <param name="errorList">A list of string representing errors that have occurred during collection.</param>
        /// <returns></returns>
        private string formatErrorMessage(string msgPrefix, List<SiteDataError> errorList)
        {
            string moreErrors = ".... and more.";
            // keep up to 2560 characters in the error message stored in the database.
            int maxLen    = ErrorMsgLen;
            int msgLen    = msgPrefix.Length;
            int moreErrLen = moreErrors.Length;
            // This is the space left for the individual error records after the prefix and the
            // trailing "and more" marker are reserved. For example, with the 2560 limit, a
            // 100-character prefix and the 14-character marker, 2446 characters remain. The "\n\n"
            // added after the prefix is not counted against this space.
            int charsLeft = maxLen - msgLen - moreErrLen;
            string retVal = msgPrefix + "\n\n";
            foreach (var item in errorList)
            {
                string errRecord = item.ErrorMessage + "\n";
                // Records are added whole or not at all. The first record that does not fit ends
                // the list with the marker, even if a shorter record later in the list would still
                // have fitted.
                if (errRecord.Length <= charsLeft)
                {
                    retVal += errRecord;
                    charsLeft -= errRecord.Length;
                }
                else
                {
                    retVal += moreErrors;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Calls a SharePoint web service and manages timeouts and retries in the event of a WS failure.
        /// </summary>
        /// <param name="webSvcCall">A delegate wrapping the call to the remote web service.</param>
        /// <param name="errorMsgPrefix">A message we can use to prefix any error message logged.</param>
        /// <param name="url">A URL to the web service call. We can log this on failure.</param>
        /// <param name="timeOutInMs">If we need to retry the call, how long should we sleep in between.</param>
        private void executeWebSvcCall(WebSvcCall webSvcCall, string errorMsgPrefix, string url, int timeOutInMs)
        {
            bool success = false;
            // MaxRetries is 3, so one call is tried at most three times, with a sleep of
            // timeOutInMs between tries. With the 5000 ms used by the callers, a call that always
            // fails takes about 10 seconds of sleeping before the last exception is rethrown.
            for (int i = 0; i < MaxRetries && success == false; ++i)
            {
                try
                {
                    webSvcCall();
                    success = true;
                }
                catch (Exception ex)
                {
                    _webAppRetryCnt++;
                    // A failure ends the call when this call has used its last attempt or when the
                    // web application as a whole has reached its retry budget. The budget counter
                    // is shared by every call made for the current web application and is reset to
                    // zero in RunGather before each one. The budget test uses equality, so the
                    // counter must be reset for every web application.
                    if (i == MaxRetries - 1 || _webAppRetryCnt == MaxTotalWebAppRetries)
                    {
                        logWebServiceException(ex, errorMsgPrefix, url);
                        throw;
                    }
                    System.Threading.Thread.Sleep(timeOutInMs);
                }
            }
        }
        #endregion

        #region private variables
        /// <summary>
		/// Our collection time
		/// </summary>
        private DateTime _ourUtcCollectionTime;
		/// <summary>
		/// Datetime of the last collection
		/// </summary>
        private DateTime _lastUtcCollectionTime;
		/// <summary>
		/// Dictionary of site ids, used to delete sites that haven't been 
		/// collected.
		/// </summary>
        Dictionary<int, bool> _siteTracker;
		/// <summary>
		/// Dictionary of list ids, used to delete lists that didn't get collected
		/// </summary>
        Dictionary<int, bool> _listTracker;
        /// <summary>
        /// Total number of retries against this web application.
        /// </summary>
        private int _webAppRetryCnt;
        #endregion

        #region private variables
        private static BBS.TracerX.Logger logX = BBS.TracerX.Logger.GetLogger("GatherSiteData");

        /// <summary>
        /// The timeout is in milliseconds: 600000 is 10 minutes per SOAP call.
        /// </summary>
        private const int WebSvcTimeOut = 600000;
        private const int ErrorMsgLen = 2560;       // only 2,560 characters of failed WS msgs can be appended to an error message stored in db.
        private const int MaxTotalWebAppRetries = 100;

        // These prefix when some subset of farm data collection has failed.
        
        private const string FarmIncompleteMsgPrefix           = "The farm data is incomplete.   Failed to collect data for the following web application(s):";
        private const string WebAppIncompleteMsgPrefix         = "The web application data is incomplete.  Failed to collect data for the following site collection(s):";
        private const string SiteCollectionIncompleteMsgPrefix = "The site collection data is incomplete.  Failed to collect data for the following sub-site(s) and list(s):";

        private const int MaxRetries = 3;           // Max number of retries we'll try to call an operation (usually remote X) before giving up
        #endregion


        /// <summary>
        /// Convenience delegate for executeWebSvcCall(). Allows us to wrap a method call (with lots of args)
        /// in a single delegate with no method args.
        /// </summary>
        private delegate void WebSvcCall();
	}
}

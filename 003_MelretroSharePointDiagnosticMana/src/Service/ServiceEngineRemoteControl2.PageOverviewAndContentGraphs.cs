using System;
using System.Collections.Generic;
using System.Web;
using System.Net.Mime;

using System.Data;
using System.Data.SqlClient;

using System.Runtime.Remoting.Contexts;
using System.Management;
using System.Security.Principal;
using System.Security.Policy;

using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using CoreGlobals = Melretro.SharePoint.DiagnosticManager.CoreServices;

using Microsoft.Win32;
using Ionic.Zip;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
	public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
	{
		#region SPSQLInstances critical and beyond DB File sections

		public List<SPSQLInstanceDBFile> GetSQLInstanceDBFilesForServerInstanceDBFile_OverTime(int SPServerID, String SqlInstance, String DBName, String FileName)
		{
			List<SPSQLInstanceDBFile> ret = null;

			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{

						ret = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_Instance_DB_File_OverTime(SPServerID, SqlInstance, DBName, FileName);

						return ret;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServerInstanceDBFile_OverTime", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		public DataSet GetSQLInstanceDBFilesForServerInstanceDBFile_ForReports(int SPServerID, String SqlInstance, String DBName, String FileName,
			DateTime startDate, DateTime endDate, int UTCOffset, int interval)
		{
			DataSet ret = null;

			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{

						ret = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_Instance_DB_File_ForReports(SPServerID, SqlInstance, DBName, FileName,
							startDate, endDate, UTCOffset, interval);

						return ret;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSQLInstanceDBFilesForServerInstanceDBFile_ForReports", e);
					// Throw it back to the caller
					throw;
				}
			}
		}


		public SPDriveSummary GetSPDriveSummary(int SPServerID, String DriveFilter)
		{
			return GetSPDriveSummary(SPServerID, DriveFilter, DateTime.UtcNow);
		}

		public SPDriveSummary GetSPDriveSummary(int SPServerID, String DriveFilter, DateTime AsOfUTC)
		{
			SPDriveSummary ret = null;

			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						// A trailing backslash is dropped so "C:\" and "C:" query the same
						// instance; an empty DriveFilter stays empty, and a null one throws here
						// and is logged and rethrown.
						if (DriveFilter.EndsWith("\\"))
							DriveFilter = DriveFilter.Substring(0, DriveFilter.Length - 1);
						
						ret = new SPDriveSummary();
						ret.SPServerID = SPServerID;

						// The stored filter is lowercased and gets a trailing "%" for the file
						// path match, e.g. "C:\" becomes "c:%"; the WMI queries below still use
						// the trimmed filter without "%" and in its original case.
						ret.DriveFilter = DriveFilter.ToLower();

						// The "%" test is made on the trimmed filter, so a filter already ending
						// in "%" is not given a second one.
						if (!DriveFilter.EndsWith("%"))
							ret.DriveFilter = ret.DriveFilter + "%";

						List<DynamicCounter> DiskSize = RepositoryHelper.GetSPOSWMIStats_bySPServerID_Metric_Instance_AsOfUTC(SPServerID, 31043, DriveFilter, AsOfUTC);
						List<DynamicCounter> DiskFreeSpace = RepositoryHelper.GetSPOSWMIStats_bySPServerID_Metric_Instance_AsOfUTC(SPServerID, 31044, DriveFilter, AsOfUTC);
						
						// With no sample at or before AsOfUTC, the total size and free space keep
						// their defaults instead of failing; Cooked is cast to long, so any
						// fractional part is truncated.
						if (DiskSize.Count != 0)
							ret.DriveTotalSize = (long)DiskSize[0].Cooked;
						if (DiskFreeSpace.Count != 0)
							ret.DriveFreeSpace = (long)DiskFreeSpace[0].Cooked;

						// Now find out SQL DB files sizes on that drive, and how much SP is using etc
						List<SPSQLInstanceDBFile> dbFiles = RepositoryHelper.GetSPSQLInstanceDBFile_bySPServerID_FilePathFilter(SPServerID, ret.DriveFilter, AsOfUTC);

						// Each file counts once, into one of four totals, split first by
						// SharePoint against system and then by data against log; any file not
						// used as data lands in the log totals.
						foreach (SPSQLInstanceDBFile f in dbFiles)
						{
							// Keeping these separate now
							if (f.isSharePoint)
							{
								if (f.UsedAsData)
									ret.SPDataFilesSizeTotal += (long)f.Size;
								else ret.SPLogFilesSizeTotal += (long)f.Size;
							}
							else
							{
								if (f.UsedAsData)
									ret.SystemDataFilesSizeTotal += (long)f.Size;
								else ret.SystemLogFilesSizeTotal += (long)f.Size;

							}
						}
						return ret;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPDriveSummary", e);
					// Throw it back to the caller
					throw;
				}
			}
		}




		#endregion
		#region SPMonitoredPageOverview and partial parts section

		public SPPageOverview GetPageOverview(int SPMonitoredPageID)
		{
			return GetPageOverview(SPMonitoredPageID, DateTime.UtcNow);
		}

		public SPPageOverview GetPageOverview(int SPMonitoredPageID, DateTime AsOfUTC)
		{
			SPPageOverview ret = null;

			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					// Now do the work

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						ret = new SPPageOverview();

						ret.page = RepositoryHelper.GetSPMonitoredPage_byID(SPMonitoredPageID);
						// An unknown page id ends the call with an exception, which the catch
						// below logs and rethrows.
						if (ret.page == null)
							throw new Exception("Page not found.");
						ret.page.monitoredServers = RepositoryHelper.GetMonitoredServers_forPage(SPMonitoredPageID);

						ret.currentAlerts = RepositoryHelper.GetCurrentAsOfSPAlerts_byPage(SPMonitoredPageID, AsOfUTC);
						ret.pageStatusRollup = new SPPageStatusRollup();
						// The page rollup is built from the page's current alerts before any per
						// server state is set, and it is independent of the server list built
						// below.
						ret.pageStatusRollup.DoRollupFromPageCurrentAlerts(ret.currentAlerts);

						ret.serversForPage = RepositoryHelper.GetSPPageStatistics_CurrentAsOfbyPageID(SPMonitoredPageID, AsOfUTC);
						
						// Overwrite list of servers if not running/active, use monitored list
						if (ret.serversForPage.Count == 0)
						{
							// Not active, but get last found
							ret.serversForPage = RepositoryHelper.GetSPPageDetailStats_CurrentAsOfbyPageID(SPMonitoredPageID, AsOfUTC);
							
							// This is the last fallback: with neither page statistics nor detail
							// stats, the configured server pool is listed with no capture, so
							// those entries have a null capture and no load time.
							if (ret.serversForPage.Count == 0)
							{
								List<SPMonitoredServer> ServerPool = null;
								
								// No Page statistics for the selected rows, get targeted list
								if (ret.page.MonitorAllWFEs)
									ServerPool = RepositoryHelper.GetSPMonitoredServers_WFEbyPageID(ret.page.SPMonitoredPageID);
								else
									ServerPool = RepositoryHelper.GetSPMonitoredServers_activeForPage(ret.page.SPMonitoredPageID);


								foreach (SPMonitoredServer s in ServerPool)
								{
									SPServerPageOverview spo = new SPServerPageOverview();
									spo.server = s;
									ret.serversForPage.Add(spo);
								}
							}
						}
						else
						{
							// If its not across all WFEs and only targeted single URL, then we want to see what stats are present, even if the server is not polling
							if (ret.page.OnlyUseURLServer)
							{
								// Search for Details-Only Monitoring as this matches what we want
								List<SPServerPageOverview> serverPageIgnoreSchedule = RepositoryHelper.GetSPPageDetailStats_CurrentAsOfbyPageID(SPMonitoredPageID, AsOfUTC);

								// Detail-only captures are merged in by server id so that no
								// server appears twice; servers already present keep their main
								// table row, which holds the trusted last loaded and status
								// values.
								foreach (SPServerPageOverview spo in serverPageIgnoreSchedule)
								{
									bool alreadyIncluded = false;

									foreach (SPServerPageOverview spoInclude in ret.serversForPage)
									{
										if (spoInclude.server.SPServerID == spo.server.SPServerID)
										{
											alreadyIncluded = true;
											break;
										}
									}

									if (!alreadyIncluded)
										ret.serversForPage.Add(spo);
								}
							}
							
						}

						
						// Note: things like last loaded, status etc are only properly taken from the MAIN table!!!  As PageDetailStats has more records per load
						foreach (SPServerPageOverview spo in ret.serversForPage)
						{
							// Database is UTC time already
							if (spo.capture != null)
								if (spo.capture.UTCCollectionDateTime > ret.mostRecentPageLoad)
									ret.mostRecentPageLoad = spo.capture.UTCCollectionDateTime;

							// Get Status for each of the monitored servers
							// Need to analyse current alerts before reading the Monitored Page Servers stats
							// as its sort of a second level rollup

							List<SPAlert> serverAlerts = RepositoryHelper.GetCurrentAsOfSPAlerts_byServer(spo.server.SPServerID, AsOfUTC);
							// Server status comes from every current alert on the server, not just
							// this page's, so a server can show a problem that is unrelated to
							// this page.
							spo.statusRollup = new SPServerMainStatus();
							spo.statusRollup.SetStatusFromAlerts(serverAlerts);

							// Because we are looking at DB row alerts and not this page, we gotta decide ourselves
							if (spo.server.Active)
							{
								if (ret.page.MonitorAllWFEs)
								{
									spo.loadTimeState = CoreGlobals.MonitoredStateFlags.OK;
									spo.loadAvailabilityState = CoreGlobals.MonitoredStateFlags.OK;
									spo.loadDetailsAvailabilityState = CoreGlobals.MonitoredStateFlags.OK;
								}
								else
								{
									if (ret.page.OnlyUseURLServer)
									{
										spo.loadTimeState = CoreGlobals.MonitoredStateFlags.OK;
										spo.loadAvailabilityState = CoreGlobals.MonitoredStateFlags.OK;
										spo.loadDetailsAvailabilityState = CoreGlobals.MonitoredStateFlags.OK;
									}
									else
									{
										// The loop stops at the first active activation row that
										// matches this server; a matching row that is inactive
										// leaves the defaults unchanged.
										foreach (SPServerPageActivation serverPage in ret.page.monitoredServers)
										{
											if (serverPage.SPServerID == spo.server.SPServerID)
											{
												if (serverPage.Active)
												{
													spo.loadTimeState = CoreGlobals.MonitoredStateFlags.OK;
													spo.loadAvailabilityState = CoreGlobals.MonitoredStateFlags.OK;
													spo.loadDetailsAvailabilityState = CoreGlobals.MonitoredStateFlags.OK;
													break;
												}
											}
										}
									}
								}
							}

							// The control counts are written into spo by the call itself rather
							// than returned.
							RepositoryHelper.GetControlCounts_bySPServerIDPageID(spo.server.SPServerID, SPMonitoredPageID, AsOfUTC, spo);

							// Now attempt to read the most critical alerts and set indicators
							foreach (SPAlert a in serverAlerts)
							{
								// Check the page load active
								if (a.Active && (a.SPMonitoredPageID == SPMonitoredPageID) && a.Metric == 31013)
								{
									spo.loadTimeState = a.Severity;
								}

								// Check the page loads active
								if (a.Active && (a.SPMonitoredPageID == SPMonitoredPageID) && a.Metric == 31014)
								{
									spo.loadAvailabilityState = a.Severity;
								}

								if (a.Active)
								{
									// Availability of details
									if (a.Severity == CoreGlobals.MonitoredStateFlags.Warning || a.Severity == CoreGlobals.MonitoredStateFlags.Critical)
									{
										if (a.SPMonitoredPageID == SPMonitoredPageID)
										{
											switch (a.Metric)
											{
												case 31019:
												case 31020:
												case 31022:
												case 31021:
													spo.loadDetailsAvailabilityState = a.Severity;
													break;
												default:
													break;
											}
										}
									}
								}
							}
							// Check summary details to see if last data capture was successful
							// There are other status parts of this matching query, but we are coupled to just 1 row
							// and there could be multiple alerts logged later
							List<SPPageDetailStats> status = RepositoryHelper.GetSPPageDetailStatsAsOf_bySPServerIDPageID_wMax(spo.server.SPServerID, SPMonitoredPageID, 1, AsOfUTC);

							// DateTime.MinValue marks a page that has had no component analysis.
							if (status.Count == 0)
								spo.lastComponentAnalysisTime = DateTime.MinValue;
							else
								spo.lastComponentAnalysisTime = status[0].UTCCollectionDateTime;

							// This runs only when no alert raised the details state, so an alert
							// severity is never downgraded by the capture result. An OK state
							// turns into None when there is no capture, and into Critical when the
							// last capture failed.
							if (spo.loadDetailsAvailabilityState == CoreGlobals.MonitoredStateFlags.OK)
							{
								if (status.Count == 0)
								{
									// No data found, so no page status given
									spo.loadDetailsAvailabilityState = CoreGlobals.MonitoredStateFlags.None;
								}
								else
								{
									if (!status[0].PageLoadSucceeded)
									{
										spo.loadDetailsAvailabilityState = CoreGlobals.MonitoredStateFlags.Critical;
									}
								}
							}
						}


						return ret;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetFarmPagesOverview", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		#endregion
		#region SPMonitoredServer Properties Section

		public SPServerMainStatus GetServerMainStatus(int SPServerID)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					// Call GetCurrentSPAlerts_byServer through the RepositoryHelper
					//
					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						// Unlike the page overview, this reads the current alerts with no AsOf
						// time.
						List<SPAlert> serverAlerts = RepositoryHelper.GetCurrentSPAlerts_byServer(SPServerID);


						SPServerMainStatus status = new SPServerMainStatus();

						status.SetStatusFromAlerts(serverAlerts);

						return status;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetOSStatsForServer", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		#endregion
		#region Content Graphs via new table SPContentDatabases

		public List<SPWebApplication> GetWebAppsForFarm(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						List<SPWebApplication> webApps = RepositoryHelper.GetSPWebApplications(SPFarmID);

						// Remove the default web app and check the content summary stats of the others
						for (int i = 0; i < webApps.Count; i++)
						{
							SPWebApplication webApp = webApps[i];
							if (webApp.WebAppName.CompareTo("Default Web Application") == 0)
							{
								webApps.RemoveAt(i);
								i--;
							}
							else
							{
								webApp.CheckContentSummaryStats();
							}
						}

						return webApps;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetWebAppsForFarm", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		public List<SPWebApplication> GetWebAppsForFarm(int SPFarmID, DateTime AsOfUTC)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						List<SPWebApplication> webApps = RepositoryHelper.GetSPWebApplications_AsOfUTC(SPFarmID, AsOfUTC);

						// Remove the default web app and check the content summary stats of the others
						for (int i = 0; i < webApps.Count; i++)
						{
							SPWebApplication webApp = webApps[i];
							if (webApp.WebAppName.CompareTo("Default Web Application") == 0)
							{
								webApps.RemoveAt(i);
								i--;
							}
							else
							{
								webApp.CheckContentSummaryStats();
							}
						}

						return webApps;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetWebAppsForFarm", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		public SPWebAppsGraphs GetSPWebAppsGraphs(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPWebAppsGraphs wags = new SPWebAppsGraphs();

						// Host level monitoring of this farm
						wags.farmStats = RepositoryHelper.GetSPFarmStats_bySPFarmID_wMax(SPFarmID, 60);

						// Webapps within that farm
						wags.farmWebApps = RepositoryHelper.GetSPWebApplications(SPFarmID);
						// Remove the default web app and check the content summary stats of the others
						for (int i = 0; i < wags.farmWebApps.Count; i++)
						{
							SPWebApplication webApp = wags.farmWebApps[i];
							if (webApp.WebAppName.CompareTo("Default Web Application") == 0)
							{
								wags.farmWebApps.RemoveAt(i);
								i--;
							}
							else
							{
								webApp.CheckContentSummaryStats();
							}
						}

						wags.largestList = RepositoryHelper.GetSPWebApplications_Largest_byFarm(SPFarmID, 50);
						wags.fastestGrowingList = RepositoryHelper.GetSPWebApplications_FastestGrowing_byFarm(SPFarmID, 50);

						return wags;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetWebAppsGraphs", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		public SPWebApplication GetSPWebApplication(String WebAppID)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPWebApplication webApp = RepositoryHelper.GetSPWebApplication(WebAppID);
						// A web application id that is not found would fail at this call and be
						// logged and rethrown.
						webApp.CheckContentSummaryStats();

						return webApp;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPWebApplication", e);
					// Throw it back to the caller
					throw;
				}
			}
		}


		public SPSiteCollection GetSPSiteCollection(int SCID)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPSiteCollection siteCollection = RepositoryHelper.GetSPSiteCollection(SCID);
						siteCollection.CheckContentSummaryStats();

						return siteCollection;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPSiteCollection", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		public SPSiteCollectionsGraphs GetSPSiteCollectionsGraphs(int SPFarmID, String WebAppID)
		{
			using (logX.DebugCall())
			{
				try
				{
					// Make sure ok to run now, get info about user/account
					CheckServerStateAndUserAccess();

					using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPSiteCollectionsGraphs scgs = new SPSiteCollectionsGraphs();

						// A null WebAppID means the whole farm, and SPFarmID is then used for
						// every query; when WebAppID is given, SPFarmID is ignored.
						if (WebAppID != null)
						{
							// This is for a specific web application

							scgs.webAppStats = RepositoryHelper.GetSPWebAppStats_byWebAppID_wMax(WebAppID, 60);
							
							scgs.farmSiteCollections = RepositoryHelper.GetSPSiteCollections(WebAppID);
							foreach (SPSiteCollection scSC in scgs.farmSiteCollections)
							{
								scSC.CheckContentSummaryStats();
							}

							scgs.largestList = RepositoryHelper.GetSPSiteCollections_Largest_byWebApp(WebAppID, 50);
							scgs.fastestGrowingList = RepositoryHelper.GetSPSiteCollections_FastestGrowing_byWebApp(WebAppID, 50);
						}
						else
						{
							scgs.webAppStats = RepositoryHelper.GetSPWebAppStats_bySPFarmID_wMax(SPFarmID, 60);
							scgs.farmSiteCollections = RepositoryHelper.GetSPSiteCollections_byFarm(SPFarmID);
							foreach (SPSiteCollection scSC in scgs.farmSiteCollections)
							{
								scSC.CheckContentSummaryStats();
							}

							scgs.largestList = RepositoryHelper.GetSPSiteCollections_Largest_byFarm(SPFarmID, 50);
							scgs.fastestGrowingList = RepositoryHelper.GetSPSiteCollections_FastestGrowing_byFarm(SPFarmID, 50);
						}

						return scgs;
					}
				}
				catch (Exception e)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetWebAppsGraphs", e);
					// Throw it back to the caller
					throw;
				}
			}
		}

		#endregion

	}
}

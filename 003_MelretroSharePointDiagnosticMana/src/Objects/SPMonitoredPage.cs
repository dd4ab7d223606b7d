/*
 * Three serializable data objects (a monitored page, a point-in-time site statistics snapshot, and
 * a site) move between SQL rows and public fields. Each class's ReadDataReader builds an object
 * from the reader's current row, and its LogLoadInsertParms fills stored-procedure parameters by
 * matching parameter names to fields. SPMonitoredPage also validates its settings, writes
 * "disabled" alerts, links itself to a web application, site collection and site (creating
 * placeholder records where none exist), and rewrites its server activations. SPSite can
 * soft-delete itself by deleting its lists, writing a zeroed statistics row, clearing its alerts
 * and saving the deleted flag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BBS.TracerX;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	/// <summary>
	/// A page checked for load time and component analysis; new instances start active, with
	/// load-time checks on and both scheduling groups at 2.
	/// </summary>
	[Serializable]
	public class SPMonitoredPage : SPDataObject
	{
		public int SPSiteID;
		public int SPMonitoredPageID;
		public string PageURL;
		public string PageTitle;
		public bool DoLoadTime = true;
		public bool DoComponentLoadTime;
		public bool Active = true;

		public bool MonitorAllWFEs = true;
		/// <summary>
		/// VerifyMembers accepts only 1, 2 or 3 for this and ComponentAnalysisSchedulingGroup.
		/// </summary>
		public int PageLoadSchedulingGroup = 2;
		public int ComponentAnalysisSchedulingGroup = 2;
		/// <summary>
		/// When set, VerifyMembers and SetupServers force MonitorAllWFEs off and SetupServers
		/// activates the page on one server, the one whose name matches the URL host.
		/// </summary>
		public bool OnlyUseURLServer;
		/// <summary>
		/// Filled only by the OnlyUseURLServer branch of SetupServers; otherwise it keeps whatever
		/// was assigned before.
		/// </summary>
		public List<SPServerPageActivation> monitoredServers;

		public SPMetricRollup pageStatus;
		public SPMetricRollup pageDetailStatus;
		/// <summary>
		/// CreateAlert and FindAlertOutliers read this server's SPServerID and ServerName, so it
		/// must be assigned before either is called.
		/// </summary>
		public SPMonitoredServer alertServer; // Server that the latest alert was for.


		/// <summary>
		/// Non-nullable columns are cast directly, so a DBNull in any of them throws
		/// InvalidCastException; only PageTitle is read through the nullable helper.
		/// </summary>
		public new static SPMonitoredPage ReadDataReader(SqlDataReader dataReader)
		{
			SPMonitoredPage page = new SPMonitoredPage();

			page.SPMonitoredPageID = (int)dataReader["SPMonitoredPageID"];
			page.SPSiteID = (int)dataReader["SPSiteID"];
			page.PageURL = (string)dataReader["PageURL"];
			// PageURL is passed as the fallback, so a null title becomes the URL and still passes
			// the title check in VerifyMembers.
			page.PageTitle = getNullableString(dataReader, "PageTitle", page.PageURL);
			page.DoLoadTime = (bool)dataReader["DoLoadTime"];
			page.DoComponentLoadTime = (bool)dataReader["DoComponentLoadTime"];
			page.Active = (bool)dataReader["Active"];
			page.MonitorAllWFEs = (bool)dataReader["MonitorAllWFEs"];
			page.PageLoadSchedulingGroup = (int)dataReader["PageLoadSchedulingGroup"];
			page.ComponentAnalysisSchedulingGroup = (int)dataReader["ComponentAnalysisSchedulingGroup"];
			page.OnlyUseURLServer = (bool)dataReader["OnlyUseURLServer"];
			return page;
		}


		/// <summary>
		/// Each parameter is matched by name to a field; unknown names are logged at Info level and
		/// get null if nullable, otherwise an empty string. Every parameter's final value is logged
		/// at Debug level.
		/// </summary>
		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			foreach (SqlParameter p in parameters)
			{
				switch (p.ParameterName)
				{
					case "@SPMonitoredPageID":
						p.Value = SPMonitoredPageID;
						break;
					case "@SPSiteID":
						p.Value = SPSiteID;
						break;
					case "@PageURL":
						p.Value = PageURL;
						break;
					case "@PageTitle":
						p.Value = PageTitle;
						break;
					case "@DoLoadTime":
						p.Value = DoLoadTime;
						break;
					case "@DoComponentLoadTime":
						p.Value = DoComponentLoadTime;
						break;
					case "@Active":
						p.Value = Active;
						break;
					case "@MonitorAllWFEs":
						p.Value = MonitorAllWFEs;
						break;
					case "@PageLoadSchedulingGroup":
						p.Value = PageLoadSchedulingGroup;
						break;
					case "@ComponentAnalysisSchedulingGroup":
						p.Value = ComponentAnalysisSchedulingGroup;
						break;
					case "@OnlyUseURLServer":
						p.Value = OnlyUseURLServer;
						break;

					default:
						logX.Info("Unknown SQLInput Parameter Name: " + p.ParameterName);
						if (p.IsNullable)
							p.Value = null;
						else
							p.Value = "";
						break;
					// ReSharper disable once RedundantCaseLabel
					case "@RETURN_VALUE":
						break;
				}
				logX.DebugFormat("{0} = {1}", p.ParameterName, p.Value);
			}
		}

		/// <summary>
		/// Throws a plain Exception on the first rule that fails, and also changes MonitorAllWFEs
		/// as a side effect. For example, a PageLoadSchedulingGroup of 4 gives "Invalid Scheduling
		/// group setting: 4".
		/// </summary>
		public override void VerifyMembers()
		{
			if (String.IsNullOrEmpty(PageURL))
				throw new Exception("Missing PageURL");

			if (String.IsNullOrEmpty(PageTitle))
				throw new Exception("Missing Page Title");

			if (PageLoadSchedulingGroup != 1 &&
			    PageLoadSchedulingGroup != 2 &&
			    PageLoadSchedulingGroup != 3)
				throw new Exception("Invalid Scheduling group setting: " + PageLoadSchedulingGroup);

			if (ComponentAnalysisSchedulingGroup != 1 &&
			    ComponentAnalysisSchedulingGroup != 2 &&
			    ComponentAnalysisSchedulingGroup != 3)
				throw new Exception("Invalid Component Analysis Scheduling group setting: " + ComponentAnalysisSchedulingGroup);

			// Keeps the two server-selection flags consistent, because a page bound to its URL
			// server cannot also be monitored on all WFEs.
			if (OnlyUseURLServer)
				MonitorAllWFEs = false;
		}


		/// <summary>
		/// Shortcut for a manual disable with the generated reason text; no metric in the chosen
		/// group is skipped.
		/// </summary>
		public void CreateDisabledAlerts()
		{
			CreateDisabledAlerts(null, true);
		}

		/// <summary>
		/// Does nothing when the page is active and both analyses are on. Otherwise it picks one
		/// metric group, and for each metric in it writes one disabled alert per server monitoring
		/// the page. When manualDisable is false, five listed metrics get no alert.
		/// </summary>
		public void CreateDisabledAlerts(string pageDisabledTextOverride, bool manualDisable)
		{
			if (!Active || !DoLoadTime || !DoComponentLoadTime)
			{
				var servers = RepositoryHelper.GetSPMonitoredServers_byPageID(SPMonitoredPageID);
				SPMetricRollup setMetrics = null;
				// One SPAlert instance is reused and mutated for every metric and server pair, so
				// each AddSPAlert_setDisabled call receives the same object with updated fields.
				var alert = new SPAlert();
				var why = "this page";

				// An inactive page takes precedence over the two flags, and both analyses off also
				// selects the overall group. For example, with Active and DoComponentLoadTime true
				// and DoLoadTime false, the branch chosen is PageMetricGroup with "Page Load has
				// been disabled for page 'Home'".
				if (!Active)
				{
					setMetrics = SPMetricRollup.PageOverallMetricGroup();
					why = $"monitoring of page '{PageTitle}' has been disabled";
				}
				else if (!DoLoadTime && !DoComponentLoadTime)
				{
					setMetrics = SPMetricRollup.PageOverallMetricGroup();
					why = $"Page Load and Component Analysis have been disabled for page '{PageTitle}'";
				}
				else if (!DoLoadTime)
				{
					setMetrics = SPMetricRollup.PageMetricGroup();
					why = $"Page Load has been disabled for page '{PageTitle}'";
				}
				else
				{
					setMetrics = SPMetricRollup.PageDetailsMetricGroup();
					why = $"Component Analysis has been disabled for page '{PageTitle}'";
				}

				// An override replaces the generated reason completely, including the page title.
				if (pageDisabledTextOverride != null)
					why = pageDisabledTextOverride;

				alert.UTCOccurrenceDateTime = DateTime.UtcNow;
				alert.SPMonitoredPageID = SPMonitoredPageID;
				// The timestamp and the zero value are set once and shared by every alert written
				// in the loops below.
				alert.Value = 0;

				foreach (var m in setMetrics.Metrics)
				{
					alert.Metric = m.Metric;
					// Unless the disable is manual, these five metric numbers are passed over
					// without a disabled alert.
					if (manualDisable || (alert.Metric != 31014 &&
					                      alert.Metric != 31019 &&
					                      alert.Metric != 31020 &&
					                      alert.Metric != 31021 &&
					                      alert.Metric != 31022))
					{
						foreach (var server in servers)
						{
							alert.SPServerID = server.SPServerID;
							alert.SPFarmID = server.SPFarmID;
							alert.Heading = m.Name;
							// For example: "Monitoring of this metric has been disabled because
							// Page Load has been disabled for page 'Home'."
							alert.Message = $"Monitoring of this metric has been disabled because {why}.";
							RepositoryHelper.AddSPAlert_setDisabled(alert);
						}
					}
				}
			}
		}


		/// <summary>
		/// Resolves the chain web application, then site collection, then site within the farm for
		/// PageURL, creating a placeholder at any level that is empty. It then stores the site's ID
		/// in SPSiteID. UriBuilder throws on a URL it cannot parse.
		/// </summary>
		public void CreateWebAppSiteParents(int SPFarmID)
		{
			// UriBuilder supplies the Port, which is the scheme's default (such as 80 for http)
			// when the URL names none, and the Path used for matching below.
			var pageUri = new UriBuilder(PageURL);

			var webapps = RepositoryHelper.GetSPWebApplications(SPFarmID);
			SPWebApplication webapp = null;
			// With no web applications in the farm, one is created with a fresh GUID as its ID, so
			// the later lookups have a parent.
			if (webapps.Count == 0)
			{
				webapp = new SPWebApplication();
				webapp.WebAppID = Guid.NewGuid().ToString();
				webapp.SPFarmID = SPFarmID;
				webapp.WebAppName = "Default Web Application";
				RepositoryHelper.AddSPWebApplication(webapp);
			}
			else
			{
				// The first web application whose port equals the page's port wins; if none
				// matches, the first in the list is used.
				foreach (var testWebApp in webapps)
				{
					// Match on port.
					if (testWebApp.Port == pageUri.Port)
					{
						webapp = testWebApp;
						break;
					}
				}

				if (webapp == null)
				{
					webapp = webapps[0];
				}
			}

			// Only collections of the chosen web application are searched.
			var siteCollections = RepositoryHelper.GetSPSiteCollections(webapp.WebAppID);
			SPSiteCollection siteCollection = null;

			if (siteCollections.Count == 0)
			{
				// A placeholder collection rooted at "/" with "Dummy" database values, so any page
				// path matches it later.
				siteCollection = new SPSiteCollection();
				siteCollection.WebAppID = webapp.WebAppID;
				siteCollection.SiteCollectionGUID = Guid.NewGuid().ToString();
				siteCollection.URL = "/";
				siteCollection.DBName = "Dummy";
				siteCollection.DBGuid = "Dummy";
				RepositoryHelper.AddSPSiteCollection(siteCollection);
			}
			else
			{
				// Find the best match.
				var bestURLLength = 0;

				// Longest prefix wins, compared case-insensitively. For example, path
				// "/sites/hr/Pages/a.aspx" with collections "/" and "/sites/hr" matches both, and
				// "/sites/hr" is kept as the longer; with no match the first collection is used.
				foreach (var testSiteCollection in siteCollections)
				{
					if (pageUri.Path.StartsWith(testSiteCollection.URL, true, null))
						if (testSiteCollection.URL.Length > bestURLLength)
						{
							siteCollection = testSiteCollection;
							bestURLLength = testSiteCollection.URL.Length;
						}
				}

				if (siteCollection == null)
					siteCollection = siteCollections[0];
			}

			// No URL matching happens at site level: the first site of the collection is taken,
			// and a new site gets the page's full URL as SiteURL.
			var sites = RepositoryHelper.GetSPSites(siteCollection.SCID);
			SPSite site;
			if (sites.Count == 0)
			{
				site = new SPSite();
				site.WebAppID = webapp.WebAppID;
				site.SCID = siteCollection.SCID;
				site.SiteURL = PageURL;
				RepositoryHelper.AddSPSite(site);
			}
			else
			{
				site = sites[0];
			}

			// Only the in-memory field is set; the page record itself is not written here.
			SPSiteID = site.SPSiteID;
		}


		/// <summary>
		/// Rebuilds this page's server activations: every existing row is deleted, then rows are
		/// added only when MonitorAllWFEs is false. With OnlyUseURLServer set, specificServers is
		/// ignored and the URL-host server is used.
		/// </summary>
		public void SetupServers(List<int> specificServers)
		{
			if (OnlyUseURLServer)
			{
				MonitorAllWFEs = false;
				specificServers = null;

				var uri = new UriBuilder(PageURL);

				// Among servers linked to the page, only WFE hosts or URL servers are compared
				// with the URL host through Statics.HostsMatch; the first match wins.
				var servers = RepositoryHelper.GetSPMonitoredServers_byPageID(SPMonitoredPageID);
				bool match = false;
				SPMonitoredServer matchedServer = null;
				foreach (var server in servers)
				{
					if (server.UsedAsWFEHost || server.UsedAsURL)
					{
						if (Statics.HostsMatch(uri.Host, server.ServerName))
						{
							match = true;
							matchedServer = server;
							break;
						}
					}
				}

				if (match)
				{
					monitoredServers = new List<SPServerPageActivation>();
					monitoredServers.Add(new SPServerPageActivation(matchedServer.SPServerID, SPMonitoredPageID));
				}
				else
				{
					// No match.  Create a monitored server.
					var newServer = new SPMonitoredServer();
					// The farm is taken from the first linked server, so an empty server list
					// throws ArgumentOutOfRangeException here.
					newServer.SPFarmID = servers[0].SPFarmID;
					newServer.ServerName = uri.Host;
					newServer.UsedAsSQLHost = false;
					newServer.UsedAsWFEHost = false;
					newServer.UsedAsURL = true;
					RepositoryHelper.AddSPMonitoredServer(newServer); // This will set the ID.
					// Threshold records are created right after the insert, because that is when
					// SPServerID is known.
					GatherTopology.CreateInitialThresholdRecords(newServer.SPServerID);

					monitoredServers = new List<SPServerPageActivation>();
					monitoredServers.Add(new SPServerPageActivation(newServer.SPServerID, SPMonitoredPageID));
				}
			}

			// The delete runs in every case, so a page with MonitorAllWFEs true ends with no
			// activation rows at all.
			RepositoryHelper.DeleteSPServerPageActivation_forPage(SPMonitoredPageID);

			if (!MonitorAllWFEs)
			{
				if (specificServers != null)
				{
					foreach (var serverID in specificServers)
					{
						var spa = new SPServerPageActivation {SPMonitoredPageID = SPMonitoredPageID, SPServerID = serverID, Active = true};
						RepositoryHelper.AddSPServerPageActivation(spa);
					}
				}
				else
				{
					// Relies on monitoredServers having been built by the URL-server branch above.
					foreach (var spa in monitoredServers)
					{
						RepositoryHelper.AddSPServerPageActivation(spa);
					}
				}
			}
		}


		/// <summary>
		/// Delegates with a null error message, so only the metric comments can be appended.
		/// </summary>
		public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
		{
			return CreateAlert(SPFarmID, mt, Severity, value, null);
		}


		/// <summary>
		/// Adds the page and alertServer IDs to the base alert and formats heading and body from
		/// the metric's message templates. {0} is the server name, {1} is the formatted
		/// alert.Value, and {2} is PageURL. An error message and then the metric comments are each
		/// appended after a blank line.
		/// </summary>
		public SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value, string ErrorMessage)
		{
			SPAlert alert = base.CreateAlert(SPFarmID, mt, Severity, value);
			alert.SPMonitoredPageID = SPMonitoredPageID;
			alert.SPServerID = alertServer.SPServerID;

			var mm = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
			var metricInfo = MetricCache.Instance.FindMetricInfo(mt.Metric);
			alert.MetricName = metricInfo.Name;
			alert.Heading = String.Format(mm.HeaderTemplate, alertServer.ServerName, SPMetricInfo.GetFormattedValue(alert.Value, metricInfo.DisplayDecimalPlaces), PageURL);
			alert.Message = String.Format(mm.BodyTemplate, alertServer.ServerName, SPMetricInfo.GetFormattedValue(alert.Value, metricInfo.DisplayDecimalPlaces), PageURL);
			if (!String.IsNullOrEmpty(ErrorMessage))
				alert.Message = alert.Message + "\n\n" + ErrorMessage;
			if (!String.IsNullOrEmpty(metricInfo.Comments))
				alert.Message = alert.Message + "\n\n" + metricInfo.Comments;

			return alert;
		}


		/// <summary>
		/// Page-load metrics are checked against page statistics, and all others against page
		/// detail statistics. It returns true when any outlier lies within DelayMinutes for this
		/// server, page and threshold. The log treats the last item as earliest and the first as
		/// most recent, so the lists are read as newest first.
		/// </summary>
		public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
		{
			if (MetricCache.IsPageLoadMetric(mt.Metric))
			{
				var alerts = RepositoryHelper.GetSPAlerts_WaitingPeriod_Outliers_SPPageStatistics(alertServer.SPServerID, SPMonitoredPageID, mt.DelayMinutes, threshold, mt.Metric);
				if (alerts.Count != 0)
				{
					logX.VerboseFormat("Found outliers for our metric, instance, and threshold within our DelayMinutes ({0}) waiting period.  The earliest is ({1}) and the most recent is ({2}).", 
						mt.DelayMinutes, alerts[alerts.Count - 1].UTCCollectionDateTime, alerts[0].UTCCollectionDateTime);
					return true;
				}
			}
			else
			{
				var alerts = RepositoryHelper.GetSPAlerts_WaitingPeriod_Outliers_SPPageDetailStats(alertServer.SPServerID, SPMonitoredPageID, mt.DelayMinutes, threshold, mt.Metric);
				if (alerts.Count != 0)
				{
					logX.VerboseFormat("Found outliers for our metric, instance, and threshold within our DelayMinutes ({0}) waiting period.  The earliest is ({1}) and the most recent is ({2}).", 
						mt.DelayMinutes, alerts[alerts.Count - 1].UTCCollectionDateTime, alerts[0].UTCCollectionDateTime);
					return true;
				}
			}

			return false;
		}


	} // class SPMonitoredPage


	/// <summary>
	/// A snapshot of a site's list, library, file, document and version counts taken at
	/// UTCCollectionDateTime.
	/// </summary>
	[Serializable]
	public class SPSiteStatistic : SPDataObject
	{
		public int SPSiteID;
		public DateTime UTCCollectionDateTime = MinDateTime();
		public int ListCount;
		public int ListItemCount;
		public int LibraryCount;
		public int TotalFileCount;
		public int TotalFolderCount;
		public int TotalDocumentCount;
		public long TotalDocumentSize;
		public int TotalVersionCount;
		public long TotalVersionSize;
		public int GatherSiteDataErrorCount;


		/// <summary>
		/// The version count, version size and error count accept DBNull through the nullable
		/// helpers; all other columns are cast directly.
		/// </summary>
		public new static SPSiteStatistic ReadDataReader(SqlDataReader dataReader)
		{
			return new SPSiteStatistic
			{
				SPSiteID = (int) dataReader["SPSiteID"],
				UTCCollectionDateTime = (DateTime) dataReader["UTCCollectionDateTime"],
				ListCount = (int) dataReader["ListCount"],
				ListItemCount = (int) dataReader["ListItemCount"],
				LibraryCount = (int) dataReader["LibraryCount"],
				TotalFileCount = (int) dataReader["TotalFileCount"],
				TotalFolderCount = (int) dataReader["TotalFolderCount"],
				TotalDocumentCount = (int) dataReader["TotalDocumentCount"],
				TotalDocumentSize = (long) dataReader["TotalDocumentSize"],
				TotalVersionCount = getNullableInt(dataReader, "TotalVersionCount"),
				TotalVersionSize = getNullableInt64(dataReader, "TotalVersionSize"),
				GatherSiteDataErrorCount = getNullableInt(dataReader, "GatherSiteDataErrorCount")
			};
		}


		/// <summary>
		/// Same name-to-field filling as the page class, with unknown parameters logged and set to
		/// null or an empty string.
		/// </summary>
		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			foreach (SqlParameter p in parameters)
			{
				switch (p.ParameterName)
				{
					case "@SPSiteID":
						p.Value = SPSiteID;
						break;
					case "@UTCCollectionDateTime":
						p.Value = UTCCollectionDateTime;
						break;
					case "@ListCount":
						p.Value = ListCount;
						break;
					case "@ListItemCount":
						p.Value = ListItemCount;
						break;
					case "@LibraryCount":
						p.Value = LibraryCount;
						break;
					case "@TotalFileCount":
						p.Value = TotalFileCount;
						break;
					case "@TotalFolderCount":
						p.Value = TotalFolderCount;
						break;
					case "@TotalDocumentCount":
						p.Value = TotalDocumentCount;
						break;
					case "@TotalDocumentSize":
						p.Value = TotalDocumentSize;
						break;
					case "@TotalVersionCount":
						p.Value = TotalVersionCount;
						break;
					case "@TotalVersionSize":
						p.Value = TotalVersionSize;
						break;
					case "@GatherSiteDataErrorCount":
						p.Value = GatherSiteDataErrorCount;
						break;

					default:
						logX.Info("Unknown SQLInput Parameter Name: " + p.ParameterName);
						if (p.IsNullable)
							p.Value = null;
						else
							p.Value = "";
						break;
					// ReSharper disable once RedundantCaseLabel
					case "@RETURN_VALUE":
						break;
				}
				logX.DebugFormat("{0} = {1}", p.ParameterName, p.Value);
			}
		}


	} // class SPSiteStatistic


	/// <summary>
	/// A site with its identity, parent links, current content totals and soft-delete state;
	/// Size30DaysAgo and SizeGrowth are filled only by ReadDataReader2.
	/// </summary>
	[Serializable]
	public class SPSite : SPDataObject
	{
		public int SPSiteID;
		public string WebAppID = "";
		public string SiteURL = "/";
		public int SCID;
		public string Name = "";
		public string Title = "";
		public int ParentSPSiteID;
		public string SharePointSiteID = "";
		public DateTime CreatedUTC = MinDateTime();

		public int ListCount;
		public int ListItemCount;
		public int LibraryCount;
		public int TotalFileCount;
		public int TotalFolderCount;
		public int TotalDocumentCount;
		public long TotalDocumentSize;
		public int TotalVersionCount;
		public long TotalVersionSize;
		public bool IsDeleted;
		public DateTime DeletedWhen = MinDateTime();
		public long Size30DaysAgo;
		public double SizeGrowth;
		public int GatherSiteDataErrorCount;


		/// <summary>
		/// Many columns use nullable helpers with empty-string, MinDateTime or zero fallbacks;
		/// SPSiteID, WebAppID, SiteURL, SCID, ParentSPSiteID and IsDeleted are cast directly.
		/// </summary>
		public new static SPSite ReadDataReader(SqlDataReader dataReader)
		{
			return new SPSite
			{
				SPSiteID = (int) dataReader["SPSiteID"],
				WebAppID = (string) dataReader["WebAppID"],
				SiteURL = (string) dataReader["SiteURL"],
				SCID = (int) dataReader["SCID"],
				Name = getNullableString(dataReader, "Name", ""),
				Title = getNullableString(dataReader, "Title", ""),
				ParentSPSiteID = (int) dataReader["ParentSPSiteID"],
				SharePointSiteID = getNullableString(dataReader, "SharePointSiteID", ""),
				CreatedUTC = getNullableDateTime(dataReader, "CreatedUTC", MinDateTime()),
				ListCount = getNullableInt(dataReader, "ListCount"),
				ListItemCount = getNullableInt(dataReader, "ListItemCount"),
				LibraryCount = getNullableInt(dataReader, "LibraryCount"),
				TotalFileCount = getNullableInt(dataReader, "TotalFileCount"),
				TotalFolderCount = getNullableInt(dataReader, "TotalFolderCount"),
				TotalDocumentCount = getNullableInt(dataReader, "TotalDocumentCount"),
				TotalDocumentSize = getNullableInt64(dataReader, "TotalDocumentSize"),
				TotalVersionCount = getNullableInt(dataReader, "TotalVersionCount"),
				TotalVersionSize = getNullableInt64(dataReader, "TotalVersionSize"),
				IsDeleted = (bool) dataReader["IsDeleted"],
				DeletedWhen = getNullableDateTime(dataReader, "DeletedWhen", MinDateTime()),
				GatherSiteDataErrorCount = getNullableInt(dataReader, "GatherSiteDataErrorCount")
			};
		}


		/// <summary>
		/// Used for result sets that also carry Size30DaysAgo and SizeGrowth. SizeGrowth arrives as
		/// decimal and becomes a double, with null or negative values set to 0; for example, -3.5
		/// becomes 0.
		/// </summary>
		public static SPSite ReadDataReader2(SqlDataReader dataReader)
		{
			// Resolves to SPSite's own static ReadDataReader, which hides the base one.
			SPSite site = ReadDataReader(dataReader);
			site.Size30DaysAgo = (long) dataReader["Size30DaysAgo"];
			if (dataReader.IsDBNull(dataReader.GetOrdinal("SizeGrowth")))
				site.SizeGrowth = 0;
			else
				site.SizeGrowth = (double) (decimal) dataReader["SizeGrowth"];
			if (site.SizeGrowth < 0)
				site.SizeGrowth = 0;
			return site;
		}


		/// <summary>
		/// Same name-to-field filling as the other classes, covering the deleted flag and deletion
		/// time as well.
		/// </summary>
		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			foreach (SqlParameter p in parameters)
			{
				switch (p.ParameterName)
				{
					case "@SPSiteID":
						p.Value = SPSiteID;
						break;
					case "@WebAppID":
						p.Value = WebAppID;
						break;
					case "@SiteURL":
						p.Value = SiteURL;
						break;
					case "@SCID":
						p.Value = SCID;
						break;
					case "@Name":
						p.Value = Name;
						break;
					case "@Title":
						p.Value = Title;
						break;
					case "@ParentSPSiteID":
						p.Value = ParentSPSiteID;
						break;
					case "@SharePointSiteID":
						p.Value = SharePointSiteID;
						break;
					case "@CreatedUTC":
						p.Value = CreatedUTC;
						break;
					case "@ListCount":
						p.Value = ListCount;
						break;
					case "@ListItemCount":
						p.Value = ListItemCount;
						break;
					case "@LibraryCount":
						p.Value = LibraryCount;
						break;
					case "@TotalFileCount":
						p.Value = TotalFileCount;
						break;
					case "@TotalFolderCount":
						p.Value = TotalFolderCount;
						break;
					case "@TotalDocumentCount":
						p.Value = TotalDocumentCount;
						break;
					case "@TotalDocumentSize":
						p.Value = TotalDocumentSize;
						break;
					case "@TotalVersionCount":
						p.Value = TotalVersionCount;
						break;
					case "@TotalVersionSize":
						p.Value = TotalVersionSize;
						break;
					case "@IsDeleted":
						p.Value = IsDeleted;
						break;
					case "@DeletedWhen":
						p.Value = DeletedWhen;
						break;
					case "@GatherSiteDataErrorCount":
						p.Value = GatherSiteDataErrorCount;
						break;

					default:
						logX.Info("Unknown SQLInput Parameter Name: " + p.ParameterName);
						if (p.IsNullable)
							p.Value = null;
						else
							p.Value = "";
						break;
					// ReSharper disable once RedundantCaseLabel
					case "@RETURN_VALUE":
						break;
				}
				logX.DebugFormat("{0} = {1}", p.ParameterName, p.Value);
			}
		}


		/// <summary>
		/// Soft-deletes in order: each list is deleted, then an all-zero statistics row dated now
		/// is written, then the site's alerts are cleared. Finally the site is flagged deleted and
		/// written back through AddSPSite, so the record remains with IsDeleted set.
		/// </summary>
		public void DeleteThisSite()
		{
			var lists = RepositoryHelper.GetSPLists(SPSiteID);
			foreach (var list in lists)
			{
				list.DeleteThisList();
			}

			var ss = new SPSiteStatistic();
			ss.SPSiteID = SPSiteID;
			ss.UTCCollectionDateTime = DateTime.UtcNow;
			ss.LibraryCount = 0;
			ss.ListCount = 0;
			ss.ListItemCount = 0;
			ss.TotalDocumentCount = 0;
			ss.TotalDocumentSize = 0;
			ss.TotalVersionCount = 0;
			ss.TotalVersionSize = 0;
			ss.TotalFileCount = 0;
			ss.TotalFolderCount = 0;
			ss.GatherSiteDataErrorCount = 0;
			RepositoryHelper.InsertSiteStatistic(ss);

			RepositoryHelper.ClearSPSiteAlerts(SPSiteID);

			IsDeleted = true;
			DeletedWhen = DateTime.UtcNow;
			RepositoryHelper.AddSPSite(this);
		}


		/// <summary>
		/// Sets site, collection and web application identifiers, and uses the site Name as the
		/// alert instance. Templates are picked by severity and metric type through
		/// UpdateMessageTemplate, with {0} the name, {1} the formatted value and {2} SiteURL.
		/// </summary>
		public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
		{
			SPAlert alert = base.CreateAlert(SPFarmID, mt, Severity, value);
			alert.Instance = Name;
			alert.WebAppID = WebAppID;
			alert.SCID = SCID;
			alert.SPSiteID = SPSiteID;

			var mm = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
			var metricInfo = MetricCache.Instance.FindMetricInfo(mt.Metric);
			alert.MetricName = metricInfo.Name;

			string head, body;
			mm.UpdateMessageTemplate(Severity, metricInfo.Type, out head, out body);
			alert.Heading = String.Format(head, Name, SPMetricInfo.GetFormattedValue(alert.Value, metricInfo.DisplayDecimalPlaces), SiteURL);
			alert.Message = String.Format(body, Name, SPMetricInfo.GetFormattedValue(alert.Value, metricInfo.DisplayDecimalPlaces), SiteURL);
			if (!String.IsNullOrEmpty(metricInfo.Comments))
				alert.Message = alert.Message + "\n\n" + metricInfo.Comments;

			return alert;
		}


		/// <summary>
		/// Sites always report no outliers, with no repository lookup.
		/// </summary>
		public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
		{
			return false;
		}

	} // class SPSite



} // namespace

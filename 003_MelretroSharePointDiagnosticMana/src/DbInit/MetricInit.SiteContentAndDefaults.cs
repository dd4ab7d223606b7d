/*
 * Registers a set of content-summary metric definitions, seeds default repository settings and
 * default alert responses, and creates per-target thresholds from stored metric metadata. Each
 * Init_Metric method builds an SPMetricInfo, ties it to a group, and adds a message template and a
 * metadata row, all keyed by the same metric id. RollOutNewMetrics then reads back every metadata
 * row and copies its default levels and flags into threshold rows for servers, monitored pages or
 * farms, depending on how MetricCache classifies the metric. The settings and alert-response
 * methods only add data when it is absent, so values already stored are kept.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{
		/// <summary>
		/// Shared by every MetricInit instance; RollOutNewMetrics uses it to trace its own call.
		/// </summary>
		private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit");

		protected void Init_Metric_ContentSummary_CDB_SiteCountIsCritical()
		{
			// Content DB site count
			SPMetricInfo mi = new SPMetricInfo();
			// Metric ids in this file run from 31235 to 31242, one per method; a new metric needs
			// an id not used here, because the group tie, message and metadata records below all
			// reuse mi.Metric as their key.
			mi.Metric = 31235;
			mi.Name = "Content Database Site Count has reached Critical Level";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - Content Database";
			mi.Rank = 50;
			// Only this metric sets Type (to Failure); the other methods leave Type at whatever
			// SPMetricInfo gives by default.
			mi.Type = SPMetricInfo.MetricType.Failure;
			mi.Description = "The SharePoint content database site count has reached the critical level as set within SharePoint for the maximum number of sites per content database.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(mi);
			// Runs after AddSPMetricInfo so the group tie is added only once the metric's own
			// record has been submitted; every metric in this file goes to group 32.
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			// {0} is filled by whatever code formats these templates; this metric's templates use
			// no other placeholder.
			mm.HeaderTemplate = "Content database {0} site count has reached the critical level";
			mm.BodyTemplate = "SharePoint Content Database {0} - site count has reached the critical level as set within SharePoint for the maximum number of sites per content database.";
			// The to-do text reuses the body template; every metric here does the same.
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			// A 0–1 range with warning and critical both at 1 makes this an on/off condition
			// rather than a gradual measure.
			md.MinValue = 0;
			md.MaxValue = 1;
			md.DefaultWarningValue = 1;
			md.DefaultCriticalValue = 1;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			md.AlertEnabledDefault = false;
			// Only this metric sets WarningEnabled and CriticalEnabled explicitly;
			// RollOutNewMetrics copies both into each threshold, so here only the critical level
			// is switched on.
			md.WarningEnabled = false;
			md.CriticalEnabled = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_CDB_SiteCountCloseToCritical()
		{
			// Content DB Site Count expressed as a percent
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31236;
			mi.Name = "Content Database Site Count (Percent)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - Content Database";
			mi.Rank = 50;
			mi.Description = "The number of sites stored in a content database expressed as a percent of the maximum allowed as set within SharePoint for the maximum number of sites per content database.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			mm.HeaderTemplate = "Content database site count is at {1}%";
			// {1:F1} uses standard .NET numeric formatting with one decimal place, so a value of
			// 82.34 shows as "82.3", while the header's plain {1} shows the value unformatted.
			mm.BodyTemplate = "SharePoint content database {0} - the site count has reached {1:F1}%.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			// Percentage scale: warning at 75 and critical at 90 of the 0–100 range.
			md.MaxValue = 100;
			md.DefaultWarningValue = 75;
			md.DefaultCriticalValue = 90;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			// AlertEnabledDefault becomes th.Enabled for every threshold RollOutNewMetrics creates
			// from this metadata, so true here means alerts start switched on.
			md.AlertEnabledDefault = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_Site_TotalLibraries()
		{
			// Total Libraries in a Site
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31237;
			mi.Name = "Total Libraries in a Site (Count)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - Web Site";
			mi.Rank = 50;
			mi.Description = "The number of libraries in a site.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			// Zero decimal places since the value is a count.
			mi.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			// Site templates take three arguments: {0} the site, {1} the measured value and {2} a
			// further value shown after "Site {0} :".
			mm.HeaderTemplate = "{1} libraries in site {0}";
			mm.BodyTemplate = "SharePoint Site {0} : {2} - There are {1} libraries in the site.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			md.MaxValue = 1000000;
			// Warning at 5,000 and critical at 10,000 libraries, within a 0–1,000,000 range.
			md.DefaultWarningValue = 5000;
			md.DefaultCriticalValue = 10000;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			// This count, like the critical-level flag above, starts with alerts off; all other
			// metrics in this file start with them on.
			md.AlertEnabledDefault = false;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_Site_TotalDocuments()
		{
			// Total Documents in a Site
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31238;
			mi.Name = "Total Documents in a Site (Count)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - Web Site";
			mi.Rank = 50;
			mi.Description = "The number of documents in a site.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			mi.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			mm.HeaderTemplate = "{1} documents in site {0}";
			mm.BodyTemplate = "SharePoint Site {0} : {2} - There are {1} documents in the site.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			// Allows up to 100,000,000 documents; warning at 500,000 and critical at 1,000,000.
			md.MaxValue = 100000000;
			md.DefaultWarningValue = 500000;
			md.DefaultCriticalValue = 1000000;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			md.AlertEnabledDefault = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_Site_TotalDocSize()
		{
			// Total Document Size for a Site
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31239;
			// Size metrics are in KB, so the thresholds below are KB values as well.
			mi.Name = "Total Document Size for a Site (KB)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - Web Site";
			mi.Rank = 50;
			mi.Description = "The total size of all documents stored in a Site.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			mm.HeaderTemplate = "Total document size is {1} KB for site {0}";
			mm.BodyTemplate = "SharePoint Site {0} : {2} - The sum of documents stored in the site has reached {1} KB.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			md.MaxValue = 1000000000;
			// Warning at 100,000,000 KB and critical at 900,000,000 KB in a range capped at
			// 1,000,000,000 KB; the list size metric below uses the same numbers.
			md.DefaultWarningValue = 100000000;
			md.DefaultCriticalValue = 900000000;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			md.AlertEnabledDefault = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_List_TotalDocuments()
		{
			// Total Documents in a List
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31240;
			mi.Name = "Total Documents in a List (Count)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - List";
			mi.Rank = 50;
			mi.Description = "The number of documents in a list.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			mi.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			mm.HeaderTemplate = "{1} documents in list {0}";
			mm.BodyTemplate = "SharePoint List {0} : {2} - There are {1} documents in the list.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			md.MaxValue = 100000000;
			// Lists use lower document-count limits than sites: warning at 100,000 and critical at
			// 500,000 versus 500,000 and 1,000,000.
			md.DefaultWarningValue = 100000;
			md.DefaultCriticalValue = 500000;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			md.AlertEnabledDefault = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_List_TotalDocSize()
		{
			// Total Document Size for a List
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31241;
			mi.Name = "Total Document Size for a List (KB)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - List";
			mi.Rank = 50;
			mi.Description = "The total size of all documents stored in a List.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			mm.HeaderTemplate = "Total document size is {1} KB for list {0}";
			mm.BodyTemplate = "SharePoint List {0} : {2} - The sum of documents stored in the list has reached {1} KB.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			md.MaxValue = 1000000000;
			md.DefaultWarningValue = 100000000;
			md.DefaultCriticalValue = 900000000;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			md.AlertEnabledDefault = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		protected void Init_Metric_ContentSummary_Doc_NewWithSize()
		{
			// New Document Size
			SPMetricInfo mi = new SPMetricInfo();
			mi.Metric = 31242;
			mi.Name = "New Document Size (KB)";
			mi.Url = "http://www.vendor.example/";
			mi.Category = "Content Summary - Document";
			mi.Rank = 50;
			mi.Description = "A new document has been created that has a size that exceeds the threshold level.";
			mi.NeverTurnOff = true;
			mi.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(mi);
			RepositoryHelper.AddSPMetricGroupTie(mi.Metric, 32);

			SPMetricMetaDataMessage mm = new SPMetricMetaDataMessage();
			mm.Metric = mi.Metric;
			mm.MessageID = 0;
			mm.EventID = 0;
			mm.HeaderTemplate = "Document size is {1} KB for document {0}";
			// Here {2} is placed after "in List", whereas the site and list metrics put it after
			// the {0} name.
			mm.BodyTemplate = "SharePoint Document {0} in List {2} - The size of the document is {1} KB.";
			mm.TodoTemplate = mm.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(mm);

			SPMetricMetaData md = new SPMetricMetaData();
			md.Metric = mi.Metric;
			md.MinValue = 0;
			md.MaxValue = 1000000;
			// Warning at 50,000 KB and critical at 200,000 KB for a single new document, within a
			// 0–1,000,000 KB range.
			md.DefaultWarningValue = 50000;
			md.DefaultCriticalValue = 200000;
			md.DoNotifications = true;
			md.DefaultMessageID = 0;
			md.AlertEnabledDefault = true;
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(md); // doesn't need to update repository
		}

		// Build default data given the new metrics
		protected void RollOutNewMetrics()
		{
			// The using block ties the debug trace to this method, so the CallEnder is disposed
			// when the method leaves, including on an exception.
			using (Logger.CallEnder ce = logX.DebugCall())
			{
				// get info on the new metrics (imported from above)
				List<SPMetricMetaData> lmet = RepositoryHelper.GetSPMetricMetaData();

				// add all servers to all new metrics
				List<SPMonitoredServer> svrs = RepositoryHelper.GetSPMonitoredServers();
				// Server pass: each monitored server gets one threshold per metric that is neither
				// a page metric nor a content-summary metric. For example, 2 servers and 10
				// metadata rows, 3 of them page and 4 content-summary, give 2 × 3 = 6 server
				// thresholds.
				foreach (SPMonitoredServer svr in svrs)
				{
					foreach (SPMetricMetaData met in lmet)
					{
						// The list comes from GetSPMetricMetaData with no filter, so the loops
						// cover every metadata row it returns, not only the ones registered above.
						if ((!MetricCache.IsPageMetric(met.Metric)) && (! MetricCache.IsContentSummaryMetric(met.Metric)) )
						{
							// Each threshold is scoped by exactly one id: SPServerID here, with
							// page and farm ids set to 0.
							SPMetricThreshold th = new SPMetricThreshold();
							th.Metric = met.Metric;
							th.SPServerID = svr.SPServerID;
							th.SPMonitoredPageID = 0;
							th.SPFarmID = 0;
							// Every threshold starts from the metadata defaults: enabled state,
							// both levels, both enable flags and the upper-limit direction are
							// copied one to one.
							th.Enabled = met.AlertEnabledDefault;
							th.CriticalThreshold = met.DefaultCriticalValue;
							th.WarningThreshold = met.DefaultWarningValue;
							th.WarningEnabled = met.WarningEnabled;
							th.CriticalEnabled = met.CriticalEnabled;
							th.ThresholdIsUpperLimit = met.ThresholdIsUpperLimit;

							RepositoryHelper.AddSPMetricThreshold_NoUpdate(th);
						}
					}
				}

				// add all pages to all new page metrics
				List<SPMonitoredPage> lpg = RepositoryHelper.GetSPMonitoredPages();
				// Page pass: each monitored page gets one threshold per page metric, scoped by
				// SPMonitoredPageID; with 5 pages and 3 page metrics that is 15 rows.
				foreach (SPMonitoredPage pg in lpg)
				{
					foreach (SPMetricMetaData met in lmet)
					{
						// Page metrics are excluded from the server pass above, so each one is
						// given thresholds here only.
						if (MetricCache.IsPageMetric(met.Metric))
						{
							SPMetricThreshold th = new SPMetricThreshold();
							th.Metric = met.Metric;
							th.SPServerID = 0;
							th.SPMonitoredPageID = pg.SPMonitoredPageID;
							th.SPFarmID = 0;
							th.Enabled = met.AlertEnabledDefault;
							th.CriticalThreshold = met.DefaultCriticalValue;
							th.WarningThreshold = met.DefaultWarningValue;
							th.WarningEnabled = met.WarningEnabled;
							th.CriticalEnabled = met.CriticalEnabled;
							th.ThresholdIsUpperLimit = met.ThresholdIsUpperLimit;

							RepositoryHelper.AddSPMetricThreshold_NoUpdate(th);
						}
					}
				}

				// add all farms to all new content summary metrics
				List<SPMonitoredFarm> lfrm = RepositoryHelper.GetSPMonitoredFarms();
				// Farm pass: content-summary metrics, including those registered in this file, get
				// one threshold per monitored farm, scoped by SPFarmID with server and page ids at
				// 0.
				foreach (SPMonitoredFarm frm in lfrm)
				{
					foreach (SPMetricMetaData met in lmet)
					{
						if (MetricCache.IsContentSummaryMetric(met.Metric))
						{
							SPMetricThreshold th = new SPMetricThreshold();
							th.Metric = met.Metric;
							th.SPServerID = 0;
							th.SPMonitoredPageID = 0;
							th.SPFarmID = frm.SPFarmID;
							th.Enabled = met.AlertEnabledDefault;
							th.CriticalThreshold = met.DefaultCriticalValue;
							th.WarningThreshold = met.DefaultWarningValue;
							th.WarningEnabled = met.WarningEnabled;
							th.CriticalEnabled = met.CriticalEnabled;
							th.ThresholdIsUpperLimit = met.ThresholdIsUpperLimit;

							RepositoryHelper.AddSPMetricThreshold_NoUpdate(th);
						}
					}
				}
			}
		}


		/// <summary>
		/// Each setting is written only if its name is not yet stored, so running this again keeps
		/// values an administrator has changed. All values are strings, for example "31" days or
		/// "false", and readers must parse them.
		/// </summary>
		private void Init_SPRepositoryInfo_Values()
		{
			// Make sure there are at least these values
			AddWithoutOverwrite("ISPDM.Grooming.OSStatsMaxDays", "31");
			AddWithoutOverwrite("ISPDM.Grooming.IISStatsMaxDays", "31");
			AddWithoutOverwrite("ISPDM.Grooming.PageLoadStatsMaxDays", "31");
			AddWithoutOverwrite("ISPDM.Grooming.DetailLoadStatsMaxDays", "31");
			AddWithoutOverwrite("ISPDM.Grooming.AlertsMaxDays", "31");
			AddWithoutOverwrite("ISPDM.EMail.SMTPServerName", "none");
			AddWithoutOverwrite("ISPDM.EMail.SMTPPortNumber", "25");
			AddWithoutOverwrite("ISPDM.EMail.UseSSL", "false");
			AddWithoutOverwrite("ISPDM.EMail.UserName", "");
			AddWithoutOverwrite("ISPDM.EMail.UserOther", "");
			AddWithoutOverwrite("ISPDM.EMail.FromAddr", "");
			AddWithoutOverwrite("ISPDM.EMail.ReplyToAddr", "");
			AddWithoutOverwrite("ISPDM.EMail.ToList", "");
			AddWithoutOverwrite("ISPDM.EMail.CCList", "");
		}

		// Add to the db if it's not already there
		private void AddWithoutOverwrite(string name, string value)
		{
			// A null result means the name is not stored yet; any existing record, whatever its
			// value, is left as it is.
			SPRepositoryInfo ri = RepositoryHelper.GetSPRepositoryInfo_byName(name);
			if (ri == null)
			{
				ri = new SPRepositoryInfo();
				ri.Name = name;
				ri.Value = value;
				RepositoryHelper.AddSPRepositoryInfo(ri);
			}
		}

		private void Init_DefaultAlertResponses()
		{
			// All four default responses are added only when no alert response exists; if even one
			// is present, for example after some were deleted, none of the defaults are added
			// again.
			List<SPAlertResponse> alertResponses = SPAlertResponse.GetSPAlertResponse();
			if (alertResponses.Count != 0)
				return;	// if some alert responses already exist, don't add anything

			SPAlertResponse resp;

			// Server metrics
			resp = new SPAlertResponse();
			resp.Name = "Server Performance Metrics";
			resp.Description = "A rule that handles dispatching of notification for server performance alerts.";
			resp.ResponseReason = SPAlertResponse.ResponseReasons.OnRaiseToWarningOrCritical;
			// Server alerts are matched by a whole metric group, whereas the page rules below list
			// individual metrics.
			resp.MetricGroups.Add(SPAlertResponseMetricGroups.ServerPerformanceMetrics);
			// Email and event-log choices come from the ISPDM.Global.* settings when present, and
			// otherwise fall back to email off and event log on. Init_SPRepositoryInfo_Values does
			// not seed these keys, so the fallbacks apply unless something else stored them.
			resp.DoEMail = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ServerEMail", false);
			resp.DoEventLog = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ServerEventLog", true);
			// SNMP is off in all four default responses regardless of stored settings.
			resp.DoSnmp = false;
			resp.AddSPAlertResponse();

			// Page load metrics
			resp = new SPAlertResponse();
			resp.Name = "Page Load Time";
			resp.Description = "A rule that handles dispatching of notification for page load time alerts.";
			resp.ResponseReason = SPAlertResponse.ResponseReasons.OnRaiseToWarningOrCritical;
			// Page load time is covered for both the local and the remote measurement.
			resp.Metrics.Add(SPAlertResponseMetrics.PageLoadTime_Local);
			resp.Metrics.Add(SPAlertResponseMetrics.PageLoadTime_Remote);
			resp.DoEMail = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.PageEMail", false);
			resp.DoEventLog = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.PageEventLog", true);
			resp.DoSnmp = false;
			resp.AddSPAlertResponse();

			// Component analysis metrics
			resp = new SPAlertResponse();
			resp.Name = "Page Component Analysis";
			resp.Description = "A rule that handles dispatching of notification for page component analysis alerts.";
			resp.ResponseReason = SPAlertResponse.ResponseReasons.OnRaiseToWarningOrCritical;
			// Component analysis adds eight individual metrics; a new component metric will not be
			// dispatched by this rule unless it is added here.
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebTotalSizeOfBytes);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebServerSideProcessingTimeBuff);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebDNSLookupTimeBuff);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebHTTPLoadTimeBuff);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebServerTimeToFirstByteBuff);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebHTTPRequestCount);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebImageFileCount);
			resp.Metrics.Add(SPAlertResponseMetrics.PageComponentsWebJavaScriptTimeBuff);
			resp.DoEMail = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ComponentAnalysisEMail", false);
			resp.DoEventLog = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ComponentAnalysisEventLog", true);
			resp.DoSnmp = false;
			resp.AddSPAlertResponse();

			// Content summary metrics
			resp = new SPAlertResponse();
			resp.Name = "SharePoint Content Summary";
			resp.Description = "A rule that handles dispatching of notification for SharePoint content alerts.";
			resp.ResponseReason = SPAlertResponse.ResponseReasons.OnRaiseToWarningOrCritical;
			// Content-summary alerts, including the metrics registered in this file, are matched
			// by their group.
			resp.MetricGroups.Add(SPAlertResponseMetricGroups.ContentSummaryMetrics);
			resp.DoEMail = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ContentEMail", false);
			resp.DoEventLog = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ContentEventLog", true);
			resp.DoSnmp = false;
			resp.AddSPAlertResponse();

			// Update cache
			AlertResponseCache.Instance.Reload();
		}
	}
}

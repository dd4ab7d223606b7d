/*
 * Holds one alert response rule, loads and saves it through stored procedures, and decides whether
 * a given alert should trigger it. A response has scalar settings plus five child filter lists:
 * farms, servers, pages, metrics and metric groups. ReadDataReader fills only the scalars, so
 * GetAlertResponseChildren must run afterwards to fill the lists, and the static Get methods do
 * both. MatchesAlert runs the status test and then each filter, and only when all of them pass
 * does it set the alert's notification flags. AddSPAlertResponse saves the parent first so its
 * ResponseID is known, then stamps that ID on each child and saves it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	[Serializable]
	public class SPAlertResponse : SPDataObject
	{
		/// <summary>
		/// Zero until AddSPAlertResponse copies in the ID returned by the insert procedure;
		/// children saved afterwards take this value.
		/// </summary>
		public int    ResponseID = 0;
		public bool   Active = true;
		public string Name = "";
		public string Description = "";
		/// <summary>
		/// Each of the five lists is a filter for MatchesAlert: an empty list places no
		/// restriction, while a non-empty one requires the alert to match at least one entry.
		/// </summary>
		public List<SPAlertResponseFarms>		Farms		    = new List<SPAlertResponseFarms>();
		public List<SPAlertResponseServers>		Servers		    = new List<SPAlertResponseServers>();
		public List<SPAlertResponsePages>		Pages		    = new List<SPAlertResponsePages>();

		public List<SPAlertResponseMetricGroups>  MetricGroups  = new List<SPAlertResponseMetricGroups>();
		public List<SPAlertResponseMetrics>       Metrics       = new List<SPAlertResponseMetrics>();

		/// <summary>
		/// Decides which severity and state events MatchesStatus accepts; a new response defaults
		/// to the first raise to warning or critical.
		/// </summary>
		public ResponseReasons ResponseReason = ResponseReasons.OnRaiseToWarningOrCritical;

		public bool   DoEMail = false;
		public string EMailRecipients = "";
		public bool   DoEventLog = false;
		public bool   DoSnmp = false;

		public enum ResponseReasons
		{
			None = 0,
			OnRaiseToWarningOrCritical = 1,
			OnRaiseToCritical = 2,
			OnAnyWarningOrCritical = 3,
			OnAnyCritical = 4,
			OnAnyChange = 5,
			ReturnsToOK = 6
		}

		/// <summary>
		/// Display texts indexed by the numeric ResponseReasons value, so the order must follow the
		/// enum: index 3 is the text for OnAnyWarningOrCritical.
		/// </summary>
		public static string[] ResponseReasonStr = new string[]
		{
			"None",
			"When severity is first raised to warning or critical",
			"When severity is first raised to critical",
			"Every time severity is not OK",
			"Every time severity is critical",
			"Any time severity changes",
			"When severity returns to OK"
		};

		/// <summary>
		/// Fills only the scalar columns, and the five child lists stay empty until
		/// GetAlertResponseChildren runs. A NULL Description or EMailRecipients becomes an empty
		/// string, while the direct casts on the other columns throw on NULL.
		/// </summary>
		public static SPAlertResponse ReadDataReader(SqlDataReader dataReader)
		{
			return new SPAlertResponse { 
				ResponseID = (int)dataReader["ResponseID"], 
				Active = (bool)dataReader["Active"],
				Name = (string)dataReader["Name"],
				Description = getNullableString(dataReader, "Description", ""),
				ResponseReason = (ResponseReasons)((int)dataReader["ResponseReason"]),
				DoEMail = (bool)dataReader["DoEmail"],
				EMailRecipients = getNullableString(dataReader, "EMailRecipients", ""),
				DoEventLog = (bool)dataReader["DoEventLog"],
				DoSnmp = (bool)dataReader["DoSnmp"]
			};
		}

		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			foreach (SqlParameter param in parameters)
			{
				switch (param.ParameterName)
				{
					case "@RETURN_VALUE": break;
					case "@ResponseID": param.Value = ResponseID; break;
					case "@Active": param.Value = Active; break;
					case "@Name": param.Value = Name; break;
					case "@Description": param.Value = Description; break;
					case "@ResponseReason": param.Value = ResponseReason; break;
					case "@DoEMail": param.Value = DoEMail; break;
					case "@EMailRecipients": param.Value = EMailRecipients; break;
					case "@DoEventLog": param.Value = DoEventLog; break;
					case "@DoSnmp": param.Value = DoSnmp; break;
					default: 
						logX.Info("Unknown SQLInput Parameter Name: " + param.ParameterName);
						if (param.IsNullable)
							param.Value = null;
						else
							param.Value = "";
						break;
				}
				logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
			}
		}

		// Returns true if this alert response matches the alert.
		public bool MatchesAlert(SPAlert alert)
		{
			// The flags on the alert are set only after every test has passed, so a response that
			// is rejected leaves the alert unchanged.
			if (!Active)
				return false;

			if (!MatchesStatus(alert))
				return false;

			if (!MatchesFarm(alert))
				return false;
			
			if (!MatchesServer(alert))
				return false;

			if (!MatchesPage(alert))
				return false;
			
			if (!MatchesMetric(alert))
				return false;

			if (!MatchesMetricGroup(alert))
				return false;
			
			alert.RequiresNotification = true;

			if (DoEMail)
			{
				alert.RequiresEMail = true;
				// Several matching responses can act on one alert, so their recipients pile up
				// with a semicolon between them: existing "ops" plus "dba" gives "ops;dba", and
				// existing "ops;" gives "ops;dba" without a doubled separator.
				if (alert.RequiresEMailAddrs == null)
					alert.RequiresEMailAddrs = EMailRecipients;
				else if (alert.RequiresEMailAddrs.EndsWith(";"))
					alert.RequiresEMailAddrs += EMailRecipients;
				else
					alert.RequiresEMailAddrs += ";" + EMailRecipients;
			}
			// These flags are only ever set to true here, never cleared, so a later matching
			// response cannot switch them off.
			if (DoEventLog)
				alert.RequiresELog = true;
			if (DoSnmp)
				alert.RequiresSNMP = true;

			return true;
		}

		public bool MatchesStatus(SPAlert alert)
		{
			// Only the two raise reasons look at StateEvent to tell a first raise from a repeat;
			// the OnAny reasons match every active alert at the given severity.
			switch (ResponseReason)
			{
				case ResponseReasons.None:
					return true;
				case ResponseReasons.OnRaiseToWarningOrCritical:
					// Rejects CRITICAL_CRITICAL, WARNING_WARNING and CRITICAL_WARNING events, so
					// an active Warning alert whose event is WARNING_WARNING does not match.
					if (alert.Active && (alert.Severity == CoreGlobals.MonitoredStateFlags.Warning || alert.Severity == CoreGlobals.MonitoredStateFlags.Critical)
						&& alert.StateEvent != CoreGlobals.StateEvent.CRITICAL_CRITICAL 
						&& alert.StateEvent != CoreGlobals.StateEvent.WARNING_WARNING
						&& alert.StateEvent != CoreGlobals.StateEvent.CRITICAL_WARNING)
						return true;
					else
						return false;
				case ResponseReasons.OnRaiseToCritical:
					// Only CRITICAL_CRITICAL is excluded here, so an active Critical alert with
					// any other event, such as WARNING_CRITICAL, matches.
					if (alert.Active && alert.Severity == CoreGlobals.MonitoredStateFlags.Critical && alert.StateEvent != CoreGlobals.StateEvent.CRITICAL_CRITICAL)
						return true;
					else
						return false;
				case ResponseReasons.OnAnyWarningOrCritical:
					if (alert.Active && (alert.Severity == CoreGlobals.MonitoredStateFlags.Critical || alert.Severity == CoreGlobals.MonitoredStateFlags.Warning))
						return true;
					else
						return false;
				case ResponseReasons.OnAnyCritical:
					if (alert.Active && alert.Severity == CoreGlobals.MonitoredStateFlags.Critical)
						return true;
					else
						return false;
				case ResponseReasons.OnAnyChange:
					// Ignores Active and Severity entirely and matches every event other than the
					// four listed.
					if (alert.StateEvent != CoreGlobals.StateEvent.CRITICAL_CRITICAL
						&& alert.StateEvent != CoreGlobals.StateEvent.WARNING_WARNING
						&& alert.StateEvent != CoreGlobals.StateEvent.NOT_APPLICABLE
						&& alert.StateEvent != CoreGlobals.StateEvent.DISABLED_DISABLED)
						return true;
					else
						return false;
				case ResponseReasons.ReturnsToOK:
					// Matches an inactive alert at OK severity unless its event is NOT_APPLICABLE.
					if (!alert.Active && alert.Severity == CoreGlobals.MonitoredStateFlags.OK && alert.StateEvent != CoreGlobals.StateEvent.NOT_APPLICABLE)
						return true;
					else
						return false;
				// A ResponseReason outside the enum, which ReadDataReader can produce by casting
				// an unknown stored number, never matches.
				default: 
					return false;
			}
		}

		public bool MatchesMetric(SPAlert alert)
		{
			// An empty list returns true at once; otherwise the scan stops at the first entry
			// equal to the alert's metric. The farm, server and page filters below follow the same
			// pattern.
			if (Metrics.Count > 0)
			{
				bool found = false;
				foreach (SPAlertResponseMetrics metric in Metrics)
				{
					if (metric.Metric == alert.Metric)
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}

			return true;
		}

		public bool MatchesMetricGroup(SPAlert alert)
		{
			if (MetricGroups.Count > 0)
			{
				bool found = false;
				foreach (SPAlertResponseMetricGroups groups in MetricGroups)
				{
					// Group membership is resolved through the shared MetricCache instance, not
					// through anything held by this object.
					if (MetricCache.Instance.IsMetricInGroup(alert.Metric, groups.MetricGroup))
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}

			return true;
		}

		public bool MatchesFarm(SPAlert alert)
		{
			if (Farms.Count > 0)
			{
				bool found = false;
				foreach (SPAlertResponseFarms farm in Farms)
				{
					if (farm.SPFarmID == alert.SPFarmID)
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}

			return true;
		}
		
		public bool MatchesServer(SPAlert alert)
		{
			if (Servers.Count > 0)
			{
				bool found = false;
				foreach (SPAlertResponseServers server in Servers)
				{
					if (server.SPServerID == alert.SPServerID)
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}

			return true;
		}

		public bool MatchesPage(SPAlert alert)
		{
			if (Pages.Count > 0)
			{
				bool found = false;
				foreach (SPAlertResponsePages page in Pages)
				{
					// Page entries are compared against the alert's SPMonitoredPageID.
					if (page.SPPageID == alert.SPMonitoredPageID) 
					{
						found = true;
						break;
					}
				}
				if (!found)
					return false;
			}

			return true;
		}

		public SPAlertResponse AddSPAlertResponse()
		{
			using (logX.DebugCall())
			{
				// The insert procedure reports the row's ID through the callback, and comparing it
				// with the ID held before tells a new row from an update. For example, a new
				// response starts at 0 and might come back as 42, while editing response 7 returns
				// 7 and takes the branch below.
				int oldResponseID = ResponseID;
				
				RepositoryHelper.AddSPDataObject(this, "p_AddSPAlertResponse", null, (dataReader, obj) =>
				{
					ResponseID = (int)dataReader["ResponseID"];
					logX.DebugFormat("After Insert: ResponseID = {0}", ResponseID);
				});
				
				if (ResponseID == oldResponseID)
				{	// An existing response was updated, so its old children are removed first.
					DeleteSPAlertResponseChildren_byResponseID();
				}
				
				// Each child receives the parent's final ID before its own insert, so the children
				// of a new response point at the newly assigned row.
				Farms.ForEach(delegate(SPAlertResponseFarms farm)
				{
					farm.ResponseID = this.ResponseID;
					farm.AddSPAlertResponseFarm();
				} );

				Servers.ForEach(delegate(SPAlertResponseServers server)
				{
					server.ResponseID = this.ResponseID;
					server.AddSPAlertResponseServer();
				} );

				Pages.ForEach(delegate(SPAlertResponsePages page)
				{
					page.ResponseID = this.ResponseID;
					page.AddSPAlertResponsePage();
				} );

				Metrics.ForEach(delegate(SPAlertResponseMetrics metric)
				{
					metric.ResponseID = this.ResponseID;
					metric.AddSPAlertResponseMetric();
				} );

				MetricGroups.ForEach(delegate(SPAlertResponseMetricGroups metricgroup)
				{
					metricgroup.ResponseID = this.ResponseID;
					metricgroup.AddSPAlertResponseMetricGroup();
				} );

				return this;
			}
		}

		public SPAlertResponse DeleteSPAlertResponse_byResponseID()
		{
			using (logX.DebugCall())
			{
				RepositoryHelper.RunStandardInsert("p_DeleteSPAlertResponse_byResponseID", this);
				return this;
			}
		}

		public SPAlertResponse DeleteSPAlertResponseChildren_byResponseID()
		{
			using (logX.DebugCall())
			{
				RepositoryHelper.RunStandardInsert("p_DeleteSPAlertResponseChildren_byResponseID", this);
				return this;
			}
		}

		/// <summary>
		/// Replaces all five lists with what is stored for the current ResponseID, dropping any
		/// unsaved entries, and issues five separate queries.
		/// </summary>
		public SPAlertResponse GetAlertResponseChildren()
		{
			using (logX.DebugCall())
			{
				Farms = SPAlertResponseFarms.GetSPAlertResponseFarms_byResponseID(ResponseID);
				Servers = SPAlertResponseServers.GetSPAlertResponseServers_byResponseID(ResponseID);
				Pages = SPAlertResponsePages.GetSPAlertResponsePages_byResponseID(ResponseID);

				Metrics = SPAlertResponseMetrics.GetSPAlertResponseMetrics_byResponseID(ResponseID);
				MetricGroups = SPAlertResponseMetricGroups.GetSPAlertResponseMetricGroups_byResponseID(ResponseID);

				return this; 
			}
		}

		public static List<SPAlertResponse> GetSPAlertResponse()
		{
			using (logX.DebugCall())
			{
				List<SPAlertResponse> ret = new List<SPAlertResponse>();
				// All rows are read first and children are loaded afterwards for each response, so
				// N responses cost 1 + 5N queries: 3 responses make 16.
				RepositoryHelper.GetSPDataObjectList("p_GetSPAlertResponse", null, dataReader =>
				{
					ret.Add(ReadDataReader(dataReader));
				});
				ret.ForEach(a => a.GetAlertResponseChildren());
				return ret; 
			}
		}

		public static SPAlertResponse GetSPAlertResponse_byResponseID(int ResponseID)
		{
			using (logX.DebugCall())
			{
				List<SPAlertResponse> ret = new List<SPAlertResponse>();
				RepositoryHelper.GetSPDataObjectList("p_GetSPAlertResponse_byResponseID",
					(parameters, log) => { logX.DebugFormat("ResponseID = {0}",ResponseID); parameters[1].Value = ResponseID; },
					dataReader => { ret.Add(ReadDataReader(dataReader)); });
				ret.ForEach(a => a.GetAlertResponseChildren());
				// An ID with no stored row yields null rather than an exception.
				if (ret.Count > 0)
					return ret[0]; // There can be only one.
				else 
					return null;
			}
		}

		public static SPAlertResponse GetSPAlertResponse_byName(string Name)
		{
			using (logX.DebugCall())
			{
				List<SPAlertResponse> ret = new List<SPAlertResponse>();
				RepositoryHelper.GetSPDataObjectList("p_GetSPAlertResponse_byName",
					(parameters, log) => { logX.DebugFormat("Name = {0}",Name); parameters[1].Value = Name; },
					dataReader => { ret.Add(ReadDataReader(dataReader)); });
				ret.ForEach(a => a.GetAlertResponseChildren());
				// A missing name yields null; if several rows come back, only the first is
				// returned, even though children were loaded for every one of them.
				if (ret.Count > 0)
					return ret[0]; // There can be only one.
				else 
					return null;
			}
		}

        public SPAlertResponse Clone()
        {
            // Because the clone starts from a new instance, a null source list leaves the clone
            // with its own fresh empty list instead of null.
            SPAlertResponse clone = new SPAlertResponse();
            clone.ResponseID = ResponseID;
            clone.Active = Active;
            clone.Name = Name;
            clone.Description = Description;

            if (Farms != null)
            {
                // Each child is rebuilt through its copy constructor into a new list, so adding or
                // removing filters on the clone leaves this object's lists alone.
                clone.Farms = new List<SPAlertResponseFarms>(Farms.Count);
                foreach (SPAlertResponseFarms farm in Farms)
                    clone.Farms.Add(new SPAlertResponseFarms(farm));
            }

            if (Servers != null)
            {
                clone.Servers = new List<SPAlertResponseServers>(Servers.Count);
                foreach (SPAlertResponseServers server in Servers)
                    clone.Servers.Add(new SPAlertResponseServers(server));
            }

            if (Pages != null)
            {
                clone.Pages = new List<SPAlertResponsePages>(Pages.Count);
                foreach (SPAlertResponsePages page in Pages)
                    clone.Pages.Add(new SPAlertResponsePages(page));
            }

            if (MetricGroups != null)
            {
                clone.MetricGroups = new List<SPAlertResponseMetricGroups>(MetricGroups.Count);
                foreach (SPAlertResponseMetricGroups metricGroup in MetricGroups)
                    clone.MetricGroups.Add(new SPAlertResponseMetricGroups(metricGroup));
            }

            if (Metrics != null)
            {
                clone.Metrics = new List<SPAlertResponseMetrics>(Metrics.Count);
                foreach (SPAlertResponseMetrics metric in Metrics)
                    clone.Metrics.Add(new SPAlertResponseMetrics(metric));
            }

            clone.ResponseReason = ResponseReason;
            clone.DoEMail = DoEMail;
            clone.EMailRecipients = EMailRecipients;
            clone.DoEventLog = DoEventLog;
            clone.DoSnmp = DoSnmp;

            return clone;
        }
	}

}

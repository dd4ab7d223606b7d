using System;
using System.Collections.Generic;
using System.Text;
using CoreGlobals = Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	[Serializable]
	//Used to rollup server, page, and page components query results into a transportable object.
	//  Need 1 for each 'Status Block' on the monitored SharePoint farm dashboard,
	//  need 3 statis blocks, so 3 of these are required.
	public class SPMetricRollup
	{
		#region variables
	
		//overall rollup name, displayed as a Summary for heading if used in a status block
		protected string _rollupName;
		//stores the id of the rollup group object in the repository
		protected int _rollupGroupID;
		//list of metrics and current state in regards to the Alert Engine.
		//	is instantiated in a child class (Legacy values)
		protected List<SPMetricInfo> _metrics;
		//shorthand for current state of alerts determined while summarizing.
		//	overall state of the metric alerts
		protected CoreGlobals.MonitoredStateFlags _overallState;
		//the old state of the metric alerts, will need to trigger notifications
		protected CoreGlobals.MonitoredStateFlags _overallOldState;
		//the new state change of the metric alerts
		protected CoreGlobals.StateEvent _overallStateEvent;

		//final text to display from summarizing all metrics and their current states
		protected string _textSummary;
		//stores the metric the the most severe state
		protected int _topMetricID;
		//stores the metric name of the most severe state
		protected string _topMetricName;
		//stores the importance value of the metric with the most severe state
		protected int _topMetricRank;
		//counting vars to pass along total alert summation
		protected int _criticalAlerts;
		protected int _warningAlerts;

		//Summarize affected farms, stored as name of farm and most severe state
		protected Dictionary<string, CoreGlobals.MonitoredStateFlags> _farmSummary;
		//Summarize affected servers, stored by server id and most severe state
		protected Dictionary<int, CoreGlobals.MonitoredStateFlags> _serverSummary;
		//Summarize affected pages, stored by page id and most severe state
		protected Dictionary<int, CoreGlobals.MonitoredStateFlags> _pageSummary;

		//default logging mechanism for this class
		static protected Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");
		#endregion variables

		#region properties
		//public interface for _rollupName
		public string RollupName { get { return _rollupName; } }
		//public interface for _rollupGroupID
		public int MetricGroup { get { return _rollupGroupID; } }
		//public interface for _metrics
		public List<SPMetricInfo> Metrics { get { return _metrics; } }
		//public interface for _overallState
		public CoreGlobals.MonitoredStateFlags State { get { return _overallState; }
			set { _overallState = value; } }
		//public interface for _overallStateEvent
		public CoreGlobals.StateEvent StateEvent { get { return _overallStateEvent; } }
		//public interface for _textSummary
		public string Text { get { return _textSummary; } }
		//public interface for _topMetricID
		public int MetricID { get { return _topMetricID; } }
		//public interface for _topMetricName
		public string MetricName { get { return _topMetricName; } }
		//public interface for _criticalAlerts
		public int CriticalAlerts { get { return _criticalAlerts; } }
		//public interface for _warningAlerts
		public int WarningAlerts { get { return _warningAlerts; } }

		//public interface to count Critical Farms in _farmSummary
		public int CriticalFarms
		{
			// Counts only farms whose worst state is exactly Critical; a farm counted here is
			// never also counted as Warning.
			get
			{
				int found = 0;
				foreach (CoreGlobals.MonitoredStateFlags farm in _farmSummary.Values)
				{
					if (farm == CoreGlobals.MonitoredStateFlags.Critical) { found++; }
				}
				return found;
			}
		}
		//public interface to count Warning Farms in _farmSummary
		public int WarningFarms
		{
			get
			{
				int found = 0;
				foreach (CoreGlobals.MonitoredStateFlags farm in _farmSummary.Values)
				{
					if (farm == CoreGlobals.MonitoredStateFlags.Warning) { found++; }
				}
				return found;
			}
		}

		//public interface to count Critical Servers in _serverSummary
		public int CriticalServers
		{
			get
			{
				int found = 0;
				foreach (CoreGlobals.MonitoredStateFlags server in _serverSummary.Values)
				{
					if (server == CoreGlobals.MonitoredStateFlags.Critical) { found++; }
				}
				return found;
			}
		}
		//public interface to count Warning Servers in _serverSummary
		public int WarningServers
		{
			get
			{
				int found = 0;
				foreach (CoreGlobals.MonitoredStateFlags server in _serverSummary.Values)
				{
					if (server == CoreGlobals.MonitoredStateFlags.Warning) { found++; }
				}
				return found;
			}
		}

		//public interface to count Critical Pages in _pageSummary
		public int CriticalPages
		{
			get
			{
				int found = 0;
				foreach (CoreGlobals.MonitoredStateFlags page in _pageSummary.Values)
				{
					if (page == CoreGlobals.MonitoredStateFlags.Critical) { found++; }
				}
				return found;
			}
		}
		//public interface to count Warning Pages in _pageSummary
		public int WarningPages
		{
			get
			{
				int found = 0;
				foreach (CoreGlobals.MonitoredStateFlags page in _pageSummary.Values)
				{
					if (page == CoreGlobals.MonitoredStateFlags.Warning) { found++; }
				}
				return found;
			}
		}
		#endregion properties

		#region constructors

		//Default Constructor, should not be used publicly
		public SPMetricRollup()
		{
			_metrics = new List<SPMetricInfo>();
			InitState();
		}
		//Constructor for a child class, calls InitState();
		public SPMetricRollup(string name, int MetricGroup)
		{
			_metrics = new List<SPMetricInfo>(); 
			_rollupName = name;
			_rollupGroupID = MetricGroup;
			InitState();
		}

		//Constructor using a params array of metric ids
		public SPMetricRollup(params int[] metrics)
		{
			_metrics = new List<SPMetricInfo>();
			InitState();
			// InitState has to run first so the summary dictionaries exist before any later call
			// uses them.
			Add(metrics);
		}
		#endregion constructors

		/// <summary>
		/// Initializes List of SPMetricInfo with all metric values
		/// </summary>
		/// <param name="useAllMetrics">Initialize metrics list with all metric values</param>
		public SPMetricRollup(bool useAllMetrics)
		{
			// InitState runs before _metrics is set, which is fine because InitState never touches
			// _metrics.
			InitState();

			if (useAllMetrics)
			{
				_metrics = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMetricInfo();
			}
			else
			{ _metrics = new List<SPMetricInfo>(); }
		}

		//resets the summarized state of the rollup
		public void InitState() {
			_overallState = CoreGlobals.MonitoredStateFlags.OK;
			_overallOldState = CoreGlobals.MonitoredStateFlags.OK;
			_overallStateEvent = CoreGlobals.StateEvent.OK_OK;
			_textSummary = "";
			_topMetricID = -1;
			_topMetricName = "";
			_topMetricRank = 0;
			_warningAlerts = 0;
			_criticalAlerts = 0;
			_farmSummary = new Dictionary<string, CoreGlobals.MonitoredStateFlags>();
			_serverSummary = new Dictionary<int, CoreGlobals.MonitoredStateFlags>();
			_pageSummary = new Dictionary<int, CoreGlobals.MonitoredStateFlags>(); 
		}

		//Initialize a list of metrics in the group to search for, called by constructors
		public void Add(params int[] metrics)
		{
			foreach (int i in metrics)
			{
				SPMetricInfo temp = MetricCache.Instance.FindMetricInfo(i);

				// Each metric is cloned so that setting Alerted here does not touch the shared
				// copy held in MetricCache; unknown IDs are logged and skipped, not thrown.
				if (temp != null) { SPMetricInfo toAdd = temp.Clone();
				  toAdd.Alerted = false;
					_metrics.Add(toAdd); 
				}
				else { logX.ErrorFormat("Unknown Metric requested in group: {0}", i); }
			}
		}

		//Initialize a list of metrics in the group to search for, called by constructors
		public void Add(List<SPMetricInfo> metrics)
		{
			foreach (SPMetricInfo i in metrics)
			{
				// Cloned for the same reason as above, so the caller's list entries keep their own
				// Alerted values; a null entry in the list would throw.
				SPMetricInfo toAdd = i.Clone();
				toAdd.Alerted = false;
				_metrics.Add(toAdd);
			}
		}

		/// <summary>
		/// Generate a dictionary of unique servers used as monitored urls
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, SPMonitoredServer> GetURLOnlyServers()
		{
			Dictionary<int, SPMonitoredServer> urlServers = new Dictionary<int, SPMonitoredServer>();

			List<SPMonitoredServer> serverList = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMonitoredServers();

			foreach (SPMonitoredServer server in serverList)
			{
				if (server.UsedAsURL)
				{
					// Dictionary.Add throws if two repository servers share an SPServerID.
					urlServers.Add(server.SPServerID, server);
				}
			}
			return urlServers;
		}

		//This is the bulk of the object, finds alert information and summarizes to easy to transport classes
		//  Performed in an isolated function to save results in the object, and not in the service layer.
		//  has to iterate through all severe states to determine the most severe state.
		public void SummarizeAlerts(List<SPAlert> alerts)
		{
			// Every call starts from a fresh state, so results reflect only the alerts passed in
			// this time; an empty list leaves OK, OK_OK, an empty text and top metric -1.
			InitState();
			StringBuilder summary = new StringBuilder();
			// The URL-only servers are loaded from the repository on every call to
			// SummarizeAlerts.
			Dictionary<int, SPMonitoredServer> urlServers = GetURLOnlyServers();


			foreach (SPAlert alert in alerts)
			{
				// Alerts for metrics that are not in this rollup are skipped entirely and affect
				// nothing.
				SPMetricInfo toChange = FindMetric(alert.Metric);
				if (toChange != null)
				{
					// Check for active.  We need to get the metrics in this rollup that have not
					// been alerted on that we have the info on, so only those metrics have the MonitoredState
					// set to ok.  If the metric is not active, then set the alert severity state to OK so it
					// gets properly summarized on the dashboard
					if (alert.Active == false && alert.Severity != CoreGlobals.MonitoredStateFlags.OK)
						alert.Severity = CoreGlobals.MonitoredStateFlags.OK;

					// Alerted is OR-ed, so once any active alert hits this metric it stays true
					// for the rest of the pass; only a new Add resets it to false.
					toChange.Alerted = toChange.Alerted | alert.Active;
					// The top metric is replaced only when this alert makes the overall state
					// strictly worse, so on ties the first alert seen keeps the top slot; the
					// order of the alerts list decides which metric leads.
					if (SetNewState(_overallState, alert.Severity) != _overallState)
					{
						_topMetricID = alert.Metric;
						_topMetricName = toChange.Name;
						_topMetricRank = toChange.Rank;
					}
					_overallState = SetNewState(_overallState, alert.Severity);
					// The old state is folded with the same worst-state rule, taking each alert's
					// prior state from its state event, so the combined event below compares the
					// worst old state with the worst new state.
					_overallOldState = SetNewState(_overallOldState, pullOldState(alert.StateEvent));
					summary.AppendLine(alert.Heading);
					if(alert.Active){
						if (alert.Severity == CoreGlobals.MonitoredStateFlags.Critical) { _criticalAlerts++; }
						if (alert.Severity == CoreGlobals.MonitoredStateFlags.Warning) { _warningAlerts++; }
						// Each farm, server and page keeps the worst severity of its active
						// alerts, so one Critical and one Warning alert on the same farm count as
						// one Critical farm.
						if (_farmSummary.ContainsKey(alert.FarmName)) {
							_farmSummary[alert.FarmName] = SetNewState(_farmSummary[alert.FarmName], alert.Severity); }
						else{ _farmSummary.Add(alert.FarmName, alert.Severity); }
						// Servers that are used as monitored URLs are left out of the server
						// counts, and ID 0 means the alert has no server; such alerts still count
						// toward farms and pages.
						if (alert.SPServerID != 0 && !urlServers.ContainsKey(alert.SPServerID))
						{
							if (_serverSummary.ContainsKey(alert.SPServerID))
							{ _serverSummary[alert.SPServerID] = SetNewState(_serverSummary[alert.SPServerID], alert.Severity); }
							else{ _serverSummary.Add(alert.SPServerID, alert.Severity); }
						}
						if (alert.SPMonitoredPageID != 0) {
							if (_pageSummary.ContainsKey(alert.SPMonitoredPageID))
							{ _pageSummary[alert.SPMonitoredPageID] = SetNewState(_pageSummary[alert.SPMonitoredPageID], alert.Severity); }
							else{ _pageSummary.Add(alert.SPMonitoredPageID, alert.Severity); }
						}
					}
				}
			}
			// The state event is worked out before Disabled is mapped to OK below, so a rollup
			// whose only state is Disabled still reports a transition into Disabled while State
			// reads OK.
			_overallStateEvent = SPAlert.DetermineStateEvent(_overallOldState, _overallState);
			_textSummary = summary.ToString();
			// Disabled is shown on the dashboard as OK once the event has been worked out.
			if (_overallState == CoreGlobals.MonitoredStateFlags.Disabled)
			{
				_overallState = CoreGlobals.MonitoredStateFlags.OK;
			}
		}

		//public interface for searching the list to determine if a metric alert is in an alert state,
		//  (Legacy) used for displaying agent statuses on the non-sharepoint dashboard.
		public bool IsAlerted(int metric)
		{
			SPMetricInfo toCheck = FindMetric(metric);
			// A metric that is not in this rollup reports false rather than throwing.
			if (toCheck == null) { return false; }
			return toCheck.Alerted;
		}

		//finds the metric in the local list of metrics as stored in the class
		protected SPMetricInfo FindMetric(int metric)
		{
			foreach (SPMetricInfo i in _metrics)
			{
				if (i.Metric == metric) { return i; }
			}
			return null;
		}

		//Given the current state and a new state, uses a hierarchical scheme for finding
		//  The worst state, order Critical, Warning, OK, Disabled
		public static CoreGlobals.MonitoredStateFlags SetNewState(CoreGlobals.MonitoredStateFlags currentState, CoreGlobals.MonitoredStateFlags newState)
		{
			// A zero value is treated as no state and never wins against a real one; zero against
			// zero gives zero.
			if (currentState == 0) { return newState; }
			if (newState == 0) { return currentState; }
			// Severity order is Critical > Warning > Disabled > OK: OK yields to anything,
			// Disabled yields only to Warning or Critical, Critical never yields. For example, OK
			// then Disabled gives Disabled, and Disabled then Warning gives Warning.
			switch (currentState)
			{
				case CoreGlobals.MonitoredStateFlags.OK:
					return newState;
				case CoreGlobals.MonitoredStateFlags.Disabled:
					switch (newState)
					{
						case CoreGlobals.MonitoredStateFlags.Disabled:
						case CoreGlobals.MonitoredStateFlags.OK:
							return currentState;
						case CoreGlobals.MonitoredStateFlags.Warning:
						case CoreGlobals.MonitoredStateFlags.Critical:
							return newState;
						default:
							return currentState;
					}
				case CoreGlobals.MonitoredStateFlags.Warning:
					switch (newState)
					{
						case CoreGlobals.MonitoredStateFlags.OK:
						case CoreGlobals.MonitoredStateFlags.Warning:
						case CoreGlobals.MonitoredStateFlags.Disabled:
							return currentState;
						case CoreGlobals.MonitoredStateFlags.Critical:
							return newState;
						default:
							return currentState;
					}
				case CoreGlobals.MonitoredStateFlags.Critical:
					switch (newState)
					{
						case CoreGlobals.MonitoredStateFlags.OK:
						case CoreGlobals.MonitoredStateFlags.Warning:
						case CoreGlobals.MonitoredStateFlags.Critical:
						case CoreGlobals.MonitoredStateFlags.Disabled:
							return currentState;
						default:
							return currentState;
					}
				default:
					return currentState;
			}
		}

		//public interface for figuring out the old state from the state event provided
		public static CoreGlobals.MonitoredStateFlags pullOldState(CoreGlobals.StateEvent stateEvent)
		{
			// Each event name is OLD_NEW, so the old state is the part before the underscore; an
			// unknown event counts as OK.
			switch (stateEvent)
			{
				case CoreGlobals.StateEvent.OK_OK:
				case CoreGlobals.StateEvent.OK_WARNING:
				case CoreGlobals.StateEvent.OK_CRITICAL:
				case CoreGlobals.StateEvent.OK_DISABLED:
					return CoreGlobals.MonitoredStateFlags.OK;
				case CoreGlobals.StateEvent.WARNING_OK:
				case CoreGlobals.StateEvent.WARNING_WARNING:
				case CoreGlobals.StateEvent.WARNING_CRITICAL:
				case CoreGlobals.StateEvent.WARNING_DISABLED:
					return CoreGlobals.MonitoredStateFlags.Warning;
				case CoreGlobals.StateEvent.CRITICAL_OK:
				case CoreGlobals.StateEvent.CRITICAL_WARNING:
				case CoreGlobals.StateEvent.CRITICAL_CRITICAL:
				case CoreGlobals.StateEvent.CRITICAL_DISABLED:
					return CoreGlobals.MonitoredStateFlags.Critical;
				case CoreGlobals.StateEvent.DISABLED_OK:
				case CoreGlobals.StateEvent.DISABLED_WARNING:
				case CoreGlobals.StateEvent.DISABLED_CRITICAL:
				case CoreGlobals.StateEvent.DISABLED_DISABLED:
					return CoreGlobals.MonitoredStateFlags.Disabled;
				default:
					return CoreGlobals.MonitoredStateFlags.OK;
			}
		}


		#region SharePoint Metrics


		//indivudual child of the Rollup organizing 'Server Metrics' into a single object
		public static SPMetricRollup ServerMetricGroup()
		{
			//Locate all metrics that are ServerMetrics as listed in the repository.
			List<SPMetricInfo> TheseAreTheChildren_TakeTheseGirlsAway = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMetricInfo_byGroup(1);
			//create the new Rollup object
			SPMetricRollup temp = new SPMetricRollup("Server Metrics", 1);
			//initialize the metrics to match the ones in the repository
			temp.Add(TheseAreTheChildren_TakeTheseGirlsAway);
			return temp;
		}

		//similar to above, locate the 'Page Metrics' group
		public static SPMetricRollup PageMetricGroup()
		{
			List<SPMetricInfo> TakeTheseGirlsAway_WhoNeedsADecentMiddleClassForTheirFather = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMetricInfo_byGroup(2);
			SPMetricRollup temp = new SPMetricRollup("Page Metrics", 2);
			temp.Add(TakeTheseGirlsAway_WhoNeedsADecentMiddleClassForTheirFather);
			return temp;
		}

		//similar to above, nested one level deeper, Page Metrics->Page Details Metrics
		public static SPMetricRollup PageDetailsMetricGroup()
		{
			List<SPMetricInfo> OhYeahH_TheyreAlright_But_Gonna_Change_All_Their_Evening_Ways = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMetricInfo_byGroup(3);
			SPMetricRollup temp = new SPMetricRollup("Component Analysis Metrics", 3);
			temp.Add(OhYeahH_TheyreAlright_But_Gonna_Change_All_Their_Evening_Ways);
			return temp;
		}

		//similar to above, nested one level deeper, Page Metrics->Page Overall Metrics
		public static SPMetricRollup PageOverallMetricGroup()
		{
			List<SPMetricInfo> OhYeah_But_Theyre_Gonna_Have_To_Change_Their_Colors_At_Night = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMetricInfo_byGroup(4);
			SPMetricRollup temp = new SPMetricRollup("Page Overall Metrics", 4);
			temp.Add(OhYeah_But_Theyre_Gonna_Have_To_Change_Their_Colors_At_Night);
			return temp;
		}



		#endregion SharePoint Metrics
	}

}

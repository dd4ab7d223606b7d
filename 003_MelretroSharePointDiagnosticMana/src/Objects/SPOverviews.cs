using System;
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// What the console shows for one server; the remote control fills it from the repository.
    /// </summary>
    [Serializable]
    public class SPServerOverview
    {
        public SPMonitoredServer server;
        public SPServerMainStatus statusRollup;
        public SPPageStatusRollup pageStatusRollup;
        public SPServerMainStatus liveStatusRollup;
        public SPStatCollection osSnapshot;
        public List<SPOSWMIService> osServices;
        public List<SPOSStatistics> statHistory;
        public List<SPIISStatistics> iisHistory;
        public List<SPAlert> currentAlerts;
        public String IISVersion = "";
        public String IISServiceState = "";
        public String ASPNetVersion = "";
        public bool ServerQuerySucceeded;
    }

    /// <summary>
    /// A monitored page with its alert rollup and one entry per server that loads it.
    /// </summary>
    [Serializable]
    public class SPPageOverview
    {
        public SPMonitoredPage page;
        public SPPageStatusRollup pageStatusRollup;
        public List<SPServerPageOverview> serversForPage;
        public List<SPAlert> currentAlerts;
        public DateTime mostRecentPageLoad = DateTime.MinValue;
    }

    /// <summary>
    /// One server's part in a monitored page: its latest capture, its status, the states of the
    /// page's load, availability and component analysis on it, and its alerted control counts.
    /// The load states start as Disabled: the page is not loaded on the server until the remote
    /// control finds it active there.
    /// </summary>
    [Serializable]
    public class SPServerPageOverview
    {
        public SPMonitoredServer server;
        public SPPageStatistic capture;
        public SPServerMainStatus statusRollup;
        public CoreGlobals.MonitoredStateFlags loadTimeState = CoreGlobals.MonitoredStateFlags.Disabled;
        public CoreGlobals.MonitoredStateFlags loadAvailabilityState = CoreGlobals.MonitoredStateFlags.Disabled;
        public CoreGlobals.MonitoredStateFlags loadDetailsAvailabilityState = CoreGlobals.MonitoredStateFlags.Disabled;
        public DateTime lastComponentAnalysisTime = DateTime.MinValue;
        public int warningHtmlControls;
        public int criticalHtmlControls;
        public int warningWebParts;
        public int criticalWebParts;
        public int warningWebControls;
        public int criticalWebControls;
    }

    /// <summary>
    /// The farm dashboard: the remote control counts pages, servers and content summary alerts by
    /// state and derives farmState from them.
    /// </summary>
    [Serializable]
    public class SPFarmOverview
    {
        public SPMonitoredFarm farm;
        public List<SPAlert> currentAlerts;
        public String sharePointProduct = "";
        public String sharePointVersion = "";
        public String sharePointBuild = "";
        public String caURL = "";
        public int pages_OK;
        public int pages_Warning;
        public int pages_Critical;
        public int pages_Disabled;
        public int servers_Total;
        public int servers_WFE;
        public int servers_OK;
        public int servers_Warning;
        public int servers_Critical;
        public int servers_Disabled;
        public int cs_Critical;
        public int cs_Warning;
        public int cs_Disabled;
        public CoreGlobals.MonitoredStateFlags farmState = CoreGlobals.MonitoredStateFlags.OK;
        public DateTime lastTopologyRefresh = DateTime.MinValue;
        public SPFarmStats currentStats;
        public SPObjectCountsSnapshot ocsnapshot;
    }

    /// <summary>
    /// The latest component analyses of a page on one server, as of a time: the newest statCount
    /// detail captures, the newest with its web controls, web parts and HTML controls.
    /// </summary>
    [Serializable]
    public class SPPageDetailsOverview
    {
        public SPMonitoredServer server;
        public SPMonitoredPage page;
        public List<SPPageDetailStats> detailStats;
        public SPPageDetailStats latest;

        public SPPageDetailsOverview(int SPServerID, int SPMonitoredPageID, int statCount, DateTime AsOfUTC)
        {
            server = RepositoryHelper.GetSPMonitoredServer_byID(SPServerID);
            page = RepositoryHelper.GetSPMonitoredPage_byID(SPMonitoredPageID);
            detailStats = RepositoryHelper.GetSPPageDetailStatsAsOf_bySPServerIDPageID_wMax(SPServerID, SPMonitoredPageID, statCount, AsOfUTC);
            if (detailStats.Count > 0)
            {
                latest = detailStats[0];
                latest.webControls = RepositoryHelper.GetSPPageDetailWebControl(latest.SPDetailStatsID);
                latest.webParts = RepositoryHelper.GetSPPageDetailWebPart(latest.SPDetailStatsID);
                latest.htmlControls = RepositoryHelper.GetSPPageDetailHTMLControl(latest.SPDetailStatsID);
            }
        }
    }
}

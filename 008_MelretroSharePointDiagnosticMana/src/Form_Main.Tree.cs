/*
 * Builds the main window's navigation tree from the collection service and turns a selected node
 * into a view. Each node's Tag is a NodeTarget: a view key, a factory and an optional action run
 * once the view is shown. Several nodes share a key, so one view serves them and the action picks
 * its tab. ShowNode looks the key up in Globals.uiObjectCache and makes the view only on a miss.
 * LoadTree disposes and clears that cache, so a refill makes fresh views from newly read data.
 * Node names such as "farm:3" are the keys that SelectNode finds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The navigation tree: home; each farm with its servers (and each server's areas), its pages
    /// and its content (web applications, site collections); alerts; and the reports by kind, with
    /// the custom reports. Selecting a node shows its view, made once and kept in
    /// Globals.uiObjectCache under the key of what it shows.
    /// </summary>
    public partial class Form_Main
    {
        /// <summary>What a node shows: the key of its view, how to make the view, and what to do on it once shown.</summary>
        private class NodeTarget
        {
            /// <summary>
            /// Shared keys point several nodes at one view. The farm, Servers and Pages nodes all
            /// use "farm:&lt;id&gt;", and a server's node and its four area nodes all use
            /// "server:&lt;id&gt;".
            /// </summary>
            public string ViewKey;
            /// <summary>
            /// Called only when the cache holds no view under ViewKey. A throw here leaves nothing
            /// cached.
            /// </summary>
            public Func<ViewClass> Create;
            /// <summary>
            /// Runs on every showing, including when the view comes from the cache, so it can
            /// switch tabs or record the page.
            /// </summary>
            public Action<ViewClass> Shown;
        }

        /// <summary>The tree's images, one for each TreeIcons member in its order: a state takes the bullet of its colour, a node kind the image of what it shows.</summary>
        private static ImageList CreateTreeImages()
        {
            // Image i is the i-th name from Enum.GetNames, which lists names by value. So
            // (int)icon in AddNode indexes its own image only while TreeIcons values run from 0
            // without gaps.
            ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            foreach (string icon in Enum.GetNames(typeof(TreeIcons)))
                images.Images.Add(TreeImage(icon));
            return images;
        }

        private static Image TreeImage(string icon)
        {
            // State suffixes are tested before base names, so "Farm_Critical" gets the red bullet
            // and "Server_New_NotLicensed" gets the disabled image.
            if (icon.EndsWith("_OK"))
                return Resources.bullet_ball_glass_green_16x16;
            if (icon.EndsWith("_Warning"))
                return Resources.bullet_ball_glass_yellow_16x16;
            if (icon.EndsWith("_Critical"))
                return Resources.bullet_ball_glass_red_16x16;
            if (icon.EndsWith("_Paused") || icon.EndsWith("_Unknown"))
                return Resources.bullet_ball_glass_grey_16x16;
            if (icon.EndsWith("_NotLicensed"))
                return Resources.Disabled_16x16;
            // The part before the first underscore picks the image, so "Server_New" falls through
            // the suffix tests and gets the server image.
            switch (icon.Split('_')[0])
            {
                case "HomePage": return Resources.Home24x24;
                case "Farm": return Resources.farm_16x16;
                case "Server": case "ServersNode": case "Cluster": return Resources.windows_16x16;
                case "Page": case "PagesNode": case "Pages": return Resources.window_16x16;
                case "AlertsNode": return Resources.Warning_16x16;
                case "WebApps": case "WebApp": return Resources.webapp_16x16;
                case "SiteCollection": return Resources.SiteCollection_16x16;
                case "Report": case "CustomReportNode": return Resources.document16x16;
                // Unlisted names ending in "Node", such as "FarmReportNode", get the reports
                // image. Anything else, such as "Overview", gets the information image.
                default: return icon.EndsWith("Node") ? Resources.NavigationPaneReportsSmall : Resources.InformationSmall_16x16;
            }
        }

        /// <summary>The icon of a farm, server or page in a state: paused, or the plain icon moved on by the state's place (OK, Warning, Critical).</summary>
        private static TreeIcons StateIcon(TreeIcons plain, bool active, CoreGlobals.MonitoredStateFlags state)
        {
            // This relies on each plain member being followed by its OK, Warning, Critical and
            // Paused members, in that order. An inactive item takes plain + 4 whatever its state.
            if (!active)
                return plain + 4;
            switch (state)
            {
                // For example, an active farm in Critical state gets TreeIcons.Farm + 3. A state
                // of None, or any other state, keeps the plain icon.
                case CoreGlobals.MonitoredStateFlags.OK: return plain + 1;
                case CoreGlobals.MonitoredStateFlags.Warning: return plain + 2;
                case CoreGlobals.MonitoredStateFlags.Critical: return plain + 3;
                default: return plain;
            }
        }

        private static TreeNode AddNode(TreeNodeCollection parent, string key, string text, TreeIcons icon, string viewKey, Func<ViewClass> create, Action<ViewClass> shown = null)
        {
            // Name is the key that Nodes.Find and SelectNode search for. The same image is used
            // whether or not the node is selected.
            TreeNode node = new TreeNode(text, (int)icon, (int)icon) { Name = key, Tag = new NodeTarget { ViewKey = viewKey, Create = create, Shown = shown } };
            parent.Add(node);
            return node;
        }

        #region Filling

        /// <summary>
        /// Fills the tree again from the service, keeping the node selected. A failed read leaves
        /// its farms out, with the error in the status bar.
        /// </summary>
        internal void LoadTree()
        {
            // Nodes are rebuilt below, so the selection is remembered by key and found again at
            // the end.
            string selected = treeNavigation.SelectedNode == null ? null : treeNavigation.SelectedNode.Name;
            treeNavigation.BeginUpdate();
            try
            {
                treeNavigation.Nodes.Clear();
                // The view on screen is still parented in viewPanel, so it is kept alive. The
                // other cached views are disposed and will be made again from fresh data.
                foreach (ViewClass cached in Globals.uiObjectCache.Values)
                    if (cached != currentView)
                        cached.Dispose();
                Globals.uiObjectCache.Clear();
                AddNode(treeNavigation.Nodes, "home", "Home", TreeIcons.HomePage, "home", () => new View_Home());
                // Home is added before this block and Alerts and Reports after it, so a failed
                // farm read still leaves them in the tree, along with any farms added before the
                // error.
                try
                {
                    // The site-collection read goes in as a method group, and AddFarmNode calls it
                    // once for each web application.
                    foreach (SPMonitoredFarm farm in API.RemoteControl.GetFarms())
                        AddFarmNode(farm, API.RemoteControl.GetServers(farm.SPFarmID), API.RemoteControl.GetPagesForFarm(farm.SPFarmID),
                                    API.RemoteControl.GetWebAppsForFarm(farm.SPFarmID), API.RemoteControl.GetSiteCollectionsForWebApp);
                }
                catch (Exception ex)
                {
                    ShowServiceError(ex);
                }
                AddNode(treeNavigation.Nodes, "alerts", "Alerts", TreeIcons.AlertsNode, "alerts", () => new View_Alerts(new SPAlertFilter()));
                AddReportNodes();
            }
            finally
            {
                treeNavigation.EndUpdate();
            }
            // The key's node can be gone after the refill, for example a page removed meanwhile;
            // SelectNode then returns false and the old selection is not restored.
            if (selected != null)
                SelectNode(selected);
        }

        /// <summary>A farm's node, before the alerts and reports: its servers with their areas, its pages, and its content.</summary>
        internal void AddFarmNode(SPMonitoredFarm farm, List<SPMonitoredServer> servers, List<SPMonitoredPage> pages,
                                  List<SPWebApplication> webApps, Func<string, List<SPSiteCollection>> siteCollectionsOf)
        {
            string farmKey = "farm:" + farm.SPFarmID;
            Func<ViewClass> farmView = () => new FarmView(farm);
            TreeNodeCollection roots = treeNavigation.Nodes;
            // Looking up Alerts lets this method also be called on a filled tree and still put the
            // farm above Alerts. During LoadTree, Alerts is not added yet, so at is -1 and the
            // farm is appended.
            int at = roots.IndexOfKey("alerts");
            TreeNode farmNode = new TreeNode(farm.FarmNameFriendly) { Name = farmKey };
            farmNode.ImageIndex = farmNode.SelectedImageIndex = (int)StateIcon(TreeIcons.Farm, farm.Active, farm.ServerState);
            // The farm's own node and its Servers node both open tab 0 of the shared FarmView; the
            // Pages node opens tab 2.
            farmNode.Tag = new NodeTarget { ViewKey = farmKey, Create = farmView, Shown = v => ((FarmView)v).ShowTab(0) };
            if (at < 0)
                roots.Add(farmNode);
            else
                roots.Insert(at, farmNode);

            TreeNode serversNode = AddNode(farmNode.Nodes, farmKey + "/servers", "Servers", TreeIcons.ServersNode, farmKey, farmView, v => ((FarmView)v).ShowTab(0));
            foreach (SPMonitoredServer server in servers)
            {
                string serverKey = "server:" + server.SPServerID;
                Func<ViewClass> serverView = () => new ServerView(server);
                // A SQL cluster main server gets the cluster icon whatever its licence. An
                // unlicensed server gets a NotLicensed icon next. Otherwise StateIcon gets state
                // None, so only active against paused shows: an inactive new server, for example,
                // gets Server_New + 4.
                TreeIcons icon = server.IsSQLClusterMain ? TreeIcons.Cluster
                    : !server.HasActiveLicense ? (server.IsNewServer ? TreeIcons.Server_New_NotLicensed : TreeIcons.Server_NotLicensed)
                    : StateIcon(server.IsNewServer ? TreeIcons.Server_New : TreeIcons.Server, server.Active, CoreGlobals.MonitoredStateFlags.None);
                TreeNode serverNode = AddNode(serversNode.Nodes, serverKey, server.ServerName, icon, serverKey, serverView);
                // These four area nodes share the server node's key and view, and each only
                // switches that view's tab.
                AddNode(serverNode.Nodes, serverKey + "/overview", "Overview", TreeIcons.Overview, serverKey, serverView, v => ((ServerView)v).ShowTab(ServerView.Tab.Overview));
                AddNode(serverNode.Nodes, serverKey + "/resources", "Resources", TreeIcons.Resource, serverKey, serverView, v => ((ServerView)v).ShowTab(ServerView.Tab.Resources));
                AddNode(serverNode.Nodes, serverKey + "/sharepoint", "SharePoint", TreeIcons.SharePoint, serverKey, serverView, v => ((ServerView)v).ShowTab(ServerView.Tab.SharePoint));
                AddNode(serverNode.Nodes, serverKey + "/pages", "Pages", TreeIcons.Pages, serverKey, serverView, v => ((ServerView)v).ShowTab(ServerView.Tab.Pages));
            }

            TreeNode pagesNode = AddNode(farmNode.Nodes, farmKey + "/pages", "Pages", TreeIcons.PagesNode, farmKey, farmView, v => ((FarmView)v).ShowTab(2));
            foreach (SPMonitoredPage page in pages)
            {
                // A page with no status yet gets state None, and so the plain page icon, or the
                // paused one when inactive.
                TreeIcons icon = StateIcon(TreeIcons.Page, page.Active, page.pageStatus == null ? CoreGlobals.MonitoredStateFlags.None : page.pageStatus.State);
                // The node key equals the view key, "page:<id>", which is the key ShowPageNode
                // searches for. Each showing adds the page to the recently used list.
                AddNode(pagesNode.Nodes, "page:" + page.SPMonitoredPageID, page.PageTitle, icon, "page:" + page.SPMonitoredPageID,
                        () => new View_MonitoredPage(page.SPMonitoredPageID), v => Globals.PageMruList.Add(page.SPMonitoredPageID));
            }

            // The content key is separate from the farm key, so the Content node gets its own
            // FarmView instance, built with the last argument true.
            string contentKey = "content:" + farm.SPFarmID;
            TreeNode contentNode = AddNode(farmNode.Nodes, contentKey, "Content", TreeIcons.WebApps, contentKey, () => new FarmView(farm, null, null, true));
            foreach (SPWebApplication webApp in webApps)
            {
                string webAppKey = "webapp:" + webApp.WebAppID;
                TreeNode webAppNode = AddNode(contentNode.Nodes, webAppKey, webApp.WebAppName, TreeIcons.WebApp, webAppKey, () => new FarmView(farm, webApp, null, false));
                // One service call per web application. A farm with three web applications makes
                // three reads here.
                foreach (SPSiteCollection sc in siteCollectionsOf(webApp.WebAppID))
                    AddNode(webAppNode.Nodes, "sc:" + sc.SCID, sc.URL, TreeIcons.SiteCollection, "sc:" + sc.SCID, () => new FarmView(farm, webApp, sc, false));
            }
        }

        /// <summary>The reports by kind, and the custom reports the service keeps.</summary>
        private void AddReportNodes()
        {
            // The report group nodes and Custom Reports share the "reports" key with this node, so
            // all of them show one View_Reports with no report chosen.
            TreeNode reports = AddNode(treeNavigation.Nodes, "reports", "Reports", TreeIcons.ReportsNode, "reports", () => new View_Reports());
            AddReportGroup(reports, "Farm Reports", TreeIcons.FarmReportNode,
                           ReportTypes.ActiveAlerts, ReportTypes.AlertHistoryFarm, ReportTypes.FarmSummary, ReportTypes.SQLServerInventoryReport);
            AddReportGroup(reports, "Server Reports", TreeIcons.ServerReportNode, ReportTypes.AlertHistory, ReportTypes.CPUSummary);
            AddReportGroup(reports, "Page Reports", TreeIcons.PageReportNode, ReportTypes.AlertHistoryPages, ReportTypes.TopPages);
            AddReportGroup(reports, "Content Summary Reports", TreeIcons.ContentSummaryReportNode,
                           ReportTypes.AlertHistoryContentSummary, ReportTypes.WebApplicationSummary, ReportTypes.ContentDatabaseSummary,
                           ReportTypes.TopWebApplications, ReportTypes.TopSiteCollections, ReportTypes.TopSites);
            AddNode(reports.Nodes, "customreports", "Custom Reports", TreeIcons.CustomReportsNode, "reports", () => new View_Reports());
            try
            {
                // A failed read is only traced, not shown. The fixed report nodes stay, and Custom
                // Reports is left empty or partly filled.
                foreach (SPCustomReport report in API.RemoteControl.GetCustomReports())
                    AddCustomReportNode(report);
            }
            catch (Exception ex)
            {
                if (Globals.TraceLog != null)
                    Globals.TraceLog.Error("Form_Main.AddReportNodes", ex);
            }
        }

        /// <summary>A custom report's node under Custom Reports: the user's own metric summary report.</summary>
        internal void AddCustomReportNode(SPCustomReport report)
        {
            // Needs the Custom Reports node to exist, as AddReportNodes makes it before calling
            // here; Find otherwise returns an empty array and [0] throws.
            TreeNode custom = treeNavigation.Nodes.Find("customreports", true)[0];
            AddNode(custom.Nodes, "custom:" + report.ReportID, report.ReportName, TreeIcons.CustomReportNode, "custom:" + report.ReportID,
                    () => ReportView(report.ReportName, new MetricSummaryCustomReport { CustomReportID = report.ReportID }));
        }

        private static void AddReportGroup(TreeNode reports, string text, TreeIcons icon, params ReportTypes[] types)
        {
            // Group keys use the icon name, for example "reports/FarmReportNode", which keeps each
            // group's key distinct.
            TreeNode group = AddNode(reports.Nodes, "reports/" + icon, text, icon, "reports", () => new View_Reports());
            foreach (ReportTypes type in types)
            {
                // The factory lambda captures this copy, so each node makes the report of its own
                // type.
                ReportTypes shown = type;
                // The key and view key use the enum name, for example "report:TopPages", so each
                // report type gets one cached view.
                AddNode(group.Nodes, "report:" + type, ReportsHelpers.GetReportTitle(type), TreeIcons.Report, "report:" + type,
                        () => ReportView(ReportsHelpers.GetReportTitle(shown), CreateReport(shown)));
            }
        }

        private static View_Reports ReportView(string title, ReportControl report)
        {
            View_Reports view = new View_Reports();
            view.ShowReport(title, report);
            return view;
        }

        /// <summary>The report control of a report type.</summary>
        internal static ReportControl CreateReport(ReportTypes type)
        {
            switch (type)
            {
                case ReportTypes.ActiveAlerts: return new ActiveAlerts();
                case ReportTypes.AlertHistory: return new AlertHistory();
                case ReportTypes.AlertHistoryFarm: return new AlertHistoryFarm();
                case ReportTypes.AlertHistoryPages: return new AlertHistoryPages();
                case ReportTypes.AlertHistoryContentSummary: return new AlertHistoryContentSummary();
                case ReportTypes.FarmSummary: return new FarmSummary();
                case ReportTypes.WebApplicationSummary: return new WebApplicationSummary();
                case ReportTypes.ContentDatabaseSummary: return new ContentDatabaseSummary();
                case ReportTypes.SQLServerInventoryReport: return new SQLServerInventory();
                case ReportTypes.TopPages: return new TopPages();
                case ReportTypes.TopSites: return new TopSites();
                case ReportTypes.TopSiteCollections: return new TopSiteCollections();
                case ReportTypes.TopWebApplications: return new TopWebApplications();
                case ReportTypes.CPUSummary: return new CPUSummaryReport();
                // A type not listed here gets a custom metric summary report with no report ID
                // set.
                default: return new MetricSummaryCustomReport();
            }
        }

        #endregion

        #region Selecting

        /// <summary>Selects the node of the key, which shows its view; false when the tree has no such node.</summary>
        internal bool SelectNode(string key)
        {
            TreeNode[] found = treeNavigation.Nodes.Find(key, true);
            if (found.Length == 0)
                return false;
            // Assigning the node that is already selected would not change the selection, so that
            // node is shown directly.
            if (treeNavigation.SelectedNode == found[0])
                ShowNode(found[0]);
            else
                treeNavigation.SelectedNode = found[0];
            return true;
        }

        /// <summary>Shows the node's view, made the first time; a view that fails to open is reported and the one shown stays.</summary>
        private void ShowNode(TreeNode node)
        {
            NodeTarget target = node.Tag as NodeTarget;
            if (target == null)
                return;
            try
            {
                Cursor = Cursors.WaitCursor;
                ViewClass view;
                // The first node shown for a key creates the view, and later nodes with the same
                // key reuse it.
                if (!Globals.uiObjectCache.TryGetValue(target.ViewKey, out view))
                {
                    view = target.Create();
                    Globals.uiObjectCache[target.ViewKey] = view;
                }
                // When moving between nodes that share a view, for example from the farm node to
                // its Pages node, the view stays in place and only Shown runs.
                if (view != currentView)
                    ShowView(view);
                if (target.Shown != null)
                    target.Shown(view);
                // History is recorded only after the view is shown; a throw above skips it.
                AddToHistory(node.Name);
            }
            catch (Exception ex)
            {
                Messaging.ShowException("Unable to show " + node.Text + ".", ex);
            }
            finally
            {
                // The cursor is reset even when showing the view failed.
                Cursor = Cursors.Default;
            }
        }

        #endregion
    }
}

/*
 * Shows one monitored server in four tabs and owns the server overview they display. DisplayView
 * reads that overview from the service, either current or as of Globals.historicalAsOf. It shows
 * any read error above the tabs, then refreshes the area views of every tab. The live-refresh and
 * current/historical commands set Globals fields and refresh. UpdateRibbonButtons lets each tab
 * draw that shared state on its own ribbon.
 */
using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    /// <summary>
    /// One monitored server: its tabs (overview, resources, SharePoint, pages) over the server
    /// overview read from the service, current or as of Globals.historicalAsOf.
    /// </summary>
    public class ServerView : ViewClass
    {
        /// <summary>
        /// Each value is the index of its tab page; ShowTab casts it straight to
        /// TabControl.SelectedIndex.
        /// </summary>
        public enum Tab
        {
            Overview = 0,
            Resources = 1,
            SharePoint = 2,
            Pages = 3
        }

        public SPMonitoredServer server;
        public SPServerOverview _serverOverview;
        private readonly System.Windows.Forms.TabControl tabs = new System.Windows.Forms.TabControl { Dock = DockStyle.Fill };
        private readonly Label labelError = new Label { Dock = DockStyle.Top, AutoSize = true, Visible = false, ForeColor = System.Drawing.Color.DarkRed };
        private readonly ServerTabViewClass[] serverTabs;

        public ServerView(SPMonitoredServer monitoredServer)
        {
            server = monitoredServer;
            helpTopic = SPDMHelp.View_MultipleServers;
            serverTabs = new ServerTabViewClass[]
            {
                new ServerTab_Overview(this),
                new ServerTab_Resources(this),
                new ServerTab_SharePoint(this),
                new ServerTab_Pages(this)
            };
            // The names, serverTabs and the Tab enum share one order, so index i is the same tab
            // in all three.
            string[] names = { "Overview", "Resources", "SharePoint", "Pages" };
            for (int i = 0; i < serverTabs.Length; i++)
            {
                TabPage page = new TabPage(names[i]);
                serverTabs[i].Dock = DockStyle.Fill;
                page.Controls.Add(serverTabs[i]);
                tabs.TabPages.Add(page);
            }
            tabs.SelectedIndexChanged += (s, e) => ShowCurrentTab();
            Controls.Add(tabs);
            // labelError is added after tabs, so it is docked first and sits at the top, and the
            // tab control fills the rest.
            Controls.Add(labelError);
        }

        public ServerTabViewClass CurrentTab
        {
            get { return serverTabs[tabs.SelectedIndex]; }
        }

        public void ShowTab(Tab tab)
        {
            // Setting SelectedIndex to its present value raises no SelectedIndexChanged, so the
            // else branch shows the tab directly.
            if (tabs.SelectedIndex != (int)tab)
                tabs.SelectedIndex = (int)tab;
            else
                ShowCurrentTab();
        }

        private void ShowCurrentTab()
        {
            // Records the chosen tab index globally, then shows the tab's current area. The first
            // time, when CurrentArea is below zero, it shows area 0.
            Globals.serverTab = tabs.SelectedIndex;
            ServerTabViewClass tab = CurrentTab;
            tab.ShowAreaView(tab.CurrentArea < 0 ? 0 : tab.CurrentArea);
        }

        public override void ShowView()
        {
            viewVisible = true;
            DisplayView();
        }

        public override void RefreshView()
        {
            DisplayView();
        }

        public override void ClearView()
        {
            // Drops the overview and clears every area of every tab, not only the visible one.
            _serverOverview = null;
            foreach (ServerTabViewClass tab in serverTabs)
                foreach (TabAreaViewClass area in tab.AreaViews)
                    area.ClearView();
        }

        /// <summary>
        /// Reads the server overview, then redraws the tab shown. When the service fails, the error
        /// is shown above the tabs and the areas show that no data is available.
        /// </summary>
        protected override void DisplayView()
        {
            try
            {
                // Historical reads pass Globals.historicalAsOf converted to UTC; current reads
                // omit the date.
                _serverOverview = Globals.showCurrentData
                    ? API.RemoteControl.GetServerOverview(server.SPServerID, 0)
                    : API.RemoteControl.GetServerOverview(server.SPServerID, 0, Globals.historicalAsOf.ToUniversalTime());
                labelError.Visible = false;
            }
            catch (Exception ex)
            {
                // A failed read leaves _serverOverview null, so the areas drawn below show that no
                // data is available rather than stale data.
                _serverOverview = null;
                labelError.Text = "Unable to read the server's data: " + ex.Message;
                labelError.Visible = true;
                if (Globals.TraceLog != null)
                    Globals.TraceLog.Error("ServerView.DisplayView", ex);
            }
            // All four tabs refresh their area views after each read, whether it succeeded or
            // failed.
            foreach (ServerTabViewClass tab in serverTabs)
                tab.RefreshAreaViews();
            // When the current tab has not shown an area yet, ShowCurrentTab picks one.
            if (CurrentTab.CurrentArea < 0)
                ShowCurrentTab();
        }

        #region Live and historical data

        public bool LiveRefreshEnabled
        {
            get { return Globals.liveRefreshEnabled; }
        }

        public void PauseLiveRefresh()
        {
            // Pausing changes only the global flag and redraws nothing.
            Globals.liveRefreshEnabled = false;
        }

        public void ResumeLiveRefresh()
        {
            Globals.liveRefreshEnabled = true;
            // Resuming reads fresh data at once through RefreshView.
            RefreshView();
        }

        public void SetViewCurrentData()
        {
            Globals.showCurrentData = true;
            RefreshView();
        }

        public void SetViewHistoricalData()
        {
            SetViewHistoricalData(Globals.historicalAsOf);
        }

        public void SetViewHistoricalData(DateTime asOf)
        {
            // Both historical overloads end here. The flag and the date are set before
            // RefreshView, so DisplayView reads at the new date.
            Globals.showCurrentData = false;
            Globals.historicalAsOf = asOf;
            RefreshView();
        }

        /// <summary>
        /// Shows the live-refresh and current/historical state on a tab's ribbon. Items a ribbon
        /// does not have are passed as null.
        /// </summary>
        public void UpdateRibbonButtons(RibbonPanel ribbon, ButtonItem liveRefreshButton, CheckBoxItem currentCheck, CheckBoxItem historicalCheck,
                                        LabelItem historicalDateLabel, LabelItem historicalTimeLabel, ButtonItem historicalDateButton, ButtonItem historicalTimeButton)
        {
            if (liveRefreshButton != null)
            {
                // The live refresh button is enabled only while current data is shown, and its
                // text names the action a click will take.
                liveRefreshButton.Text = Globals.liveRefreshEnabled ? "Pause Live Refresh" : "Resume Live Refresh";
                liveRefreshButton.Enabled = Globals.showCurrentData;
            }
            if (currentCheck != null)
                currentCheck.Checked = Globals.showCurrentData;
            if (historicalCheck != null)
                historicalCheck.Checked = !Globals.showCurrentData;
            if (historicalDateLabel != null)
                historicalDateLabel.Text = Globals.historicalAsOf.ToShortDateString();
            if (historicalTimeLabel != null)
                historicalTimeLabel.Text = Globals.historicalAsOf.ToShortTimeString();
            // With no separate time button, the date button carries the whole date and time; with
            // one, it carries the date only.
            if (historicalDateButton != null)
                historicalDateButton.Text = historicalTimeButton == null ? Globals.historicalAsOf.ToString() : Globals.historicalAsOf.ToShortDateString();
            if (historicalTimeButton != null)
                historicalTimeButton.Text = Globals.historicalAsOf.ToShortTimeString();
            if (ribbon != null)
                ribbon.Invalidate();
        }

        #endregion

        #region Commands

        /// <summary>Opens the server's alert thresholds; saved changes refresh the view.</summary>
        public DialogResult EditAlertThresholds()
        {
            AlertThresholdsServerLevel thresholds = new AlertThresholdsServerLevel();
            // Thresholds are loaded for this server before the dialog opens. Only OK triggers a
            // refresh, and the dialog's result is returned to the caller.
            thresholds.LoadData(server.SPServerID);
            DialogResult result = Form_AlertThresholds.Edit(this, "Alert thresholds - " + server.ServerName, thresholds, SPDMHelp.Window_AlertingServer);
            if (result == DialogResult.OK)
                RefreshView();
            return result;
        }

        /// <summary>Asks the service to collect the performance metrics of the server's farm now.</summary>
        public void CollectDataNow()
        {
            try
            {
                // The job is requested for the server's whole farm, by SPFarmID. A failure is
                // shown in a message box and not rethrown.
                API.RemoteControl.RunJob_GatherServerPerfMetrics(server.SPFarmID);
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to request the collection of server metrics.\r\n\r\nError: " + ex.Message);
            }
        }

        #endregion
    }
}

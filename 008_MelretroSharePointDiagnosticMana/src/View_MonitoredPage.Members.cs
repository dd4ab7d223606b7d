/*
 * Shows one monitored page across a tab control: summary details, a web front end list,
 * availability and load-time charts, and graph and page-detail sub views. The constructor wires
 * six PageChartManager instances to the designer's charts and to the graphs sub view's charts, and
 * creates the three sub views with this view as their owner. DisplayView clears everything and
 * reads the page overview and 30 days of page statistics from the collection service. It then
 * fills the header, rebuilds the WFE list, counts its rows and hands the statistics to the chart
 * managers. That order matters because ShowCounts reads the rows LoadWfeList leaves behind.
 * Handlers switch tabs, open the page address, reload the WFE list and resize graphs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// One monitored page: its state on each web front end, its load time and availability
    /// charts, the component analysis of the page on a chosen WFE, and its graphs over time.
    /// </summary>
    public partial class View_MonitoredPage
    {
        #region Designer fields

        /// <summary>
        /// This container is disposed in Dispose along with the view.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel View_MonitoredPage_Fill_Panel;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPageViewContainer;
        private DevComponents.DotNetBar.TabControl tabControl;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanelSummary;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel1;
        private System.Windows.Forms.SplitContainer panelBottom;
        private System.Windows.Forms.Panel panelMiddle;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkShowAllWfes;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.OwnerDrawListView listServers;
        private System.Windows.Forms.ColumnHeader colWfeIcon;
        private System.Windows.Forms.ColumnHeader colWfeServer;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader colWfeLoad;
        private System.Windows.Forms.ColumnHeader colHtmlControls;
        private System.Windows.Forms.ColumnHeader colWebParts;
        private System.Windows.Forms.ColumnHeader colWebControls;
        private System.Windows.Forms.ColumnHeader colWfeResources;
        private System.Windows.Forms.ColumnHeader colWfeWeb;
        private System.Windows.Forms.ColumnHeader colWfeSQL;
        private System.Windows.Forms.ColumnHeader colWfeSharePoint;
        private System.Windows.Forms.ColumnHeader dateComponentAnalysis;
        private System.Windows.Forms.ContextMenuStrip listContextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuViewPageDetails;
        private System.Windows.Forms.ToolStripMenuItem menuViewServerPerformanceDetails;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem menuRefresh;
        private System.Windows.Forms.ImageList image16;
        private DividerLabel dividerWfes;
        private DevComponents.DotNetBar.LabelX labelWfesSpacer;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panelLeftGraph;
        private System.Windows.Forms.LinkLabel linkViewGraphs1;
        private DravoTec.WinForms.Chart chartAvailability;
        private System.Windows.Forms.Panel panelRightGraph;
        private System.Windows.Forms.LinkLabel linkViewGraphs2;
        private DravoTec.WinForms.Chart chartLoadTime;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.StatusPanel panelLoadError;
        private System.Windows.Forms.Panel panelTop;
        private DividerLabel dividerActiveAlerts;
        private DividerLabel dividerWfeServerStatus;
        private DividerLabel dividerWfePageStatus;
        private System.Windows.Forms.LinkLabel labelPageAddress_Value;
        private System.Windows.Forms.Label labelWarningPage_Value;
        private System.Windows.Forms.Label labelCriticalPage_Value;
        private System.Windows.Forms.Label labelOKPage_Value;
        private System.Windows.Forms.Label labelWarningPage;
        private System.Windows.Forms.Label labelCriticalPage;
        private System.Windows.Forms.Label labelOKPage;
        private System.Windows.Forms.LinkLabel linkViewAlerts;
        private System.Windows.Forms.Label labelWarningAlerts;
        private System.Windows.Forms.Label labelCriticalAlerts;
        private System.Windows.Forms.Label labelWarningAlerts_Value;
        private System.Windows.Forms.Label labelCriticalAlerts_Value;
        private DevComponents.DotNetBar.LabelX labelOverallStatus;
        private System.Windows.Forms.PictureBox pictureOverallStatus;
        private DevComponents.DotNetBar.LabelX labelSchedule_Value;
        private DevComponents.DotNetBar.LabelX labelSchedule;
        private DevComponents.DotNetBar.LabelX labelPageWFEs_Value;
        private DevComponents.DotNetBar.LabelX labelPageOptions_Value;
        private DevComponents.DotNetBar.LabelX labelPageName_Value;
        private DevComponents.DotNetBar.LabelX labelPageWFEs;
        private DevComponents.DotNetBar.LabelX labelPageOptions;
        private DevComponents.DotNetBar.LabelX labelPageName;
        private DevComponents.DotNetBar.LabelX labelPageAddress;
        private System.Windows.Forms.Label labelWarning_Value;
        private System.Windows.Forms.Label labelCritical_Value;
        private System.Windows.Forms.Label labelOK_Value;
        private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.Label labelCritical;
        private System.Windows.Forms.Label labelOK;
        private DevComponents.DotNetBar.LabelX labelViewTitle;
        private DevComponents.DotNetBar.TabItem tabSummary;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanelGraphs;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPageGraphs;
        private System.Windows.Forms.Panel panelAvailability;
        private System.Windows.Forms.PictureBox picturePageAvailability;
        private DravoTec.WinForms.Chart chartPageAvailability;
        private System.Windows.Forms.Panel panelPageLoad;
        private System.Windows.Forms.PictureBox picturePageLoadTime;
        private DravoTec.WinForms.Chart chartPageLoadTime;
        private DevComponents.DotNetBar.TabItem tabGraphs;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private System.Windows.Forms.Panel panelPageDetails;
        private System.Windows.Forms.Panel panel3;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanel2;
        private DevComponents.DotNetBar.RibbonBar ribbonBarDetailsFilter;
        private DevComponents.DotNetBar.ItemContainer itemContainer5;
        private DevComponents.DotNetBar.CheckBoxItem checkFilterHtmlControls;
        private DevComponents.DotNetBar.CheckBoxItem checkFilterWebParts;
        private DevComponents.DotNetBar.CheckBoxItem checkFilterWebControls;
        private DevComponents.DotNetBar.ItemContainer itemContainer6;
        private DevComponents.DotNetBar.CheckBoxItem checkFilterPoor;
        private DevComponents.DotNetBar.CheckBoxItem checkFilterFair;
        private DevComponents.DotNetBar.CheckBoxItem checkFilterGood;
        private DevComponents.DotNetBar.RibbonBar ribbonBar1;
        private DevComponents.DotNetBar.ButtonItem buttonPageSummary;
        private DevComponents.DotNetBar.ButtonItem buttonPageDetails;
        private DevComponents.DotNetBar.RibbonBar ribbonBar4;
        private DevComponents.DotNetBar.ItemContainer itemContainerWFE;
        private DevComponents.DotNetBar.ItemContainer itemContainerComboBox;
        private DevComponents.DotNetBar.LabelItem labelItem3;
        private DevComponents.DotNetBar.ComboBoxItem comboWfes;
        private DevComponents.Editors.ComboItem comboItem1;
        private DevComponents.Editors.ComboItem comboItem2;
        private DevComponents.Editors.ComboItem comboItem3;
        private DevComponents.DotNetBar.TabItem tabPageDetails;
        private DevComponents.DotNetBar.Controls.GroupPanel groupProductBanner;
        private System.Windows.Forms.Label labelBannerTitle;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.ShadowLabel labelSnapshot;
        private DevComponents.DotNetBar.LabelX labelWfes;
        private DevComponents.DotNetBar.LabelX labelX7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList image48;
        private DevComponents.DotNetBar.LabelItem labelItem4;
        private System.Drawing.SizeF AutoScaleDimensions;
        private System.Drawing.Font Font;
        private System.Drawing.Size Size;
        #endregion

        #region State

        /// <summary>
        /// Set once by the constructor and used for every service read of this page.
        /// </summary>
        private readonly int pageId;
        /// <summary>
        /// This field is null until a read succeeds, and again after ClearView or a failed read.
        /// The show-all-WFEs handler uses null to skip reloading.
        /// </summary>
        private SPPageOverview _pageOverview;
        /// <summary>
        /// Cleared together with comboWfes' items in ClearView.
        /// </summary>
        private List<int> WFEIds = new List<int>();
        private string SelectedWfe = "";
        /// <summary>
        /// −1 means no WFE is chosen. ClearView resets LoadedWfeId but leaves SelectedWfe and
        /// SelectedWfeId alone, so the chosen WFE survives a refresh while whatever was loaded for
        /// it is forgotten.
        /// </summary>
        private int SelectedWfeId = -1;
        private int LoadedWfeId = -1;
        private bool inComboChange;
        private int sortColumn = -1;

        /// <summary>The component analysis of the page on the selected WFE, once loaded.</summary>
        public SPPageDetailsOverview PageDetailsOverview;
        public SPServerPageOverview ServerPageOverview;
        public PerformanceData performanceData = new PerformanceData();
        public bool DoComponentAnalysis;
        public bool PagexServerActive;

        /// <summary>
        /// Every filter starts true, so all control kinds and all ratings show until a filter is
        /// unchecked.
        /// </summary>
        public bool filterShowHtmlControls = true;
        public bool filterShowWebParts = true;
        public bool filterShowWebControls = true;
        public bool filterShowOKControls = true;
        public bool filterShowFairControls = true;
        public bool filterShowPoorControls = true;

        /// <summary>
        /// In the constructor, each manager is given true for an availability chart and false for a
        /// load time chart.
        /// </summary>
        private PageChartManager _chartManagerAvail;
        private PageChartManager _chartManagerLoad;
        private PageChartManager _chartManagerPageAvail;
        private PageChartManager _chartManagerPageLoad;
        private PageChartManager _chartManagerPageDetailAvail;
        private PageChartManager _chartManagerPageDetailLoad;
        private PageSummaryView pageSummary;
        private PageDetailsView pageDetails;
        private PageGraphsView pageGraphs;

        #endregion

        public View_MonitoredPage(int monitoredPageId)
        {
            pageId = monitoredPageId;
            // The designer's controls must exist before the chart managers below, which take
            // chartAvailability and the other charts as arguments.
            InitializeComponent();
            helpTopic = SPDMHelp.View_Page;
            _chartManagerAvail = new PageChartManager(chartAvailability, true);
            _chartManagerLoad = new PageChartManager(chartLoadTime, false);
            _chartManagerPageAvail = new PageChartManager(chartPageAvailability, true);
            _chartManagerPageLoad = new PageChartManager(chartPageLoadTime, false);
            pageSummary = new PageSummaryView(this) { Dock = DockStyle.Fill };
            pageDetails = new PageDetailsView(this) { Dock = DockStyle.Fill };
            // The graphs sub view is created before its two managers because they are bound to its
            // chartAvailability and chartLoadTime.
            pageGraphs = new PageGraphsView(this) { Dock = DockStyle.Fill };
            _chartManagerPageDetailAvail = new PageChartManager(pageGraphs.chartAvailability, true);
            _chartManagerPageDetailLoad = new PageChartManager(pageGraphs.chartLoadTime, false);
        }

        public int PageId
        {
            get { return pageId; }
        }

        /// <summary>The WFE chosen for the component analysis, or a negative ID when there is none.</summary>
        public int SelectedWebFrontEndId
        {
            get { return SelectedWfeId; }
        }

        #region ViewClass

        public override void ShowView()
        {
            viewVisible = true;
            DisplayView();
        }

        /// <summary>
        /// While the view is hidden, a refresh only sets needsRedraw and makes no service calls.
        /// </summary>
        public override void RefreshView()
        {
            if (viewVisible)
                DisplayView();
            else
                needsRedraw = true;
        }

        public override void ClearView()
        {
            // Setting the overview to null also makes checkShowAllWfes_CheckedChanged do nothing
            // until the next successful read.
            _pageOverview = null;
            LoadedWfeId = -1;
            listServers.Items.Clear();
            comboWfes.Items.Clear();
            WFEIds.Clear();
            // Clearing all six managers keeps any chart from showing the previous page's data
            // after a refresh or a failed read.
            foreach (PageChartManager manager in new[] { _chartManagerAvail, _chartManagerLoad, _chartManagerPageAvail, _chartManagerPageLoad, _chartManagerPageDetailAvail, _chartManagerPageDetailLoad })
                manager.ClearChartData();
        }

        /// <summary>
        /// Reads the page's overview (current or as of Globals.historicalAsOf) and its last 30 days
        /// of load statistics, then shows the header, the WFE list and the charts. A failed read
        /// shows the service's error in the list's place.
        /// </summary>
        protected override void DisplayView()
        {
            // The flag is reset and the view cleared before the reads, so a failure leaves an
            // empty view under the error panel.
            needsRedraw = false;
            ClearView();
            try
            {
                Cursor = Cursors.WaitCursor;
                // The end time is now for live data, or the historical point converted to UTC. For
                // example, 12:00 local at UTC+2 becomes 10:00 UTC, and the statistics then cover
                // the 30 days ending at 10:00 UTC.
                DateTime endUtc = Globals.showCurrentData ? DateTime.UtcNow : Globals.historicalAsOf.ToUniversalTime();
                _pageOverview = Globals.showCurrentData
                    ? API.RemoteControl.GetPageOverview(pageId)
                    : API.RemoteControl.GetPageOverview(pageId, endUtc);
                // The same end time is used as for the overview, so the header and the charts
                // describe the same moment.
                List<SPPageStatistic> stats = API.RemoteControl.GetPageStatsOverTime(pageId, endUtc.AddDays(-30), endUtc);
                ShowHeader();
                // LoadWfeList has to run before ShowCounts, which counts the rows it leaves in
                // listServers.
                int wfeCount = LoadWfeList();
                ShowCounts(wfeCount);
                // The chained assignment gives both managers the same list object.
                _chartManagerAvail.Stats = _chartManagerLoad.Stats = stats;
                _chartManagerPageAvail.Stats = _chartManagerPageLoad.Stats = stats;
                // The page details tab is filled only when it is the tab on screen.
                if (tabControl.SelectedTab == tabPageDetails)
                    ShowPageSummary();
            }
            catch (Exception ex)
            {
                // The overview is reset even if it was read before a later step threw, so the
                // handlers treat the view as not loaded.
                _pageOverview = null;
                panelLoadError.ForeColor = Color.Red;
                panelLoadError.Text = Globals.Error_CantAccessPageDisplayName;
                panelLoadError.Text2 = ex.Message;
                panelLoadError.Visible = true;
                // The error panel is brought in front of the list and the charts it overlaps.
                panelLoadError.BringToFront();
                // TraceLog can be null, so it is checked before logging.
                if (Globals.TraceLog != null)
                    Globals.TraceLog.Error("View_MonitoredPage.DisplayView", ex);
            }
            finally
            {
                // The cursor is restored on both the success path and the failure path.
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Header

        private void ShowHeader()
        {
            // This method assumes DisplayView has already set a non-null overview.
            SPMonitoredPage page = _pageOverview.page;
            // The five leading spaces are part of the text. A title of "Home" and an address of
            // "/sites/a" give "     Home (/sites/a)".
            string banner = string.Format("     {0} ({1})", page.PageTitle, page.PageURL);
            labelBannerTitle.Text = label1.Text = banner;
            labelPageName_Value.Text = page.PageTitle;
            labelPageAddress_Value.Text = page.PageURL;
            // The two test flags give four outcomes, and both flags false reads "Not testing".
            if (page.DoLoadTime && page.DoComponentLoadTime)
                labelPageOptions_Value.Text = "Testing load time and page details";
            else if (page.DoLoadTime)
                labelPageOptions_Value.Text = "Testing load time";
            else if (page.DoComponentLoadTime)
                labelPageOptions_Value.Text = "Testing page details";
            else
                labelPageOptions_Value.Text = "Not testing";
            // OnlyUseURLServer is checked before MonitorAllWFEs, so it wins when both are set. A
            // null server list counts as 0 selected WFEs.
            if (page.OnlyUseURLServer)
                labelPageWFEs_Value.Text = "Testing page against the server in its address";
            else if (page.MonitorAllWFEs)
                labelPageWFEs_Value.Text = "Testing page against all WFEs";
            else
                labelPageWFEs_Value.Text = string.Format("Testing page against {0} selected WFEs", page.monitoredServers == null ? 0 : page.monitoredServers.Count);
            // One schedule name is added per enabled test. Both enabled gives "Testing <load>,
            // <details>", and neither gives "None".
            List<string> schedule = new List<string>();
            if (page.DoLoadTime)
                schedule.Add(Globals.GetPageLoadScheduleGroup(page.PageLoadSchedulingGroup));
            if (page.DoComponentLoadTime)
                schedule.Add(Globals.GetPageDetailsScheduleGroup(page.ComponentAnalysisSchedulingGroup));
            labelSchedule_Value.Text = schedule.Count == 0 ? "None" : "Testing " + string.Join(", ", schedule.ToArray());
            // DateTime.MinValue means no page load has been recorded, and the snapshot labels are
            // then blank.
            string asOf = _pageOverview.mostRecentPageLoad == DateTime.MinValue ? "" : "As of " + _pageOverview.mostRecentPageLoad.ToLocalTime();
            labelSnapshot.Text = labelX7.Text = asOf;

            // A missing rollup or a missing page-overall entry counts as Unknown.
            CoreGlobals.MonitoredStateFlags overall = _pageOverview.pageStatusRollup == null || _pageOverview.pageStatusRollup.PageOverall == null
                ? CoreGlobals.MonitoredStateFlags.Unknown : _pageOverview.pageStatusRollup.PageOverall.State;
            // An inactive page reads "Disabled" whatever its rolled-up state. Any state other than
            // Critical, Warning or Ok reads "Unknown".
            labelOverallStatus.Text = !page.Active ? "Disabled"
                : overall == CoreGlobals.MonitoredStateFlags.Critical ? "Critical"
                : overall == CoreGlobals.MonitoredStateFlags.Warning ? "Warning"
                : overall == CoreGlobals.MonitoredStateFlags.Ok ? "OK" : "Unknown";

            // Only Critical and Warning alerts are counted; other severities are ignored. A null
            // alert list leaves both counts at 0.
            int warningAlerts = 0, criticalAlerts = 0;
            if (_pageOverview.currentAlerts != null)
                foreach (SPAlert alert in _pageOverview.currentAlerts)
                {
                    if (alert.Severity == CoreGlobals.MonitoredStateFlags.Critical)
                        criticalAlerts++;
                    else if (alert.Severity == CoreGlobals.MonitoredStateFlags.Warning)
                        warningAlerts++;
                }
            labelWarningAlerts_Value.Text = warningAlerts.ToString();
            labelCriticalAlerts_Value.Text = criticalAlerts.ToString();
        }

        /// <summary>Counts the WFE rows by the page's state on them, and the servers by their own state.</summary>
        private void ShowCounts(int wfeCount)
        {
            int ok = 0, warning = 0, critical = 0, serversOk = 0, serversWarning = 0, serversCritical = 0;
            foreach (ListViewItem item in listServers.Items)
            {
                // The page's state on a WFE is read back from the row's third column. A row with
                // fewer sub-items counts toward none of the page totals.
                string state = item.SubItems.Count > 2 ? item.SubItems[2].Text : "";
                if (state == "OK") ok++;
                else if (state == "Warning") warning++;
                else if (state == "Critical") critical++;
                SPServerPageOverview overview = item.Tag as SPServerPageOverview;
                // Server counts come only from rows tagged with an overview that has a rollup.
                // Other rows still count toward the page totals above.
                if (overview == null || overview.statusRollup == null)
                    continue;
                if (overview.statusRollup.Overall == CoreGlobals.MonitoredStateFlags.Critical) serversCritical++;
                else if (overview.statusRollup.Overall == CoreGlobals.MonitoredStateFlags.Warning) serversWarning++;
                else serversOk++;
            }
            labelOKPage_Value.Text = ok.ToString();
            labelWarningPage_Value.Text = warning.ToString();
            labelCriticalPage_Value.Text = critical.ToString();
            labelOK_Value.Text = serversOk.ToString();
            labelWarning_Value.Text = serversWarning.ToString();
            labelCritical_Value.Text = serversCritical.ToString();
        }

        #endregion

        #region Designer-wired handlers

        /// <summary>The tip of a chart point: its series, time and value.</summary>
        private void chart_GetTip(object sender, DravoTec.WinForms.GetTipEventArgs e)
        {
            // The sender is cast so that one handler can serve every chart wired to it.
            DravoTec.WinForms.Chart chart = (DravoTec.WinForms.Chart)sender;
            // The tip is set only for point hits; other hit types are left as they are.
            if (e.HitType != DravoTec.WinForms.HitType.Point)
                return;
            // The series text, the X-axis label and the value are all looked up by the hit's
            // series and point indexes. A series named "Load" at label "Mon" with value 1.234
            // shows "Load at Mon: 1.23".
            e.Text = string.Format("{0} at {1}: {2:0.##}", chart.Series[e.Series].Text, chart.AxisX.Labels[e.Point], chart.Data[e.Series, e.Point]);
        }

        private void chartAvailability_MouseDoubleClick(object sender, DravoTec.WinForms.HitTestEventArgs e)
        {
            tabControl.SelectedTab = tabGraphs;
        }

        private void chartLoadTime_MouseDoubleClick(object sender, DravoTec.WinForms.HitTestEventArgs e)
        {
            tabControl.SelectedTab = tabGraphs;
        }

        private void linkViewGraphs1_Click(object sender, EventArgs e)
        {
            tabControl.SelectedTab = tabGraphs;
        }

        /// <summary>Shows every WFE of the farm, or only those the page is monitored on.</summary>
        private void checkShowAllWfes_CheckedChanged(object sender, EventArgs e)
        {
            // The WFE list is rebuilt and recounted only after a successful read, since rebuilding
            // needs the overview.
            if (_pageOverview != null)
                ShowCounts(LoadWfeList());
        }

        private void labelPageAddress_Value_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The address text is passed to Process.Start, which opens it through the shell.
                // Any failure is shown to the user instead of being thrown.
                System.Diagnostics.Process.Start(labelPageAddress_Value.Text);
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to open " + labelPageAddress_Value.Text + "\r\n\r\nError: " + ex.Message);
            }
        }

        /// <summary>
        /// Gives the graph at the row all the table's height, or gives both graphs half again. The
        /// other graph's button hides while one fills the table.
        /// </summary>
        private void FlipGraphSize(TableLayoutPanel table, int row, int column, Control otherButton)
        {
            // A row shorter than 100 means the table is split, so the click maximizes that row.
            // With two rows at 50, clicking row 0 gives heights 100 and 0 and hides the other
            // button. Clicking again gives 50 and 50 and shows the button.
            bool maximize = table.RowStyles[row].Height < 100;
            for (int i = 0; i < table.RowStyles.Count; i++)
                table.RowStyles[i].Height = maximize ? (i == row ? 100 : 0) : 100F / table.RowStyles.Count;
            otherButton.Visible = !maximize;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

    }
}

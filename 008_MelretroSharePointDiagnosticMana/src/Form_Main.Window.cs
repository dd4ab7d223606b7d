using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The main window: menus and a tool bar (back, forward, home, refresh, pause and resume live
    /// refresh), the navigation tree beside the view area, a status bar with the connection, and
    /// the live-refresh timer. When it loads it connects to the collection service, shows the
    /// welcome screen for the licence state the service reports, reads the metrics and fills the
    /// tree. A service or repository that fails leaves its error in the status bar and on the
    /// home view, and the window usable.
    /// </summary>
    public partial class Form_Main
    {
        private readonly TreeView treeNavigation = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly ToolStripStatusLabel labelConnection = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Timer timerLiveRefresh = new Timer();
        private readonly ToolStripButton buttonBack;
        private readonly ToolStripButton buttonForward;
        private readonly ToolStripButton buttonLiveRefresh;
        private readonly List<string> history = new List<string>();
        private int historyIndex = -1;
        private bool navigating;
        private string connectionText = "";

        /// <summary>The last error the service returned while connecting or reading the farms, or null.</summary>
        internal string ServiceError { get; private set; }

        public Form_Main()
        {
            Globals.mainform = this;
            Globals.ReadInitialOptions();
            Text = CoreGlobals.ProductName;
            Size = new Size(Globals.initialWindowWidth, Globals.initialWindowHeight);
            if (Globals.initialWindowMaximized)
                WindowState = FormWindowState.Maximized;

            buttonBack = ToolButton("Back", Resources.Back24x24, (s, e) => Navigate(-1));
            buttonForward = ToolButton("Forward", Resources.Forward24x24, (s, e) => Navigate(1));
            buttonLiveRefresh = ToolButton("", null, (s, e) => SetLiveRefresh(!Globals.liveRefreshEnabled));
            ToolStrip tools = new ToolStrip { ImageScalingSize = new Size(24, 24) };
            tools.Items.AddRange(new ToolStripItem[]
            {
                buttonBack, buttonForward,
                ToolButton("Home", Resources.Home24x24, (s, e) => SelectNode("home")),
                ToolButton("Refresh", Resources.Refresh24x24, (s, e) => RefreshAll()),
                buttonLiveRefresh
            });

            MenuStrip menu = new MenuStrip();
            menu.Items.Add(Menu("&File", MenuItem("E&xit", (s, e) => Close())));
            menu.Items.Add(Menu("&View",
                MenuItem("&Home", (s, e) => SelectNode("home")),
                MenuItem("&Alerts", (s, e) => ShowAlertsView()),
                MenuItem("&Refresh", (s, e) => RefreshAll())));
            menu.Items.Add(Menu("&Tools",
                MenuItem("Add &Page...", (s, e) => AddPage(true)),
                MenuItem("Add &Server...", (s, e) => AddServer()),
                MenuItem("Server Alert &Thresholds...", (s, e) => EditThresholds(Globals.ThresholdScopeType.Server)),
                MenuItem("&Farm Content Alert Thresholds...", (s, e) => EditThresholds(Globals.ThresholdScopeType.ContentSummary)),
                MenuItem("Alert &Responses...", (s, e) => EditAlertResponses()),
                MenuItem("&E-mail Settings...", (s, e) => EditNotificationOptions(new Form_EMailOptions())),
                MenuItem("S&NMP Settings...", (s, e) => EditNotificationOptions(new Form_SnmpOptions())),
                MenuItem("Manage &Licenses...", (s, e) => ManageLicenses()),
                MenuItem("&Console Preferences...", (s, e) => EditPreferences())));
            menu.Items.Add(Menu("&Help", MenuItem("&Contents", (s, e) => DisplayHelp.ShowHelp(this, currentView == null ? SPDMHelp.View_HomePage : currentView.helpTopic))));

            treeNavigation.ImageList = CreateTreeImages();
            treeNavigation.AfterSelect += (s, e) => ShowNode(e.Node);
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            split.Panel1.Controls.Add(treeNavigation);
            split.Panel2.Controls.Add(viewPanel);
            StatusStrip status = new StatusStrip();
            status.Items.Add(labelConnection);

            Controls.Add(split);
            Controls.Add(tools);
            Controls.Add(menu);
            Controls.Add(status);
            MainMenuStrip = menu;
            split.SplitterDistance = 240;

            timerLiveRefresh.Tick += (s, e) =>
            {
                // Not under a dialog: a view's error box would stack on the one open.
                if (Globals.liveRefreshEnabled && Globals.showCurrentData && currentView != null && !Application.OpenForms.Cast<Form>().Any(f => f.Modal))
                    currentView.RefreshView();
            };
            SetLiveRefresh(Globals.liveRefreshEnabled);
            UpdateNavigationButtons();
        }

        private static ToolStripButton ToolButton(string text, Image image, EventHandler click)
        {
            ToolStripButton button = new ToolStripButton(text, image, click) { TextImageRelation = TextImageRelation.ImageAboveText };
            return button;
        }

        private static ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            menu.DropDownItems.AddRange(items);
            return menu;
        }

        private static ToolStripMenuItem MenuItem(string text, EventHandler click)
        {
            return new ToolStripMenuItem(text, null, click);
        }

        #region Start and end

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Connect() && !CheckLicense())
            {
                BeginInvoke(new MethodInvoker(Close));
                return;
            }
            LoadTree();
            SelectNode("home");
            timerLiveRefresh.Start();
        }

        /// <summary>
        /// Reaches the service at the host and port of the settings, then reads the licence state
        /// and the metrics. True when the licence state was read; what failed is in the status bar
        /// and ServiceError.
        /// </summary>
        internal bool Connect()
        {
            string url = API.GetUrl(Globals.collectionServiceHost, Globals.collectionServicePort);
            ServiceError = null;
            connectionText = "Unable to reach the collection service at " + url;
            try
            {
                string assemblyVersion, databaseVersion;
                API.RemoteControl.GetManagementServiceInfo(out assemblyVersion, out databaseVersion);
                connectionText = "Connected to the collection service at " + url + " (version " + assemblyVersion + ")";
                labelConnection.Text = connectionText;
                Globals.overallStatistics = API.RemoteControl.GetHomePageOverview();
            }
            catch (Exception ex)
            {
                ShowServiceError(ex);
                return false;
            }
            try
            {
                MetricHelper.LoadMetrics();
            }
            catch (Exception ex)
            {
                ShowServiceError(ex);
            }
            return true;
        }

        /// <summary>Shows the error the service returned after the state of the connection, in the status bar.</summary>
        private void ShowServiceError(Exception ex)
        {
            ServiceError = ex.Message;
            labelConnection.Text = connectionText + ": " + ex.Message.Replace("\n", " ");
            if (Globals.TraceLog != null)
                Globals.TraceLog.Error("Form_Main", ex);
        }

        /// <summary>
        /// Shows the welcome screen when the licence state read from the service asks for it.
        /// False when it ends with Abort (every licence or the trial has expired): the console
        /// then closes.
        /// </summary>
        internal bool CheckLicense()
        {
            using (Form_Welcome welcome = new Form_Welcome("Exit"))
                return !welcome.ShouldWeShowWelcomeScreen() || welcome.ShowDialog(this) != DialogResult.Abort;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timerLiveRefresh.Stop();
            try
            {
                Settings.Default.MainFormWindowState = (int)WindowState;
                if (WindowState == FormWindowState.Normal)
                    Settings.Default.MainFormWindowSize = Size;
                Settings.Default.Save();
                Globals.PageMruList.Write();
            }
            catch (Exception ex)
            {
                if (Globals.TraceLog != null)
                    Globals.TraceLog.Error("Form_Main.OnFormClosed", ex);
            }
            base.OnFormClosed(e);
        }

        /// <summary>Disposes the timer and the views the window made, shown or kept.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timerLiveRefresh.Dispose();
                foreach (ViewClass view in Globals.uiObjectCache.Values)
                    view.Dispose();
                Globals.uiObjectCache.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Commands of the window

        /// <summary>Turns live refresh on or off, and the timer to the interval of the settings.</summary>
        internal void SetLiveRefresh(bool enabled)
        {
            Globals.liveRefreshEnabled = enabled;
            timerLiveRefresh.Interval = Math.Max(1, Globals.liveRefreshInterval) * 1000;
            buttonLiveRefresh.Text = enabled ? "Pause" : "Resume";
            buttonLiveRefresh.ToolTipText = enabled ? "Pause Live Refresh" : "Resume Live Refresh";
            buttonLiveRefresh.Image = enabled ? Resources.console_pause : Resources.console_run;
        }

        /// <summary>
        /// Reads the farms, servers and pages again, and the data of the view shown; connects
        /// again first when the last connection failed, with the welcome screen as at start.
        /// </summary>
        public void RefreshAll()
        {
            if (ServiceError != null && Connect() && !CheckLicense())
            {
                Close();
                return;
            }
            LoadTree();
            if (currentView != null)
                currentView.RefreshView();
        }

        public void EditPreferences()
        {
            using (Form_ConsolePreferences preferences = new Form_ConsolePreferences())
                if (preferences.ShowDialog(this) == DialogResult.OK)
                    SetLiveRefresh(Globals.liveRefreshEnabled);
        }

        /// <summary>
        /// Asks for the farms (content summary) or servers whose thresholds to edit, then opens
        /// their threshold editors in turn.
        /// </summary>
        public void EditThresholds(Globals.ThresholdScopeType scope)
        {
            using (Form_SelectThresholdTarget select = new Form_SelectThresholdTarget(scope))
            {
                select.Title = "Edit Alert Thresholds";
                select.Prompt = scope == Globals.ThresholdScopeType.Server ? "Select the servers whose thresholds to edit." : "Select the farms whose content thresholds to edit.";
                if (select.ShowDialog(this) != DialogResult.OK)
                    return;
                if (select.SelectedFarms != null && EditFarmThresholds(select.SelectedFarms, -1) != DialogResult.OK)
                    return;
                if (select.SelectedServers != null)
                    EditServerThresholds(select.SelectedServers, -1);
            }
        }

        /// <summary>Opens the thresholds of each server in turn, at the metric when one is given; stops at a Cancel.</summary>
        public DialogResult EditServerThresholds(List<SPMonitoredServer> servers, int startMetric)
        {
            DialogResult result = DialogResult.Cancel;
            foreach (SPMonitoredServer server in servers)
            {
                AlertThresholdsServerLevel thresholds = new AlertThresholdsServerLevel();
                thresholds.LoadData(server.SPServerID);
                if (startMetric >= 0)
                    thresholds.SelectMetric(startMetric);
                result = Form_AlertThresholds.Edit(this, "Alert thresholds - " + server.ServerName, thresholds, SPDMHelp.Window_AlertingServer);
                if (result != DialogResult.OK)
                    break;
            }
            if (result == DialogResult.OK && currentView != null)
                currentView.RefreshView();
            return result;
        }

        public void EditAlertResponses()
        {
            using (Form_AlertResponses responses = new Form_AlertResponses())
                responses.ShowDialog(this);
        }

        /// <summary>Opens the e-mail or SNMP settings the service notifies with.</summary>
        public DialogResult EditNotificationOptions(Form_NotificationOptions options)
        {
            using (options)
                return options.ShowDialog(this);
        }

        /// <summary>
        /// The help of an alert's metric: View Details then shows the alert's server, Edit
        /// Threshold the thresholds of the server, or of the farm for a content metric, at the metric.
        /// </summary>
        public void ShowMetricHelp(SPAlert alert)
        {
            using (Form_MetricHelp2 help = new Form_MetricHelp2(alert.Metric, alert.Instance, alert.SPServerID > 0, true))
            {
                if (help.ShowDialog(this) != DialogResult.OK)
                    return;
                if (help.ViewDetails)
                    ShowServerNode(alert.SPServerID);
                else if (help.EditThreshold && alert.SPServerID > 0)
                    EditServerThresholds(new List<SPMonitoredServer> { ObjectDictionary.GetServer(alert.SPServerID) }, alert.Metric);
                else if (help.EditThreshold)
                    EditFarmThresholds(new List<SPMonitoredFarm> { ObjectDictionary.GetFarm(alert.SPFarmID) }, alert.Metric);
            }
        }

        #endregion

        #region History

        internal void Navigate(int by)
        {
            int index = historyIndex + by;
            if (index < 0 || index >= history.Count)
                return;
            navigating = true;
            try
            {
                historyIndex = index;
                SelectNode(history[index]);
            }
            finally
            {
                navigating = false;
            }
            UpdateNavigationButtons();
        }

        /// <summary>Remembers the node shown, dropping what lay forward of the place in the history.</summary>
        private void AddToHistory(string key)
        {
            if (navigating || (historyIndex >= 0 && history[historyIndex] == key))
                return;
            history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
            history.Add(key);
            historyIndex = history.Count - 1;
            UpdateNavigationButtons();
        }

        private void UpdateNavigationButtons()
        {
            buttonBack.Enabled = historyIndex > 0;
            buttonForward.Enabled = historyIndex < history.Count - 1;
        }

        #endregion
    }
}

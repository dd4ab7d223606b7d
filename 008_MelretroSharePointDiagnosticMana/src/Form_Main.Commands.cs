using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The main window's view area and the commands the views call: showing a server, a page or
    /// alerts, the farm of what is shown, asking the service to collect now, editing farm
    /// thresholds, adding pages and servers, and managing licence keys.
    /// </summary>
    public partial class Form_Main
    {
        /// <summary>Where the view shown fills the window.</summary>
        protected readonly Panel viewPanel = new Panel { Dock = DockStyle.Fill };
        private ViewClass currentView;

        public ViewClass CurrentView
        {
            get { return currentView; }
        }

        /// <summary>Shows the view in place of the one shown before.</summary>
        public void ShowView(ViewClass view)
        {
            if (viewPanel.Parent == null)
                Controls.Add(viewPanel);
            if (currentView != null)
                currentView.HideView();
            viewPanel.Controls.Clear();
            view.Dock = DockStyle.Fill;
            viewPanel.Controls.Add(view);
            currentView = view;
            view.ShowView();
        }

        #region Navigation

        /// <summary>The farm of the farm, server or page shown, or null.</summary>
        public SPMonitoredFarm GetFarmForSelectedNode()
        {
            FarmView farmView = currentView as FarmView;
            if (farmView != null)
                return farmView._farm;
            ServerView serverView = currentView as ServerView;
            if (serverView != null)
                return ObjectDictionary.GetFarm(serverView.server.SPFarmID);
            View_MonitoredPage pageView = currentView as View_MonitoredPage;
            if (pageView != null)
                return API.RemoteControl.GetFarmByPageID(pageView.PageId);
            return null;
        }

        /// <summary>Selects the server's node; a server the tree does not hold gets a view of its own.</summary>
        public void ShowServerNode(int serverId)
        {
            if (SelectNode("server:" + serverId))
                return;
            SPMonitoredServer server = ObjectDictionary.GetServer(serverId);
            if (server == null)
                Messaging.ShowError(this, "The server is no longer monitored.");
            else
                ShowView(new ServerView(server));
        }

        /// <summary>Selects the page's node; a page the tree does not hold gets a view of its own.</summary>
        public void ShowPageNode(int pageId)
        {
            if (SelectNode("page:" + pageId))
                return;
            Globals.PageMruList.Add(pageId);
            ShowView(new View_MonitoredPage(pageId));
        }

        public void ShowAlertsView()
        {
            if (!SelectNode("alerts"))
                ShowView(new View_Alerts(new SPAlertFilter()));
        }

        /// <summary>The alerts of a farm, server, page and metric; -1 leaves one unfiltered.</summary>
        public void ShowAlertsView(int farmId, int serverId, int pageId, int metric)
        {
            ShowView(new View_Alerts(new SPAlertFilter { SPFarmID = farmId, SPServerID = serverId, SPMonitoredPageID = pageId, Metric = metric }));
        }

        /// <summary>Shows the details of the alert selected in the list, on the window's thread.</summary>
        public Form_AlertDetails.ExitAction ShowAlertDetails(OwnerDrawListView listAlerts, bool callerWillHandleViewServer)
        {
            if (InvokeRequired)
                return (Form_AlertDetails.ExitAction)Invoke(new ShowAlertDetailsDelegate(ShowAlertDetails), listAlerts, callerWillHandleViewServer);
            using (Form_AlertDetails details = new Form_AlertDetails(listAlerts, callerWillHandleViewServer))
            {
                details.ShowDialog(this);
                return details.Action;
            }
        }

        #endregion

        #region Collect now

        /// <summary>Asks the service to run a farm's job now; a refusal is shown.</summary>
        private void RunJob(string what, Action job)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                job();
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to request the collection of " + what + ".\r\n\r\nError: " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        public void CollectServerMetricsNow(int farmId)
        {
            RunJob("server metrics", () => API.RemoteControl.RunJob_GatherServerPerfMetrics(farmId));
        }

        public void CollectPageDetailsNow(int farmId)
        {
            RunJob("page component analysis", () =>
            {
                API.RemoteControl.RunJob_GatherPageDetailLoadTimes_High(farmId);
                API.RemoteControl.RunJob_GatherPageDetailLoadTimes_Medium(farmId);
                API.RemoteControl.RunJob_GatherPageDetailLoadTimes_Low(farmId);
            });
        }

        public void CollectPageLoadMetricsNow(int farmId)
        {
            RunJob("page load times", () =>
            {
                API.RemoteControl.RunJob_GatherPageLoadTimes_High(farmId);
                API.RemoteControl.RunJob_GatherPageLoadTimes_Medium(farmId);
                API.RemoteControl.RunJob_GatherPageLoadTimes_Low(farmId);
            });
        }

        public void CollectFarmCapacityData(int farmId)
        {
            RunJob("the farm content summary", () => API.RemoteControl.RunJob_GatherSPItemCounts(farmId));
        }

        public void CollectFarmTopology(int farmId)
        {
            RunJob("the farm topology", () => API.RemoteControl.RunJob_GatherTopology(farmId));
        }

        #endregion

        #region Editing

        /// <summary>Opens the farm thresholds of each farm in turn, at the metric when one is given; stops at a Cancel.</summary>
        public DialogResult EditFarmThresholds(List<SPMonitoredFarm> farms, int startMetric)
        {
            DialogResult result = DialogResult.Cancel;
            foreach (SPMonitoredFarm farm in farms)
            {
                AlertThresholdsFarmLevel thresholds = new AlertThresholdsFarmLevel();
                thresholds.LoadData(farm.SPFarmID);
                if (startMetric >= 0)
                    thresholds.SelectMetric(startMetric);
                result = Form_AlertThresholds.Edit(this, "Farm alert thresholds - " + farm.FarmNameFriendly, thresholds, SPDMHelp.Window_Alerting);
                if (result != DialogResult.OK)
                    break;
            }
            if (result == DialogResult.OK && currentView != null)
                currentView.RefreshView();
            return result;
        }

        /// <summary>
        /// Adds a page to the farm shown, monitored for load time and components on all its web
        /// front ends, and puts it under the farm in the tree; asks for the page's address first.
        /// </summary>
        public void AddPage(bool showPage)
        {
            SPMonitoredFarm farm = GetFarmForSelectedNode();
            string url = farm == null ? null : Form_TextPrompt.Ask(this, "Add Monitored Page", "Address of the page to monitor in farm " + farm.FarmNameFriendly + ":", "http://");
            if (string.IsNullOrEmpty(url))
                return;
            try
            {
                SPMonitoredPage page = API.RemoteControl.AddPage(farm.SPFarmID, url, url, true, true, true, false, 2, 2, null);
                LoadTree();
                if (showPage)
                    ShowPageNode(page.SPMonitoredPageID);
                else if (currentView != null)
                    currentView.RefreshView();
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to add the page.\r\n\r\nError: " + ex.Message);
            }
        }

        /// <summary>Adds a server, by the name asked for, to the farm shown.</summary>
        public void AddServer()
        {
            SPMonitoredFarm farm = GetFarmForSelectedNode();
            string name = farm == null ? null : Form_TextPrompt.Ask(this, "Add Monitored Server", "Name of the server to add to farm " + farm.FarmNameFriendly + ":", "");
            if (string.IsNullOrEmpty(name))
                return;
            try
            {
                API.RemoteControl.AddServerToFarm(farm.SPFarmID, name);
                ObjectDictionary.Load();
                if (currentView != null)
                    currentView.RefreshView();
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to add the server.\r\n\r\nError: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the service's licence keys, one a line, for editing; OK replaces them and shows
        /// the licence state the service reports.
        /// </summary>
        public DialogResult ManageLicenses()
        {
            try
            {
                int serverCount, farmCount;
                string instanceName;
                List<SPLicenseKey> keys = API.RemoteControl.GetLicenseKeys(out serverCount, out farmCount, out instanceName);
                string text = string.Join("\r\n", keys.Select(k => k.LicenseKey).ToArray());
                string edited = Form_TextPrompt.Ask(this, "Manage License Keys",
                    string.Format("License keys of {0} ({1} servers in {2} farms), one a line:", instanceName, serverCount, farmCount), text, true);
                if (edited == null)
                    return DialogResult.Cancel;
                LicenseSummary summary = API.RemoteControl.SetLicenseKeys(LicenseKeyOperation.Replace,
                    edited.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Trim()).ToList());
                MessageBox.Show(this, summary.ToString(), "License Keys", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return DialogResult.OK;
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to manage the license keys.\r\n\r\nError: " + ex.Message);
                return DialogResult.Cancel;
            }
        }

        #endregion
    }

    /// <summary>Asks for one text, on a line or over several.</summary>
    public class Form_TextPrompt : Form
    {
        private readonly TextBox textBox;

        private Form_TextPrompt(string title, string prompt, string text, bool multiline)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(460, multiline ? 260 : 110);
            Label label = new Label { Text = prompt, Dock = DockStyle.Top, Height = 36, Padding = new Padding(6) };
            textBox = new TextBox { Text = text, Multiline = multiline, ScrollBars = multiline ? ScrollBars.Vertical : ScrollBars.None, Dock = DockStyle.Fill };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(textBox);
            Controls.Add(label);
            Controls.Add(buttons);
            CancelButton = cancel;
            if (!multiline)
                AcceptButton = ok;
        }

        /// <summary>The text entered, or null when the prompt was cancelled.</summary>
        public static string Ask(IWin32Window owner, string title, string prompt, string text, bool multiline = false)
        {
            using (Form_TextPrompt form = new Form_TextPrompt(title, prompt, text, multiline))
                return form.ShowDialog(owner) == DialogResult.OK ? form.textBox.Text.Trim() : null;
        }
    }
}

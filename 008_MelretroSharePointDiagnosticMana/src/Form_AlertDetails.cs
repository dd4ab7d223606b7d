/*
 * A modal dialog that walks through the selection of an owner-drawn alert list, reading each
 * item's Tag as an SPAlert and showing its simple fields through ObjectTablesPanel. Previous and
 * Next move the list's own selection, so on close the list still selects the alert last shown.
 * View Server and Clear Alert set Action and close with OK. Close or Esc leave Action as None.
 * Metric Help goes through the main form for the alert on display.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>A metric as a help dialog shows it: the metric, its state and the instance it is about.</summary>
    public class SPMetricHelpInfo
    {
        public SPMetricInfo metricInfo;
        public CoreGlobals.MonitoredStateFlags state;
        public string instance;

        public SPMetricHelpInfo(SPMetricInfo metricInfo, CoreGlobals.MonitoredStateFlags state, string instance)
        {
            this.metricInfo = metricInfo;
            this.state = state;
            this.instance = instance;
        }
    }

    /// <summary>
    /// The details of the alert selected in an alert list, with buttons to step through the list,
    /// to view the alert's server, and to clear the alert. What it was closed with is in Action.
    /// </summary>
    public class Form_AlertDetails : Form
    {
        /// <summary>
        /// ViewServer and AlertCleared are always set before DialogResult becomes OK.
        /// </summary>
        public enum ExitAction
        {
            None,
            ViewServer,
            AlertCleared
        }

        private readonly OwnerDrawListView listAlerts;
        /// <summary>
        /// When false, View Server asks the main form to show the server before the dialog closes.
        /// </summary>
        private readonly bool callerWillHandleViewServer;
        private readonly ObjectTablesPanel details = new ObjectTablesPanel();
        private readonly Button buttonPrevious = new Button { Text = "< Previous" };
        private readonly Button buttonNext = new Button { Text = "Next >" };
        private readonly Button buttonViewServer = new Button { Text = "View Server", AutoSize = true };
        private readonly Button buttonClear = new Button { Text = "Clear Alert", AutoSize = true };
        private readonly Button buttonMetricHelp = new Button { Text = "Metric Help", AutoSize = true };

        public ExitAction Action = ExitAction.None;

        /// <summary>callerWillHandleViewServer: the caller shows the server itself when the dialog exits with ViewServer.</summary>
        public Form_AlertDetails(OwnerDrawListView listAlerts, bool callerWillHandleViewServer)
        {
            this.listAlerts = listAlerts;
            this.callerWillHandleViewServer = callerWillHandleViewServer;
            Text = "Alert Details";
            ClientSize = new Size(560, 480);
            // The chained assignment sets both properties to false.
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { buttonPrevious, buttonNext, buttonViewServer, buttonClear, buttonMetricHelp, close });
            // details is added first so it sits first in the control order and docks last, filling
            // the space left above the bottom-docked buttons.
            Controls.Add(details);
            Controls.Add(buttons);
            // Esc closes with Cancel, which leaves Action as None.
            CancelButton = close;
            buttonPrevious.Click += (s, e) => Step(-1);
            buttonNext.Click += (s, e) => Step(1);
            buttonViewServer.Click += buttonViewServer_Click;
            buttonClear.Click += buttonClear_Click;
            // SelectedAlert is read at click time, so help is for the alert shown after any
            // stepping.
            buttonMetricHelp.Click += (s, e) => Globals.mainform.ShowMetricHelp(SelectedAlert);
            ShowAlert();
        }

        private SPAlert SelectedAlert
        {
            // A Tag that is not an SPAlert gives null, the same as no selection.
            get { return listAlerts.SelectedItems.Count == 0 ? null : listAlerts.SelectedItems[0].Tag as SPAlert; }
        }

        private void ShowAlert()
        {
            SPAlert alert = SelectedAlert;
            // The fill action runs only when there is no message, so alert is never null inside
            // it.
            details.Fill(alert == null ? "No alert is selected." : null, () => details.AddValues(alert.Heading, alert), "Form_AlertDetails");
            int index = listAlerts.SelectedIndices.Count == 0 ? -1 : listAlerts.SelectedIndices[0];
            buttonPrevious.Enabled = index > 0;
            // With 5 items, Next is enabled at index 3 and disabled at index 4.
            buttonNext.Enabled = index >= 0 && index < listAlerts.Items.Count - 1;
            // A server ID of zero or less is treated as no server.
            buttonViewServer.Enabled = alert != null && alert.SPServerID > 0;
            buttonClear.Enabled = alert != null && alert.Active;
            buttonMetricHelp.Enabled = alert != null;
        }

        private void Step(int by)
        {
            // Step runs only from buttons that ShowAlert enabled, which means a selection exists
            // and the index plus by stays within the list.
            int index = listAlerts.SelectedIndices[0] + by;
            // Clearing first leaves a single selected item, so SelectedIndices[0] is the new
            // alert.
            listAlerts.SelectedItems.Clear();
            listAlerts.Items[index].Selected = true;
            listAlerts.Items[index].EnsureVisible();
            ShowAlert();
        }

        private void buttonViewServer_Click(object sender, EventArgs e)
        {
            Action = ExitAction.ViewServer;
            if (!callerWillHandleViewServer)
                Globals.mainform.ShowServerNode(SelectedAlert.SPServerID);
            DialogResult = DialogResult.OK;
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Any answer other than Yes leaves the dialog open and unchanged.
            if (MessageBox.Show(this, Globals.Confirm_ClearAlert, Globals.Confirm_ClearAlertTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            try
            {
                // Action and DialogResult are set only after ClearAlert returns, so a failure
                // keeps the dialog open with Action unchanged.
                API.RemoteControl.ClearAlert(SelectedAlert.AlertID);
                Action = ExitAction.AlertCleared;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to clear the alert.\r\n\r\nError: " + ex.Message);
            }
        }
    }
}

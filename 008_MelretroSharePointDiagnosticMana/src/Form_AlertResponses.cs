/*
 * Lists the alert responses held by the collection service and edits the one selected.
 * LoadResponses rereads them all through API.RemoteControl and reselects one by ID. ShowSelected
 * copies the selected response into the details view and the edit row. The Save button and the
 * New, Scope and Metrics commands all end in Save, which applies its change to a clone and passes
 * it to the service's add or update call, then rereads the list. Delete asks first and also
 * rereads afterwards. Each service call here catches its exception and shows it with
 * Messaging.ShowError.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The service's alert responses: the list, the details of the one selected, and what it does
    /// (when, e-mail, event log, SNMP trap). New adds one by name; Scope and Metrics choose what it
    /// answers with Form_SelectResponseScope and Form_SelectMetric; each change is saved through
    /// the service at once, and a refusal is shown.
    /// </summary>
    public class Form_AlertResponses : Form
    {
        /// <summary>
        /// Holds the SPAlertResponse objects themselves rather than strings. Its text comes from
        /// the Format handler set in the constructor, and Selected casts items back.
        /// </summary>
        private readonly ListBox listResponses = new ListBox { Dock = DockStyle.Left, Width = 200, FormattingEnabled = true };
        private readonly AlertResponseDetails details = new AlertResponseDetails { Dock = DockStyle.Fill };
        private readonly ComboBox comboReason = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        private readonly CheckBox checkActive = new CheckBox { Text = "Active", AutoSize = true };
        private readonly CheckBox checkEMail = new CheckBox { Text = "E-mail to:", AutoSize = true };
        private readonly TextBox textRecipients = new TextBox { Width = 260 };
        private readonly CheckBox checkEventLog = new CheckBox { Text = "Event log", AutoSize = true };
        private readonly CheckBox checkSnmp = new CheckBox { Text = "SNMP trap", AutoSize = true };
        /// <summary>
        /// ShowSelected enables this row only while a response is selected, so Save cannot be
        /// clicked with nothing to save.
        /// </summary>
        private readonly FlowLayoutPanel editPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64 };

        public Form_AlertResponses()
        {
            Text = "Alert Responses";
            ClientSize = new Size(760, 460);
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            comboReason.Items.AddRange(SPAlertResponse.ResponseReasonStr);
            Button save = new Button { Text = "Save", AutoSize = true };
            // Selected is read at click time, so the edit row's values go onto whichever response
            // is selected then.
            save.Click += (s, e) => Save(Selected, r =>
            {
                // With no reason picked, SelectedIndex is -1; Math.Max turns it into 0, which
                // saves the first reason.
                r.ResponseReason = (SPAlertResponse.ResponseReasons)Math.Max(0, comboReason.SelectedIndex);
                r.Active = checkActive.Checked;
                r.DoEMail = checkEMail.Checked;
                r.EMailRecipients = textRecipients.Text;
                r.DoEventLog = checkEventLog.Checked;
                r.DoSnmp = checkSnmp.Checked;
            });
            editPanel.Controls.AddRange(new Control[] { comboReason, checkActive, checkEMail, textRecipients, checkEventLog, checkSnmp, save });

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[]
            {
                CommandButton("New...", buttonNew_Click), CommandButton("Scope...", (s, e) => ChooseScope(Selected)),
                CommandButton("Metrics...", (s, e) => ChooseMetrics(Selected)), CommandButton("Delete", buttonDelete_Click), close
            });
            // Docked controls are laid out from the last one added, so the button row takes the
            // bottom edge, the edit row sits above it, the list takes the left, and the details
            // fill what is left.
            Controls.Add(details);
            Controls.Add(listResponses);
            Controls.Add(editPanel);
            Controls.Add(buttons);
            CancelButton = close;
            // A response's name is a field, which DisplayMember cannot show.
            listResponses.Format += (s, e) => e.Value = ((SPAlertResponse)e.ListItem).Name;
            listResponses.SelectedIndexChanged += (s, e) => ShowSelected();
            // Passing -1 leaves the choice to the fall-back in LoadResponses, which selects the
            // first response.
            Load += (s, e) => LoadResponses(-1);
        }

        private static Button CommandButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Null when nothing is selected. Every command checks for null before using it.
        /// </summary>
        private SPAlertResponse Selected
        {
            get { return listResponses.SelectedItem as SPAlertResponse; }
        }

        /// <summary>Reads the responses, selecting the one of the ID given, or the first.</summary>
        private void LoadResponses(int selectId)
        {
            listResponses.Items.Clear();
            try
            {
                // Setting SelectedItem while filling raises SelectedIndexChanged, which already
                // runs ShowSelected for the match.
                foreach (SPAlertResponse response in API.RemoteControl.GetSPAlertResponse())
                {
                    listResponses.Items.Add(response);
                    if (response.ResponseID == selectId)
                        listResponses.SelectedItem = response;
                }
            }
            catch (Exception ex)
            {
                // After a failed read, the list keeps the responses added before the error.
                Messaging.ShowError(this, "Unable to read the alert responses from the collection service.\r\n\r\nError: " + ex.Message);
            }
            // Falls back to the first response when no listed response has the requested ID.
            if (listResponses.SelectedIndex < 0 && listResponses.Items.Count > 0)
                listResponses.SelectedIndex = 0;
            // Also runs for an empty list, where no selection change is raised, so the details are
            // cleared and the edit row is disabled.
            ShowSelected();
        }

        private void ShowSelected()
        {
            SPAlertResponse response = Selected;
            editPanel.Enabled = response != null;
            if (response == null)
            {
                details.ClearDetails();
                return;
            }
            details.LoadDetails(response);
            // This throws if the stored reason lies beyond the combo's items.
            comboReason.SelectedIndex = (int)response.ResponseReason;
            checkActive.Checked = response.Active;
            checkEMail.Checked = response.DoEMail;
            textRecipients.Text = response.EMailRecipients;
            checkEventLog.Checked = response.DoEventLog;
            checkSnmp.Checked = response.DoSnmp;
        }

        /// <summary>Changes a copy of the response and saves it: a new one (ID 0) is added, another updated.</summary>
        private void Save(SPAlertResponse response, Action<SPAlertResponse> change)
        {
            if (response == null)
                return;
            // The change goes onto the Clone result, not the listed object. After a successful
            // save the list is reread from the service anyway.
            SPAlertResponse changed = response.Clone();
            change(changed);
            try
            {
                // The service's returned response supplies the ID to reselect. For example, New
                // with the name "Disk" sends a response with ID 0 to AddSPAlertResponse, and the
                // reload then selects the ID the service gives back.
                changed = changed.ResponseID == 0 ? API.RemoteControl.AddSPAlertResponse(changed) : API.RemoteControl.UpdateSPAlertResponse(changed);
                LoadResponses(changed.ResponseID);
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to save the alert response.\r\n\r\nError: " + ex.Message);
            }
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            string name = Form_TextPrompt.Ask(this, "New Alert Response", "Name of the alert response:", "");
            // Ask returns null on Cancel and trimmed text on OK, so both a cancel and a blank name
            // add nothing.
            if (!string.IsNullOrEmpty(name))
                Save(new SPAlertResponse(), r => r.Name = name);
        }

        /// <summary>Asks for the farms, servers and pages the response answers for, and saves them.</summary>
        internal void ChooseScope(SPAlertResponse response)
        {
            if (response == null)
                return;
            using (Form_SelectResponseScope scope = new Form_SelectResponseScope { Title = "Alert Response Scope", Prompt = "Select the farms, servers and pages this response answers for." })
            {
                // Cancelling the dialog leaves the response untouched, and no save is attempted.
                if (scope.ShowDialog(this) != DialogResult.OK)
                    return;
                Save(response, r =>
                {
                    // A null selection from the dialog becomes an empty list, which saves the
                    // response with no farms. Each selected object is reduced to its ID through
                    // the cast.
                    r.Farms = (scope.SelectedFarms ?? new List<SPMonitoredFarm>()).ConvertAll(f => (SPAlertResponseFarms)f.SPFarmID);
                    r.Servers = (scope.SelectedServers ?? new List<SPMonitoredServer>()).ConvertAll(s => (SPAlertResponseServers)s.SPServerID);
                    r.Pages = (scope.SelectedPages ?? new List<SPMonitoredPage>()).ConvertAll(p => (SPAlertResponsePages)p.SPMonitoredPageID);
                });
            }
        }

        /// <summary>All metrics leaves both lists empty; a whole group is kept as its group, other metrics one by one.</summary>
        internal void ChooseMetrics(SPAlertResponse response)
        {
            if (response == null)
                return;
            // The dialog opens with the response's current groups and metrics.
            using (Form_SelectMetric select = new Form_SelectMetric(response.MetricGroups, response.Metrics))
            {
                if (select.ShowDialog(this) != DialogResult.OK)
                    return;
                Save(response, r =>
                {
                    // The groups are rebuilt from scratch, so groups stored earlier are dropped
                    // before the dialog's choices are applied.
                    r.MetricGroups = new List<SPAlertResponseMetricGroups>();
                    // With AllMetrics, both lists stay empty and the return below skips the
                    // groups. For example, ticking only all server metrics saves the group SERVER
                    // plus SelectedMetrics.
                    r.Metrics = select.AllMetrics ? new List<SPAlertResponseMetrics>() : select.SelectedMetrics;
                    if (select.AllMetrics)
                        return;
                    if (select.AllServerMetrics)
                        r.MetricGroups.Add((int)SPMetricCategories.SERVER);
                    if (select.AllPageMetrics)
                        r.MetricGroups.Add((int)SPMetricCategories.PAGE);
                    if (select.AllContentSummaryMetrics)
                        r.MetricGroups.Add((int)SPMetricCategories.SUMMARY);
                });
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            SPAlertResponse response = Selected;
            // Nothing is deleted unless a response is selected and the question is answered Yes.
            if (response == null || MessageBox.Show(this, "Delete the alert response " + response.Name + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            try
            {
                API.RemoteControl.DeleteSPAlertResponse(response);
                // The deleted response is gone from the reread list, so the selection falls back
                // to the first response.
                LoadResponses(-1);
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to delete the alert response.\r\n\r\nError: " + ex.Message);
            }
        }
    }
}

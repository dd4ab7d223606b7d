/*
 * Lists the alerts that match one filter, newest first, in an eight-column list, with a status
 * panel that covers the list on an error or an empty result. DisplayView empties the list and asks
 * the collection service for the filtered alerts. It sorts them by occurrence time, descending,
 * and fills one row per alert up to the display limit. RefreshView only redraws while the view is
 * visible; otherwise it marks the view with needsRedraw. A double-click hands the selection to the
 * main form's details dialog and reloads the list when that dialog reports the alert was cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The alerts of a farm, server, page or metric, newest first, at most
    /// Globals.maximumAlertsDisplayed of them. Double-clicking an alert shows its details.
    /// </summary>
    public class View_Alerts : ViewClass
    {
        private readonly SPAlertFilter filter;
        private readonly OwnerDrawListView listAlerts = new OwnerDrawListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        /// <summary>
        /// This panel and the list are both docked to Fill, so only z-order decides which one is on
        /// top. ShowStatus brings the panel forward, and hiding the panel uncovers the list.
        /// </summary>
        private readonly StatusPanel statusPanel = new StatusPanel { Dock = DockStyle.Fill, Visible = false };

        public View_Alerts(SPAlertFilter alertFilter)
        {
            filter = alertFilter;
            helpTopic = SPDMHelp.View_Alerts;
            // The column order has to match the order in which DisplayView adds sub-items. Each
            // column starts 110 pixels wide.
            foreach (string column in new[] { "Time", "Severity", "Change", "Farm", "Server", "Page", "Metric", "Alert" })
                listAlerts.Columns.Add(new OwnerDrawColumnHeader(column, 110));
            listAlerts.DoubleClick += listAlerts_DoubleClick;
            Controls.Add(listAlerts);
            Controls.Add(statusPanel);
        }

        public override void ShowView()
        {
            viewVisible = true;
            DisplayView();
        }

        /// <summary>
        /// A refresh while the view is hidden does not query the service; it only sets needsRedraw.
        /// ShowView always redraws, whatever that flag says.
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
            listAlerts.Items.Clear();
        }

        protected override void DisplayView()
        {
            // The flag is reset and the list emptied before the service call. A failed read
            // therefore leaves an empty list under the error panel, not stale rows.
            needsRedraw = false;
            ClearView();
            List<SPAlert> alerts;
            try
            {
                alerts = API.RemoteControl.GetAlertsWithFilter(filter);
            }
            catch (Exception ex)
            {
                // The method returns here, so no sort runs and the list stays empty. The
                // exception's message becomes the panel's second line.
                ShowStatus("Unable to read the alerts from the collection service.", ex.Message);
                return;
            }
            // The comparison is reversed (b against a), which gives descending time order. For
            // example, an alert at 10:00 UTC comes before one at 09:00 UTC.
            alerts.Sort((a, b) => b.UTCOccurrenceDateTime.CompareTo(a.UTCOccurrenceDateTime));
            listAlerts.BeginUpdate();
            // Only the newest alerts are shown, after sorting. With 750 alerts and a limit of 500,
            // rows 0–499 of the sorted list are used. With 0 alerts the range is empty.
            foreach (SPAlert alert in alerts.GetRange(0, Math.Min(alerts.Count, Globals.maximumAlertsDisplayed)))
            {
                // Times arrive in UTC and are converted to local time only for display.
                OwnerDrawListViewItem item = new OwnerDrawListViewItem(alert.UTCOccurrenceDateTime.ToLocalTime().ToString());
                item.SubItems.Add(SeverityText(alert.Severity));
                item.SubItems.Add(AlertHelpers.GetTransitionListViewSubItem(item, alert.StateEvent));
                item.SubItems.Add(alert.FarmName);
                item.SubItems.Add(alert.ServerName);
                item.SubItems.Add(alert.PageTitle);
                item.SubItems.Add(alert.MetricName);
                item.SubItems.Add(alert.Heading);
                // The row keeps its SPAlert so that code given the list can get back from a row to
                // its alert.
                item.Tag = alert;
                listAlerts.Items.Add(item);
            }
            listAlerts.EndUpdate();
            // An empty result shows "No alerts." over the list. Any result hides a panel left over
            // from an earlier error.
            if (listAlerts.Items.Count == 0)
                ShowStatus("No alerts.", "");
            else
                statusPanel.Visible = false;
        }

        /// <summary>
        /// The severity's name. The enum's own text is no use here: its values have several names
        /// (Critical is also Fail, Error and MONITORED__CRITICAL), and a flags enum's text lists the
        /// second name of zero too ("Unknown, MONITORED__CRITICAL").
        /// </summary>
        private static string SeverityText(CoreGlobals.MonitoredStateFlags severity)
        {
            // Matching the four named values explicitly gives one name per value. Any other value,
            // such as Unknown, falls through to the enum's own text.
            switch (severity)
            {
                case CoreGlobals.MonitoredStateFlags.OK: return "OK";
                case CoreGlobals.MonitoredStateFlags.Warning: return "Warning";
                case CoreGlobals.MonitoredStateFlags.Critical: return "Critical";
                case CoreGlobals.MonitoredStateFlags.Disabled: return "Disabled";
                default: return severity.ToString();
            }
        }

        /// <summary>
        /// The second line is cleared when an empty string is passed, as the "No alerts." case
        /// does.
        /// </summary>
        private void ShowStatus(string text, string text2)
        {
            statusPanel.Text = text;
            statusPanel.Text2 = text2;
            statusPanel.Visible = true;
            statusPanel.BringToFront();
        }

        private void listAlerts_DoubleClick(object sender, EventArgs e)
        {
            // The short-circuit keeps the details dialog from opening without a selection. A
            // reload happens only when the dialog returns AlertCleared, since a cleared alert can
            // change what the filter returns.
            if (listAlerts.SelectedItems.Count > 0 && Globals.mainform.ShowAlertDetails(listAlerts, false) == Form_AlertDetails.ExitAction.AlertCleared)
                RefreshView();
        }
    }
}

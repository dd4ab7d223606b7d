/*
 * Farm-level overview tab. The constructor builds the designer controls, attaches the parent farm
 * view and makes groupBottom the host panel. It then creates two area views (dashboard and
 * alerts), each paired with a ribbon button at the same TabArea index. The ribbon action handlers
 * look up the farm for the selected node through Globals.mainform and request collection of
 * topology, capacity, server or page data by that farm's ID. Alert threshold editing instead uses
 * the farm held by the parent view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.Editors;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    #region The Class
    public partial class FarmTab_Overview : FarmTabViewClass
    {
        #region Constructor
        /// <summary>
        /// Order matters here. InitializeComponent must run before groupBottom is read, and
        /// parentView must be set before InitializeAreaViews, because both area views are
        /// constructed with it. loading is cleared only after all setup is done.
        /// </summary>
        public FarmTab_Overview(FarmView farmView)
        {
            InitializeComponent();

            parentView = farmView;
            tabGroupPanel = groupBottom;

            InitializeAreaViews();

            UpdateDateFields();
            loading = false;
        }
        #endregion

        #region Virtuals
        public override void InitializeAreaViews()
        {
            // set up the tab views
            tabAreaViews = new TabAreaViewClass[2]; // this class only shows 2 views - dashboard and alerts
            // Slots are indexed by the TabArea enum, so tabAreaViews[i] and tabAreaButtons[i]
            // describe the same area. Adding an area means adding an enum value, growing both
            // arrays and assigning both slots.
            tabAreaViews[(int)TabArea.Dashboard] = new FarmView_Dashboard(parentView);
            tabAreaViews[(int)TabArea.Alerts] = new FarmView_Alerts(parentView);

            // set the dock style for the tab forms so they fill the parent container
            for (int i = 0; i < tabAreaViews.Length; i++)
                tabAreaViews[i].Dock = DockStyle.Fill;

            // fill the array of associated buttons this form uses
            tabAreaButtons = new ButtonItem[2]; // this form uses 2 buttons
            // The button index must match its view index above, e.g. Alerts = 1 pairs buttonAlerts
            // with the FarmView_Alerts instance.
            tabAreaButtons[(int)TabArea.Dashboard] = buttonDashboard;
            tabAreaButtons[(int)TabArea.Alerts] = buttonAlerts;
        }

        /// <summary>
        /// Update any fields with display values that depend on potentially changing settings
        /// </summary>
        public override void UpdateDateFields()
        {
            // avoid firing lots of events while populating views, and while the information is changing
            bool prevValue = loading;
            // The previous value is saved and restored rather than reset to false, so a caller
            // that already set loading keeps it set after this returns.
            loading = true;

            loading = prevValue;
        }

        #region Ribbon GUI Handlers
        /// <summary>
        /// Update the ribbon ui text and enabled state
        /// </summary>
        protected override void UpdateRibbonButtons()
        {
            // avoid firing lots of events while populating views, and while the information is changing
            bool prevValue = loading;
            // Same save-and-restore rule as UpdateDateFields, so nested update calls do not clear
            // the caller's loading state.
            loading = true;

            loading = prevValue;
        }

        #endregion

        #endregion

        #region methods

        private void UncheckAllViews()
        {
            buttonDashboard.Checked = buttonAlerts.Checked = false;
        }

        #endregion

        #region event handlers

        #region Ribbon GUI Handlers
        private void buttonDashboard_Click(object sender, EventArgs e)
        {
            // The enum value is cast to int because area views are addressed by array index.
            ShowAreaView((int)TabArea.Dashboard);
        }

        private void buttonAlerts_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.Alerts);
        }

        private void buttonCollectServerMetrics_Click(object sender, EventArgs e)
        {
            SPMonitoredFarm farm = Globals.mainform.GetFarmForSelectedNode();

            // Only the farm's SPFarmID is passed on; the mainform resolves everything else from
            // that ID.
            Globals.mainform.CollectServerMetricsNow(farm.SPFarmID);
        }

        private void buttonCollectPageMetrics_Click(object sender, EventArgs e)
        {
            SPMonitoredFarm farm = Globals.mainform.GetFarmForSelectedNode();

            // Two separate requests are issued for the same farm: page details first, then page
            // load metrics.
            Globals.mainform.CollectPageDetailsNow(farm.SPFarmID);
            Globals.mainform.CollectPageLoadMetricsNow(farm.SPFarmID);
        }

        private void buttonCollectCapacityMetrics_Click(object sender, EventArgs e)
        {
            SPMonitoredFarm farm = Globals.mainform.GetFarmForSelectedNode();

            Globals.mainform.CollectFarmCapacityData(farm.SPFarmID);
        }

        private void buttonAddPage_Click(object sender, EventArgs e)
        {
            Globals.mainform.AddPage(false); 
        }

        private void buttonAddServer_Click(object sender, EventArgs e)
        {
            Globals.mainform.AddServer();
        }

        private void buttonEditAlerting_Click(object sender, EventArgs e)
        {
            EditAlertThresholds();
        }

        public DialogResult EditAlertThresholds()
        {
            // Passes -1 as the starting metric, which is forwarded unchanged to
            // EditFarmThresholds.
            return EditAlertThresholds(-1);
        }

        public DialogResult EditAlertThresholds(int startingMetric)
        {
            DialogResult dr;
            // With no parent view there is no farm to edit, so an error is shown and Cancel is
            // returned, the same result a dismissed dialog gives.
            if (parentView == null)
            {
                Messaging.ShowError("Unable to edit farm level alert thresholds at this time.");
                dr = DialogResult.Cancel;
            }
            else
            {
                // EditFarmThresholds takes a list, so the single farm of this view is wrapped in a
                // one-element list.
                List<SPMonitoredFarm> farms = new List<SPMonitoredFarm>();
                farms.Add(parentView._farm);

                dr = Globals.mainform.EditFarmThresholds(farms, startingMetric);
            }

            return dr;
        }

        private void buttonRefreshFarmTopology_Click(object sender, EventArgs e)
        {
            SPMonitoredFarm farm = Globals.mainform.GetFarmForSelectedNode();

            Globals.mainform.CollectFarmTopology(farm.SPFarmID);
        }
        #endregion

        #endregion

        #region The Enums

        /// <summary>
        /// Values double as array indices and must stay 0 to n-1 to match the two-element arrays.
        /// </summary>
        private enum TabArea : int
        {
            Dashboard = 0,
            Alerts = 1
        }

        #endregion
    }
    #endregion
}

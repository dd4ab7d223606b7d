/*
 * Hosts the farm content tab: a ribbon of view buttons and action buttons sits above a bottom
 * panel, and each view button shows one of six content views in that panel. The constructor builds
 * two parallel arrays, one of views and one of buttons, indexed by TabArea, and every view click
 * handler passes its enum index to ShowAreaView. The action buttons go through Globals.mainform,
 * either to request capacity collection for the selected farm or to open the threshold editor for
 * this view's farm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    /// <summary>
    /// View content data for a selected farm
    /// </summary>
    public partial class FarmTab_Content : FarmTabViewClass
    {
        #region Area Views
        /// <summary>
        /// Values double as indices into tabAreaViews and tabAreaButtons, so they must stay 0 to 5
        /// with no gaps to match the arrays of length 6.
        /// </summary>
        private enum TabArea
        {
            Overview = 0,
            WebApplications = 1,
            SiteCollections = 2,
            Sites = 3,
            Libraries = 4,
            DocumentComposition = 5
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for a farm view
        /// </summary>
        /// <param name="farmView"></param>
        public FarmTab_Content(FarmView farmView)
        {
            // Must run first, because the buttons and groupBottom used below are created here.
            InitializeComponent();
            parentView = farmView;
            tabGroupPanel = groupBottom;

            // Set up a list of TabViews for overview, web applications, site content, list content
            UncheckAllViews();
            InitializeAreaViews();
            UpdateDateFields();

            // Cleared only after setup; the update methods save and restore the flag rather than
            // resetting it, so it stays true while the constructor runs.
            loading = false;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Create the tabAreaViews container and array with one instance
        /// of each type of tab-based area view that can be displayed
        /// </summary>
        public override void InitializeAreaViews()
        {
            // Slot i of tabAreaViews and slot i of tabAreaButtons belong to the same area; for
            // example, Libraries = 4 pairs Content_Libraries with buttonLists. Adding an area
            // means extending the enum and both arrays.
            tabAreaViews = new TabAreaViewClass[6];
            tabAreaViews[(int)TabArea.Overview] = new Farm_Dashboard(parentView);
            tabAreaViews[(int)TabArea.WebApplications] = new Content_WebApps(parentView);
            tabAreaViews[(int)TabArea.SiteCollections] = new Content_SiteCollections(parentView);
            tabAreaViews[(int)TabArea.Sites] = new Content_Sites(parentView);
            tabAreaViews[(int)TabArea.Libraries] = new Content_Libraries(parentView);
            tabAreaViews[(int)TabArea.DocumentComposition] = new Content_DocComposition(parentView);
            for (int i = 0; i < tabAreaViews.Length; i++)
            {
                // Each view fills whatever container it is placed in.
                tabAreaViews[i].Dock = DockStyle.Fill;
            }

            tabAreaButtons = new ButtonItem[6];
            tabAreaButtons[(int)TabArea.Overview] = buttonDashboard;
            tabAreaButtons[(int)TabArea.WebApplications] = buttonWebApplications;
            tabAreaButtons[(int)TabArea.SiteCollections] = buttonSiteCollections;
            tabAreaButtons[(int)TabArea.Sites] = buttonSites;
            tabAreaButtons[(int)TabArea.Libraries] = buttonLists;
            tabAreaButtons[(int)TabArea.DocumentComposition] = buttonDocumentComposition;
        }

        /// <summary>
        /// Update the date fields of this view
        /// </summary>
        public override void UpdateDateFields()
        {
            // The caller's loading value is saved before being forced true and restored
            // afterwards, so a true set by the constructor survives the call.
            bool oLoading = loading;
            loading = true;

            // loading should only continue to be true if we changed programatically
            loading = oLoading;
        }
        #endregion

        protected override void UpdateRibbonButtons()
        {
            bool oLoading = loading;
            loading = true;


            // loading should only continue to be true if we changed programatically
            loading = oLoading;
        }

        /// <summary>
        /// Resets the Checked state of all six view buttons.
        /// </summary>
        private void UncheckAllViews()
        {
            buttonDashboard.Checked = false;
            buttonWebApplications.Checked = false;
            buttonSiteCollections.Checked = false;
            buttonSites.Checked = false;
            buttonLists.Checked = false;
            buttonDocumentComposition.Checked = false;
        }

        private void buttonWebApplications_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.WebApplications);
        }

        private void buttonSiteCollections_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.SiteCollections);
        }

        private void buttonSites_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.Sites);
        }

        /// <summary>
        /// The designer wires this to buttonLists, so the Lists button shows the Libraries area at
        /// index 4.
        /// </summary>
        private void buttonLibraries_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.Libraries);
        }

        private void buttonDocumentComposition_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.DocumentComposition);
        }

        private void buttonDashboard_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.Overview);
        }

        private void buttonCollectCapacityMetrics_Click(object sender, EventArgs e)
        {
            // The farm comes from the main form's selected node, not from parentView._farm; the
            // parent view is refreshed once the collection request returns.
            SPMonitoredFarm farm = Globals.mainform.GetFarmForSelectedNode();
            Globals.mainform.CollectFarmCapacityData(farm.SPFarmID);
            parentView.RefreshView();
        }

        private void buttonEditAlerting_Click(object sender, EventArgs e)
        {
            EditAlertThresholds();
        }

        public DialogResult EditAlertThresholds()
        {
            // Passes -1 as startingMetric; EditFarmThresholds decides how that value is used.
            return EditAlertThresholds(-1);
        }

        public DialogResult EditAlertThresholds(int startingMetric)
        {
            // Stays OK unless parentView is missing, in which case an error is shown and Cancel is
            // returned; otherwise it takes the editor's result.
            DialogResult result = DialogResult.OK;

            if (parentView == null)
            {
                Messaging.ShowError("Unable to edit farm level alert thresholds at this time.");
                result = DialogResult.Cancel;
            }
            else
            {
                // EditFarmThresholds takes a list of farms, so this view's single farm is wrapped
                // in a one-item list.
                List<SPMonitoredFarm> farms = new List<SPMonitoredFarm>();
                farms.Add(parentView._farm);
                result = Globals.mainform.EditFarmThresholds(farms, startingMetric);
            }

            return result;
        }
    }
}

/*
 * Builds the content tab for a web application in the farm view: a ribbon of five view buttons
 * above a bottom panel. The constructor passes the parent view and the bottom panel into inherited
 * state. It then fills two parallel arrays, area views and their ribbon buttons, which share the
 * TabArea indices. Each click handler passes its TabArea index to the inherited ShowAreaView, and
 * loading is set to false only as the constructor's last step.
 */
namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    public partial class WebAppTab_Content : FarmTabViewClass
    {
        #region Constructor

        public WebAppTab_Content(FarmView farmView)
        {
            InitializeComponent();

            parentView = farmView;
            // tabGroupPanel receives groupBottom, the fill-docked panel below the ribbon.
            tabGroupPanel = groupBottom;

            UncheckAllViews();
            InitializeAreaViews();

            UpdateDateFields();

            loading = false;
        }

        #endregion

        public override void InitializeAreaViews()
        {
            // Initialize the tab area views for this tab in the following order:
            //   [0]=Dashboard, [1]=SiteCollections, [2]=Sites, [3]=Libraries, [4]=DocumentComposition

            tabAreaViews = new TabAreaViewClass[5];   // must have a tab view class for each tab area view class

            tabAreaViews[(int)TabArea.Overview] = new WebApp_Dashboard(parentView);
            tabAreaViews[(int)TabArea.SiteCollections] = new Content_SiteCollections(parentView);
            tabAreaViews[(int)TabArea.Sites] = new Content_Sites(parentView);
            tabAreaViews[(int)TabArea.Libraries] = new Content_Libraries(parentView);
            tabAreaViews[(int)TabArea.DocumentComposition] = new Content_DocComposition(parentView);

            // Every area view docks Fill so it takes up the whole host panel.
            for (int i = 0; i < tabAreaViews.Length; i++)
                tabAreaViews[i].Dock = System.Windows.Forms.DockStyle.Fill;

            tabAreaButtons = new DevComponents.DotNetBar.ButtonItem[5];  // must be a Ribbon button for each tab area view class
            tabAreaButtons[(int)TabArea.Overview] = buttonDashboard;
            tabAreaButtons[(int)TabArea.SiteCollections] = buttonSiteCollections;
            tabAreaButtons[(int)TabArea.Sites] = buttonSites;
            // The Lists button fills the Libraries slot, and its Click event is wired to
            // buttonLibraries_Click.
            tabAreaButtons[(int)TabArea.Libraries] = buttonLists;
            tabAreaButtons[(int)TabArea.DocumentComposition] = buttonDocumentComposition;
        }

        public override void UpdateDateFields()
        {
            // Saving and restoring loading keeps the caller's value, so a call made while loading
            // is true, as from the constructor, does not clear it early.
            bool wasLoading = loading;
            loading = true;

            // Note: no dates are in datesets for this view (nothing to do)

            loading = wasLoading;
        }

        protected override void UpdateRibbonButtons()
        {
            bool wasLoading = loading;
            loading = true;

            loading = wasLoading;
        }

        #region Private Methods

        /// <summary>
        /// Uncheck all the ribbon view buttons
        /// </summary>
        private void UncheckAllViews()
        {
            buttonDashboard.Checked =
                buttonSiteCollections.Checked =
                buttonSites.Checked =
                buttonLists.Checked =
                buttonDocumentComposition.Checked = false;
        }

        #endregion

        #region Event Handlers

        private void buttonSiteCollections_Click(object sender, System.EventArgs e)
        {
            ShowAreaView((int)TabArea.SiteCollections);
        }

        private void buttonSites_Click(object sender, System.EventArgs e)
        {
            ShowAreaView((int)TabArea.Sites);
        }

        private void buttonLibraries_Click(object sender, System.EventArgs e)
        {
            ShowAreaView((int)TabArea.Libraries);
        }

        private void buttonDocumentComposition_Click(object sender, System.EventArgs e)
        {
            ShowAreaView((int)TabArea.DocumentComposition);
        }

        private void buttonDashboard_Click(object sender, System.EventArgs e)
        {
            ShowAreaView((int)TabArea.Overview);
        }

        #endregion
        #region enums

        /// <summary>
        /// Values 0 to 4 index both tabAreaViews and tabAreaButtons, so the order of the members
        /// must match the slots those arrays fill.
        /// </summary>
        private enum TabArea
        {
            Overview = 0,
            SiteCollections,
            Sites,
            Libraries,
            DocumentComposition
        }

        #endregion
    }
}

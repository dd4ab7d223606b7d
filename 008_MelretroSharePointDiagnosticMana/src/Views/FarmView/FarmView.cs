using System;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    /// <summary>
    /// A farm, its content, one of its web applications or one of its site collections: the tabs
    /// for what is shown, over the farm overview read from the service.
    /// </summary>
    public class FarmView : ViewClass
    {
        public SPMonitoredFarm _farm;
        public SPFarmOverview farmOverview;
        public SPWebApplication webApplication;
        public SPSiteCollection siteCollection;
        public bool isFarmView;
        public bool isFarmContentView;
        public bool isWebAppView;
        public bool isSiteCollectionView;
        private readonly System.Windows.Forms.TabControl tabs = new System.Windows.Forms.TabControl { Dock = DockStyle.Fill };
        private readonly Label labelError = new Label { Dock = DockStyle.Top, AutoSize = true, Visible = false, ForeColor = System.Drawing.Color.DarkRed };
        private readonly FarmTabViewClass[] farmTabs;

        /// <summary>The farm: its overview, content and pages.</summary>
        public FarmView(SPMonitoredFarm farm) : this(farm, null, null, false) { }

        /// <summary>
        /// The farm's content when contentOnly is set; else the web application or the site
        /// collection given, or the farm when neither is.
        /// </summary>
        public FarmView(SPMonitoredFarm farm, SPWebApplication webApp, SPSiteCollection sc, bool contentOnly)
        {
            _farm = farm;
            webApplication = webApp;
            siteCollection = sc;
            isSiteCollectionView = sc != null;
            isWebAppView = !isSiteCollectionView && webApp != null;
            isFarmContentView = !isSiteCollectionView && !isWebAppView && contentOnly;
            isFarmView = !isSiteCollectionView && !isWebAppView && !contentOnly;
            helpTopic = SPDMHelp.View_MultipleServers;

            if (isFarmView)
                farmTabs = new FarmTabViewClass[] { new FarmTab_Overview(this), new FarmTab_Content(this), new FarmTab_Pages(this) };
            else if (isFarmContentView)
                farmTabs = new FarmTabViewClass[] { new FarmTab_Content(this), new FarmTab_Pages(this) };
            else if (isWebAppView)
                farmTabs = new FarmTabViewClass[] { new WebAppTab_Content(this), new FarmTab_Pages(this) };
            else
                farmTabs = new FarmTabViewClass[] { new SiteCollectionTab_Content(this), new FarmTab_Pages(this) };

            foreach (FarmTabViewClass tab in farmTabs)
            {
                TabPage page = new TabPage(tab is FarmTab_Overview ? "Overview" : tab is FarmTab_Pages ? "Pages" : "Content");
                tab.Dock = DockStyle.Fill;
                page.Controls.Add(tab);
                tabs.TabPages.Add(page);
            }
            tabs.SelectedIndexChanged += (s, e) => ShowCurrentTab();
            Controls.Add(tabs);
            Controls.Add(labelError);
        }

        public FarmTabViewClass CurrentTab
        {
            get { return farmTabs[tabs.SelectedIndex]; }
        }

        /// <summary>Shows the tab at the index, in the order the tabs are listed.</summary>
        public void ShowTab(int index)
        {
            if (tabs.SelectedIndex != index)
                tabs.SelectedIndex = index;
            else
                ShowCurrentTab();
        }

        private void ShowCurrentTab()
        {
            Globals.farmTab = tabs.SelectedIndex;
            FarmTabViewClass tab = CurrentTab;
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
            farmOverview = null;
            foreach (FarmTabViewClass tab in farmTabs)
                foreach (TabAreaViewClass area in tab.AreaViews)
                    area.ClearView();
        }

        /// <summary>
        /// Reads the farm overview, then redraws the tab shown. When the service fails, the error
        /// is shown above the tabs and the areas show that no data is available.
        /// </summary>
        protected override void DisplayView()
        {
            try
            {
                farmOverview = API.RemoteControl.GetFarmOverview(_farm.SPFarmID);
                labelError.Visible = false;
            }
            catch (Exception ex)
            {
                farmOverview = null;
                labelError.Text = "Unable to read the farm's data: " + ex.Message;
                labelError.Visible = true;
                if (Globals.TraceLog != null)
                    Globals.TraceLog.Error("FarmView.DisplayView", ex);
            }
            foreach (FarmTabViewClass tab in farmTabs)
                tab.RefreshAreaViews();
            if (CurrentTab.CurrentArea < 0)
                ShowCurrentTab();
        }
    }
}

using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    public partial class FarmTab_Pages : FarmTabViewClass
    {
        #region Constructor
        public FarmTab_Pages(FarmView farmView)
        {
            // Must run first, since groupBottom and buttonPages, used below, are created here.
            InitializeComponent();

            // We need to get a reference to the FarmView
            parentView = farmView;

            // We need to link the group panel
            tabGroupPanel = groupBottom;

            // We need to create the FarmTabAreaViews
            InitializeAreaViews();

            // We need to initialize the values for the start and end date pickers
            UpdateDateFields();

            // We need to set the globals
            loading = false;
        }
        #endregion

        #region FarmTabViewClass implementation
        public override void InitializeAreaViews()
        {
            // One slot per TabArea value. Adding a value to the enum means growing this array, or
            // the indexing throws.
            tabAreaViews = new TabAreaViewClass[1];
            tabAreaViews[(int)TabArea.Pages] = new FarmPages_Pages(parentView);
            for (int i = 0; i < tabAreaViews.Length; i++)
                tabAreaViews[i].Dock = DockStyle.Fill;

            tabAreaButtons = new ButtonItem[2];
            tabAreaButtons[(int)TabArea.Pages] = buttonPages;

            //Add our filter controls
            ((FarmPages_Pages)tabAreaViews[(int)TabArea.Pages]).SetFilter(true, true, true, true, false);
        }

        public override void UpdateDateFields()
        {
            bool currentlyLoading = loading;
            loading = true;
            loading = currentlyLoading;
        }

        protected override void UpdateRibbonButtons()
        {
            bool currentlyLoading = loading;
            loading = true;
            loading = currentlyLoading;
        }
        #endregion

        #region Misc functions
        private void UncheckAllViews()
        {
            buttonPages.Checked = false;
        }
        #endregion

        #region Events
        private void buttonPages_Click(object sender, EventArgs e)
        {
            // We need to make this area view visible
            ShowAreaView((int)TabArea.Pages);
        }

        private void buttonShowPageDetails_Click(object sender, EventArgs e)
        {
            ((FarmPages_Pages)tabAreaViews[(int)TabArea.Pages]).ShowSelectedPageDetails();
        }

        /// <summary>
        /// Handles all four filter check boxes. Flags go in the order OK, Warning, Critical,
        /// Disabled, the same order used in InitializeAreaViews, where all four start true to match
        /// the designer's checked defaults.
        /// </summary>
        private void filterCheckBox_CheckedChanged(object sender, DevComponents.DotNetBar.CheckBoxChangeEventArgs e)
        {
            // The cast relies on InitializeAreaViews having put a FarmPages_Pages in the Pages
            // slot.
            FarmPages_Pages pagesView = (FarmPages_Pages) tabAreaViews[(int)TabArea.Pages];
            pagesView.SetFilter(checkOK.Checked, checkWarning.Checked, checkCritical.Checked, checkDisabled.Checked, true);
        }
        #endregion
        /// <summary>
        /// Values are used as indexes into tabAreaViews and tabAreaButtons.
        /// </summary>
        private enum TabArea
        {
            Pages,
        }
    }
}

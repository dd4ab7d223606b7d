/*
 * A user control for one server tab: a ribbon with Views, Filter, Time and Actions bars sits above
 * a fill-docked panel that holds a single Pages_Pages area view. The constructor builds the
 * controls, stores the parent view and bottom panel, creates the area view, and syncs the
 * live/historical radio items from Globals before clearing the loading flag. Each handler hands
 * its work to the parent ServerView or to the Pages_Pages view. The loading flag is raised around
 * programmatic check changes so the CheckedChanged handlers do not call back into the parent view.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties;
#endregion

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public class ServerTab_Pages : ServerTabViewClass
    {
        #region Initializer
        public ServerTab_Pages(ServerView parent)
        {
            InitializeComponent();

            // set this at the beginning because other views are going to access it
            this.parentView = parent;
            // groupBottom is assigned to the inherited tabGroupPanel field before
            // InitializeAreaViews runs, so it is set by the time the area view is created.
            this.tabGroupPanel = this.groupBottom;

            // first initialize and create each tab
            this.InitializeAreaViews();

            // now initialize all of the date on the ribbon bar
            this.UpdateDateFields();

            // don't consider ourselves loading anymore
            this.loading = false;

            // initialize the Historical Date
            buttonHistoricalDate.Text = Globals.historicalAsOf.ToString();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The array has exactly one slot, which is why the handlers below can cast tabAreaViews[0]
        /// to Pages_Pages without checks.
        /// </summary>
        public override void InitializeAreaViews()
        {
            this.tabAreaViews = new TabAreaViewClass[1];
            this.tabAreaViews[0] = new Pages_Pages(this.parentView);

            foreach (TabAreaViewClass tav in tabAreaViews)
            {
                tav.Dock = DockStyle.Fill;
            }

            // set initial filter values
            ((Pages_Pages)tabAreaViews[0]).SetFilter(true, true, true, true, false);
        }
        public override void UpdateDateFields()
        {
            // Saves the flag and restores it afterwards instead of setting it to false, so a
            // caller that is already loading stays loading. The constructor also clears it itself
            // once this call returns.
            bool oldLoading = loading;
            loading = true;

            checkShowLive.Checked = Globals.showCurrentData;
            checkShowHistorical.Checked = !Globals.showCurrentData;
            buttonHistoricalDate.Text = Globals.historicalAsOf.ToString();

            loading = oldLoading;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Uses the same save and restore of loading as UpdateDateFields. Null goes in two argument
        /// slots that have no matching item on this tab.
        /// </summary>
        protected override void UpdateRibbonButtons()
        {
            bool oldLoading = loading;
            loading = true;

            parentView.UpdateRibbonButtons(this.ribbonBar,
                                           this.buttonLiveRefresh,
                                           this.checkShowLive,
                                           this.checkShowHistorical,
                                           this.historicalDate,
                                           null,
                                           this.buttonHistoricalDate,
                                           null);

            loading = oldLoading;
        }
        #endregion

        #region Event Handlers
        private void buttonLiveRefresh_Click(object sender, EventArgs e)
        {
            // Ignores clicks during setup, then flips live refresh on the parent and re-syncs the
            // ribbon items through it.
            if (loading) return;

            if (parentView.LiveRefreshEnabled)
                parentView.PauseLiveRefresh();
            else
                parentView.ResumeLiveRefresh();

            this.UpdateRibbonButtons();
        }

        private void checkShowLive_CheckedChanged_1(object sender, CheckBoxChangeEventArgs e)
        {
            // Only the newly checked radio item acts. When the other item is unchecked as a side
            // effect, it raises CheckedChanged with Checked false, and that event falls through
            // here.
            if (checkShowLive.Checked && !loading)
            {
                parentView.SetViewCurrentData();
            }
        }

        private void checkShowHistorical_CheckedChanged_1(object sender, CheckBoxChangeEventArgs e)
        {
            if (checkShowHistorical.Checked && !loading)
            {
                parentView.SetViewHistoricalData();
            }
        }

        private void buttonHistoricalDate_Click(object sender, EventArgs e)
        {
            // display the HistoricalDatePicker dialog
            Form_HistoricalDatePicker frmHDP = new Form_HistoricalDatePicker(Globals.historicalAsOf);
            // The dialog opens just under the ribbon, lined up with the Time bar. With
            // barTimePeriod at (263, 0) and panelRibbon 88 high, it appears at this control's
            // screen origin plus (263, 88).
            Point p = this.PointToScreen(barTimePeriod.Location);
            p.Y += panelRibbon.Height;
            frmHDP.Location = p;

            if (frmHDP.ShowDialog(this.panelRibbon.Parent) == System.Windows.Forms.DialogResult.OK)
            {
                // The label is built from the short date and short time of the picked value, which
                // is the format the date button shows from here on.
                buttonHistoricalDate.Text = String.Format(
                       "{0} {1}", 
                       frmHDP.SelectedDate.ToShortDateString(),
                       frmHDP.SelectedDate.ToShortTimeString());

                // Invalidate and DoEvents let the new label paint before the historical data is
                // loaded.
                ribbonBar.Invalidate();
                Application.DoEvents();

                // Raising loading stops checkShowHistorical_CheckedChanged_1 from calling
                // SetViewHistoricalData without a date. The call with the picked date follows
                // right after.
                loading = true;
                if (!checkShowHistorical.Checked)
                {
                    checkShowHistorical.Checked = true;
                }
                loading = false;

                parentView.SetViewHistoricalData(frmHDP.SelectedDate);
            }    
        }

        private void buttonEditAlerting_Click(object sender, EventArgs e)
        {
            parentView.EditAlertThresholds();
        }

        /// <summary>
        /// All four filter check boxes share this handler, so every change re-sends the full set of
        /// four states rather than only the one that changed.
        /// </summary>
        private void filterCheckBox_CheckedChanged(object sender, CheckBoxChangeEventArgs e)
        {
            Pages_Pages pagesView = (Pages_Pages)tabAreaViews[0];
            pagesView.SetFilter(checkOK.Checked, 
                                   checkWarning.Checked, 
                                   checkCritical.Checked, 
                                   checkDisabled.Checked,
                                   true);
        }

        private void buttonShowPageDetails_Click(object sender, EventArgs e)
        {
            ((Pages_Pages) this.tabAreaViews[0]).ShowSelectedPageDetails();
        }

        private void buttonCollectNow_Click(object sender, EventArgs e)
        {
            this.parentView.CollectDataNow();
        }
        #endregion

        #region Code From Designer
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer pattern disposes the component container only on an explicit Dispose,
            // not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerTab_Pages));
            this.panelRibbon = new System.Windows.Forms.Panel();
            this.groupRibbon = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.ribbonBar = new DevComponents.DotNetBar.RibbonPanel();
            this.barActions = new DevComponents.DotNetBar.RibbonBar();
            this.buttonShowPageDetails = new DevComponents.DotNetBar.ButtonItem();
            this.buttonLiveRefresh = new DevComponents.DotNetBar.ButtonItem();
            this.barTimePeriod = new DevComponents.DotNetBar.RibbonBar();
            this.itemContainer1 = new DevComponents.DotNetBar.ItemContainer();
            this.checkShowLive = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkShowHistorical = new DevComponents.DotNetBar.CheckBoxItem();
            this.controlContainer = new DevComponents.DotNetBar.ItemContainer();
            this.labelItem1 = new DevComponents.DotNetBar.LabelItem();
            this.buttonHistoricalDate = new DevComponents.DotNetBar.ButtonItem();
            this.barFilter = new DevComponents.DotNetBar.RibbonBar();
            this.itemContainer4 = new DevComponents.DotNetBar.ItemContainer();
            this.buttonItem3 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem14 = new DevComponents.DotNetBar.ButtonItem();
            this.itemContainer5 = new DevComponents.DotNetBar.ItemContainer();
            this.checkOK = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkWarning = new DevComponents.DotNetBar.CheckBoxItem();
            this.itemContainer6 = new DevComponents.DotNetBar.ItemContainer();
            this.buttonItem15 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem16 = new DevComponents.DotNetBar.ButtonItem();
            this.itemContainer7 = new DevComponents.DotNetBar.ItemContainer();
            this.checkCritical = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkDisabled = new DevComponents.DotNetBar.CheckBoxItem();
            this.barViews = new DevComponents.DotNetBar.RibbonBar();
            this.buttonPages = new DevComponents.DotNetBar.ButtonItem();
            this.groupBottom = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.panelRibbon.SuspendLayout();
            this.groupRibbon.SuspendLayout();
            this.ribbonBar.SuspendLayout();
            this.SuspendLayout();
            // panelRibbon
            this.panelRibbon.Controls.Add(this.groupRibbon);
            this.panelRibbon.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRibbon.Location = new System.Drawing.Point(0, 0);
            this.panelRibbon.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panelRibbon.Name = "panelRibbon";
            this.panelRibbon.Size = new System.Drawing.Size(749, 88);
            this.panelRibbon.TabIndex = 119;
            // groupRibbon
            this.groupRibbon.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupRibbon.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupRibbon.Controls.Add(this.ribbonBar);
            this.groupRibbon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupRibbon.Location = new System.Drawing.Point(0, 0);
            this.groupRibbon.Name = "groupRibbon";
            this.groupRibbon.Size = new System.Drawing.Size(749, 88);
            this.groupRibbon.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.groupRibbon.Style.BackColorGradientAngle = 90;
            this.groupRibbon.Style.BackColorGradientType = DevComponents.DotNetBar.eGradientType.Radial;
            this.groupRibbon.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.groupRibbon.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupRibbon.Style.BorderBottomWidth = 1;
            this.groupRibbon.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.groupRibbon.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupRibbon.Style.BorderLeftWidth = 1;
            this.groupRibbon.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupRibbon.Style.BorderRightWidth = 1;
            this.groupRibbon.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupRibbon.Style.BorderTopWidth = 1;
            this.groupRibbon.Style.Class = "";
            this.groupRibbon.Style.CornerDiameter = 4;
            this.groupRibbon.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupRibbon.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupRibbon.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupRibbon.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupRibbon.StyleMouseDown.Class = "";
            this.groupRibbon.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupRibbon.StyleMouseOver.Class = "";
            this.groupRibbon.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupRibbon.TabIndex = 0;
            // ribbonBar
            this.ribbonBar.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBar.Controls.Add(this.barActions);
            this.ribbonBar.Controls.Add(this.barTimePeriod);
            this.ribbonBar.Controls.Add(this.barFilter);
            this.ribbonBar.Controls.Add(this.barViews);
            this.ribbonBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ribbonBar.Location = new System.Drawing.Point(0, 0);
            this.ribbonBar.Margin = new System.Windows.Forms.Padding(9);
            this.ribbonBar.Name = "ribbonBar";
            this.ribbonBar.Size = new System.Drawing.Size(743, 82);
            this.ribbonBar.Style.Class = "";
            this.ribbonBar.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar.StyleMouseDown.Class = "";
            this.ribbonBar.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar.StyleMouseOver.Class = "";
            this.ribbonBar.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar.TabIndex = 121;
            // barActions
            this.barActions.AutoOverflowEnabled = true;
            this.barActions.BackgroundMouseOverStyle.Class = "";
            this.barActions.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.BackgroundStyle.Class = "";
            this.barActions.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.ContainerControlProcessDialogKey = true;
            this.barActions.Dock = System.Windows.Forms.DockStyle.Left;
            this.barActions.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonShowPageDetails,
            this.buttonLiveRefresh});
            this.barActions.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.barActions.Location = new System.Drawing.Point(413, 0);
            this.barActions.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.barActions.Name = "barActions";
            this.barActions.Size = new System.Drawing.Size(138, 82);
            this.barActions.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barActions.TabIndex = 24;
            this.barActions.Text = "Actions";
            this.barActions.TitleStyle.Class = "";
            this.barActions.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.TitleStyleMouseOver.Class = "";
            this.barActions.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // buttonShowPageDetails
            this.buttonShowPageDetails.BeginGroup = true;
            this.buttonShowPageDetails.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonShowPageDetails.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowPageDetails.Image")));
            this.buttonShowPageDetails.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonShowPageDetails.Name = "buttonShowPageDetails";
            this.buttonShowPageDetails.SubItemsExpandWidth = 14;
            this.buttonShowPageDetails.Text = "View Page Details";
            this.buttonShowPageDetails.Tooltip = "Show the performance view for the selected page";
            this.buttonShowPageDetails.Click += new System.EventHandler(this.buttonShowPageDetails_Click);
            // buttonLiveRefresh
            this.buttonLiveRefresh.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonLiveRefresh.Image = ((System.Drawing.Image)(resources.GetObject("buttonLiveRefresh.Image")));
            this.buttonLiveRefresh.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonLiveRefresh.Name = "buttonLiveRefresh";
            this.buttonLiveRefresh.SubItemsExpandWidth = 14;
            this.buttonLiveRefresh.Text = "Pause Live Refresh";
            this.buttonLiveRefresh.Tooltip = "Pause live refresh of performance metrics for this server";
            this.buttonLiveRefresh.Click += new System.EventHandler(this.buttonLiveRefresh_Click);
            // barTimePeriod
            this.barTimePeriod.AutoOverflowEnabled = true;
            this.barTimePeriod.BackgroundMouseOverStyle.Class = "";
            this.barTimePeriod.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barTimePeriod.BackgroundStyle.Class = "";
            this.barTimePeriod.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barTimePeriod.ContainerControlProcessDialogKey = true;
            this.barTimePeriod.Cursor = System.Windows.Forms.Cursors.Hand;
            this.barTimePeriod.Dock = System.Windows.Forms.DockStyle.Left;
            this.barTimePeriod.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer1});
            this.barTimePeriod.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.barTimePeriod.Location = new System.Drawing.Point(263, 0);
            this.barTimePeriod.Name = "barTimePeriod";
            this.barTimePeriod.Size = new System.Drawing.Size(150, 82);
            this.barTimePeriod.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barTimePeriod.TabIndex = 23;
            this.barTimePeriod.Text = "Time";
            this.barTimePeriod.TitleStyle.Class = "";
            this.barTimePeriod.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barTimePeriod.TitleStyleMouseOver.Class = "";
            this.barTimePeriod.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // itemContainer1
            this.itemContainer1.BackgroundStyle.Class = "";
            this.itemContainer1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer1.Name = "itemContainer1";
            this.itemContainer1.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkShowLive,
            this.checkShowHistorical,
            this.controlContainer});
            // checkShowLive
            this.checkShowLive.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.checkShowLive.Checked = true;
            this.checkShowLive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkShowLive.Name = "checkShowLive";
            this.checkShowLive.Text = "Show current data";
            this.checkShowLive.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.checkShowLive_CheckedChanged_1);
            // checkShowHistorical
            this.checkShowHistorical.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.checkShowHistorical.Name = "checkShowHistorical";
            this.checkShowHistorical.Text = "Show data as of:";
            this.checkShowHistorical.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.checkShowHistorical_CheckedChanged_1);
            // controlContainer
            this.controlContainer.BackgroundStyle.Class = "";
            this.controlContainer.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.controlContainer.Name = "controlContainer";
            this.controlContainer.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.labelItem1,
            this.buttonHistoricalDate});
            // labelItem1
            this.labelItem1.Name = "labelItem1";
            this.labelItem1.Text = "    ";
            // buttonHistoricalDate
            this.buttonHistoricalDate.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.TextOnlyAlways;
            this.buttonHistoricalDate.FontUnderline = true;
            this.buttonHistoricalDate.Name = "buttonHistoricalDate";
            this.buttonHistoricalDate.Text = "12/25/2010 12:55 PM";
            this.buttonHistoricalDate.Click += new System.EventHandler(this.buttonHistoricalDate_Click);
            // barFilter
            this.barFilter.AutoOverflowEnabled = true;
            this.barFilter.BackgroundMouseOverStyle.Class = "";
            this.barFilter.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barFilter.BackgroundStyle.Class = "";
            this.barFilter.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barFilter.ContainerControlProcessDialogKey = true;
            this.barFilter.Dock = System.Windows.Forms.DockStyle.Left;
            this.barFilter.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer4,
            this.itemContainer5,
            this.itemContainer6,
            this.itemContainer7});
            this.barFilter.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.barFilter.Location = new System.Drawing.Point(69, 0);
            this.barFilter.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.barFilter.Name = "barFilter";
            this.barFilter.Size = new System.Drawing.Size(194, 82);
            this.barFilter.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barFilter.TabIndex = 21;
            this.barFilter.Text = "Filter";
            this.barFilter.TitleStyle.Class = "";
            this.barFilter.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barFilter.TitleStyleMouseOver.Class = "";
            this.barFilter.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // itemContainer4
            this.itemContainer4.BackgroundStyle.Class = "";
            this.itemContainer4.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer4.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer4.Name = "itemContainer4";
            this.itemContainer4.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem3,
            this.buttonItem14});
            this.itemContainer4.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // buttonItem3
            this.buttonItem3.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem3.DisabledImage")));
            this.buttonItem3.Enabled = false;
            this.buttonItem3.Name = "buttonItem3";
            this.buttonItem3.Text = "OK";
            // buttonItem14
            this.buttonItem14.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem14.DisabledImage")));
            this.buttonItem14.Enabled = false;
            this.buttonItem14.Name = "buttonItem14";
            // itemContainer5
            this.itemContainer5.BackgroundStyle.Class = "";
            this.itemContainer5.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer5.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer5.MinimumSize = new System.Drawing.Size(70, 60);
            this.itemContainer5.Name = "itemContainer5";
            this.itemContainer5.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkOK,
            this.checkWarning});
            this.itemContainer5.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // checkOK
            this.checkOK.Checked = true;
            this.checkOK.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkOK.Name = "checkOK";
            this.checkOK.Text = "OK";
            this.checkOK.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // checkWarning
            this.checkWarning.Checked = true;
            this.checkWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkWarning.Name = "checkWarning";
            this.checkWarning.Text = "Warning       ";
            this.checkWarning.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // itemContainer6
            this.itemContainer6.BackgroundStyle.Class = "";
            this.itemContainer6.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer6.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer6.Name = "itemContainer6";
            this.itemContainer6.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem15,
            this.buttonItem16});
            this.itemContainer6.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // buttonItem15
            this.buttonItem15.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem15.DisabledImage")));
            this.buttonItem15.Enabled = false;
            this.buttonItem15.Name = "buttonItem15";
            // buttonItem16
            this.buttonItem16.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem16.DisabledImage")));
            this.buttonItem16.Enabled = false;
            this.buttonItem16.Name = "buttonItem16";
            // itemContainer7
            this.itemContainer7.BackgroundStyle.Class = "";
            this.itemContainer7.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer7.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer7.Name = "itemContainer7";
            this.itemContainer7.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkCritical,
            this.checkDisabled});
            this.itemContainer7.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // checkCritical
            this.checkCritical.Checked = true;
            this.checkCritical.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkCritical.Name = "checkCritical";
            this.checkCritical.Text = "Critical";
            this.checkCritical.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // checkDisabled
            this.checkDisabled.Checked = true;
            this.checkDisabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkDisabled.Name = "checkDisabled";
            this.checkDisabled.Text = "Disabled";
            this.checkDisabled.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // barViews
            this.barViews.AutoOverflowEnabled = true;
            this.barViews.BackgroundMouseOverStyle.Class = "";
            this.barViews.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.BackgroundStyle.Class = "";
            this.barViews.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.ContainerControlProcessDialogKey = true;
            this.barViews.Dock = System.Windows.Forms.DockStyle.Left;
            this.barViews.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonPages});
            this.barViews.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.barViews.Location = new System.Drawing.Point(0, 0);
            this.barViews.Name = "barViews";
            this.barViews.Size = new System.Drawing.Size(69, 82);
            this.barViews.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barViews.TabIndex = 20;
            this.barViews.Text = "Views";
            this.barViews.TitleStyle.Class = "";
            this.barViews.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.TitleStyleMouseOver.Class = "";
            this.barViews.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // buttonPages
            this.buttonPages.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonPages.Checked = true;
            this.buttonPages.Image = ((System.Drawing.Image)(resources.GetObject("buttonPages.Image")));
            this.buttonPages.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonPages.Name = "buttonPages";
            this.buttonPages.SubItemsExpandWidth = 14;
            this.buttonPages.Text = "Monitored Pages";
            // groupBottom
            this.groupBottom.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupBottom.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBottom.Location = new System.Drawing.Point(0, 88);
            this.groupBottom.Name = "groupBottom";
            this.groupBottom.Size = new System.Drawing.Size(749, 540);
            this.groupBottom.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.groupBottom.Style.BackColorGradientAngle = 90;
            this.groupBottom.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.groupBottom.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupBottom.Style.BorderBottomWidth = 1;
            this.groupBottom.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.groupBottom.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupBottom.Style.BorderLeftWidth = 1;
            this.groupBottom.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupBottom.Style.BorderRightWidth = 1;
            this.groupBottom.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupBottom.Style.BorderTopWidth = 1;
            this.groupBottom.Style.Class = "";
            this.groupBottom.Style.CornerDiameter = 4;
            this.groupBottom.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupBottom.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupBottom.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupBottom.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupBottom.StyleMouseDown.Class = "";
            this.groupBottom.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupBottom.StyleMouseOver.Class = "";
            this.groupBottom.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupBottom.TabIndex = 120;
            // ServerTab_Pages
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBottom);
            this.Controls.Add(this.panelRibbon);
            this.Name = "ServerTab_Pages";
            this.Size = new System.Drawing.Size(749, 628);
            this.panelRibbon.ResumeLayout(false);
            this.groupRibbon.ResumeLayout(false);
            this.ribbonBar.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelRibbon;
        private DevComponents.DotNetBar.Controls.GroupPanel groupRibbon;
        private DevComponents.DotNetBar.RibbonPanel ribbonBar;
        private DevComponents.DotNetBar.Controls.GroupPanel groupBottom;
        private DevComponents.DotNetBar.RibbonBar barActions;
        private DevComponents.DotNetBar.ButtonItem buttonShowPageDetails;
        private DevComponents.DotNetBar.ButtonItem buttonLiveRefresh;
        private DevComponents.DotNetBar.RibbonBar barTimePeriod;
        private DevComponents.DotNetBar.ItemContainer itemContainer1;
        private DevComponents.DotNetBar.CheckBoxItem checkShowLive;
        private DevComponents.DotNetBar.CheckBoxItem checkShowHistorical;
        private DevComponents.DotNetBar.ItemContainer controlContainer;
        private DevComponents.DotNetBar.LabelItem labelItem1;
        private DevComponents.DotNetBar.ButtonItem buttonHistoricalDate;
        private DevComponents.DotNetBar.RibbonBar barFilter;
        private DevComponents.DotNetBar.ItemContainer itemContainer4;
        /// <summary>
        /// This item and buttonItem14, 15 and 16 are created disabled, so they show only their
        /// DisabledImage beside the filter check boxes and raise no click events.
        /// </summary>
        private DevComponents.DotNetBar.ButtonItem buttonItem3;
        private DevComponents.DotNetBar.ButtonItem buttonItem14;
        private DevComponents.DotNetBar.ItemContainer itemContainer5;
        private DevComponents.DotNetBar.CheckBoxItem checkOK;
        private DevComponents.DotNetBar.CheckBoxItem checkWarning;
        private DevComponents.DotNetBar.ItemContainer itemContainer6;
        private DevComponents.DotNetBar.ButtonItem buttonItem15;
        private DevComponents.DotNetBar.ButtonItem buttonItem16;
        private DevComponents.DotNetBar.ItemContainer itemContainer7;
        private DevComponents.DotNetBar.CheckBoxItem checkCritical;
        private DevComponents.DotNetBar.CheckBoxItem checkDisabled;
        private DevComponents.DotNetBar.RibbonBar barViews;
        private DevComponents.DotNetBar.ButtonItem buttonPages;
        #endregion
    }
}

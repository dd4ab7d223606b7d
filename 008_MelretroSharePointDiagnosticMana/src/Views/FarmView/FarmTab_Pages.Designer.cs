namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    partial class FarmTab_Pages
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FarmTab_Pages));
            this.panelRibbon = new System.Windows.Forms.Panel();
            this.groupRibbon = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.ribbon = new DevComponents.DotNetBar.RibbonPanel();
            this.barActions = new DevComponents.DotNetBar.RibbonBar();
            this.buttonShowPageDetails = new DevComponents.DotNetBar.ButtonItem();
            this.ribbonBar1 = new DevComponents.DotNetBar.RibbonBar();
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
            this.ribbon.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRibbon
            // 
            this.panelRibbon.Controls.Add(this.groupRibbon);
            this.panelRibbon.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRibbon.Location = new System.Drawing.Point(0, 0);
            this.panelRibbon.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panelRibbon.Name = "panelRibbon";
            this.panelRibbon.Size = new System.Drawing.Size(749, 98);
            this.panelRibbon.TabIndex = 119;
            // 
            // groupRibbon
            // 
            this.groupRibbon.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupRibbon.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupRibbon.Controls.Add(this.ribbon);
            this.groupRibbon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupRibbon.Location = new System.Drawing.Point(0, 0);
            this.groupRibbon.Name = "groupRibbon";
            this.groupRibbon.Size = new System.Drawing.Size(749, 98);
            this.groupRibbon.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupRibbon.Style.BackColorGradientAngle = 90;
            this.groupRibbon.Style.BackColorGradientType = DevComponents.DotNetBar.eGradientType.Radial;
            this.groupRibbon.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupRibbon.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupRibbon.Style.BorderBottomWidth = 1;
            this.groupRibbon.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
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
            // 
            // ribbon
            // 
            this.ribbon.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbon.Controls.Add(this.barActions);
            this.ribbon.Controls.Add(this.ribbonBar1);
            this.ribbon.Controls.Add(this.barViews);
            this.ribbon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ribbon.Location = new System.Drawing.Point(0, 0);
            this.ribbon.Margin = new System.Windows.Forms.Padding(9);
            this.ribbon.Name = "ribbon";
            this.ribbon.Size = new System.Drawing.Size(743, 92);
            this.ribbon.Style.Class = "";
            this.ribbon.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbon.StyleMouseDown.Class = "";
            this.ribbon.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbon.StyleMouseOver.Class = "";
            this.ribbon.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbon.TabIndex = 121;
            // 
            // barActions
            // 
            this.barActions.AutoOverflowEnabled = true;
            this.barActions.BackgroundMouseOverStyle.Class = "";
            this.barActions.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.BackgroundStyle.Class = "";
            this.barActions.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.ContainerControlProcessDialogKey = true;
            this.barActions.Dock = System.Windows.Forms.DockStyle.Left;
            this.barActions.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonShowPageDetails});
            this.barActions.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            this.barActions.Location = new System.Drawing.Point(263, 0);
            this.barActions.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.barActions.Name = "barActions";
            this.barActions.Size = new System.Drawing.Size(72, 92);
            this.barActions.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barActions.TabIndex = 26;
            this.barActions.Text = "Actions";
            this.barActions.TitleStyle.Class = "";
            this.barActions.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.TitleStyleMouseOver.Class = "";
            this.barActions.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // buttonShowPageDetails
            // 
            this.buttonShowPageDetails.BeginGroup = true;
            this.buttonShowPageDetails.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonShowPageDetails.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowPageDetails.Image")));
            this.buttonShowPageDetails.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonShowPageDetails.Name = "buttonShowPageDetails";
            this.buttonShowPageDetails.SubItemsExpandWidth = 14;
            this.buttonShowPageDetails.Text = "View Page Details";
            this.buttonShowPageDetails.Tooltip = "View detailed performance data for the selected page";
            this.buttonShowPageDetails.Click += new System.EventHandler(this.buttonShowPageDetails_Click);
            // 
            // ribbonBar1
            // 
            this.ribbonBar1.AutoOverflowEnabled = true;
            this.ribbonBar1.BackgroundMouseOverStyle.Class = "";
            this.ribbonBar1.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.BackgroundStyle.Class = "";
            this.ribbonBar1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.ContainerControlProcessDialogKey = true;
            this.ribbonBar1.Dock = System.Windows.Forms.DockStyle.Left;
            this.ribbonBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer4,
            this.itemContainer5,
            this.itemContainer6,
            this.itemContainer7});
            this.ribbonBar1.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            this.ribbonBar1.Location = new System.Drawing.Point(69, 0);
            this.ribbonBar1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ribbonBar1.Name = "ribbonBar1";
            this.ribbonBar1.Size = new System.Drawing.Size(194, 92);
            this.ribbonBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBar1.TabIndex = 22;
            this.ribbonBar1.Text = "Filter";
            this.ribbonBar1.TitleStyle.Class = "";
            this.ribbonBar1.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.TitleStyleMouseOver.Class = "";
            this.ribbonBar1.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // itemContainer4
            // 
            this.itemContainer4.BackgroundStyle.Class = "";
            this.itemContainer4.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer4.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer4.Name = "itemContainer4";
            this.itemContainer4.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem3,
            this.buttonItem14});
            this.itemContainer4.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // 
            // buttonItem3
            // 
            this.buttonItem3.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem3.DisabledImage")));
            this.buttonItem3.Enabled = false;
            this.buttonItem3.Name = "buttonItem3";
            this.buttonItem3.Text = "OK";
            // 
            // buttonItem14
            // 
            this.buttonItem14.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem14.DisabledImage")));
            this.buttonItem14.Enabled = false;
            this.buttonItem14.Name = "buttonItem14";
            // 
            // itemContainer5
            // 
            this.itemContainer5.BackgroundStyle.Class = "";
            this.itemContainer5.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer5.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer5.MinimumSize = new System.Drawing.Size(70, 60);
            this.itemContainer5.Name = "itemContainer5";
            this.itemContainer5.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkOK,
            this.checkWarning});
            this.itemContainer5.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // 
            // checkOK
            // 
            this.checkOK.Checked = true;
            this.checkOK.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkOK.Name = "checkOK";
            this.checkOK.Text = "OK";
            this.checkOK.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // 
            // checkWarning
            // 
            this.checkWarning.Checked = true;
            this.checkWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkWarning.Name = "checkWarning";
            this.checkWarning.Text = "Warning       ";
            this.checkWarning.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // 
            // itemContainer6
            // 
            this.itemContainer6.BackgroundStyle.Class = "";
            this.itemContainer6.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer6.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer6.Name = "itemContainer6";
            this.itemContainer6.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem15,
            this.buttonItem16});
            this.itemContainer6.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // 
            // buttonItem15
            // 
            this.buttonItem15.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem15.DisabledImage")));
            this.buttonItem15.Enabled = false;
            this.buttonItem15.Name = "buttonItem15";
            // 
            // buttonItem16
            // 
            this.buttonItem16.DisabledImage = ((System.Drawing.Image)(resources.GetObject("buttonItem16.DisabledImage")));
            this.buttonItem16.Enabled = false;
            this.buttonItem16.Name = "buttonItem16";
            // 
            // itemContainer7
            // 
            this.itemContainer7.BackgroundStyle.Class = "";
            this.itemContainer7.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer7.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer7.Name = "itemContainer7";
            this.itemContainer7.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkCritical,
            this.checkDisabled});
            this.itemContainer7.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // 
            // checkCritical
            // 
            this.checkCritical.Checked = true;
            this.checkCritical.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkCritical.Name = "checkCritical";
            this.checkCritical.Text = "Critical";
            this.checkCritical.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // 
            // checkDisabled
            // 
            this.checkDisabled.Checked = true;
            this.checkDisabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkDisabled.Name = "checkDisabled";
            this.checkDisabled.Text = "Disabled";
            this.checkDisabled.CheckedChanged += new DevComponents.DotNetBar.CheckBoxChangeEventHandler(this.filterCheckBox_CheckedChanged);
            // 
            // barViews
            // 
            this.barViews.AutoOverflowEnabled = true;
            this.barViews.BackgroundMouseOverStyle.Class = "";
            this.barViews.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.BackgroundStyle.Class = "";
            this.barViews.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.ContainerControlProcessDialogKey = true;
            this.barViews.Dock = System.Windows.Forms.DockStyle.Left;
            this.barViews.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonPages});
            this.barViews.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            this.barViews.Location = new System.Drawing.Point(0, 0);
            this.barViews.Name = "barViews";
            this.barViews.Size = new System.Drawing.Size(69, 92);
            this.barViews.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barViews.TabIndex = 21;
            this.barViews.Text = "Views";
            this.barViews.TitleStyle.Class = "";
            this.barViews.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.TitleStyleMouseOver.Class = "";
            this.barViews.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // buttonPages
            // 
            this.buttonPages.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonPages.Checked = true;
            this.buttonPages.Image = ((System.Drawing.Image)(resources.GetObject("buttonPages.Image")));
            this.buttonPages.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonPages.Name = "buttonPages";
            this.buttonPages.SubItemsExpandWidth = 14;
            this.buttonPages.Text = "Monitored Pages";
            this.buttonPages.Tooltip = "Show data for monitored pages in this farm";
            this.buttonPages.Click += new System.EventHandler(this.buttonPages_Click);
            // 
            // groupBottom
            // 
            this.groupBottom.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupBottom.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBottom.Location = new System.Drawing.Point(0, 98);
            this.groupBottom.Name = "groupBottom";
            this.groupBottom.Size = new System.Drawing.Size(749, 530);
            this.groupBottom.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupBottom.Style.BackColorGradientAngle = 90;
            this.groupBottom.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupBottom.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupBottom.Style.BorderBottomWidth = 1;
            this.groupBottom.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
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
            // 
            // FarmTab_Pages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBottom);
            this.Controls.Add(this.panelRibbon);
            this.Name = "FarmTab_Pages";
            this.Size = new System.Drawing.Size(749, 628);
            this.panelRibbon.ResumeLayout(false);
            this.groupRibbon.ResumeLayout(false);
            this.ribbon.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelRibbon;
        private DevComponents.DotNetBar.Controls.GroupPanel groupRibbon;
        private DevComponents.DotNetBar.RibbonPanel ribbon;
        private DevComponents.DotNetBar.Controls.GroupPanel groupBottom;
        private DevComponents.DotNetBar.RibbonBar ribbonBar1;
        private DevComponents.DotNetBar.ItemContainer itemContainer4;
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
        private DevComponents.DotNetBar.RibbonBar barActions;
        private DevComponents.DotNetBar.ButtonItem buttonShowPageDetails;
    }
}

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    partial class FarmTab_Overview
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FarmTab_Overview));
            this.panelRibbon = new System.Windows.Forms.Panel();
            this.groupRibbon = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.ribbon = new DevComponents.DotNetBar.RibbonPanel();
            this.barActions = new DevComponents.DotNetBar.RibbonBar();
            this.buttonAddServer = new DevComponents.DotNetBar.ButtonItem();
            this.buttonAddPage = new DevComponents.DotNetBar.ButtonItem();
            this.buttonRefreshFarmTopology = new DevComponents.DotNetBar.ButtonItem();
            this.buttonCollectCapacityMetrics = new DevComponents.DotNetBar.ButtonItem();
            this.buttonCollectServerMetrics = new DevComponents.DotNetBar.ButtonItem();
            this.buttonCollectPageMetrics = new DevComponents.DotNetBar.ButtonItem();
            this.buttonEditAlerting = new DevComponents.DotNetBar.ButtonItem();
            this.barViews = new DevComponents.DotNetBar.RibbonBar();
            this.buttonDashboard = new DevComponents.DotNetBar.ButtonItem();
            this.buttonAlerts = new DevComponents.DotNetBar.ButtonItem();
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
            this.buttonAddServer,
            this.buttonAddPage,
            this.buttonRefreshFarmTopology,
            this.buttonCollectCapacityMetrics,
            this.buttonCollectServerMetrics,
            this.buttonCollectPageMetrics,
            this.buttonEditAlerting});
            this.barActions.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.barActions.Location = new System.Drawing.Point(124, 0);
            this.barActions.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.barActions.Name = "barActions";
            this.barActions.Size = new System.Drawing.Size(483, 92);
            this.barActions.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barActions.TabIndex = 10;
            this.barActions.Text = "Actions";
            this.barActions.TitleStyle.Class = "";
            this.barActions.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barActions.TitleStyleMouseOver.Class = "";
            this.barActions.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // buttonAddServer
            // 
            this.buttonAddServer.BeginGroup = true;
            this.buttonAddServer.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonAddServer.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddServer.Image")));
            this.buttonAddServer.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonAddServer.Name = "buttonAddServer";
            this.buttonAddServer.SubItemsExpandWidth = 14;
            this.buttonAddServer.Text = "Add Monitored Server";
            this.buttonAddServer.Tooltip = "Add an additional server to the list of servers associated with this farm";
            this.buttonAddServer.Click += new System.EventHandler(this.buttonAddServer_Click);
            // 
            // buttonAddPage
            // 
            this.buttonAddPage.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonAddPage.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddPage.Image")));
            this.buttonAddPage.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonAddPage.Name = "buttonAddPage";
            this.buttonAddPage.SubItemsExpandWidth = 14;
            this.buttonAddPage.Text = "Add Monitored Page";
            this.buttonAddPage.Tooltip = "Add a page to be monitored";
            this.buttonAddPage.Click += new System.EventHandler(this.buttonAddPage_Click);
            // 
            // buttonRefreshFarmTopology
            // 
            this.buttonRefreshFarmTopology.BeginGroup = true;
            this.buttonRefreshFarmTopology.Image = ((System.Drawing.Image)(resources.GetObject("buttonRefreshFarmTopology.Image")));
            this.buttonRefreshFarmTopology.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonRefreshFarmTopology.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonRefreshFarmTopology.Name = "buttonRefreshFarmTopology";
            this.buttonRefreshFarmTopology.SubItemsExpandWidth = 14;
            this.buttonRefreshFarmTopology.Text = "Refresh farm topology";
            this.buttonRefreshFarmTopology.Tooltip = "Refresh the farm topology (basic farm information such as servers in the farm)";
            this.buttonRefreshFarmTopology.Click += new System.EventHandler(this.buttonRefreshFarmTopology_Click);
            // 
            // buttonCollectCapacityMetrics
            // 
            this.buttonCollectCapacityMetrics.Image = ((System.Drawing.Image)(resources.GetObject("buttonCollectCapacityMetrics.Image")));
            this.buttonCollectCapacityMetrics.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonCollectCapacityMetrics.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonCollectCapacityMetrics.Name = "buttonCollectCapacityMetrics";
            this.buttonCollectCapacityMetrics.SubItemsExpandWidth = 14;
            this.buttonCollectCapacityMetrics.Text = "Collect farm content summary";
            this.buttonCollectCapacityMetrics.Tooltip = "Request collection of farm content summary data (object sizes and counts)";
            this.buttonCollectCapacityMetrics.Click += new System.EventHandler(this.buttonCollectCapacityMetrics_Click);
            // 
            // buttonCollectServerMetrics
            // 
            this.buttonCollectServerMetrics.Image = ((System.Drawing.Image)(resources.GetObject("buttonCollectServerMetrics.Image")));
            this.buttonCollectServerMetrics.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonCollectServerMetrics.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonCollectServerMetrics.Name = "buttonCollectServerMetrics";
            this.buttonCollectServerMetrics.SubItemsExpandWidth = 14;
            this.buttonCollectServerMetrics.Text = "Collect metrics for all farm servers";
            this.buttonCollectServerMetrics.Tooltip = "Request collection of performance metrics for all farm servers";
            this.buttonCollectServerMetrics.Click += new System.EventHandler(this.buttonCollectServerMetrics_Click);
            // 
            // buttonCollectPageMetrics
            // 
            this.buttonCollectPageMetrics.Image = ((System.Drawing.Image)(resources.GetObject("buttonCollectPageMetrics.Image")));
            this.buttonCollectPageMetrics.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonCollectPageMetrics.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonCollectPageMetrics.Name = "buttonCollectPageMetrics";
            this.buttonCollectPageMetrics.SubItemsExpandWidth = 14;
            this.buttonCollectPageMetrics.Text = "Collect metrics for all farm pages";
            this.buttonCollectPageMetrics.Tooltip = "Request collection of load and availability data for all monitored farm pages";
            this.buttonCollectPageMetrics.Click += new System.EventHandler(this.buttonCollectPageMetrics_Click);
            // 
            // buttonEditAlerting
            // 
            this.buttonEditAlerting.BeginGroup = true;
            this.buttonEditAlerting.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditAlerting.Image")));
            this.buttonEditAlerting.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonEditAlerting.Name = "buttonEditAlerting";
            this.buttonEditAlerting.SubItemsExpandWidth = 14;
            this.buttonEditAlerting.Text = "Edit alert thresholds   for farm";
            this.buttonEditAlerting.Tooltip = "Edit the alert threshold settings for this farm";
            this.buttonEditAlerting.Click += new System.EventHandler(this.buttonEditAlerting_Click);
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
            this.buttonDashboard,
            this.buttonAlerts});
            this.barViews.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.barViews.Location = new System.Drawing.Point(0, 0);
            this.barViews.Name = "barViews";
            this.barViews.Size = new System.Drawing.Size(124, 92);
            this.barViews.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barViews.TabIndex = 8;
            this.barViews.Text = "Views";
            this.barViews.TitleStyle.Class = "";
            this.barViews.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.TitleStyleMouseOver.Class = "";
            this.barViews.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // buttonDashboard
            // 
            this.buttonDashboard.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonDashboard.Image = ((System.Drawing.Image)(resources.GetObject("buttonDashboard.Image")));
            this.buttonDashboard.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonDashboard.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonDashboard.Name = "buttonDashboard";
            this.buttonDashboard.SubItemsExpandWidth = 14;
            this.buttonDashboard.Text = "Dashboard";
            this.buttonDashboard.Tooltip = "Show the farm overview";
            this.buttonDashboard.Click += new System.EventHandler(this.buttonDashboard_Click);
            // 
            // buttonAlerts
            // 
            this.buttonAlerts.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonAlerts.Image = ((System.Drawing.Image)(resources.GetObject("buttonAlerts.Image")));
            this.buttonAlerts.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonAlerts.Name = "buttonAlerts";
            this.buttonAlerts.SubItemsExpandWidth = 14;
            this.buttonAlerts.Text = "Active Alerts";
            this.buttonAlerts.Tooltip = "Show the active alerts for this farm";
            this.buttonAlerts.Click += new System.EventHandler(this.buttonAlerts_Click);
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
            // FarmTab_Overview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBottom);
            this.Controls.Add(this.panelRibbon);
            this.Name = "FarmTab_Overview";
            this.Size = new System.Drawing.Size(749, 628);
            this.panelRibbon.ResumeLayout(false);
            this.groupRibbon.ResumeLayout(false);
            this.ribbon.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelRibbon;
        private DevComponents.DotNetBar.Controls.GroupPanel groupRibbon;
        private DevComponents.DotNetBar.RibbonPanel ribbon;
        private DevComponents.DotNetBar.RibbonBar barActions;
        private DevComponents.DotNetBar.RibbonBar barViews;
        private DevComponents.DotNetBar.ButtonItem buttonDashboard;
        private DevComponents.DotNetBar.Controls.GroupPanel groupBottom;

        #endregion
        private DevComponents.DotNetBar.ButtonItem buttonAddServer;
        private DevComponents.DotNetBar.ButtonItem buttonAddPage;
        private DevComponents.DotNetBar.ButtonItem buttonRefreshFarmTopology;
        private DevComponents.DotNetBar.ButtonItem buttonAlerts;
        private DevComponents.DotNetBar.ButtonItem buttonCollectServerMetrics;
        private DevComponents.DotNetBar.ButtonItem buttonCollectPageMetrics;
        private DevComponents.DotNetBar.ButtonItem buttonCollectCapacityMetrics;
        private DevComponents.DotNetBar.ButtonItem buttonEditAlerting;
    }
}

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    partial class WebAppTab_Content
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebAppTab_Content));
            this.panelRibbon = new System.Windows.Forms.Panel();
            this.groupRibbon = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.ribbon = new DevComponents.DotNetBar.RibbonPanel();
            this.barViews = new DevComponents.DotNetBar.RibbonBar();
            this.buttonDashboard = new DevComponents.DotNetBar.ButtonItem();
            this.buttonSiteCollections = new DevComponents.DotNetBar.ButtonItem();
            this.buttonSites = new DevComponents.DotNetBar.ButtonItem();
            this.buttonLists = new DevComponents.DotNetBar.ButtonItem();
            this.buttonDocumentComposition = new DevComponents.DotNetBar.ButtonItem();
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
            this.buttonSiteCollections,
            this.buttonSites,
            this.buttonLists,
            this.buttonDocumentComposition});
            this.barViews.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            this.barViews.Location = new System.Drawing.Point(0, 0);
            this.barViews.Name = "barViews";
            this.barViews.Size = new System.Drawing.Size(308, 92);
            this.barViews.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barViews.TabIndex = 8;
            this.barViews.Text = "Web Application Content Views";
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
            this.buttonDashboard.Text = "Overview";
            this.buttonDashboard.Tooltip = "Show the web application content summary overview";
            this.buttonDashboard.Click += new System.EventHandler(this.buttonDashboard_Click);
            // 
            // buttonSiteCollections
            // 
            this.buttonSiteCollections.BeginGroup = true;
            this.buttonSiteCollections.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonSiteCollections.Image = ((System.Drawing.Image)(resources.GetObject("buttonSiteCollections.Image")));
            this.buttonSiteCollections.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonSiteCollections.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonSiteCollections.Name = "buttonSiteCollections";
            this.buttonSiteCollections.SubItemsExpandWidth = 14;
            this.buttonSiteCollections.Text = "Site Collections";
            this.buttonSiteCollections.Tooltip = "Show data for this web application's site collections";
            this.buttonSiteCollections.Click += new System.EventHandler(this.buttonSiteCollections_Click);
            // 
            // buttonSites
            // 
            this.buttonSites.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonSites.Image = ((System.Drawing.Image)(resources.GetObject("buttonSites.Image")));
            this.buttonSites.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonSites.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonSites.Name = "buttonSites";
            this.buttonSites.SubItemsExpandWidth = 14;
            this.buttonSites.Text = "Sites (Webs)";
            this.buttonSites.Tooltip = "Show data for this web application's sites";
            this.buttonSites.Click += new System.EventHandler(this.buttonSites_Click);
            // 
            // buttonLists
            // 
            this.buttonLists.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonLists.Image = ((System.Drawing.Image)(resources.GetObject("buttonLists.Image")));
            this.buttonLists.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonLists.Name = "buttonLists";
            this.buttonLists.SubItemsExpandWidth = 14;
            this.buttonLists.Text = "Lists";
            this.buttonLists.Tooltip = "Show data for this web application's lists";
            this.buttonLists.Click += new System.EventHandler(this.buttonLibraries_Click);
            // 
            // buttonDocumentComposition
            // 
            this.buttonDocumentComposition.BeginGroup = true;
            this.buttonDocumentComposition.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonDocumentComposition.Image = ((System.Drawing.Image)(resources.GetObject("buttonDocumentComposition.Image")));
            this.buttonDocumentComposition.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonDocumentComposition.Name = "buttonDocumentComposition";
            this.buttonDocumentComposition.SubItemsExpandWidth = 14;
            this.buttonDocumentComposition.Text = "Document Composition";
            this.buttonDocumentComposition.Tooltip = "Show data for this web application's documents";
            this.buttonDocumentComposition.Click += new System.EventHandler(this.buttonDocumentComposition_Click);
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
            // WebAppTab_Content
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBottom);
            this.Controls.Add(this.panelRibbon);
            this.Name = "WebAppTab_Content";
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
        private DevComponents.DotNetBar.RibbonBar barViews;
        private DevComponents.DotNetBar.ButtonItem buttonSiteCollections;
        private DevComponents.DotNetBar.Controls.GroupPanel groupBottom;
        private DevComponents.DotNetBar.ButtonItem buttonSites;
        private DevComponents.DotNetBar.ButtonItem buttonLists;
        private DevComponents.DotNetBar.ButtonItem buttonDocumentComposition;
        private DevComponents.DotNetBar.ButtonItem buttonDashboard;
    }
}

/*
 * Builds the site-collection content tab of a farm console: a ribbon with four view buttons above
 * a panel that holds the chosen content view. The constructor builds the controls, gives the lower
 * panel to the base class, clears every button's check, and then creates one view per TabArea
 * value. Each view is paired with its button in two arrays indexed by that enum. Each button click
 * passes its enum index to the inherited ShowAreaView, and loading is cleared only once setup is
 * done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevComponents.DotNetBar;



namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    public class SiteCollectionTab_Content : FarmTabViewClass
    {
        /// <summary>
        /// The order of these values sets each area's slot in tabAreaViews and tabAreaButtons. A
        /// new area needs both arrays, which are sized 4 below, to grow with it.
        /// </summary>
        private enum TabArea { Overview, Sites, Libraries, DocumentComposition };

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelRibbon;
        private DevComponents.DotNetBar.Controls.GroupPanel groupRibbon;
        private DevComponents.DotNetBar.RibbonPanel ribbon;
        private DevComponents.DotNetBar.RibbonBar barViews;
        private DevComponents.DotNetBar.Controls.GroupPanel groupBottom;
        private DevComponents.DotNetBar.ButtonItem buttonSites;
        private DevComponents.DotNetBar.ButtonItem buttonLists;
        private DevComponents.DotNetBar.ButtonItem buttonDocumentComposition;
        private DevComponents.DotNetBar.ButtonItem buttonDashboard;

        public SiteCollectionTab_Content(FarmView farmView)
        {
            // This must run first, because the steps below read groupBottom and the button fields
            // it creates.
            InitializeComponent();

            this.parentView = farmView;

            // groupBottom is docked Fill under the 98-pixel ribbon panel, so the base class gets
            // the space left below the buttons.
            this.tabGroupPanel = groupBottom;

            // uncheck all views
            this.UncheckAllViews();
            this.InitializeAreaViews();
            this.UpdateDateFields();
            // The flag is cleared last, so the steps above all run with whatever loading value
            // they found.
            loading = false;
        }

        public override void InitializeAreaViews()
        {
            // Length 4 matches the four TabArea values. For example, (int)TabArea.Libraries is 2,
            // so Content_Libraries goes in slot 2.
            this.tabAreaViews = new TabAreaViewClass[4];
            this.tabAreaViews[(int)TabArea.Overview] = new SiteCollection_Dashboard(parentView);
            this.tabAreaViews[(int)TabArea.Sites] = new Content_Sites(parentView);
            this.tabAreaViews[(int)TabArea.Libraries] = new Content_Libraries(parentView);
            this.tabAreaViews[(int)TabArea.DocumentComposition] = new Content_DocComposition(parentView);

            for (int i = 0; i < this.tabAreaViews.Length; i++)
            {
                // Fill makes each view take the whole host panel once it is shown.
                this.tabAreaViews[i].Dock = System.Windows.Forms.DockStyle.Fill;
            }

            this.tabAreaButtons = new DevComponents.DotNetBar.ButtonItem[4];
            
            // Each button takes the same index as its view, so buttonLists at slot 2 pairs with
            // Content_Libraries.
            this.tabAreaButtons[(int)TabArea.Overview] = buttonDashboard;
            this.tabAreaButtons[(int)TabArea.Sites] = buttonSites;
            this.tabAreaButtons[(int)TabArea.Libraries] = buttonLists;
            this.tabAreaButtons[(int)TabArea.DocumentComposition] = buttonDocumentComposition;
        }

        public override void UpdateDateFields()
        {
            bool was = loading;
            loading = true;
            loading = was;
        }

        protected override void UpdateRibbonButtons()
        {
            bool was = loading;
            loading = true;          
            loading = was;
        }

        private void UncheckAllViews()
        {
            buttonDashboard.Checked = buttonSites.Checked = buttonLists.Checked = buttonDocumentComposition.Checked = false;
        }

        private void buttonSites_Click(object sender, EventArgs e)
        {
            ShowAreaView((int)TabArea.Sites);
        }

        /// <summary>
        /// The designer wires buttonLists.Click to this handler, so the Lists button opens the
        /// Libraries area.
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

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components may be null when the designer added no container-owned components, so it
            // is checked first.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base dispose still runs on both the disposing and finalizer paths.
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteCollectionTab_Content));
            this.panelRibbon = new System.Windows.Forms.Panel();
            this.groupRibbon = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.ribbon = new DevComponents.DotNetBar.RibbonPanel();
            this.barViews = new DevComponents.DotNetBar.RibbonBar();
            this.buttonDashboard = new DevComponents.DotNetBar.ButtonItem();
            this.buttonSites = new DevComponents.DotNetBar.ButtonItem();
            this.buttonLists = new DevComponents.DotNetBar.ButtonItem();
            this.buttonDocumentComposition = new DevComponents.DotNetBar.ButtonItem();
            this.groupBottom = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.panelRibbon.SuspendLayout();
            this.groupRibbon.SuspendLayout();
            this.ribbon.SuspendLayout();
            this.SuspendLayout();
            // panelRibbon
            this.panelRibbon.Controls.Add(this.groupRibbon);
            this.panelRibbon.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRibbon.Location = new System.Drawing.Point(0, 0);
            this.panelRibbon.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panelRibbon.Name = "panelRibbon";
            this.panelRibbon.Size = new System.Drawing.Size(749, 98);
            this.panelRibbon.TabIndex = 119;
            // groupRibbon
            this.groupRibbon.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupRibbon.CanvasColor = System.Drawing.SystemColors.Control;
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
            // ribbon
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
            // barViews
            this.barViews.AutoOverflowEnabled = true;
            this.barViews.BackgroundMouseOverStyle.Class = "";
            this.barViews.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.BackgroundStyle.Class = "";
            this.barViews.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.ContainerControlProcessDialogKey = true;
            this.barViews.Dock = System.Windows.Forms.DockStyle.Left;
            this.barViews.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonDashboard,
            this.buttonSites,
            this.buttonLists,
            this.buttonDocumentComposition});
            this.barViews.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            this.barViews.Location = new System.Drawing.Point(0, 0);
            this.barViews.Name = "barViews";
            this.barViews.Size = new System.Drawing.Size(261, 92);
            this.barViews.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.barViews.TabIndex = 8;
            this.barViews.Text = "Site Collection Content Views";
            this.barViews.TitleStyle.Class = "";
            this.barViews.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.barViews.TitleStyleMouseOver.Class = "";
            this.barViews.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // buttonDashboard
            this.buttonDashboard.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonDashboard.Image = ((System.Drawing.Image)(resources.GetObject("buttonDashboard.Image")));
            this.buttonDashboard.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonDashboard.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonDashboard.Name = "buttonDashboard";
            this.buttonDashboard.SubItemsExpandWidth = 14;
            this.buttonDashboard.Text = "Overview";
            this.buttonDashboard.Tooltip = "Show content summary data for this site collection";
            this.buttonDashboard.Click += new System.EventHandler(this.buttonDashboard_Click);
            // buttonSites
            this.buttonSites.BeginGroup = true;
            this.buttonSites.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonSites.Image = ((System.Drawing.Image)(resources.GetObject("buttonSites.Image")));
            this.buttonSites.ImageFixedSize = new System.Drawing.Size(24, 24);
            this.buttonSites.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonSites.Name = "buttonSites";
            this.buttonSites.SubItemsExpandWidth = 14;
            this.buttonSites.Text = "Sites (Webs)";
            this.buttonSites.Tooltip = "Show data for this  site collection\'s sites";
            this.buttonSites.Click += new System.EventHandler(this.buttonSites_Click);
            // buttonLists
            this.buttonLists.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonLists.Image = ((System.Drawing.Image)(resources.GetObject("buttonLists.Image")));
            this.buttonLists.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonLists.Name = "buttonLists";
            this.buttonLists.SubItemsExpandWidth = 14;
            this.buttonLists.Text = "Lists";
            this.buttonLists.Tooltip = "Show data for this  site collection\'s lists";
            this.buttonLists.Click += new System.EventHandler(this.buttonLibraries_Click);
            // buttonDocumentComposition
            this.buttonDocumentComposition.BeginGroup = true;
            this.buttonDocumentComposition.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonDocumentComposition.Image = ((System.Drawing.Image)(resources.GetObject("buttonDocumentComposition.Image")));
            this.buttonDocumentComposition.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonDocumentComposition.Name = "buttonDocumentComposition";
            this.buttonDocumentComposition.SubItemsExpandWidth = 14;
            this.buttonDocumentComposition.Text = "Document Composition";
            this.buttonDocumentComposition.Tooltip = "Show data for this  site collection\'s documents";
            this.buttonDocumentComposition.Click += new System.EventHandler(this.buttonDocumentComposition_Click);
            // groupBottom
            this.groupBottom.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupBottom.CanvasColor = System.Drawing.SystemColors.Control;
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
            // SiteCollectionTab_Content
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBottom);
            this.Controls.Add(this.panelRibbon);
            this.Name = "SiteCollectionTab_Content";
            this.Size = new System.Drawing.Size(749, 628);
            this.panelRibbon.ResumeLayout(false);
            this.groupRibbon.ResumeLayout(false);
            this.ribbon.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

    }
}

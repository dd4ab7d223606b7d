namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
  partial class Form_MetricHelp2
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "",
            "X Raised to Critical",
            "12:31:09 AM 12/31/2010",
            "farm/server"}, -1);
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_MetricHelp2));
      this.groupPanelOptions = new DevComponents.DotNetBar.Controls.GroupPanel();
      this.buttonClose = new DevComponents.DotNetBar.ButtonX();
      this.webBrowser1 = new System.Windows.Forms.WebBrowser();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.listMetrics = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.OwnerDrawListView();
      this.colIcon = new System.Windows.Forms.ColumnHeader();
      this.colMetric = new System.Windows.Forms.ColumnHeader();
      this.image16 = new System.Windows.Forms.ImageList(this.components);
      this.buttonEditThreshold = new DevComponents.DotNetBar.ButtonX();
      this.buttonViewDetails = new DevComponents.DotNetBar.ButtonX();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.panelHeader = new System.Windows.Forms.Panel();
      this.labelHeader = new DevComponents.DotNetBar.LabelX();
      this.image24 = new System.Windows.Forms.ImageList(this.components);
      this.groupPanelOptions.SuspendLayout();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.panelHeader.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupPanelOptions
      // 
      this.groupPanelOptions.CanvasColor = System.Drawing.SystemColors.Control;
      this.groupPanelOptions.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
      this.groupPanelOptions.Controls.Add(this.buttonClose);
      this.groupPanelOptions.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.groupPanelOptions.Location = new System.Drawing.Point(0, 442);
      this.groupPanelOptions.Name = "groupPanelOptions";
      this.groupPanelOptions.Size = new System.Drawing.Size(830, 42);
      this.groupPanelOptions.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
      this.groupPanelOptions.Style.BackColorGradientAngle = 90;
      this.groupPanelOptions.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
      this.groupPanelOptions.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
      this.groupPanelOptions.Style.BorderBottomWidth = 1;
      this.groupPanelOptions.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
      this.groupPanelOptions.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
      this.groupPanelOptions.Style.BorderLeftWidth = 1;
      this.groupPanelOptions.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
      this.groupPanelOptions.Style.BorderRightWidth = 1;
      this.groupPanelOptions.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
      this.groupPanelOptions.Style.BorderTopWidth = 1;
      this.groupPanelOptions.Style.Class = "";
      this.groupPanelOptions.Style.CornerDiameter = 4;
      this.groupPanelOptions.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.groupPanelOptions.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
      this.groupPanelOptions.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
      this.groupPanelOptions.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
      this.groupPanelOptions.StyleMouseDown.Class = "";
      this.groupPanelOptions.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.groupPanelOptions.StyleMouseOver.Class = "";
      this.groupPanelOptions.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.groupPanelOptions.TabIndex = 1;
      // 
      // buttonClose
      // 
      this.buttonClose.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonClose.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonClose.ForeColor = System.Drawing.SystemColors.ControlText;
      this.buttonClose.Location = new System.Drawing.Point(750, 8);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(71, 25);
      this.buttonClose.TabIndex = 9;
      this.buttonClose.Text = "&Close";
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // webBrowser1
      // 
      this.webBrowser1.AllowWebBrowserDrop = false;
      this.webBrowser1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
      this.webBrowser1.Location = new System.Drawing.Point(0, 0);
      this.webBrowser1.Name = "webBrowser1";
      this.webBrowser1.ScrollBarsEnabled = false;
      this.webBrowser1.Size = new System.Drawing.Size(447, 357);
      this.webBrowser1.TabIndex = 2;
      this.webBrowser1.WebBrowserShortcutsEnabled = false;
      // 
      // splitContainer1
      // 
      this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer1.Location = new System.Drawing.Point(0, 33);
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.listMetrics);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
      this.splitContainer1.Panel2.Controls.Add(this.webBrowser1);
      this.splitContainer1.Panel2.Controls.Add(this.buttonEditThreshold);
      this.splitContainer1.Panel2.Controls.Add(this.buttonViewDetails);
      this.splitContainer1.Panel2.Resize += new System.EventHandler(this.splitContainer1_Panel2_Resize);
      this.splitContainer1.Size = new System.Drawing.Size(830, 409);
      this.splitContainer1.SplitterDistance = 375;
      this.splitContainer1.TabIndex = 2;
      // 
      // listMetrics
      // 
      this.listMetrics.Border.Class = "ListViewBorder";
      this.listMetrics.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.listMetrics.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIcon,
            this.colMetric});
      this.listMetrics.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listMetrics.FullRowSelect = true;
      this.listMetrics.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
      this.listMetrics.Location = new System.Drawing.Point(0, 0);
      this.listMetrics.MultiSelect = false;
      this.listMetrics.Name = "listMetrics";
      this.listMetrics.ShowGroups = false;
      this.listMetrics.ShowItemToolTips = true;
      this.listMetrics.Size = new System.Drawing.Size(371, 405);
      this.listMetrics.SmallImageList = this.image16;
      this.listMetrics.TabIndex = 7;
      this.listMetrics.UseCompatibleStateImageBehavior = false;
      this.listMetrics.View = System.Windows.Forms.View.Details;
      this.listMetrics.SelectedIndexChanged += new System.EventHandler(this.listMetrics_SelectedIndexChanged);
      this.listMetrics.DoubleClick += new System.EventHandler(this.listMetrics_DoubleClick);
      this.listMetrics.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listMetrics_ColumnClick);
      // 
      // colIcon
      // 
      this.colIcon.Text = "";
      this.colIcon.Width = 20;
      // 
      // colMetric
      // 
      this.colMetric.Text = "Metric";
      this.colMetric.Width = 206;
      // 
      // image16
      // 
      this.image16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image16.ImageStream")));
      this.image16.TransparentColor = System.Drawing.Color.Transparent;
      this.image16.Images.SetKeyName(0, "check.png");
      this.image16.Images.SetKeyName(1, "warning.png");
      this.image16.Images.SetKeyName(2, "error.png");
      this.image16.Images.SetKeyName(3, "unknown.png");
      // 
      // buttonEditThreshold
      // 
      this.buttonEditThreshold.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.buttonEditThreshold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonEditThreshold.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
      this.buttonEditThreshold.ForeColor = System.Drawing.SystemColors.ControlText;
      this.buttonEditThreshold.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditThreshold.Image")));
      this.buttonEditThreshold.Location = new System.Drawing.Point(246, 363);
      this.buttonEditThreshold.Name = "buttonEditThreshold";
      this.buttonEditThreshold.Size = new System.Drawing.Size(161, 32);
      this.buttonEditThreshold.TabIndex = 123;
      this.buttonEditThreshold.Text = "Edit Metric Alert Threshold";
      this.buttonEditThreshold.Click += new System.EventHandler(this.buttonEditThreshold_Click);
      // 
      // buttonViewDetails
      // 
      this.buttonViewDetails.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.buttonViewDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonViewDetails.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
      this.buttonViewDetails.ForeColor = System.Drawing.SystemColors.ControlText;
      this.buttonViewDetails.Image = ((System.Drawing.Image)(resources.GetObject("buttonViewDetails.Image")));
      this.buttonViewDetails.Location = new System.Drawing.Point(35, 363);
      this.buttonViewDetails.Name = "buttonViewDetails";
      this.buttonViewDetails.Size = new System.Drawing.Size(161, 32);
      this.buttonViewDetails.TabIndex = 122;
      this.buttonViewDetails.Text = "View Metric Details";
      this.buttonViewDetails.Click += new System.EventHandler(this.buttonViewDetails_Click);
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Metric Help";
      this.columnHeader2.Width = 471;
      // 
      // panelHeader
      // 
      this.panelHeader.Controls.Add(this.labelHeader);
      this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelHeader.Location = new System.Drawing.Point(0, 0);
      this.panelHeader.Name = "panelHeader";
      this.panelHeader.Size = new System.Drawing.Size(830, 33);
      this.panelHeader.TabIndex = 3;
      // 
      // labelHeader
      // 
      this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelHeader.BackgroundStyle.Class = "";
      this.labelHeader.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.labelHeader.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelHeader.Image = ((System.Drawing.Image)(resources.GetObject("labelHeader.Image")));
      this.labelHeader.Location = new System.Drawing.Point(9, 5);
      this.labelHeader.Name = "labelHeader";
      this.labelHeader.Size = new System.Drawing.Size(809, 23);
      this.labelHeader.TabIndex = 0;
      this.labelHeader.Text = "labelX1";
      // 
      // image24
      // 
      this.image24.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image24.ImageStream")));
      this.image24.TransparentColor = System.Drawing.Color.Transparent;
      this.image24.Images.SetKeyName(0, "check.png");
      this.image24.Images.SetKeyName(1, "warning.png");
      this.image24.Images.SetKeyName(2, "error.png");
      this.image24.Images.SetKeyName(3, "help2.png");
      // 
      // Form_MetricHelp2
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.CancelButton = this.buttonClose;
      this.ClientSize = new System.Drawing.Size(830, 484);
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.groupPanelOptions);
      this.Controls.Add(this.panelHeader);
      this.Font = new System.Drawing.Font("Arial", 8.25F);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(575, 400);
      this.Name = "Form_MetricHelp2";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Metric Details";
      this.groupPanelOptions.ResumeLayout(false);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.ResumeLayout(false);
      this.panelHeader.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private DevComponents.DotNetBar.Controls.GroupPanel groupPanelOptions;
    private DevComponents.DotNetBar.ButtonX buttonClose;
    private System.Windows.Forms.WebBrowser webBrowser1;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private DevComponents.DotNetBar.ButtonX buttonEditThreshold;
    private DevComponents.DotNetBar.ButtonX buttonViewDetails;
    private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.OwnerDrawListView listMetrics;
    private System.Windows.Forms.ColumnHeader colIcon;
    private System.Windows.Forms.ColumnHeader colMetric;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ImageList image16;
    private System.Windows.Forms.Panel panelHeader;
    private DevComponents.DotNetBar.LabelX labelHeader;
    private System.Windows.Forms.ImageList image24;
  }
}

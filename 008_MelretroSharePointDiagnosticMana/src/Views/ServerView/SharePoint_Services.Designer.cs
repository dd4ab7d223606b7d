using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
	partial class SharePoint_Services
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
      System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "",
            "X Raised to Critical",
            "12:31:09 AM 12/31/2010",
            "farm/server"}, -1);
      System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "",
            "X Raised to Critical",
            "12:31:09 AM 12/31/2010",
            "farm/server"}, -1);
      this.panelList = new System.Windows.Forms.Panel();
      this.splitPanelBottom = new System.Windows.Forms.SplitContainer();
      this.panelSharePointServices = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.GradientPanel();
      this.labelSharePointServices = new System.Windows.Forms.Label();
      this.statusPanelNoSharePointServices = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.StatusPanel();
      this.listSharePointServices = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.ListViewEx2();
      this.colName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.statusPanelNoWindowsServices = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.StatusPanel();
      this.listWindowsServices = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.ListViewEx2();
      this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.columnHeader6 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.columnHeader8 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.panelWindowsServices = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.GradientPanel();
      this.labelWindowsServices = new System.Windows.Forms.Label();
      this.panelList.SuspendLayout();
      this.splitPanelBottom.Panel1.SuspendLayout();
      this.splitPanelBottom.Panel2.SuspendLayout();
      this.splitPanelBottom.SuspendLayout();
      this.panelSharePointServices.SuspendLayout();
      this.panelWindowsServices.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelList
      // 
      this.panelList.Controls.Add(this.splitPanelBottom);
      this.panelList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelList.Location = new System.Drawing.Point(0, 0);
      this.panelList.Name = "panelList";
      this.panelList.Size = new System.Drawing.Size(749, 628);
      this.panelList.TabIndex = 9;
      // 
      // splitPanelBottom
      // 
      this.splitPanelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitPanelBottom.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.splitPanelBottom.IsSplitterFixed = true;
      this.splitPanelBottom.Location = new System.Drawing.Point(0, 0);
      this.splitPanelBottom.Margin = new System.Windows.Forms.Padding(0);
      this.splitPanelBottom.Name = "splitPanelBottom";
      this.splitPanelBottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitPanelBottom.Panel1
      // 
      this.splitPanelBottom.Panel1.Controls.Add(this.panelSharePointServices);
      this.splitPanelBottom.Panel1.Controls.Add(this.statusPanelNoSharePointServices);
      this.splitPanelBottom.Panel1.Controls.Add(this.listSharePointServices);
      this.splitPanelBottom.Panel1Collapsed = true;
      // 
      // splitPanelBottom.Panel2
      // 
      this.splitPanelBottom.Panel2.Controls.Add(this.statusPanelNoWindowsServices);
      this.splitPanelBottom.Panel2.Controls.Add(this.listWindowsServices);
      this.splitPanelBottom.Panel2.Controls.Add(this.panelWindowsServices);
      this.splitPanelBottom.Size = new System.Drawing.Size(745, 628);
      this.splitPanelBottom.SplitterDistance = 316;
      this.splitPanelBottom.SplitterWidth = 2;
      this.splitPanelBottom.TabIndex = 84;
      // 
      // panelSharePointServices
      // 
      this.panelSharePointServices.BorderColor = System.Drawing.Color.Empty;
      this.panelSharePointServices.Controls.Add(this.labelSharePointServices);
      this.panelSharePointServices.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelSharePointServices.ForeColor = System.Drawing.Color.LightSteelBlue;
      this.panelSharePointServices.GradientAngle = -90F;
      this.panelSharePointServices.Location = new System.Drawing.Point(0, 0);
      this.panelSharePointServices.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.panelSharePointServices.Name = "panelSharePointServices";
      this.panelSharePointServices.Size = new System.Drawing.Size(745, 26);
      this.panelSharePointServices.TabIndex = 113;
      // 
      // labelSharePointServices
      // 
      this.labelSharePointServices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelSharePointServices.BackColor = System.Drawing.Color.Transparent;
      this.labelSharePointServices.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelSharePointServices.ForeColor = System.Drawing.Color.MidnightBlue;
      this.labelSharePointServices.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
      this.labelSharePointServices.Location = new System.Drawing.Point(2, 2);
      this.labelSharePointServices.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.labelSharePointServices.Name = "labelSharePointServices";
      this.labelSharePointServices.Size = new System.Drawing.Size(261, 22);
      this.labelSharePointServices.TabIndex = 0;
      this.labelSharePointServices.Text = "SharePoint Services running on this server";
      this.labelSharePointServices.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // statusPanelNoSharePointServices
      // 
      this.statusPanelNoSharePointServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.statusPanelNoSharePointServices.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
      this.statusPanelNoSharePointServices.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.statusPanelNoSharePointServices.Font2 = new System.Drawing.Font("Arial", 8.25F);
      this.statusPanelNoSharePointServices.ForeColor2 = System.Drawing.SystemColors.ControlText;
      this.statusPanelNoSharePointServices.GradientAngle = 0F;
      this.statusPanelNoSharePointServices.Location = new System.Drawing.Point(1, 46);
      this.statusPanelNoSharePointServices.Name = "statusPanelNoSharePointServices";
      this.statusPanelNoSharePointServices.Size = new System.Drawing.Size(744, 238);
      this.statusPanelNoSharePointServices.TabIndex = 112;
      this.statusPanelNoSharePointServices.Text = "No SharePoint Services to display";
      this.statusPanelNoSharePointServices.Text2 = "";
      this.statusPanelNoSharePointServices.Visible = false;
      // 
      // listSharePointServices
      // 
      this.listSharePointServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.listSharePointServices.Border.Class = "ListViewBorder";
      this.listSharePointServices.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.listSharePointServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName});
      this.listSharePointServices.FullRowSelect = true;
      this.listSharePointServices.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
      this.listSharePointServices.Location = new System.Drawing.Point(0, 27);
      this.listSharePointServices.MultiSelect = false;
      this.listSharePointServices.Name = "listSharePointServices";
      this.listSharePointServices.ShowItemToolTips = true;
      this.listSharePointServices.Size = new System.Drawing.Size(745, 261);
      this.listSharePointServices.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listSharePointServices.TabIndex = 0;
      this.listSharePointServices.UseCompatibleStateImageBehavior = false;
      this.listSharePointServices.View = System.Windows.Forms.View.Details;
      this.listSharePointServices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listSharePointServices_ColumnClick);
      // 
      // colName
      // 
      this.colName.Text = "SharePoint Service";
      this.colName.Width = 651;
      // 
      // statusPanelNoWindowsServices
      // 
      this.statusPanelNoWindowsServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.statusPanelNoWindowsServices.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
      this.statusPanelNoWindowsServices.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.statusPanelNoWindowsServices.Font2 = new System.Drawing.Font("Arial", 8.25F);
      this.statusPanelNoWindowsServices.ForeColor2 = System.Drawing.SystemColors.ControlText;
      this.statusPanelNoWindowsServices.GradientAngle = 0F;
      this.statusPanelNoWindowsServices.Location = new System.Drawing.Point(2, 21);
      this.statusPanelNoWindowsServices.Name = "statusPanelNoWindowsServices";
      this.statusPanelNoWindowsServices.Size = new System.Drawing.Size(740, 604);
      this.statusPanelNoWindowsServices.TabIndex = 114;
      this.statusPanelNoWindowsServices.Text = "No Windows Services to display";
      this.statusPanelNoWindowsServices.Text2 = "";
      this.statusPanelNoWindowsServices.Visible = false;
      // 
      // listWindowsServices
      // 
      this.listWindowsServices.Border.Class = "ListViewBorder";
      this.listWindowsServices.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.listWindowsServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader8});
      this.listWindowsServices.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listWindowsServices.FullRowSelect = true;
      this.listWindowsServices.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem2});
      this.listWindowsServices.Location = new System.Drawing.Point(0, 26);
      this.listWindowsServices.MultiSelect = false;
      this.listWindowsServices.Name = "listWindowsServices";
      this.listWindowsServices.ShowItemToolTips = true;
      this.listWindowsServices.Size = new System.Drawing.Size(745, 602);
      this.listWindowsServices.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listWindowsServices.TabIndex = 113;
      this.listWindowsServices.UseCompatibleStateImageBehavior = false;
      this.listWindowsServices.View = System.Windows.Forms.View.Details;
      this.listWindowsServices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listWindowsServices_ColumnClick);
      // 
      // columnHeader4
      // 
      this.columnHeader4.Text = "Name";
      this.columnHeader4.Width = 300;
      // 
      // columnHeader5
      // 
      this.columnHeader5.Text = "Status";
      this.columnHeader5.Width = 90;
      // 
      // columnHeader6
      // 
      this.columnHeader6.Text = "Start Mode";
      this.columnHeader6.Width = 90;
      // 
      // columnHeader8
      // 
      this.columnHeader8.Text = "Process Name";
      this.columnHeader8.Width = 186;
      // 
      // panelWindowsServices
      // 
      this.panelWindowsServices.BorderColor = System.Drawing.Color.Empty;
      this.panelWindowsServices.Controls.Add(this.labelWindowsServices);
      this.panelWindowsServices.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelWindowsServices.ForeColor = System.Drawing.Color.LightSteelBlue;
      this.panelWindowsServices.GradientAngle = -90F;
      this.panelWindowsServices.Location = new System.Drawing.Point(0, 0);
      this.panelWindowsServices.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.panelWindowsServices.Name = "panelWindowsServices";
      this.panelWindowsServices.Size = new System.Drawing.Size(745, 26);
      this.panelWindowsServices.TabIndex = 4;
      // 
      // labelWindowsServices
      // 
      this.labelWindowsServices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelWindowsServices.BackColor = System.Drawing.Color.Transparent;
      this.labelWindowsServices.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelWindowsServices.ForeColor = System.Drawing.Color.MidnightBlue;
      this.labelWindowsServices.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
      this.labelWindowsServices.Location = new System.Drawing.Point(2, 2);
      this.labelWindowsServices.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.labelWindowsServices.Name = "labelWindowsServices";
      this.labelWindowsServices.Size = new System.Drawing.Size(227, 22);
      this.labelWindowsServices.TabIndex = 0;
      this.labelWindowsServices.Text = "Windows Services (SharePoint related)";
      this.labelWindowsServices.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // SharePoint_Services
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.panelList);
      this.Name = "SharePoint_Services";
      this.Size = new System.Drawing.Size(749, 628);
      this.panelList.ResumeLayout(false);
      this.splitPanelBottom.Panel1.ResumeLayout(false);
      this.splitPanelBottom.Panel2.ResumeLayout(false);
      this.splitPanelBottom.ResumeLayout(false);
      this.panelSharePointServices.ResumeLayout(false);
      this.panelWindowsServices.ResumeLayout(false);
      this.ResumeLayout(false);

		}
		#endregion

    private System.Windows.Forms.Panel panelList;
    private System.Windows.Forms.SplitContainer splitPanelBottom;
    private GradientPanel panelSharePointServices;
    private System.Windows.Forms.Label labelSharePointServices;
    private StatusPanel statusPanelNoSharePointServices;
    private ListViewEx2 listSharePointServices;
    private System.Windows.Forms.ColumnHeader colName;
    private StatusPanel statusPanelNoWindowsServices;
    private ListViewEx2 listWindowsServices;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.ColumnHeader columnHeader5;
    private System.Windows.Forms.ColumnHeader columnHeader6;
    private System.Windows.Forms.ColumnHeader columnHeader8;
    private GradientPanel panelWindowsServices;
    private System.Windows.Forms.Label labelWindowsServices;
  }
}

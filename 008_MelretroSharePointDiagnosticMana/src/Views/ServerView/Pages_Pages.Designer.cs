namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView {
    partial class Pages_Pages {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Pages_Pages));
            this.gradientPanel1 = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.GradientPanel();
            this.labelMonitoredPages = new System.Windows.Forms.Label();
            this.listViewPages = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.OwnerDrawListView();
            this.colIcon = new System.Windows.Forms.ColumnHeader();
            this.colTitle = new System.Windows.Forms.ColumnHeader();
            this.colAddress = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colLoad = new System.Windows.Forms.ColumnHeader();
            this.colDetails = new System.Windows.Forms.ColumnHeader();
            this.contextMenuPageTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuViewPageDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.image16 = new System.Windows.Forms.ImageList(this.components);
            this.statusPanelNoPages = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.StatusPanel();
            this.gradientPanel1.SuspendLayout();
            this.contextMenuPageTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BorderColor = System.Drawing.Color.Empty;
            this.gradientPanel1.Controls.Add(this.labelMonitoredPages);
            this.gradientPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.gradientPanel1.ForeColor = System.Drawing.Color.LightSteelBlue;
            this.gradientPanel1.GradientAngle = -90F;
            this.gradientPanel1.Location = new System.Drawing.Point(0, 0);
            this.gradientPanel1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.Size = new System.Drawing.Size(749, 26);
            this.gradientPanel1.TabIndex = 114;
            // 
            // labelMonitoredPages
            // 
            this.labelMonitoredPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMonitoredPages.BackColor = System.Drawing.Color.Transparent;
            this.labelMonitoredPages.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMonitoredPages.ForeColor = System.Drawing.Color.MidnightBlue;
            this.labelMonitoredPages.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMonitoredPages.Location = new System.Drawing.Point(2, 2);
            this.labelMonitoredPages.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelMonitoredPages.Name = "labelMonitoredPages";
            this.labelMonitoredPages.Size = new System.Drawing.Size(449, 22);
            this.labelMonitoredPages.TabIndex = 0;
            this.labelMonitoredPages.Text = "Monitored Pages";
            this.labelMonitoredPages.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listViewPages
            // 
            this.listViewPages.Border.Class = "ListViewBorder";
            this.listViewPages.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.listViewPages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIcon,
            this.colTitle,
            this.colAddress,
            this.colStatus,
            this.colLoad,
            this.colDetails});
            this.listViewPages.ContextMenuStrip = this.contextMenuPageTab;
            this.listViewPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewPages.FullRowSelect = true;
            this.listViewPages.Location = new System.Drawing.Point(0, 26);
            this.listViewPages.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.listViewPages.MultiSelect = false;
            this.listViewPages.Name = "listViewPages";
            this.listViewPages.Size = new System.Drawing.Size(749, 514);
            this.listViewPages.SmallImageList = this.image16;
            this.listViewPages.TabIndex = 115;
            this.listViewPages.UseCompatibleStateImageBehavior = false;
            this.listViewPages.View = System.Windows.Forms.View.Details;
            this.listViewPages.SelectedIndexChanged += new System.EventHandler(this.listViewPages_SelectedIndexChanged);
            this.listViewPages.DoubleClick += new System.EventHandler(this.listViewPages_DoubleClick);
            this.listViewPages.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewPages_ColumnClick);
            // 
            // colIcon
            // 
            this.colIcon.Text = "";
            this.colIcon.Width = 20;
            // 
            // colTitle
            // 
            this.colTitle.Text = "Page Title";
            this.colTitle.Width = 180;
            // 
            // colAddress
            // 
            this.colAddress.Text = "Page Address";
            this.colAddress.Width = 196;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.Width = 75;
            // 
            // colLoad
            // 
            this.colLoad.Text = "Load Time";
            this.colLoad.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colLoad.Width = 68;
            // 
            // colDetails
            // 
            this.colDetails.Text = "Component";
            this.colDetails.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colDetails.Width = 72;
            // 
            // contextMenuPageTab
            // 
            this.contextMenuPageTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuViewPageDetails});
            this.contextMenuPageTab.Name = "contextMenuPageTab";
            this.contextMenuPageTab.Size = new System.Drawing.Size(159, 48);
            // 
            // menuViewPageDetails
            // 
            this.menuViewPageDetails.Name = "menuViewPageDetails";
            this.menuViewPageDetails.Size = new System.Drawing.Size(158, 22);
            this.menuViewPageDetails.Text = "View Page Details";
            this.menuViewPageDetails.Click += new System.EventHandler(this.menuViewPageDetails_Click);
            // 
            // image16
            // 
            this.image16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image16.ImageStream")));
            this.image16.TransparentColor = System.Drawing.Color.Transparent;
            this.image16.Images.SetKeyName(0, "unknown.png");
            this.image16.Images.SetKeyName(1, "check.png");
            this.image16.Images.SetKeyName(2, "warning.png");
            this.image16.Images.SetKeyName(3, "error.png");
            this.image16.Images.SetKeyName(4, "forbidden.png");
            this.image16.Images.SetKeyName(5, "bullet_ball_grey_32x32.png");
            this.image16.Images.SetKeyName(6, "window.png");
            this.image16.Images.SetKeyName(7, "windows.png");
            this.image16.Images.SetKeyName(8, "document.png");
            this.image16.Images.SetKeyName(9, "document_ok.png");
            this.image16.Images.SetKeyName(10, "document_warning.png");
            this.image16.Images.SetKeyName(11, "document_error.png");
            this.image16.Images.SetKeyName(12, "page_disabled_16x16.png");
            // 
            // statusPanelNoPages
            // 
            this.statusPanelNoPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.statusPanelNoPages.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.statusPanelNoPages.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusPanelNoPages.Font2 = new System.Drawing.Font("Arial", 8.25F);
            this.statusPanelNoPages.ForeColor2 = System.Drawing.SystemColors.ControlText;
            this.statusPanelNoPages.GradientAngle = 0F;
            this.statusPanelNoPages.Location = new System.Drawing.Point(2, 46);
            this.statusPanelNoPages.Name = "statusPanelNoPages";
            this.statusPanelNoPages.Size = new System.Drawing.Size(744, 491);
            this.statusPanelNoPages.TabIndex = 116;
            this.statusPanelNoPages.Text = "No monitored pages from this server have been selected for monitoring.";
            this.statusPanelNoPages.Text2 = "";
            this.statusPanelNoPages.Visible = false;
            // 
            // Pages_Pages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.statusPanelNoPages);
            this.Controls.Add(this.listViewPages);
            this.Controls.Add(this.gradientPanel1);
            this.Name = "Pages_Pages";
            this.Size = new System.Drawing.Size(749, 540);
            this.gradientPanel1.ResumeLayout(false);
            this.contextMenuPageTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.GradientPanel gradientPanel1;
        private System.Windows.Forms.Label labelMonitoredPages;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.OwnerDrawListView listViewPages;
        private System.Windows.Forms.ColumnHeader colIcon;
        private System.Windows.Forms.ColumnHeader colTitle;
        private System.Windows.Forms.ColumnHeader colAddress;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader colLoad;
        private System.Windows.Forms.ColumnHeader colDetails;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.StatusPanel statusPanelNoPages;
        private System.Windows.Forms.ContextMenuStrip contextMenuPageTab;
        private System.Windows.Forms.ToolStripMenuItem menuViewPageDetails;
        private System.Windows.Forms.ImageList image16;
    }
}
